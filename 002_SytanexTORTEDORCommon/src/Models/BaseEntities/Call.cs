using System;
using System.ComponentModel;
using System.Globalization;
using Sytanex.TORTEDOR.CommandManagers.Classes;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Models.States;

namespace Sytanex.TORTEDOR.Models.BaseEntities
{
    /// <summary>
    /// A call as a monitored line sees it. Line and ID name it to the JTAPI helper; State and
    /// RemoteNumber follow the helper's events.
    /// </summary>
    public class Call : INotifyPropertyChanged
    {
        private CallStates _state;
        private string _remoteNumber;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The call id the helper gives.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// The call id as the events write it.
        /// </summary>
        public string CallId => ID.ToString(CultureInfo.InvariantCulture);

        public Line Line { get; set; }

        /// <summary>
        /// When the console first saw the call (a parked call: when it was parked).
        /// </summary>
        public DateTime CallStartTime { get; } = DateTime.Now;

        /// <summary>
        /// The partition of the number the call is at (the line's, or the park number's).
        /// </summary>
        public Partition Partition { get; set; }

        /// <summary>
        /// The other party's number when the call appeared.
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// The other party's number now; it changes when the call is transferred or joined.
        /// </summary>
        public string RemoteNumber
        {
            get { return _remoteNumber; }
            set
            {
                _remoteNumber = value;
                OnPropertyChanged(nameof(RemoteNumber));
            }
        }

        public CallStates State
        {
            get { return _state; }
            set
            {
                _state = value;
                OnPropertyChanged(nameof(State));
            }
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public void AnswerCall()
        {
            CUCMCommandManager.AnswerCall(Line.MAC, Line.Number, RemoteNumber, ID, Line.PartitionName);
        }

        /// <summary>
        /// Takes a held call back; puts any other on hold.
        /// </summary>
        public void HoldUnholdCall()
        {
            CUCMCommandManager.HoldUnholdCall(Line.MAC, Line.Number, RemoteNumber, ID, Line.PartitionName, State != CallStates.OnHold);
        }
    }
}
