using System.Threading.Tasks;
using PsrApi.Data;

namespace PsrApi.Managers
{
    public class OptionManager : BaseManager
    {
        internal OptionManager(PsrApi psrApi) : base(psrApi)
        {
        }

        /// <summary>
        /// The option as it applies to the user; null when it is not set or of another kind.
        /// </summary>
        public async Task<T> GetOption<T>(string name, PsrOrganisationUnitUser user) where T : PsrOption
        {
            return await _psrApi.ServiceClient.GetOption(name, user.Id) as T;
        }
    }
}
