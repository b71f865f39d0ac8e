using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Sytanex.Logging;
using Sytanex.TORTEDOR.Collections.Shared;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.ViewModels.Entities.SpeedDials;

namespace Sytanex.TORTEDOR.Collections.SpeedDials
{
    /// <summary>
    /// A tab of speed dials: its entries, the import and export of CSV files and the lock.
    /// </summary>
    public class SpeedDialDataContext : BaseSpeedDialDataContext
    {
        /// <summary>
        /// The columns of an exported file, which an import reads back (FieldTypes names).
        /// </summary>
        private static readonly string[] CsvHeaders =
        {
            nameof(FieldTypes.DisplayName), nameof(FieldTypes.Name), nameof(FieldTypes.Number),
            nameof(FieldTypes.Partition), nameof(FieldTypes.Department), nameof(FieldTypes.Email)
        };

        private static string _contextMenuCommandText;

        private string _header;

        public SpeedDialDataContext()
        {
            ImportCommand = new RelayCommand(Import, CanChange);
            RemoteImportCommand = new RelayCommand(RemoteImport, CanChange);
            ExportCommand = new RelayCommand(() => Export(SpeedDials));
            TemplateCommand = new RelayCommand(() => Export(new SpeedDial[0]));
            LockCommand = new RelayCommand(Lock);
            SpeedDialCollection.GetInstance().Register(this);
        }

        /// <param name="speedDials">The tab's speed dials as they were saved.</param>
        public SpeedDialDataContext(ObservableCollection<SpeedDial> speedDials, string title)
            : this()
        {
            Header = title;
            foreach (SpeedDial speedDial in speedDials)
            {
                SpeedDials.Add(new SpeedDialVM(speedDial) { Title = title });
            }
            SpeedDialCollection.GetInstance().Update();
        }

        /// <summary>
        /// Asks the window for the file an export is written to.
        /// </summary>
        public static event EventHandler<SpeedDialExportEventArg> SpeedDialExportEventHandler;

        /// <summary>
        /// Asks the window for the speed dials of a CSV file.
        /// </summary>
        public static event EventHandler<SpeedDialImportEventArg> SpeedDialImportEventHandler;

        /// <summary>
        /// Asks the window to search every tab (in the search tab).
        /// </summary>
        public static event EventHandler<SearchAllEventArg> SearchAllEventHandler;

        /// <summary>
        /// The window answers it with a dial pad: the one on which a consult or conference of a
        /// tab is completed.
        /// </summary>
        public static event EventHandler<DialPadEventArg> DialPadWindow;

        public static event EventHandler ContextMenuCommandTextChanged;

        /// <summary>
        /// The text of the lock command: lock or unlock, whichever it does now.
        /// </summary>
        public static string ContextMenuCommandText
        {
            get { return _contextMenuCommandText; }
            set
            {
                _contextMenuCommandText = value;
                ContextMenuCommandTextChanged?.Invoke(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Set for a tab of another operator (on a server-managed console), which is not changed.
        /// </summary>
        public bool IsPublic { get; set; }

        /// <summary>
        /// The tab's title, which its speed dials carry.
        /// </summary>
        public override string Header
        {
            get { return _header; }
            set
            {
                _header = value;
                foreach (SpeedDialVM item in SpeedDials)
                {
                    item.Title = value;
                }
            }
        }

        public ICommand ImportCommand { get; }

        public ICommand RemoteImportCommand { get; }

        public ICommand ExportCommand { get; }

        /// <summary>
        /// Writes a CSV file with the columns of an import and no speed dial.
        /// </summary>
        public ICommand TemplateCommand { get; }

        public ICommand LockCommand { get; }

        protected override EventHandler<DialPadEventArg> DialPad => DialPadWindow;

        /// <summary>
        /// Drops the saved Exchange column of the speed-dial lists when the directory is one whose
        /// lists build none (SYTANEX), so the columns dialog does not offer it.
        /// </summary>
        public static void RemoveSpecialColumns()
        {
            if (ProfileConfigurationService.Current.Profile.DirectoryService?.GetServiceType() != DirectorySourceTypes.SYTANEX)
            {
                return;
            }
            LayoutService.Instance.layout.SpeedDialGridViewColumnsInfo.RemoveAll(c => c.ColumnId == "ColumnExchange");
        }

        public override void SearchAll()
        {
            SearchAllEventHandler?.Invoke(this, new SearchAllEventArg { SearchName = SearchName, SearchNumber = SearchNumber });
        }

        /// <summary>
        /// Adds a speed dial dropped on the tab, when the tab may be changed.
        /// </summary>
        internal void AddDropped(SpeedDial speedDial)
        {
            if (CanChange())
            {
                SetSpeedDial(speedDial, null, true);
            }
        }

        protected override bool CanChange()
        {
            return base.CanChange() && !IsPublic;
        }

        protected override void Adopt(SpeedDialVM item)
        {
            item.Title = Header;
        }

        private void Import()
        {
            var arg = new SpeedDialImportEventArg(Header);
            SpeedDialImportEventHandler?.Invoke(this, arg);
            AddImported(arg.DialogResult, arg.SpeedDials);
        }

        private void RemoteImport()
        {
            var arg = new SpeedDialRemoteImportEventArg(Header);
            EventManager.RaiseSpeedDialRemoteImport(arg);
            AddImported(arg.DialogResult, arg.SpeedDials);
        }

        private void AddImported(bool isRead, List<SpeedDial> speedDials)
        {
            if (!isRead || speedDials == null)
            {
                return;
            }
            foreach (SpeedDial speedDial in speedDials)
            {
                SetSpeedDial(speedDial, null, false);
            }
            SaveSpeedDials();
        }

        /// <summary>
        /// Writes the speed dials to the CSV file the window names.
        /// </summary>
        private void Export(IEnumerable<SpeedDial> speedDials)
        {
            var arg = new SpeedDialExportEventArg();
            SpeedDialExportEventHandler?.Invoke(this, arg);
            if (!arg.DialogResult)
            {
                return;
            }
            IEnumerable<string[]> rows = speedDials.Select(s => new[] { s.DisplayName, s.Name, s.Number, s.Partition?.Name, s.Department, s.Email });
            try
            {
                File.WriteAllLines(arg.FileName, new[] { CsvHeaders }.Concat(rows).Select(ToCsvLine), Encoding.UTF8);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Logger.Log("The speed dials cannot be written to " + arg.FileName, Logger.LEVEL.ERROR, ex);
            }
        }

        private static string ToCsvLine(string[] fields)
        {
            return string.Join(",", fields.Select(f => f == null || f.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0
                ? f
                : "\"" + f.Replace("\"", "\"\"") + "\""));
        }

        private static void Lock()
        {
            var layout = LayoutService.Instance.layout;
            layout.IsSpeedDialsLocked = !layout.IsSpeedDialsLocked;
            LayoutService.Instance.SaveLayout();
            ContextMenuCommandText = layout.IsSpeedDialsLocked
                ? LanguageService.Current.AppWindowUnLockSpeedDials
                : LanguageService.Current.AppWindowLockSpeedDials;
            RelayCommand.Requery();
        }
    }
}
