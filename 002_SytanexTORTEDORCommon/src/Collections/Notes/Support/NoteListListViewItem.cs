using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Services.Note;

namespace Sytanex.TORTEDOR.Collections.Notes.Support
{
    /// <summary>
    /// A row of the notes list: the note and its text and public flag as edited, kept on the
    /// note when saved.
    /// </summary>
    public class NoteListListViewItem : INotifyPropertyChanged
    {
        private string _text;
        private bool _isPublic;

        public NoteListListViewItem(Note note)
        {
            Note = note;
            _text = note.Content;
            _isPublic = note.IsPublic;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Note Note { get; }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                OnPropertyChanged();
            }
        }

        public bool IsPublic
        {
            get { return _isPublic; }
            set
            {
                _isPublic = value;
                OnPropertyChanged();
            }
        }

        public DateTime Modified
        {
            get { return Note.Modified; }
        }

        /// <summary>Edited since it was last saved.</summary>
        public bool IsChanged { get; set; }

        /// <summary>Puts the edits on the note and keeps it.</summary>
        public void Save()
        {
            Note.Content = _text;
            Note.IsPublic = _isPublic;
            NotesService.Save(Note);
            IsChanged = false;
            OnPropertyChanged(nameof(Modified));
        }

        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
