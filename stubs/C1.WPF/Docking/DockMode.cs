// Stand-in for the ComponentOne WPF controls: how a dock pane is shown.
namespace C1.WPF.Docking
{
    /// <summary>
    /// How a C1DockTabControl is shown at its side.
    /// </summary>
    public enum DockMode
    {
        /// <summary>The pane always takes its DockWidth or DockHeight at its side.</summary>
        Docked,

        /// <summary>
        /// The pane shrinks to its tab strip and slides out to its DockWidth or DockHeight while
        /// the mouse is over it or the keyboard focus is in it.
        /// </summary>
        Sliding
    }
}
