using System;
using System.Collections.Generic;
using PsrApi.Data.Authentication.AuthRequirement;

namespace PsrApi.Data.Authentication.AuthResult
{
    public class AuthenticationResultCompleted : AuthenticationResult
    {
        public Guid UserId { get; set; }
        public string UserName { get; set; }
        public string SessionId { get; set; }
        public string SessionKey { get; set; }

        /// <summary>
        /// The user's private key sealed with the password.
        /// </summary>
        public byte[] UserRightKey { get; set; }

        /// <summary>
        /// Each role's private key sealed to the user's public key, by role id.
        /// </summary>
        public Dictionary<Guid, byte[]> RoleRightKeys { get; set; }
    }

    public class AuthenticationUserKeySignatureRequirement : AuthenticationResult
    {
        public byte[] UserRightKey { get; set; }
        public byte[] DataToSign { get; set; }
    }

    public class AuthenticationResultLoginFailed : AuthenticationResult
    {
    }

    public class PossibleAuthConfigurationRequirements : AuthenticationResult
    {
        public List<AuthenticationRequirement> Requirements { get; set; }
    }

    public class PossibleAuthCredentialRequirements : AuthenticationResult
    {
        public List<AuthenticationRequirement> Requirements { get; set; }
    }
}
