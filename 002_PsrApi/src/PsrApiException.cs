/*
 * Holds the error kinds the library reports and the exception that carries one. Several kind names
 * equal the Code strings PsrServer sends, such as UserNotFound or RightNoKey. Without a message,
 * Message is the kind's name, so new PsrApiException(PsrApiExceptionCode.SessionInvalid) reads
 * SessionInvalid.
 */
using System;

namespace PsrApi
{
    public enum PsrApiExceptionCode
    {
        Unknown,
        ConnectionToServerDown,
        UserNotFound,
        UserAuthenticationFailed,
        SessionInvalid,
        CsrfTokenInvalid,
        MultiFactorAuthenticationFailed,
        AuthenticatorNeedsToBeInitialized,
        RightNoKey,
        ContainerItemIsSealed,
        ObjectNotFound,
        PasswordTooShort,
        PasswordTooFewUppercaseCharacters,
        PasswordTooFewLowercaseCharacters,
        PasswordTooFewDigits,
        PasswordTooFewSpecialCharacters,
        PasswordContainsForbiddenWord
    }

    public class PsrApiException : Exception
    {
        public PsrApiExceptionCode ExceptionCode { get; }

        public PsrApiException(PsrApiExceptionCode exceptionCode, string message = null)
            : base(message ?? exceptionCode.ToString())
        {
            ExceptionCode = exceptionCode;
        }
    }
}
