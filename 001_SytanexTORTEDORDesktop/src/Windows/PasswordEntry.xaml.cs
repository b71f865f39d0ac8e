/*
 * Shows a modal prompt for a single password. The caller reads Password after the dialog closes.
 * Both OK and the reset link close it with a true result, so ResetPassword tells the two apart. On
 * load the window takes its font size and weight from the current profile and subscribes to the
 * shared font events, and it unsubscribes when it closes.
 */
namespace Sytanex.TORTEDOR.Desktop.Windows
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;

    using Sytanex.TORTEDOR.EventManagers.Classes;
    using Sytanex.TORTEDOR.EventsArgs.Events;
    using Sytanex.TORTEDOR.Services.Config;

    using C1.WPF;
    using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

    /// <summary>
    /// Interaction logic for PasswordEntry.xaml
    /// </summary>
    public partial class PasswordEntry : Window
    {
        #region Public Properties

        /// <summary>
        /// This stays false unless the reset link was clicked. Check it before using Password,
        /// because a true DialogResult alone does not mean a password was confirmed.
        /// </summary>
        public bool ResetPassword;

        public string Password
        {
            get
            {
                return this.txtPassword.Password;
            }
        }

        #endregion Public Properties

        #region Constructors and Destructors

        public PasswordEntry()
        {
            this.InitializeComponent();
            this.Icon = GenericHelper.GetWinIcon();
            this.txtPassword.Focus();
        }

        #endregion Constructors and Destructors

        #region Methods

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // For a window opened with ShowDialog, setting DialogResult closes it, and ShowDialog
            // then returns this value.
            this.DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void linkResetOptions_Click(object sender, RoutedEventArgs e)
        {
            this.ResetPassword = true;
            this.DialogResult = true;
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            this.FontSize = ProfileConfigurationService.Current.Profile.FontSize;
            // The handler is attached to a static event, so the window stays referenced until
            // OnClosed removes it.
            EventManager.ChangeFontSizeEvent += EventManager_ChangeFontSizeEvent;

            this.FontWeight = ProfileConfigurationService.Current.Profile.IsBoldFont ? FontWeights.Bold : FontWeights.Normal;
            EventManager.ChangeFontWeightEvent += this.ChangeBoldnessEvent;
        }

        private void EventManager_ChangeFontSizeEvent(object obj, ChangeFontSizeEventArg args)
        {
            this.FontSize = args.FontSize;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Removing both handlers here releases the static events' hold on this window. Without
            // it, a closed dialog would keep reacting to every later font change.
            EventManager.ChangeFontSizeEvent -= EventManager_ChangeFontSizeEvent;
            EventManager.ChangeFontWeightEvent -= this.ChangeBoldnessEvent;
        }


        #endregion Methods

        void ChangeBoldnessEvent(object obj, ChangeFontWeightEventArg args)
        {
            this.FontWeight = args.IsBold ? FontWeights.Bold : FontWeights.Normal;
        }
    }
}
