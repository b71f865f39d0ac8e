/*
 * Shows a popup for an incoming direct call and lets the user answer it, answer it and bring the
 * main window forward, or answer it and then transfer it to voicemail, all through
 * CUCMCommandManager. The window is its own data context, so the XAML binds to RemoteInformation,
 * LocalInformation, LineColor and IsVoiceMailConfigured. Font size and weight start from the
 * current profile and then follow the EventManager events. The handlers for those events are
 * attached in WindowLoaded and detached in OnClosed. Call must be assigned before the buttons act,
 * because the answer handlers do nothing while it is null.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;

using Sytanex.TORTEDOR.Models.Entities.Calls;
using Sytanex.TORTEDOR.CommandManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.Logging;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.DialRules;

namespace Sytanex.TORTEDOR.Desktop.Windows
{
    /// <summary>
    /// Interaction logic for CallAnswerWindow.xaml
    /// </summary>
    #region WindowLoadings

    public partial class CallAnswerWindow : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Konstruktor
        /// </summary>
        public CallAnswerWindow()
        {
            this.InitializeComponent();
            this.Icon = GenericHelper.GetWinIcon();
            // Bindings in the XAML resolve against this window's own properties, for example
            // RemoteInformation.
            this.DataContext = this;           
        }
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public bool IsVoiceMailConfigured
        {
            get
            {
                // The value is read from the profile on each get, but no PropertyChanged is raised
                // for it, so a binding does not refresh if the prefix changes while the window is
                // open.
                return !string.IsNullOrEmpty(ProfileConfigurationService.Current.Profile.VoicemailPrefix);
            }
        }

        private DirectCall _Call;

        public DirectCall Call
        {
            // The getter is private, so other code can assign the call but only this window reads
            // it.
            private get { return _Call; }
            set { _Call = value; }
        }

        private string _RemoteInformation;

        public string RemoteInformation
        {
            get
            {
                return this._RemoteInformation;
            }

            set
            {
                // An unchanged value raises no notification; the same rule holds for
                // LocalInformation.
                if (value != this._RemoteInformation)
                {
                    this._RemoteInformation = value;
                    OnPropertyChanged("RemoteInformation");
                }
            }
        }

        private string _LocalInformation;

        public string LocalInformation
        {
            get
            {
                return this._LocalInformation;
            }

            set
            {
                if (value != this._LocalInformation)
                {
                    this._LocalInformation = value;
                    OnPropertyChanged("LocalInformation");
                }
            }
        }

        private void BtnAnswerClick(object sender, RoutedEventArgs e)
        {
            if(this.Call != null)
                CUCMCommandManager.AnswerCall(this.Call.Line.MAC, this.Call.Line.Number, this.Call.RemoteNumber, this.Call.ID,this.Call.Line.PartitionName);
        }

        private void BtnAnswerOpenClick(object sender, RoutedEventArgs e)
        {
            if (this.Call == null)
                return;
            
            CUCMCommandManager.AnswerCall(this.Call.Line.MAC, this.Call.Line.Number, this.Call.RemoteNumber, this.Call.ID, this.Call.Line.PartitionName);
            // After answering, the main window is restored from minimized and brought to the
            // front; the popup itself stays open.
            Application.Current.MainWindow.WindowState = WindowState.Normal;
            Application.Current.MainWindow.Activate();
        }

        private void LblRemoteInfoPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            // Clicking the remote information label brings the main window forward and closes the
            // popup without answering the call.
            Application.Current.MainWindow.WindowState = WindowState.Normal;
            Application.Current.MainWindow.Activate();
            this.Close();
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            SetWindowPosition();
            this.FontSize = ProfileConfigurationService.Current.Profile.FontSize;
            // These events are static, so their handlers keep a reference to this window until
            // OnClosed removes them.
            EventManagers.Classes.EventManager.ChangeFontSizeEvent += EventManager_ChangeFontSizeEvent;

            this.FontWeight = ProfileConfigurationService.Current.Profile.IsBoldFont ? FontWeights.Bold : FontWeights.Normal;
            EventManagers.Classes.EventManager.ChangeFontWeightEvent += EventManager_ChangeFontWeightEvent;
        }

        private void EventManager_ChangeFontSizeEvent(object obj, ChangeFontSizeEventArg args)
        {
            this.FontSize = args.FontSize;
        }

        private void EventManager_ChangeFontWeightEvent(object obj, ChangeFontWeightEventArg args)
        {
            this.FontWeight = args.IsBold ? FontWeights.Bold : FontWeights.Normal;
        }

        public void SetWindowPosition()
        {
            // Anchors the window to the bottom right corner of the work area. For example, with a
            // work area bottom of 1040 and a Height of 200, Top becomes 840.
            this.Top = SystemParameters.WorkArea.Bottom - this.Height;
            this.Left = SystemParameters.WorkArea.Right - this.Width;
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            EventManagers.Classes.EventManager.ChangeFontSizeEvent -= EventManager_ChangeFontSizeEvent;
            EventManagers.Classes.EventManager.ChangeFontWeightEvent -= EventManager_ChangeFontWeightEvent;
        }

        private string _LineColor;
        public string LineColor
        {
            get { return this._LineColor; }
            // Unlike the other properties, this setter notifies even when the value is the same.
            set
            {
                this._LineColor = value;
                OnPropertyChanged("LineColor");
            }
        }

        #endregion

        private void BtnTransferToVoiceMailClick(object sender, RoutedEventArgs e)
        {
            if (this.Call != null)
            {
                Logger.Log("->>>btnTransferToVoicemail", Logger.LEVEL.ALL);
                CUCMCommandManager.AnswerCall(this.Call.Line.MAC, this.Call.Line.Number, this.Call.RemoteNumber, this.Call.ID, this.Call.Line.PartitionName);
            }
            
            // Blocks the UI thread for one second between the answer and the transfer, and the
            // window does not respond during that time. The pause also happens when Call is null.
            System.Threading.Thread.Sleep(1000);
            
            if (this.Call == null)
                return;

            Logger.Log("->>>btnTransferToVoicemail2", Logger.LEVEL.ALL);
            
            if (!string.IsNullOrEmpty(ProfileConfigurationService.Current.Profile.VoicemailPrefix))
            {
                // The target is the voicemail prefix followed by the line's own number, for
                // example "*" and "1234" give "*1234", and dial rules are applied to it before the
                // transfer.
                string receiver = ProfileConfigurationService.Current.Profile.VoicemailPrefix + this.Call.Line.Number;
                receiver = DialRuleService.Current.ApplyDialRules(receiver);
                Logger.Log("->>>btnTransferToVoicemail3" + receiver, Logger.LEVEL.ALL);
                CUCMCommandManager.TransferCall(this.Call.Line.MAC, this.Call.Line.Number, this.Call.Number, receiver, this.Call.ID, this.Call.Line.Partition);
            }
            
            // The window closes even when no voicemail prefix is set, which leaves the call
            // answered but not transferred.
            this.Close();
        }

    }
}
