using System.Linq;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.Models.Entities.Calls;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services.Note;

namespace Sytanex.TORTEDOR.ViewModels.Entities.Calls
{
    /// <summary>
    /// A call of the calls list.
    /// </summary>
    public class DirectCallVM : DirectCall
    {
        static DirectCallVM()
        {
            // A note saved or deleted on a number shows in the note cells of the calls already listed.
            NotesService.Changed += (sender, e) =>
            {
                foreach (var call in EventManager.GetDirectCallCollection().ToList())
                    call.OnPropertyChanged(nameof(Note));
            };
        }

        /// <summary>
        /// Set while the call is selected in the list.
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// The note kept on the caller's number for calls; empty when there is none.
        /// </summary>
        public string Note => NotesService.Get(Number, NotesTypes.EntityCall).Content;
    }
}
