/*
 * Requirement types for setting up a sign-in factor, all deriving from AuthenticationRequirement
 * and so carrying its Name and Fields. Only the Google and password-hash types add members of
 * their own. The others differ from the base and from each other by type alone, so callers tell
 * them apart with type tests.
 */
namespace PsrApi.Data.Authentication.AuthRequirement.AuthConfigRequirement
{
    public class GoogleAuthConfigurationRequirement : AuthenticationRequirement
    {
        public byte[] Secret { get; set; }
    }

    public class PasswordHashAuthConfigurationRequirement : AuthenticationRequirement
    {
        /// <summary>
        /// The PsrPolicy whose minimum counts a new password is checked against.
        /// </summary>
        public PsrPolicy Policy { get; set; }

        /// <summary>
        /// The user's private key sealed with the current password, to be sealed anew with the new one.
        /// </summary>
        public byte[] UserRightKey { get; set; }
    }

    public class AppAuthConfigurationRequirement : AuthenticationRequirement
    {
    }

    public class PkiConfigurationRequirement : AuthenticationRequirement
    {
    }

    public class RsaSecurIdTokenConfigurationRequirement : AuthenticationRequirement
    {
    }

    public class SafeNetOneTimePasswordConfigurationRequirement : AuthenticationRequirement
    {
    }

    public class YubicoOneTimePasswordConfigurationRequirement : AuthenticationRequirement
    {
    }

    public class SmartCardConfigurationRequirement : AuthenticationRequirement
    {
    }

    public class DeleteFactorConfigurationRequirement : AuthenticationRequirement
    {
    }
}
