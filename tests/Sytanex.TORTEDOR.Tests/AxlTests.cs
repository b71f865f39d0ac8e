using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.IO;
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
using Sytanex.TORTEDOR.Services.Profiles;
using Xunit;

namespace Sytanex.TORTEDOR.Tests
{
    /// <summary>
    /// The AXL jobs against the AXL side of the phone-system stand-in, started as a process
    /// (dotnet PhoneSystem.dll --axl-port) on a free port of 127.0.0.1 and answering from its
    /// AxlData.xml. The profile in use points at it with the data file's AXL account.
    /// </summary>
    [Collection("LocalData")]
    public class AxlTests : IDisposable
    {
        private const string User = "axladmin";
        private const string Password = "axl-secret";

        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string _profilePath = ProfileConfigurationService.Current.mPath;
        private readonly string _address;
        private readonly Process _phoneSystem;

        public AxlTests()
        {
            var port = StandIns.FreePort();
            _address = "127.0.0.1:" + port;
            ApplicationConfigurationService.Init(new NameValueCollection { { "AxlScheme", "http" } });
            LanguageService.Init(new ResourceManager("Sytanex.TORTEDOR.Desktop.Properties.Resources", typeof(AxlTests).Assembly), CultureInfo.InvariantCulture);
            ProfileConfigurationService.Current.mPath = Path.Combine(_folder, "Profile.xml");
            ProfileConfigurationService.Current.SaveProfile(new Profile { AxlPrimaryUrl = _address, AxlUserName = User, AxlPassword = Password });

            _phoneSystem = StandIns.StartPhoneSystem("--axl-port " + port);
            StandIns.WaitForAxl(_phoneSystem);
        }

        public void Dispose()
        {
            _phoneSystem.Kill();
            _phoneSystem.WaitForExit();
            ProfileConfigurationService.Current.mPath = _profilePath;
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        [Fact]
        public void TheTestRequestPassesWithTheRightPasswordAndFailsWithAWrongOne()
        {
            Assert.True(AxlService.Instance.SendAxlTestReq(_address, User, Password));
            Assert.False(AxlService.Instance.SendAxlTestReq(_address, User, "wrong"));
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
            var silent = "127.0.0.1:" + StandIns.FreePort();

            Assert.Equal(_address, AxlService.Instance.GetValidCucm(silent, "", _address, User, Password));
            var ex = Assert.Throws<AXLException>(() => AxlService.Instance.GetValidAxl(silent, _address, "", User, "wrong"));
            Assert.StartsWith(LanguageService.Current.AXLServiceUnableToConnectAxl, ex.Message);
        }

        [Fact]
        public void TheDevicesOfALineComeFromTheDataFile()
        {
            var profile = ProfileConfigurationService.Current.Profile;

            Assert.Equal(new[] { "SEP0011AA220001", "CSFOPERATOR" }, DeviceInfoService.Current.GetDevicesForLine(profile, new[] { _address, "1001" }));
            Assert.Empty(DeviceInfoService.Current.GetDevicesForLine(new[] { _address, "4711" }));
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
            Assert.Equal("01234567890", rules[0].TransformNumber("91234567890"));
        }

        [Fact]
        public void TheCacheReadsTheDevicesLinesAndKeepsWhatTheOperatorSet()
        {
            var profile = ProfileConfigurationService.Current.Profile;
            profile.MonitoredDevice = "SEP0011AA220001";
            profile.MonitoredDev.Lines.Add(new Line { Number = "1002", Partition = new Partition("Internal", null, null), Label = "Mine", LineColor = "#FFABA5" });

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
