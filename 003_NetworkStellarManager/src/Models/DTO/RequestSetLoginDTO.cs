/*
 * Shape of the decrypted SetLogin payload. CredentialsService uses Type to pick the settings
 * section, and Login and Password as the new pair. Fields absent from the JSON keep their
 * empty-string defaults, so an omitted Type makes the update report false.
 */
namespace NetworkStellarManager.Models.DTO
{
    public class RequestSetLoginDTO
    {
        public string AppName             { get; set; } = string.Empty;
        public string License             { get; set; } = string.Empty;
        public string SourceLocationCode  { get; set; } = string.Empty;
        public string Login               { get; set; } = string.Empty;
        public string Password            { get; set; } = string.Empty;
        public string Type                { get; set; } = string.Empty;
        public string LocalIPAddress      { get; set; } = string.Empty;
        public string SourceIPAddress     { get; set; } = string.Empty;
        public string ServiceVersion      { get; set; } = string.Empty;
        public string Locale              { get; set; } = string.Empty;
        public string Detection           { get; set; } = string.Empty;
    }
}
