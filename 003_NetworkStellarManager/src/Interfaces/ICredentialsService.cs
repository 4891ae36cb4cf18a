/*
 * Three async operations, each taking an Encrypted request and yielding a string together with an
 * object.
 */
using NetworkStellarManager.Classes;

namespace NetworkStellarManager.Interfaces
{
    public interface ICredentialsService
    {
        Task<(string, Object)> GetLogin(Encrypted data);
        Task<(string, Object)> SetLogin(Encrypted data);
        Task<(String, Object)> health(Encrypted data);
    }
}
