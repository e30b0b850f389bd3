/*
 * Builds everything for one server address: one HttpClient shared by the three service clients,
 * the managers that work through them, and the realtime connection handed to
 * AuthenticationManager. Each manager receives this instance and reaches the clients through it.
 * UserKeyManager and AuthenticationManager also take other managers in their constructors, so
 * those managers are built first. Session state, current user and expiry can be set only from
 * within the library.
 */
using System;
using PsrApi.Data;
using PsrApi.Data.Enums;
using PsrApi.Internals;
using PsrApi.Internals.AuthFlow;
using PsrApi.Internals.ServiceClients;
using PsrApi.Managers;

namespace PsrApi
{
    /// <summary>
    /// Entry point of the library: joins the service clients, the realtime connection and the
    /// managers for one server.
    /// </summary>
    public class PsrApi
    {
        public PsrSessionState SessionState { get; internal set; }
        public PsrOrganisationUnitUser CurrentUser { get; internal set; }
        public DateTime? SessionExpirationUtc { get; internal set; }
        public PsrApiOptions ApiOptions { get; }

        internal MaintenanceServiceClient MaintenanceServiceClient { get; }
        internal MultiFactorAuthServiceClient MultiFactorAuthServiceClient { get; }
        internal ServiceClient ServiceClient { get; }

        public EncryptionManager EncryptionManager { get; }
        public OrganisationUnitManager OrganisationUnitManager { get; }
        public OptionManager OptionManager { get; }
        public RoleManager RoleManager { get; }
        public RightManager RightManager { get; }
        public SealManager SealManager { get; }
        public PolicyManager PolicyManager { get; }
        public UserKeyManager UserKeyManager { get; }
        public AuthenticationManager AuthenticationManager { get; }

        /// <param name="serverAddress">Base address of the server, e.g. http://127.0.0.1:5080/</param>
        public PsrApi(string serverAddress, PsrApiOptions apiOptions = null, Action sessionExpiredCallback = null)
        {
            ApiOptions = apiOptions ?? new PsrApiOptions();
            var serverUri = new Uri(serverAddress.TrimEnd('/') + "/");
            // When the options supply a handler factory, its handler carries every request of all
            // three clients.
            var httpClient = ApiOptions.HttpMessageHandlerFactoryCallback == null
                ? new System.Net.Http.HttpClient()
                : new System.Net.Http.HttpClient(ApiOptions.HttpMessageHandlerFactoryCallback());
            httpClient.BaseAddress = serverUri;
            MaintenanceServiceClient = new MaintenanceServiceClient(httpClient);
            MultiFactorAuthServiceClient = new MultiFactorAuthServiceClient(httpClient);
            ServiceClient = new ServiceClient(httpClient);

            EncryptionManager = new EncryptionManager(this);
            OrganisationUnitManager = new OrganisationUnitManager(this);
            OptionManager = new OptionManager(this);
            RoleManager = new RoleManager(this);
            RightManager = new RightManager(this);
            SealManager = new SealManager(this);
            PolicyManager = new PolicyManager(this);
            // Must come after SealManager, RightManager and RoleManager, which it receives.
            UserKeyManager = new UserKeyManager(this, SealManager, RightManager, RoleManager);
            var realtime = new PsrRealtime(new Uri(serverUri, "realtime"));
            AuthenticationManager = new AuthenticationManager(this, OrganisationUnitManager, UserKeyManager, realtime,
                OptionManager, sessionExpiredCallback);
        }

        /// <summary>
        /// A step-wise sign-in for the user; it takes the server's newer procedure where the server
        /// has it, the older one otherwise.
        /// </summary>
        public IAuthenticationFlow CreateAuthenticationFlow(string database, string username)
        {
            // Each call returns a new flow with its own state, so separate sign-ins do not share
            // answers or passwords.
            return new AuthenticationFlow(this, database, username);
        }
    }
}
