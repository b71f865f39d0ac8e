/*
 * A window that shows the update described by the event argument it is given and lets the user
 * start or stop its download through an UpdateDataContext. The window listens to the shared
 * close-all event from construction until OnClosed. The data context is created on Loaded, and the
 * download and closing handlers rely on it.
 */
using Sytanex.TORTEDOR.Collections.Windows;

namespace Sytanex.TORTEDOR.Desktop.Windows
{
    using System;
    using System.Windows;

    using Sytanex.TORTEDOR.EventManagers.Classes;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using Sytanex.TORTEDOR.EventsArgs.Events;
    using System.ComponentModel;
    using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

    /// <summary>
    /// Interaction logic for Update.xaml
    /// </summary>
    public partial class Update : Window
    {
        /// <summary>
        /// Kept until Window_Loaded builds the data context from it.
        /// </summary>
        private UpdateInfoEventArg updateInfoEventArg;

        private UpdateDataContext updateDataContextValue;

        public Update(UpdateInfoEventArg updateInfoEventArg)
        {
            this.updateInfoEventArg = updateInfoEventArg;
            // The static event holds a reference to this window until OnClosed removes the
            // handler.
            EventManager.CloseAllWindowsEvent += CloseAllWindowsEvent;
            InitializeComponent();
        }

        #region Propertes

        private UpdateDataContext updateDataContext
        {
            get { return this.updateDataContextValue; }
            set { this.updateDataContextValue = value; }
        }


        #endregion

        #region Events

        private void CloseAllWindowsEvent(object sender, EventArgs e)
        {
            this.Close();
        }

        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Created on Loaded, not in the constructor, so the download and closing handlers
            // depend on Loaded having run first.
            updateDataContext = new UpdateDataContext(this.updateInfoEventArg);
            this.DataContext = updateDataContext;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void DownloadButton_Click(object sender, RoutedEventArgs e)
        {
            updateDataContext.DownloadUpdate();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The close button, the close-all event and a system close all raise Closing, so a
            // running download is cancelled. The handler leaves e.Cancel unset, so the close
            // always goes ahead.
            updateDataContext.CancelDownload();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Removes the handler added in the constructor so the closed window is no longer
            // referenced.
            EventManager.CloseAllWindowsEvent -= CloseAllWindowsEvent;
        }
    }
}
