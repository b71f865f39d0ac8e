using System;

namespace Sytanex.TORTEDOR.EventsArgs.Events
{
    /// <summary>
    /// What the management server offers as the console's newest version.
    /// </summary>
    public class UpdateInfoEventArg : EventArgs
    {
        /// <summary>The offered version is newer than the running one.</summary>
        public bool IsUpdateAvailable { get; set; }

        public string Version { get; set; }

        /// <summary>Where the update is downloaded from.</summary>
        public string Url { get; set; }
    }
}
