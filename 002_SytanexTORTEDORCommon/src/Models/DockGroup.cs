using System.Collections.Generic;

namespace Sytanex.TORTEDOR.Models
{
    /// <summary>
    /// A saved C1DockGroup: its side and the panes and groups it holds, in order.
    /// </summary>
    public class DockGroup : DockContainer
    {
        // Kept as a number, so the layout file is read and written without loading C1.
        internal int DockValue { get; set; }

        public C1.WPF.Dock Dock
        {
            get { return (C1.WPF.Dock)DockValue; }
            set { DockValue = (int)value; }
        }

        public List<DockContainer> Items { get; set; } = new List<DockContainer>();
    }
}
