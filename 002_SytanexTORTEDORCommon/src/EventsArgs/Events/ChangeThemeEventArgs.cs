/*
 * Event data naming a theme to switch to, as a string.
 */
using System;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    public class ChangeThemeEventArgs : EventArgs
    {
        public string ThemeName { get; set; }
    }
}
