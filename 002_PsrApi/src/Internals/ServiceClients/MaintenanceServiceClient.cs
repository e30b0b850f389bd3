using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace PsrApi.Internals.ServiceClients
{
    /// <summary>
    /// Calls made before a session exists; the server reads database and user name from the token.
    /// </summary>
    internal class MaintenanceServiceClient : ServiceClientBase
    {
        public MaintenanceServiceClient(HttpClient httpClient) : base(httpClient, "Maintenance")
        {
        }

        public Task<Guid> GetOrganisationUnitUserGuid(string username) => Call<Guid>(nameof(GetOrganisationUnitUserGuid), username);

        public Task<int> GetEncryptionVersion() => Call<int>(nameof(GetEncryptionVersion));

        public Task<string> GetOrganisationUnitUserSalt() => Call<string>(nameof(GetOrganisationUnitUserSalt));

        public Task<string> GetOrganisationUnitServerPublicKey() => Call<string>(nameof(GetOrganisationUnitServerPublicKey));
    }
}
