using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Sytanex.TORTEDOR.Common;
using Sytanex.TORTEDOR.Models.BaseEntities;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Models.States.SearchBehavior;
using Sytanex.TORTEDOR.Monitoring;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Directory;
using Sytanex.TORTEDOR.Services.Exchange;

namespace Sytanex.TORTEDOR.Services.Profiles
{
    /// <summary>
    /// The operator profile: connection, device, dial rules, directory and display settings. It is
    /// stored as XML; members marked XmlIgnore are state of the running program only.
    /// </summary>
    public class Profile : INotifyPropertyChanged, IDataErrorInfo
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(Profile));

        private static readonly char[] HuntPilotSeparators = { ',', '\r', '\n' };

        private IDirectoryService _directoryService;

        public event PropertyChangedEventHandler PropertyChanged;

        #region Call manager and AXL

        public string CUCMPrimaryIP { get; set; }

        public string CUCMSecondaryIP { get; set; }

        public string CUCMTertiaryIP { get; set; }

        /// <summary>
        /// The CUCM application user the console signs in with.
        /// </summary>
        public string CUCMAppUser { get; set; }

        public string CUCMAppPassword { get; set; }

        /// <summary>
        /// The confirmation typed for CUCMAppPassword; not stored.
        /// </summary>
        [XmlIgnore]
        public string CUCMAppPasswordConfirm { get; set; }

        public string AxlPrimaryUrl { get; set; }

        public string AxlSecondUrl { get; set; }

        public string AxlThirdUrl { get; set; }

        public string AxlUserName { get; set; }

        public string AxlPassword { get; set; }

        /// <summary>
        /// The confirmation typed for AxlPassword; not stored.
        /// </summary>
        [XmlIgnore]
        public string AxlPasswordConfirm { get; set; }

        /// <summary>
        /// Put before a line number to reach its voicemail.
        /// </summary>
        public string VoicemailPrefix { get; set; }

        public string VoicemailPilot { get; set; }

        /// <summary>
        /// The password that guards the options; empty means none.
        /// </summary>
        public string ConfigPassword { get; set; }

        #endregion

        #region Device and lines

        /// <summary>
        /// The name of the monitored device.
        /// </summary>
        public string MonitoredDevice { get; set; }

        /// <summary>
        /// The monitored device with its lines.
        /// </summary>
        public Device MonitoredDev { get; set; } = new Device();

        #endregion

        #region Dial rules

        public ObservableCollection<DialRule> DialRules { get; set; } = new ObservableCollection<DialRule>();

        /// <summary>
        /// The rules applied to numbers before they are looked up in the directory.
        /// </summary>
        public ObservableCollection<DialRule> DirectoryLookupRules { get; set; } = new ObservableCollection<DialRule>();

        /// <summary>
        /// When set, both rule lists are read from CUCM and cannot be edited.
        /// </summary>
        public bool SyncDialRulesWithCUCM { get; set; }

        #endregion

        #region Directory

        /// <summary>
        /// The directory source in use. It is not stored: DirectorySettings holds what it is built
        /// from, and a service set here brings its settings along.
        /// </summary>
        [XmlIgnore]
        public IDirectoryService DirectoryService
        {
            get { return _directoryService; }
            set
            {
                _directoryService = value;
                if (value != null)
                    DirectorySettings = value.Settings;
            }
        }

        /// <summary>
        /// The stored kind and settings of the directory source.
        /// </summary>
        public DirectorySourceSettings DirectorySettings { get; set; } = new DirectorySourceSettings();

        /// <summary>
        /// The chosen department; -1 with an empty DefaultDepartment means none.
        /// </summary>
        public int SelectedDepartmentIndex { get; set; } = -1;

        public string DefaultDepartment { get; set; }

        [XmlIgnore]
        public bool AreLDAPSettingsValid { get; set; }

        [XmlIgnore]
        public bool AreMySqlSettingsValid { get; set; }

        [XmlIgnore]
        public bool AreMySqlStringsChanged { get; set; }

        /// <summary>
        /// Set when the options changed the directory source settings.
        /// </summary>
        [XmlIgnore]
        public bool IsConfigurationChanged { get; set; }

        public SearchBehaviorEnum SearchBehavior { get; set; }

        #endregion

        #region Display and behaviour

        public double FontSize { get; set; } = 12;

        public bool IsBoldFont { get; set; }

        /// <summary>
        /// The UI culture name; null until a language is chosen.
        /// </summary>
        public string Culture { get; set; }

        public bool IsDebugMode { get; set; }

        public bool IsAutoFocus { get; set; }

        public bool IsDisableHLOG { get; set; }

        public bool IsSpeedDialMultiPartition { get; set; }

        /// <summary>
        /// Set on the first run, from the language choice until the setup finishes.
        /// </summary>
        public bool IsInitial { get; set; }

        /// <summary>
        /// Set when the park partitions were changed in the options.
        /// </summary>
        [XmlIgnore]
        public bool IsParkPartitionChanged { get; set; }

        #endregion

        #region Exchange

        /// <summary>
        /// The Exchange account for presence; null when none is set.
        /// </summary>
        public ExchangeUserInformation Exchange { get; set; }

        #endregion

        #region Management server

        public bool IsConsoleManegedByServer { get; set; }

        /// <summary>
        /// Set when a server-managed console falls back to direct sign-in.
        /// </summary>
        public bool IsServerTemporarilyDisabled { get; set; }

        /// <summary>
        /// The address of the management server.
        /// </summary>
        public string Aco4XWepApiPath { get; set; }

        public bool IsServerMultiTenant { get; set; }

        public string TenantId { get; set; }

        #endregion

        #region Queues

        public string RealTimeServerUrl { get; set; }

        public string RealTimeServerUsername { get; set; }

        public string RealTimeServerPassword { get; set; }

        /// <summary>
        /// The hunt pilot numbers whose queues are shown.
        /// </summary>
        public List<string> HuntPilots { get; set; } = new List<string>();

        public string HuntPilotsAsString
        {
            get { return string.Join(", ", HuntPilots); }
        }

        #endregion

        #region Validation

        /// <summary>
        /// The error of a property bound with validation (the primary CUCM and AXL addresses are
        /// required); null when there is none. The setter sets a string property by name.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                switch (propertyName)
                {
                    case nameof(CUCMPrimaryIP):
                        return string.IsNullOrWhiteSpace(CUCMPrimaryIP) ? LanguageService.Current.CUCMPrimaryIPValidationMessage : null;
                    case nameof(AxlPrimaryUrl):
                        return string.IsNullOrWhiteSpace(AxlPrimaryUrl) ? LanguageService.Current.AxlPrimaryUrlValidationMessage : null;
                    default:
                        return null;
                }
            }
            set
            {
                GetType().GetProperty(propertyName).SetValue(this, value, null);
            }
        }

        /// <summary>
        /// The errors of the validated properties, one a line; empty when there are none.
        /// </summary>
        public string Error
        {
            get
            {
                var errors = new[] { this[nameof(CUCMPrimaryIP)], this[nameof(AxlPrimaryUrl)] };
                return string.Join(Environment.NewLine, errors.Where(e => !string.IsNullOrEmpty(e)));
            }
        }

        /// <summary>
        /// Tells the bindings that every property may have changed, so they read the values and
        /// their errors again.
        /// </summary>
        public void UpdateSource()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }

        #endregion

        #region Methods

        /// <summary>
        /// An independent copy: the stored members go through XML, the others are copied as they
        /// are (the directory service is shared).
        /// </summary>
        public Profile Copy()
        {
            Profile copy;
            using (var writer = new StringWriter())
            {
                Serializer.Serialize(writer, this);
                using (var reader = new StringReader(writer.ToString()))
                    copy = (Profile)Serializer.Deserialize(reader);
            }
            copy.CUCMAppPasswordConfirm = CUCMAppPasswordConfirm;
            copy.AxlPasswordConfirm = AxlPasswordConfirm;
            copy.DirectoryService = DirectoryService;
            copy.AreLDAPSettingsValid = AreLDAPSettingsValid;
            copy.AreMySqlSettingsValid = AreMySqlSettingsValid;
            copy.AreMySqlStringsChanged = AreMySqlStringsChanged;
            copy.IsConfigurationChanged = IsConfigurationChanged;
            copy.IsParkPartitionChanged = IsParkPartitionChanged;
            return copy;
        }

        /// <summary>
        /// Sets the monitored device; another device drops the lines of the previous one.
        /// </summary>
        public void SetMonitoredDevice(string deviceName)
        {
            if (MonitoredDevice != deviceName)
                MonitoredDev = new Device();
            MonitoredDevice = deviceName;
        }

        /// <summary>
        /// Sets the hunt pilots from a list separated by commas or line breaks. Returns false, and
        /// keeps the current list, when an entry is not a dial pattern.
        /// </summary>
        public bool SetHuntPilots(string huntPilots)
        {
            var pilots = (huntPilots ?? string.Empty).Split(HuntPilotSeparators)
                .Select(p => p.Trim())
                .Where(p => p.Length > 0)
                .ToList();
            if (pilots.Any(p => !Regex.IsMatch(p, RegularExpressions.regexDialInput)))
                return false;
            HuntPilots = pilots;
            return true;
        }

        public void ResetParkPartitionChanges()
        {
            IsParkPartitionChanged = false;
        }

        /// <summary>
        /// Builds the directory service anew from DirectorySettings and starts reading its source.
        /// </summary>
        public void InitDirectoryService()
        {
            StopDirectoryRefreshing();
            DirectoryService = CachedDirectoryService.FromSettings(DirectorySettings);
            DirectoryService.StartRefreshing();
        }

        public void StopDirectoryRefreshing()
        {
            DirectoryService?.StopRefreshing();
        }

        /// <summary>
        /// Has the JTAPI helper monitor the lines of the monitored device.
        /// </summary>
        public void StartMonitoringDevice()
        {
            MonitoringService.StartMonitoringLines(MonitoredDev.Lines);
        }

        /// <summary>
        /// The JTAPI helper stops monitoring the lines of the device, as before a new session.
        /// </summary>
        public void ResetDevice()
        {
            MonitoringService.StopMonitoringLines();
        }

        #endregion
    }
}
