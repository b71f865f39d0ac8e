using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Sytanex.TORTEDOR.Common;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Note;
using Sytanex.Logging;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop.Windows
{
    public partial class NotePop {
        /// <summary>
        /// Static, shared by all windows: one entry per constructed window, removed in OnClosed,
        /// used by IsAlreadyOpened and PresenceCheck.
        /// </summary>
        private static List<NoteEntityInfo> Entities = new List<NoteEntityInfo>();

        /// <summary>
        /// Note ID
        /// </summary>
        private string _id;

        /// <summary>
        /// Note type
        /// </summary>
        private NotesTypes _noteType;

        /// <summary>
        /// Note saved event
        /// </summary>
        public static EventHandler NoteSaved;

        #region PRIVATE FIELDS
        private bool _isLoaded;

        private Notes _notes;

        private Note _note;
        #endregion

        #region PUBLIC METHODS
        public NotePop(string id, NotesTypes noteType) {
            Entities.Add(new NoteEntityInfo(id, noteType));

            InitializeComponent();
            // Makes ShowNote reuse this window even when it was created directly with new.
            NotePopWindow = this;

            Icon = GenericHelper.GetWinIcon();
            NotesItem = NotesService.Get(id, noteType);
            NotesList = NotesService.Get();
            UpdateContent();

            switch (noteType) {
                case NotesTypes.Parked:
                    Title = String.Format(LanguageService.Current.NotePopTitleString, id,
                        LanguageService.Current.NotesTypesParked);
                    break;
                case NotesTypes.OnHold:
                    Title = String.Format(LanguageService.Current.NotePopTitleString, id,
                        LanguageService.Current.NotesTypesOnHold);
                    break;
                case NotesTypes.General:
                    Title = String.Format(LanguageService.Current.NotePopTitleString, id,
                        LanguageService.Current.NotesTypesGeneral);
                    break;
                case NotesTypes.OnCall:
                    Title = String.Format(LanguageService.Current.NotePopTitleString, id,
                        LanguageService.Current.NotesTypesOnCall);
                    break;
                case NotesTypes.SpeedDial:
                    Title = String.Format(LanguageService.Current.NotePopTitleString, id,
                        LanguageService.Current.NotesTypesSpeedDial);
                    break;
                case NotesTypes.CallControl:
                    Title = String.Format(LanguageService.Current.NotePopTitleString, id,
                        LanguageService.Current.NotesTypesCallControl);
                    break;
                default:
                    Title = String.Format(LanguageService.Current.NotePopTitleString, id, noteType);
                    break;
            }

            _id = id;
            _noteType = noteType;

            Logger.Log("A pop up note displayed " + _id + " " + _noteType);
        }

        public static bool IsAlreadyOpened(string id, NotesTypes noteType) {
            return Entities.Contains(new NoteEntityInfo(id, noteType));
        }

        private Notes NotesList {
            get { return _notes; }
            set { _notes = value; }
        }

        private Note NotesItem {
            get { return _note; }
            set { _note = value; }
        }
        #endregion

        #region PUBLIC METHODS

        private static NotePop NotePopWindow { get; set; }

        /// <summary>
        /// Only one window is kept. When it already shows this note, the note and the text are read
        /// again; a window showing another note is closed (which saves its text) and one is built
        /// for this note, so the title, _id, _noteType and the Entities entry are this note's.
        /// </summary>
        public static NotePop ShowNote(string id, NotesTypes noteType) {
            if (NotePopWindow == null) {
                NotePopWindow = new NotePop(id, noteType);
            } else if (NotePopWindow._id != id || NotePopWindow._noteType != noteType) {
                NotePopWindow.Close();
                NotePopWindow = new NotePop(id, noteType);
            } else {
                if (!NotePopWindow.IsInitialized) {
                    NotePopWindow.InitializeComponent();
                }

                NotePopWindow.NotesItem = NotesService.Get(id, noteType);
                NotePopWindow.NotesList = NotesService.Get();
                NotePopWindow.UpdateContent();
            }

            return NotePopWindow;
        }

        /// <summary>
        /// False when the note service could not store the note: no listener is told, and the
        /// callers keep the window open so the text is not lost.
        /// </summary>
        private bool Save() {
            // A note with no Number is never written, and a Delete on it only clears the box.
            if (NotesItem.Number == null)
                return true;

            NotesItem.Content = CommentsBox.Text;

            var success = NotesService.Save(NotesItem);
            if (!success)
                return false;

            // Listeners get null event args.
            if (NoteSaved != null)
                NoteSaved(this, null);

            Logger.Log("A pop up note save " + _id + " " + _noteType);
            return true;
        }

        private void UpdateContent() {
            CommentsBox.Text = NotesItem.Content;
        }
        #endregion

        #region EVENTS 
        /// <summary>
        /// Allow window moving
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
            base.OnMouseLeftButtonDown(e);
            DragMove();
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e) {
            base.OnMouseRightButtonDown(e);
            Close();
            // Cleared so the next ShowNote builds a new window instead of reusing a closed one,
            // which WPF cannot show again. The text is still saved through WindowClosing.
            NotePopWindow = null;
        }

        /// <summary>
        /// Allow window close
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowKeyUp(object sender, KeyEventArgs e) {
            if (e.Key == Key.Escape) {
                if (!Save())
                    return;
                Close();
                NotePopWindow = null;
            }
        }

        private void WindowLoaded(object sender, RoutedEventArgs e) {
            //set text size 
            FontSize = ProfileConfigurationService.Current.Profile.FontSize;

            //change text size event handler
            EventManager.ChangeFontSizeEvent += EventManager_ChangeFontSizeEvent;

            //set font boldness
            FontWeight = ProfileConfigurationService.Current.Profile.IsBoldFont
                ? FontWeights.Bold
                : FontWeights.Normal;

            //change font boldness event handler
            EventManager.ChangeFontWeightEvent += EventManager_ChangeFontWeightEvent;

            // Focus goes to the text box so typing starts at once.
            CommentsBox.Focus();
        }

        private void EventManager_ChangeFontSizeEvent(object obj, ChangeFontSizeEventArg args) {
            FontSize = args.FontSize;
        }

        private void EventManager_ChangeFontWeightEvent(object obj, ChangeFontWeightEventArg args) {
            FontWeight = args.IsBold
                ? FontWeights.Bold
                : FontWeights.Normal;
        }

        private void BtnDeleteClick(object sender, RoutedEventArgs routedEventArgs) {
            // The empty text is what Save writes, so the stored note becomes empty rather than
            // removed.
            CommentsBox.Text = "";

            //after clearing save and close
            if (!Save())
                return;
            Close();
            NotePopWindow = null;
        }

        private void BtnSaveClick(object sender, RoutedEventArgs routedEventArgs) {
            //save and close
            if (!Save())
                return;
            Close();
            NotePopWindow = null;
        }

        /// <summary>
        /// Close always passes through here, so the Save, Delete and Escape paths save twice and
        /// raise NoteSaved twice. The Save, Delete and Escape paths keep the window open when the
        /// note could not be stored; a close asked for otherwise still closes.
        /// </summary>
        private void WindowClosing(object sender, CancelEventArgs e) {
            Save();
        }

        public bool PresenceCheck() {
            return Entities.Contains(new NoteEntityInfo(_id, _noteType));
        }

        protected override void OnClosed(EventArgs e) {
            base.OnClosed(e);
            // Removes every matching entry, so repeated windows for the same id and type leave
            // none behind.
            Entities.RemoveAll(info => info.ID == _id && info.Type == _noteType);
            // Whatever closed the window, ShowNote must not hand it out again.
            if (NotePopWindow == this)
                NotePopWindow = null;
            EventManager.ChangeFontSizeEvent -= EventManager_ChangeFontSizeEvent;
            EventManager.ChangeFontWeightEvent -= EventManager_ChangeFontWeightEvent;
        }
        #endregion
    }
}
