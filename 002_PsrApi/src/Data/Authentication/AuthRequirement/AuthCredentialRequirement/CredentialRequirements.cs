/*
 * Requirement types for presenting a credential at sign-in, one class per kind, all deriving from
 * AuthenticationRequirement. PasswordHashCredentialRequirement alone adds a member. The rest carry
 * only the base Name and Fields, so only the runtime type distinguishes them.
 */
namespace PsrApi.Data.Authentication.AuthRequirement.AuthCredentialRequirement
{
    public class PasswordHashCredentialRequirement : AuthenticationRequirement
    {
        /// <summary>
        /// The salt is held as a string, not as bytes.
        /// </summary>
        public string Salt { get; set; }
    }

    public class AdPasswordCredentialRequirement : AuthenticationRequirement
    {
    }

    public class AppAuthCredentialRequirement : AuthenticationRequirement
    {
    }

    public class GoogleAuthCredentialRequirement : AuthenticationRequirement
    {
    }

    public class PkiCredentialRequirement : AuthenticationRequirement
    {
    }

    public class RsaSecurIdTokenCredentialRequirement : AuthenticationRequirement
    {
    }

    public class SafeNetOneTimePasswordCredentialRequirement : AuthenticationRequirement
    {
    }

    public class SmartCardCredentialRequirement : AuthenticationRequirement
    {
    }

    public class WindowsAuthCredentialRequirement : AuthenticationRequirement
    {
    }

    public class YubicoOneTimePasswordCredentialRequirement : AuthenticationRequirement
    {
    }

    public class RadiusTokenCredentialRequirement : AuthenticationRequirement
    {
    }

    public class OidcCredentialRequirement : AuthenticationRequirement
    {
    }

    /// <summary>
    /// Unlike its neighbours, this type has no Credential in its name, yet it adds nothing to the
    /// base either.
    /// </summary>
    public class RadiusRequirement : AuthenticationRequirement
    {
    }
}
