using System.Collections.Generic;

namespace Sytanex.TORTEDOR.Models.Entities
{
    /// <summary>
    /// A list of notes.
    /// </summary>
    public class Notes : List<Note>
    {
        public Notes()
        {
        }

        public Notes(IEnumerable<Note> notes)
            : base(notes)
        {
        }
    }
}
