/*
 * Holds the flow's data shapes: an input field with a key, a field type and a value, and a set of
 * possible fillable authentications with a configuration flag.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using PsrApi.Data.Authentication.AuthRequirement.AuthCredentialRequirement;
using PsrApi.Data.Authentication.Enums;
using PsrApi.Data.Enums;

namespace PsrApi.Internals.AuthFlow.Data
{
    public class AuthenticationField
    {
        public string Key { get; set; }
        public AuthenticationFieldType FieldType { get; set; }
        public string Value { get; set; }
    }

    public class AuthenticationRequirements
    {
        public bool IsConfiguration { get; set; }
        
        /// <summary>
        /// AuthenticationFlowOld reads only the first entry of this list.
        /// </summary>
        public List<FillableAuthentication> PossibleRequirements { get; set; }
    }
}
