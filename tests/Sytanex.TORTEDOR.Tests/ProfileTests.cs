/*
 * Tests that ProfileConfigurationService keeps a profile intact through saving, loading from a
 * file and loading by URL. It also covers the paths the lines panel and the event manager take.
 * FilledProfile sets values in many parts of the profile and AssertFilled checks them after a
 * round trip. The service is the shared Current instance and mPath is the file SaveProfile writes,
 * so tests save first and read back through LoadProfile. Tests that touch EventManager's static
 * line list or events undo their changes in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Sytanex.TORTEDOR.Collections.Windows;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Models.BaseEntities;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Models.States.SearchBehavior;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Directory;
using Sytanex.TORTEDOR.Services.Exchange;
using Sytanex.TORTEDOR.Services.Profiles;
using Xunit;

namespace Sytanex.TORTEDOR.Tests
{
    [Collection("LocalData")]
    public class ProfileTests : ProfileFolder
    {
        /// <summary>
        /// Covers plain fields, the nested Exchange and directory settings, and the lists of lines,
        /// dial rules and lookup rules.
        /// </summary>
        private static Profile FilledProfile()
        {
            var profile = new Profile
            {
                CUCMPrimaryIP = "127.0.0.11",
                AxlPrimaryUrl = "127.0.0.12",
                AxlUserName = "axl",
                CUCMAppPassword = "secret",
                MonitoredDevice = "SEP001122334455",
                Culture = "de-DE",
                FontSize = 15.5,
                IsBoldFont = true,
                IsConsoleManegedByServer = true,
                SearchBehavior = SearchBehaviorEnum.ExactlyTheSame,
                SelectedDepartmentIndex = 3,
                Exchange = new ExchangeUserInformation { EmailAddress = "op@example.org", IsSuccessfullValidated = true },
                DirectorySettings = new DirectorySourceSettings { SourceType = DirectorySourceTypes.LDAP, ConnectionString = "LDAP://dc", AuthenticationType = 0 }
            };
            profile.MonitoredDev.Lines.Add(new Line { Number = "200", E164Number = "+49200", TkPatternUsage = "Primary", MAC = "001122334455", Label = "Desk", IsSilenced = true, LineColor = "#FFABA5" });
            profile.DialRules.Add(new DialRule { Name = "Out", Prefix = "0", NumberOfDigits = "10", DigitsToRemove = 1, AppliedPrefix = "9", IgnoredChar = "-", RemoveNonDigits = true, ApplyAfterNonDigits = true });
            profile.DirectoryLookupRules.Add(new DialRule { Name = "Lookup", DigitsToRemove = 2 });
            // Hunt pilots go in as one comma-separated text and come back as a list of two
            // numbers.
            profile.SetHuntPilots("5000, 5001");
            return profile;
        }

        private static void AssertFilled(Profile profile)
        {
            Assert.Equal("127.0.0.11", profile.CUCMPrimaryIP);
            Assert.Equal("axl", profile.AxlUserName);
            Assert.Equal("secret", profile.CUCMAppPassword);
            Assert.Equal("SEP001122334455", profile.MonitoredDevice);
            Assert.Equal("de-DE", profile.Culture);
            Assert.Equal(15.5, profile.FontSize);
            Assert.True(profile.IsBoldFont);
            Assert.True(profile.IsConsoleManegedByServer);
            Assert.Equal(SearchBehaviorEnum.ExactlyTheSame, profile.SearchBehavior);
            Assert.Equal(3, profile.SelectedDepartmentIndex);
            Assert.Equal("op@example.org", profile.Exchange.EmailAddress);
            Assert.True(profile.Exchange.IsSuccessfullValidated);

            Assert.Equal(DirectorySourceTypes.LDAP, profile.DirectorySettings.SourceType);
            Assert.Equal("LDAP://dc", profile.DirectorySettings.ConnectionString);
            Assert.Equal(0, profile.DirectorySettings.AuthenticationType);

            var line = Assert.Single(profile.MonitoredDev.Lines);
            // The tuples compare seven line fields in one assert, so a failure shows every value
            // side by side.
            Assert.Equal(("200", "+49200", "Primary", "001122334455", "Desk", true, "#FFABA5"),
                (line.Number, line.E164Number, line.TkPatternUsage, line.MAC, line.Label, line.IsSilenced, line.LineColor));

            var rule = Assert.Single(profile.DialRules);
            Assert.Equal(("Out", "0", "10", 1, "9", "-", true, true),
                (rule.Name, rule.Prefix, rule.NumberOfDigits, rule.DigitsToRemove, rule.AppliedPrefix, rule.IgnoredChar, rule.RemoveNonDigits, rule.ApplyAfterNonDigits));
            Assert.Equal("Lookup", Assert.Single(profile.DirectoryLookupRules).Name);
            Assert.Equal(new[] { "5000", "5001" }, profile.HuntPilots);
        }

        [Fact]
        public async Task AProfileDownloadedByUrlIsApplied()
        {
            var service = ProfileConfigurationService.Current;
            // The filled profile is saved only to capture the file bytes. The empty profile saved
            // next means the later values can come only from the download.
            service.SaveProfile(FilledProfile());
            var content = File.ReadAllBytes(service.mPath);
            service.SaveProfile(new Profile());

            var port = StandIns.FreePort();
            var url = "http://127.0.0.1:" + port + "/profile.xml";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                // The single reply runs on a pool thread because GetContext blocks until
                // LoadProfileByUrl requests the file.
                var serve = Task.Run(() =>
                {
                    var context = listener.GetContext();
                    context.Response.OutputStream.Write(content, 0, content.Length);
                    context.Response.Close();
                });

                // The download is applied to service.Profile, which AssertFilled then checks field
                // by field.
                Assert.True(service.LoadProfileByUrl(url));
                // Awaited inside the using block so the server task ends before the listener is
                // disposed.
                await serve;
            }

            AssertFilled(service.Profile);
        }

        [Fact]
        public void AnImportedProfileWithoutALanguageKeepsTheOneChosen()
        {
            var service = ProfileConfigurationService.Current;
            // Saved without a Culture, then copied aside to serve as the imported file.
            service.SaveProfile(new Profile { MonitoredDevice = "SEP001122334455" });
            var import = service.mPath + ".import";
            File.Copy(service.mPath, import);
            // The current profile now has fr-FR, which the import must not replace.
            service.SaveProfile(new Profile { Culture = "fr-FR" });

            Assert.True(service.LoadProfile(import));
            // The import brings in the device but keeps fr-FR, since the imported file has no
            // language.
            Assert.Equal(("SEP001122334455", "fr-FR"), (service.Profile.MonitoredDevice, service.Profile.Culture));
        }

        [Fact]
        public void ALinesLabelAndColourAreKeptThroughTheProfilesSaveAndReload()
        {
            var service = ProfileConfigurationService.Current;
            var profile = new Profile();
            // The line is saved with only a label; the new label and colour are set later through
            // the panel's code.
            profile.MonitoredDev.Lines.Add(new Line { MAC = "SEP0011AA220001", Number = "1001", Partition = new Partition("Internal", null, null), Label = "Reception" });
            service.SaveProfile(profile);
            var line = profile.MonitoredDev.Lines[0];
            // Registers the line in EventManager's regular line list so the panel code below finds
            // it as the only listed line.
            EventManager.AddRegularLine(line.Number, line.MAC, line.Partition, line.Label, line.IsSilenced, line.LineColor);
            try
            {
                // As the lines panel's label edit and its colour dialog set them on the listed line.
                var listed = EventManager.GetRegularLineCollection().Single();
                listed.Label = "Front desk";
                // Called after the label edit, since the label is expected in the saved profile
                // below.
                EventManager.SaveProfileLines();
                // SelectedColor is set before the close call, which is the step expected to apply
                // the colour to the listed line.
                new ChangeLineColorDialogDataContext(listed, "#000000", "DefaultTheme") { SelectedColor = "#ACD5FD" }.OnPreferencesDialogClosed(null, EventArgs.Empty);
            }
            finally
            {
                // Cleared in finally so the static line list is empty for the next test, even
                // after a failure.
                EventManager.ClearLineCollection();
            }

            // As the main window saves the profile when it closes and it is read at the next start.
            Assert.True(service.SaveProfile());
            // Reloaded from the file, so the assert checks what was written rather than the object
            // in memory.
            Assert.True(service.LoadProfile(service.mPath));
            line = Assert.Single(service.Profile.MonitoredDev.Lines);
            Assert.Equal(("Front desk", "#ACD5FD"), (line.Label, line.LineColor));
        }

        [Fact]
        public void AReloadedProfileSendsItsSearchBehaviourToTheSpeedDials()
        {
            // ReloadProfile is expected to read this saved profile and pass its search behaviour
            // on.
            ProfileConfigurationService.Current.SaveProfile(new Profile { SearchBehavior = SearchBehaviorEnum.ExactlyTheSame });
            SearchBehaviorEnum? sent = null;
            // Nullable, so if the event never fires the value stays null and the assert fails.
            EventHandler<SearchBehaviorEventArgs> handler = (sender, e) => sent = e.SearchBehavior;
            EventManager.SearchBehaviorEvent += handler;
            try
            {
                EventManager.ReloadProfile();
            }
            finally
            {
                // Unsubscribed in finally because SearchBehaviorEvent is static and outlives this
                // test.
                EventManager.SearchBehaviorEvent -= handler;
            }

            Assert.Equal(SearchBehaviorEnum.ExactlyTheSame, sent);
        }
    }
}
