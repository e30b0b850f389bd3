/*
 * Forwards queries about the rights on a data item to the session's service client. The list query
 * returns IEnumerable instead of the client's List.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PsrApi.Data;
using PsrApi.Data.Enums;

namespace PsrApi.Managers
{
    public class RightManager : BaseManager
    {
        internal RightManager(PsrApi psrApi) : base(psrApi)
        {
        }

        public Task<PsrDataRight> GetLegitimateDataRight(Guid dataId, Guid legitimateId, PsrRights right)
        {
            return _psrApi.ServiceClient.GetLegitimateDataRight(dataId, legitimateId, right);
        }

        /// <summary>
        /// Awaiting turns the Task of List into a Task of IEnumerable, which the client's task type
        /// would not convert to directly.
        /// </summary>
        public async Task<IEnumerable<PsrDataRight>> GetLegitimateDataRights(Guid dataId, bool includeInherited, bool includeDeactivated)
        {
            return await _psrApi.ServiceClient.GetLegitimateDataRights(dataId, includeInherited, includeDeactivated);
        }
    }
}
