using System.ComponentModel;

namespace Sytanex.TORTEDOR.Models.Entities
{
    /// <summary>
    /// The data context of the device page and of the wizard's Next button on that step: the device
    /// picked from the search's list; complete once there is one.
    /// </summary>
    public class DeviceOptionsModel : INotifyPropertyChanged
    {
        private string _device;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Device
        {
            get { return _device; }
            set
            {
                _device = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsComplete)));
            }
        }

        public bool IsComplete
        {
            get { return !string.IsNullOrEmpty(_device); }
        }
    }
}
