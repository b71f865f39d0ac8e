using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Sytanex.Logging;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services.Config;

namespace Sytanex.TORTEDOR.Services.Note
{
    /// <summary>
    /// The local notes, kept per number and type in Notes\Notes.xml under the local data folder:
    /// read by Init, written on every change.
    /// </summary>
    public static class NotesService
    {
        // Inside this namespace Note names the namespace, so the type is Models.Entities.Note.
        private const string NotesFolderName = "Notes";
        private const string NotesFileName = "Notes.xml";

        private static readonly object _lock = new object();
        private static Notes _notes = new Notes();

        private static string NotesFile
        {
            get { return Path.Combine(ApplicationConfigurationService.Current.LocalDataDirectory, NotesFolderName, NotesFileName); }
        }

        public static void Init()
        {
            lock (_lock)
            {
                _notes = File.Exists(NotesFile) ? Read(XElement.Load(NotesFile)) : new Notes();
            }
        }

        /// <summary>All notes.</summary>
        public static Notes Get()
        {
            lock (_lock)
            {
                return new Notes(_notes);
            }
        }

        /// <summary>The first note of the number and type, or a new empty one that is not kept yet.</summary>
        public static Models.Entities.Note Get(string id, NotesTypes type)
        {
            lock (_lock)
            {
                return _notes.FirstOrDefault(n => n.Number == id && n.Type == type)
                    ?? new Models.Entities.Note { Number = id, Type = type, Content = string.Empty, Modified = DateTime.Now };
            }
        }

        /// <summary>Raised with the note after Save kept it or Delete dropped it.</summary>
        public static event EventHandler Changed;

        /// <summary>Keeps the note (a new one is added) and writes the file; false when it could not be written.</summary>
        public static bool Save(Models.Entities.Note note)
        {
            bool written;
            lock (_lock)
            {
                note.Modified = DateTime.Now;
                if (!_notes.Contains(note))
                    _notes.Add(note);
                written = Write();
            }
            Changed?.Invoke(note, EventArgs.Empty);
            return written;
        }

        public static bool Delete(Models.Entities.Note note)
        {
            bool written;
            lock (_lock)
            {
                _notes.Remove(note);
                written = Write();
            }
            Changed?.Invoke(note, EventArgs.Empty);
            return written;
        }

        private static bool Write()
        {
            try
            {
                System.IO.Directory.CreateDirectory(Path.GetDirectoryName(NotesFile));
                new XElement("Notes", _notes.Select(ToXml)).Save(NotesFile);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log("Notes could not be written to " + NotesFile, Logger.LEVEL.ERROR, ex);
                return false;
            }
        }

        private static XElement ToXml(Models.Entities.Note note)
        {
            var element = new XElement("Note",
                new XAttribute("Number", note.Number),
                new XAttribute("Type", note.Type),
                new XAttribute("Public", note.IsPublic),
                new XAttribute("Modified", XmlConvert.ToString(note.Modified, XmlDateTimeSerializationMode.RoundtripKind)),
                note.Content ?? string.Empty);
            if (note.Expires.HasValue)
                element.Add(new XAttribute("Expires", XmlConvert.ToString(note.Expires.Value, XmlDateTimeSerializationMode.RoundtripKind)));
            return element;
        }

        private static Notes Read(XElement root)
        {
            return new Notes(root.Elements("Note").Select(e => new Models.Entities.Note
            {
                Number = (string)e.Attribute("Number"),
                Type = (NotesTypes)Enum.Parse(typeof(NotesTypes), (string)e.Attribute("Type")),
                IsPublic = (bool)e.Attribute("Public"),
                Modified = XmlConvert.ToDateTime((string)e.Attribute("Modified"), XmlDateTimeSerializationMode.RoundtripKind),
                Expires = e.Attribute("Expires") == null
                    ? (DateTime?)null
                    : XmlConvert.ToDateTime((string)e.Attribute("Expires"), XmlDateTimeSerializationMode.RoundtripKind),
                Content = e.Value
            }));
        }
    }
}
