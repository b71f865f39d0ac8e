using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Sytanex.TORTEDOR.Collections.Notes;
using Sytanex.TORTEDOR.Collections.Notes.Support;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services.Config;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop.Windows
{
    /// <summary>
    /// Holds the groups of NoteEntityInfo
    /// </summary>
    public partial class NotesList: Window
    {
        /// <summary>
        /// readonly Entities
        /// </summary>
        private static readonly List<NoteEntityInfo> Entities = new List<NoteEntityInfo>();

        /// <summary>
        /// items gathered in this window
        /// </summary>
        private NotesListVM notesListVM;

        /// <summary>
        /// Initial ID
        /// </summary>
        private readonly string Id = "";

        /// <summary>
        /// Initial NoteType
        /// </summary>
        private readonly NotesTypes NType;

        /// <summary>
        /// Initializes a new instance of the <see cref="NotesList"/> class.
        /// </summary>
        public NotesList(String id, NotesTypes noteType)
        {
            this.InitializeComponent();
            // The same view model instance is kept in the field and set as DataContext, so the
            // handlers below act on what the bindings show.
            DataContext = this.notesListVM = new NotesListVM();
            this.noteText.Focus();
            this.FontSize = ProfileConfigurationService.Current.Profile.FontSize;
            // The initial font comes from the profile; these handlers keep the window in step with
            // later changes raised through EventManager until it has closed.
            EventManager.ChangeFontSizeEvent += EventManager_ChangeFontSizeEvent;
            this.FontWeight = ProfileConfigurationService.Current.Profile.IsBoldFont ? FontWeights.Bold : FontWeights.Normal;
            EventManager.ChangeFontWeightEvent += EventManager_ChangeFontWeightEvent;
            this.Icon = GenericHelper.GetWinIcon();
            this.Id = id;
            this.NType = noteType;
            this.createTitle(this.Id, this.NType);

            // Entities is static and shared by every NotesList, so this records the id/type pair
            // for IsAlreadyOpened. No check is made here, so opening the same pair twice adds two
            // entries.
            Entities.Add(new NoteEntityInfo(id, noteType));
            // Unsubscribed in OnClosing, so a closed window no longer reacts to this event.
            EventManager.SelectFirstNoteEvent += new System.EventHandler(this.SelectFirstNoteEvent);
        }

        private void EventManager_ChangeFontSizeEvent(object obj, ChangeFontSizeEventArg args)
        {
            this.FontSize = args.FontSize;
        }

        private void EventManager_ChangeFontWeightEvent(object obj, ChangeFontWeightEventArg args)
        {
            this.FontWeight = args.IsBold ? FontWeights.Bold : FontWeights.Normal;
        }

        /// <summary>
        /// Sets the items
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Items are filled only once the window has loaded, using the id and type stored by
            // the constructor.
            this.notesListVM.SetItems(this.Id, this.NType);
        }

        /// <summary>
        /// Determines whether the specified id is already opened.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="noteType">Type of the note.</param>
        /// <returns>
        ///   <c>true</c> if the specified id is already opened; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsAlreadyOpened(String id, NotesTypes noteType)
        {
            var entity = new NoteEntityInfo(id, noteType);
            // A new instance is built for the lookup, so this finds a match only if NoteEntityInfo
            // equality compares ID and Type.
            return Entities.Contains(entity);
        }

        /// <summary>
        /// Createses the title.
        /// </summary>
        /// <param name="windowId">The window id.</param>
        /// <param name="notesTypes">Type of the notes.</param>
        private void createTitle(String windowId, NotesTypes notesTypes)
        {
            // The format gets the window id as the first argument and a localized type label as
            // the second.
            switch (notesTypes)
            {
                case NotesTypes.Parked:
                    this.Title = string.Format(LanguageService.Current.NotePopTitleString, windowId, LanguageService.Current.NotesTypesParked);
                    break;
                case NotesTypes.OnHold:
                    this.Title = string.Format(LanguageService.Current.NotePopTitleString, windowId, LanguageService.Current.NotesTypesOnHold);
                    break;
                case NotesTypes.General:
                    this.Title = string.Format(LanguageService.Current.NotePopTitleString, windowId, LanguageService.Current.NotesTypesGeneral);
                    break;
                case NotesTypes.OnCall:
                    this.Title = string.Format(LanguageService.Current.NotePopTitleString, windowId, LanguageService.Current.NotesTypesOnCall);
                    break;
                case NotesTypes.SpeedDial:
                    this.Title = string.Format(LanguageService.Current.NotePopTitleString, windowId, LanguageService.Current.NotesTypesSpeedDial);
                    break;
                case NotesTypes.CallControl:
                    this.Title = string.Format(LanguageService.Current.NotePopTitleString, windowId, LanguageService.Current.NotesTypesCallControl);
                    break;
                default:
                    // Types with no localized label fall back to the enum name.
                    this.Title = string.Format(LanguageService.Current.NotePopTitleString, windowId, notesTypes);
                    break;
            }
        }

        /// <summary>
        /// Selects the first note.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void SelectFirstNoteEvent(object sender, EventArgs e)
        {
            if (this.NotesListView.Items != null)
            {
                if (this.NotesListView.Items.Count > 0)
                {
                    // Invoke runs the selection on the window's UI thread and blocks the thread
                    // that raised the event until it finishes.
                    this.Dispatcher.Invoke(() =>
                    {
                        this.NotesListView.SelectedIndex = 0;
                        var item = this.NotesListView.Items.GetItemAt(0) as NoteListListViewItem;
                        if (item != null)
                        {
                            // Keeps the view model's selection and index in step with the list
                            // view.
                            this.notesListVM.SelectedNote = item;
                            this.notesListVM.SelectedNoteIndex = this.NotesListView.SelectedIndex;
                        }
                    });

                }
            }
        }

        /// <summary>
        /// Handles the MouseUp event of the NotesListView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void NotesListView_MouseUp_1(object sender, MouseButtonEventArgs e)
        {
            var listBoxItem = this.NotesListView.SelectedItem as NoteListListViewItem;
            if (listBoxItem != null)
            {
                // Saves the note being edited before the selection changes, so the edits stay with
                // the previous note.
                this.notesListVM.SaveNote();
                this.notesListVM.SelectedNote = listBoxItem;
                this.notesListVM.SelectedNoteIndex = this.NotesListView.SelectedIndex;
                this.noteText.Focus();
                // Puts the caret at the end of the newly selected note's text.
                this.noteText.CaretIndex = this.noteText.Text.Length;
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Window.Closing" /> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.ComponentModel.CancelEventArgs" /> that contains the event data.</param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            EventManager.SelectFirstNoteEvent -= this.SelectFirstNoteEvent;

            // Saves before Dispose so that pending edits are written while the view model is still
            // usable.
            this.notesListVM.SaveNote();
            this.notesListVM.Dispose();
        }

        /// <summary>
        /// Removes from <see cref="Entities"/> all notes that correspond to the current window.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // RemoveAll drops every entry for this id/type pair, including duplicates added by
            // repeated opens.
            Entities.RemoveAll(entity => entity.ID == this.Id && entity.Type == this.NType);
            EventManager.ChangeFontSizeEvent -= EventManager_ChangeFontSizeEvent;
            EventManager.ChangeFontWeightEvent -= EventManager_ChangeFontWeightEvent;
        }

        /// <summary>
        /// Deletes the selected note.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void DeleteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var selectedNote = this.NotesListView.SelectedItem as NoteListListViewItem;
            // selectedNote is null when nothing is selected or the item is not a
            // NoteListListViewItem.
            this.notesListVM.DeletItems(selectedNote);
        }

        /// <summary>
        /// Handles the KeyUp event of the noteText control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
        private void noteText_KeyUp_1(object sender, KeyEventArgs e)
        {
            // Typing and toggling the checkbox both go through EditNote.
            this.notesListVM.EditNote();
        }

        /// <summary>
        /// Handles the Click event of the CheckBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void CheckBox_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.notesListVM.EditNote();
        }
    }
}
