/*
 * Supplies the tests' shared helpers: item ids, current one-time codes and a sign-in that must
 * complete without a second factor. xUnit's IAsyncLifetime runs the start and stop around each
 * test.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using OtpNet;
using PsrApi.Data;
using PsrServer;
using Xunit;

namespace PsrApiTests
{
    /// <summary>
    /// Starts the server stand-in, fresh from its seed, on a free 127.0.0.1 port for each test.
    /// </summary>
    public abstract class StandInTest : IAsyncLifetime
    {
        protected const string BobSecret = "JBFHX9CSUMMI2IFV";
        private WebApplication _server;
        protected string Url;

        public async Task InitializeAsync()
        {
            // Port 0 lets the system pick the port, so Url is read from Urls only after
            // StartAsync.
            _server = PsrServerStandIn.Create(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
            await _server.StartAsync();
            Url = _server.Urls.First();
        }

        public async Task DisposeAsync()
        {
            await _server.DisposeAsync();
        }

        /// <summary>
        /// The seed's container item with the given number (1 mail ... 8 ledger).
        /// </summary>
        protected static PsrContainerItem Item(int number, bool encrypted = true)
        {
            // number must be a single digit: 2 gives an id ending in 000000000002, while 10 makes
            // the last group 13 digits long and Guid.Parse throws.
            return new PsrContainerItem { Id = Guid.Parse("c0a80101-0000-4000-8000-00000000000" + number), Encrypted = encrypted };
        }

        protected static string OneTimePassword(string base32Secret)
        {
            // OtpNet's default step, digit count and hash apply, and the code is for the current
            // time.
            return new Totp(Base32Encoding.ToBytes(base32Secret)).ComputeTotp();
        }

        protected async Task<PsrApi.PsrApi> SignIn(string user, string password, Action sessionExpired = null)
        {
            var api = new PsrApi.PsrApi(Url, null, sessionExpired);
            Assert.Null(await api.AuthenticationManager.Login("main", user, password));
            return api;
        }
    }
}
