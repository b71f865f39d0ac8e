using System.Linq;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.Models.Entities.Calls;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services.Note;

namespace Sytanex.TORTEDOR.ViewModels.Entities.Calls
{
    /// <summary>
    /// A call of the parked calls list.
    /// </summary>
    public class ParkedCallVM : ParkedCall
    {
        static ParkedCallVM()
        {
            // A note saved or deleted on a number shows in the note cells of the calls already parked.
            NotesService.Changed += (sender, e) =>
            {
                foreach (var call in EventManager.ParkedCalls.ToList())
                    call.OnPropertyChanged(nameof(Note));
            };
        }

        /// <summary>
        /// Set while the call is selected in the list.
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// The note kept on the parked party's number for parked calls; empty when there is none.
        /// </summary>
        public string Note => NotesService.Get(Number, NotesTypes.Park).Content;
    }
}
