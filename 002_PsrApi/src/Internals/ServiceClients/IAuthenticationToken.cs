/*
 * A session token that is sent as one HTTP header, name and value.
 */
namespace PsrApi.Internals.ServiceClients
{
    public interface IAuthenticationToken
    {
        string SessionId { get; }

        string HeaderKey();

        string Serialize();
    }
}
