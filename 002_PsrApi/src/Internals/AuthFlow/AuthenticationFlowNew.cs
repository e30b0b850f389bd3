/*
 * Runs the server's step-wise sign-in for one database and user. StartLogin keeps the server's
 * first answer in _result, GetNextRequirement turns that answer's requirements into forms for the
 * caller, and Authenticate sends one filled form back and passes the server's answer to OnResult.
 * OnResult answers key-signature steps itself, throws on a failed login, and on completion
 * decrypts the user's keys and stores the session. The password from the password step is held in
 * _password, because the signature step, a password change and the completion all decrypt the
 * private key with it. StartLogin must run first, since every other call reads _result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PsrApi.Data.Authentication;
using PsrApi.Data.Authentication.Enums;
using PsrApi.Data.Authentication.AuthRequirement;
using PsrApi.Data.Authentication.AuthRequirement.AuthConfigRequirement;
using PsrApi.Data.Authentication.AuthRequirement.AuthCredentialRequirement;
using PsrApi.Data.Authentication.AuthResult;
using PsrApi.Internals.AuthFlow.Data;
using PsrApi.Internals.ServiceClients;

namespace PsrApi.Internals.AuthFlow
{
    /// <summary>
    /// Drives the server's step-wise sign-in: each answer of the server is the next requirement,
    /// until the completed login restores the session.
    /// </summary>
    internal class AuthenticationFlowNew : IAuthenticationFlow
    {
        private readonly PsrApi _psrApi;
        public readonly string Username;
        public readonly string Database;

        /// <summary>
        /// The server's last answer. Its AuthenticationId ties each Authenticate call to this
        /// sign-in, and its requirements are what the next form is built from.
        /// </summary>
        private AuthenticationResult _result;
        /// <summary>
        /// Kept after the password step so that later steps can decrypt the user's private key; a
        /// password change replaces it.
        /// </summary>
        private string _password;
        /// <summary>
        /// Null until the completed answer arrives.
        /// </summary>
        private string _nameOfUser;

        public bool IsAuthenticated { get; private set; }

        internal AuthenticationFlowNew(PsrApi api, string database, string username)
        {
            _psrApi = api;
            Database = database;
            Username = username;
        }

        public async Task StartLogin()
        {
            _result = await _psrApi.MultiFactorAuthServiceClient.StartAuthentication(Database, Username);
        }

        /// <summary>
        /// Null once the login is completed.
        /// </summary>
        public AuthenticationRequirements GetNextRequirement()
        {
            // After completion _result is an AuthenticationResultCompleted, which holds no
            // requirements, so this gives null and the caller stops.
            var requirements = ServerRequirements();
            if (requirements == null) return null;

            // IsConfiguration tells the caller whether the answer asks to set up a factor rather
            // than to prove one.
            return new AuthenticationRequirements()
            {
                IsConfiguration = _result is PossibleAuthConfigurationRequirements,
                PossibleRequirements = requirements.Select(ToFillable).ToList()
            };
        }

        public async Task Authenticate(FillableAuthentication filledAuthentication)
        {
            // Copies, so the caller's fields keep what the caller typed.
            var fields = ((filledAuthentication as DynamicFillableAuthentication)?.Fields ?? new List<AuthenticationField>())
                .Select(f => new AuthenticationField() { Key = f.Key, FieldType = f.FieldType, Value = f.Value }).ToList();

            // Requires a Password field in the form and a PasswordHashCredentialRequirement in the
            // current answer; First throws InvalidOperationException if either is missing.
            if (filledAuthentication.IsPasswordAuthentication())
            {
                // The password itself never leaves the client: the user hash from the requirement's
                // salt goes instead.
                var passwordField = fields.First(f => f.FieldType == AuthenticationFieldType.Password);
                // Stored before the field value is replaced with the hash.
                _password = passwordField.Value;
                var salt = Convert.FromBase64String(FindRequirement<PasswordHashCredentialRequirement>().Salt);
                passwordField.Value = Convert.ToBase64String(
                    _psrApi.EncryptionManager.CalculateUserAuthenticationHash(_password.GetBytes(), ref salt));
            }
            else if (filledAuthentication is FillableChangePasswordAuthentication passwordChange)
            {
                // The change-password step sends three fields instead of the form's own. Their
                // keys follow the order of ResealUserKeyWithPassword's result: salt, user hash,
                // and the private key sealed with the new password. The old password from the
                // earlier password step opens the key.
                var userRightKey = FindRequirement<PasswordHashAuthConfigurationRequirement>().UserRightKey;
                var sealedValues = _psrApi.EncryptionManager.ResealUserKeyWithPassword(_password, userRightKey, passwordChange.NewPassword);
                fields = new[] { "salt", "userhash", "userrightkey" }
                    .Select((key, i) => new AuthenticationField() { Key = key, Value = sealedValues[i] }).ToList();
                // Later steps decrypt with the new password, because the private key is now sealed
                // with it.
                _password = passwordChange.NewPassword;
            }

            // AuthType is the requirement's type name set by ToFillable, so the server can tell
            // which requirement the fields answer.
            await OnResult(await _psrApi.MultiFactorAuthServiceClient.Authenticate(
                _result.AuthenticationId, filledAuthentication.AuthType, fields));
        }

        public string GetNameOfUser()
        {
            return _nameOfUser;
        }

        private async Task OnResult(AuthenticationResult result)
        {
            // Assigned before the switch so that GetNextRequirement and FindRequirement see this
            // answer. Any answer not matched below simply waits for the caller's next form.
            _result = result;
            switch (result)
            {
                case AuthenticationResultLoginFailed _:
                    throw new PsrApiException(PsrApiExceptionCode.UserAuthenticationFailed);
                // This step needs no input from the caller: the private key is decrypted with the
                // password, DataToSign is signed, and the signature is sent as the "signature"
                // field.
                case AuthenticationUserKeySignatureRequirement signatureRequirement:
                    // Proves that the user holds the private key; no input of the caller is needed.
                    var privateKey = _psrApi.EncryptionManager.Decrypt(_password.GetBytes(), signatureRequirement.UserRightKey);
                    var signature = _psrApi.EncryptionManager.SignData(privateKey, signatureRequirement.DataToSign);
                    // The server's reply goes through OnResult again, so further signature steps,
                    // a failure or the completion are all handled before the outer Authenticate
                    // returns.
                    await OnResult(await _psrApi.MultiFactorAuthServiceClient.Authenticate(result.AuthenticationId,
                        nameof(AuthenticationUserKeySignatureRequirement),
                        new List<AuthenticationField>() { new AuthenticationField() { Key = "signature", Value = Convert.ToBase64String(signature) } }));
                    break;
                case AuthenticationResultCompleted completed:
                    var loginData = new AuthenticatedLoginData()
                    {
                        UserId = completed.UserId,
                        UserName = completed.UserName,
                        SessionId = completed.SessionId,
                        SessionKey = completed.SessionKey
                    };
                    // The user's private key is decrypted with the password; the role keys are
                    // passed on as the server sent them.
                    loginData.InitializeCurrentUserKeys(completed.UserId,
                        _psrApi.EncryptionManager.Decrypt(_password.GetBytes(), completed.UserRightKey), completed.RoleRightKeys);
                    // The session token carries database, session id and session key;
                    // loginData.Keys are the keys set up on the line above.
                    await _psrApi.AuthenticationManager.SetSession(loginData.UserId,
                        new AuthenticationToken2() { Database = Database, SessionId = loginData.SessionId, SessionKey = loginData.SessionKey },
                        loginData.Keys);
                    _nameOfUser = loginData.UserName;
                    // Set only after SetSession has returned, so it stays false if storing the
                    // session throws.
                    IsAuthenticated = true;
                    break;
            }
        }

        /// <summary>
        /// Gives null when the last answer holds no requirements. When it holds requirements but
        /// none of type T, First throws InvalidOperationException.
        /// </summary>
        private T FindRequirement<T>() where T : AuthenticationRequirement
        {
            return ServerRequirements()?.OfType<T>().First();
        }

        /// <summary>
        /// The requirements of the server's last answer; null when it holds none.
        /// </summary>
        private List<AuthenticationRequirement> ServerRequirements()
        {
            // A credential answer is checked first and a configuration answer second. Any other
            // answer type yields null.
            return (_result as PossibleAuthCredentialRequirements)?.Requirements ??
                   (_result as PossibleAuthConfigurationRequirements)?.Requirements;
        }

        /// <summary>
        /// A password configuration becomes a change-password form carrying the policy and no
        /// fields. A Google configuration also carries its secret. Every other requirement becomes
        /// a generic form. In each case AuthType is the requirement's runtime type name.
        /// </summary>
        private FillableAuthentication ToFillable(AuthenticationRequirement requirement)
        {
            DynamicFillableAuthentication fillable;
            switch (requirement)
            {
                case PasswordHashAuthConfigurationRequirement passwordConfiguration:
                    return new FillableChangePasswordAuthentication()
                    {
                        Name = requirement.Name,
                        AuthType = requirement.GetType().Name,
                        Username = Username,
                        Policy = passwordConfiguration.Policy
                    };
                case GoogleAuthConfigurationRequirement googleConfiguration:
                    fillable = new FillableGoogleAuthConfiguration() { Secret = googleConfiguration.Secret };
                    break;
                default:
                    fillable = new DynamicFillableAuthentication();
                    break;
            }

            fillable.Name = requirement.Name;
            fillable.AuthType = requirement.GetType().Name;
            // A missing field set gives an empty list, so callers never see null Fields.
            fillable.Fields = requirement.Fields?.Fields?.Values.ToList() ?? new List<AuthenticationField>();
            return fillable;
        }
    }
}
