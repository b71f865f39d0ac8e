using System.Collections.Generic;

namespace Sytanex.TORTEDOR.Models.BaseEntities
{
    /// <summary>
    /// The monitored device, as the profile keeps it.
    /// </summary>
    public class Device
    {
        public List<Line> Lines { get; set; } = new List<Line>();
    }
}
