/*
 * Keeps authentication fields in a dictionary keyed by string; the whole dictionary is
 * replaceable.
 */
using System.Collections.Generic;
using PsrApi.Internals.AuthFlow.Data;

namespace PsrApi.Data.Authentication.AuthFields
{
    public class AuthenticationFieldCollection
    {
        public Dictionary<string, AuthenticationField> Fields { get; set; }
    }
}
