/*
 * Holds the application's window position and size, view, speed-dial lock, dock tree and the
 * column order of five grids in one Layout object, and persists it as XML. The single shared
 * instance loads the file when first created. Grids ask for each column's display index, which
 * also registers columns the file lacks, and report moves, which renumber the whole list.
 * SaveLayout copies the live dock tree into the model when a root was handed over, then writes
 * everything. The write helpers emit exactly the elements and attributes the read helpers expect,
 * so the two sides must change together.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Xml.Linq;
using C1.WPF.Docking;
using Sytanex.TORTEDOR.Models;
using Sytanex.TORTEDOR.Models.Entities;

namespace Sytanex.TORTEDOR.Services.Config
{
    /// <summary>
    /// The layout file (Layout.xml in the local data folder): read when Instance is first used and
    /// by LoadLayout, written by SaveLayout. Only the dock tree taken from LayoutRoot uses C1 and
    /// WPF types; everything else runs without them.
    /// </summary>
    public class LayoutService
    {
        /// <summary>
        /// Combined with the local data directory in LayoutFile; SaveLayout creates that directory
        /// before writing.
        /// </summary>
        private const string LayoutFileName = "Layout.xml";

        /// <summary>
        /// The name of the Exchange columns of the directory and speed-dial lists, which are also
        /// flagged IsLast: the main window shows them only while Exchange answers.
        /// </summary>
        private const string ExchangeStatusColumnName = "Exchange status";

        /// <summary>
        /// Set once by the Instance getter and never reset, so every caller works on the same
        /// Layout object.
        /// </summary>
        private static LayoutService _instance;

        // Held as object, so SaveLayout loads no C1 type while no root was handed over.
        private object _layoutRoot;

        private LayoutService()
        {
            // Runs while layout is still null, so on this first read there are no registered
            // columns to merge.
            LoadLayout();
        }

        public static LayoutService Instance
        {
            // The first access builds the service, which reads the layout file at that point.
            get { return _instance ?? (_instance = new LayoutService()); }
        }

        /// <summary>
        /// Replaced by every LoadLayout: a reference taken before a reload points to an object
        /// SaveLayout no longer writes.
        /// </summary>
        public Layout layout { get; private set; }

        /// <summary>
        /// The main window's dock control, handed over at close; SaveLayout saves its dock tree.
        /// </summary>
        public C1DockControl LayoutRoot
        {
            // The setter only accepts a C1DockControl, so the cast back cannot fail, and null
            // stays null.
            get { return (C1DockControl)_layoutRoot; }
            set { _layoutRoot = value; }
        }

        private static string LayoutFile
        {
            // Recomputed on every access, so a change of LocalDataDirectory applies to the next
            // load or save.
            get { return Path.Combine(ApplicationConfigurationService.Current.LocalDataDirectory, LayoutFileName); }
        }

        /// <summary>
        /// Reads the layout file again and returns it; without a file the layout is a new one
        /// (nothing saved: window values -1, no dock tree, no columns). The columns the grids
        /// registered, which the file does not hold yet, are kept.
        /// </summary>
        public Layout LoadLayout()
        {
            // Kept so that columns the grids registered since the last read, through the Get
            // methods, survive the file replacing the object.
            Layout registered = layout;
            // An existing file must hold the four window elements, IsSpeedDialsLocked and all five
            // column lists, or ReadLayout throws.
            layout = File.Exists(LayoutFile) ? ReadLayout(XElement.Load(LayoutFile)) : new Layout();
            if (registered != null)
            {
                // Example: registered A (index 0) and B (index 1), file has A (index 3); the
                // result is A with index 3 from the file plus B with index 1, so the file wins for
                // ids it knows.
                KeepColumns(registered.CallGridViewColumnsInfo, layout.CallGridViewColumnsInfo);
                KeepColumns(registered.ParkGridViewColumnsInfo, layout.ParkGridViewColumnsInfo);
                KeepColumns(registered.QueueGridViewColumnsInfo, layout.QueueGridViewColumnsInfo);
                KeepColumns(registered.DirectoryGridViewColumnsInfo, layout.DirectoryGridViewColumnsInfo);
                KeepColumns(registered.SpeedDialGridViewColumnsInfo, layout.SpeedDialGridViewColumnsInfo);
            }
            return layout;
        }

        /// <summary>
        /// Writes the layout file, with the dock tree of LayoutRoot when one was handed over
        /// (else the dock tree stays as loaded).
        /// </summary>
        public void SaveLayout()
        {
            // With no root, the DockContainers read from the file are written back unchanged.
            if (_layoutRoot != null)
            {
                // Replaces the whole tree; containers previously held by the model are discarded.
                layout.DockContainers = ReadDockTree();
            }
            // Does nothing when the folder already exists; without it the first save into a
            // missing folder would fail.
            System.IO.Directory.CreateDirectory(ApplicationConfigurationService.Current.LocalDataDirectory);
            // Overwrites any existing file with the full layout, including columns that were only
            // registered and never moved.
            WriteLayout(layout).Save(LayoutFile);
        }

        /// <summary>
        /// Besides returning the index, this registers a column seen for the first time, so the
        /// next save stores it.
        /// </summary>
        public int GetCallGridViewColumnDisplayIndex(string columnId, string name, int defaultIndex)
        {
            return GetDisplayIndex(layout.CallGridViewColumnsInfo, columnId, name, defaultIndex);
        }

        /// <summary>
        /// Has no effect for a column the grid never registered through
        /// GetCallGridViewColumnDisplayIndex.
        /// </summary>
        public void UpdateCallGridViewColumnsInfo(string columnId, int newIndex)
        {
            MoveColumn(layout.CallGridViewColumnsInfo, columnId, newIndex);
        }

        public int GetParkGridViewColumnDisplayIndex(string columnId, string name, int defaultIndex)
        {
            return GetDisplayIndex(layout.ParkGridViewColumnsInfo, columnId, name, defaultIndex);
        }

        public void UpdateParkGridViewColumnsInfo(string columnId, int newIndex)
        {
            MoveColumn(layout.ParkGridViewColumnsInfo, columnId, newIndex);
        }

        public int GetQueueGridViewColumnDisplayIndex(string columnId, string name, int defaultIndex)
        {
            return GetDisplayIndex(layout.QueueGridViewColumnsInfo, columnId, name, defaultIndex);
        }

        public void UpdateQueueGridViewColumnsInfo(string columnId, int newIndex)
        {
            MoveColumn(layout.QueueGridViewColumnsInfo, columnId, newIndex);
        }

        /// <summary>
        /// Nothing in this class changes IsVisible; it comes only from the file or from the
        /// defaults of GridViewColumnInfo.
        /// </summary>
        public bool GetDirectoryGridViewColumnIsVisible(string columnId)
        {
            return IsVisible(layout.DirectoryGridViewColumnsInfo, columnId);
        }

        public int GetDirectoryGridViewColumnDisplayIndex(string columnId, string name, int defaultIndex)
        {
            // Only the column with id "Exchange" is stored under ExchangeStatusColumnName and so
            // flagged IsLast; the speed-dial list uses "ColumnExchange" instead.
            return GetDisplayIndex(layout.DirectoryGridViewColumnsInfo, columnId, columnId == "Exchange" ? ExchangeStatusColumnName : name, defaultIndex);
        }

        public void UpdateDirectoryGridViewColumnsInfo(string columnId, int newIndex)
        {
            MoveColumn(layout.DirectoryGridViewColumnsInfo, columnId, newIndex);
        }

        public void ClearDirectoryGridViewColumnsInfo()
        {
            // Drops saved order and registrations together; the grid's next Get calls re-add each
            // column at its default index.
            layout.DirectoryGridViewColumnsInfo.Clear();
        }

        public bool GetSpeedDialGridViewColumnIsVisible(string columnId)
        {
            return IsVisible(layout.SpeedDialGridViewColumnsInfo, columnId);
        }

        public int GetSpeedDialGridViewColumnDisplayIndex(string columnId, string name, int defaultIndex)
        {
            // Same rule as the directory list, keyed on "ColumnExchange".
            return GetDisplayIndex(layout.SpeedDialGridViewColumnsInfo, columnId, columnId == "ColumnExchange" ? ExchangeStatusColumnName : name, defaultIndex);
        }

        public void UpdateSpeedDialGridViewColumnsInfo(string columnId, int newIndex)
        {
            MoveColumn(layout.SpeedDialGridViewColumnsInfo, columnId, newIndex);
        }

        public void ClearSpeedDialGridViewColumnsInfo()
        {
            // As with the directory list, the columns come back only through later Get calls.
            layout.SpeedDialGridViewColumnsInfo.Clear();
        }

        /// <summary>
        /// The saved place of the column; a column not saved yet is added at defaultIndex. The
        /// name is the header text it is shown with now, or ExchangeStatusColumnName.
        /// </summary>
        private static int GetDisplayIndex(List<GridViewColumnInfo> columns, string columnId, string name, int defaultIndex)
        {
            // Looked up by ColumnId only; if a list holds two entries with one id, as a file can,
            // the first is used.
            GridViewColumnInfo column = columns.FirstOrDefault(c => c.ColumnId == columnId);
            if (column == null)
            {
                // The new entry takes defaultIndex even if another column already holds that
                // index; only MoveColumn makes the indexes distinct again.
                column = new GridViewColumnInfo { ColumnId = columnId, DisplayIndex = defaultIndex };
                columns.Add(column);
            }
            // Name and IsLast are set on every call, so the values read from the file are
            // overwritten by what the grid passes now.
            column.Name = name;
            column.IsLast = name == ExchangeStatusColumnName;
            return column.DisplayIndex;
        }

        private static void KeepColumns(List<GridViewColumnInfo> registered, List<GridViewColumnInfo> loaded)
        {
            // Appends the registered entries whose id the file lacks, as the same objects; entries
            // the file has are not touched.
            loaded.AddRange(registered.Where(r => loaded.All(l => l.ColumnId != r.ColumnId)));
        }

        /// <summary>A column not saved yet is visible.</summary>
        private static bool IsVisible(List<GridViewColumnInfo> columns, string columnId)
        {
            GridViewColumnInfo column = columns.FirstOrDefault(c => c.ColumnId == columnId);
            return column == null || column.IsVisible;
        }

        /// <summary>
        /// Moves the column to newIndex as the grid did, then numbers the columns again in their
        /// order, so the columns it pushed aside keep their new places too.
        /// </summary>
        private static void MoveColumn(List<GridViewColumnInfo> columns, string columnId, int newIndex)
        {
            // Sorting first makes the list order match what the grid shows; OrderBy is stable, so
            // columns sharing an index keep their list order.
            List<GridViewColumnInfo> ordered = columns.OrderBy(c => c.DisplayIndex).ToList();
            GridViewColumnInfo moved = ordered.FirstOrDefault(c => c.ColumnId == columnId);
            if (moved == null)
            {
                // An unknown id leaves every index as it was.
                return;
            }
            ordered.Remove(moved);
            // newIndex must lie between 0 and the original count minus one, since the list is one
            // shorter after Remove; outside that range Insert throws ArgumentOutOfRangeException.
            ordered.Insert(newIndex, moved);
            for (int i = 0; i < ordered.Count; i++)
            {
                // Example: A 0, B 1, C 2, D 3 with D moved to 1 gives A, D, B, C numbered 0 to 3;
                // gaps close too, so A 0 and C 5 become 0 and 1.
                ordered[i].DisplayIndex = i;
            }
        }

        // Kept out of SaveLayout, so the JIT loads the C1 and WPF types only when a root was handed over.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<DockContainer> ReadDockTree()
        {
            return ReadDockItems(LayoutRoot.Items);
        }

        private static List<DockContainer> ReadDockItems(ItemCollection items)
        {
            List<DockContainer> containers = new List<DockContainer>();
            // Only tab controls and groups are kept; any other child of the dock control is
            // skipped.
            foreach (object item in items)
            {
                C1DockTabControl tabControl = item as C1DockTabControl;
                if (tabControl != null)
                {
                    // Tab items are saved by Name alone, and children that are not C1DockTabItem
                    // are left out.
                    containers.Add(new DockTab
                    {
                        Name = tabControl.Name,
                        Dock = tabControl.Dock,
                        DockMode = tabControl.DockMode,
                        Height = tabControl.DockHeight,
                        Width = tabControl.DockWidth,
                        SelectedIndex = tabControl.SelectedIndex,
                        Items = tabControl.Items.OfType<C1DockTabItem>().Select(t => new DockTabItem { Name = t.Name }).ToList()
                    });
                }
                C1DockGroup group = item as C1DockGroup;
                if (group != null)
                {
                    // Recursion into nested groups keeps the saved tree as deep as the live one.
                    containers.Add(new DockGroup { Dock = group.Dock, Items = ReadDockItems(group.Items) });
                }
            }
            return containers;
        }

        private static XElement WriteLayout(Layout layout)
        {
            // XElement ignores null content, so an unset View or a null DockContainers leaves no
            // element; reading the file back then gives null for each.
            return new XElement("Layout",
                new XElement("AppWindowX", layout.AppWindowX),
                new XElement("AppWindowY", layout.AppWindowY),
                new XElement("AppWindowHeight", layout.AppWindowHeight),
                new XElement("AppWindowWidth", layout.AppWindowWidth),
                layout.View == null ? null : new XElement("View", layout.View),
                new XElement("IsSpeedDialsLocked", layout.IsSpeedDialsLocked),
                layout.DockContainers == null ? null : new XElement("DockContainers", layout.DockContainers.Select(WriteContainer)),
                WriteColumns("CallGridViewColumnsInfo", layout.CallGridViewColumnsInfo),
                WriteColumns("ParkGridViewColumnsInfo", layout.ParkGridViewColumnsInfo),
                WriteColumns("QueueGridViewColumnsInfo", layout.QueueGridViewColumnsInfo),
                WriteColumns("DirectoryGridViewColumnsInfo", layout.DirectoryGridViewColumnsInfo),
                WriteColumns("SpeedDialGridViewColumnsInfo", layout.SpeedDialGridViewColumnsInfo));
        }

        private static XElement WriteContainer(DockContainer container)
        {
            DockTab tab = container as DockTab;
            if (tab != null)
            {
                // Dock and DockMode go out as the int values DockValue and DockModeValue, which
                // ReadContainer reads back as int.
                return new XElement("DockTab",
                    tab.Name == null ? null : new XAttribute("Name", tab.Name),
                    new XAttribute("Dock", tab.DockValue),
                    new XAttribute("DockMode", tab.DockModeValue),
                    new XAttribute("Height", tab.Height),
                    new XAttribute("Width", tab.Width),
                    new XAttribute("SelectedIndex", tab.SelectedIndex),
                    tab.Items.Select(i => new XElement("DockTabItem", i.Name == null ? null : new XAttribute("Name", i.Name))));
            }
            // Anything that is not a DockTab is taken as a DockGroup; any other DockContainer type
            // would throw InvalidCastException here.
            DockGroup group = (DockGroup)container;
            return new XElement("DockGroup",
                new XAttribute("Dock", group.DockValue),
                group.Items.Select(WriteContainer));
        }

        private static XElement WriteColumns(string name, List<GridViewColumnInfo> columns)
        {
            // ColumnId and Name are left out when null and come back as null; the other three
            // attributes are always written.
            return new XElement(name, columns.Select(c => new XElement("Column",
                c.ColumnId == null ? null : new XAttribute("ColumnId", c.ColumnId),
                c.Name == null ? null : new XAttribute("Name", c.Name),
                new XAttribute("DisplayIndex", c.DisplayIndex),
                new XAttribute("IsVisible", c.IsVisible),
                new XAttribute("IsLast", c.IsLast))));
        }

        private static Layout ReadLayout(XElement root)
        {
            // DockContainers is optional, unlike the window and column elements.
            XElement dockContainers = root.Element("DockContainers");
            return new Layout
            {
                AppWindowX = (double)root.Element("AppWindowX"),
                AppWindowY = (double)root.Element("AppWindowY"),
                AppWindowHeight = (double)root.Element("AppWindowHeight"),
                AppWindowWidth = (double)root.Element("AppWindowWidth"),
                View = (string)root.Element("View"),
                IsSpeedDialsLocked = (bool)root.Element("IsSpeedDialsLocked"),
                DockContainers = dockContainers == null ? null : dockContainers.Elements().Select(ReadContainer).ToList(),
                CallGridViewColumnsInfo = ReadColumns(root.Element("CallGridViewColumnsInfo")),
                ParkGridViewColumnsInfo = ReadColumns(root.Element("ParkGridViewColumnsInfo")),
                QueueGridViewColumnsInfo = ReadColumns(root.Element("QueueGridViewColumnsInfo")),
                DirectoryGridViewColumnsInfo = ReadColumns(root.Element("DirectoryGridViewColumnsInfo")),
                SpeedDialGridViewColumnsInfo = ReadColumns(root.Element("SpeedDialGridViewColumnsInfo"))
            };
        }

        private static DockContainer ReadContainer(XElement element)
        {
            // Only the element name decides the type: every element not named DockTab, whatever
            // its name, is read as a DockGroup.
            if (element.Name == "DockTab")
            {
                return new DockTab
                {
                    Name = (string)element.Attribute("Name"),
                    DockValue = (int)element.Attribute("Dock"),
                    DockModeValue = (int)element.Attribute("DockMode"),
                    Height = (double)element.Attribute("Height"),
                    Width = (double)element.Attribute("Width"),
                    SelectedIndex = (int)element.Attribute("SelectedIndex"),
                    Items = element.Elements("DockTabItem").Select(i => new DockTabItem { Name = (string)i.Attribute("Name") }).ToList()
                };
            }
            return new DockGroup
            {
                DockValue = (int)element.Attribute("Dock"),
                Items = element.Elements().Select(ReadContainer).ToList()
            };
        }

        private static List<GridViewColumnInfo> ReadColumns(XElement element)
        {
            // Only Column children count; a missing DisplayIndex, IsVisible or IsLast attribute
            // throws, while ColumnId and Name may be absent.
            return element.Elements("Column").Select(c => new GridViewColumnInfo
            {
                ColumnId = (string)c.Attribute("ColumnId"),
                Name = (string)c.Attribute("Name"),
                DisplayIndex = (int)c.Attribute("DisplayIndex"),
                IsVisible = (bool)c.Attribute("IsVisible"),
                IsLast = (bool)c.Attribute("IsLast")
            }).ToList();
        }
    }
}
