/*
 * Data shapes for replies: a business and license record that embeds a full CredentialsDTO, and a
 * version record that CredentialsService.health fills from the assembly's file version.
 */
namespace NetworkStellarManager.Models.DTO
{ 
    public class ResponseDTO
    {
        public string            BusinessName             { get; set; }
        public string            CountryISO               { get; set; }
        public string            CountryName              { get; set; }
        public string            State                    { get; set; }
        public string            City                     { get; set; }
        public string            Address                  { get; set; }
        public string            PhoneNumber              { get; set; }
        public string            Location                 { get; set; }
        public string            CurrencyLegalISO         { get; set; }
        public string            CurrencyLegalName        { get; set; }
        public string            TaxNomenclature          { get; set; }
        public string            TaxId                    { get; set; }
        /// <summary>
        /// Typed as object, so whatever value is assigned is serialized with its own runtime shape.
        /// </summary>
        public object            Status                   { get; set; }
        public int               POSQuantity              { get; set; }
        public int               PDAQuantity              { get; set; }
        public string            LicenseCheckInfo         { get; set; }
        /// <summary>
        /// Initialized so that Credentials is non-null on a freshly constructed object.
        /// </summary>
        public CredentialsDTO    Credentials              { get; set; } = new CredentialsDTO();
    }

    public class VersionDTO
    {
        public string Version      { get; set; }
        /// <summary>
        /// The version packed into one number as major*1000000 + minor*1000 + build; see
        /// CredentialsService.health.
        /// </summary>
        public long   Compilation  { get; set; }
    }
}
