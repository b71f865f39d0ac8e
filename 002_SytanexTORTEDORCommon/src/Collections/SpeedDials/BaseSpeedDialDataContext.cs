/*
 * Keeps one tab's speed dials as SpeedDialVM entries in an observable list, with search fields and
 * relay commands for the list's menu. The dial, transfer, consult, conference, edit and rename
 * commands act on _lastSelected, which follows both list selection and clicks reported through
 * SetLastSelectedVM. Add and Edit raise events so the window supplies or edits an entry and sets
 * IsConfirmed; SetSpeedDial then places it, and SaveSpeedDials raises the save event before the
 * shared SpeedDialCollection instance updates. Subclasses supply DialPad and SearchAll and may
 * override CanChange, Adopt, DeleteEntry and Clear.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Sytanex.TORTEDOR.Collections.Shared;
using Sytanex.TORTEDOR.CommandManagers.Classes;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.DialRules;
using Sytanex.TORTEDOR.ViewModels.Entities.Calls;
using Sytanex.TORTEDOR.ViewModels.Entities.SpeedDials;
using AddSpeedDialEventArg = EventsArgs.Events.AddSpeedDialEventArg;
using EditSpeedDialEventArgs = EventsArgs.Events.EditSpeedDialEventArgs;

namespace Sytanex.TORTEDOR.Collections.SpeedDials
{
    /// <summary>
    /// What the tabs of speed dials and the search tab share: the list, the search fields and the
    /// commands of the list's menu, which act on the entry last clicked or selected.
    /// </summary>
    public abstract class BaseSpeedDialDataContext : ISpeedDials, INotifyPropertyChanged
    {
        /// <summary>
        /// _lastSelected can differ from _selectedSpeedDial, because a click reported through
        /// SetLastSelectedVM moves only the menu's target; it is cleared when its entry is deleted
        /// and by ClearAll.
        /// </summary>
        private SpeedDial _selectedSpeedDial;
        private SpeedDial _lastSelected;
        /// <summary>
        /// The search fields start as empty strings, the same value Clear sets them back to.
        /// </summary>
        private string _searchName = string.Empty;
        private string _searchNumber = string.Empty;

        protected BaseSpeedDialDataContext()
        {
            SpeedDials = new ObservableCollection<SpeedDialVM>();
            DialCommand = new RelayCommand(Dial);
            TransferCommand = new RelayCommand(() => Transfer(string.Empty));
            // The voicemail prefix is read from the profile each time the command runs, so the
            // value in use at that moment is the one prefixed.
            TransferToVoiceMailCommand = new RelayCommand(() => Transfer(ProfileConfigurationService.Current.Profile.VoicemailPrefix));
            ConsultTransferCommand = new RelayCommand(() => Consult(false));
            ConferenceCommand = new RelayCommand(() => Consult(true));
            // Only the four commands that change the list take CanChange; their enabled state is
            // asked again only when RelayCommand.Requery runs.
            AddCommand = new RelayCommand(Add, CanChange);
            EditCommand = new RelayCommand(Edit, CanChange);
            RenameCommand = new RelayCommand(Rename, CanChange);
            DeleteCommand = new RelayCommand(Delete, CanChange);
            SearchCommand = new RelayCommand(SearchAll);
            ClearCommand = new RelayCommand(Clear);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<AddSpeedDialEventArg> AddSpeedDialEventHandler;

        public event EventHandler<EditSpeedDialEventArgs> EditSpeedDialEventHandler;

        public event EventHandler SaveSpeedDialsEventHandler;

        public event EventHandler<UpdateDialBoxEventArg> UpdateDialBoxEventHandler;

        public ObservableCollection<SpeedDialVM> SpeedDials { get; }

        public SpeedDial SelectedSpeedDial
        {
            get { return _selectedSpeedDial; }
            set
            {
                _selectedSpeedDial = value;
                // Selecting an entry also makes it the menu's target, so setting null here also
                // leaves the menu with no target.
                _lastSelected = value;
                OnPropertyChanged(nameof(SelectedSpeedDial));
            }
        }

        public SpeedDial EditedSpeedDial { get; private set; }

        public virtual string Header { get; set; }

        /// <summary>
        /// The window's theme when the tab was made.
        /// </summary>
        public string CurrentTheme { get; set; }

        public string SearchName
        {
            get { return _searchName; }
            set
            {
                _searchName = value;
                OnPropertyChanged(nameof(SearchName));
            }
        }

        public string SearchNumber
        {
            get { return _searchNumber; }
            set
            {
                _searchNumber = value;
                OnPropertyChanged(nameof(SearchNumber));
            }
        }

        public ICommand DialCommand { get; }

        public ICommand TransferCommand { get; }

        public ICommand TransferToVoiceMailCommand { get; }

        public ICommand ConsultTransferCommand { get; }

        public ICommand ConferenceCommand { get; }

        public ICommand AddCommand { get; }

        public ICommand EditCommand { get; }

        /// <summary>
        /// Edits the display name and number in the list.
        /// </summary>
        public ICommand RenameCommand { get; }

        public ICommand DeleteCommand { get; }

        public ICommand SearchCommand { get; }

        public ICommand ClearCommand { get; }

        /// <summary>
        /// Asks the window for the dial pad of a consult or conference.
        /// </summary>
        protected abstract EventHandler<DialPadEventArg> DialPad { get; }

        /// <summary>
        /// Locked speed dials are not changed.
        /// </summary>
        protected static bool IsLocked
        {
            get { return LayoutService.Instance.layout.IsSpeedDialsLocked; }
        }

        /// <summary>
        /// The entry clicked in the list, which the menu acts on.
        /// </summary>
        public void SetLastSelectedVM(SpeedDial speedDial)
        {
            _lastSelected = speedDial;
        }

        public abstract void SearchAll();

        public void StopMonitoring()
        {
            SpeedDialCollection.GetInstance().Unregister(this);
        }

        public List<SpeedDial> GetStoredSpeedDials()
        {
            // Cast works because each SpeedDialVM is a SpeedDial; the result is a new list, so
            // adding to or removing from it leaves the tab unchanged.
            return SpeedDials.Cast<SpeedDial>().ToList();
        }

        public void ClearAll()
        {
            // ClearAll raises no save event; only the shared collection is told to update.
            SpeedDials.Clear();
            _lastSelected = null;
            EditedSpeedDial = null;
            SpeedDialCollection.GetInstance().Update();
        }

        public void SetSpeedDial(SpeedDial speedDial, SpeedDial replaced, bool save)
        {
            // An entry that is already a SpeedDialVM is reused as it is; anything else is wrapped,
            // and Adopt lets a subclass mark it as the tab's.
            SpeedDialVM item = speedDial as SpeedDialVM ?? new SpeedDialVM(speedDial);
            Adopt(item);
            // When replaced is null or matches no entry, the new item is appended at the end
            // instead.
            SpeedDialVM old = replaced == null ? null : Find(replaced);
            if (old != null)
            {
                // Assigning by index keeps the replaced entry's position in the list.
                SpeedDials[SpeedDials.IndexOf(old)] = item;
            }
            else
            {
                SpeedDials.Add(item);
            }
            // Without save the list changes but SaveSpeedDialsEventHandler is not raised; only the
            // shared collection is updated.
            if (save)
            {
                SaveSpeedDials();
            }
            else
            {
                SpeedDialCollection.GetInstance().Update();
            }
        }

        public void UpdateSpeedDial(SpeedDial speedDial)
        {
            SpeedDialVM item = Find(speedDial);
            if (item == null)
            {
                return;
            }
            // When a copy was edited, it is found through its old name and number and its new
            // display name and number are copied onto the tab's entry; the same instance already
            // carries its edits.
            if (item != speedDial)
            {
                item.DisplayName = speedDial.DisplayName;
                item.Number = speedDial.Number;
            }
            SaveSpeedDials();
        }

        public void DeleteSpeedDial(SpeedDial speedDial)
        {
            SpeedDialVM item = Find(speedDial);
            if (item == null)
            {
                return;
            }
            SpeedDials.Remove(item);
            // Clearing the target stops the menu commands from acting on an entry no longer in the
            // list.
            if (_lastSelected == item)
            {
                _lastSelected = null;
            }
            SaveSpeedDials();
        }

        public void SaveSpeedDials()
        {
            // The save event is raised before the shared collection updates.
            SaveSpeedDialsEventHandler?.Invoke(this, EventArgs.Empty);
            SpeedDialCollection.GetInstance().Update();
        }

        public void SelectAll()
        {
            foreach (SpeedDialVM item in SpeedDials)
            {
                item.IsSelected = true;
            }
        }

        /// <summary>
        /// Whether the speed dials of the tab may be changed.
        /// </summary>
        protected virtual bool CanChange()
        {
            return !IsLocked;
        }

        /// <summary>
        /// Makes the entry one of the tab's.
        /// </summary>
        protected virtual void Adopt(SpeedDialVM item)
        {
        }

        protected virtual void DeleteEntry(SpeedDial speedDial)
        {
            DeleteSpeedDial(speedDial);
        }

        protected virtual void Clear()
        {
            SearchName = string.Empty;
            SearchNumber = string.Empty;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The tab's entry: the speed dial itself, or the one it was copied from when the edit
        /// began (by the name and number then).
        /// </summary>
        private SpeedDialVM Find(SpeedDial speedDial)
        {
            // A copy still matches after its name or number changed, because Rename stored OldName
            // and OldNumber before editing began; for example an entry renamed from 1234 to 5678
            // keeps OldNumber 1234 and is found by that.
            return SpeedDials.FirstOrDefault(s => s == speedDial)
                ?? SpeedDials.FirstOrDefault(s => s.Number == speedDial.OldNumber && s.Name == speedDial.OldName);
        }

        /// <summary>
        /// Dials the entry from the selected line, as a double-click in the list does.
        /// </summary>
        private void Dial()
        {
            // Nothing happens without both a menu target and a selected line.
            var line = EventManager.GetSelectedLine();
            if (_lastSelected == null || line == null)
            {
                return;
            }
            // The dial box gets the number as stored, before dial rules; the call itself is placed
            // only when the line is not silenced.
            UpdateDialBoxEventHandler?.Invoke(this, new UpdateDialBoxEventArg { Number = _lastSelected.Number });
            if (!line.IsSilenced)
            {
                EventManager.MakeCall(line.MAC, line.Number, DialRuleService.Current.ApplyDialRules(_lastSelected.Number), line.Partition);
            }
        }

        /// <summary>
        /// Transfers the selected call to the entry's number after the prefix.
        /// </summary>
        private void Transfer(string prefix)
        {
            // Only the first selected direct call is transferred.
            DirectCallVM call = EventManager.GetSelectedDirectCalls().FirstOrDefault();
            if (_lastSelected == null || call == null)
            {
                return;
            }
            // The prefix is joined to the number before dial rules apply, so with number 1234 the
            // rules see 1234 for a plain transfer and the voicemail prefix followed by 1234 for
            // voicemail.
            CUCMCommandManager.TransferCall(call.Line.MAC, call.Line.Number, call.Number,
                DialRuleService.Current.ApplyDialRules(prefix + _lastSelected.Number), call.ID, call.Line.Partition);
        }

        /// <summary>
        /// Holds the selected call and calls the entry, to transfer the call to it or to join them.
        /// </summary>
        private void Consult(bool conference)
        {
            DirectCallVM call = EventManager.GetSelectedDirectCalls().FirstOrDefault();
            if (_lastSelected == null || call == null)
            {
                return;
            }
            // Dial rules are applied once here; the same number is used for either a conference or
            // a consult transfer, with the subclass's DialPad handler passed along.
            string number = DialRuleService.Current.ApplyDialRules(_lastSelected.Number);
            if (conference)
            {
                EventManager.Conference(call, number, true, DialPad);
            }
            else
            {
                EventManager.ConsultTransfer(call, number, true, DialPad);
            }
        }

        private void Add()
        {
            var arg = new AddSpeedDialEventArg();
            // The window's handler fills the speed dial and sets IsConfirmed; with no handler
            // attached, nothing is added.
            AddSpeedDialEventHandler?.Invoke(this, arg);
            if (arg.IsConfirmed)
            {
                SetSpeedDial(arg.SpeedDial, null, true);
            }
        }

        private void Edit()
        {
            // The target is taken once, so the edit still replaces this entry if _lastSelected
            // changes while the window is open.
            SpeedDial edited = _lastSelected;
            if (edited == null)
            {
                return;
            }
            var arg = new EditSpeedDialEventArgs { SpeedDial = edited };
            EditSpeedDialEventHandler?.Invoke(this, arg);
            if (!arg.IsConfirmed)
            {
                return;
            }
            // The window finds a partition only for a contact of the directory.
            if (arg.SpeedDial.Partition == null)
            {
                arg.SpeedDial.Partition = edited.Partition;
            }
            // Passing the old entry as replaced puts the edited one in its place at the same
            // index, then saves.
            SetSpeedDial(arg.SpeedDial, edited, true);
        }

        /// <summary>
        /// Opens the entry's editors in the list; the list commits them.
        /// </summary>
        private void Rename()
        {
            SpeedDial edited = _lastSelected;
            if (edited == null)
            {
                return;
            }
            // Only one entry has its editors open at a time: the previously edited one's editors
            // are hidden first.
            if (EditedSpeedDial != null)
            {
                EditedSpeedDial.EditNameVisibility = "Hidden";
                EditedSpeedDial.EditNumberVisibility = "Hidden";
            }
            edited.OldName = edited.Name;
            edited.OldNumber = edited.Number;
            edited.EditNameVisibility = "Visible";
            edited.EditNumberVisibility = "Visible";
            EditedSpeedDial = edited;
        }

        /// <summary>
        /// Deletes the selected entries, or the one clicked when none is selected.
        /// </summary>
        private void Delete()
        {
            // ToList copies the selection before anything is removed, since DeleteEntry removes
            // items from SpeedDials and enumerating it while removing would fail.
            List<SpeedDial> deleted = SpeedDials.Where(s => s.IsSelected).Cast<SpeedDial>().ToList();
            if (deleted.Count == 0 && _lastSelected != null)
            {
                deleted.Add(_lastSelected);
            }
            foreach (SpeedDial speedDial in deleted)
            {
                // In the base class each deletion saves on its own, so deleting three entries
                // raises the save event three times.
                DeleteEntry(speedDial);
            }
        }
    }
}
