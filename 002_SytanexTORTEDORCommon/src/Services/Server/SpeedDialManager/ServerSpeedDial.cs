namespace Sytanex.TORTEDOR.Services.Server.SpeedDialManager
{
    /// <summary>
    /// A speed dial of a server tab.
    /// </summary>
    public class ServerSpeedDial
    {
        public string Name { get; set; }

        public string Number { get; set; }

        public string Email { get; set; }

        public string Department { get; set; }

        /// <summary>The route partition of the number; empty for none.</summary>
        public string Partition { get; set; }
    }
}
