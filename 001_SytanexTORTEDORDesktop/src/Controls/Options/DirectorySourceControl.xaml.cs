/*
 * Lets the user pick where the directory comes from (CUCM, a local CSV file, a remote CSV, LDAP,
 * MySQL, MS SQL or UDS) and writes that choice back into a Profile. Load takes the profile's
 * service as the working source, keeps a copy as the baseline, checks the matching radio button
 * and fills the fields. Radio changes rebuild the working source and show its section, the browse
 * and map buttons read CSV headers and confirm a mapping in a modal FieldMapperWindow, and the
 * test buttons try a connection. Save replaces the profile's source only when its kind, file or
 * address differ from the baseline, while the Apply methods push edited LDAP or SQL strings after
 * a good connection check. Two changed flags are kept as the inverse of the profile's validity
 * flags, and static flags report mapping changes to other code.
 */
using Sytanex.TORTEDOR.Collections.Options;
using Sytanex.TORTEDOR.Desktop.Windows;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Directory;
using Sytanex.TORTEDOR.Services.FieldMappings;
using Sytanex.TORTEDOR.Services.Profiles;
using Sytanex.Logging;
using LumenWorks.Framework.IO.Csv;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop.Controls.Options
{
    /// <summary>
    /// Interaction logic for DirectorySourceControl.xaml
    /// </summary>
    public partial class DirectorySourceControl : BaseControl
    {
        #region Private fields

        /// <summary>
        /// The profile given to Load. Handlers and the changed-flag setters write to it directly,
        /// so it must be set before any of them run.
        /// </summary>
        Profile _profile;

        /// <summary>
        /// Working source the page edits. At Load it is the very object the profile holds; radio
        /// changes, Save and the browse handlers replace it with new services, and the Apply and
        /// Check methods copy field values into it.
        /// </summary>
        private CachedDirectoryService _currentDirectorySource;

        /// <summary>
        /// Baseline from Load that Save and SaveDefaultDepartment compare against; nothing in this
        /// class edits it afterwards.
        /// </summary>
        private CachedDirectoryService _initialDirectorySource;

        /// <summary>
        /// Static, so shared by every instance: set when a confirmed CSV mapping picks a file other
        /// than the current one. This class only ever sets it to true.
        /// </summary>
        public static bool csvFileChanged;

        public static bool csvRefreshChanged;

        /// <summary>
        /// Static; set to true after a confirmed mapping in the CUCM, LDAP or SQL browse handlers
        /// and after a successful LDAP or SQL apply. Nothing in this class clears it.
        /// </summary>
        public static bool cucmRefreshChanged;

        /// <summary>
        /// Backing value for AreLDAPStringsChanged; write through the property so that the
        /// profile's LDAP validity stays its inverse.
        /// </summary>
        private bool _areLDAPStringsChanged;

        #endregion


        #region Ctr
        public DirectorySourceControl()
        {
            InitializeComponent();
            // The fields bind to this object, and the loaders read it back with an as cast. If
            // another DataContext were set, the loaders would return early and fill nothing.
            this.DataContext = new DirectorySourceDataContext();
        }
        #endregion

        #region Properties

        /// <summary>
        /// True means the LDAP fields changed since they were last loaded. Every write also sets
        /// _profile.AreLDAPSettingsValid to the opposite, so setting true marks the profile's LDAP
        /// settings invalid until a reload resets it. A successful test sets only the profile flag
        /// and leaves this one true.
        /// </summary>
        private bool AreLDAPStringsChanged
        {
            get { return this._areLDAPStringsChanged; }
            set
            {
                _profile.AreLDAPSettingsValid = !value;
                this._areLDAPStringsChanged = value;
            }
        }

        /// <summary>
        /// One flag for both SQL kinds, because MySQL and MS SQL share the same fields.
        /// </summary>
        private bool _areMySqlStringsChanged;

        /// <summary>
        /// Same pattern as AreLDAPStringsChanged, tied to _profile.AreMySqlSettingsValid. The MS
        /// SQL paths use it too, so an edit in the shared fields marks whichever SQL source is
        /// current.
        /// </summary>
        private bool AreMySqlStringsChanged
        {
            get { return this._areMySqlStringsChanged; }
            set
            {
                _profile.AreMySqlSettingsValid = !value;
                this._areMySqlStringsChanged = value;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Show only relevant option elements for current directory source
        /// </summary>
        /// <param name="directorySourceType">The directory source type.</param>
        private void ShowControlBySource(DirectorySourceTypes directorySourceType)
        {
           
            // Hid all controls first
            this.divCucmSource.Visibility = Visibility.Collapsed;
            this.divMySqlSource.Visibility = Visibility.Collapsed;
            this.divLdapSource.Visibility = Visibility.Collapsed;
            this.divCsvSource.Visibility = Visibility.Collapsed;
            this.divB3kSource.Visibility = Visibility.Collapsed;
            this.grdSourceDownloader.Visibility = Visibility.Collapsed;

            // Exactly one section is shown. MySQL and MS SQL share divMySqlSource, Remote shows
            // the downloader grid, and a type with no case here leaves every section collapsed.
            switch (directorySourceType)
            {
                case DirectorySourceTypes.CUCM:
                    this.divCucmSource.Visibility = Visibility.Visible;
                    break;
                case DirectorySourceTypes.CSV:
                    this.divCsvSource.Visibility = Visibility.Visible;
                    break;
                case DirectorySourceTypes.LDAP:
                    this.divLdapSource.Visibility = Visibility.Visible;
                    break;
				case DirectorySourceTypes.MySQL:
                    this.divMySqlSource.Visibility = Visibility.Visible;
					break;
				case DirectorySourceTypes.Remote:
                    this.grdSourceDownloader.Visibility = Visibility.Visible;
					break;
                case DirectorySourceTypes.MSSQL:
                    this.divMySqlSource.Visibility = Visibility.Visible;
                    break;
                case DirectorySourceTypes.UDS:
                    this.divB3kSource.Visibility = Visibility.Visible;
                    break;

            }
        }

        /// <summary>
        /// Show relevant directory source controls.
        /// </summary>
        /// <param name="directoryService">The directory service.</param>
        private void ShowControlByServiceType(IDirectoryService directoryService)
        {
            // Shows the section for the service's kind, then refreshes the two path labels from
            // the service itself.
            this.ShowControlBySource(directoryService.GetServiceType());

            // Set default empty values
            this.lblDirCsvPath.Content = string.Empty;
            // Both labels are cleared first, so after a switch to CUCM the earlier CSV path or URL
            // is gone from them. Save and OnCheckChanged read these labels, and an empty string
            // still counts as content there.
            this.lblDirRemoteUrl.Content = string.Empty;

            // load the selected path
            switch (directoryService.GetServiceType())
            {
                // Only CSV and Remote carry a path to show; UDS and every other kind keep the
                // empty labels.
                case DirectorySourceTypes.CSV:
                    this.lblDirCsvPath.Content = ((CSVDirectoryService)directoryService).CSVFilePath;
                    break;
                case DirectorySourceTypes.Remote:
                    this.lblDirRemoteUrl.Content = ((RemotedCSVDirectoryService)directoryService).DirectoryUrl;
                    break;
				case DirectorySourceTypes.UDS:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Loads stored LDAP strings.
        /// </summary>
        private void LoadStoredLdapStrings()
        {
            // Copies the stored LDAP settings into the bound context. It does nothing unless the
            // profile's current source is LDAP.
            var ldapService = _profile.DirectoryService as LDAPDirectoryService;
            if (ldapService == null)
                return;

            var dtx = this.DataContext as DirectorySourceDataContext;
            if (dtx == null)
                return;

          
            // A null authentication type falls back to 1, the same value InitLdapElements selects.
            dtx.LdapAuthenticationType = ldapService.AuthenticationType ?? 1;
            dtx.LDAPConnectionString = ldapService.ConnectionString;
            dtx.LDAPUserName = ldapService.UserName;
            dtx.LDAPPassword = ldapService.Password;
            // The password box has no binding, so the test and OK use the stored password only if it is shown.
            this.txtLdapDefaultPassword.Password = ldapService.Password;
            dtx.LDAPSearchFilter = ldapService.SearchFilter;
            dtx.LDAPFieldMapping = ldapService.FieldMapping;

            // This reset comes last because the writes above can raise the field change handlers,
            // which set the flag to true. Clearing it also marks the profile's LDAP settings valid
            // again.
            AreLDAPStringsChanged = false;
        }

        /// <summary>
        /// Loads stored MySQL strings.
        /// </summary>
		private void LoadStoredMySqlStrings()
		{
            // Same as the LDAP loader, for a MySQL source. No authentication type is copied for
            // SQL.
            var mySqlService = _profile.DirectoryService as MySqlDirectoryService;
            if (mySqlService == null)
                return;

            var dtx = this.DataContext as DirectorySourceDataContext;
            if (dtx == null)
                return;

            dtx.MySqlConnectionString = mySqlService.ConnectionString;
            dtx.MySqlUserName = mySqlService.UserName;
            dtx.MySqlPassword = mySqlService.Password;
            this.txtMySqlDefaultPassword.Password = mySqlService.Password;
            dtx.MySqlSearchFilter = mySqlService.SearchFilter;
            dtx.MySqlFieldMapping = mySqlService.FieldMapping;

            AreMySqlStringsChanged = false;
		}

        /// <summary>
        /// Loads stored MS SQL strings.
        /// </summary>
        private void LoadStoredMSSqlStrings()
        {
            // An MS SQL source fills the MySQL-named context properties and password box, because
            // both SQL kinds use one section of fields. Save and the MS SQL check read those same
            // fields back.
            var msSqlService = _profile.DirectoryService as MSSQLDirectoryService;
            if (msSqlService == null)
                return;

            var dtx = this.DataContext as DirectorySourceDataContext;
            if (dtx == null)
                return;

            dtx.MySqlConnectionString = msSqlService.ConnectionString;
            dtx.MySqlUserName = msSqlService.UserName;
            dtx.MySqlPassword = msSqlService.Password;
            this.txtMySqlDefaultPassword.Password = msSqlService.Password;
            dtx.MySqlSearchFilter = msSqlService.SearchFilter;
            dtx.MySqlFieldMapping = msSqlService.FieldMapping;

            AreMySqlStringsChanged = false;
        }

        /// <summary>
        /// Loads the UDS url.
        /// </summary>
        private void LoadUdsUrl()
        {
            // Any cached source can carry a UDS address, so the text box is filled whatever the
            // kind. A null address leaves the box as it was.
            var udsService = _profile.DirectoryService as CachedDirectoryService;
            if (udsService == null)
                return;

            if (udsService.UDSDirectoryUrl != null)
            {
                this.txtUdsUrl.Text = udsService.UDSDirectoryUrl;
            }
        }

        /// <summary>
        /// Inits the ldap elements.
        /// </summary>
        private void InitLdapElements()
        {
            // Defaults for a profile whose source is neither LDAP nor SQL: authentication type 1
            // and the search filter and field map from the application configuration. A later
            // switch to LDAP starts from these values.
            this.cboAuthenticationType.SelectedValue = 1;
            this.txtLdapSearchFilter.Text = ApplicationConfigurationService.Current.LDAPSearchFilter;
            this.txtLdapFieldMapping.Text = ApplicationConfigurationService.Current.LDAPFieldMap;
            // Clearing the flag marks the profile's LDAP settings valid, because the text writes
            // above can have set it.
            AreLDAPStringsChanged = false;
        }
        #endregion

        #region Loading
        /// <summary>
        /// Init control components
        /// </summary>
        private void BaseControlLoaded(object sender, RoutedEventArgs e)
        {
            // Stops in the designer before any profile or configuration service is read.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // Everything below assumes Load has already run, since _profile is used without a
            // check.
            // A second Load (a configuration got on the Server page) subscribes once, not twice.
            this.RemoveEventHandlers();
            // Font size and weight come from the current profile configuration now. The
            // subscriptions keep them in step with later changes until RemoveEventHandlers runs.
            this.FontSize = ProfileConfigurationService.Current.Profile.FontSize;
            EventManager.ChangeFontSizeEvent += EventManager_ChangeFontSizeEvent;

            this.FontWeight = ProfileConfigurationService.Current.Profile.IsBoldFont ? FontWeights.Bold : FontWeights.Normal;
            EventManager.ChangeFontWeightEvent += EventManager_ChangeFontWeightEvent;

            // Load page for selected directory source.
            this.ShowControlByServiceType(_profile.DirectoryService);

            // Runs for every kind, since LoadUdsUrl accepts any cached source.
            this.LoadUdsUrl();

            // LDAP, MySQL and MS SQL reload their stored strings. Every other kind gets the LDAP
            // defaults instead, so the LDAP fields hold starting values if the user later switches
            // to LDAP.
            if (this._profile.DirectoryService.GetServiceType() == DirectorySourceTypes.LDAP)
            {
                this.LoadStoredLdapStrings();
            }
			else if(this._profile.DirectoryService.GetServiceType() == DirectorySourceTypes.MySQL)
			{
				this.LoadStoredMySqlStrings();
			}
            else if (this._profile.DirectoryService.GetServiceType() == DirectorySourceTypes.MSSQL)
            {
                this.LoadStoredMSSqlStrings();
            }
            else
                this.InitLdapElements();
        }

        private void EventManager_ChangeFontSizeEvent(object obj, ChangeFontSizeEventArg args)
        {
            this.FontSize = args.FontSize;
        }

        private void EventManager_ChangeFontWeightEvent(object obj, ChangeFontWeightEventArg args)
        {
            this.FontWeight = args.IsBold == true ? FontWeights.Bold : FontWeights.Normal;
        }

        /// <summary>
        /// Removes the font handlers BaseControlLoaded adds; the options window calls it once it
        /// has closed.
        /// </summary>
        internal void RemoveEventHandlers()
        {
            // Removing a handler that is not subscribed has no effect, so calling this before
            // BaseControlLoaded subscribes, or calling it twice, changes nothing.
            EventManager.ChangeFontSizeEvent -= EventManager_ChangeFontSizeEvent;
            EventManager.ChangeFontWeightEvent -= EventManager_ChangeFontWeightEvent;
        }
        #endregion

        #region Load and save

        /// <summary>
        /// Assign values from profile instance to GUI controls
        /// </summary>
        /// <param name="profile"></param>
        public void Load(Profile profile)
        {
            // A null profile leaves the page and its fields as they were.
            if (profile == null)
                return;

            this._profile = profile;
            // The as cast keeps the same object, not a copy. Until something replaces it, the
            // Apply and Check methods write into the profile's own service. A source that is not a
            // CachedDirectoryService leaves this null.
            this._currentDirectorySource = this._profile.DirectoryService as CachedDirectoryService;
            // Taken before SetDirectorySource, whose radio change can replace the working source,
            // so the baseline reflects the stored source.
            this._initialDirectorySource = this._profile.DirectoryService.CopyService();

            // Checking a radio button here can run OnCheckChanged, which puts a fresh empty
            // service of that kind into _currentDirectorySource. The stored strings are then
            // loaded from _profile.DirectoryService, which still holds the original.
            this.SetDirectorySource();
            // The stored values reach the fields once, now, also for an OK given without opening
            // the page; not at Loaded, which comes again at every return to the page's tab.
            this.BaseControlLoaded(this, null);
        }

        private void SetDirectorySource()
        {
            // Checks the radio button for the profile's source kind. CSV and Remote also put their
            // path into the label, which Save and OnCheckChanged read back.
            switch (_profile.DirectoryService.GetServiceType())
            {
                case DirectorySourceTypes.CUCM:
                    this.rdbCucmSource.IsChecked = true;
                    break;
                case DirectorySourceTypes.CSV:
                    this.rdbCsvSource.IsChecked = true;
                    this.lblDirCsvPath.Content = ((CSVDirectoryService)_profile.DirectoryService).CSVFilePath;
                    break;
                case DirectorySourceTypes.LDAP:
                    this.rdbLdapSource.IsChecked = true;
                    break;
                case DirectorySourceTypes.Remote:
                    this.rdbRemoteCsv.IsChecked = true;
                    this.lblDirRemoteUrl.Content = ((RemotedCSVDirectoryService)_profile.DirectoryService).DirectoryUrl;
                    break;
                case DirectorySourceTypes.MySQL:
                    this.rdbMySqlSource.IsChecked = true;
                    break;
                case DirectorySourceTypes.MSSQL:
                    this.rdbMsSqlSource.IsChecked = true;
                    break;
                case DirectorySourceTypes.UDS:
                    this.rdbUdsSource.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Assign values from GUI controls to profile instance
        /// </summary>
        /// <param name="profile"></param>
        public Profile Save(Profile profile)
        {
            // Only if the source was changed and an accepted source was selected, then replace the source with the selected one
            // Otherwise don't do anything.
            // If the directory source is CSV or Remote (and also cached UDS), then check if datasource file was removed.
            if (this._currentDirectorySource.GetServiceType() != this._initialDirectorySource.GetServiceType() ||
                (this._currentDirectorySource is CSVDirectoryService && this._initialDirectorySource is CSVDirectoryService && ((CSVDirectoryService)this._currentDirectorySource).CSVFilePath != ((CSVDirectoryService)this._initialDirectorySource).CSVFilePath) ||
                (this._currentDirectorySource is UDSDirectoryService && this._initialDirectorySource is UDSDirectoryService && (this._currentDirectorySource as UDSDirectoryService).UDSDirectoryUrl != (this._initialDirectorySource as UDSDirectoryService).UDSDirectoryUrl) ||
                (this._currentDirectorySource is RemotedCSVDirectoryService && this._initialDirectorySource is RemotedCSVDirectoryService && ((RemotedCSVDirectoryService)this._currentDirectorySource).DirectoryUrl != ((RemotedCSVDirectoryService)this._initialDirectorySource).DirectoryUrl))
            {
                // This block runs only if the working source differs from the baseline in kind, or
                // has the same kind with a different CSV path, UDS address or remote URL. Example:
                // the baseline is CSV a.csv and the user maps b.csv, so BtnCSVBrowseClick sets the
                // working path to b.csv and this block rebuilds a CSV source from the label. LDAP
                // or SQL edits with an unchanged kind skip the block; the Apply methods carry
                // those.
                if (rdbCsvSource.IsChecked != null && rdbCsvSource.IsChecked.Value)
                {
                    this._currentDirectorySource = new CSVDirectoryService();
                    // The CSV path is also read from the label, which is set after a confirmed
                    // mapping or on load; the access-denied text of a failed browse is no path.
                    if (this.lblDirCsvPath.HasContent && !Equals(this.lblDirCsvPath.Content, LanguageService.Current.DirectorySourceControlMessageAccessDenied))
                    {
                        ((CSVDirectoryService)this._currentDirectorySource).CSVFilePath = this.lblDirCsvPath.Content.ToString();
                    }
                }
                else if (rdbCucmSource.IsChecked != null && rdbCucmSource.IsChecked.Value)
                {
                    // A CUCM source takes no settings from this page.
                    this._currentDirectorySource = new CUCMDirectoryService();
                }
                else if (rdbLdapSource.IsChecked != null && rdbLdapSource.IsChecked.Value)
                {
                    this._currentDirectorySource = new LDAPDirectoryService();

                    var ldap = _currentDirectorySource as LDAPDirectoryService;
                    ldap.ConnectionString = this.txtLdapConnectionString.Text.Trim();
                    // The cast unboxes SelectedValue, so it must be an int or null. A combo box
                    // with nothing selected gives a null type.
                    ldap.AuthenticationType = (int?)this.cboAuthenticationType.SelectedValue;
                    ldap.UserName = this.txtLdapDefaultUserName.Text.Trim();
                    ldap.Password = this.txtLdapDefaultPassword.Password.Trim();
                    ldap.SearchFilter = this.txtLdapSearchFilter.Text.Trim();
                    ldap.FieldMapping = this.txtLdapFieldMapping.Text.Trim();

                    // Marks the profile's LDAP settings invalid, so a later ApplyLDAPChanges tests
                    // the new source instead of returning early.
                    AreLDAPStringsChanged = true;
                    
                }
                else if (rdbMySqlSource.IsChecked != null && rdbMySqlSource.IsChecked.Value)
                {
                    this._currentDirectorySource = new MySqlDirectoryService();

                    var mySql = _currentDirectorySource as MySqlDirectoryService;
                    mySql.ConnectionString = this.txtMySqlConnectionString.Text.Trim();
                    mySql.UserName = this.txtMySqlDefaultUserName.Text.Trim();
                    mySql.Password = this.txtMySqlDefaultPassword.Password.Trim();
                    mySql.SearchFilter = this.txtMySqlSearchFilter.Text.Trim();
                    mySql.FieldMapping = this.txtMySqlFieldMapping.Text.Trim();

                    // Same effect for SQL: the profile's SQL settings count as invalid until
                    // tested.
                    AreMySqlStringsChanged = true;
                }
                else if (rdbMsSqlSource.IsChecked != null && rdbMsSqlSource.IsChecked.Value)
                {
                    // MS SQL reads the same shared fields as MySQL and raises the same changed
                    // flag.
                    this._currentDirectorySource = new MSSQLDirectoryService();

                    var mssql = _currentDirectorySource as MSSQLDirectoryService;
                    mssql.ConnectionString = this.txtMySqlConnectionString.Text.Trim();
                    mssql.UserName = this.txtMySqlDefaultUserName.Text.Trim();
                    mssql.Password = this.txtMySqlDefaultPassword.Password.Trim();
                    mssql.SearchFilter = this.txtMySqlSearchFilter.Text.Trim();
                    mssql.FieldMapping = this.txtMySqlFieldMapping.Text.Trim();

                    AreMySqlStringsChanged = true;
                }
                else if (rdbRemoteCsv.IsChecked != null && rdbRemoteCsv.IsChecked.Value)
                {
                    this._currentDirectorySource = new RemotedCSVDirectoryService();
                    // The remote URL comes from the label, which is filled only after a confirmed
                    // field mapping or from the loaded profile. A URL typed into txtRemote but
                    // never mapped is not saved, nor the access-denied text of a failed mapping.
                    if (this.lblDirRemoteUrl.HasContent && !Equals(this.lblDirRemoteUrl.Content, LanguageService.Current.DirectorySourceControlMessageAccessDenied))
                    {
                        ((RemotedCSVDirectoryService)this._currentDirectorySource).DirectoryUrl = this.lblDirRemoteUrl.Content.ToString();
                    }
                }
                else if (rdbUdsSource.IsChecked != null && rdbUdsSource.IsChecked.Value)
                {
                    // UDS takes its address from the text box as typed, with no mapping step. If
                    // no radio button matched at all, the working source is saved as it stands.
                    this._currentDirectorySource = new UDSDirectoryService();
                    // If the text box is missing, the UDS address is saved as an empty string.
                    if (this.txtUdsUrl != null)
                    {
                        // UDSDirectoryUrl is reachable through the field's CachedDirectoryService
                        // type, so no cast is needed.
                        this._currentDirectorySource.UDSDirectoryUrl = this.txtUdsUrl.Text;
                    }
                    else
                    {
                        this._currentDirectorySource.UDSDirectoryUrl = string.Empty;
                    }
                }

                // Save directory source service
                profile.DirectoryService = this._currentDirectorySource;

                // Reset the default department only if source was changed.
                SaveDefaultDepartment(ref profile);
            }

            // The same profile object is returned. When the block above was skipped, nothing in it
            // was changed.
            return profile;
        }

        /// <summary>
        /// If source was changed, reset the default department
        /// </summary>
        private void SaveDefaultDepartment(ref Profile profile)
        {
            // Reset the default department only if source was changed. Save has just built a new
            // service, also for the stored source, so the kind and the file or address are compared.
            var saved = this._currentDirectorySource.Settings;
            var initial = this._initialDirectorySource.Settings;
            // Compares the new source's settings with the baseline field by field. Example:
            // baseline CSV a.csv and saved CSV b.csv share a SourceType but differ in CSVFilePath,
            // so the department is reset. The same kind and path keep it.
            if (saved.SourceType != initial.SourceType || saved.CSVFilePath != initial.CSVFilePath ||
                saved.DirectoryUrl != initial.DirectoryUrl || saved.UDSDirectoryUrl != initial.UDSDirectoryUrl)
            {
                // If directory source was changed, reset the default department
                profile.SelectedDepartmentIndex = -1;
                // An index of -1 with an empty name means nothing is selected.
                profile.DefaultDepartment = "";
            }
        }

        #endregion


        /// <summary>
        /// Replaces the profile's source with an empty LDAP service at once, then opens the field
        /// mapper. The profile keeps the new service whatever the dialog returns, and
        /// _currentDirectorySource is not changed here.
        /// </summary>
        private void BtnLDAPBrowseClick(object sender, RoutedEventArgs e)
        {
            // Save source once
            this._profile.DirectoryService = new LDAPDirectoryService();

            // Map the headers
            FieldMapperWindow FieldMapperWindow = new FieldMapperWindow(true);
            FieldMapperWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // set the Owner to the parent options window
            Windows.Options myOwner = FindUpVisualTree<Windows.Options>(this);
            // The owner makes the mapper modal to the options window and gives CenterOwner a
            // window to centre on.
            FieldMapperWindow.Owner = myOwner;

            // ShowDialog blocks until the mapper closes; only a true result counts as a confirmed
            // mapping.
            bool? result = FieldMapperWindow.ShowDialog();
            if (result != null)
            {
                if (result == true)
                {
                    // A confirmed mapping raises the static refresh flag and announces a
                    // configuration change. Cancelling or closing does neither.
                    cucmRefreshChanged = true;
                    EventManager.ConfigurationChanged(true);
                }
            }
        }

        /// <summary>
        /// Same flow as the LDAP browse, for MySQL: the profile's source is replaced before the
        /// mapper opens.
        /// </summary>
        private void BtnMySqlBrowseClick(object sender, RoutedEventArgs e)
        {
            // Save source once
            this._profile.DirectoryService = new MySqlDirectoryService();

            // Map the headers
            FieldMapperWindow FieldMapperWindow = new FieldMapperWindow(true);
            FieldMapperWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // set the Owner to the parent options window
            Windows.Options myOwner = FindUpVisualTree<Windows.Options>(this);
            FieldMapperWindow.Owner = myOwner;

            bool? result = FieldMapperWindow.ShowDialog();
            if (result != null)
            {
                if (result == true)
                {
                    cucmRefreshChanged = true;
                    EventManager.ConfigurationChanged(true);
                }
            }
        }

        /// <summary>
        /// Same flow for MS SQL, again replacing the profile's source before the dialog.
        /// </summary>
        private void BtnMSSqlBrowseClick(object sender, RoutedEventArgs e)
        {
            // Save source once
            this._profile.DirectoryService = new MSSQLDirectoryService();

            // Map the headers
            FieldMapperWindow FieldMapperWindow = new FieldMapperWindow(true);
            FieldMapperWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // set the Owner to the parent options window
            Windows.Options myOwner = FindUpVisualTree<Windows.Options>(this);
            FieldMapperWindow.Owner = myOwner;

            bool? result = FieldMapperWindow.ShowDialog();
            if (result != null)
            {
                if (result == true)
                {
                    cucmRefreshChanged = true;
                    EventManager.ConfigurationChanged(true);
                }
            }
        }

        /// <summary>
        /// Returns null when there is nothing to apply or the apply succeeded, and a message only
        /// when the connection test fails. It acts only while the working source is LDAP and its
        /// fields changed since the last load.
        /// </summary>
        public string ApplyLDAPChanges(Profile profile)
        {
            // Apply values from UI controls
            var ldap = _currentDirectorySource as LDAPDirectoryService;
            if (ldap == null || !AreLDAPStringsChanged)
                return null;

            ldap.ConnectionString = this.txtLdapConnectionString.Text.Trim();
            // SelectedValue is unboxed here, while CheckLDAPChanges parses the selected item's
            // Tag. Both read the same combo box.
            ldap.AuthenticationType = (int?)this.cboAuthenticationType.SelectedValue;
            ldap.UserName = this.txtLdapDefaultUserName.Text.Trim();
            ldap.Password = this.txtLdapDefaultPassword.Password.Trim();
            ldap.SearchFilter = this.txtLdapSearchFilter.Text.Trim();
            ldap.FieldMapping = this.txtLdapFieldMapping.Text.Trim();

            string errorMessage = string.Empty;
            // The service's own error text is dropped and the caller gets the generic localized
            // message. The fields are already copied into the working source, even on failure.
            if (ldap.CheckLDAPConnection(ref errorMessage) == false)
            {
                return LanguageService.Current.DirectorySourceControlLDAPConnectionFailed;
            }

            // Only after a good connection is the profile marked changed and given this source.
            // AreLDAPStringsChanged stays true, so a second call tests again.
            cucmRefreshChanged = true;
            profile.IsConfigurationChanged = true;
            profile.DirectoryService = ldap;
            return null;
        }

        /// <summary>
        /// Copies the fields into the working LDAP source and tries a connection. True means
        /// connected, or that the source is not LDAP. The fields stay copied into the source
        /// whatever the result.
        /// </summary>
        public bool CheckLDAPChanges(Profile profile, out string errorMessage)
        {
            errorMessage = string.Empty;

            // Apply values from UI controls
            var ldap = _currentDirectorySource as LDAPDirectoryService;
            // This returns true without connecting only when the current source is not LDAP; the
            // test button connects also with the loaded values, unedited.
            if (ldap == null)
                return true;

            ldap.ConnectionString = this.txtLdapConnectionString.Text.Trim();
            // Needs a selected ComboBoxItem whose Tag is an integer string; for example, a Tag of
            // "2" gives type 2.
            ldap.AuthenticationType = int.Parse(((ComboBoxItem)this.cboAuthenticationType.SelectedItem).Tag.ToString());
            ldap.UserName = this.txtLdapDefaultUserName.Text.Trim();
            ldap.Password = this.txtLdapDefaultPassword.Password.Trim();
            ldap.SearchFilter = this.txtLdapSearchFilter.Text.Trim();
            ldap.FieldMapping = this.txtLdapFieldMapping.Text.Trim();

            if (ldap.CheckLDAPConnection(ref errorMessage) == false)
            {
                // A message from the service is passed on as it is; only an empty one is replaced
                // by the localized fallback.
                if (!string.IsNullOrEmpty(errorMessage))
                    return false;

                errorMessage = LanguageService.Current.DirectorySourceControlLDAPConnectionFailed;
                return false;
            }

            return true;
        }

        /// <summary>
        /// MySQL counterpart of ApplyLDAPChanges: null means nothing to do or success, and a fixed
        /// English message means a failed connection.
        /// </summary>
        public string ApplyMySqlChanges(Profile profile)
        {
            // Apply values from UI controls
            var mySql = _currentDirectorySource as MySqlDirectoryService;
            if (mySql == null || !AreMySqlStringsChanged)
                return null;

            mySql.ConnectionString = this.txtMySqlConnectionString.Text.Trim();
            mySql.UserName = this.txtMySqlDefaultUserName.Text.Trim();
            mySql.Password = this.txtMySqlDefaultPassword.Password.Trim();
            mySql.SearchFilter = this.txtMySqlSearchFilter.Text.Trim();
            mySql.FieldMapping = this.txtMySqlFieldMapping.Text.Trim();

            string errorMessage = string.Empty;
            if (mySql.CheckMySqlConnection(ref errorMessage) == false)
            {
                return "Connection to mysql server failed";
            }

            cucmRefreshChanged = true;
            profile.IsConfigurationChanged = true;
            profile.DirectoryService = mySql;
            return null;
        }

        /// <summary>
        /// MySQL counterpart of CheckLDAPChanges: true when connected or when the working source is
        /// not MySQL.
        /// </summary>
        public bool CheckMySqlChanges(Profile profile, out string errorMessage)
        {
            errorMessage = string.Empty;

            // Apply values from UI controls
            var mySql = _currentDirectorySource as MySqlDirectoryService;
            if (mySql == null)
                return true;

            mySql.ConnectionString = this.txtMySqlConnectionString.Text.Trim();
            mySql.UserName = this.txtMySqlDefaultUserName.Text.Trim();
            mySql.Password = this.txtMySqlDefaultPassword.Password.Trim();
            mySql.SearchFilter = this.txtMySqlSearchFilter.Text.Trim();
            mySql.FieldMapping = this.txtMySqlFieldMapping.Text.Trim();

            // The service's message wins; the fixed text is used only when the service left the
            // message empty.
            if (mySql.CheckMySqlConnection(ref errorMessage) == false)
            {
                if (!string.IsNullOrEmpty(errorMessage))
                    return false;

                errorMessage = "Connection to mysql server failed";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unlike the LDAP and MySQL applies, this one delegates to CheckMSSqlChanges and returns
        /// its message. The caller therefore sees the service's own error text when there is one.
        /// </summary>
        public string ApplyMSSqlChanges(Profile profile)
        {
            var mssql = _currentDirectorySource as MSSQLDirectoryService;
            if (mssql == null || !AreMySqlStringsChanged)
                return null;

            // The check takes the values of the shared SQL fields into the source.
            string errorMessage;
            if (!CheckMSSqlChanges(profile, out errorMessage))
                return errorMessage;

            cucmRefreshChanged = true;
            profile.IsConfigurationChanged = true;
            profile.DirectoryService = mssql;
            return null;
        }

        /// <summary>
        /// MS SQL counterpart of the other check methods, reading the shared SQL fields.
        /// </summary>
        public bool CheckMSSqlChanges(Profile profile, out string errorMessage)
        {
            errorMessage = string.Empty;

            // Apply values from UI controls
            var mssql = _currentDirectorySource as MSSQLDirectoryService;
            if (mssql == null)
                return true;

            mssql.ConnectionString = this.txtMySqlConnectionString.Text.Trim();
            mssql.UserName = this.txtMySqlDefaultUserName.Text.Trim();
            mssql.Password = this.txtMySqlDefaultPassword.Password.Trim();
            mssql.SearchFilter = this.txtMySqlSearchFilter.Text.Trim();
            mssql.FieldMapping = this.txtMySqlFieldMapping.Text.Trim();

            // The fallback text applies only when the service gave no message.
            if (mssql.CheckMSSQLConnection(ref errorMessage) == false)
            {
                if (!string.IsNullOrEmpty(errorMessage))
                    return false;

                errorMessage = "Connection to MS SQL server failed";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same browse flow for CUCM, which has no settings fields: the profile's source becomes a
        /// new CUCM service before the mapper opens.
        /// </summary>
        private void BtnCUCMBrowseClick(object sender, RoutedEventArgs e)
        {
            // Save source once
            this._profile.DirectoryService = new CUCMDirectoryService();

            // Map the headers
            FieldMapperWindow FieldMapperWindow = new FieldMapperWindow(true);
            FieldMapperWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // set the Owner to the parent options window
            Windows.Options myOwner = FindUpVisualTree<Windows.Options>(this);
            FieldMapperWindow.Owner = myOwner;

            bool? result = FieldMapperWindow.ShowDialog();
            if (result != null)
            {
                if (result == true)
                {
                    cucmRefreshChanged = true;
                    EventManager.ConfigurationChanged(true);
                }
            }
        }

        /// <summary>
        /// Lets the user pick a local CSV, reads its header row and first data row, and offers the
        /// known headers to the field mapper. Only a confirmed mapping stores the path. Cancelling
        /// either dialog, or a file with no data row, switches the radio button back to CUCM.
        /// </summary>
        private void BtnCSVBrowseClick(object sender, RoutedEventArgs e)
        {
            // The cast needs the working source to be a CSV service, which OnCheckChanged sets
            // when the CSV radio button is checked.
            var csvSource = (CSVDirectoryService)this._currentDirectorySource;

            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = false;
            dialog.Filter = "CSV (*.csv)|*.csv";
            // A cancelled file dialog gives false and goes to the else branch that checks the CUCM
            // radio button.
            if (dialog.ShowDialog().Value)
            {
                // Map the headers
                FieldMapperWindow FieldMapperWindow = new FieldMapperWindow(true);
                FieldMapperWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                // set the Owner to the parent options window
                Windows.Options myOwner = FindUpVisualTree<Windows.Options>(this);
                FieldMapperWindow.Owner = myOwner;

                // Open file as text
                try
                {
                    // Resets the label colour, which an earlier failed attempt may have turned
                    // red.
                    this.lblDirCsvPath.Foreground = new SolidColorBrush(Colors.Black);

                    // Opened for reading only and shared, as the CSV source reads it, so a read-only
                    // file or one open in another program can be mapped too.
                    using (Stream file = File.Open(dialog.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (CsvReader csv =
                               new CsvReader(new StreamReader(file), true))
                    {
                        // The reader was created with headers on, so this returns the names from
                        // the first line.
                        var headers = csv.GetFieldHeaders();
                        // Change first return value to check csv has data

                        if (csv.ReadNextRecord())
                        {
                            var mapList = new List<FieldMapping>();
                            string failedMessage = string.Empty;
                            foreach (var header in headers)
                            {
                                // Each header is matched to a default mapping by exact,
                                // case-sensitive MappedName, and unmatched names are collected one
                                // per line. Example: if only Extra among Name, Phone and Extra has
                                // no default, the warning lists Extra and mapList holds two
                                // entries.
                                var fndHeader = FieldMappingService.GetDefaultMappingsList().FirstOrDefault(x => x.MappedName == header);
                                if (fndHeader == null)
                                    failedMessage += header + "\r\n";
                                else
                                {
                                    // The first data row supplies the sample value shown for each
                                    // mapped field.
                                    fndHeader.SampleData = csv[header];
                                    mapList.Add(fndHeader);
                                }
                            }

                            // Unknown headers only raise a warning; mapping goes on with the
                            // recognised ones.
                            if (failedMessage != string.Empty)
                            {
                                failedMessage = LanguageService.Current.DirectorySourceControlMessageUreconHeaders + failedMessage;
                                CustomMessageBox.Show(failedMessage, LanguageService.Current.DirectorySourceControlMessageImportWarning, MessageBoxButton.OK);
                            }

                            FieldMapperWindow.SetFieldMappings(mapList);
                            bool? result = FieldMapperWindow.ShowDialog();
                            if (result != null)
                            {
                                if (result == true)
                                {
                                    // csvFileChanged is raised only for a different file, so
                                    // mapping the same path again leaves it as it was. The working
                                    // source, the label and a configuration change follow.
                                    if (dialog.FileName != csvSource.CSVFilePath)
                                    {
                                        csvFileChanged = true;
                                    }
                                    csvSource.CSVFilePath = dialog.FileName;
                                    lblDirCsvPath.Content = dialog.FileName;
                                    EventManager.ConfigurationChanged(true);
                                }
                                else
                                    rdbCucmSource.IsChecked = true;
                            }
                            else
                                rdbCucmSource.IsChecked = true;
                        }
                        else
                        {

                            // A file with headers but no data rows is refused. This return also
                            // skips the CustomDataChanged call at the end.
                            CustomMessageBox.Show(LanguageService.Current.DirectorySourceControlMessageCSVNoData);
                            this.rdbCucmSource.IsChecked = true;
                            return;
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception inside the try ends here, not only a denied file. The label
                    // shows the access-denied text in red, and Save does not take that text as a
                    // path.
                    this.lblDirCsvPath.Content = LanguageService.Current.DirectorySourceControlMessageAccessDenied;
                    this.lblDirCsvPath.Foreground = new SolidColorBrush(Colors.Red);
                }
            }
            else
                rdbCucmSource.IsChecked = true;

            // Raised after a mapping, a cancel, a cancelled file dialog or an error alike; only
            // the no-data path returns before it.
            EventManager.CustomDataChanged("Directory", true);
        }

        /// <summary>
        /// Downloads the CSV named in txtRemote, reads its headers from the temporary copy and
        /// offers them to the field mapper. A confirmed mapping puts the URL into the label and
        /// calls CreateCacheFromTemp.
        /// </summary>
        private void BtnRemoteCsvMapClick(object sender, RoutedEventArgs e)
        {
            // The cast needs the working source to be a remote CSV service, as OnCheckChanged
            // makes it for the Remote radio button. A null source returns at once.
            var remoteCsvService = (RemotedCSVDirectoryService)this._currentDirectorySource;
            if (remoteCsvService == null)
                return;

            // The typed URL goes into the service before the download and stays there even if the
            // download fails.
            remoteCsvService.DirectoryUrl = this.txtRemote.Text.Trim();

            // A failed download returns silently, leaving the label and the radio button
            // unchanged.
            if (!remoteCsvService.DownloadFileByUrl())
                return;

            FieldMapperWindow FieldMapperWindow = new FieldMapperWindow(true);
            FieldMapperWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            // set the Owner to the parent options window
            Windows.Options myOwner = FindUpVisualTree<Windows.Options>(this);
            FieldMapperWindow.Owner = myOwner;

            // Open file as text
            try
            {
                // The headers come from the downloaded temp file.
                using (Stream file = File.Open(remoteCsvService.TempCacheFilePath, FileMode.Open, FileAccess.ReadWrite))
                using (CsvReader csv =
                           new CsvReader(new StreamReader(file), true))
                {
                    // File.Open with only an access mode opens the temp file unshared until the
                    // using block ends. The label colour is reset from any earlier red error.
                    lblDirRemoteUrl.Foreground = new SolidColorBrush(Colors.Black);

                    var headers = csv.GetFieldHeaders();
                    // Change first return value to check csv has data

                    if (csv.ReadNextRecord())
                    {
                        var mapList = new List<FieldMapping>();
                        string failedMessage = string.Empty;
                        foreach (var header in headers)
                        {
                            // Header matching and sample data work as in the local CSV flow.
                            var fndHeader = FieldMappingService.GetDefaultMappingsList().FirstOrDefault(x => x.MappedName == header);
                            if (fndHeader == null)
                                failedMessage += header + "\r\n";
                            else
                            {
                                fndHeader.SampleData = csv[header];
                                mapList.Add(fndHeader);
                            }
                        }

                        if (failedMessage != string.Empty)
                        {
                            failedMessage = LanguageService.Current.DirectorySourceControlMessageUreconHeaders + failedMessage;
                            CustomMessageBox.Show(failedMessage, LanguageService.Current.DirectorySourceControlMessageImportWarning, MessageBoxButton.OK);
                        }

                        // Map the headers
                        FieldMapperWindow.SetFieldMappings(mapList);
                        bool? result = FieldMapperWindow.ShowDialog();
                        if (result != null)
                        {
                            if (result == true)
                            {
                                // Only now does the URL reach the label, which Save and
                                // OnCheckChanged read as the remote address.
                                this.lblDirRemoteUrl.Content = remoteCsvService.DirectoryUrl;
                                remoteCsvService.CreateCacheFromTemp();
                                EventManager.ConfigurationChanged(true);
                            }
                            else
                                rdbCucmSource.IsChecked = true;
                        }
                        else
                            rdbCucmSource.IsChecked = true;
                    }
                    else
                    {
                        // With no data row the mapping is refused, and the return skips the
                        // configuration change at the end.
                        CustomMessageBox.Show(LanguageService.Current.DirectorySourceControlMessageCSVNoData);
                        this.rdbCucmSource.IsChecked = true;
                        return;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception in the try lands here and shows the access-denied text in red.
                // Save does not take that text as a URL.
                this.lblDirRemoteUrl.Content = LanguageService.Current.DirectorySourceControlMessageAccessDenied;
                this.lblDirRemoteUrl.Foreground = new SolidColorBrush(Colors.Red);
            }

            // Raised after a confirmed mapping, which already raised it once, and also after a
            // cancel or an error.
            EventManager.ConfigurationChanged(true);
        }

        /// <summary>
        /// Builds a fresh service for whichever kind is checked and shows its section. CSV and
        /// Remote carry the path from their label into the new service. LDAP and SQL raise their
        /// changed flag, which marks the profile's settings for that kind invalid until a test or
        /// reload.
        /// </summary>
        private void OnCheckChanged(object sender, RoutedEventArgs e)
        {
            if (rdbCsvSource.IsChecked == true)
            {
                this._currentDirectorySource = new CSVDirectoryService();
                // Whatever the label holds, including an empty string, becomes the path; only a
                // null label leaves it unset.
                if (this.lblDirCsvPath.HasContent)
                {
                    ((CSVDirectoryService)this._currentDirectorySource).CSVFilePath = this.lblDirCsvPath.Content.ToString();
                }
            }
            else if (rdbCucmSource.IsChecked == true)
            {
                this._currentDirectorySource = new CUCMDirectoryService();
            }
            else if (rdbLdapSource.IsChecked == true)
            {
                this._currentDirectorySource = new LDAPDirectoryService();
                AreLDAPStringsChanged = true;
            }
            else if (rdbRemoteCsv.IsChecked != null && rdbRemoteCsv.IsChecked.Value)
            {
                this._currentDirectorySource = new RemotedCSVDirectoryService();
                if (this.lblDirRemoteUrl.HasContent)
                {
                    ((RemotedCSVDirectoryService)this._currentDirectorySource).DirectoryUrl = this.lblDirRemoteUrl.Content.ToString();
                }
            }
			else if (rdbMySqlSource.IsChecked != null && rdbMySqlSource.IsChecked.Value)
			{
				this._currentDirectorySource = new MySqlDirectoryService();
                AreMySqlStringsChanged = true;
			}
            else if (rdbMsSqlSource.IsChecked != null && rdbMsSqlSource.IsChecked.Value)
            {
                this._currentDirectorySource = new MSSQLDirectoryService();
                AreMySqlStringsChanged = true;
            }
            else if (rdbUdsSource.IsChecked != null && rdbUdsSource.IsChecked.Value)
            {
                // A new UDS source starts with no address; Save fills it from txtUdsUrl.
                this._currentDirectorySource = new UDSDirectoryService();
            }

            // If no radio button is checked, the earlier working source is kept and shown again.
            this.ShowControlByServiceType(this._currentDirectorySource);
        }

        /// <summary>
        /// The one select button dispatches on the checked radio button. UDS has no browse step, so
        /// with it checked nothing happens.
        /// </summary>
        private void BtnDirSelectSourceClick(object sender, RoutedEventArgs e)
        {
            if (this.rdbCucmSource.IsChecked != null && this.rdbCucmSource.IsChecked.Value)
            {
                this.BtnCUCMBrowseClick(sender, e);
            }
            else if (this.rdbCsvSource.IsChecked != null && this.rdbCsvSource.IsChecked.Value)
            {
                this.BtnCSVBrowseClick(sender, e);
            }
            else if (this.rdbLdapSource.IsChecked != null && this.rdbLdapSource.IsChecked.Value)
            {
                this.BtnLDAPBrowseClick(sender, e);
            }
            else if (this.rdbMySqlSource.IsChecked != null && this.rdbMySqlSource.IsChecked.Value)
            {
                this.BtnMySqlBrowseClick(sender, e);
            }
            else if (this.rdbMsSqlSource.IsChecked != null && this.rdbMsSqlSource.IsChecked.Value)
            {
                this.BtnMSSqlBrowseClick(sender, e);
            }
            else if (this.rdbRemoteCsv.IsChecked != null && this.rdbRemoteCsv.IsChecked.Value)
            {
                this.BtnRemoteCsvMapClick(sender, e);
            }
        }

        private void HyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The template path is the configured name joined to the process's current working
            // directory, then passed to Process.Start.
            var directory = Path.Combine(Environment.CurrentDirectory, ApplicationConfigurationService.Current.DirectoryCSVTemplate);

            try
            {
                Process.Start(new ProcessStartInfo(directory));
                // Handled is set only on success, so after a failure the navigation request stays
                // unhandled.
                e.Handled = true;
            }
            catch (Exception)
            {
                // Any start failure is logged and shown with the full path.
                Logger.Log(LanguageService.Current.DirectorySourceControlMessageErrorOpenFile + directory, Logger.LEVEL.ERROR);
                EventManager.ShowCustomErrorMessage(LanguageService.Current.DirectorySourceControlMessageErrorOpenFile + directory, LanguageService.Current.DirectorySourceControlMessageTitleErrorOpenFile);
            }

        }


        /// <summary>
        /// Text edits in the LDAP fields mark the settings changed. The check avoids writing the
        /// profile flag again on every keystroke.
        /// </summary>
        private void LDAPStringsChanged(object sender, TextChangedEventArgs e)
        {
            if (!AreLDAPStringsChanged)
                AreLDAPStringsChanged = true;

        }

        /// <summary>
        /// Same for the shared SQL fields, which cover MySQL and MS SQL.
        /// </summary>
        private void MySqlStringsChanged(object sender, TextChangedEventArgs e)
        {
            if (!AreMySqlStringsChanged)
                AreMySqlStringsChanged = true;

        }

        /// <summary>
        /// Enables the manual remote map button only while the sender's text is not blank. A sender
        /// that is not a TextBox is ignored.
        /// </summary>
        private void UrlChanged(object sender)
        {
            var tb = sender as TextBox;
            if (tb == null)
                return;

            this.btnRemoteCsvManual.IsEnabled = !string.IsNullOrEmpty(tb.Text.Trim());
        }

        private void txtPath_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.UrlChanged(sender);
        }

        /// <summary>
        /// Lets a local CSV path be picked into txtRemote; a cancelled dialog leaves the box as it
        /// was.
        /// </summary>
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = false;
            dialog.Filter = "CSV (*.csv)|*.csv";
            if (dialog.ShowDialog().Value)
            {
                this.txtRemote.Text = dialog.FileName;
            }
        }

        /// <summary>
        /// Password boxes raise PasswordChanged rather than TextChanged, so they need their own
        /// handler to mark the LDAP settings changed.
        /// </summary>
        private void txtPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (!AreLDAPStringsChanged)
                AreLDAPStringsChanged = true;
        }

        /// <summary>
        /// SQL counterpart of the password handler above.
        /// </summary>
        private void txtPassword_PasswordChangedMySql(object sender, RoutedEventArgs e)
        {
            if (!AreMySqlStringsChanged)
                AreMySqlStringsChanged = true;
        }

        /// <summary>
        /// Validates the SQL section of the data context first and lists every error, one per line.
        /// Only when there are none does it try a connection, and only for the SQL kind whose radio
        /// button is checked. Validation errors leave the profile's validity flag as it was.
        /// </summary>
        private void btnDirMySqlTest_Click(object sender, RoutedEventArgs e)
        {
            var context = this.DataContext as DirectorySourceDataContext;
            context.ValidateMySqlSection();
            string strErr = string.Empty;
            if (context.MySqlVAlidationErrors.Count > 0)
            {
                foreach (var x in context.MySqlVAlidationErrors)
                {
                    strErr += x.Value + Environment.NewLine;
                }
            }

            if (!string.IsNullOrEmpty(strErr))
            {
                CustomMessageBox.Show(strErr);
                return;
            }

            string errorMessage = string.Empty;
            // A failed MySQL test marks the profile's SQL settings invalid and stops, so the MS
            // SQL test below does not run.
            if (this.rdbMySqlSource.IsChecked != null && this.rdbMySqlSource.IsChecked.Value && !CheckMySqlChanges(_profile, out errorMessage))
            {
                CustomMessageBox.Show(errorMessage);
                _profile.AreMySqlSettingsValid = false;
                return;
            }

            if (this.rdbMsSqlSource.IsChecked != null && this.rdbMsSqlSource.IsChecked.Value && !CheckMSSqlChanges(_profile, out errorMessage))
            {
                CustomMessageBox.Show(errorMessage);
                _profile.AreMySqlSettingsValid = false;
                return;
            }

            CustomMessageBox.Show("SQL Connection successful");
            // Success writes the profile flag directly, not through AreMySqlStringsChanged. The
            // changed flag keeps its value, so ApplyMySqlChanges or ApplyMSSqlChanges still test
            // again while it is set.
            _profile.AreMySqlSettingsValid = true;
        }


        /// <summary>
        /// Same flow as the SQL test, for LDAP. CheckLDAPChanges itself decides whether the working
        /// source is LDAP.
        /// </summary>
        private void btnDirLDAPTest_Click(object sender, RoutedEventArgs e)
        {
            var context = this.DataContext as DirectorySourceDataContext;
            context.ValidateLPDASection();
            string strErr = string.Empty;
            if (context.LDAPVAlidationErrors.Count > 0)
            {
                foreach (var x in context.LDAPVAlidationErrors)
                {
                    strErr += x.Value + Environment.NewLine;
                }
            }


            if (!string.IsNullOrEmpty(strErr))
            {
                CustomMessageBox.Show(strErr);
                return;
            }

            string errorMessage = string.Empty;
            // Also true when the working source is not LDAP, in which case no connection is tried.
            if (!CheckLDAPChanges(_profile, out errorMessage))
            {
                CustomMessageBox.Show(errorMessage);
                _profile.AreLDAPSettingsValid = false;
                return;
            }

            CustomMessageBox.Show(LanguageService.Current.DirectorySourceLDAPValidateSuccessMessage);
            // As with SQL, only the profile flag is set; AreLDAPStringsChanged keeps its value.
            _profile.AreLDAPSettingsValid = true;
        }

        /// <summary>
        /// Closing the drop-down counts as a change even if the same type stays selected.
        /// </summary>
        private void cboAuthenticationType_DropDownClosed(object sender, EventArgs e)
        {
            if (!AreLDAPStringsChanged)
                AreLDAPStringsChanged = true;
        }
    }
}
