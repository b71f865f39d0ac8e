/*
 * Checks that changes made in the field mapper's data context reach the service's mapping list
 * only through Apply, and that visibility, column width and header text survive a save and a
 * reload. UseFolder re-initialises the configuration with a given local data folder. Switching to
 * the other folder and back forces the list to be read from the saved file. Dispose removes both
 * temporary folders if they exist.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using Sytanex.TORTEDOR.Collections;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.FieldMappings;
using Xunit;

namespace Sytanex.TORTEDOR.Tests
{
    [Collection("LocalData")]
    public class FieldMappingTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string _otherFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public FieldMappingTests()
        {
            // The resources supply the localised header texts, such as the one checked for
            // PhoneNBR at the end.
            var resources = new ResourceManager("Sytanex.TORTEDOR.Desktop.Properties.Resources", typeof(FieldMappingTests).Assembly);
            LanguageService.Init(resources, CultureInfo.InvariantCulture);
            UseFolder(_folder);
        }

        public void Dispose()
        {
            foreach (var folder in new[] { _folder, _otherFolder })
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        private static void UseFolder(string folder)
        {
            ApplicationConfigurationService.Init(new NameValueCollection { { "LocalDataDirectory", folder } });
        }

        [Fact]
        public void TheMapperChangesTheMappingsInUseOnlyOnOk()
        {
            // A context that is never applied edits only its own list, so the service's Title
            // mapping stays visible.
            var cancelled = new FieldMappingDataContext();
            cancelled.FieldMappings.Single(m => m.PropertyName == "Title").IsVisible = false;
            Assert.True(FieldMappingService.GetMappingsList().Single(m => m.PropertyName == "Title").IsVisible);

            var confirmed = new FieldMappingDataContext();
            confirmed.FieldMappings.Single(m => m.PropertyName == "Title").IsVisible = false;
            confirmed.Apply();
            Assert.False(FieldMappingService.GetMappingsList().Single(m => m.PropertyName == "Title").IsVisible);
        }

        [Fact]
        public void TheMappingListSavesAndLoads()
        {
            // The first mapping is hidden and PhoneNBR is given a width of 120, and both are saved
            // into the first folder.
            FieldMappingService.GetMappingsList().First().IsVisible = false;
            FieldMappingService.SetColumnsWidth(new Dictionary<string, double> { { "PhoneNBR", 120 } });
            Assert.True(FieldMappingService.SaveCurrentMappingList());

            // Another folder in between, so the list is read from the file again.
            UseFolder(_otherFolder);
            FieldMappingService.GetMappingsList();
            UseFolder(_folder);
            var loaded = FieldMappingService.GetMappingsList().ToList();

            // The first mapping read back is still hidden, PhoneNBR keeps its width of 120, and
            // its header is the localised "Business Number".
            Assert.False(loaded[0].IsVisible);
            var phone = loaded.Single(m => m.PropertyName == "PhoneNBR");
            Assert.Equal(120, phone.Width);
            Assert.Equal("Business Number", FieldMappingService.GetMappedColumnHeaderText(phone));
        }
    }
}
