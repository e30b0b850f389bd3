using System;
using System.Threading.Tasks;
using PsrApi.Data;
using PsrApi.Internals;

namespace PsrApi.Managers
{
    public class OrganisationUnitManager : BaseManager
    {
        internal OrganisationUnitManager(PsrApi psrApi) : base(psrApi)
        {
        }

        public Task<PsrOrganisationUnitUser> GetOrganisationUnitUser(Guid userId)
        {
            return _psrApi.ServiceClient.GetOrganisationUnitUser(userId);
        }

        public Task<bool> DoesCurrentUserNeedToChangePassword()
        {
            return _psrApi.ServiceClient.DoesCurrentUserNeedToChangePassword();
        }

        /// <summary>
        /// The server keeps only salt, user hash and the private key sealed with the password, so all
        /// three are made anew here; the old password opens the private key.
        /// </summary>
        public async Task ChangeCurrentOrganisationUnitUserPassword(string oldPassword, string newPassword)
        {
            var userRightKey = Convert.FromBase64String(await _psrApi.MultiFactorAuthServiceClient.GetCurrentUserRightKey());
            var newPasswordData = EncryptionManager.ResealUserKeyWithPassword(oldPassword, userRightKey, newPassword);
            await _psrApi.ServiceClient.ChangeCurrentOrganisationUnitUserPassword(newPasswordData[0], newPasswordData[1], newPasswordData[2]);
        }
    }
}
