/*
 * Holds the status bar's text and the server connection icon flag and text. Each setter raises
 * PropertyChanged with its own property name on every set, so the bound status bar elements
 * update. The setters make no comparison, so setting the same value again still notifies.
 */
using System.ComponentModel;

namespace Sytanex.TORTEDOR.Collections.StatusBar
{
    /// <summary>
    /// The status bar: the program's state and, for a server-managed console, its server.
    /// </summary>
    public class StatusBarDataContext : INotifyPropertyChanged
    {
        private string _statusText;
        private bool _serverConnectionIconVisible;
        private string _serverConnectionText;

        public event PropertyChangedEventHandler PropertyChanged;

        public string StatusText
        {
            get { return _statusText; }
            set
            {
                _statusText = value;
                OnPropertyChanged(nameof(StatusText));
            }
        }

        public bool ServerConnectionIconVisible
        {
            get { return _serverConnectionIconVisible; }
            set
            {
                _serverConnectionIconVisible = value;
                OnPropertyChanged(nameof(ServerConnectionIconVisible));
            }
        }

        public string ServerConnectionText
        {
            get { return _serverConnectionText; }
            set
            {
                _serverConnectionText = value;
                OnPropertyChanged(nameof(ServerConnectionText));
            }
        }

        /// <summary>
        /// The exact property name is passed, and it must match the binding path for the view to
        /// refresh.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
