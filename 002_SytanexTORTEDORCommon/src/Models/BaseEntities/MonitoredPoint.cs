using System.ComponentModel;
using System.Xml.Serialization;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Models.States;

namespace Sytanex.TORTEDOR.Models.BaseEntities
{
    /// <summary>
    /// A number whose state the JTAPI helper reports: busy or idle, and where its calls are
    /// forwarded. The state is not stored.
    /// </summary>
    public class MonitoredPoint : INotifyPropertyChanged
    {
        private string _number;
        private bool _isBusy;
        private CallForwardStates _callForwardState;
        private string _callForwardStatus;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Number
        {
            get { return _number; }
            set
            {
                _number = value;
                OnPropertyChanged(nameof(Number));
            }
        }

        /// <summary>
        /// The device the number is on; null until it is known.
        /// </summary>
        public string MAC { get; set; }

        public Partition Partition { get; set; }

        /// <summary>
        /// Set while the number takes part in a call.
        /// </summary>
        [XmlIgnore]
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        [XmlIgnore]
        public CallForwardStates CallForwardState
        {
            get { return _callForwardState; }
            set
            {
                _callForwardState = value;
                OnPropertyChanged(nameof(CallForwardState));
            }
        }

        /// <summary>
        /// The number the calls are forwarded to (ToNumber).
        /// </summary>
        [XmlIgnore]
        public string CallForwardDestination { get; set; }

        /// <summary>
        /// CallForwardState as it is shown (LanguageService.ApplyCallForwardStatus writes it).
        /// </summary>
        [XmlIgnore]
        public string CallForwardStatus
        {
            get { return _callForwardStatus; }
            set
            {
                _callForwardStatus = value;
                OnPropertyChanged(nameof(CallForwardStatus));
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
