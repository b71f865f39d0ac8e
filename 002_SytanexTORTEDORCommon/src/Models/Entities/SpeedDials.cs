namespace Sytanex.TORTEDOR.Models.Entities
{
    /// <summary>
    /// The content of the speed-dial file: the tabs in their order.
    /// </summary>
    public class SpeedDials
    {
        public SpeedDialTab[] SpeedDialTabs { get; set; }
    }
}
