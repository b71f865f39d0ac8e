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
        /// A pane slid in to its tab strip. The program only compares with it and sets none; this
        /// stand-in shows such a pane as docked.
        /// </summary>
        Sliding
    }
}
