/*
 * Three outcomes, numbered 0, 1 and 2 in declaration order.
 */
namespace NetworkStellarManager.Utils.Enums
{
    public enum CredentialResponse
    {
        LoginSuccess,
        InvalidLogin,
        LoginNotExist
    }
}
