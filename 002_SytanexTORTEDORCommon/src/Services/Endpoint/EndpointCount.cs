/*
 * A single shared bindable counter: the private constructor leaves Current as the only instance,
 * and each set of Count raises PropertyChanged so bound views refresh.
 */
using System.ComponentModel;

namespace Sytanex.TORTEDOR.Services.Endpoint
{
    /// <summary>
    /// The number of endpoints monitored, for the diagnostics window.
    /// </summary>
    public class EndpointCount : INotifyPropertyChanged
    {
        private int _count;

        private EndpointCount()
        {
        }

        public static EndpointCount Current { get; } = new EndpointCount();

        public event PropertyChangedEventHandler PropertyChanged;

        public int Count
        {
            get { return _count; }
            set
            {
                // The event is raised even when the value is unchanged.
                _count = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
            }
        }
    }
}
