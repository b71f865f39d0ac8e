/*
 * Hosts the speed dial tabs. LoadTabs builds the tab control from the stored container, and each
 * ordinary tab gets a data context whose add, edit, save and dial-box events call back into this
 * control; a search tab gathers entries from all the other tabs. Save writes the shown tabs back
 * into the loaded container, so LoadTabs must run first, and a tab's title alone decides whether
 * it is the search tab. CSV import, from a chosen local file or a downloaded one, turns each row
 * into a speed dial, looks up its partition and contact details in the directory service, and
 * hands the list back through the event argument. Static events keep search behaviour, fonts,
 * theme and the tab set in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Sytanex.TORTEDOR.ViewModels.Entities.Lines;
using Sytanex.TORTEDOR.Collections.SpeedDials;
using Sytanex.TORTEDOR.Desktop.Windows;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Models;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Models.States.SearchBehavior;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.SpeedDial;
using Microsoft.Win32;
using LumenWorks.Framework.IO.Csv;
using Sytanex.Logging;
using Sytanex.TORTEDOR.Services.Server;
using Sytanex.TORTEDOR.Services.Server.SpeedDialManager;
using C1.WPF;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop.Controls
{
    /// <summary>
    /// Interaction logic for SpeedDialControl.xaml
    /// </summary>
    public partial class SpeedDialControl : BaseControl
    {
        #region Members

        /// <summary>
        /// Container returned by SpeedDialService.LoadSpeedDials; Save replaces its tab array and
        /// writes it. While it is null, Save writes nothing.
        /// </summary>
        private SpeedDials _speedDials;

        /// <summary>
        /// Backing value for IsControlReady; new tabs copy it into their dial and delete buttons.
        /// </summary>
        private bool _isControlReady;

        /// <summary>
        /// Guards LoadTabs so tabs are built once; ReloadTabs clears it before rebuilding.
        /// </summary>
        private bool _onLoadExecuted;

        /// <summary>
        /// Chooses how SearchEventHandler compares text. It starts from the profile and
        /// SearchBehaviorEvent updates it.
        /// </summary>
        public SearchBehaviorEnum mSearchBehavior;

        /// <summary>
        /// Ordinary tabs in display order, without the search tab; LoadTabs rebuilds it and
        /// SearchAll walks it.
        /// </summary>
        public ObservableCollection<SpeedDialTabItem> SpeedDialTabItems;

        /// <summary>
        /// Search tab created by AddSearchAllTab; the search handlers use it without a null check,
        /// so they rely on LoadTabs having run.
        /// </summary>
        private SpeedDialTabItem _searchAllTab;

        /// <summary>
        /// Theme name passed to each data context when it is created.
        /// </summary>
        private string _currentTheme = "Office2010Black";

        #endregion

        #region Constructor & Loaded

        /// <summary>
        /// The context menu's only item opens the name dialog through NewTab.
        /// </summary>
        private void NewMenuItemClick(object sender, RoutedEventArgs e)
        {
            NewTab();
        }

        /// <summary>
        /// Builds the context menu, then subscribes to events raised through types rather than
        /// through one tab's data context, so imports, exports and searches from any tab reach this
        /// control.
        /// </summary>
        public SpeedDialControl()
        {
            InitializeComponent();

            ContextMenu = new ContextMenu();

            var newMenuItem = new MenuItem()
            {
                Name = "menuItemNew",
                Header = LanguageService.Current.SpeedDialControlNewTabHeader
            };
            // Subscribed before the item is added to the menu.
            newMenuItem.Click += NewMenuItemClick;
            ContextMenu?.Items.Add(newMenuItem);

            // These four events are accessed through their types, so one subscription here covers
            // every data context created later.
            SpeedDialDataContext.SpeedDialExportEventHandler += SpeedDialExportEventHandler;
            SpeedDialDataContext.SpeedDialImportEventHandler += SpeedDialImportEventHandler;
            SpeedDialDataContext.SearchAllEventHandler += SearchAllEventHandler;
            SearchAllSpeedDialDataContext.SearchEventHandler += SearchEventHandler;
            EventManager.SpeedDialRemoteImportEventHandler += SpeedDialRemoteImportEventHandler;
            // Read once here; SearchBehaviorEvent keeps it current afterwards.
            mSearchBehavior = ProfileConfigurationService.Current.Profile.SearchBehavior;
            EventManager.SearchBehaviorEvent += SearchBehaviorEvent;

            // The menu font follows the profile at start, and the two lambdas after this apply
            // later font size and weight changes.
            ContextMenu.FontSize = ProfileConfigurationService.Current.Profile.FontSize;
            EventManager.ChangeFontSizeEvent += (obj, args) => { ContextMenu.FontSize = args.FontSize; };
            ContextMenu.FontWeight = ProfileConfigurationService.Current.Profile.IsBoldFont ? FontWeights.Bold : FontWeights.Normal;
            EventManager.ChangeFontWeightEvent += (obj, args) => { ContextMenu.FontWeight = args.IsBold ? FontWeights.Bold : FontWeights.Normal; };
            EventManager.ChangeThemeEvent += OnChangeThemeEvent;
            // Dispatcher.Invoke runs ReloadTabs on this control's dispatcher thread, so the tab
            // control is changed from the thread that owns it whichever thread raised the event.
            EventManager.SpeedDialsChangedEvent += (obj, args) => Dispatcher.Invoke(new Action(ReloadTabs));


        }

        /// <summary>
        /// Gates the dial and delete buttons of every tab. Only a real change walks the tabs.
        /// </summary>
        public bool IsControlReady
        {
            get
            {
                return _isControlReady;
            }
            // Setting the same value again does nothing, so tabs added while the value stood still
            // keep the value they copied when created.
            set
            {
                //if we do not change the value
                if (_isControlReady == value)
                {
                    return;
                }

                _isControlReady = value;

                SetTabButtonsEnabled(value);
            }
        }

        /// <summary>
        /// Casts each item to SpeedDialTabItem, so the tab control must hold only such items, the
        /// search tab included.
        /// </summary>
        private void SetTabButtonsEnabled(bool isEnabled)
        {
            foreach (SpeedDialTabItem item in TabControl.Items)
            {
                item.ButtonDial.IsEnabled = isEnabled;
                item.ButtonDelete.IsEnabled = isEnabled;
            }
        }

        /// <summary>
        /// Only stores the name; tabs created afterwards pick it up, and existing data contexts
        /// keep the theme they were given.
        /// </summary>
        public string CurrentTheme
        {
            get { return _currentTheme; }
            set
            {
                if (value == _currentTheme)
                {
                    return;
                }

                _currentTheme = value;
            }
        }
        /// <summary>
        /// Runs on ChangeThemeEvent; the setter ignores a theme equal to the current one.
        /// </summary>
        private void OnChangeThemeEvent(object sender, ChangeThemeEventArgs changeThemeEventArgs)
        {
            CurrentTheme = changeThemeEventArgs.ThemeName;
        }

        #endregion

        #region Buttons Eventhandlers

        /// <summary>
        /// Applies a changed profile setting to later searches.
        /// </summary>
        private void SearchBehaviorEvent(object sender, SearchBehaviorEventArgs e)
        {
            mSearchBehavior = e.SearchBehavior;
        }
        /// <summary>
        /// Collects every speed dial from all tabs except the search tab, filters by name and
        /// number, and passes the result to the search tab's data context.
        /// </summary>
        private void SearchEventHandler(object sender, SearchAllEventArg searchAllEventArg)
        {
            List<SpeedDial> speedDials = new List<SpeedDial>();
            // Items that are not SpeedDialTabItem are skipped.
            foreach (object tabObj in TabControl.Items)
            {
                SpeedDialTabItem tab = tabObj as SpeedDialTabItem;

                if (tab == null)
                {
                    continue;
                }

                // The search tab is recognised by its localized title, so its own result list is
                // never searched again.
                if (tab.Title == LanguageService.Current.SpeedDialControlSearchAllTabHeader)
                {
                    continue;
                }


                speedDials.AddRange(tab.SpeedDials);
            }
            // Both terms are lowercased and null becomes empty; an empty term matches every entry.
            var searchName = searchAllEventArg.SearchName?.ToLower() ?? string.Empty;
            var searchNumber = searchAllEventArg.SearchNumber?.ToLower() ?? string.Empty;

            // Contains keeps an entry when each non-empty term occurs anywhere. For name "ann" and
            // number "", "Joanne" is kept whatever its number.
            if (mSearchBehavior == SearchBehaviorEnum.Contains)
            {
                // An entry is kept only if both the name test and the number test pass.
                var finalResult = speedDials.Where(x =>
                {
                    if (string.IsNullOrEmpty(searchName) || x.DisplayName.ToLower().Contains(searchName))
                    {
                        return string.IsNullOrEmpty(searchNumber) || x.Number.ToLower().Contains(searchNumber);
                    }

                    return false;
                }).ToList();

                var searchAllContext = _searchAllTab.DataContext as SearchAllSpeedDialDataContext;
                searchAllContext?.SetSearchList(finalResult);
            }

            // ExactlyTheSame keeps entries whose name and number start with the terms. "ann" keeps
            // "Anna" but not "Joanne".
            if (mSearchBehavior == SearchBehaviorEnum.ExactlyTheSame)
            {
                var finalResult = speedDials.Where(x =>
                {
                    if (string.IsNullOrEmpty(searchName) || x.DisplayName.ToLower().StartsWith(searchName))
                    {
                        return string.IsNullOrEmpty(searchNumber) || x.Number.ToLower().StartsWith(searchNumber);
                    }
                    return false;
                }).ToList();

                var searchAllContext = _searchAllTab.DataContext as SearchAllSpeedDialDataContext;
                searchAllContext?.SetSearchList(finalResult);
            }
        }
        

        

        /// <summary>
        /// Brings the search tab to the front and passes the search terms to its data context,
        /// creating that context first if it has none.
        /// </summary>
        private void SearchAllEventHandler(object sender, SearchAllEventArg searchAllEventArg)
        {
            if (TabControl != null)
            {
                TabControl.SelectedItem = _searchAllTab;
            }

            // If the tab lost its data context, a fresh one gets the current theme and the tab
            // title as header.
            SearchAllSpeedDialDataContext dataContext = _searchAllTab.DataContext as SearchAllSpeedDialDataContext;

            if (dataContext == null)
            {
                // The assignment inside the parentheses also sets the local, so the lines after it
                // fill the new context.
                _searchAllTab.DataContext = (dataContext = new SearchAllSpeedDialDataContext());
                dataContext.CurrentTheme = CurrentTheme;
                dataContext.Header = _searchAllTab.Title;
            }

            // Only stores the terms in the data context; the list is filled by SearchEventHandler.
            dataContext.SetSearchFields(searchAllEventArg.SearchName, searchAllEventArg.SearchNumber);
        }

        /// <summary>
        /// Asks the user for a remote path, downloads it to a temporary file, and parses it as CSV
        /// into the event argument.
        /// </summary>
        private void SpeedDialRemoteImportEventHandler(object sender, SpeedDialRemoteImportEventArg speedDialRemoteImportEventArg)
        {

            // Closing or cancelling the dialog, or an empty path, leaves the argument unchanged.
            SpeedDialRemoteImportWindow speedDialRemoteImportWindow = new SpeedDialRemoteImportWindow();

            if (speedDialRemoteImportWindow.ShowDialog() == true)
            {
                if (!string.IsNullOrEmpty(speedDialRemoteImportWindow.Path))
                {
                    // DialogResult is set before downloading and reset to false if the download
                    // fails or the file yields no speed dials.
                    speedDialRemoteImportEventArg.Url = speedDialRemoteImportWindow.Path;
                    speedDialRemoteImportEventArg.DialogResult = true;
                    // Only a successful download leaves a temporary file to parse and then remove.
                    if (SpeedDialService.DownloadFileByUrl(speedDialRemoteImportEventArg.Url))
                    {
                        // May set DialogResult back to false when the file yields no list.
                        SpeedDialsAdder(speedDialRemoteImportEventArg, SpeedDialService.TempFilePath);
                        SpeedDialService.RemoveTemp();
                    }
                    else
                    {
                        speedDialRemoteImportEventArg.DialogResult = false;
                        CustomMessageBox.Show(LanguageService.Current.SpeedDialControlImportError, LanguageService.Current.SpeedDialControlImportError);
                        Logger.Log("Error Remote Import", Logger.LEVEL.ERROR);
                    }
                }
            }
        }
        /// <summary>
        /// Remote variant: a failed read sets DialogResult to false, clearing the true set before
        /// the download.
        /// </summary>
        private void SpeedDialsAdder(SpeedDialRemoteImportEventArg speedDialImportEventArg, string filename)
        {
            List<SpeedDial> speedDials = ReadSpeedDials(speedDialImportEventArg.Title, filename);
            if (speedDials == null)
            {
                speedDialImportEventArg.DialogResult = false;
                return;
            }

            speedDialImportEventArg.SpeedDials = speedDials;
            speedDialImportEventArg.DialogResult = true;
        }

        /// <summary>
        /// Local variant: a failed read leaves DialogResult as it was, since nothing set it to true
        /// before.
        /// </summary>
        private void SpeedDialsAdder(SpeedDialImportEventArg speedDialImportEventArg, string filename)
        {
            List<SpeedDial> speedDials = ReadSpeedDials(speedDialImportEventArg.Title, filename);
            if (speedDials == null)
            {
                return;
            }

            speedDialImportEventArg.SpeedDials = speedDials;
            speedDialImportEventArg.DialogResult = true;
        }

        /// <summary>
        /// Parses a CSV file with a header row into speed dials that all carry the given tab title,
        /// and returns null when the file is empty or reading fails. For each row it tries
        /// directory lookups in a fixed order and takes the first non-empty result to choose the
        /// partition, email and department.
        /// </summary>
        private List<SpeedDial> ReadSpeedDials(string title, string filename)
        {
            List<SpeedDial> speedDials = new List<SpeedDial>(); ;
            try
            {
                //open the CSV file, which has headers
                using (CsvReader csv = new CsvReader(new StreamReader(System.IO.File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)), true))
                {
                    // This call reads the first data row; the do-while below handles it before
                    // reading any more rows, so no row is skipped.
                    if (!csv.ReadNextRecord())
                    {
                        CustomMessageBox.Show(LanguageService.Current.SpeedDialControlMessageCSVNoData);
                        return null;
                    }


                    // The header names decide which columns map to speed dial fields.
                    var headers = csv.GetFieldHeaders();

                    var fieldMappings = new List<FieldMapping>();
                    // One mapping per header is built from the first row's values.
                    foreach (var header in headers)
                    {
                        var record = new FieldMapping(header, header, header, FieldTypes.Text, csv[header]);

                        fieldMappings.Add(record);
                    }


                    if (headers == null || headers.Length < 1)
                    {
                        Logger.Log("Number of CSV columns is not 3 or more", Logger.LEVEL.ERROR);
                        return null;//we ignore the file, it did not have the correct number of columns
                    }

                    // Each row starts with empty fields, so columns that are missing or
                    // unrecognised stay empty.
                    do
                    {
                        string displayName = "", name = "", number = "", partition = "", department = "", email = "";

                        foreach (var header in headers)
                        {
                            // Whitespace is removed and case is ignored, so a header "Display
                            // Name" matches FieldTypes.DisplayName. Headers that match no enum
                            // value are skipped.
                            var field = Regex.Replace(header, @"\s", "");
                            // A header that parses to an enum value with no case below, such as
                            // Text, sets nothing.
                            if (Enum.TryParse(field, true, out FieldTypes type))
                            {
                                switch (type)
                                {
                                    case FieldTypes.DisplayName:
                                        {
                                            displayName = csv[header];
                                            break;
                                        }
                                    case FieldTypes.Name:
                                        {
                                            name = csv[header];
                                            break;
                                        }
                                    case FieldTypes.Number:
                                        {
                                            number = csv[header];
                                            break;
                                        }
                                    case FieldTypes.Partition:
                                        {
                                            partition = csv[header];
                                            break;
                                        }
                                    case FieldTypes.Department:
                                        {
                                            department = csv[header];
                                            break;
                                        }
                                    case FieldTypes.Email:
                                        {
                                            email = csv[header];
                                            break;
                                        }
                                }
                            }
                        }

                        // Stays null when no lookup is tried or a lookup returns null. An empty
                        // list means a lookup ran and found nothing. The branches below tell the
                        // two apart.
                        List<Models.Entities.Directories.DirectoryEntity> matchedEntity = null;

                        // First try: number and partition together. Directory matches for the
                        // number are narrowed to those in the named partition, and none left
                        // becomes null.
                        if (!string.IsNullOrEmpty(number))
                        {
                            if (!string.IsNullOrEmpty(partition))
                            {
                                matchedEntity = ProfileConfigurationService.Current.Profile.DirectoryService.GetMatchEntities(number);

                                var matchedEntities = matchedEntity?.Where(x => Partition.IsEqualsAsStrings(x.PartitionName, partition));

                                matchedEntity = matchedEntities != null && matchedEntities.Count() > 0 ? matchedEntities.ToList() : null;
                            }
                        }

                        // Second try: email alone, only when the first gave nothing.
                        if (IsEmptyList(matchedEntity))
                        {
                            if (!string.IsNullOrEmpty(email))
                            {
                                matchedEntity = ProfileConfigurationService.Current.Profile.DirectoryService.GetMatchEntities("", "", "", email);
                            }
                        }

                        // Third try: name and number together.
                        if (IsEmptyList(matchedEntity))
                        {
                            if (!string.IsNullOrEmpty(name))
                            {
                                if (!string.IsNullOrEmpty(number))
                                {
                                    matchedEntity = ProfileConfigurationService.Current.Profile.DirectoryService.GetMatchEntities(name, number);
                                }
                            }
                        }

                        // Last try: the number alone.
                        if (IsEmptyList(matchedEntity))
                        {
                            if (!string.IsNullOrEmpty(number))
                            {
                                matchedEntity = ProfileConfigurationService.Current.Profile.DirectoryService.GetMatchEntities(number);
                            }
                        }

                        // No match at all: the speed dial gets an empty partition and keeps the
                        // CSV email and department as they are.
                        if (matchedEntity == null)
                        {
                            SpeedDial speedDial = new SpeedDial(displayName, name, number.Replace("+", ""), title, new Partition("", null, ""))
                            {
                                Email = email,
                                Department = department
                            };
                            LanguageService.Current.ApplyCallForwardStatus(speedDial);
                            speedDials.Add(speedDial);
                        }
                        else if (matchedEntity.Count > 0)
                        {
                            // With several matches, only the first gives the partition and fills
                            // email or department where the CSV left them empty.
                            var matchedLine = matchedEntity.FirstOrDefault();
                            email = string.IsNullOrEmpty(email) ? matchedLine.Mail : email;
                            department = string.IsNullOrEmpty(department) ? matchedLine.Department : department;
                            // A missing display name falls back to the name.
                            displayName = !string.IsNullOrEmpty(displayName) ? displayName : name;
                            SpeedDial speedDial = new SpeedDial(displayName, name, number.Replace("+", ""), title, matchedLine.Partition)
                            {
                                Email = email,
                                Department = department
                            };
                            LanguageService.Current.ApplyCallForwardStatus(speedDial);
                            speedDials.Add(speedDial);
                        }
                        else
                        {

                            // A lookup ran but matched nothing: the partition name is taken from
                            // the regular line with the same number, if there is one.
                            var listRegular = EventManager.GetRegularLineCollection();

                            // "+" is removed before comparing, so CSV number "+4930123" matches a
                            // line numbered "4930123".
                            RegularLineVM regularLine = listRegular.FirstOrDefault(x => x.Number == number.Replace("+", ""));
                            // A fresh empty partition, so the regular line's own partition object
                            // is not shared; only its name is copied.
                            Partition linePartition = new Partition("", null, "");

                            if (regularLine != null)
                            {
                                if (regularLine.Partition != null)
                                {
                                    linePartition.Name = regularLine.Partition.Name;
                                }
                            }

                            SpeedDial speedDial = new SpeedDial(string.IsNullOrEmpty(displayName) ? name : displayName, name, number.Replace("+", ""), title, linePartition)
                            {
                                Email = email,
                                Department = department
                            };
                            LanguageService.Current.ApplyCallForwardStatus(speedDial);
                            speedDials.Add(speedDial);
                        }
                    }
                    while (csv.ReadNextRecord());
                }

                // An empty list is possible only if a row was read but no speed dial was added;
                // callers treat only null as failure.
                return speedDials;
            }
            catch (Exception ex)
            {
                // Any error while opening or parsing ends the whole import: the user sees the
                // message and no partial list is returned.
                Logger.Log("LIST CSV ADDER: " + ex.StackTrace, Logger.LEVEL.ERROR);

                CustomMessageBox.Show(LanguageService.Current.SpeedDialControlMessageErrorReadingFile + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Treats null and a list with no items alike as no match.
        /// </summary>
        private bool IsEmptyList(IList list)
        {
            if (list != null)
            {
                return list.Count < 1;
            }

            return true;
        }

        /// <summary>
        /// Lets the user pick one CSV file and parses it into the event argument; cancelling sets
        /// DialogResult to false.
        /// </summary>
        private void SpeedDialImportEventHandler(object sender, SpeedDialImportEventArg speedDialImportEventArg)
        {
            OpenFileDialog dlg = new OpenFileDialog
            {
                Multiselect = false,
                Filter = "file|*.csv"
            };

            // ShowDialog returns a nullable bool; its Value is read directly.
            if (dlg.ShowDialog().Value == false)
            {
                speedDialImportEventArg.DialogResult = false;
                return;
            }

            SpeedDialsAdder(speedDialImportEventArg, dlg.FileName);
        }
        /// <summary>
        /// Passes a number chosen in a tab to the dial box of the enclosing AppWindow.
        /// </summary>
        private void DataContextOnUpdateDialBoxEventHandler(object sender, UpdateDialBoxEventArg updateDialBoxEventArg)
        {
            // If the control is not hosted under an AppWindow, the number is ignored.
            AppWindow window = this.FindUpVisualTree<AppWindow>(this);

            if (window == null)
            {
                return;
            }

            window.txtNumber_Update(updateDialBoxEventArg.Number);
        }
        /// <summary>
        /// Any tab asking to save writes all tabs, because Save always rebuilds the whole
        /// container.
        /// </summary>
        private void DataContextOnSaveSpeedDialsEventHandler(object sender, EventArgs eventArgs)
        {
            Save();
        }
        /// <summary>
        /// Shows the add dialog over the main window and, on confirmation, returns a new speed dial
        /// through the event argument. The dialog's name is used as both display name and name, and
        /// the title is left null.
        /// </summary>
        private void AddSpeedDialEvent(object sender, global::EventsArgs.Events.AddSpeedDialEventArg addSpeedDialEventArg)
        {
            AddSpeedDial speedDial = new AddSpeedDial { Owner = AppWindow.MainWindow };
            if (speedDial.ShowDialog() != true)
            {
                return;
            }

            addSpeedDialEventArg.IsConfirmed = true;
            // IsConfirmed is set only after OK, so a cancelled dialog leaves the argument
            // unconfirmed and SpeedDial unset.
            addSpeedDialEventArg.SpeedDial = new SpeedDial(speedDial.SpeedDialName, speedDial.SpeedDialName, speedDial.SpeedDialNumber, null, speedDial.SpeedDialPartition)
            {
                Email = speedDial.SpeedDialEmail,
                Department = speedDial.SpeedDialDepartment,
            };
            LanguageService.Current.ApplyCallForwardStatus(addSpeedDialEventArg.SpeedDial);
        }

        /// <summary>
        /// Same flow as adding, but the dialog starts from the edited entry and gives a separate
        /// display name.
        /// </summary>
        private void EditSpeedDialEvent(object sender, global::EventsArgs.Events.EditSpeedDialEventArgs EditSpeedDialEventArg)
        {
            EditSpeedDial speedDial = new EditSpeedDial(EditSpeedDialEventArg) { Owner = AppWindow.MainWindow };
            if (speedDial.ShowDialog() != true)
            {
                return;
            }

            EditSpeedDialEventArg.IsConfirmed = true;
            EditSpeedDialEventArg.SpeedDial = new SpeedDial(speedDial.SpeedDialDisplayName, speedDial.SpeedDialName, speedDial.SpeedDialNumber, null, speedDial.SpeedDialPartition)
            {
                Email = speedDial.SpeedDialEmail,
                Department = speedDial.SpeedDialDepartment,
            };
            LanguageService.Current.ApplyCallForwardStatus(EditSpeedDialEventArg.SpeedDial);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Removes an ordinary tab. It unhooks the tab's data context from this control, deletes
        /// the tab on the server when the current operator owns it, and then saves.
        /// </summary>
        public void RemoveTab(SpeedDialTabItem tab)
        {
            // The search tab, known by its title, cannot be removed.
            if (tab.Title == LanguageService.Current.SpeedDialControlSearchAllTabHeader)
            {
                return;
            }

            // Monitoring is stopped and the handlers are removed so the removed data context no
            // longer calls back into this control.
            var dataContext = tab.DataContext as ISpeedDials;
            if (dataContext != null)
            {
                dataContext.StopMonitoring();
                dataContext.AddSpeedDialEventHandler -= AddSpeedDialEvent;
                dataContext.EditSpeedDialEventHandler -= EditSpeedDialEvent;
                dataContext.SaveSpeedDialsEventHandler -= DataContextOnSaveSpeedDialsEventHandler;
                dataContext.UpdateDialBoxEventHandler -= DataContextOnUpdateDialBoxEventHandler;
            }

            // The tab is taken out of both the tab control and the list SearchAll walks, so
            // neither keeps it.
            TabControl.Items.Remove(tab);
            SpeedDialTabItems?.Remove(tab);
            tab.RemoveEventHandlers();

            // The server is asked to delete the tab only when the console is server-managed, the
            // tab has a server Id, and its Owner is the current operator; public tabs of other
            // operators are only hidden here.
            if (ProfileConfigurationService.Current.Profile.IsConsoleManegedByServer)
            {
                if (!string.IsNullOrEmpty(tab.Id))
                {
                    if (ServerService.Instance.OperatorsConfig.op.Id == tab.Owner)
                    {
                        SpeedDialManager.Instance.DeleteSpeedDialFromServer(tab.Id);
                    }
                }
            }

            // Saving after removal drops the tab from the stored container.
            Save();
        }
        /// <summary>
        /// Rebuilds every tab's entries from its stored speed dials so they take on the current
        /// configuration. Casting each item means the tab control must hold only SpeedDialTabItem
        /// items.
        /// </summary>
        public void ReloadAllTabs()
        {
            foreach (SpeedDialTabItem tab in TabControl.Items)
            {
                var dataContext = tab.DataContext as ISpeedDials;
                if (dataContext != null)
                {
                    //Get all speed dials stored
                    var speedDialsCollection = dataContext.GetStoredSpeedDials();

                    //Removes all existing speed dials
                    dataContext.ClearAll();

                    //Set all speed dials according to their new configuration
                    foreach (var storedSpeedDial in speedDialsCollection)
                    {
                        //Clear the mac
                        storedSpeedDial.MAC = null;
                        dataContext.SetSpeedDial(storedSpeedDial, null, false);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the stored tabs once and builds the tab control: the search tab first, then either
        /// the stored tabs or a single default contacts tab. Finally it rebuilds SpeedDialTabItems.
        /// </summary>
        public void LoadTabs()
        {
            // Later calls do nothing until ReloadTabs clears the flag.
            if (_onLoadExecuted)
            {
                return;
            }

            _onLoadExecuted = true;

            // A null container keeps Save from writing anything until the next load.
            _speedDials = SpeedDialService.LoadSpeedDials();

            // Added before the stored tabs; since they are all inserted at index 0 ahead of it,
            // the search tab ends up last.
            this.AddSearchAllTab();

            // With nothing stored, one contacts tab is added at the end, after the search tab.
            // AddTab saves at once, which writes only when a container was loaded.
            if (_speedDials == null || _speedDials.SpeedDialTabs == null || _speedDials.SpeedDialTabs.Length <= 0)
            {
                AddTab(LanguageService.Current.SpeedDialControlContactsTabHeader);
            }
            else
            {
                try
                {
                    // Reverse order plus inserting at 0 keeps the stored order. For stored
                    // [A,B,C], the items go [S], [C,S], [B,C,S], [A,B,C,S].
                    for (int i = _speedDials.SpeedDialTabs.Length - 1; i >= 0; i--)
                    {
                        SpeedDialTab speedDialTab = _speedDials.SpeedDialTabs[i];

                        if (speedDialTab != null)
                        {

                            SpeedDialTabItem speedDialTabItem = new SpeedDialTabItem()
                            {
                                Title = speedDialTab.Title,
                                Id = speedDialTab.Id,
                                Owner = speedDialTab.Owner,
                            };

                            // Each loaded tab gets its own data context over the stored entries,
                            // wired to the same four handlers as tabs made by AddTab.
                            SpeedDialDataContext speedDialDataContext = new SpeedDialDataContext(speedDialTab.SpeedDials, speedDialTab.Title);

                            if (ProfileConfigurationService.Current.Profile.IsConsoleManegedByServer)
                            {
                                // A tab is public when another operator owns it; a local tab has no owner.
                                speedDialDataContext.IsPublic = speedDialTabItem.IsPublic = (!string.IsNullOrEmpty(speedDialTab.Owner) && speedDialTab.Owner != ServerService.Instance.OperatorsConfig.op.Id);
                            }

                            speedDialDataContext.CurrentTheme = CurrentTheme;

                            speedDialDataContext.AddSpeedDialEventHandler += AddSpeedDialEvent;

                            speedDialDataContext.EditSpeedDialEventHandler += EditSpeedDialEvent;

                            speedDialDataContext.SaveSpeedDialsEventHandler += DataContextOnSaveSpeedDialsEventHandler;

                            speedDialDataContext.UpdateDialBoxEventHandler += DataContextOnUpdateDialBoxEventHandler;

                            speedDialTabItem.DataContext = speedDialDataContext;

                            // Buttons start in the current ready state; only later changes to
                            // IsControlReady reach existing tabs.
                            speedDialTabItem.ButtonDial.IsEnabled = IsControlReady;

                            speedDialTabItem.ButtonDelete.IsEnabled = IsControlReady;

                            if (TabControl.Items != null)
                            {
                                TabControl.Items.Insert(0, speedDialTabItem);
                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    Logger.Log("Contact List Load Error: " + ex.Message, Logger.LEVEL.ERROR);
                    // The tabs not loaded would be lost by the next Save, so the stored tabs are
                    // not written over, as when the file cannot be read.
                    _speedDials = null;
                }
            }

            // Rebuilt after loading from the tabs in display order, leaving out the search tab.
            // AddTab and RemoveTab add and remove their tab.
            SpeedDialTabItems = new ObservableCollection<SpeedDialTabItem>();
            // Keeps every SpeedDialTabItem except the one with the search tab's title.
            if (TabControl.Items != null)
            {
                foreach (var tabItem in TabControl.Items)
                {
                    if (tabItem is SpeedDialTabItem speedDialTabItem)
                    {
                        if (speedDialTabItem.Title != LanguageService.Current.SpeedDialControlSearchAllTabHeader)
                        {
                            SpeedDialTabItems.Add(speedDialTabItem);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Shows the stored tabs anew, as the management server changed its tabs.
        /// </summary>
        private void ReloadTabs()
        {
            // The items are copied to a list first, since removing from TabControl.Items while
            // looping over it directly would throw. The search tab is removed too, and LoadTabs
            // creates a new one.
            foreach (SpeedDialTabItem tab in TabControl.Items.OfType<SpeedDialTabItem>().ToList())
            {
                (tab.DataContext as ISpeedDials)?.StopMonitoring();
                TabControl.Items.Remove(tab);
                tab.RemoveEventHandlers();
            }
            // Without clearing the flag, LoadTabs would return at once and leave the tab control
            // empty.
            _onLoadExecuted = false;
            LoadTabs();
        }

        /// <summary>
        /// Creates the search tab with its own search data context. It has no add, edit or save
        /// handlers, only the dial-box handler.
        /// </summary>
        private void AddSearchAllTab()
        {
            SearchAllSpeedDialDataContext speedDialDataContext = new SearchAllSpeedDialDataContext();

            speedDialDataContext.CurrentTheme = CurrentTheme;

            _searchAllTab = new SpeedDialTabItem(LanguageService.Current.SpeedDialControlSearchAllTabHeader);

            speedDialDataContext.Header = _searchAllTab.Title;

            speedDialDataContext.UpdateDialBoxEventHandler += DataContextOnUpdateDialBoxEventHandler;

            _searchAllTab.DataContext = speedDialDataContext;

            // A fixed high TabIndex so that the search tab comes last in keyboard order.
            _searchAllTab.TabIndex = 999;

            _searchAllTab.ButtonDial.IsEnabled = IsControlReady;

            _searchAllTab.ButtonDelete.IsEnabled = IsControlReady;

            if (TabControl.Items != null)
            {
                // Inserted at 0 because LoadTabs puts the stored tabs before it.
                TabControl.Items.Insert(0, _searchAllTab);
            }
        }


        /// <summary>
        /// Asks for a tab name and adds the tab. A cancelled dialog or a null name adds nothing.
        /// </summary>
        public void NewTab()
        {
            TabNameWindow tabNameWindow = new TabNameWindow();

            // After adding, every tab's buttons are enabled directly, without going through
            // IsControlReady.
            if (tabNameWindow.ShowDialog() == true && tabNameWindow.TabName != null)
            {
                AddTab(tabNameWindow.TabName);
                SetTabButtonsEnabled(true);
            }
        }

        /// <summary>
        /// Calls SearchAll on each ordinary tab's data context. Before LoadTabs it does nothing.
        /// </summary>
        public void SearchAll()
        {
            if (SpeedDialTabItems == null)
            {
                return;
            }

            // A tab without an ISpeedDials data context ends the loop, so tabs after it are not
            // searched.
            foreach (SpeedDialTabItem speedDialTabItem in SpeedDialTabItems)
            {
                var dataContext = speedDialTabItem.DataContext as ISpeedDials;
                if (dataContext == null)
                {
                    return;
                }

                dataContext.SearchAll();
            }
        }

        /// <summary>
        /// Creates an empty tab with the given header, wires its data context like loaded tabs,
        /// appends it at the end, selects it and saves.
        /// </summary>
        private async void AddTab(string tabName)
        {
            SpeedDialDataContext speedDialDataContext = new SpeedDialDataContext();

            speedDialDataContext.CurrentTheme = CurrentTheme;

            speedDialDataContext.Header = tabName;

            speedDialDataContext.AddSpeedDialEventHandler += AddSpeedDialEvent;

            speedDialDataContext.EditSpeedDialEventHandler += EditSpeedDialEvent;

            speedDialDataContext.SaveSpeedDialsEventHandler += DataContextOnSaveSpeedDialsEventHandler;

            speedDialDataContext.UpdateDialBoxEventHandler += DataContextOnUpdateDialBoxEventHandler;

            SpeedDialTabItem speedDialTabItem = new SpeedDialTabItem { Header = tabName, DataContext = speedDialDataContext };

            speedDialTabItem.ButtonDial.IsEnabled = IsControlReady;

            speedDialTabItem.ButtonDelete.IsEnabled = IsControlReady;

            if (TabControl.Items != null)
            {
                TabControl.Items.Add(speedDialTabItem);
            }
            // Before LoadTabs builds the list it is null and the tab is added only to the tab
            // control; LoadTabs later picks it up from there.
            SpeedDialTabItems?.Add(speedDialTabItem);

            // The new tab is selected so the user sees it at once.
            TabControl.SelectedItem = speedDialTabItem;

            // Saving at once keeps the stored container in step with the new tab.
            Save();
        }

        /// <summary>
        /// Rebuilds the stored tab array from the tab control in display order, without the search
        /// tab, and writes the container.
        /// </summary>
        public void Save()
        {
            List<SpeedDialTab> speedDialTabs = new List<SpeedDialTab>();

            foreach (var tab in TabControl.Items)
            {
                var spdTab = tab as SpeedDialTabItem;
                if (spdTab != null)
                {
                    // The search tab is recognised by its localized title, so an ordinary tab with
                    // that same title would also be left out.
                    if (spdTab.Title == LanguageService.Current.SpeedDialControlSearchAllTabHeader)
                    {
                        continue;
                    }

                    // Each tab's entries are copied into a new collection, so later edits to the
                    // tab do not change the saved array.
                    SpeedDialTab speedDialTab = new SpeedDialTab()
                    {
                        Title = spdTab.Title,
                        SpeedDials = new ObservableCollection<SpeedDial>(spdTab.SpeedDials),
                        Id = spdTab.Id,
                        Owner = spdTab.Owner,
                    };
                    speedDialTabs.Add(speedDialTab);
                }
            }         

            // Before LoadTabs, when loading returned null, or when a saved tab failed to load,
            // there is no container and nothing is written.
            if (_speedDials != null)
            {
                // The whole tab array is replaced, so tabs not in the tab control are dropped from
                // storage.
                _speedDials.SpeedDialTabs = speedDialTabs.ToArray();

                SpeedDialService.SaveSpeedDials(_speedDials);
            }
        }

        #endregion

        #region Export Import

        /// <summary>
        /// Asks where to export and returns only the chosen path in the event argument; this
        /// handler writes no file.
        /// </summary>
        private void SpeedDialExportEventHandler(object sender, SpeedDialExportEventArg speedDialExportEventArg)
        {
            SaveFileDialog dlg = new SaveFileDialog
            {
                Filter = "file|*.csv"
            };
            // On cancel DialogResult and FileName are left unchanged.
            if (dlg.ShowDialog().Value == false)
            {
                return;
            }

            // DialogResult is set only after a file was chosen, together with its name.
            speedDialExportEventArg.DialogResult = true;
            speedDialExportEventArg.FileName = dlg.FileName;
        }

        #endregion
    }
}
