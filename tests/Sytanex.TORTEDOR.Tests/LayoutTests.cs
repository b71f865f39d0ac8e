/*
 * Checks how the layout service saves and loads the call grid's column order, the window position
 * and view, speed-dial column visibility and the dock tree. It also checks that columns registered
 * before the first load survive when there is no layout file. The constructor points local data at
 * a fresh temporary folder and loads the layout, so each test starts from a load with no file, and
 * Dispose deletes the folder. The Get…ColumnDisplayIndex calls register a column with its id,
 * header and default index, and return the index it should show at.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using Sytanex.TORTEDOR.Models;
using Sytanex.TORTEDOR.Services.Config;
using Xunit;

namespace Sytanex.TORTEDOR.Tests
{
    [Collection("LocalData")]
    public class LayoutTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public LayoutTests()
        {
            ApplicationConfigurationService.Init(new NameValueCollection { { "LocalDataDirectory", _folder } });
            LayoutService.Instance.LoadLayout();
        }

        public void Dispose()
        {
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        [Fact]
        public void AMovedColumnKeepsItsPlaceAfterSaveAndLoad()
        {
            var service = LayoutService.Instance;
            // Three columns are registered at their default places 0, 1 and 2 before the load.
            service.GetCallGridViewColumnDisplayIndex("Select", string.Empty, 0);
            service.GetCallGridViewColumnDisplayIndex("Entity", "Entity", 1);
            service.GetCallGridViewColumnDisplayIndex("Note", "Note", 2);
            // The window loads the layout after the grids registered their columns.
            service.LoadLayout();

            // Moving Note to place 0 pushes Select to 1 and Entity to 2, and the asserts check
            // those places after a save and a load.
            service.UpdateCallGridViewColumnsInfo("Note", 0);
            service.SaveLayout();
            service.LoadLayout();

            // The columns the move pushed aside keep their new places too.
            Assert.Equal(0, service.GetCallGridViewColumnDisplayIndex("Note", "Note", 2));
            Assert.Equal(1, service.GetCallGridViewColumnDisplayIndex("Select", string.Empty, 0));
            Assert.Equal(2, service.GetCallGridViewColumnDisplayIndex("Entity", "Entity", 1));
        }

        [Fact]
        public void WindowHiddenColumnAndDockTreeComeBackAsSaved()
        {
            var service = LayoutService.Instance;
            service.GetSpeedDialGridViewColumnDisplayIndex("ColumnEmail", "Email", 5);
            // Index 0 is taken as the Email column registered just above, and the later lookup by
            // ColumnEmail confirms that the hidden flag belongs to it.
            service.layout.SpeedDialGridViewColumnsInfo[0].IsVisible = false;
            service.layout.AppWindowX = 10.5;
            service.layout.View = "Vertical";
            // The tree nests a group inside a group and holds an empty group and a tab with no
            // items, so loading must restore the element types, the nesting and the sizes.
            service.layout.DockContainers = new List<DockContainer>
            {
                new DockGroup
                {
                    Items =
                    {
                        new DockTab { Name = "pane", Height = 120, Width = 300.5, SelectedIndex = 1, Items = { new DockTabItem { Name = "calls" }, new DockTabItem { Name = "lines" } } },
                        new DockGroup()
                    }
                },
                new DockTab { Name = "other" }
            };

            service.SaveLayout();
            var layout = service.LoadLayout();

            Assert.Equal(10.5, layout.AppWindowX);
            Assert.Equal("Vertical", layout.View);
            Assert.False(service.GetSpeedDialGridViewColumnIsVisible("ColumnEmail"));
            var group = Assert.IsType<DockGroup>(layout.DockContainers[0]);
            var pane = Assert.IsType<DockTab>(group.Items[0]);
            Assert.Equal(new[] { "pane", "calls", "lines" }, new[] { pane.Name, pane.Items[0].Name, pane.Items[1].Name });
            Assert.Equal(120, pane.Height);
            Assert.Equal(300.5, pane.Width);
            Assert.Equal(1, pane.SelectedIndex);
            Assert.IsType<DockGroup>(group.Items[1]);
            // The tab saved without a selected index loads back with -1.
            Assert.Equal(-1, Assert.IsType<DockTab>(layout.DockContainers[1]).SelectedIndex);
        }

        [Fact]
        public void TheColumnsTheGridsRegisteredAreKeptWhenAFirstStartLoadsNoLayoutFile()
        {
            var service = LayoutService.Instance;
            // Both Exchange columns are registered before a load that finds no layout file, and
            // they must still be in the layout afterwards.
            service.GetDirectoryGridViewColumnDisplayIndex("Exchange", "Exchange", 1);
            service.GetSpeedDialGridViewColumnDisplayIndex("ColumnExchange", "Exchange", 1);

            // The main window then looks for the Exchange columns to show or hide them.
            service.LoadLayout();
            Assert.Contains(service.layout.DirectoryGridViewColumnsInfo, c => c.ColumnId == "Exchange");
            Assert.Contains(service.layout.SpeedDialGridViewColumnsInfo, c => c.ColumnId == "ColumnExchange");
        }
    }
}
