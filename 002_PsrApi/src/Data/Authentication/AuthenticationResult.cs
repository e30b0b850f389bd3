using System;

namespace PsrApi.Data.Authentication
{
    /// <summary>
    /// One answer of the server's step-wise sign-in; the id names the sign-in on the next step.
    /// </summary>
    public class AuthenticationResult
    {
        public Guid AuthenticationId { get; set; }
    }
}
