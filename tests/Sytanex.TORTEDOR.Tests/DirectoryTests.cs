/*
 * Writes a small CSV directory into a temporary local data folder and reads it through
 * CSVDirectoryService, both directly and through the profile and the directory list's data
 * context. The constructor redirects the configuration, the language resources and the profile
 * path to that folder and saves an empty profile there. Dispose stops the profile's directory
 * refreshing, restores the original profile path and deletes the folder. The tests cover search by
 * name, number and department, the matching rules, saving the chosen source with the profile, and
 * a source set on an edited copy becoming the one in use.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using Sytanex.TORTEDOR.Collections.Directory;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Directory;
using Sytanex.TORTEDOR.Services.Profiles;
using Xunit;

namespace Sytanex.TORTEDOR.Tests
{
    /// <summary>
    /// A CSV directory the test writes, read through the profile's directory service; the local
    /// data folder and the profile file are a temporary folder.
    /// </summary>
    [Collection("LocalData")]
    public class DirectoryTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The shared service's profile path is captured before the constructor changes it, so
        /// Dispose can put it back.
        /// </summary>
        private readonly string _profilePath = ProfileConfigurationService.Current.mPath;
        private readonly string _file;

        public DirectoryTests()
        {
            Directory.CreateDirectory(_folder);
            ApplicationConfigurationService.Init(new NameValueCollection { { "LocalDataDirectory", _folder }, { "DirectoryRefreshInterval", "60" } });
            LanguageService.Init(new ResourceManager("Sytanex.TORTEDOR.Desktop.Properties.Resources", typeof(DirectoryTests).Assembly), CultureInfo.InvariantCulture);
            ProfileConfigurationService.Current.mPath = Path.Combine(_folder, "Profile.xml");
            // Saving a new Profile to the temporary path gives each test a fresh profile stored
            // inside the folder.
            ProfileConfigurationService.Current.SaveProfile(new Profile());

            // The headers are the default mappings' names; a column no mapping names is left out.
            _file = Path.Combine(_folder, "Directory.csv");
            File.WriteAllLines(_file, new[]
            {
                "First Name,Last Name,Business Number,Mobile Number,Department,Email Address,Room",
                "Ann,Lee,1002,+49 170 1110002,Sales,ann.lee@example.com,A1",
                "Bert,Roe,1003,,Service,bert.roe@example.com,B2",
                "Carla,Lee,1004,,Service,carla.lee@example.com,B3"
            });
        }

        public void Dispose()
        {
            // Refreshing is stopped first because the profile's directory service may point at the
            // CSV file in the folder that is deleted next.
            ProfileConfigurationService.Current.Profile.StopDirectoryRefreshing();
            ProfileConfigurationService.Current.mPath = _profilePath;
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void TheDirectoryListFindsContactsByNameByNumberAndByDepartment()
        {
            var profile = ProfileConfigurationService.Current.Profile;
            profile.DirectoryService = new CSVDirectoryService { CSVFilePath = _file };
            // Refresh is called directly, so the entries are loaded before the data context
            // searches them.
            profile.DirectoryService.Refresh();
            var directory = new DirectoryEntityDataContext();

            directory.SearchText = "lee";
            directory.SearchCommand.Execute(null);
            // "lee" matches the last name of two contacts, and they come back in file order.
            Assert.Equal(new[] { "Ann", "Carla" }, directory.DirectoryEntities.Select(e => e.FirstName));

            // The search text holds only part of the mobile number, yet exactly one contact is
            // found, which the email check confirms.
            directory.SearchText = "170 1110002";
            directory.SearchCommand.Execute(null);
            Assert.Equal("ann.lee@example.com", directory.DirectoryEntities.Single().Mail);

            directory.SearchText = "lee";
            // The departments follow the "lee" matches, Sales and Service, and picking index 1
            // narrows the list to the single Service contact.
            Assert.Equal(new[] { "Sales", "Service" }, directory.Departments);
            directory.SelectedDepartmentIndex = 1;
            Assert.Equal("1004", directory.DirectoryEntities.Single().MainNumber);

            // Reset brings back all three rows of the file.
            directory.ResetCommand.Execute(null);
            Assert.Equal(3, directory.DirectoryEntities.Count);
        }

        [Fact]
        public void MatchesCompareNumberDigitsWholeNamesAndEmailAddresses()
        {
            var service = new CSVDirectoryService { CSVFilePath = _file };
            service.Refresh();

            // "+491701110002" matches the mobile number by its digits. "100" is the start of three
            // business numbers yet matches none, so a number must match whole.
            Assert.Equal("Ann", service.GetMatchEntities("+491701110002").Single().FirstName);
            Assert.Empty(service.GetMatchEntities("100"));
            // A name matches only as a whole: "bert roe" with 1003 finds the contact, but "Bert"
            // alone does not. The email comparison ignores case.
            Assert.Equal("Bert", service.GetMatchEntities("bert roe", "1003").Single().FirstName);
            Assert.Empty(service.GetMatchEntities("Bert", "1003"));
            Assert.Equal("Carla", service.GetMatchEntities("", "", "", "CARLA.LEE@example.com").Single().FirstName);
        }

        [Fact]
        public void TheChosenSourceIsSavedWithTheProfileAndBuiltAgainFromIt()
        {
            var csv = new CSVDirectoryService();
            ProfileConfigurationService.Current.Profile.DirectoryService = csv;
            // A change after the choice is saved too: the profile keeps the service's settings.
            csv.CSVFilePath = _file;
            Assert.True(ProfileConfigurationService.Current.SaveProfile());

            Assert.True(ProfileConfigurationService.Current.LoadProfile(ProfileConfigurationService.Current.mPath));
            var profile = ProfileConfigurationService.Current.Profile;
            // InitDirectoryService rebuilds the source from the loaded profile's saved settings,
            // and its reading finishes later, hence the wait of up to ten seconds for IsRefreshed.
            profile.InitDirectoryService();

            Assert.Equal(_file, ((CSVDirectoryService)profile.DirectoryService).CSVFilePath);
            Assert.True(SpinWait.SpinUntil(() => profile.DirectoryService.IsRefreshed, TimeSpan.FromSeconds(10)));
            Assert.Equal("Bert", profile.DirectoryService.GetMatchEntities("1003").Single().FirstName);
        }

        [Fact]
        public void ASourceTheOptionsBuildIsReadOnceItsProfileIsTheOneInUse()
        {
            ProfileConfigurationService.Current.Profile.DirectoryService = new CSVDirectoryService { CSVFilePath = _file };
            // The options' copy of the profile, its source built anew as OK on the source page does.
            var edited = ProfileConfigurationService.Current.Profile.Copy();
            edited.DirectoryService = new CSVDirectoryService { CSVFilePath = _file };

            // Saving the edited copy makes its new source the one that Current.Profile searches
            // below, once that source has refreshed.
            ProfileConfigurationService.Current.SaveProfile(edited);

            Assert.True(SpinWait.SpinUntil(() => edited.DirectoryService.IsRefreshed, TimeSpan.FromSeconds(10)));
            Assert.Equal(new[] { "Ann", "Carla" }, ProfileConfigurationService.Current.Profile.DirectoryService.Search("lee", null).Select(e => e.FirstName));
        }
    }
}
