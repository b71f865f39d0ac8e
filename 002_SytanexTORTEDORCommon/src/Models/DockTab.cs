using System.Collections.Generic;

namespace Sytanex.TORTEDOR.Models
{
    /// <summary>
    /// A saved pane (C1DockTabControl): its x:Name, side, mode, size, tabs and selected tab.
    /// </summary>
    public class DockTab : DockContainer
    {
        // Dock and DockMode are kept as numbers, so the layout file is read and written
        // without loading the C1 assembly.
        internal int DockValue { get; set; }

        internal int DockModeValue { get; set; }

        public string Name { get; set; }

        public C1.WPF.Dock Dock
        {
            get { return (C1.WPF.Dock)DockValue; }
            set { DockValue = (int)value; }
        }

        public C1.WPF.Docking.DockMode DockMode
        {
            get { return (C1.WPF.Docking.DockMode)DockModeValue; }
            set { DockModeValue = (int)value; }
        }

        public double Height { get; set; }

        public double Width { get; set; }

        public List<DockTabItem> Items { get; set; } = new List<DockTabItem>();

        /// <summary>-1 when no tab was selected.</summary>
        public int SelectedIndex { get; set; } = -1;
    }
}
