// Stand-in for the ComponentOne WPF controls: the side a dock pane is placed at.
namespace C1.WPF
{
    /// <summary>
    /// The side of a C1DockControl (or of a C1DockGroup) that a pane or group is placed at.
    /// </summary>
    public enum Dock
    {
        Left,
        Top,
        Right,
        Bottom
    }
}
