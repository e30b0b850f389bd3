/*
 * Runs a step-by-step login as a state machine over one stored requirement. StartLogin sets a
 * password requirement, callers read it with GetNextRequirement, fill it in and pass it to
 * Authenticate, and repeat until IsAuthenticated is true. Each Authenticate call works out the
 * step from the stored requirement and logs in with the saved password plus any second-factor
 * fields. A non-null server reply becomes the next second-factor requirement; a null reply leads
 * to an optional forced password change and then completion. Converters translate between the
 * requirement/field model and the multi-factor request/field model in both directions. Calling
 * Authenticate before StartLogin throws "Already authenticated".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PsrApi.Data;
using PsrApi.Data.Authentication.AuthRequirement.AuthCredentialRequirement;
using PsrApi.Data.Authentication.Enums;
using PsrApi.Data.Enums;
using PsrApi.Internals.AuthFlow.Data;

namespace PsrApi.Internals.AuthFlow
{
    internal class AuthenticationFlowOld : IAuthenticationFlow
    {
        private readonly PsrApi _psrApi;
        /// <summary>
        /// The step is never stored; it is worked out again from _currentRequirement on each call.
        /// </summary>
        internal enum AuthenticationStep
        {
            Password,
            SecondFactor,
            PasswordChange,
            AuthenticationCompleted
        }

        #region internal_state

        public bool IsAuthenticated { get; private set; }
        public readonly string Username;
        public readonly string Database;

        /// <summary>
        /// What the caller must fill next. It is null before StartLogin and after completion.
        /// </summary>
        private AuthenticationRequirements _currentRequirement;
        /// <summary>
        /// Last multi-factor request from the server. Its RequiredFields are overwritten with the
        /// caller's values and sent with the next login, and a null reply clears it.
        /// </summary>
        private PsrMultiFactorAuthenticationRequest _requiredMfa;
        /// <summary>
        /// Kept after the password step because every later login resends it and the password
        /// change passes it as the old password.
        /// </summary>
        private string _password;

        #endregion

        #region publicMethods

        internal AuthenticationFlowOld(PsrApi api, string database, string username)
        {
            _psrApi = api;
            Username = username;
            Database = database;
        }

        /// <summary>
        /// No server call happens here. The single field of type Password and the AuthType matching
        /// PasswordHashCredentialRequirement make IsPasswordAuthentication true, so the next
        /// Authenticate call is handled as the password step.
        /// </summary>
        public async Task StartLogin()
        {
            _currentRequirement = new AuthenticationRequirements()
            {
                PossibleRequirements = new List<FillableAuthentication>()
                {
                    new DynamicFillableAuthentication()
                    {
                        Fields = new List<AuthenticationField>()
                        {
                            new AuthenticationField()
                            {
                                FieldType = AuthenticationFieldType.Password
                            }
                        },
                        AuthType = "PasswordHashCredentialRequirement"
                    }
                }
            };
        }

        /// <summary>
        /// Returns the same object until Authenticate replaces it; null means nothing more is
        /// required.
        /// </summary>
        public AuthenticationRequirements GetNextRequirement()
        {
            return _currentRequirement;
        }

        public async Task Authenticate(FillableAuthentication filledAuthentication)
        {
            var step = GetCurrentAuthenticationStep();

            if (step == AuthenticationStep.AuthenticationCompleted)
            {
                throw new Exception("Already authenticated");
            }

            if (step == AuthenticationStep.Password)
            {
                // Both the AuthType check and a Password field must pass, otherwise the call
                // throws before _password is set or the server is contacted.
                var passwordField = (filledAuthentication as DynamicFillableAuthentication)?.Fields?
                    .FirstOrDefault(x => x.FieldType == AuthenticationFieldType.Password);
                if (filledAuthentication.IsPasswordAuthentication() == false || passwordField == null)
                {
                    throw new Exception("password is required");
                }

                _password = passwordField.Value;
                await LoginInternal();
            }
            else if (step == AuthenticationStep.PasswordChange)
            {
                if (filledAuthentication is FillableChangePasswordAuthentication passwordChange == false)
                {
                    throw new Exception("password change is required");
                }

                // The saved login password serves as the old password; after the change the flow
                // completes without logging in again.
                await _psrApi.OrganisationUnitManager.ChangeCurrentOrganisationUnitUserPassword(_password, passwordChange.NewPassword);
                
                OnAuthenticationCompleted();
            }
            else
            {
                // Any other requirement counts as a second factor: the filled values go into the
                // pending request and the whole login is repeated with them.
                SetMfaFieldsFromFilledAuthentication(filledAuthentication);
                await LoginInternal();
            }
        }

        public string GetNameOfUser()
        {
            return Username;
        }
        
        #endregion
        

        #region helpers
        
        /// <summary>
        /// The step is derived only from the first entry of the current requirement; a null
        /// requirement, after completion or before StartLogin, reports completion.
        /// </summary>
        private AuthenticationStep GetCurrentAuthenticationStep()
        {
            var fillableAuth = _currentRequirement?.PossibleRequirements.FirstOrDefault();
            if (fillableAuth == null)
            {
                return AuthenticationStep.AuthenticationCompleted;
            }

            // The password check must come first. Anything that is neither a password nor a
            // password change, including PKI, is treated as a second factor.
            if (fillableAuth.IsPasswordAuthentication())
            {
                return AuthenticationStep.Password;
            }
            else if (fillableAuth is FillableChangePasswordAuthentication)
            {
                return AuthenticationStep.PasswordChange;
            }
            else
            {
                return AuthenticationStep.SecondFactor;
            }
        }

        private void SetMfaFieldsFromFilledAuthentication(FillableAuthentication filledAuthentication)
        {
            _requiredMfa.RequiredFields = ConvertToOldMfa(filledAuthentication);
        }

        /// <summary>
        /// _requiredMfa is set before the null check, so a null reply also drops any earlier
        /// request.
        /// </summary>
        private async Task RequestReceived(PsrMultiFactorAuthenticationRequest request)
        {
            _requiredMfa = request;
            if (request == null)
            {
                await OnApiAuthenticated();
                return;
            }

            _currentRequirement = ConvertToRequirements(request);
        }

        private async Task OnApiAuthenticated()
        {
            // Checked only once the server has accepted the login. The user policy category is
            // fetched so the caller can validate the new password with CheckPolicy before
            // submitting it.
            if (await _psrApi.OrganisationUnitManager.DoesCurrentUserNeedToChangePassword())
            {
                var policy = await _psrApi.PolicyManager.GetCategoryPolicy(PsrPolicyCategory.PolicyCategoryUser);
                _currentRequirement = new AuthenticationRequirements()
                {
                    PossibleRequirements = new List<FillableAuthentication>()
                    {
                        new FillableChangePasswordAuthentication()
                        {
                            Username = Username,
                            Policy = policy
                        }
                    }
                };
            }
            else
            {
                OnAuthenticationCompleted();
            }
        }

        /// <summary>
        /// Clearing the requirement makes GetCurrentAuthenticationStep report completion, so a
        /// further Authenticate throws.
        /// </summary>
        private void OnAuthenticationCompleted()
        {
            IsAuthenticated = true;
            _currentRequirement = null;
        }

        /// <summary>
        /// AuthType is the nameof the matching credential requirement type, for example
        /// GoogleAuthenticator gives "GoogleAuthCredentialRequirement". An authenticator type
        /// outside the six handled here throws ArgumentOutOfRangeException.
        /// </summary>
        private AuthenticationRequirements ConvertToRequirements(PsrMultiFactorAuthenticationRequest request)
        {
            var fillableAuth = ConvertToFillableAuthentication(request);

            switch (request.AuthenticatorType)
            {
                case PsrMultiFactorAuthType.GoogleAuthenticator:
                    fillableAuth.AuthType = nameof(GoogleAuthCredentialRequirement);
                    break;
                case PsrMultiFactorAuthType.RsaSecurIdToken:
                    fillableAuth.AuthType = nameof(RadiusTokenCredentialRequirement);
                    break;
                case PsrMultiFactorAuthType.SafeNetOtp:
                    fillableAuth.AuthType = nameof(SafeNetOneTimePasswordCredentialRequirement);
                    break;
                case PsrMultiFactorAuthType.Pki:
                    fillableAuth.AuthType = nameof(PkiCredentialRequirement);
                    break;
                case PsrMultiFactorAuthType.Yubico:
                    fillableAuth.AuthType = nameof(YubicoOneTimePasswordCredentialRequirement);
                    break;
                case PsrMultiFactorAuthType.Radius:
                    fillableAuth.AuthType = nameof(RadiusRequirement);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return new AuthenticationRequirements()
            {
                IsConfiguration = false,
                PossibleRequirements = new List<FillableAuthentication>()
                {
                    fillableAuth
                }
            };
        }

        /// <summary>
        /// PKI requests get a FillablePkiCredential, which has no Fields, so their required fields
        /// are not carried over. Every other type gets a dynamic authentication with each required
        /// field converted in order.
        /// </summary>
        private FillableAuthentication ConvertToFillableAuthentication(PsrMultiFactorAuthenticationRequest request)
        {
            FillableAuthentication fillableAuthentication = null;

            if (request.AuthenticatorType == PsrMultiFactorAuthType.Pki)
            {
                fillableAuthentication = new FillablePkiCredential();
            }
            else
            {
                fillableAuthentication = new DynamicFillableAuthentication();
            }

            if (fillableAuthentication is DynamicFillableAuthentication fillable)
            {
                fillable.Fields = new List<AuthenticationField>();
                foreach (var field in request.RequiredFields)
                {
                    var newField = ConvertField(field);
                    fillable.Fields.Add(newField);
                }
            }

            return fillableAuthentication;
        }

        /// <summary>
        /// Anything that is not a DynamicFillableAuthentication, such as a FillablePkiCredential,
        /// yields an empty list.
        /// </summary>
        private IReadOnlyCollection<PsrMultiFactorAuthenticationField> ConvertToOldMfa(FillableAuthentication fillableAuthentication)
        {
            var requiredFields = new List<PsrMultiFactorAuthenticationField>();
            if (fillableAuthentication is DynamicFillableAuthentication fillable)
            {
                foreach (var field in fillable.Fields)
                {
                    var newField = ConvertField(field);
                    requiredFields.Add(newField);
                }
            }

            return requiredFields;
        }

        /// <summary>
        /// Password, Username, QrCode and TokenUsername return null at once. Token fields are told
        /// apart only by Key, and the Value is copied onto the result: Key "nexttoken" with Value
        /// "123456" gives NextOneTimeToken with Value "123456". Any other key throws.
        /// </summary>
        private PsrMultiFactorAuthenticationField ConvertField(AuthenticationField authField)
        {
            PsrMultiFactorAuthenticationField field = null;
            switch (authField.FieldType)
            {
                case AuthenticationFieldType.Password:
                case AuthenticationFieldType.Username:
                case AuthenticationFieldType.QrCode:
                case AuthenticationFieldType.TokenUsername:
                    return null;
                case AuthenticationFieldType.Pin:
                    field = new PsrMultiFactorAuthenticationField(PsrMultiFactorField.Pin);
                    break;
                case AuthenticationFieldType.Token:
                    if (authField.Key == "token")
                    {
                        field = new PsrMultiFactorAuthenticationField(PsrMultiFactorField.OneTimeToken);
                    }
                    else if (authField.Key == "nexttoken")
                    {
                        field = new PsrMultiFactorAuthenticationField(PsrMultiFactorField.NextOneTimeToken);
                    }
                    else
                    {
                        throw new ArgumentOutOfRangeException("Cannot convert new authentication field to old authentication field");
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException("Cannot convert new authentication field to old authentication field");
            }

            field.Value = authField.Value;
            return field;
        }
        
        /// <summary>
        /// Keys "token" and "nexttoken" match the ones the reverse overload expects. NewPinRequired
        /// becomes a Pin field keyed "newpin", which converts back as plain Pin. Certificate
        /// thumbprint and signed-data id yield a field with no key and the default FieldType. No
        /// Value is copied in this direction.
        /// </summary>
        private AuthenticationField ConvertField(PsrMultiFactorAuthenticationField authField)
        {
            var field = new AuthenticationField();

            switch (authField.Type)
            {
                case PsrMultiFactorField.OneTimeToken:
                    field.Key = "token";
                    field.FieldType = AuthenticationFieldType.Token;
                    break;
                case PsrMultiFactorField.NextOneTimeToken:
                    field.Key = "nexttoken";
                    field.FieldType = AuthenticationFieldType.Token;
                    break;
                case PsrMultiFactorField.Pin:
                    field.Key = "pin";
                    field.FieldType = AuthenticationFieldType.Pin;
                    break;
                case PsrMultiFactorField.NewPinRequired:
                    field.Key = "newpin";
                    field.FieldType = AuthenticationFieldType.Pin;
                    break;
                case PsrMultiFactorField.CertificateThumbPrint:
                case PsrMultiFactorField.SignedDataId:
                    break;
                default:
                    throw new ArgumentOutOfRangeException("Cannot convert old authentication field to new authentication field");
            }

            return field;
        }
        
        private async Task LoginInternal()
        {
            // On the first attempt _requiredMfa is null, so no multi-factor fields are sent.
            var request = await _psrApi.AuthenticationManager.Login(Database, Username, _password, _requiredMfa?.RequiredFields);
            await RequestReceived(request);
        }
        #endregion
    }
}
