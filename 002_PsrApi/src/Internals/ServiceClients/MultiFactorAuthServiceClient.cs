/*
 * Sign-in calls to the "MultiFactorAuth" service. Each method posts its arguments through
 * ServiceClientBase.Call under its own name. The first three serve the older procedure and the
 * last two the step-wise one.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using PsrApi.Data.Authentication;
using PsrApi.Internals.AuthFlow.Data;
using PsrApi.Internals.InternalObjects;

namespace PsrApi.Internals.ServiceClients
{
    /// <summary>
    /// The sign-in calls: the older procedure's user key and second factor, and the newer step-wise
    /// procedure.
    /// </summary>
    internal class MultiFactorAuthServiceClient : ServiceClientBase
    {
        public MultiFactorAuthServiceClient(HttpClient httpClient) : base(httpClient, "MultiFactorAuth")
        {
        }

        public Task<string> GetCurrentUserRightKey() => Call<string>(nameof(GetCurrentUserRightKey));

        public Task<List<AuthOption>> GetClientAuthOptions() => Call<List<AuthOption>>(nameof(GetClientAuthOptions));

        public Task<PsrAuthenticationResult> CheckAuthentication(string authOptions) =>
            Call<PsrAuthenticationResult>(nameof(CheckAuthentication), authOptions);

        /// <summary>
        /// The answer is decoded with ReadSettings, whose "$type" handling picks the concrete
        /// AuthenticationResult subclass that the flow switches on.
        /// </summary>
        public Task<AuthenticationResult> StartAuthentication(string database, string username) =>
            Call<AuthenticationResult>(nameof(StartAuthentication), database, username);

        /// <summary>
        /// The arguments are sent as one positional JSON array, so their order has to match the
        /// server's parameters.
        /// </summary>
        public Task<AuthenticationResult> Authenticate(Guid authenticationId, string authType, List<AuthenticationField> fields) =>
            Call<AuthenticationResult>(nameof(Authenticate), authenticationId, authType, fields);
    }
}
