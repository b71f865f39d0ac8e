/*
 * Tests how the log package is built from a data folder. Each test gets its own temp folder and
 * points the singleton LogFilePackageService.Current at it with Init. It then calls
 * CreateLogPackage, which returns the zip path or an empty string and fills a message through ref.
 * Language resources are loaded first because the message text is checked. Dispose removes the
 * folder and everything in it.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Resources;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Log;
using Xunit;

namespace Sytanex.TORTEDOR.Tests
{
    public class LogFilePackageServiceTests : IDisposable
    {
        /// <summary>
        /// The N-format GUID gives each test instance its own folder name; the folder is not
        /// created here, which the missing-folder test relies on.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public LogFilePackageServiceTests()
        {
            LanguageService.Init(new ResourceManager("Sytanex.TORTEDOR.Desktop.Properties.Resources", typeof(LogFilePackageServiceTests).Assembly), CultureInfo.InvariantCulture);
        }

        public void Dispose()
        {
            // Checked first because the missing-folder test never creates the folder.
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        [Fact]
        public void CreateLogPackageZipsTheLogFiles()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "Logs"));
            File.WriteAllText(Path.Combine(_folder, "Logs", "TORTEDOR.log"), "a line");
            // Profile.xml sits beside the Logs folder; the single-entry assert below shows it is
            // left out of the package.
            File.WriteAllText(Path.Combine(_folder, "Profile.xml"), "<Profile />");
            LogFilePackageService.Current.Init(_folder);

            var message = string.Empty;
            var zip = LogFilePackageService.Current.CreateLogPackage(ref message);

            Assert.Contains(zip, message);
            using (var archive = ZipFile.OpenRead(zip))
            {
                var entry = Assert.Single(archive.Entries);
                // Entry names keep the path relative to the data folder.
                Assert.Equal(Path.Combine("Logs", "TORTEDOR.log"), entry.FullName);
            }
        }

        [Fact]
        public void AMissingFolderGivesNoPackageAndTheReason()
        {
            LogFilePackageService.Current.Init(_folder);

            var message = string.Empty;
            // With no folder on disk the result is empty and the message names the folder instead.
            Assert.Equal(string.Empty, LogFilePackageService.Current.CreateLogPackage(ref message));
            Assert.Contains(_folder, message);
        }
    }
}
