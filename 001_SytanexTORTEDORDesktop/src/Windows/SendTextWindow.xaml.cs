/*
 * Sends a text message to one device, identified by its MAC address. Clicking Send closes the
 * window, passes Text, MessageTitle, MAC and the selected line's partition to
 * CUCMCommandManager.SendText, then shows a confirmation. While the window is open, it follows the
 * profile's font size and boldness by subscribing to EventManager events on load and unsubscribing
 * on close.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Sytanex.TORTEDOR.CommandManagers.Classes;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Models.BaseEntities;
using Sytanex.TORTEDOR.Services.Config;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop.Windows
{
    public partial class SendTextWindow
    {
        /// <summary>
        /// MAC is left unset here, so the window has no target device unless MAC is assigned
        /// afterwards.
        /// </summary>
        public SendTextWindow ()
        {
            InitializeComponent ();
        }

        public SendTextWindow ( string mac, string name )
        {
            InitializeComponent ();
            MAC = mac;
            // The caption is the localized prefix followed by the device name, and it is reused as
            // the caption of the confirmation message.
            Title = LanguageService.Current.SendTextWindowSendMessagaTitle + name;
        }

        public string MAC   { get; set; }
        public string Text  { get; set; }
        public string MessageTitle { get; set; }

        private void WindowKeyUp ( object sender, KeyEventArgs e )
        {
            if ( e.Key == Key.Escape )
            {
                Close ();
            }
        }

        private void BtnCloseClick ( object sender, RoutedEventArgs routedEventArgs )
        {
            Close ();
        }

        private void txtText_TextChanged ( object sender, System.Windows.Controls.TextChangedEventArgs e )
        {
            // Send stays disabled while the text box is empty, so the button cannot submit an
            // empty message.
            BtnSend.IsEnabled = !String.IsNullOrEmpty( txtText.Text );
        }

        private void BtnSendClick ( object sender, RoutedEventArgs routedEventArgs )
        {
            Close ();

            Line selectedLine = EventManager.GetSelectedLine ();

            // With no selected line there is no partition, so nothing is sent and no confirmation
            // appears.
            if ( selectedLine == null )
                return;

            CUCMCommandManager.SendText ( Text, MessageTitle, MAC, selectedLine.PartitionName );

            EventManager.ShowCustomErrorMessage ( LanguageService.Current.SendTextWindowSendMessage, Title, null );
        }

        private void WindowLoaded ( object sender, RoutedEventArgs e )
        {
            FontSize = ProfileConfigurationService.Current.Profile.FontSize;
            // These handlers are removed in OnClosed; otherwise the EventManager events would keep
            // referencing and updating the closed window.
            EventManager.ChangeFontSizeEvent += EventManager_ChangeFontSizeEvent;

            FontWeight = ProfileConfigurationService.Current.Profile.IsBoldFont ? FontWeights.Bold : FontWeights.Normal;
            EventManager.ChangeFontWeightEvent += EventManager_ChangeFontWeightEvent;
        }

        private void EventManager_ChangeFontSizeEvent ( object obj, ChangeFontSizeEventArg args )
        {
            this.FontSize = args.FontSize;
        }

        private void EventManager_ChangeFontWeightEvent ( object obj, ChangeFontWeightEventArg args )
        {
            this.FontWeight = args.IsBold  ? FontWeights.Bold : FontWeights.Normal;
        }

        protected override void OnClosed ( EventArgs e )
        {
            base.OnClosed ( e );
            EventManager.ChangeFontSizeEvent -= EventManager_ChangeFontSizeEvent;
            EventManager.ChangeFontWeightEvent -= EventManager_ChangeFontWeightEvent;
        }
    }
}
