using System.Collections.Generic;
using Sytanex.TORTEDOR.Models.Entities;

namespace Sytanex.TORTEDOR.Models
{
    /// <summary>
    /// The content of the layout file: main window place and size (-1 = never saved), view,
    /// dock tree (null = none saved), speed-dial lock and the columns of the five grids.
    /// </summary>
    public class Layout
    {
        public double AppWindowX { get; set; } = -1;

        public double AppWindowY { get; set; } = -1;

        public double AppWindowHeight { get; set; } = -1;

        public double AppWindowWidth { get; set; } = -1;

        /// <summary>"Vertical" or "Normal"; null when never set.</summary>
        public string View { get; set; }

        public bool IsSpeedDialsLocked { get; set; }

        public List<DockContainer> DockContainers { get; set; }

        public List<GridViewColumnInfo> CallGridViewColumnsInfo { get; set; } = new List<GridViewColumnInfo>();

        public List<GridViewColumnInfo> ParkGridViewColumnsInfo { get; set; } = new List<GridViewColumnInfo>();

        public List<GridViewColumnInfo> QueueGridViewColumnsInfo { get; set; } = new List<GridViewColumnInfo>();

        public List<GridViewColumnInfo> DirectoryGridViewColumnsInfo { get; set; } = new List<GridViewColumnInfo>();

        public List<GridViewColumnInfo> SpeedDialGridViewColumnsInfo { get; set; } = new List<GridViewColumnInfo>();
    }
}
