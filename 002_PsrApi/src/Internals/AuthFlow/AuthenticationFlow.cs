/*
 * Delegates each login step to one of two flows: StartLogin tries AuthenticationFlowNew first and,
 * only when that fails with a ConnectionToServerDown code, starts AuthenticationFlowOld instead.
 * The flow that started is kept and the other members forward to it, so StartLogin must finish
 * before they are called.
 */
using System;
using System.Threading.Tasks;
using PsrApi.Internals.AuthFlow.Data;

namespace PsrApi.Internals.AuthFlow
{
    internal class AuthenticationFlow : IAuthenticationFlow
    {
        private readonly PsrApi _psrApi;
        public readonly string Username;
        public readonly string Database;

        /// <summary>
        /// Stays null until some flow's StartLogin returns without throwing.
        /// </summary>
        private IAuthenticationFlow _authenticationFlow;

        public bool IsAuthenticated => _authenticationFlow.IsAuthenticated;

        internal AuthenticationFlow(PsrApi api, string database, string username)
        {
            _psrApi = api;
            Database = database;
            Username = username;
        }

        public async Task StartLogin()
        {
            if (_authenticationFlow == null)
            {
                var newAuthFlow = new AuthenticationFlowNew(_psrApi, Database, Username);
                try
                {
                    await newAuthFlow.StartLogin();
                    // Assigned after the await, so a failed attempt leaves the field null and the
                    // next StartLogin probes again.
                    _authenticationFlow = newAuthFlow;
                }
                catch (Exception ex) when (IsNewLoginNotSupportedException(ex))
                {
                    var oldAuthFlow = new AuthenticationFlowOld(_psrApi, Database, Username);
                    // Errors here, or from the new flow with any other code, reach the caller.
                    await oldAuthFlow.StartLogin();
                    _authenticationFlow = oldAuthFlow;
                }
            }
            else
            {
                // Later calls restart the chosen flow without probing again.
                await _authenticationFlow.StartLogin();
            }
        }

        public AuthenticationRequirements GetNextRequirement()
        {
            return _authenticationFlow.GetNextRequirement();
        }

        public Task Authenticate(FillableAuthentication filledAuthentication)
        {
            return _authenticationFlow.Authenticate(filledAuthentication);
        }

        public string GetNameOfUser()
        {
            return _authenticationFlow.GetNameOfUser();
        }

        private bool IsNewLoginNotSupportedException(Exception ex)
        {
            return ex is PsrApiException apiException && apiException.ExceptionCode == PsrApiExceptionCode.ConnectionToServerDown;
        }
    }
}
