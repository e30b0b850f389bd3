// Stand-in for the password server, which cannot be had: a small HTTP server on the address given
// with --urls that keeps databases, users, keys, rights, seals and options from seed.json, makes
// the keys itself at start with the encryption library's stand-in, computes every answer from that
// data and checks what the client sends. It follows the wire form described at the top of the
// library's ServiceClientBase and answers only the calls that the library makes.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JalrotorEncryptionLibV2.JalrotorEncryption;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OtpNet;

namespace PsrServer
{
    public static class PsrServerStandIn
    {
        public static void Main(string[] args)
        {
            Create(args).Run();
        }

        public static WebApplication Create(string[] args)
        {
            var data = new ServerData(Path.Combine(AppContext.BaseDirectory, "seed.json"));
            var app = WebApplication.CreateBuilder(args).Build();
            app.UseWebSockets();
            app.Map("/realtime", data.Realtime);
            app.MapPost("/{service}/{method}", data.Handle);
            return app;
        }
    }

    public class ServerError : Exception
    {
        public string Code { get; }

        public ServerError(string code) : base(code)
        {
            Code = code;
        }
    }

    public class SeedUser
    {
        public Guid Id;
        public string Database, UserName, Password, GoogleAuthenticatorSecret;
        public bool GoogleAuthenticatorSetupDue, Directory, MustChangePassword;
        public List<string> Roles = new List<string>();
        public Dictionary<string, string> Options = new Dictionary<string, string>();
        public byte[] PublicKey, Salt, UserHash, UserRightKey;
    }

    public class SeedRole
    {
        public Guid Id;
        public string Name;
        public byte[] PublicKey;
    }

    public class SeedSeal
    {
        public Guid Id = Guid.NewGuid();
        public List<string> ReleasedTo = new List<string>();
        public DateTime? ReleaseExpiresUtc;
        public byte[] Key = RandomNumberGenerator.GetBytes(32);
    }

    public class SeedContainerItem
    {
        public Guid Id;
        public string Name, Value;
        public bool Encrypted = true;
        public List<string> Legitimates = new List<string>();
        public SeedSeal Seal;
    }

    public class Seed
    {
        public int EncryptionVersion;
        public List<JObject> Databases;
        public JObject UserPolicy;
        public Dictionary<string, string> Options;
        public List<SeedRole> Roles;
        public List<SeedUser> Users;
        public List<SeedContainerItem> ContainerItems;
    }

    public class DataRight
    {
        public Guid DataId, LegitimateId;
        public byte[] LegitimatePublicKey, RightKey;
        public Guid? SealId;
    }

    public class Session
    {
        public string Id = Guid.NewGuid().ToString("N"), Key = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
        public SeedUser User;
    }

    /// <summary>
    /// A sign-in of the step-wise procedure: what the user has proven so far.
    /// </summary>
    public class PendingLogin
    {
        public Guid Id = Guid.NewGuid();
        public SeedUser User;
        public bool Password, Signature, SecondFactor;
        public byte[] DataToSign = RandomNumberGenerator.GetBytes(32);
        public string NewGoogleAuthenticatorSecret;
    }

    public class ServerData
    {
        private const string Structure = "PsrDataLayer.Structure.Jalrotor";
        private const string Auth = "PsrAuthenticationObjectLib.Authentication.";
        private readonly Seed _seed;
        private readonly byte[] _serverPublicKey, _serverPrivateKey;
        private readonly List<DataRight> _rights = new List<DataRight>();
        private readonly Dictionary<Guid, byte[]> _sealedValues = new Dictionary<Guid, byte[]>();
        private readonly ConcurrentDictionary<string, Session> _sessions = new ConcurrentDictionary<string, Session>();
        private readonly ConcurrentDictionary<Guid, PendingLogin> _logins = new ConcurrentDictionary<Guid, PendingLogin>();

        public ServerData(string seedFile)
        {
            _seed = JsonConvert.DeserializeObject<Seed>(File.ReadAllText(seedFile));
            JalrotorEncryption.GenerateKeyPair(out _serverPublicKey, out _serverPrivateKey);
            var privateKeys = new Dictionary<Guid, byte[]>();
            foreach (var user in _seed.Users)
            {
                JalrotorEncryption.GenerateKeyPair(out user.PublicKey, out var privateKey);
                privateKeys[user.Id] = privateKey;
                SetPassword(user, user.Password, privateKey);
            }

            foreach (var role in _seed.Roles)
            {
                JalrotorEncryption.GenerateKeyPair(out role.PublicKey, out var rolePrivateKey);
                foreach (var user in _seed.Users.Where(u => u.Roles.Contains(role.Name)))
                {
                    AddRight(role.Id, user.Id, user.PublicKey, rolePrivateKey, null);
                }
            }

            foreach (var item in _seed.ContainerItems)
            {
                var dataKey = RandomNumberGenerator.GetBytes(32);
                _sealedValues[item.Id] = JalrotorEncryption.Encrypt(dataKey, Encoding.UTF8.GetBytes(item.Value));
                foreach (var (id, publicKey) in item.Legitimates.Select(Legitimate))
                {
                    AddRight(item.Id, id, publicKey, dataKey, item.Seal);
                }
            }
        }

        /// <summary>
        /// The user or role of that name, with its public key.
        /// </summary>
        private (Guid Id, byte[] PublicKey) Legitimate(string name)
        {
            var user = _seed.Users.FirstOrDefault(u => u.UserName == name);
            var role = _seed.Roles.FirstOrDefault(r => r.Name == name);
            return (user?.Id ?? role.Id, user?.PublicKey ?? role.PublicKey);
        }

        private void AddRight(Guid dataId, Guid legitimateId, byte[] publicKey, byte[] key, SeedSeal seal)
        {
            _rights.Add(new DataRight
            {
                DataId = dataId, LegitimateId = legitimateId, LegitimatePublicKey = publicKey, SealId = seal?.Id,
                RightKey = seal == null ? JalrotorEncryption.EncryptWithPublicKey(publicKey, key) : JalrotorEncryption.Encrypt(seal.Key, key)
            });
        }

        private static void SetPassword(SeedUser user, string password, byte[] privateKey)
        {
            user.Salt = null;
            user.UserHash = JalrotorEncryption.CalculateUserAuthenticationHash(Encoding.UTF8.GetBytes(password), ref user.Salt);
            user.UserRightKey = JalrotorEncryption.Encrypt(Encoding.UTF8.GetBytes(password), privateKey);
        }

        public async Task Handle(HttpContext context, string service, string method)
        {
            var args = JArray.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync());
            object result;
            try
            {
                var token = ReadToken(context.Request);
                result = service switch
                {
                    "Maintenance" => Maintenance(method, token, args),
                    "MultiFactorAuth" => MultiFactorAuth(method, token, args),
                    "Service" when method == "OpenSession" => OpenSession(token),
                    "Service" => Service(method, CheckSession(context.Request, token), args),
                    _ => throw new ServerError("Unknown")
                };
            }
            catch (ServerError error)
            {
                context.Response.StatusCode = error.Code == "ConnectionToServerDown" ? 503 : 400;
                result = new { error.Code, error.Message };
            }

            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(JsonConvert.SerializeObject(result));
        }

        private static JObject ReadToken(HttpRequest request)
        {
            string header = request.Headers["Token"].FirstOrDefault() ?? request.Headers["token2"].FirstOrDefault();
            return FromBase64Json<JObject>(header) ?? new JObject();
        }

        private static JObject Typed(string typeName, object value)
        {
            var result = JObject.FromObject(value);
            result.AddFirst(new JProperty("$type", typeName));
            return result;
        }

        private SeedUser FindUser(string database, string userName)
        {
            return _seed.Users.FirstOrDefault(u => u.Database == database && u.UserName == userName) ?? throw new ServerError("UserNotFound");
        }

        private object Maintenance(string method, JObject token, JArray args)
        {
            switch (method)
            {
                case "GetEncryptionVersion":
                    return _seed.EncryptionVersion;
                case "GetOrganisationUnitUserGuid":
                    return FindUser((string)token["Database"], (string)args[0]).Id;
                case "GetOrganisationUnitUserSalt":
                    return Convert.ToBase64String(FindUser((string)token["Database"], (string)token["UserName"]).Salt);
                case "GetOrganisationUnitServerPublicKey":
                    return FindUser((string)token["Database"], (string)token["UserName"]).Directory ? Convert.ToBase64String(_serverPublicKey) : "";
            }

            throw new ServerError("Unknown");
        }

        /// <summary>
        /// The user that the token's user hash proves; a directory user's password arrives sealed to
        /// the server key and is checked against the seed, which stands in for the directory.
        /// </summary>
        private SeedUser CheckUserHash(JObject token, bool withSignature)
        {
            var user = FindUser((string)token["Database"], (string)token["UserName"]);
            var userHash = Convert.FromBase64String((string)token["UserHash"] ?? "");
            var valid = user.Directory
                ? Encoding.UTF8.GetString(Decrypt(_serverPrivateKey, userHash)) == user.Password
                : CryptographicOperations.FixedTimeEquals(userHash, user.UserHash);
            if (valid && withSignature)
            {
                var signature = Convert.FromBase64String((string)token["UserHashSign"] ?? "");
                valid = user.Directory
                    ? signature.SequenceEqual(userHash)
                    : JalrotorEncryption.VerifyData(user.PublicKey, userHash, signature);
            }

            return valid ? user : throw new ServerError("UserAuthenticationFailed");
        }

        private static byte[] Decrypt(byte[] key, byte[] data)
        {
            try
            {
                return JalrotorEncryption.Decrypt(key, data);
            }
            catch (Exception)
            {
                return new byte[0];
            }
        }

        private static bool CheckOneTimePassword(string secret, string code)
        {
            return secret != null && code != null &&
                   new Totp(Base32Encoding.ToBytes(secret)).VerifyTotp(code, out _, VerificationWindow.RfcSpecifiedNetworkDelay);
        }

        /// <summary>
        /// The older procedure's second factor: the one-time password in an auth option's values.
        /// </summary>
        private static bool CheckAuthOption(SeedUser user, JObject authOption)
        {
            return user.GoogleAuthenticatorSecret == null ||
                   CheckOneTimePassword(user.GoogleAuthenticatorSecret, (string)authOption?["_resultValues"]?["OneTimeToken"]);
        }

        private static T FromBase64Json<T>(string value) where T : JToken
        {
            return value == null ? null : (T)JToken.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(value)));
        }

        private object MultiFactorAuth(string method, JObject token, JArray args)
        {
            switch (method)
            {
                case "GetCurrentUserRightKey":
                    return Convert.ToBase64String(CheckUserHash(token, false).UserRightKey);
                case "GetClientAuthOptions":
                    var user = CheckUserHash(token, true);
                    if (user.GoogleAuthenticatorSecret == null && !user.GoogleAuthenticatorSetupDue) return new object[0];
                    return new[]
                    {
                        Typed("JalrotorAuthOptionsLib.AuthOption, JalrotorAuthOptionsLib", new
                        {
                            GuId = user.Id, AuthType = "GoogleAuthenticator", IsMandatory = true, DisplayName = "Google Authenticator",
                            AuthenticatorNeedsToBeInitialized = user.GoogleAuthenticatorSecret == null,
                            _resultValues = Typed("System.Collections.Generic.Dictionary`2[[JalrotorAuthOptionsLib.AuthOption+RequiredFieldsFlags, JalrotorAuthOptionsLib],[System.String, mscorlib]], mscorlib",
                                new { OneTimeToken = "" })
                        })
                    };
                case "CheckAuthentication":
                    var options = FromBase64Json<JArray>((string)args[0]);
                    return CheckAuthOption(CheckUserHash(token, true), options.FirstOrDefault() as JObject) ? "Success" : "Failed";
                case "StartAuthentication":
                    if (_seed.Databases.Any(d => (string)d["Name"] == (string)args[0] && !(bool)d["NewProcedure"]))
                    {
                        throw new ServerError("ConnectionToServerDown");
                    }

                    var login = new PendingLogin { User = FindUser((string)args[0], (string)args[1]) };
                    _logins[login.Id] = login;
                    return Requirements(login, "PossibleAuthCredentialRequirements", "AuthCredentialRequirement.PasswordHashCredentialRequirement",
                        new { Name = "Password", Salt = Convert.ToBase64String(login.User.Salt), Fields = Fields("password", "Password") });
                case "Authenticate":
                    return Authenticate(_logins.TryGetValue((Guid)args[0], out var pending) ? pending : throw new ServerError("UserAuthenticationFailed"),
                        (string)args[1], ((JArray)args[2]).ToDictionary(f => (string)f["Key"], f => (string)f["Value"]));
            }

            throw new ServerError("Unknown");
        }

        private static JObject Fields(string key, string fieldType)
        {
            return Typed(Auth + "AuthFields.AuthenticationFieldCollection, PsrAuthenticationObjectLib", new
            {
                Fields = Typed("System.Collections.Generic.Dictionary`2[[System.String, mscorlib],[PsrAuthenticationObjectLib.Authentication.AuthFields.AuthenticationField, PsrAuthenticationObjectLib]], mscorlib",
                    new Dictionary<string, JObject> { [key] = Typed(Auth + "AuthFields.AuthenticationField, PsrAuthenticationObjectLib", new { Key = key, FieldType = fieldType }) })
            });
        }

        private static JObject Requirements(PendingLogin login, string resultType, string requirementType, object requirement)
        {
            return Typed(Auth + "AuthResult." + resultType + ", PsrAuthenticationObjectLib", new
            {
                AuthenticationId = login.Id,
                Requirements = new[] { Typed(Auth + "AuthRequirement." + requirementType + ", PsrAuthenticationObjectLib", requirement) }
            });
        }

        /// <summary>
        /// Checks one answer of the step-wise sign-in and gives the next step: password, the user key
        /// signature, the second factor or its set-up, a password change where one is due, then the
        /// completed login with a new session.
        /// </summary>
        private JObject Authenticate(PendingLogin login, string authType, Dictionary<string, string> fields)
        {
            var user = login.User;
            var valid = authType switch
            {
                "PasswordHashCredentialRequirement" => login.Password = CryptographicOperations.FixedTimeEquals(
                    Convert.FromBase64String(fields.GetValueOrDefault("password") ?? ""), user.UserHash),
                "AuthenticationUserKeySignatureRequirement" => login.Signature = login.Password &&
                    JalrotorEncryption.VerifyData(user.PublicKey, login.DataToSign, Convert.FromBase64String(fields["signature"])),
                "GoogleAuthCredentialRequirement" => login.SecondFactor = login.Signature &&
                    CheckOneTimePassword(user.GoogleAuthenticatorSecret, fields.GetValueOrDefault("token")),
                "GoogleAuthConfigurationRequirement" => login.SecondFactor = login.Signature &&
                    CheckOneTimePassword(login.NewGoogleAuthenticatorSecret, fields.GetValueOrDefault("token")),
                "PasswordHashAuthConfigurationRequirement" => login.Signature && login.SecondFactor,
                _ => false
            };
            if (!valid)
            {
                _logins.TryRemove(login.Id, out _);
                return Typed(Auth + "AuthResult.AuthenticationResultLoginFailed, PsrAuthenticationObjectLib", new { AuthenticationId = login.Id });
            }

            if (authType == "GoogleAuthConfigurationRequirement")
            {
                user.GoogleAuthenticatorSecret = login.NewGoogleAuthenticatorSecret;
                user.GoogleAuthenticatorSetupDue = false;
            }
            else if (authType == "PasswordHashAuthConfigurationRequirement")
            {
                ChangePassword(user, fields["salt"], fields["userhash"], fields["userrightkey"]);
            }

            if (!login.Signature)
            {
                return Typed(Auth + "AuthResult.AuthenticationUserKeySignatureRequirement, PsrAuthenticationObjectLib",
                    new { AuthenticationId = login.Id, user.UserRightKey, login.DataToSign });
            }

            if (!login.SecondFactor && user.GoogleAuthenticatorSecret != null)
            {
                return Requirements(login, "PossibleAuthCredentialRequirements", "AuthCredentialRequirement.GoogleAuthCredentialRequirement",
                    new { Name = "Google Authenticator", Fields = Fields("token", "Token") });
            }

            login.SecondFactor = true;
            if (user.GoogleAuthenticatorSetupDue)
            {
                login.NewGoogleAuthenticatorSecret ??= Base32Encoding.ToString(KeyGeneration.GenerateRandomKey(20));
                return Requirements(login, "PossibleAuthConfigurationRequirements", "AuthConfigRequirement.GoogleAuthConfigurationRequirement",
                    new { Name = "Google Authenticator", Secret = Base32Encoding.ToBytes(login.NewGoogleAuthenticatorSecret), Fields = Fields("token", "Token") });
            }

            if (user.MustChangePassword)
            {
                return Requirements(login, "PossibleAuthConfigurationRequirements", "AuthConfigRequirement.PasswordHashAuthConfigurationRequirement",
                    new { Name = "Password", Policy = Typed(Structure + "Policy, PsrDataLayer", _seed.UserPolicy), user.UserRightKey });
            }

            _logins.TryRemove(login.Id, out _);
            var session = NewSession(user);
            return Typed(Auth + "AuthResult.AuthenticationResultCompleted, PsrAuthenticationObjectLib", new
            {
                AuthenticationId = login.Id, UserId = user.Id, user.UserName, SessionId = session.Id, SessionKey = session.Key,
                user.UserRightKey,
                RoleRightKeys = _rights.Where(r => r.LegitimateId == user.Id && _seed.Roles.Any(role => role.Id == r.DataId))
                    .ToDictionary(r => r.DataId, r => r.RightKey)
            });
        }

        private static void ChangePassword(SeedUser user, string salt, string userHash, string userRightKey)
        {
            user.Salt = Convert.FromBase64String(salt);
            user.UserHash = Convert.FromBase64String(userHash);
            user.UserRightKey = Convert.FromBase64String(userRightKey);
            user.MustChangePassword = false;
        }

        private Session NewSession(SeedUser user)
        {
            var session = new Session { User = user };
            _sessions[session.Id] = session;
            return session;
        }

        private string OpenSession(JObject token)
        {
            var user = CheckUserHash(token, true);
            if (user.GoogleAuthenticatorSetupDue) throw new ServerError("AuthenticatorNeedsToBeInitialized");
            if (!CheckAuthOption(user, FromBase64Json<JObject>((string)token["AuthOptions"]))) throw new ServerError("MultiFactorAuthenticationFailed");
            return NewSession(user).Id;
        }

        /// <summary>
        /// The session that the token names; a token2 must also hold its key, and a CSRF token, where
        /// one is sent, must be the session user's signature over "sessionId;time".
        /// </summary>
        private Session CheckSession(HttpRequest request, JObject token)
        {
            if (!_sessions.TryGetValue((string)token["SessionId"] ?? "", out var session) ||
                (token["SessionKey"] != null && (string)token["SessionKey"] != session.Key))
            {
                throw new ServerError("SessionInvalid");
            }

            string csrfToken = request.Headers["CsrfToken"].FirstOrDefault();
            if (csrfToken != null)
            {
                var parts = csrfToken.Split(';');
                var signedText = Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(parts[1] + ";" + parts[2])));
                if (parts[1] != session.Id || !JalrotorEncryption.VerifyData(session.User.PublicKey,
                        Encoding.UTF8.GetBytes(signedText), Convert.FromBase64String(parts[0])))
                {
                    throw new ServerError("CsrfTokenInvalid");
                }
            }

            return session;
        }

        private object Service(string method, Session session, JArray args)
        {
            var user = session.User;
            switch (method)
            {
                case "CloseSession":
                    _sessions.TryRemove(session.Id, out _);
                    return null;
                case "GetOrganisationUnitUser":
                    var found = _seed.Users.FirstOrDefault(u => u.Id == (Guid)args[0]) ?? throw new ServerError("ObjectNotFound");
                    return Typed(Structure + "OrganisationUnitUser, PsrDataLayer", new { found.Id, found.UserName });
                case "DoesCurrentUserNeedToChangePassword":
                    return user.MustChangePassword;
                case "ChangeCurrentOrganisationUnitUserPassword":
                    ChangePassword(user, (string)args[0], (string)args[1], (string)args[2]);
                    return null;
                case "GetOption":
                    var optionUser = _seed.Users.FirstOrDefault(u => u.Id == (Guid)args[1]);
                    var value = optionUser?.Options.GetValueOrDefault((string)args[0]) ?? _seed.Options.GetValueOrDefault((string)args[0]);
                    return value == null ? null : Typed(Structure + "OptionList, PsrDataLayer", new { ValueSelectedItem = value });
                case "GetCategoryPolicy":
                    return Typed(Structure + "Policy, PsrDataLayer", _seed.UserPolicy);
                case "GetUserRoles":
                    var roleUser = _seed.Users.FirstOrDefault(u => u.Id == (Guid)args[0]);
                    return _seed.Roles.Where(r => roleUser?.Roles.Contains(r.Name) == true).Select(r => Typed(Structure + "Role, PsrDataLayer", new { r.Id }));
                case "GetLegitimateDataRight":
                    var right = _rights.FirstOrDefault(r => r.DataId == (Guid)args[0] && r.LegitimateId == (Guid)args[1]);
                    return right == null ? null : TypedRight(right);
                case "GetLegitimateDataRights":
                    return _rights.Where(r => r.DataId == (Guid)args[0]).Select(TypedRight);
                case "BreakSeal":
                    var seal = _seed.ContainerItems.Select(i => i.Seal).FirstOrDefault(s => s?.Id == (Guid)args[0]) ?? throw new ServerError("ObjectNotFound");
                    // A seal key for each user or role that the seal is released to; only a release in
                    // force carries the seal key, sealed to that user or role.
                    var inForce = seal.ReleaseExpiresUtc == null || seal.ReleaseExpiresUtc > DateTime.UtcNow;
                    return Typed(Structure + "Seal, PsrDataLayer", new
                    {
                        seal.Id,
                        Keys = seal.ReleasedTo.Select(Legitimate).Select(l =>
                            Typed(Structure + "SealKey, PsrDataLayer", new
                            {
                                KeyReleases = new[]
                                {
                                    Typed(Structure + "SealKeyRelease, PsrDataLayer", new
                                    {
                                        LegitimateId = l.Id,
                                        LegitimateSealKey = inForce ? JalrotorEncryption.EncryptWithPublicKey(l.PublicKey, seal.Key) : null
                                    })
                                }
                            }))
                    });
                case "GetSealOpenType":
                    var itemSeal = _seed.ContainerItems.FirstOrDefault(i => i.Id == (Guid)args[1] && i.Seal?.Id == (Guid)args[0])?.Seal;
                    if (itemSeal == null) return "NotSealed";
                    return itemSeal.ReleaseExpiresUtc <= DateTime.UtcNow ? "BrokenExpired" : "Broken";
                case "GetContainerItemWithSecretValue":
                    var item = _seed.ContainerItems.FirstOrDefault(i => i.Id == (Guid)args[0]) ?? throw new ServerError("ObjectNotFound");
                    if (!_rights.Any(r => r.DataId == item.Id && (r.LegitimateId == user.Id ||
                                                                 _rights.Any(m => m.DataId == r.LegitimateId && m.LegitimateId == user.Id))))
                    {
                        throw new ServerError("RightNoKey");
                    }

                    return Typed(Structure + "ContainerItem, PsrDataLayer", new
                    {
                        item.Id, item.Name, item.Encrypted,
                        Value = item.Encrypted ? Convert.ToBase64String(_sealedValues[item.Id]) : item.Value
                    });
            }

            throw new ServerError("Unknown");
        }

        private static JObject TypedRight(DataRight right)
        {
            return Typed(Structure + "DataRight, PsrDataLayer", right);
        }

        /// <summary>
        /// The realtime WebSocket, for a valid session only; it stays open until the client closes it.
        /// </summary>
        public async Task Realtime(HttpContext context)
        {
            try
            {
                CheckSession(context.Request, ReadToken(context.Request));
            }
            catch (ServerError)
            {
                context.Response.StatusCode = 401;
                return;
            }

            using var socket = await context.WebSockets.AcceptWebSocketAsync();
            var buffer = new byte[1024];
            while (socket.State == WebSocketState.Open)
            {
                try
                {
                    await socket.ReceiveAsync(buffer, CancellationToken.None);
                }
                catch (WebSocketException)
                {
                    return;
                }
            }
        }
    }
}
