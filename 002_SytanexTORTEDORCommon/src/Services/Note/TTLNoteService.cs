using System;
using System.Linq;
using System.Threading;

namespace Sytanex.TORTEDOR.Services.Note
{
    /// <summary>
    /// Drops the timed notes whose time to live has passed: at start and then every minute.
    /// </summary>
    public class TTLNoteService
    {
        private static readonly TimeSpan Interval = TimeSpan.FromMinutes(1);
        private static TTLNoteService _current;

        // Held so the timer is not collected.
        private readonly Timer _timer;

        private TTLNoteService()
        {
            _timer = new Timer(state => DropExpired(), null, TimeSpan.Zero, Interval);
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
