/*
 * Empty class; it declares no members.
 */
namespace PsrApi.Data.Authentication.AdditionalObjects
{
    public class LoginLock
    {
    }
}
