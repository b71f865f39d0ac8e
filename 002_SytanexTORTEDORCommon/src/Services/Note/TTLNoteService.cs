using System;
using System.Linq;
using System.Threading;
using Sytanex.TORTEDOR.Common.Helpers;

namespace Sytanex.TORTEDOR.Services.Note
{
    /// <summary>
    /// Drops the timed notes whose time to live has passed: at start and then every minute, on the
    /// synchronization context of the thread that first asked for it (the UI thread in the program),
    /// where the note cells of the lists show the drop.
    /// </summary>
    public class TTLNoteService
    {
        private static readonly TimeSpan Interval = TimeSpan.FromMinutes(1);
        private static TTLNoteService _current;

        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        // Held so the timer is not collected.
        private readonly Timer _timer;

        private TTLNoteService()
        {
            _timer = new Timer(state => _context.PostOrRun(DropExpired), null, TimeSpan.Zero, Interval);
        }

        public static TTLNoteService Current()
        {
            return _current ?? (_current = new TTLNoteService());
        }

        public static void DropExpired()
        {
            var now = DateTime.Now;
            foreach (var note in NotesService.Get().Where(n => n.Expires <= now))
            {
                NotesService.Delete(note);
            }
        }
    }
}
