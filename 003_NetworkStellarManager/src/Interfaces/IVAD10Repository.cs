/*
 * Reads and updates credentials held in a CredentialsDTO, each reporting a bool.
 */
using NetworkStellarManager.Models.DTO;

namespace NetworkStellarManager.Interfaces
{
    public interface IVAD10Repository
    {
        Task<bool> GetCredentials(CredentialsDTO Credentials);
        Task<bool> UpdateCredentials(CredentialsDTO Credentials);
    }
}
