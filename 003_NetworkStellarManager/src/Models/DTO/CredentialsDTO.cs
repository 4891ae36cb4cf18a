/*
 * Plain data holders for credential pairs: one flat object holding every pair, and one small class
 * per settings section. The property names of each small class match the keys inside that section.
 */
namespace NetworkStellarManager.Models.DTO 
{
    public class CredentialsDTO
    {
        public string    MasterLogin                   { get; set; }
        public string    MasterPassword                { get; set; }
        public string    QueryUser1                    { get; set; }
        public string    QueryPassword1                { get; set; }
        public string    ConsultantUser                { get; set; }
        public string    ConsultantPassword            { get; set; }
        public string    IntegratorUser                { get; set; }
        public string    IntegratorPassword            { get; set; }
        /// <summary>
        /// Set to the current UTC time when the object is constructed, unless a caller or
        /// deserializer overwrites it.
        /// </summary>
        public DateTime  ConsultantPasswordTimestamp   { get; set; } = DateTime.UtcNow;
    }

    public class CredentialsMaster
    {
        public string MasterLogin    { get; set; }
        public string MasterPassword { get; set; }
    }

    /// <summary>
    /// Carries the new user and password from a SetLogin request into
    /// CredentialsRepository.UpdateCredentials.
    /// </summary>
    public class CredentialsLogins
    {
        public string User     { get; set; }
        public string Password { get; set; }
    }

    public class CredentialsQueryUser
    {
        public string QueryUser1     { get; set; }
        public string QueryPassword1 { get; set; }
    }

    public class CredentialsConsultant
    {
        public string ConsultantUser     { get; set; }
        public string ConsultantPassword { get; set; }
    }

    public class CredentialsIntegrator
    {
        public string IntegratorUser     { get; set; }
        public string IntegratorPassword { get; set; }
    }

    /// <summary>
    /// Returned by CredentialsRepository.GetCredentials, echoing the requested Type next to the
    /// stored pair.
    /// </summary>
    public class CredentialsLogin
    {
        public string Login    { get; set; }
        public string Password { get; set; }
        public string Type     { get; set; }
    }
}
