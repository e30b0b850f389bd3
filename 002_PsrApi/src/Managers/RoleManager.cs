/*
 * Reads a user's roles through the session's service client and returns them as an IEnumerable.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PsrApi.Data;

namespace PsrApi.Managers
{
    public class RoleManager : BaseManager
    {
        internal RoleManager(PsrApi psrApi) : base(psrApi)
        {
        }

        public async Task<IEnumerable<PsrRole>> GetUserRoles(Guid userId)
        {
            return await _psrApi.ServiceClient.GetUserRoles(userId);
        }
    }
}
