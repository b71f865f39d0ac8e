// Stand-in for the ComponentOne WPF controls: the tab item of C1TabControl.
using System.Windows.Controls;

namespace C1.WPF
{
    /// <summary>
    /// A tab item; the program derives its speed-dial tab from it and uses only TabItem's members
    /// (Header, ContextMenu, the drag and drop events).
    /// </summary>
    public class C1TabItem : TabItem
    {
    }
}
