/*
 * Tests the speed-dial side against a temporary local data folder. It covers saving and loading
 * tabs through SpeedDialService, CSV export from a tab, filling the add and edit dialogs from a
 * CSV directory, and hiding grid columns through LayoutService. Where the window would show a file
 * dialog, the test subscribes to the same static event and fills in the file name and result
 * itself. Every tab made by Tab is kept so Dispose can stop its monitoring, and Dispose also
 * clears the directory service set on the shared profile.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using Sytanex.TORTEDOR.Collections.Shared;
using Sytanex.TORTEDOR.Collections.SpeedDials;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Directory;
using Sytanex.TORTEDOR.Services.SpeedDial;
using Xunit;

namespace Sytanex.TORTEDOR.Tests
{
    /// <summary>
    /// The speed-dial file, the CSV export and the dialogs' data, in a temporary local data folder.
    /// The window's part (its file dialogs) is played by the test through the same events.
    /// </summary>
    [Collection("LocalData")]
    public class SpeedDialTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly List<SpeedDialDataContext> _tabs = new List<SpeedDialDataContext>();
        private readonly Partition _internal = new Partition("Internal", null, null);

        public SpeedDialTests()
        {
            // Local data goes to the temporary folder, so each test starts with no speed-dial
            // file.
            ApplicationConfigurationService.Init(new NameValueCollection { { "LocalDataDirectory", _folder } });
            // Texts come from the desktop resources in the invariant culture, so the strings the
            // tabs build are predictable.
            LanguageService.Init(new ResourceManager("Sytanex.TORTEDOR.Desktop.Properties.Resources", typeof(SpeedDialTests).Assembly), CultureInfo.InvariantCulture);
            LayoutService.Instance.LoadLayout();
        }

        public void Dispose()
        {
            foreach (var tab in _tabs)
                tab.StopMonitoring();
            // Two tests set a directory service on the shared profile; clearing it keeps it from
            // leaking into the next test.
            ProfileConfigurationService.Current.Profile.DirectoryService = null;
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        [Fact]
        public void TabsAreSavedAndLoadedInTheirOrder()
        {
            // Nothing saved yet loads no tabs, not null: the window saves only into what it loaded.
            Assert.Empty(SpeedDialService.LoadSpeedDials().SpeedDialTabs);
            // A speed dial whose display name and name differ, with email, department and
            // partition, so every stored field can be checked after the round trip.
            var contacts = Tab("Contacts", new SpeedDial("Ann Lee", "Ann", "2001", "Contacts", _internal) { Email = "ann@example.com", Department = "Sales" });

            // As the window saves: each tab with the speed dials its list holds.
            SpeedDialService.SaveSpeedDials(new SpeedDials
            {
                SpeedDialTabs = new[]
                {
                    new SpeedDialTab { Title = "Contacts", SpeedDials = new ObservableCollection<SpeedDial>(contacts.GetStoredSpeedDials()) },
                    new SpeedDialTab { Title = "Shared", Id = "7", Owner = "op1" }
                }
            });
            var loaded = SpeedDialService.LoadSpeedDials();

            Assert.Equal(new[] { "Contacts", "Shared" }, loaded.SpeedDialTabs.Select(t => t.Title));
            // The second tab keeps its Id and Owner and loads with an empty list rather than null.
            Assert.Equal("7", loaded.SpeedDialTabs[1].Id);
            Assert.Equal("op1", loaded.SpeedDialTabs[1].Owner);
            Assert.Empty(loaded.SpeedDialTabs[1].SpeedDials);
            // Reloaded speed dials go through a new tab, as the window would show them.
            var reloaded = Tab(loaded.SpeedDialTabs[0].Title, loaded.SpeedDialTabs[0].SpeedDials.ToArray()).SpeedDials.Single();
            Assert.Equal("Ann Lee", reloaded.DisplayName);
            Assert.Equal("Ann", reloaded.Name);
            Assert.Equal("2001", reloaded.Number);
            Assert.Equal("Internal", reloaded.Partition.Name);
            Assert.Equal("ann@example.com", reloaded.Email);
            Assert.Equal("Sales", reloaded.Department);
            Assert.Equal("Contacts", reloaded.ColumnSpeedDialGroup);
        }

        [Fact]
        public void ExportWritesTheTabAsCsvInTheColumnsAnImportReads()
        {
            // One display name holds a comma and needs quoting. The second speed dial has no
            // partition, department or email.
            var tab = Tab("Contacts",
                new SpeedDial("Lee, Ann", "Ann", "2001", "Contacts", _internal) { Email = "ann@example.com", Department = "Sales" },
                new SpeedDial("Bob", "Bob", "5551234", "Contacts", null));
            var file = Path.Combine(_folder, "contacts.csv");
            Directory.CreateDirectory(_folder);
            // Plays the window's save dialog by supplying the file to write and a confirmed
            // result.
            EventHandler<SpeedDialExportEventArg> window = (sender, e) =>
            {
                e.FileName = file;
                e.DialogResult = true;
            };
            SpeedDialDataContext.SpeedDialExportEventHandler += window;
            try
            {
                tab.ExportCommand.Execute(null);
            }
            finally
            {
                SpeedDialDataContext.SpeedDialExportEventHandler -= window;
            }

            // The header comes first, then one row per speed dial. The name holding a comma is
            // quoted, and the missing partition, department and email leave empty fields.
            Assert.Equal(new[]
            {
                "DisplayName,Name,Number,Partition,Department,Email",
                "\"Lee, Ann\",Ann,2001,Internal,Sales,ann@example.com",
                "Bob,Bob,5551234,,,"
            }, File.ReadAllLines(file));
        }

        [Fact]
        public void AContactFoundInTheDirectoryFillsANewSpeedDial()
        {
            var file = Path.Combine(_folder, "Directory.csv");
            Directory.CreateDirectory(_folder);
            // The second contact has no department or email.
            File.WriteAllLines(file, new[] { "First Name,Last Name,Business Number,Department,Email Address", "Ann,Lee,2001,Sales,ann@example.com", "Bob,Stone,3001,," });
            var directory = new CSVDirectoryService { CSVFilePath = file };
            directory.Refresh();
            ProfileConfigurationService.Current.Profile.DirectoryService = directory;
            var dialog = new AddSpeedDialDataContext(",");

            // A lowercase query of first and last name finds a contact whose two names sit in
            // separate columns.
            dialog.Search("ann lee", string.Empty, string.Empty);
            // SetDefault copies the found contact into the dialog: the name joined from its two
            // columns, the business number, the email and the department.
            dialog.SetDefault(dialog.SearchResults.Single());

            Assert.Equal("Ann Lee", dialog.Name);
            Assert.Equal("2001", dialog.Number);
            Assert.Equal("ann@example.com", dialog.Email);
            Assert.Equal("Sales", dialog.Department);
        }

        [Fact]
        public void EditingASpeedDialFindsItsContactAndKeepsItsNumber()
        {
            var file = Path.Combine(_folder, "Directory.csv");
            Directory.CreateDirectory(_folder);
            // The first contact's mobile number is stored with spaces; the speed dial below has
            // the same digits without them.
            File.WriteAllLines(file, new[] { "First Name,Last Name,Business Number,Mobile Number", "Ann,Lee,2001,+49 170 1110002", "Bob,Stone,3001," });
            var directory = new CSVDirectoryService { CSVFilePath = file };
            directory.Refresh();
            ProfileConfigurationService.Current.Profile.DirectoryService = directory;

            // As the edit dialog opens on a speed dial of the contact's mobile number.
            var edit = new EditSpeedDialDataContext(",") { Name = "Ann Lee", Number = "+491701110002" };
            // Searching with the speed dial's own name and number finds exactly one contact
            // despite the different spacing.
            edit.Search(edit.Name, edit.Number, string.Empty);
            // Showing the last search entry must not overwrite the number the speed dial was saved
            // with.
            edit.DisplayLastSearchEntry();
            Assert.Single(edit.SearchResults);
            Assert.Equal("+491701110002", edit.Number);
        }

        [Fact]
        public void HidingAColumnKeepsItAndRebuildsTheLists()
        {
            // Registers both columns with their display indexes, so the layout holds entries for
            // the dialog to list.
            LayoutService.Instance.GetSpeedDialGridViewColumnDisplayIndex("ColumnName", "Name", 0);
            LayoutService.Instance.GetSpeedDialGridViewColumnDisplayIndex("ColumnEmail", "Email", 1);
            var dialog = new AddRemoveColumnsDialogSpeedDialDataContext(LayoutService.Instance.layout.SpeedDialGridViewColumnsInfo);
            var rebuilt = false;
            var closed = false;
            EventHandler<DirectoryGridUpdateEventArg> lists = (sender, e) => rebuilt = true;
            dialog.ClosingRequest += (sender, e) => closed = true;
            EventManager.SpeedDialGridUpdateEvent += lists;
            try
            {
                dialog.Columns.Single(c => c.ColumnId == "ColumnEmail").IsVisible = false;
                // OK stores the visibility, raises SpeedDialGridUpdateEvent so the lists rebuild,
                // and asks the dialog to close.
                dialog.OkCommand.Execute(null);
            }
            finally
            {
                EventManager.SpeedDialGridUpdateEvent -= lists;
            }

            Assert.True(rebuilt);
            Assert.True(closed);
            // Reloading from disk shows that the hidden column was saved, while the other column
            // keeps its visibility.
            LayoutService.Instance.LoadLayout();
            Assert.False(LayoutService.Instance.GetSpeedDialGridViewColumnIsVisible("ColumnEmail"));
            Assert.True(LayoutService.Instance.GetSpeedDialGridViewColumnIsVisible("ColumnName"));
        }

        /// <summary>
        /// Every tab made here is remembered so Dispose can stop its monitoring.
        /// </summary>
        private SpeedDialDataContext Tab(string title, params SpeedDial[] speedDials)
        {
            var tab = new SpeedDialDataContext(new ObservableCollection<SpeedDial>(speedDials), title);
            _tabs.Add(tab);
            return tab;
        }
    }
}
