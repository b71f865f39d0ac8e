using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using AXLAPI;
using Sytanex.Logging;
using Sytanex.TORTEDOR.CommandManagers.Classes;
using Sytanex.TORTEDOR.Common.Helpers;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Models.Entities.Directories;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Devices;
using Sytanex.TORTEDOR.Services.DialRules;
using Sytanex.TORTEDOR.Services.Exchange;
using Sytanex.TORTEDOR.Collections.Shared;
using Sytanex.TORTEDOR.ViewModels.Entities.Directory;

namespace Sytanex.TORTEDOR.Collections.Directory
{
    /// <summary>
    /// The directory list: the contacts of the profile's directory service that the search text
    /// and the department let through, found again whenever the source was read, and the actions
    /// of its context menu on the contact last clicked (on the number clicked, if one was).
    /// </summary>
    public class DirectoryEntityDataContext : INotifyPropertyChanged
    {
        // The lists are changed on the thread that made them (the window's), whichever thread a
        // refresh ends on.
        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        private string _searchText;
        private int _selectedDepartmentIndex = -1;
        private DirectoryEntity _selected;

        public DirectoryEntityDataContext()
        {
            SearchCommand = new RelayCommand(Search);
            ResetCommand = new RelayCommand(Reset);
            DialCommand = new RelayCommand(Dial);
            TransferCommand = new RelayCommand(() => Transfer(string.Empty));
            TransferVMCommand = new RelayCommand(() => Transfer(ProfileConfigurationService.Current.Profile.VoicemailPrefix));
            ConsultTransferCommand = new RelayCommand(ConsultTransfer);
            ConferenceCommand = new RelayCommand(Conference);
            SendTextCommand = new RelayCommand(SendText);
            NoteCommand = new RelayCommand(ShowNotes);
            EventManager.RefreshDirectoryDone += (sender, e) => _context.PostOrRun(() => Reload(sender));
            ExchangeService.StatusesChanged += (sender, e) => _context.PostOrRun(ShowPresence);
            Reload(ProfileConfigurationService.Current.Profile.DirectoryService);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The main window shows a dial pad for what is raised here: the one on which a consult or
        /// conference of the list is completed.
        /// </summary>
        public static event EventHandler<DialPadEventArg> DialPadWindow;

        public ObservableCollection<DirectoryEntityVM> DirectoryEntities { get; } = new ObservableCollection<DirectoryEntityVM>();

        public ObservableCollection<string> Departments { get; } = new ObservableCollection<string>();

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                OnPropertyChanged(nameof(SearchText));
            }
        }

        /// <summary>
        /// The department the list is filtered by; -1 for none. Choosing one searches again.
        /// </summary>
        public int SelectedDepartmentIndex
        {
            get { return _selectedDepartmentIndex; }
            set
            {
                _selectedDepartmentIndex = value;
                OnPropertyChanged(nameof(SelectedDepartmentIndex));
                Search();
            }
        }

        /// <summary>
        /// The number clicked in the list; when set, the menu actions call it instead of the
        /// contact's number.
        /// </summary>
        public string DestNumber { get; set; }

        public ICommand SearchCommand { get; }

        /// <summary>
        /// Clears the search text and the department.
        /// </summary>
        public ICommand ResetCommand { get; }

        public ICommand DialCommand { get; }

        public ICommand TransferCommand { get; }

        public ICommand TransferVMCommand { get; }

        public ICommand ConsultTransferCommand { get; }

        public ICommand ConferenceCommand { get; }

        public ICommand SendTextCommand { get; }

        public ICommand NoteCommand { get; }

        private string Destination
        {
            get { return !string.IsNullOrEmpty(DestNumber) ? DestNumber : _selected?.Number; }
        }

        /// <summary>
        /// A click in the list starts a new choice: until SetLastSelectedVM names a contact, the
        /// menu acts on none.
        /// </summary>
        public void SetLastClickedObject(object clicked)
        {
            _selected = null;
        }

        public void SetLastSelectedVM(DirectoryEntity entity)
        {
            _selected = entity;
        }

        /// <summary>
        /// Shows the contacts of the search text and the department.
        /// </summary>
        public void Search()
        {
            var department = _selectedDepartmentIndex >= 0 && _selectedDepartmentIndex < Departments.Count ? Departments[_selectedDepartmentIndex] : null;
            DirectoryEntities.Clear();
            foreach (var entity in ProfileConfigurationService.Current.Profile.DirectoryService.Search(SearchText, department))
            {
                DirectoryEntities.Add(new DirectoryEntityVM(entity));
            }
        }

        /// <summary>
        /// Takes the departments of the source anew, keeping the one chosen (at first the
        /// profile's default department), and searches again. A service that is no longer the
        /// profile's is passed over.
        /// </summary>
        private void Reload(object service)
        {
            if (service != ProfileConfigurationService.Current.Profile.DirectoryService)
                return;
            var department = _selectedDepartmentIndex >= 0 && _selectedDepartmentIndex < Departments.Count
                ? Departments[_selectedDepartmentIndex]
                : ProfileConfigurationService.Current.Profile.DefaultDepartment;
            Departments.Clear();
            foreach (var name in ProfileConfigurationService.Current.Profile.DirectoryService.GetDepartments())
            {
                Departments.Add(name);
            }
            SelectedDepartmentIndex = Departments.IndexOf(department);
        }

        private void Reset()
        {
            SearchText = string.Empty;
            SelectedDepartmentIndex = -1;
        }

        private void ShowPresence()
        {
            foreach (var entity in DirectoryEntities)
            {
                entity.OnExchangeStatusChanged();
            }
        }

        private void Dial()
        {
            var line = EventManager.GetSelectedLine();
            if (line == null || string.IsNullOrEmpty(Destination))
                return;
            EventManager.MakeCall(line.MAC, line.Number, DialRuleService.Current.ApplyDialRules(Destination), line.Partition);
        }

        /// <summary>
        /// Transfers the selected call to the number with the prefix (the voicemail prefix sends
        /// it to the contact's voicemail).
        /// </summary>
        private void Transfer(string prefix)
        {
            var call = EventManager.GetSelectedDirectCalls().FirstOrDefault();
            if (call == null || string.IsNullOrEmpty(Destination))
                return;
            var number = prefix + DialRuleService.Current.ApplyDialRules(Destination);
            CUCMCommandManager.TransferCall(call.Line.MAC, call.Line.Number, call.Number, number, call.ID, call.Line.Partition);
        }

        private void ConsultTransfer()
        {
            var call = EventManager.GetSelectedDirectCalls().FirstOrDefault();
            if (call != null && !string.IsNullOrEmpty(Destination))
                EventManager.ConsultTransfer(call, DialRuleService.Current.ApplyDialRules(Destination), false, DialPadWindow);
        }

        private void Conference()
        {
            var call = EventManager.GetSelectedDirectCalls().FirstOrDefault();
            if (call != null && !string.IsNullOrEmpty(Destination))
                EventManager.Conference(call, DialRuleService.Current.ApplyDialRules(Destination), false, DialPadWindow);
        }

        /// <summary>
        /// Offers to send a text to the first phone of the contact's number, as the call manager
        /// knows it.
        /// </summary>
        private void SendText()
        {
            if (_selected == null || string.IsNullOrEmpty(Destination))
                return;
            try
            {
                var profile = ProfileConfigurationService.Current.Profile;
                var phone = DeviceInfoService.Current.GetDevicesForLine(new[] { profile.AxlPrimaryUrl, Destination }).FirstOrDefault();
                if (phone != null)
                    EventManager.ShowSendTextWindow(phone, (_selected.FirstName + " " + _selected.LastName).Trim());
            }
            catch (AXLException ex)
            {
                Logger.Log("DirectoryEntityDataContext.SendText : " + ex.Message, Logger.LEVEL.ERROR);
            }
        }

        private void ShowNotes()
        {
            if (!string.IsNullOrEmpty(Destination))
                EventManager.RaiseNotesListPopWindow(Destination, NotesTypes.Standard);
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
