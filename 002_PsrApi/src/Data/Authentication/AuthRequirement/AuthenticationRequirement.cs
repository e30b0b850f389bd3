/*
 * Base class for the requirement types: a name plus a string-keyed field collection.
 */
using PsrApi.Data.Authentication.AuthFields;

namespace PsrApi.Data.Authentication.AuthRequirement
{
    public class AuthenticationRequirement
    {
        public string Name { get; set; }
        public AuthenticationFieldCollection Fields { get; set; }
    }
}
