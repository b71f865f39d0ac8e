using System;
using Sytanex.TORTEDOR.Models.States;

namespace Sytanex.TORTEDOR.Models.Entities
{
    /// <summary>
    /// A note kept on a number for one type.
    /// </summary>
    public class Note
    {
        public string Number { get; set; }

        public NotesTypes Type { get; set; }

        public string Content { get; set; }

        /// <summary>Shared with the other operators.</summary>
        public bool IsPublic { get; set; }

        public DateTime Modified { get; set; }

        /// <summary>When a timed note is dropped; null for a note that is kept.</summary>
        public DateTime? Expires { get; set; }
    }
}
