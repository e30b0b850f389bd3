using System;
using System.Linq;
using System.Threading.Tasks;
using PsrApi.Data;
using PsrApi.Data.Enums;

namespace PsrApi.Managers
{
    public class SealManager : BaseManager
    {
        internal SealManager(PsrApi psrApi) : base(psrApi)
        {
        }

        /// <summary>
        /// Breaking a seal is recorded on the server; the seal comes back with its keys and releases.
        /// </summary>
        public Task<PsrSeal> BreakSeal(Guid sealId)
        {
            return _psrApi.ServiceClient.BreakSeal(sealId);
        }

        public Task<PsrSealOpenType> GetSealOpenType(PsrSeal seal, Guid dataId, Guid userId, bool withReleaseRequests)
        {
            return GetSealOpenTypeBySealId(seal.Id, dataId, userId, withReleaseRequests);
        }

        public Task<PsrSealOpenType> GetSealOpenTypeBySealId(Guid sealId, Guid dataId, Guid userId, bool withReleaseRequests)
        {
            return _psrApi.ServiceClient.GetSealOpenType(sealId, dataId, userId, withReleaseRequests);
        }

        /// <summary>
        /// A release for the user is a key release of the seal that holds the seal key for the user.
        /// </summary>
        public Task<bool> HasRelease(PsrSeal seal, Guid userId)
        {
            return Task.FromResult(seal.Keys.Any(k => k.KeyReleases.Any(r => r.LegitimateId == userId && r.LegitimateSealKey != null)));
        }
    }
}
