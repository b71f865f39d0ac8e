/*
 * Loads the notes of one number and note type into Items, keeps the selection, and saves or
 * deletes notes through NotesService. SetItems and DeletItems both end in SelectFirst. SelectFirst
 * moves the selection to the top item and raises the select-first-note event so the view follows.
 * Editing only flags a note, and SaveNote writes just the flagged ones.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Sytanex.TORTEDOR.Collections.Notes.Support;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services.Note;

namespace Sytanex.TORTEDOR.Collections.Notes
{
    /// <summary>
    /// The notes of a number and type for the notes list, the first one selected; a number with
    /// none gets a new empty note, kept once it is edited.
    /// </summary>
    public class NotesListVM : INotifyPropertyChanged, IDisposable
    {
        private NoteListListViewItem _selectedNote;
        /// <summary>
        /// -1 means nothing is selected; SelectFirst keeps it at 0 or -1, in step with
        /// SelectedNote.
        /// </summary>
        private int _selectedNoteIndex = -1;

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<NoteListListViewItem> Items { get; } = new ObservableCollection<NoteListListViewItem>();

        public NoteListListViewItem SelectedNote
        {
            get { return _selectedNote; }
            set
            {
                _selectedNote = value;
                OnPropertyChanged();
            }
        }

        public int SelectedNoteIndex
        {
            get { return _selectedNoteIndex; }
            set
            {
                _selectedNoteIndex = value;
                OnPropertyChanged();
            }
        }

        public void SetItems(string id, NotesTypes type)
        {
            Items.Clear();
            // Notes match on exact Number and Type. The list is rebuilt from scratch on each call,
            // so flagged edits in the old items that were not saved are dropped.
            foreach (var note in NotesService.Get().Where(n => n.Number == id && n.Type == type))
            {
                Items.Add(new NoteListListViewItem(note));
            }
            if (Items.Count == 0)
            {
                // This keeps Items non-empty after every SetItems, so the first-note selection
                // always has an item to select.
                Items.Add(new NoteListListViewItem(NotesService.Get(id, type)));
            }
            SelectFirst();
        }

        /// <summary>Marks the selected note as edited.</summary>
        public void EditNote()
        {
            if (SelectedNote != null)
            {
                SelectedNote.IsChanged = true;
            }
        }

        /// <summary>Keeps every edited note.</summary>
        public void SaveNote()
        {
            // Unchanged notes are skipped, so saving after only browsing writes nothing.
            foreach (var item in Items.Where(i => i.IsChanged))
            {
                item.Save();
            }
        }

        public void DeletItems(NoteListListViewItem item)
        {
            if (item == null)
            {
                return;
            }
            // The note is removed from the store first, then from the list. Deleting the last note
            // leaves Items empty and the index at -1; no placeholder is added back.
            NotesService.Delete(item.Note);
            Items.Remove(item);
            SelectFirst();
        }

        public void Dispose()
        {
            Items.Clear();
            SelectedNote = null;
        }

        private void SelectFirst()
        {
            SelectedNote = Items.FirstOrDefault();
            SelectedNoteIndex = Items.Count > 0 ? 0 : -1;
            EventManager.RaiseSelectFirstNote();
        }

        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
