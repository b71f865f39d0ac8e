// Stand-in for the ComponentOne WPF controls: the tab control.
using System.Windows.Controls;

namespace C1.WPF
{
    /// <summary>
    /// A tab control; everything the program uses (Items, SelectedItem) is TabControl's own.
    /// </summary>
    public class C1TabControl : TabControl
    {
    }
}
