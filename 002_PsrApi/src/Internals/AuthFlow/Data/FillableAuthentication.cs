/*
 * Models an authentication the user fills in. The base class holds a name and an AuthType string,
 * and the subclasses add what each kind needs: dynamic field lists, provider and URL data for
 * FillableOdicCredential, a chosen smart-card certificate, a new password checked against a
 * policy, a second-factor secret, and PKI settings. The kind is decided by comparing AuthType with
 * a requirement type's name, not by the runtime class of the object.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using PsrApi.Data;
using PsrApi.Data.Authentication.AuthRequirement.AuthCredentialRequirement;
using PsrApi.Data.Enums;
using PsrApi.Managers;

namespace PsrApi.Internals.AuthFlow.Data
{
    public class FillableAuthentication
    {
        public string Name { get; set; }
        public string AuthType { get; set; }

        public bool IsPasswordAuthentication()
        {
            return IsOfType(typeof(PasswordHashCredentialRequirement)) ||
                   IsOfType(typeof(AdPasswordCredentialRequirement));
        }

        /// <summary>
        /// Compares the simple type name only, so the namespace is ignored, and the comparison is
        /// case-sensitive.
        /// </summary>
        private bool IsOfType(System.Type type)
        {
            return type.Name == AuthType;
        }
    }

    public class DynamicFillableAuthentication : FillableAuthentication
    {
        public List<AuthenticationField> Fields { get; set; }
    }
    
    public class FillableOdicCredential : FillableAuthentication
    {
        public string ProviderId { get; set; }
        public string LoginUrl { get; set; }
        public string RedirectUrl { get; set; }
        public string AuthorizationCode { get; set; }
    }
    
    public class FillableSmartCardCredential : DynamicFillableAuthentication
    {
        public X509Certificate2 SelectedCert { get; set; }
    }

    public class FillableChangePasswordAuthentication : FillableAuthentication
    {
        /// <summary>
        /// Internal, so only this assembly can set it; AuthenticationFlowOld fills it with the
        /// login name.
        /// </summary>
        internal string Username { get; set; }
        public string NewPassword { get; set; }
        
        public PsrPolicy Policy { get; set; }
        public int QualityLevel1 { get; set; }
        public int QualityLevel2 { get; set; }

        /// <summary>
        /// Without a policy the password is accepted with an empty error list. Otherwise the policy
        /// check gets the username in a one-item list, or null when the username is blank.
        /// </summary>
        public PolicyPasswordValidationResult CheckPolicy()
        {
            if (Policy == null)
            {
                return new PolicyPasswordValidationResult() {IsValid = true, Errors = new List<PsrApiExceptionCode>()};
            }
            return PasswordManager.ValidatePassword(Policy, NewPassword,
                string.IsNullOrWhiteSpace(Username) ? null : new List<string>() { Username });
        }
    }
    
    public class FillableGoogleAuthConfiguration : DynamicFillableAuthentication
    {
        public byte[] Secret { get; set; }

        /// <summary>
        /// Encodes Secret as Base32 on every read; nothing is cached.
        /// </summary>
        public string SecretBase32
        {
            get
            {
                return Base32Encoding.ToBase32String(Secret);
            }
        }
    }
    
    public class FillablePkiConfiguration : FillableAuthentication
    {
        public bool OnlyShowPkiValidCertificates { get; set; }
        public bool RequireKeyEnciphermentFlag { get; set; }
        public X509Certificate2 Certificate;
    }

    public class FillablePkiCredential : FillableAuthentication
    {
        public string HashAlgorithm { get; set; }
        public bool RequireKeyEnciphermentFlag { get; set; }
    }
}
