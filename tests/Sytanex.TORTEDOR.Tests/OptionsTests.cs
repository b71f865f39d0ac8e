/*
 * Tests three option rules. ProfileChanges compares a profile before and after an edit to decide
 * whether the console must restart and whether a server option changed. ShortcutKeySettings parses
 * and writes the shortcut keys setting text. The profile tests always edit a Copy, so the original
 * stays as the before state.
 */
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Services.Profiles;
using Sytanex.TORTEDOR.Services.ShortcutKeys;
using Xunit;

namespace Sytanex.TORTEDOR.Tests
{
    public class OptionsTests
    {
        [Fact]
        public void SwitchingServerManagementRestartsTheConsole()
        {
            var before = new Profile { Aco4XWepApiPath = "http://" };
            var after = before.Copy();
            // Turning on server management together with a new server path counts both as a
            // restart and as a server option change.
            after.IsConsoleManegedByServer = true;
            after.Aco4XWepApiPath = "http://127.0.0.1:8090";

            Assert.True(ProfileChanges.NeedsConsoleRestart(before, after));
            Assert.True(ProfileChanges.IsServerOptionChanged(before, after));
        }

        [Fact]
        public void ServerSettingsCountOnlyForAServerManagedConsole()
        {
            var local = new Profile { Aco4XWepApiPath = "http://127.0.0.1:8090" };
            var localEdited = local.Copy();
            localEdited.Aco4XWepApiPath = "http://127.0.0.1:8091";
            localEdited.TenantId = "";

            // For a console not managed by the server, neither the path edit nor the tenant edit
            // counts as a server option change.
            Assert.False(ProfileChanges.IsServerOptionChanged(local, localEdited));

            var managed = new Profile { IsConsoleManegedByServer = true, Aco4XWepApiPath = "http://127.0.0.1:8090" };
            var managedEdited = managed.Copy();
            managedEdited.TenantId = "";
            // Clearing the tenant alone, with multi-tenancy off, still counts as no change.
            Assert.False(ProfileChanges.IsServerOptionChanged(managed, managedEdited));

            managedEdited.IsServerMultiTenant = true;
            managedEdited.TenantId = "tenant-2";
            // Multi-tenancy on with a new tenant does count, yet unlike switching management it
            // needs no restart.
            Assert.True(ProfileChanges.IsServerOptionChanged(managed, managedEdited));
            Assert.False(ProfileChanges.NeedsConsoleRestart(managed, managedEdited));
        }

        [Fact]
        public void AShortcutKeyReadsBackFromTheSettingTextAndAKeyAlreadyTakenIsRefused()
        {
            // As the shortcut keys dialog reads the userShortCuts setting and takes the keys pressed.
            var dialog = ShortcutKeySettings.Parse("ParkCall=F9");
            // F9 already belongs to ParkCall in the parsed text and is refused; D is refused as
            // well.
            Assert.False(dialog.Set("HoldCall", "F9"));
            Assert.False(dialog.Set("HoldCall", "D"));
            Assert.True(dialog.Set("HoldCall", "F8"));

            // As ShortcutKeyManager writes the setting and reads it for the main window.
            var read = ShortcutKeySettings.Parse(dialog.ToString());
            // AnswerCall reads W without ever being set, so actions missing from the text get a
            // key anyway; ParkCall and HoldCall come back through ToString and Parse as F9 and F8.
            Assert.Equal(new[] { "F9", "F8", "W" }, new[] { read["ParkCall"], read["HoldCall"], read["AnswerCall"] });
        }
    }
}
