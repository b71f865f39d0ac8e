using System;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Services.Config;

namespace Sytanex.TORTEDOR.EventManagers.Classes
{
    /// <summary>
    /// The program's events: windows and services raise them here and every subscriber gets them.
    /// </summary>
    public static class EventManager
    {
        public static event EventHandler<ChangeFontSizeEventArg> ChangeFontSizeEvent;
        public static event EventHandler<ChangeFontWeightEventArg> ChangeFontWeightEvent;
        public static event EventHandler<ChangeThemeEventArgs> ChangeThemeEvent;
        public static event EventHandler ReloadLicenseInformation;

        /// <summary>Sends the profile's font size and weight to every window that follows them.</summary>
        public static void InitFont()
        {
            var profile = ProfileConfigurationService.Current.Profile;
            ChangeFontSizeEvent?.Invoke(null, new ChangeFontSizeEventArg { FontSize = profile.FontSize });
            ChangeFontWeightEvent?.Invoke(null, new ChangeFontWeightEventArg { IsBold = profile.IsBoldFont });
        }

        public static void ChangeTheme(string themeName)
        {
            ChangeThemeEvent?.Invoke(null, new ChangeThemeEventArgs { ThemeName = themeName });
        }

        public static void RaiseReloadLicenseInformation()
        {
            ReloadLicenseInformation?.Invoke(null, EventArgs.Empty);
        }
    }
}
