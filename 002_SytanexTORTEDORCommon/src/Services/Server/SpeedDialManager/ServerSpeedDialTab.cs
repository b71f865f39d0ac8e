using System.Collections.Generic;

namespace Sytanex.TORTEDOR.Services.Server.SpeedDialManager
{
    /// <summary>
    /// A speed-dial tab as the management server keeps it.
    /// </summary>
    public class ServerSpeedDialTab
    {
        public string Id { get; set; }

        /// <summary>The id of the operator who owns the tab; other operators see it as public.</summary>
        public string Owner { get; set; }

        public string Title { get; set; }

        public List<ServerSpeedDial> SpeedDials { get; set; } = new List<ServerSpeedDial>();
    }
}
