using Sytanex.TORTEDOR.Services.ShortcutKeys;
using Xunit;

namespace Sytanex.TORTEDOR.Tests
{
    /// <summary>
    /// The userShortCuts setting text, as the shortcut keys dialog writes it and the manager reads it.
    /// </summary>
    public class ShortcutKeyTests
    {
        [Fact]
        public void AChangedShortcutIsKeptAfterAReload()
        {
            var settings = ShortcutKeySettings.Parse(string.Empty);
            Assert.Equal("P", settings["ParkCall"]);

            Assert.True(settings.Set("ParkCall", "F9"));
            var reloaded = ShortcutKeySettings.Parse(settings.ToString());

            Assert.Equal("F9", reloaded["ParkCall"]);
            Assert.Equal("H", reloaded["HoldCall"]);
        }

        [Fact]
        public void AKeyAnotherActionOrTheMainWindowHasIsRefused()
        {
            var settings = ShortcutKeySettings.Parse("ParkCall=F9");

            Assert.False(settings.Set("HoldCall", "F9"));
            Assert.False(settings.Set("HoldCall", "D"));
            Assert.Equal("H", settings["HoldCall"]);
        }
    }
}
