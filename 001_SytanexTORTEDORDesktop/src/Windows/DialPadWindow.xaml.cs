/*
 * Dial pad dialog that collects a number and closes with DialogResult true for OK or false for
 * Cancel. The main constructor sets the OK button label and window title from enum values, hides
 * the prompt row on request, and can start with OK disabled. In that locked state,
 * UnlockDialPadOKButtonEvent re-enables OK and records the OutboundCallID it carries. The caller
 * reads Number and OutboundCallID after the dialog ends. Subscriptions are released in two places:
 * the unlock and button-action handlers in Window_Closing, and the font handlers in OnClosed.
 */
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using System.ComponentModel;
using System.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Sytanex.TORTEDOR.Desktop.Controls;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop.Windows
{
    /// <summary>
    /// Interaction logic for DialPadWindow.xaml
    /// </summary>
    public partial class DialPadWindow : Window
    {
        public DialPadWindow(DialPadButtonStates actionName, DialPadTitles title, bool showPrompt, bool isLocked = false)
        {
            InitializeComponent();

            this.Icon = GenericHelper.GetWinIcon();

            dialPadCtl.ShowPrompt(showPrompt);
            Button = ConvertActionToText(actionName);
            Title = ConvertTitleToText(title);

            // Setting row 1 to zero height collapses the prompt area, since ShowPrompt(false)
            // alone does not remove the space it takes.
            if(!showPrompt)
                root.RowDefinitions[1].Height = new GridLength(0);

            // With isLocked, OK stays disabled until UnlockDialPadOKButtonEvent fires.
            if (isLocked)
                btnOk.IsEnabled = false;

            EventManager.UnlockDialPadOKButtonEvent += UnlockDialPadOKButtonEvent;

            // An action raised inside the dial pad control is treated the same as pressing OK.
            dialPadCtl.ButtonActionClicked += ButtonActionClicked;
        }

        /// <summary>
        /// This constructor only subscribes to the unlock event. It sets no icon, button text or
        /// title, and does not hook ButtonActionClicked.
        /// </summary>
        public DialPadWindow()
        {
            InitializeComponent();
            EventManager.UnlockDialPadOKButtonEvent += UnlockDialPadOKButtonEvent;
        }

        public string OutboundCallID { get; private set; }

        #region ConvertDialPadTexts
        /// <summary>
        /// Conference and ConsultConference share one label. Any other value falls back to the
        /// default window title string rather than a button label.
        /// </summary>
        string ConvertActionToText(DialPadButtonStates actionName)
        {
            switch (actionName)
            {
                case DialPadButtonStates.Conference:
                    return LanguageService.Current.DialPadButtonConference;
                case DialPadButtonStates.ConsultConference:
                    return LanguageService.Current.DialPadButtonConference;
                case DialPadButtonStates.Transfer:
                    return LanguageService.Current.DialPadButtonTransfer;
                case DialPadButtonStates.InitiateOutboundCall:
                    return LanguageService.Current.DialPadButtonCall;
            }
            return LanguageService.Current.DialPadWindowDefaultTitle;
        }

        /// <summary>
        /// Unmatched titles fall back to the same default title text as ConvertActionToText.
        /// </summary>
        string ConvertTitleToText(DialPadTitles title)
        {
            switch (title)
            {
                case DialPadTitles.CompleteConference:
                    return LanguageService.Current.DialPadTitleCompleteConference;
                case DialPadTitles.DestinationNumber:
                    return LanguageService.Current.DialPadTitleDestNumber;
                case DialPadTitles.CompleteTransfer:
                    return LanguageService.Current.DialPadTitleCompleteTransfer;
                case DialPadTitles.PlaceCall:
                    return LanguageService.Current.DialPadTitlePlaceCall;
            }
            return LanguageService.Current.DialPadWindowDefaultTitle;
        }
        #endregion


        private void ButtonActionClicked(object sender, EventArgs eventArgs)
        {
            // Passing null sender and arguments is fine because btnOk_Click uses neither.
            btnOk_Click(null, null);
        }

        /// <summary>
        /// The ID is stored even when OK is already enabled, so a later event overwrites an earlier
        /// ID.
        /// </summary>
        private void UnlockDialPadOKButtonEvent(object sender, UnlockDialPadOKButtonEventArg eventArgs)
        {
            OutboundCallID = eventArgs.OutboundCallID;
            if(!btnOk.IsEnabled)
                btnOk.IsEnabled = true;
        }

        public string Button
        {
            set { btnOk.Content = value; }
        }

        /// <summary>
        /// This flips the current state instead of forcing it on. For example, if OK is already
        /// enabled, one call disables it, and two calls leave it unchanged.
        /// </summary>
        public void EnableButton()
        {
            btnOk.IsEnabled = !btnOk.IsEnabled;
        }

        /// <summary>
        /// Reads and writes the dial pad's text box directly, so the value is whatever is typed
        /// there, with no trimming or checking.
        /// </summary>
        public string Number
        {
            get { return dialPadCtl.txtDigits.Text; }
            set { dialPadCtl.txtDigits.Text = value; }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.FontSize = ProfileConfigurationService.Current.Profile.FontSize;

            EventManager.ChangeFontSizeEvent += EventManager_ChangeFontSizeEvent;

            this.FontWeight = ProfileConfigurationService.Current.Profile.IsBoldFont ? FontWeights.Bold : FontWeights.Normal;

            EventManager.ChangeFontWeightEvent += EventManager_ChangeFontWeightEvent;

            dialPadCtl.Focus();
        }

        private void EventManager_ChangeFontSizeEvent(object obj, ChangeFontSizeEventArg args)
        {
            this.FontSize = args.FontSize;
        }

        private void EventManager_ChangeFontWeightEvent(object obj, ChangeFontWeightEventArg args)
        {
            this.FontWeight = args.IsBold ? FontWeights.Bold : FontWeights.Normal;
        }

        /// <summary>
        /// Setting DialogResult closes a window shown with ShowDialog. If the window was not shown
        /// as a dialog, WPF throws InvalidOperationException, which is caught so the click does
        /// nothing.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = true;
            }
            catch (InvalidOperationException)
            {
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = false;
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// These two subscriptions are removed while closing; the font subscriptions made in
        /// Window_Loaded are removed later, in OnClosed.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            EventManager.UnlockDialPadOKButtonEvent -= UnlockDialPadOKButtonEvent;
            dialPadCtl.ButtonActionClicked -= ButtonActionClicked;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            EventManager.ChangeFontSizeEvent -= EventManager_ChangeFontSizeEvent;
            EventManager.ChangeFontWeightEvent -= EventManager_ChangeFontWeightEvent;
        }
    }
}
