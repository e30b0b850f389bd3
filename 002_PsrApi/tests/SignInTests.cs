/*
 * Tests AuthenticationManager's Login, Logout and SetSession against a fresh server. A completed
 * sign-in must leave the session connected, with keys, a CSRF token, an expiry and a realtime
 * socket; a failure must leave it disconnected. Login returns null once signed in, and a request
 * naming the required fields while a second factor is still open.
 */
using System;
using System.Threading.Tasks;
using PsrApi;
using PsrApi.Data.Enums;
using Xunit;

namespace PsrApiTests
{
    public class SignInTests : StandInTest
    {
        [Fact]
        public async Task LoginOpensSessionWithKeysAndRealtime()
        {
            var api = await SignIn("alice", "Alice-Pass1");

            Assert.Equal(PsrSessionState.Connected, api.SessionState);
            Assert.Equal("alice", api.CurrentUser.UserName);
            Assert.False(string.IsNullOrEmpty(api.ServiceClient.Token.SessionId));
            // The server splits the CSRF token at semicolons into signature, session id and time,
            // and verifies the signature over the SHA-256 hex of id;time, so the middle part must
            // be this session's id.
            Assert.EndsWith(";" + api.ServiceClient.Token.SessionId + ";" + api.ServiceClient.CsrfToken.Split(';')[2], api.ServiceClient.CsrfToken);
            Assert.NotNull(api.UserKeyManager.GetUserPrivateKey());
            // The seed's 30 minutes, less a second.
            Assert.InRange(api.SessionExpirationUtc.Value - DateTime.UtcNow, TimeSpan.FromSeconds(1790), TimeSpan.FromSeconds(1799));
            // The server's realtime socket accepts only a valid session and answers 401 otherwise.
            Assert.True(api.AuthenticationManager.IsRealtimeConnected());
        }

        [Fact]
        public async Task WrongPasswordIsRefused()
        {
            var api = new PsrApi.PsrApi(Url);

            var error = await Assert.ThrowsAsync<PsrApiException>(() => api.AuthenticationManager.Login("main", "alice", "wrong"));

            Assert.Equal(PsrApiExceptionCode.UserAuthenticationFailed, error.ExceptionCode);
            Assert.Equal(PsrSessionState.Disconnected, api.SessionState);
        }

        [Fact]
        public async Task SecondFactorIsAskedForAndChecked()
        {
            var api = new PsrApi.PsrApi(Url);

            var request = await api.AuthenticationManager.Login("main", "bob", "Bob-Pass1");

            Assert.Equal(PsrMultiFactorAuthType.GoogleAuthenticator, request.AuthenticatorType);
            var field = Assert.Single(request.RequiredFields);
            Assert.Equal(PsrMultiFactorField.OneTimeToken, field.Type);
            field.Value = "000000";
            // The same field objects are sent again after the failure; only their value changes.
            var error = await Assert.ThrowsAsync<PsrApiException>(() => api.AuthenticationManager.Login("main", "bob", "Bob-Pass1", request.RequiredFields));
            Assert.Equal(PsrApiExceptionCode.MultiFactorAuthenticationFailed, error.ExceptionCode);
            field.Value = OneTimePassword(BobSecret);
            Assert.Null(await api.AuthenticationManager.Login("main", "bob", "Bob-Pass1", request.RequiredFields));
            Assert.Equal(PsrSessionState.Connected, api.SessionState);
        }

        [Fact]
        public async Task DirectoryUserSignsInWithPasswordSealedToServerKey()
        {
            // The test expects the path where GetOrganisationUnitServerPublicKey gives the server
            // key, which the server grants only to directory users, whose password is then sealed
            // to that key instead of hashed.
            var api = await SignIn("dave", "Dave-Pass1");

            Assert.Equal("dave", api.CurrentUser.UserName);
            Assert.NotNull(api.UserKeyManager.GetUserPrivateKey());
        }

        [Fact]
        public async Task LogoutClosesServerSessionOnce()
        {
            var api = await SignIn("alice", "Alice-Pass1");
            // Token and user id are taken before Logout because it clears CurrentUser.
            var token = api.ServiceClient.Token;
            var userId = api.CurrentUser.Id;

            await api.AuthenticationManager.Logout();
            // The second Logout must not throw once the session is gone.
            await api.AuthenticationManager.Logout();

            Assert.Equal(PsrSessionState.Disconnected, api.SessionState);
            Assert.Null(api.CurrentUser);
            Assert.False(api.AuthenticationManager.IsRealtimeConnected());
            // CloseSession removed the session on the server, so reusing the old token from
            // another PsrApi gives SessionInvalid.
            var error = await Assert.ThrowsAsync<PsrApiException>(() =>
                new PsrApi.PsrApi(Url).AuthenticationManager.SetSession(userId, token, api.UserKeyManager.Keys));
            Assert.Equal(PsrApiExceptionCode.SessionInvalid, error.ExceptionCode);
        }

        [Fact]
        public async Task SetSessionRestoresSessionWithoutPassword()
        {
            var first = await SignIn("alice", "Alice-Pass1");
            var api = new PsrApi.PsrApi(Url);

            // Restoring needs only the user id, token and keys of a live session; no password is
            // sent.
            await api.AuthenticationManager.SetSession(first.CurrentUser.Id, first.ServiceClient.Token, first.UserKeyManager.Keys);

            Assert.Equal(PsrSessionState.Connected, api.SessionState);
            Assert.Equal("alice", api.CurrentUser.UserName);
            Assert.True(api.AuthenticationManager.IsRealtimeConnected());
            Assert.Equal("mail-secret", await api.UserKeyManager.DecryptContainerItem(Item(1)));
        }

        [Fact]
        public async Task InactivityLogsOutThenCallsBack()
        {
            var expired = new TaskCompletionSource<PsrSessionState>();
            PsrApi.PsrApi api = null;
            // api is declared first so the callback can read it; TrySetResult keeps a repeated
            // call harmless.
            api = await SignIn("frank", "Frank-Pass1", () => expired.TrySetResult(api.SessionState));
            var deadline = api.SessionExpirationUtc.Value;
            Assert.InRange(deadline - DateTime.UtcNow, TimeSpan.FromSeconds(55), TimeSpan.FromSeconds(59));

            await Task.Delay(1000);
            // Activity after a second must move the deadline later.
            api.AuthenticationManager.UpdateSessionExpiration(null, EventArgs.Empty);
            Assert.True(api.SessionExpirationUtc > deadline);

            // The 90-second delay bounds the wait, so a missing callback fails the test instead of
            // hanging it.
            Assert.Same(expired.Task, await Task.WhenAny(expired.Task, Task.Delay(TimeSpan.FromSeconds(90))));
            Assert.Equal(PsrSessionState.Disconnected, await expired.Task);
            Assert.Null(api.SessionExpirationUtc);
        }
    }
}
