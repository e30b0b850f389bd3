/*
 * Checks library behaviour that needs no server: reading server type names into client classes,
 * the name search expression and the password policy check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using PsrApi;
using PsrApi.Data;
using PsrApi.Internals.AuthFlow.Data;
using PsrApi.Internals.ServiceClients;
using PsrApi.Synchronization;
using Xunit;

namespace PsrApiTests
{
    public class LibraryTests
    {
        [Fact]
        public void ServerTypeNamesArriveAsClientClasses()
        {
            // ReadSettings must map the server's type name, the one GetOption writes as Structure
            // plus OptionList, to PsrOptionList; the second sample does the same inside a generic
            // Dictionary type name.
            var option = JsonConvert.DeserializeObject<PsrOption>(
                "{\"$type\":\"PsrDataLayer.Structure.JalrotorOptionList, PsrDataLayer\",\"ValueSelectedItem\":\"x\"}", ServiceClientBase.ReadSettings);
            var results = JsonConvert.DeserializeObject<object>(
                "{\"$type\":\"System.Collections.Generic.Dictionary`2[[System.Guid, mscorlib],[PsrDataLayer.Synchronization.TransactionResult, PsrDataLayer]], mscorlib\"," +
                "\"c0a80101-0000-4000-8000-000000000001\":{\"$type\":\"PsrDataLayer.Synchronization.TransactionResultSuccess, PsrDataLayer\"}}", ServiceClientBase.ReadSettings);

            Assert.Equal("x", Assert.IsType<PsrOptionList>(option).ValueSelectedItem);
            Assert.IsType<PsrTransactionResultSuccess>(Assert.IsType<Dictionary<Guid, PsrTransactionResult>>(results).Values.Single());
        }

        [Fact]
        public void ContentSearchFiltersProfilesByName()
        {
            var profiles = new[] { new PsrActiveDirectoryProfile { Name = "Office" }, new PsrActiveDirectoryProfile { Name = "Office West" } };
            var profile = new PsrActiveDirectoryProfile();

            // With the flag true only the whole name matches: Office hits one of the two names and
            // ffice none; with it false, ffice is found inside both.
            Assert.Single(profiles.Where(profile.ContentSearchExpression<PsrActiveDirectoryProfile>("Office", true).Compile()));
            Assert.Equal(2, profiles.Count(profile.ContentSearchExpression<PsrActiveDirectoryProfile>("ffice", false).Compile()));
            Assert.Empty(profiles.Where(profile.ContentSearchExpression<PsrActiveDirectoryProfile>("ffice", true).Compile()));
        }

        [Theory]
        [InlineData("Sh0rt-x", PsrApiExceptionCode.PasswordTooShort)]
        [InlineData("no-upper-12", PsrApiExceptionCode.PasswordTooFewUppercaseCharacters)]
        [InlineData("NO-LOWER-12", PsrApiExceptionCode.PasswordTooFewLowercaseCharacters)]
        [InlineData("No-Digits-xx", PsrApiExceptionCode.PasswordTooFewDigits)]
        [InlineData("NoSpecial123", PsrApiExceptionCode.PasswordTooFewSpecialCharacters)]
        [InlineData("My-Frank-Pass1", PsrApiExceptionCode.PasswordContainsForbiddenWord)]
        public void CheckPolicyNamesEachBrokenRule(string password, PsrApiExceptionCode error)
        {
            // Each sample breaks exactly one rule: Sh0rt-x has 7 characters against 10 but every
            // character class, and My-Frank-Pass1 meets all counts yet holds the username frank in
            // other case, so the word match is expected to ignore case.
            var change = new FillableChangePasswordAuthentication
            {
                Username = "frank", NewPassword = password,
                Policy = new PsrPolicy { MinPasswordLength = 10, MinUppercaseCharacters = 1, MinLowercaseCharacters = 1, MinDigits = 1, MinSpecialCharacters = 1 }
            };

            Assert.Equal(new[] { error }, change.CheckPolicy().Errors);
            // Without username or policy, every sample is expected to pass.
            Assert.True(new FillableChangePasswordAuthentication { NewPassword = password }.CheckPolicy().IsValid);
        }
    }
}
