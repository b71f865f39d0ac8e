/*
 * Checks that the user-name pattern refuses a long bad input quickly, and that the LDAP path
 * pattern covers the whole input with nothing before or after the path.
 */
using System;
using System.Text.RegularExpressions;
using Sytanex.TORTEDOR.Common;
using Xunit;

namespace Sytanex.TORTEDOR.Tests
{
    public class RegularExpressionsTests
    {
        [Fact]
        public void ALongUserNameWithAWrongLastCharacterIsRefusedAtOnce()
        {
            Assert.Matches(RegularExpressions.userName, "john.smith2");
            // The one-second timeout makes slow backtracking throw and fail the test rather than
            // hang it.
            Assert.DoesNotMatch(new Regex(RegularExpressions.userName, RegexOptions.None, TimeSpan.FromSeconds(1)), new string('a', 40) + "!");
        }

        [Fact]
        public void AnLdapPathIsMatchedFromItsStartToItsEnd()
        {
            Assert.Matches(RegularExpressions.ldapConnectionStringPath, "example.com/DC=example,DC=com");
            Assert.DoesNotMatch(RegularExpressions.ldapConnectionStringPath, "example.com/DC=example,DC=com!?");
            Assert.DoesNotMatch(RegularExpressions.ldapConnectionStringPath, "!?DC=example,DC=com");
        }
    }
}
