/*
 * Runs the AXL-backed services against the server side set up by the base AxlStandIn, which
 * supplies _address, User and Password. The tests cover direct sign-in, choosing the first address
 * that answers, finding the devices of a line for the wizard's device step, the version and dial
 * rules, and the device cache's merge with line data the operator set. They also cover the
 * signed-in user's lines. Every test works on the profile shared through
 * ProfileConfigurationService.Current, so the "LocalData" collection keeps them from running at
 * the same time.
 */
using System.Globalization;
using System.Resources;
using AXLAPI;
using Sytanex.TORTEDOR.Models.BaseEntities;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Services;
using Sytanex.TORTEDOR.Services.Authentication;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.CUCMHelper;
using Sytanex.TORTEDOR.Services.DeviceCache;
using Sytanex.TORTEDOR.Services.Devices;
using Xunit;

namespace Sytanex.TORTEDOR.Tests
{
    /// <summary>
    /// The AXL jobs against the AXL side of the phone-system stand-in (see AxlStandIn).
    /// </summary>
    [Collection("LocalData")]
    public class AxlTests : AxlStandIn
    {
        public AxlTests()
        {
            // The language service has to be initialised because the failover test compares an
            // exception message with a localised string.
            LanguageService.Init(new ResourceManager("Sytanex.TORTEDOR.Desktop.Properties.Resources", typeof(AxlTests).Assembly), CultureInfo.InvariantCulture);
        }

        [Fact]
        public void DirectSignInTakesTheUsersOwnPasswordOnly()
        {
            var profile = ProfileConfigurationService.Current.Profile;

            Assert.True(AuthUserService.AuthenticateUser(profile, "operator", "operator-secret"));
            Assert.False(AuthUserService.AuthenticateUser(profile, "operator", "wrong"));
        }

        [Fact]
        public void FailOverPicksTheAddressThatAnswersAndFailsWhenNoneDoes()
        {
            // The port comes from StandIns.FreePort and no server is started on it, so any call to
            // this address fails to connect.
            var silent = "127.0.0.1:" + StandIns.FreePort();

            // The silent address, an empty one and the answering address are offered, and the
            // result is the one that answers.
            Assert.Equal(_address, AxlService.Instance.GetValidCucm(silent, "", _address, User, Password));
            // With the wrong password no address succeeds, so GetValidAxl throws, and its message
            // starts with the localised unable-to-connect text.
            var ex = Assert.Throws<AXLException>(() => AxlService.Instance.GetValidAxl(silent, _address, "", User, "wrong"));
            Assert.StartsWith(LanguageService.Current.AXLServiceUnableToConnectAxl, ex.Message);
        }

        [Fact]
        public void TheWizardsDeviceStepIsCompleteOnceADeviceFoundOverAxlIsPicked()
        {
            // As the device step's search: the AXL address that answers, then the devices of the line.
            var step = new DeviceOptionsModel();
            var axl = AxlService.Instance.GetValidCucm("", _address, "", true, User, Password);
            Assert.Empty(DeviceInfoService.Current.GetDevicesForLine(new[] { axl, "4711" }));
            Assert.False(step.IsComplete);

            var devices = DeviceInfoService.Current.GetDevicesForLine(ProfileConfigurationService.Current.Profile, new[] { axl, "1001" });
            Assert.Equal(new[] { "SEP0011AA220001", "CSFOPERATOR" }, devices);
            // The search selects the first device; the list hands its selection to the model.
            step.Device = devices[0];
            Assert.True(step.IsComplete);
        }

        [Fact]
        public void TheVersionIsRead()
        {
            Assert.Equal(new[] { "12", "5", "1", "11900-146" }, CUCMInfoService.GetCUCMVersion());
            Assert.Equal("12.5", CUCMInfoService.GetJTAPIVersion());
        }

        [Fact]
        public void DialRulesComeFromTheCallManager()
        {
            var rules = CUCMInfoService.Instance.GetDialRules(CUCMInfoService.DialRuleType.DIAL_RULE);

            Assert.Equal(new[] { "Outside line", "Extensions" }, new[] { rules[0].Name, rules[1].Name });
        }

        [Fact]
        public void TheCacheReadsTheDevicesLinesAndKeepsWhatTheOperatorSet()
        {
            var profile = ProfileConfigurationService.Current.Profile;
            profile.MonitoredDevice = "SEP0011AA220001";
            // The operator adds this line by hand with its own label and colour, and the cache
            // must keep both after it reads the device again.
            profile.MonitoredDev.Lines.Add(new Line { Number = "1002", Partition = new Partition("Internal", null, null), Label = "Mine", LineColor = "#FFABA5" });

            // The cache is reset and then initialised again, so the lines checked below are the
            // ones this Init produced from the monitored device.
            DeviceExtCache.Current.ResetInitialization();
            DeviceExtCache.Current.Init();

            var lines = profile.MonitoredDev.Lines;
            Assert.Equal(new[] { "1001", "1002" }, new[] { lines[0].Number, lines[1].Number });
            Assert.Equal(new[] { "Reception", "Mine" }, new[] { lines[0].Label, lines[1].Label });
            Assert.Equal("#FFABA5", lines[1].LineColor);
            Assert.Equal("+4930551001", lines[0].E164Number);
            Assert.Equal("Primary", lines[0].TkPatternUsage);
            Assert.Equal("SEP0011AA220001", lines[0].MAC);
            Assert.Equal("Internal", lines[0].PartitionName);
        }

        [Fact]
        public void TheSignedInUsersLinesComeFromTheCallManager()
        {
            // The username is set only for this test and cleared in finally, so later tests on the
            // shared static service see no signed-in user.
            ProfileConfigurationService.Current.CurrentUsername = "operator";
            try
            {
                Assert.Equal(new[] { "+4930551001", "+4930551002" }, ProfileConfigurationService.Current.GetLinesForUser());
            }
            finally
            {
                ProfileConfigurationService.Current.CurrentUsername = null;
            }
        }
    }
}
