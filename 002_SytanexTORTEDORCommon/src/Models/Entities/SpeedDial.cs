using System.Xml.Serialization;
using Sytanex.TORTEDOR.Models.BaseEntities;

namespace Sytanex.TORTEDOR.Models.Entities
{
    /// <summary>
    /// A speed dial of a tab: a named number the operator dials, transfers to or monitors.
    /// </summary>
    public class SpeedDial : MonitoredPoint
    {
        private string _displayName;
        private string _title;
        private string _email;
        private string _department;
        private string _editNameVisibility = "Hidden";
        private string _editNumberVisibility = "Hidden";

        /// <summary>
        /// For the speed-dial file.
        /// </summary>
        public SpeedDial()
        {
        }

        /// <param name="title">The tab the speed dial belongs to.</param>
        public SpeedDial(string displayName, string name, string number, string title, Partition partition)
        {
            _displayName = displayName;
            Name = name;
            Number = number;
            _title = title;
            Partition = partition;
        }

        /// <summary>
        /// A copy of what the speed-dial file keeps of speedDial.
        /// </summary>
        public SpeedDial(SpeedDial speedDial)
            : this(speedDial.DisplayName, speedDial.Name, speedDial.Number, speedDial.Title, speedDial.Partition)
        {
            _email = speedDial.Email;
            _department = speedDial.Department;
            MAC = speedDial.MAC;
        }

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        /// <summary>
        /// The name of the contact the speed dial was made from.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The tab the speed dial belongs to.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        public string Department
        {
            get { return _department; }
            set
            {
                _department = value;
                OnPropertyChanged(nameof(Department));
            }
        }

        /// <summary>
        /// "Visible" while the display name is edited in the list, else "Hidden".
        /// </summary>
        [XmlIgnore]
        public string EditNameVisibility
        {
            get { return _editNameVisibility; }
            set
            {
                _editNameVisibility = value;
                OnPropertyChanged(nameof(EditNameVisibility));
            }
        }

        /// <summary>
        /// "Visible" while the number is edited in the list, else "Hidden".
        /// </summary>
        [XmlIgnore]
        public string EditNumberVisibility
        {
            get { return _editNumberVisibility; }
            set
            {
                _editNumberVisibility = value;
                OnPropertyChanged(nameof(EditNumberVisibility));
            }
        }

        /// <summary>
        /// The name and number when the edit in the list began, which find the entry again.
        /// </summary>
        [XmlIgnore]
        public string OldName { get; set; }

        [XmlIgnore]
        public string OldNumber { get; set; }
    }
}
