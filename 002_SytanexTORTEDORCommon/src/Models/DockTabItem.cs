namespace Sytanex.TORTEDOR.Models
{
    /// <summary>
    /// A tab of a saved pane: the x:Name of its C1DockTabItem in the main window.
    /// </summary>
    public class DockTabItem
    {
        public string Name { get; set; }
    }
}
