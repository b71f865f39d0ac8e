using System.ComponentModel;
using System.Xml.Serialization;
using Sytanex.TORTEDOR.Models.Entities;

namespace Sytanex.TORTEDOR.Models.BaseEntities
{
    /// <summary>
    /// A line of the monitored device, as the profile keeps it.
    /// </summary>
    public class Line : INotifyPropertyChanged
    {
        private string _lineColor;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Number { get; set; }

        public string E164Number { get; set; }

        /// <summary>
        /// How the line is used on the device; "Primary" marks the user's primary line.
        /// </summary>
        public string TkPatternUsage { get; set; }

        public string MAC { get; set; }

        public Partition Partition { get; set; }

        /// <summary>
        /// The partition's name; empty when the line has none.
        /// </summary>
        public string PartitionName => Partition?.Name ?? string.Empty;

        public string Label { get; set; }

        public bool IsSilenced { get; set; }

        /// <summary>
        /// The device the line is on; not stored with the profile.
        /// </summary>
        [XmlIgnore]
        public Device Owner { get; set; }

        /// <summary>
        /// The colour shown for the line, as "#RRGGBB".
        /// </summary>
        public string LineColor
        {
            get { return _lineColor; }
            set
            {
                _lineColor = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LineColor)));
            }
        }
    }
}
