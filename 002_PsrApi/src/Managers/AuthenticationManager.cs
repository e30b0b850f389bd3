/*
 * Drives a client login against the service by building one authentication token and filling it in
 * step by step with user name, database, a password-derived hash, a signature and any multi-factor
 * values. After each step it hands that same token to the maintenance, multi-factor and main
 * service clients. Login either returns a description of the multi-factor fields still missing, so
 * the caller can call again with them, or finishes by marking the session connected, loading the
 * user and keys, arming the inactivity timer and opening the realtime connection. SetSession
 * reaches the same connected state from a token and keys supplied by the caller. A one-shot timer
 * logs out after the configured inactivity period and then runs the expiry callback.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using JalrotorEncryptionLibV2.JalrotorEncryption;
using Newtonsoft.Json;
using PsrApi.Data;
using PsrApi.Data.Enums;
using PsrApi.Internals;
using PsrApi.Internals.ServiceClients;
using InternalObjects = PsrApi.Internals.InternalObjects;
using Timer = System.Timers.Timer;

namespace PsrApi.Managers
{
    public class AuthenticationManager : BaseManager
    {
        private readonly OrganisationUnitManager _ouManager;
        private readonly UserKeyManager _userKeyManager;
        private readonly OptionManager _optionManager;
        private readonly Action _sessionExpiredCallback;
        /// <summary>
        /// Replaced with a fresh token on every login attempt and on cleanup, so after each
        /// replacement it is assigned to the service clients again.
        /// </summary>
        private IAuthenticationToken _authToken;
        private PsrRealtime _realtimeConnection;
        /// <summary>
        /// Set when the server returns a public key for the organisation unit; in that mode the
        /// encrypted password doubles as the hash signature.
        /// </summary>
        private bool _activeDirectoryAuth;
        
        /// <summary>
        /// Computed from the password and the user salt; it stays null in public-key mode and is
        /// cleared by cleanup.
        /// </summary>
        private byte[] _userHash;
        /// <summary>
        /// Options fetched from the multi-factor service; only the first entry is ever read or
        /// filled.
        /// </summary>
        private List<InternalObjects.AuthOption> _authOptions;

        private static string _clientVersion;
        /// <summary>
        /// Static, so each constructor call replaces the instance id seen by every manager's new
        /// tokens.
        /// </summary>
        private static string _clientInstanceId;
        private static string _clientType;

        /// <summary>
        /// Inactivity period in milliseconds; null means no tracked session, which makes the update
        /// and elapsed handlers return at once.
        /// </summary>
        private int? _sessionExpirationDuration;
        private Timer _sessionExpirationTimer;

        internal AuthenticationManager(PsrApi psrApi, OrganisationUnitManager organisationUnitManager,
            UserKeyManager userKeyManager, PsrRealtime realtimeConnection, OptionManager optionManager,
            Action sessionExpiredCallback) : base(psrApi)
        {
            _ouManager = organisationUnitManager;
            _userKeyManager = userKeyManager;
            _optionManager = optionManager;
            _sessionExpiredCallback = sessionExpiredCallback;
            _realtimeConnection = realtimeConnection;
            _clientInstanceId = Guid.NewGuid().ToString("D");
            _sessionExpirationDuration = null;
            // AutoReset false makes the timer fire once per start rather than repeatedly.
            _sessionExpirationTimer = new Timer
            {
                AutoReset = false,
                Enabled = false
            };
            _sessionExpirationTimer.Elapsed += SessionExpirationTimerOnElapsed;
            // Starts with a token that carries only client metadata and assigns it to all three
            // service clients.
            InitializeAuthToken();
            SetAuthenticationToken(_authToken);
        }

        /// <summary>
        /// Returns null when the session is fully open, or a request listing the fields the caller
        /// must fill in and pass back on a second call.
        /// </summary>
        public async Task<PsrMultiFactorAuthenticationRequest> Login(string database, string username, string password,
            IReadOnlyCollection<PsrMultiFactorAuthenticationField> multiFactorFields = null)
        {
            // A call without fields counts as a fresh login and drops any previous session; a
            // follow-up call skips this, though LoginInternal still builds a new token.
            if (multiFactorFields is null)
            {
                CleanupAuthentication();
            }

            var result = await LoginInternal(database, username, password, multiFactorFields);

            if (result == InternalObjects.PsrAuthenticationResult.MoreClientDataRequired)
            {
                // The first option decides which fields are requested, matching the check in
                // CheckAuthentication.
                var authOption = _authOptions?.FirstOrDefault();

                if (authOption != null)
                {
                    if (authOption.AuthenticatorNeedsToBeInitialized)
                    {
                        throw new PsrApiException(PsrApiExceptionCode.AuthenticatorNeedsToBeInitialized);
                    }

                    var requiredFields = new List<PsrMultiFactorAuthenticationField>();

                    // Keys equal to None are not reported, because CheckAuthentication ignores
                    // them when deciding whether data is missing.
                    foreach (var requiredValue in authOption._resultValues
                        .Select(c => c.Key).Where(rv => rv != PsrMultiFactorField.None))
                    {
                        requiredFields.Add(new PsrMultiFactorAuthenticationField(requiredValue));
                    }

                    return new PsrMultiFactorAuthenticationRequest()
                    {
                        Id = authOption.GuId,
                        AuthenticatorType = authOption.AuthType,
                        Mandatory =  authOption.IsMandatory,
                        DisplayName = authOption.DisplayName,
                        RequiredFields = new ReadOnlyCollection<PsrMultiFactorAuthenticationField>(requiredFields),
                        DataToSign = authOption.DataToSign,
                    };
                }
            }
            
            // Connected must be set before InitializeSessionExpiration, which does nothing
            // otherwise, and CurrentUser must be loaded before that method reads options for the
            // user.
            _psrApi.SessionState = PsrSessionState.Connected;
            var guid = await _psrApi.MaintenanceServiceClient.GetOrganisationUnitUserGuid(username);
            _psrApi.CurrentUser = await _ouManager.GetOrganisationUnitUser(guid);
            // The user's keys are unlocked with the same password used for the hash and the
            // signature.
            await _userKeyManager.InitializeUserKeys(password); 
            
            await InitializeSessionExpiration();

            await _realtimeConnection.Connect(_authToken);
            return null;
        }

        public bool IsRealtimeConnected()
        {
            return _realtimeConnection?.IsConnected ?? false;
        }

        public async Task Logout()
        {
            // Does nothing unless connected; errors from closing the session are swallowed, and
            // the finally block still resets local state and closes the realtime link.
            if (_psrApi.SessionState == PsrSessionState.Connected)
            {
                try
                {
                    await _psrApi.ServiceClient.CloseSession();
                }
                catch (Exception)
                {
                    // ignored
                }
                finally
                {
                    CleanupAuthentication();
                    _realtimeConnection.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Adopts an existing session without logging in, logging out first if a session is already
        /// connected.
        /// </summary>
        public async Task SetSession(Guid userId, IAuthenticationToken token, List<UserKeyManager.Key> userKeys)
        {
            if (_psrApi.SessionState == PsrSessionState.Connected)
            {
                await Logout();
            }

            SetAuthenticationToken(token);
            _psrApi.UserKeyManager.SetUserKeys(userKeys);
            _psrApi.CurrentUser = await _ouManager.GetOrganisationUnitUser(userId);
            await _realtimeConnection.Connect(_authToken);
            // Set before InitializeSessionExpiration so that the expiry time is actually recorded.
            _psrApi.SessionState = PsrSessionState.Connected;

            await InitializeSessionExpiration();
        }


        /// <summary>
        /// All three clients must carry the same token, since each later step reads fields that
        /// earlier steps wrote into it.
        /// </summary>
        private void SetAuthenticationToken(IAuthenticationToken authToken)
        {
            _authToken = authToken;
            _psrApi.MaintenanceServiceClient.Token = authToken;
            _psrApi.MultiFactorAuthServiceClient.Token = authToken;
            _psrApi.ServiceClient.Token = authToken;
        }

        private void CleanupAuthentication()
        {
            _psrApi.SessionState = PsrSessionState.Disconnected;
            _psrApi.CurrentUser = null;
            // A fresh token holds only client metadata, so the clients lose the user name, hash
            // and session id.
            InitializeAuthToken();
            _psrApi.MaintenanceServiceClient.Token = _authToken;
            _psrApi.MultiFactorAuthServiceClient.Token = _authToken;
            _psrApi.ServiceClient.Token = _authToken;
            _psrApi.SessionExpirationUtc = null;
            _sessionExpirationDuration = null;
            _sessionExpirationTimer.Stop();
            _activeDirectoryAuth = false;
            _userHash = null;
        }

        private async Task<InternalObjects.PsrAuthenticationResult> LoginInternal(string database, string username,
            string password, IReadOnlyCollection<PsrMultiFactorAuthenticationField> multiFactorOptions)
        {
            // The order matters: each step relies on what the previous one stored, for example
            // PrepareWebService reads UserHash and _activeDirectoryAuth set by
            // PrepareMultiFactorWebService.
            PrepareWebMaintenanceServiceClient(database, username);
            await PrepareEncryptionVersion();
            await PrepareMultiFactorWebService(password);
            await PrepareWebService(password, multiFactorOptions);

            var authenticationResult = await CheckAuthentication();

            return await OpenWebServiceSession(authenticationResult, password);
        }

        private void PrepareWebMaintenanceServiceClient(string database, string username)
        {
            InitializeAuthToken();
            // GetNewAuthToken always yields an AuthenticationToken, so this branch runs for every
            // login.
            if (_authToken is AuthenticationToken authToken)
            {
                authToken.UserName = username;
                authToken.Database = database;
            }

            _psrApi.MaintenanceServiceClient.Token = _authToken;
        }

        private async Task PrepareEncryptionVersion()
        {
            // If the version cannot be fetched, the encryption manager keeps whatever version it
            // already had.
            try
            {
                var mtoEccVersion = await _psrApi.MaintenanceServiceClient.GetEncryptionVersion();
                _psrApi.EncryptionManager.SetEncryptionVersion(mtoEccVersion.ToMtoEncryptionVersion());
            }
            catch
            {
                //ignored
            }
        }

        private async Task PrepareMultiFactorWebService(string password)
        {
            if (_authToken is AuthenticationToken authToken)
            {
                var userSalt = await _psrApi.MaintenanceServiceClient.GetOrganisationUnitUserSalt();
                var organisationUnitServerPublicKey =
                    await _psrApi.MaintenanceServiceClient.GetOrganisationUnitServerPublicKey();
                // A missing salt fails the login even in public-key mode, where the salt goes
                // unused.
                if (string.IsNullOrWhiteSpace(userSalt)) throw new Exception("No user salt");

                // With no server public key, the hash is derived locally from password and salt;
                // otherwise the password is encrypted with that key and sent instead.
                if (string.IsNullOrWhiteSpace(organisationUnitServerPublicKey))
                {
                    var saltData = Convert.FromBase64String(userSalt);
                    _userHash =
                        EncryptionManager.CalculateUserAuthenticationHash(password.GetBytes(), ref saltData);

                    authToken.UserHash = Convert.ToBase64String(_userHash);
                }
                else
                {
                    var serverPublicKey = Convert.FromBase64String(organisationUnitServerPublicKey);
                    var serverPublicKeyForUserHashData =
                        EncryptionManager.EncryptWithPublicKey(serverPublicKey,
                            password.GetBytes()); 
                    authToken.UserHash = Convert.ToBase64String(serverPublicKeyForUserHashData);
                    _activeDirectoryAuth = true;
                }

                _psrApi.MaintenanceServiceClient.Token = _authToken;
                _psrApi.MultiFactorAuthServiceClient.Token = _authToken;
            }
        }

        private async Task PrepareWebService(string password,
            IReadOnlyCollection<PsrMultiFactorAuthenticationField> multiFactorOptions)
        {
            if (_authToken is AuthenticationToken authToken)
            {
                var userRightKey = await _psrApi.MultiFactorAuthServiceClient.GetCurrentUserRightKey();
                // The user right key is required in both modes, although only the local-hash mode
                // decrypts it.
                if (string.IsNullOrWhiteSpace(userRightKey)) throw new Exception("No user right key");

                if (_activeDirectoryAuth)
                {
                    authToken.UserHashSign = authToken.UserHash;
                }
                else
                {
                    // The password decrypts the user right key into a private key, which then
                    // signs the hash computed earlier.
                    var urkData = Convert.FromBase64String(userRightKey);
                    var decryptedUrk = EncryptionManager.Decrypt(password.GetBytes(), urkData);
                    var signedHash = SignHash(_userHash, decryptedUrk);
                    authToken.UserHashSign = Convert.ToBase64String(signedHash);
                }

                _authOptions = await _psrApi.MultiFactorAuthServiceClient.GetClientAuthOptions();
                var authOption = _authOptions?.FirstOrDefault();

                // Supplied multi-factor values are written only into the first option, and the
                // token carries them only when fields were passed in.
                if (multiFactorOptions != null && _authOptions != null && authOption != null)
                {
                    foreach (var mfa in multiFactorOptions)
                    {
                        authOption.SetFieldValue(mfa.Type, mfa.Value);
                    }

                    authToken.AuthOptions = authOption.ToSerializationString();
                }
                
                _psrApi.MaintenanceServiceClient.Token = _authToken;
                _psrApi.MultiFactorAuthServiceClient.Token = _authToken;
                _psrApi.ServiceClient.Token = _authToken;
            }
        }

        /// <summary>
        /// No options means no second factor, so the result is Success; an empty value in any field
        /// other than None means the caller must supply more data; otherwise the server decides.
        /// </summary>
        private Task<InternalObjects.PsrAuthenticationResult> CheckAuthentication()
        {
            if (_authOptions == null || _authOptions.Count == 0)
            {
                return Task.FromResult(InternalObjects.PsrAuthenticationResult.Success);
            }

            if (_authOptions[0]._resultValues.Where(rv => rv.Key != PsrMultiFactorField.None)
                .Any(rv => string.IsNullOrWhiteSpace(rv.Value)))
            {
                return Task.FromResult(InternalObjects.PsrAuthenticationResult.MoreClientDataRequired);
            }

            // The whole option list is sent as JSON, encoded in UTF-8 and then Base64.
            return _psrApi.MultiFactorAuthServiceClient.CheckAuthentication(Convert.ToBase64String(
                Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(_authOptions))));
        }

        private async Task<InternalObjects.PsrAuthenticationResult> OpenWebServiceSession(
            InternalObjects.PsrAuthenticationResult authenticationResult, string password)
        {
            switch (authenticationResult)
            {
                // A server rejection becomes an exception rather than a returned result.
                case InternalObjects.PsrAuthenticationResult.Failed:
                    throw new PsrApiException(PsrApiExceptionCode.MultiFactorAuthenticationFailed);
                case InternalObjects.PsrAuthenticationResult.Success:
                    // Only a successful check opens a session; the session id and CSRF token both
                    // depend on it.
                    var sessionId = await _psrApi.ServiceClient.OpenSession();
                    if (string.IsNullOrWhiteSpace(sessionId)) throw new Exception("No session ID");

                    if (_authToken is AuthenticationToken sessionAuthToken)
                    {
                        sessionAuthToken.SessionId = sessionId;
                    }

                    _psrApi.MaintenanceServiceClient.Token = _authToken;
                    _psrApi.MultiFactorAuthServiceClient.Token = _authToken;
                    _psrApi.ServiceClient.Token = _authToken;
                    await SetCsrfToken(password);
                    return authenticationResult;
                // Any other result, such as MoreClientDataRequired, is passed back without opening
                // a session.
                default:
                    return authenticationResult;
            }
        }

        private byte[] SignHash(byte[] hash, byte[] decryptedPrivateKey)
        {
            return EncryptionManager.SignData(decryptedPrivateKey, hash);
        }

        private async Task SetCsrfToken(string password)
        {
            // Decrypts the user right key again, because the key is not kept after
            // PrepareWebService.
            var urk = await _psrApi.MultiFactorAuthServiceClient.GetCurrentUserRightKey();
            var urkData = Convert.FromBase64String(urk);
            var decryptedUrk = EncryptionManager.Decrypt(password.GetBytes(), urkData);
            var timeData = DateTime.UtcNow.ToString("s") + "Z"; // Example: 2021-05-06T00:36:54Z
            // SHA-256 of "sessionId;time" rendered as 64 lowercase hex characters, and it is this
            // text that gets signed.
            var sessionIdAndTimeData = Sha256Hash(_authToken.SessionId + ";" + timeData);
            var csrfToken = Convert.ToBase64String(SignHash(sessionIdAndTimeData.GetBytes(), decryptedUrk));
            // The server receives the signature together with the session id and timestamp it was
            // computed from, joined by semicolons.
            _psrApi.ServiceClient.CsrfToken = csrfToken + ";" + _authToken.SessionId + ";" + timeData;
        }

        private void InitializeAuthToken()
        {
            _authToken = GetNewAuthToken();
        }
        
        private AuthenticationToken GetNewAuthToken()
        {
            EnsureClientMetadata();
            return new AuthenticationToken
            {
                ClientVersion = _clientVersion,
                ClientInstanceId = _clientInstanceId,
                ClientType = _clientType
            };
        }

        /// <summary>
        /// Runs for every new token, so changes to ApiOptions take effect at the next login;
        /// non-blank options override the defaults.
        /// </summary>
        private void EnsureClientMetadata()
        {
            _clientType = "PsrApiCs";
            _clientVersion = GetVersionFromAssembly();

            if (!string.IsNullOrWhiteSpace(_psrApi.ApiOptions?.ClientName))
            {
                _clientType = _psrApi.ApiOptions.ClientName;
            }

            if (_psrApi.ApiOptions?.ClientVersion != null)
            {
                _clientVersion = _psrApi.ApiOptions.ClientVersion.ToString();
            }
        }

        /// <summary>
        /// Without the option, the default applies; with it, the parsed value applies, falling back
        /// to 60 minutes on bad input.
        /// </summary>
        private async Task InitializeSessionExpiration()
        {
            const int defaultSessionExpirationInMinutes = 60 * 6; // 6 hours
            var sessionInactivityInMinutes = defaultSessionExpirationInMinutes;
            var sessionMode =
                await _optionManager.GetOption<PsrOptionList>("SessionInactivityClearMode", _psrApi.CurrentUser);
            if (sessionMode != null)
            {
                sessionInactivityInMinutes = ParseSessionExpirationOption(sessionMode.ValueSelectedItem);
            }

            // One second short of the full period, e.g. 60 minutes gives 60 * 60000 - 1000 =
            // 3,599,000 ms.
            _sessionExpirationDuration = sessionInactivityInMinutes * 60000 - 1000;
            _sessionExpirationTimer.Interval = _sessionExpirationDuration.Value;
            _sessionExpirationTimer.Start();
            UpdateSessionExpiration();
        }

        /// <summary>
        /// Has an event-handler signature so that activity events can push the deadline forward.
        /// </summary>
        public void UpdateSessionExpiration(object sender, EventArgs e)
        {
            UpdateSessionExpiration();
        }

        private void UpdateSessionExpiration()
        {
            // Ignored after logout or cleanup, because cleanup sets the duration to null.
            if (_psrApi.SessionState != PsrSessionState.Connected || !_sessionExpirationDuration.HasValue) return;

            // The published deadline is now plus the period, and the timer is restarted to match.
            _psrApi.SessionExpirationUtc =
                DateTime.UtcNow.AddMilliseconds(_sessionExpirationDuration.Value);
            _sessionExpirationTimer.Restart();
        }

        /// <summary>
        /// Async void because it is a timer event; the guard skips a session that was already
        /// closed.
        /// </summary>
        private async void SessionExpirationTimerOnElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (_psrApi.SessionState != PsrSessionState.Connected ||
                !_sessionExpirationDuration.HasValue) return;

            await Logout();
            _sessionExpiredCallback?.Invoke();
        }

        /// <summary>
        /// Takes minutes from values shaped like RemoveSessionAfterNMinutes, ignoring case, e.g.
        /// "RemoveSessionAfter30Minutes" gives 30, 5000 is capped at 2880 (two days), and 0, empty
        /// or unmatched text gives 60.
        /// </summary>
        private int ParseSessionExpirationOption(string selectedOptionValue)
        {
            if (string.IsNullOrEmpty(selectedOptionValue))
            {
                return 60;
            }

            var regex = new System.Text.RegularExpressions.Regex(@"^RemoveSessionAfter([\d]+)Minutes$",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            var match = regex.Match(selectedOptionValue);
            if (match.Success)
            {
                try
                {
                    // A digit run too large for an int throws, and the catch turns that into the
                    // 60-minute fallback.
                    var minutes = Convert.ToInt32(match.Groups[1].Value);
                    if (minutes > TimeSpan.FromDays(2).TotalMinutes)
                    {
                        return (int)TimeSpan.FromDays(2).TotalMinutes;
                    }

                    if (minutes > 0)
                    {
                        return minutes;
                    }
                }
                catch
                {
                    //ignored
                }
            }

            return 60;
        }
        
        private static string GetVersionFromAssembly()
        {
            var version = Version.Parse("0.0.0.0");
            if (Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyFileVersionAttribute), true)
                    .FirstOrDefault() is AssemblyFileVersionAttribute versionAttr)
            {
                // A version string that cannot be parsed sets version to null, so the method then
                // returns null.
                Version.TryParse(versionAttr.Version, out version);
            }

            return version?.ToString();
        }
        
        private static string Sha256Hash(string input)
        {
            using var hash = HashAlgorithm.Create(HashAlgorithmName.SHA256.Name);
            // Returns null when no SHA-256 implementation can be created.
            return hash == null ? null : ToHex(hash.ComputeHash(input.GetBytes()));
        }
        
        /// <summary>
        /// Lowercase two-digit hex per byte, e.g. bytes 10 and 255 give "0aff".
        /// </summary>
        private static string ToHex(byte[] bytes)
        {
            var result = new StringBuilder(bytes.Length * 2);
        
            foreach (var b in bytes)
            {
                result.Append(b.ToString("x2"));
            }
        
            return result.ToString();
        }
    }
}
