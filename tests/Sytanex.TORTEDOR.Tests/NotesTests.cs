/*
 * Tests that NotesService persists notes. The constructor sets LocalDataDirectory to a new temp
 * folder and calls NotesService.Init, so every test starts with an empty store. After each Save,
 * Delete or DropExpired, the tests call Init again. The asserts therefore read what reached the
 * file, not what stayed in memory.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Note;
using Xunit;

namespace Sytanex.TORTEDOR.Tests
{
    /// <summary>
    /// The notes file is kept in a temporary local data folder; Init reads it again as at start.
    /// </summary>
    [Collection("LocalData")]
    public class NotesTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public NotesTests()
        {
            ApplicationConfigurationService.Init(new NameValueCollection { { "LocalDataDirectory", _folder } });
            NotesService.Init();
        }

        public void Dispose()
        {
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        [Fact]
        public void ASavedNoteIsFoundByNumberAndTypeAndIsGoneAfterDelete()
        {
            // Get returns a note even when none is stored, here with empty content, which is then
            // filled and saved.
            var note = NotesService.Get("5002", NotesTypes.Parked);
            note.Content = "Calls back after lunch";
            Assert.True(NotesService.Save(note));
            NotesService.Init();

            Assert.Equal("Calls back after lunch", NotesService.Get("5002", NotesTypes.Parked).Content);
            // Parked and Park both find the saved note, so these two types look up one entry.
            Assert.Equal("Calls back after lunch", NotesService.Get("5002", NotesTypes.Park).Content);
            // Another type or another number gives an empty note rather than the saved one.
            Assert.Equal(string.Empty, NotesService.Get("5002", NotesTypes.SpeedDial).Content);
            Assert.Equal(string.Empty, NotesService.Get("5003", NotesTypes.Parked).Content);

            NotesService.Delete(NotesService.Get("5002", NotesTypes.Parked));
            NotesService.Init();

            // Get with no arguments lists all notes; once the only one is deleted the list is
            // empty.
            Assert.Empty(NotesService.Get());
            Assert.Equal(string.Empty, NotesService.Get("5002", NotesTypes.Parked).Content);
        }

        [Fact]
        public void AnExpiredTimedNoteIsDroppedAndTheOthersStay()
        {
            // This note's Expires is a minute in the past, the next is an hour ahead, and the
            // third has no Expires at all.
            NotesService.Save(new Note { Number = "5002", Type = NotesTypes.OnCall, Content = "expired", Expires = DateTime.Now.AddMinutes(-1) });
            NotesService.Save(new Note { Number = "5003", Type = NotesTypes.OnCall, Content = "timed", Expires = DateTime.Now.AddHours(1) });
            NotesService.Save(new Note { Number = "5004", Type = NotesTypes.OnCall, Content = "kept" });

            // The asserts show that only the note whose time has passed is removed; the timed and
            // untimed notes stay.
            TTLNoteService.DropExpired();
            NotesService.Init();

            Assert.Equal(string.Empty, NotesService.Get("5002", NotesTypes.OnCall).Content);
            Assert.Equal("timed", NotesService.Get("5003", NotesTypes.OnCall).Content);
            Assert.Equal("kept", NotesService.Get("5004", NotesTypes.OnCall).Content);
        }
    }
}
