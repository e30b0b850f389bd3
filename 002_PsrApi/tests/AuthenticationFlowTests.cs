/*
 * Drives the library's step-wise sign-in against a fresh server for each test. Each test starts a
 * flow, reads the single possible requirement, fills its one field and passes it back to
 * Authenticate until IsAuthenticated. The cases are a password plus one-time password, a refused
 * password, an authenticator set-up, and a database where StartAuthentication fails, which leads
 * to the older calls and a forced password change.
 */
using System.Linq;
using System.Threading.Tasks;
using PsrApi;
using PsrApi.Data.Enums;
using PsrApi.Internals.AuthFlow;
using PsrApi.Internals.AuthFlow.Data;
using Xunit;

namespace PsrApiTests
{
    public class AuthenticationFlowTests : StandInTest
    {
        /// <summary>
        /// Single throws unless the step offers exactly one requirement with exactly one field, and
        /// the cast throws for any other requirement type, so a changed server step fails here; the
        /// filled object is what Authenticate takes back.
        /// </summary>
        private static FillableAuthentication Fill(IAuthenticationFlow flow, string value)
        {
            var requirement = flow.GetNextRequirement().PossibleRequirements.Single();
            ((DynamicFillableAuthentication)requirement).Fields.Single().Value = value;
            return requirement;
        }

        [Fact]
        public async Task NewProcedureSignsInWithSecondFactor()
        {
            var api = new PsrApi.PsrApi(Url);
            var flow = api.CreateAuthenticationFlow("main", "bob");

            await flow.StartLogin();
            Assert.True(flow.GetNextRequirement().PossibleRequirements.Single().IsPasswordAuthentication());
            // The server wants a signature over random data right after the password and refuses
            // the second factor without it, so seeing GoogleAuthCredentialRequirement next shows
            // the flow answered that step by itself.
            await flow.Authenticate(Fill(flow, "Bob-Pass1"));
            Assert.Equal("GoogleAuthCredentialRequirement", flow.GetNextRequirement().PossibleRequirements.Single().AuthType);
            await flow.Authenticate(Fill(flow, OneTimePassword(BobSecret)));

            Assert.True(flow.IsAuthenticated);
            Assert.Null(flow.GetNextRequirement());
            Assert.Equal("bob", flow.GetNameOfUser());
            Assert.Equal(PsrSessionState.Connected, api.SessionState);
            // Decrypting an item checks that the keys from the completed result reached
            // UserKeyManager.
            Assert.Equal("payroll-secret", await api.UserKeyManager.DecryptContainerItem(Item(6)));
        }

        [Fact]
        public async Task NewProcedureWrongPasswordFails()
        {
            var flow = new PsrApi.PsrApi(Url).CreateAuthenticationFlow("main", "alice");
            await flow.StartLogin();

            // The server answers a wrong hash with AuthenticationResultLoginFailed and drops the
            // pending login, which the library must report as UserAuthenticationFailed.
            var error = await Assert.ThrowsAsync<PsrApiException>(() => flow.Authenticate(Fill(flow, "wrong")));

            Assert.Equal(PsrApiExceptionCode.UserAuthenticationFailed, error.ExceptionCode);
            Assert.False(flow.IsAuthenticated);
        }

        [Fact]
        public async Task NewProcedureSetsUpAuthenticator()
        {
            var flow = new PsrApi.PsrApi(Url).CreateAuthenticationFlow("main", "carol");
            await flow.StartLogin();
            await flow.Authenticate(Fill(flow, "Carol-Pass1"));

            var requirements = flow.GetNextRequirement();
            Assert.True(requirements.IsConfiguration);
            var configuration = Assert.IsType<FillableGoogleAuthConfiguration>(requirements.PossibleRequirements.Single());
            // The server makes the new secret when set-up is due and sends it as bytes; the code
            // is computed from SecretBase32, so the two must encode the same secret for the
            // one-time check to pass.
            configuration.Fields.Single().Value = OneTimePassword(configuration.SecretBase32);
            await flow.Authenticate(configuration);

            Assert.True(flow.IsAuthenticated);
        }

        [Fact]
        public async Task OldProcedureWhenNewIsDownWithForcedPasswordChange()
        {
            const string erinSecret = "KRUGS4ZANFZSAYJA";
            var flow = new PsrApi.PsrApi(Url).CreateAuthenticationFlow("legacy", "erin");
            await flow.StartLogin();
            await flow.Authenticate(Fill(flow, "Erin-Pass1"));
            await flow.Authenticate(Fill(flow, OneTimePassword(erinSecret)));

            var change = Assert.IsType<FillableChangePasswordAuthentication>(flow.GetNextRequirement().PossibleRequirements.Single());
            change.NewPassword = "erin-Pass-12";
            // The new password holds the username, so only the forbidden-word rule may fail.
            Assert.Equal(new[] { PsrApiExceptionCode.PasswordContainsForbiddenWord }, change.CheckPolicy().Errors);
            change.NewPassword = "New-Pass-12";
            Assert.True(change.CheckPolicy().IsValid);
            await flow.Authenticate(change);
            Assert.True(flow.IsAuthenticated);

            // A new PsrApi keeps nothing from the flow, so the refused old password and the
            // accepted new one show the change was stored on the server.
            var api = new PsrApi.PsrApi(Url);
            var error = await Assert.ThrowsAsync<PsrApiException>(() => api.AuthenticationManager.Login("legacy", "erin", "Erin-Pass1"));
            Assert.Equal(PsrApiExceptionCode.UserAuthenticationFailed, error.ExceptionCode);
            var request = await api.AuthenticationManager.Login("legacy", "erin", "New-Pass-12");
            request.RequiredFields.Single().Value = OneTimePassword(erinSecret);
            Assert.Null(await api.AuthenticationManager.Login("legacy", "erin", "New-Pass-12", request.RequiredFields));
        }
    }
}
