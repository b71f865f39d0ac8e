// Stand-in for the ComponentOne WPF controls: a tab of a dock pane.
using System.Windows.Controls;

namespace C1.WPF.Docking
{
    /// <summary>
    /// A tab of a C1DockTabControl. The program reads Parent (the C1DockTabControl that holds it),
    /// Visibility and IsEnabled, all TabItem's own.
    /// </summary>
    public class C1DockTabItem : TabItem
    {
    }
}
