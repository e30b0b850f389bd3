/*
 * Reads the password policy of a category through the session's service client;
 * PasswordManager.ValidatePassword checks against such a policy.
 */
using System.Threading.Tasks;
using PsrApi.Data;
using PsrApi.Data.Enums;

namespace PsrApi.Managers
{
    public class PolicyManager : BaseManager
    {
        internal PolicyManager(PsrApi psrApi) : base(psrApi)
        {
        }

        public Task<PsrPolicy> GetCategoryPolicy(PsrPolicyCategory category)
        {
            return _psrApi.ServiceClient.GetCategoryPolicy(category);
        }
    }
}
