using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Input;
using Sytanex.Logging;
using Sytanex.TORTEDOR.Collections.Shared;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Profiles;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Collections.Windows
{
    /// <summary>
    /// The preferences dialog: the departments read from an address (one a line), the profile's
    /// default department among them; picking another one closes the dialog, which then saves it
    /// into the profile.
    /// </summary>
    public class PreferencesDialogDataContext
    {
        private readonly Profile _profile = ProfileConfigurationService.Current.Profile;
        private string _selectedDepartment;
        private bool _isChanged;

        /// <param name="departmentsUrl">An address of the web or a file path (a relative one is beside the program); no departments when empty or unreadable.</param>
        /// <param name="owner">The dialog that shows this data context.</param>
        public PreferencesDialogDataContext(string departmentsUrl, object owner)
        {
            Departments = ReadDepartments(departmentsUrl);
            _selectedDepartment = _profile.DefaultDepartment;
            ShortcutKeysCommand = new RelayCommand(() => EventManager.RaiseOpenShorcutKeysDialog(owner as System.Windows.Window));
        }

        /// <summary>Opens the shortcut keys dialog over the preferences.</summary>
        public ICommand ShortcutKeysCommand { get; }

        public event EventHandler ClosingRequest;

        public List<string> Departments { get; }

        /// <summary>The position of the profile's default department; -1 when it is not listed.</summary>
        public int SelectedDepartmentIndex
        {
            get { return Departments.IndexOf(_profile.DefaultDepartment); }
        }

        public string SelectedDepartment
        {
            get { return _selectedDepartment; }
            set
            {
                if (value == null || value == _selectedDepartment)
                    return;
                _selectedDepartment = value;
                _isChanged = true;
                ClosingRequest?.Invoke(this, EventArgs.Empty);
            }
        }

        public void OnPreferencesDialogClosed(object sender, EventArgs e)
        {
            if (!_isChanged)
                return;
            _profile.DefaultDepartment = _selectedDepartment;
            _profile.SelectedDepartmentIndex = Departments.IndexOf(_selectedDepartment);
            ProfileConfigurationService.Current.SaveProfile();
        }

        private static List<string> ReadDepartments(string url)
        {
            if (string.IsNullOrEmpty(url))
                return new List<string>();
            try
            {
                using (var client = new WebClient { BaseAddress = AppDomain.CurrentDomain.BaseDirectory })
                {
                    return client.DownloadString(url)
                        .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(d => d.Trim())
                        .Where(d => d.Length > 0)
                        .ToList();
                }
            }
            catch (Exception ex) when (ex is WebException || ex is ArgumentException || ex is NotSupportedException)
            {
                Logger.Log("The departments " + url + " cannot be read.", Logger.LEVEL.ERROR, ex);
                return new List<string>();
            }
        }
    }
}
