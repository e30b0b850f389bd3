/*
 * Holds the second-factor options of the older sign-in as the server sends them, together with the
 * values the user fills in, keyed by field. An option can be serialized as Base64 of its UTF-8
 * JSON. The enum is the answer type of CheckAuthentication.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using PsrApi.Data.Enums;

namespace PsrApi.Internals.InternalObjects
{
    internal enum PsrAuthenticationResult
    {
        Success,
        Failed,
        MoreClientDataRequired
    }

    /// <summary>
    /// A second factor the server asks for, with the values the user fills in, keyed by field.
    /// </summary>
    internal class AuthOption
    {
        public Guid GuId { get; set; }
        public PsrMultiFactorAuthType AuthType { get; set; }
        public bool IsMandatory { get; set; }
        public string DisplayName { get; set; }
        public string DataToSign { get; set; }
        public bool AuthenticatorNeedsToBeInitialized { get; set; }
        public Dictionary<PsrMultiFactorField, string> _resultValues { get; set; } = new Dictionary<PsrMultiFactorField, string>();

        public void SetFieldValue(PsrMultiFactorField field, string value)
        {
            // The indexer overwrites any earlier value, so setting the same field twice keeps the
            // last value.
            _resultValues[field] = value;
        }

        public string ToSerializationString()
        {
            // Json.NET writes every public property, including _resultValues, so the filled values
            // travel with the option's own data.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this)));
        }
    }
}
