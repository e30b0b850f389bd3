using System.Threading.Tasks;
using PsrApi.Internals.AuthFlow.Data;

namespace PsrApi.Internals.AuthFlow
{
    /// <summary>
    /// A step-wise sign-in: StartLogin, then for each requirement of GetNextRequirement one
    /// Authenticate, until IsAuthenticated.
    /// </summary>
    public interface IAuthenticationFlow
    {
        bool IsAuthenticated { get; }

        Task StartLogin();

        AuthenticationRequirements GetNextRequirement();

        Task Authenticate(FillableAuthentication filledAuthentication);

        string GetNameOfUser();
    }
}
