using System;
using System.Net.Http;
using System.Threading.Tasks;
using Sytanex.Logging;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services.Note;

namespace Sytanex.TORTEDOR.Services.Server.SharedNotes
{
    /// <summary>
    /// The notes the management server shares among its operators (api/sharednotes).
    /// </summary>
    public class SharedNoteService
    {
        private static readonly SharedNoteService _instance = new SharedNoteService();

        private SharedNoteService()
        {
        }

        public static SharedNoteService Instance()
        {
            return _instance;
        }

        /// <summary>
        /// Keeps the server's notes among the local notes, as shared notes that replace the local
        /// text of their number and type; a failure is logged.
        /// </summary>
        public async Task SharedNotesStartup()
        {
            try
            {
                var root = await ServerService.Instance.RequestAsync(HttpMethod.Get, "api/sharednotes").ConfigureAwait(false);
                foreach (var shared in root.Elements("Note"))
                {
                    var note = NotesService.Get((string)shared.Attribute("Number"), (NotesTypes)Enum.Parse(typeof(NotesTypes), (string)shared.Attribute("Type")));
                    note.Content = shared.Value;
                    note.IsPublic = true;
                    NotesService.Save(note);
                }
            }
            catch (HttpRequestException ex)
            {
                Logger.Log("Shared notes could not be read from the management server: " + ex.Message, Logger.LEVEL.ERROR);
            }
        }
    }
}
