/*
 * Reads or updates the credentials of a named type through an AppSettingsManager. A read returns a
 * CredentialResponse outcome plus an object; an update returns a bool.
 */
using NetworkStellarManager.Classes;
using NetworkStellarManager.Models.DTO;
using NetworkStellarManager.Utils.Enums;

namespace NetworkStellarManager.Interfaces
{
    public interface ICredentialsRepository
    {
        Task<(CredentialResponse, object)> GetCredentials(AppSettingsManager manager, string Type);
        Task<bool> UpdateCredentials(AppSettingsManager manager, string Type, CredentialsLogins Logins);
    }
}
