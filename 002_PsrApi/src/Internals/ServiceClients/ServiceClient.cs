/*
 * Calls within a session to the "Service" service. Each method forwards its arguments positionally
 * to ServiceClientBase.Call under the method's name, and managers call these instead of HTTP
 * directly. Besides the token header, each request carries the CsrfToken header once it has been
 * set.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using PsrApi.Data;
using PsrApi.Data.Enums;

namespace PsrApi.Internals.ServiceClients
{
    /// <summary>
    /// Calls within a session.
    /// </summary>
    internal class ServiceClient : ServiceClientBase
    {
        /// <summary>
        /// Null means no CsrfToken header is sent.
        /// </summary>
        public string CsrfToken { get; set; }

        public ServiceClient(HttpClient httpClient) : base(httpClient, "Service")
        {
        }

        protected override void AddHeaders(HttpRequestMessage request)
        {
            // The base method runs first so the session token header is added too.
            base.AddHeaders(request);
            if (CsrfToken != null)
            {
                request.Headers.Add("CsrfToken", CsrfToken);
            }
        }

        public Task<string> OpenSession() => Call<string>(nameof(OpenSession));

        /// <summary>
        /// The non-generic Call deserializes the body as object and discards it; only the error
        /// handling matters here.
        /// </summary>
        public Task CloseSession() => Call(nameof(CloseSession));

        public Task<PsrOrganisationUnitUser> GetOrganisationUnitUser(Guid userId) =>
            Call<PsrOrganisationUnitUser>(nameof(GetOrganisationUnitUser), userId);

        public Task<bool> DoesCurrentUserNeedToChangePassword() => Call<bool>(nameof(DoesCurrentUserNeedToChangePassword));

        /// <summary>
        /// The three values are Base64 strings, passed by OrganisationUnitManager in the order
        /// ResealUserKeyWithPassword returns them.
        /// </summary>
        public Task ChangeCurrentOrganisationUnitUserPassword(string salt, string userHash, string userRightKey) =>
            Call(nameof(ChangeCurrentOrganisationUnitUserPassword), salt, userHash, userRightKey);

        public Task<PsrOption> GetOption(string name, Guid userId) => Call<PsrOption>(nameof(GetOption), name, userId);

        public Task<PsrPolicy> GetCategoryPolicy(PsrPolicyCategory category) => Call<PsrPolicy>(nameof(GetCategoryPolicy), category);

        public Task<List<PsrRole>> GetUserRoles(Guid userId) => Call<List<PsrRole>>(nameof(GetUserRoles), userId);

        public Task<PsrDataRight> GetLegitimateDataRight(Guid dataId, Guid legitimateId, PsrRights right) =>
            Call<PsrDataRight>(nameof(GetLegitimateDataRight), dataId, legitimateId, right);

        public Task<List<PsrDataRight>> GetLegitimateDataRights(Guid dataId, bool includeInherited, bool includeDeactivated) =>
            Call<List<PsrDataRight>>(nameof(GetLegitimateDataRights), dataId, includeInherited, includeDeactivated);

        public Task<PsrSeal> BreakSeal(Guid sealId) => Call<PsrSeal>(nameof(BreakSeal), sealId);

        public Task<PsrSealOpenType> GetSealOpenType(Guid sealId, Guid dataId, Guid userId, bool withReleaseRequests) =>
            Call<PsrSealOpenType>(nameof(GetSealOpenType), sealId, dataId, userId, withReleaseRequests);

        /// <summary>
        /// The reason is sent along with the item id as the second array element.
        /// </summary>
        public Task<PsrContainerItem> GetContainerItemWithSecretValue(Guid containerItemId, string reason) =>
            Call<PsrContainerItem>(nameof(GetContainerItemWithSecretValue), containerItemId, reason);
    }
}
