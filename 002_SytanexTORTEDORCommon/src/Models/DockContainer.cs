namespace Sytanex.TORTEDOR.Models
{
    /// <summary>
    /// A node of the saved dock tree: a DockTab (a pane) or a DockGroup (panes docked as one).
    /// </summary>
    public abstract class DockContainer
    {
    }
}
