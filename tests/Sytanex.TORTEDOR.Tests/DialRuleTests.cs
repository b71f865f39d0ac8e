/*
 * Checks dial rule rewriting: the service applies only the first profile rule whose prefix and
 * length match, and a single rule's TransformNumber handles characters that are not digits in two
 * ways.
 */
using System.Collections.ObjectModel;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.DialRules;
using Xunit;

namespace Sytanex.TORTEDOR.Tests
{
    [Collection("LocalData")]
    public class DialRuleTests
    {
        [Fact]
        public void TheFirstMatchingRuleRewritesTheNumberAndOthersStayAlone()
        {
            var profile = ProfileConfigurationService.Current.Profile;
            var rules = profile.DialRules;
            // Both rules match 11-digit numbers that start with 9. For example, "91234567890"
            // loses one digit to become "1234567890", and the prefix "0" gives "01234567890". The
            // second rule would add X, so a result without X shows that it was never applied.
            profile.DialRules = new ObservableCollection<DialRule>
            {
                new DialRule { Name = "Outside", Prefix = "9", NumberOfDigits = "11", DigitsToRemove = 1, AppliedPrefix = "0" },
                new DialRule { Name = "Never reached", Prefix = "9", NumberOfDigits = "11", AppliedPrefix = "X" }
            };
            try
            {
                Assert.Equal("01234567890", DialRuleService.Current.ApplyDialRules("91234567890"));
                Assert.Equal("5002", DialRuleService.Current.ApplyDialRules("5002"));
            }
            finally
            {
                // The original rules are put back because the profile is shared with the other
                // tests.
                profile.DialRules = rules;
            }
        }

        [Fact]
        public void NonDigitsGoBeforeTheMatchOrFromTheResult()
        {
            var before = new DialRule { Prefix = "0", NumberOfDigits = "4", DigitsToRemove = 1, AppliedPrefix = "+41 ", IgnoredChar = "-", RemoveNonDigits = true, ApplyAfterNonDigits = true };
            var after = new DialRule { Prefix = "0", NumberOfDigits = "5", DigitsToRemove = 1, AppliedPrefix = "+41 ", IgnoredChar = "-", RemoveNonDigits = true };

            // With ApplyAfterNonDigits the digits 0123 count as four, the leading 0 is removed,
            // and "+41 " goes in front, giving "+41 123". Without it, the five characters of
            // "0(1)3" match and RemoveNonDigits strips "+41 (1)3" to "4113". "0(1)-23" is still
            // six characters once the dash is ignored, so it stays unchanged.
            Assert.Equal("+41 123", before.TransformNumber("0(1)-23"));
            Assert.Equal("4113", after.TransformNumber("0(1)3"));
            Assert.Equal("0(1)-23", after.TransformNumber("0(1)-23"));
        }
    }
}
