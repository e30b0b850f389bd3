using System;
using System.Collections.Generic;
using System.Linq;
using PsrApi.Data;

namespace PsrApi.Managers
{
    public static class PasswordManager
    {
        /// <summary>
        /// Checks a password against the policy's rules, one error code per broken rule; a password
        /// that contains one of the forbidden words (such as the user name) is refused too.
        /// </summary>
        public static PolicyPasswordValidationResult ValidatePassword(PsrPolicy policy, string password, List<string> forbiddenWords)
        {
            password ??= "";
            var errors = new List<PsrApiExceptionCode>();
            if (password.Length < policy.MinPasswordLength) errors.Add(PsrApiExceptionCode.PasswordTooShort);
            if (password.Count(char.IsUpper) < policy.MinUppercaseCharacters) errors.Add(PsrApiExceptionCode.PasswordTooFewUppercaseCharacters);
            if (password.Count(char.IsLower) < policy.MinLowercaseCharacters) errors.Add(PsrApiExceptionCode.PasswordTooFewLowercaseCharacters);
            if (password.Count(char.IsDigit) < policy.MinDigits) errors.Add(PsrApiExceptionCode.PasswordTooFewDigits);
            if (password.Count(c => !char.IsLetterOrDigit(c)) < policy.MinSpecialCharacters) errors.Add(PsrApiExceptionCode.PasswordTooFewSpecialCharacters);
            if (forbiddenWords != null && forbiddenWords.Any(w => password.Contains(w, StringComparison.OrdinalIgnoreCase)))
            {
                errors.Add(PsrApiExceptionCode.PasswordContainsForbiddenWord);
            }

            return new PolicyPasswordValidationResult() { IsValid = errors.Count == 0, Errors = errors };
        }
    }
}
