using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Directory;
using Sytanex.TORTEDOR.Services.Profiles;
using Xunit;

namespace Sytanex.TORTEDOR.Tests
{
    /// <summary>
    /// The call manager's users as the UDS and CUCM directory sources read them from the
    /// phone-system stand-in, started as a process (dotnet PhoneSystem.dll --axl-port) on a free
    /// port of 127.0.0.1 and answering from its AxlData.xml.
    /// </summary>
    [Collection("LocalData")]
    public class UserDirectoryTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string _profilePath = ProfileConfigurationService.Current.mPath;
        private readonly string _address;
        private readonly Process _phoneSystem;

        public UserDirectoryTests()
        {
            var port = StandIns.FreePort();
            _address = "127.0.0.1:" + port;
            ApplicationConfigurationService.Init(new NameValueCollection { { "AxlScheme", "http" } });
            ProfileConfigurationService.Current.mPath = Path.Combine(_folder, "Profile.xml");
            ProfileConfigurationService.Current.SaveProfile(new Profile { AxlPrimaryUrl = _address, AxlUserName = "axladmin", AxlPassword = "axl-secret" });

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
        public void TheUdsSourceReadsTheUsersOfTheUserSearch()
        {
            var service = new UDSDirectoryService { UDSDirectoryUrl = "http://" + _address + "/cucm-uds/users" };
            service.Refresh();

            var ann = service.Search("ann", null).Single();
            Assert.Equal(new[] { "Lee", "1002", "+491701110002", "ann.lee@example.com", "Sales" }, new[] { ann.LastName, ann.PhoneNBR, ann.MobileNBR, ann.Mail, ann.Department });
            Assert.Equal(new[] { "Reception", "Sales", "Service" }, service.GetDepartments());
        }

        [Fact]
        public void TheCucmSourceListsTheEndUsersOverAxl()
        {
            var service = new CUCMDirectoryService();
            service.Refresh();

            Assert.Equal(new[] { "Olga", "Ann", "Bert" }, service.Search(null, null).Select(u => u.FirstName));
            var bert = service.GetMatchEntities("Bert Roe", "+49 30 556003").Single();
            Assert.Equal(new[] { "Technician", "operator", "Internal" }, new[] { bert.Title, bert.ManagerId, bert.PartitionName });
        }
    }
}
