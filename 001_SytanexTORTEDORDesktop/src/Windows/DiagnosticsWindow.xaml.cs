/*
 * Keeps this window's and its status bar's font size and weight in step with the profile. It reads
 * the starting values when the window loads, then follows changes raised on the shared
 * EventManager until the window closes. It binds the status area to the current endpoint count.
 * When certain inputs receive focus, it shows a message saying new settings only apply after a
 * restart or reconnect.
 */
using System;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.Endpoint;
using System.Windows;
using System.Windows.Documents;
using Sytanex.TORTEDOR.Desktop.Controls;
using Sytanex.TORTEDOR.Models.States;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop.Windows
{
    /// <summary>
    /// Interaction logic for DiagnosticsWindow.xaml
    /// </summary>
    public partial class DiagnosticsWindow : Window
    {
        public DiagnosticsWindow()
        {
            InitializeComponent();

            this.Icon = GenericHelper.GetWinIcon();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded reads the starting font values from the profile; every later change arrives
            // through the two events subscribed below.
            this.FontSize = ProfileConfigurationService.Current.Profile.FontSize;

            statusBar.FontSize = ProfileConfigurationService.Current.Profile.FontSize;

            // EventManager is reached through its type name, so these are static events; each
            // handler added here is removed in OnClosed so the closed window is not kept
            // referenced.
            EventManager.ChangeFontSizeEvent += EventManager_ChangeFontSizeEvent;

            this.FontWeight = statusBar.FontWeight = ProfileConfigurationService.Current.Profile.IsBoldFont ? FontWeights.Bold : FontWeights.Normal;

            EventManager.ChangeFontWeightEvent += EventManager_ChangeFontWeightEvent;


            // Bindings inside statusInfo resolve against the shared EndpointCount.Current instance
            // rather than the window's own DataContext.
            statusInfo.DataContext = EndpointCount.Current;
        }

        private void EventManager_ChangeFontSizeEvent(object obj, ChangeFontSizeEventArg args)
        {
            this.FontSize = args.FontSize;
            statusBar.FontSize = args.FontSize;
        }

        private void EventManager_ChangeFontWeightEvent(object obj, ChangeFontWeightEventArg args)
        {
            this.FontWeight = statusBar.FontWeight = args.IsBold ? FontWeights.Bold : FontWeights.Normal;
        }

        /// <summary>
        /// Undoes the two subscriptions made in Window_Loaded.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            EventManager.ChangeFontSizeEvent -= EventManager_ChangeFontSizeEvent;
            EventManager.ChangeFontWeightEvent -= EventManager_ChangeFontWeightEvent;
        }


        #region GotFocus
        /// <summary>
        /// The message box appears every time the control gets focus, not only the first time.
        /// </summary>
        private void AXL_GotFocus(object sender, RoutedEventArgs e)
        {
            MessageBox.Show(MetaData.CallWorkflow.RestartToUseNewSettings);
        }

        private void Network_GotFocus(object sender, RoutedEventArgs e)
        {
            MessageBox.Show(MetaData.Network.ReconnectToUseNewSettings);
        }

        private void JTAPI_GotFocus(object sender, RoutedEventArgs e)
        {
            MessageBox.Show(MetaData.Network.ProgramJtapiCompleteSettings);
        }

        #endregion

    }
}
