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
    /// Interaction logic for GenericDialogBox.xaml
    /// </summary>
    public partial class GenericDialogBox : Window
    {
        public GenericDialogBox()
        {
            InitializeComponent();

            this.Icon = GenericHelper.GetWinIcon();
        }

        /// <summary>
        /// Callers set Owner after construction, so the startup location is chosen here, when the
        /// dialog is shown: centered on the owner if one was set, else on the screen.
        /// </summary>
        public new bool? ShowDialog()
        {
            this.WindowStartupLocation = this.Owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
            return base.ShowDialog();
        }

        /// <summary>
        /// Display the Title and the Message.
        /// </summary>
        /// <param name="title">Title of the window</param>
        /// <param name="result">Message to display as text</param>
        public void DisplayMessage(string title, string result)
        {
            // Call this before ShowDialog. Both values replace whatever the markup set, and an
            // empty title or message is shown as is.
            this.Title = title;
            txtblkResult.Text = result;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // OK and Cancel differ only in the value ShowDialog returns. Setting DialogResult also
            // closes the window, and is only allowed when the window was opened with ShowDialog.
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
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // Font settings come from the current profile at load time and are then kept in step
            // through the EventManager size and weight events.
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
