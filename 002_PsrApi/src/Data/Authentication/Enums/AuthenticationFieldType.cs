/*
 * Field kinds with implicit values, numbered from 0 for Password up to 5 for QrCode.
 */
namespace PsrApi.Data.Authentication.Enums
{
    public enum AuthenticationFieldType
    {
        Password,
        Username,
        Pin,
        Token,
        TokenUsername,
        QrCode
    }
}
