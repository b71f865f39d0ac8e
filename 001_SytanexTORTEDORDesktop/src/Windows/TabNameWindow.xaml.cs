using System;
using System.Windows;

using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Services.Config;

using Sytanex.Logging;
using Sytanex.TORTEDOR.Desktop.Helpers;

using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop.Windows
{
    /// <summary>
    /// Interaction logic for TabNameWindow.xaml
    /// </summary>
    public partial class TabNameWindow : Window
    {
        public TabNameWindow()
        {
            InitializeComponent();

            this.Icon = GenericHelper.GetWinIcon();
            
            txtboxName.Focus();
        }

        /// <summary>
        /// Property that gets or sets the name of the tab.
        /// </summary>
        public string TabName
        {
            // Backed by the text box itself, so a name set before ShowDialog becomes the starting
            // text, and the edited text can be read after the dialog closes.
            get { return txtboxName.Text; }
            set { txtboxName.Text = value; }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog and becomes the return value of ShowDialog.
            // It is only allowed while the window is shown modally.
            this.DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Intialize the properties of the window for font size and weight.
        /// </summary>
        /// <param name="sender">A <see cref="Window"/></param>
        /// <param name="e">Routed Event Arguments</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Profile values set the starting size and weight. The two subscriptions then follow
            // later changes while the window is open.
            this.FontSize = ProfileConfigurationService.Current.Profile.FontSize;
            //for different font sizes
            EventManager.ChangeFontSizeEvent += EventManager_ChangeFontSizeEvent;
            this.FontWeight = ProfileConfigurationService.Current.Profile.IsBoldFont ? FontWeights.Bold : FontWeights.Normal;
            EventManager.ChangeFontWeightEvent += new System.EventHandler<ChangeFontWeightEventArg>(EventManager_ChangeFontWeightEvent);
        }

        private void EventManager_ChangeFontSizeEvent(object obj, ChangeFontSizeEventArg args)
        {
            this.FontSize = args.FontSize;
        }


        /// <summary>
        /// Make the Text Bold or not when the event is raised
        /// </summary>
        /// <param name="obj">Object</param>
        /// <param name="args">EventArgs that contain the property IsBold</param>
        private void EventManager_ChangeFontWeightEvent(object obj, ChangeFontWeightEventArg args)
        {
            this.FontWeight = args.IsBold ? FontWeights.Bold : FontWeights.Normal;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            EventManager.ChangeFontSizeEvent -= EventManager_ChangeFontSizeEvent;
            EventManager.ChangeFontWeightEvent -= EventManager_ChangeFontWeightEvent;
        }

    }
}
