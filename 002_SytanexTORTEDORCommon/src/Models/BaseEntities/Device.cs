using System.Collections.Generic;
using System.Xml.Serialization;

namespace Sytanex.TORTEDOR.Models.BaseEntities
{
    /// <summary>
    /// The monitored device, as the profile keeps it.
    /// </summary>
    public class Device
    {
        public List<Line> Lines { get; set; } = new List<Line>();

        /// <summary>
        /// The lines of the device the console monitors.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<Line> MonitoredPoints => Lines;
    }
}
