/*
 * Checks that the application configuration service keeps the call history across a save and a
 * load, and that copying data folders merges the obsolete data directory into the local one. The
 * constructor points both directories at subfolders of a fresh temporary folder before each test,
 * and Dispose deletes that folder. Every test therefore starts with no saved history and no data
 * files.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using Sytanex.TORTEDOR.Services.Config;
using Xunit;

namespace Sytanex.TORTEDOR.Tests
{
    /// <summary>
    /// The shared "LocalData" collection runs these tests one at a time with the other classes that
    /// re-initialise the same static configuration.
    /// </summary>
    [Collection("LocalData")]
    public class ApplicationConfigurationServiceTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public ApplicationConfigurationServiceTests()
        {
            // Init replaces the static configuration, so Current in the tests below reads and
            // writes only inside these two temporary subfolders.
            ApplicationConfigurationService.Init(new NameValueCollection
            {
                { "LocalDataDirectory", Path.Combine(_folder, "local") },
                { "ObsoleteDataDirectory", Path.Combine(_folder, "old") }
            });
        }

        public void Dispose()
        {
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        [Fact]
        public void CallHistorySurvivesSaveAndLoad()
        {
            var service = ApplicationConfigurationService.Current;
            Assert.Empty(service.LoadCallHistory());

            service.SaveCallHistory(new ObservableCollection<string> { "5002", "+41 44 000 00 00" });

            Assert.Equal(new[] { "5002", "+41 44 000 00 00" }, service.LoadCallHistory());
        }

        [Fact]
        public void CopyDataFoldersBringsTheOldFilesInAndKeepsTheNewOnes()
        {
            // a.xml exists in both trees with different text, while b.xml exists only in a
            // subfolder of the old tree, so one call covers both the keep-the-newer case and the
            // recursive copy.
            Directory.CreateDirectory(Path.Combine(_folder, "old", "Notes", "sub"));
            File.WriteAllText(Path.Combine(_folder, "old", "Notes", "a.xml"), "old a");
            File.WriteAllText(Path.Combine(_folder, "old", "Notes", "sub", "b.xml"), "old b");
            Directory.CreateDirectory(Path.Combine(_folder, "local", "Notes"));
            File.WriteAllText(Path.Combine(_folder, "local", "Notes", "a.xml"), "new a");

            ApplicationConfigurationService.Current.CopyDataFolders();

            Assert.Equal("new a", File.ReadAllText(Path.Combine(_folder, "local", "Notes", "a.xml")));
            Assert.Equal("old b", File.ReadAllText(Path.Combine(_folder, "local", "Notes", "sub", "b.xml")));
        }
    }
}
