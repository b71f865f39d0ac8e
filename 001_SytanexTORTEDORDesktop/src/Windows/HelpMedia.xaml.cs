/*
 * Shows the configured training video in an embedded browser, or a localized status message when
 * no usable video address is configured. The constructor first sets the default icon.
 * SetMediaForShowing then replaces it with the configured application logo when one is set; any
 * failure while loading the logo is logged, and the default icon stays. The browser control is
 * disposed when it unloads, and between load and close the window tracks the profile's font size
 * and weight through static events.
 */
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.Logging;
using System;
using System.Windows;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop.Windows
{
    /// <summary>
    /// Interaction logic for HelpMedia.xaml
    /// </summary>
    public partial class HelpMedia
    {
        public HelpMedia()
        {
            InitializeComponent();
            Icon = GenericHelper.GetWinIcon();
            SetMediaForShowing();
        }

        private void SetMediaForShowing()
        {
            try
            {
                var appLogo = ApplicationConfigurationService.Current.AppLogo;
                if (!string.IsNullOrEmpty(appLogo))
                {
                    // RelativeOrAbsolute accepts either a path relative to the application or a
                    // full address. BitmapFrame.Create throws if the image cannot be found or
                    // decoded, and the catch below handles that case.
                    var appLogoUri = new Uri(appLogo, UriKind.RelativeOrAbsolute);
                    Icon = System.Windows.Media.Imaging.BitmapFrame.Create(appLogoUri);
                }
            }
            catch (Exception e)
            {
                // Only the message is logged, and execution continues to the video setup, so a bad
                // logo does not stop the help content from showing.
                Logger.Log("Icon setup error: " + e.Message, Logger.LEVEL.Error);

            }
            var trainingVideo = ApplicationConfigurationService.Current.TrainingVideo;
            // Only an absolute address is played; an empty, relative or malformed value shows the
            // window's own text instead.
            Uri trainingVideoUri;
            if (Uri.TryCreate(trainingVideo, UriKind.Absolute, out trainingVideoUri))
            {
                wbMain.Visibility = Visibility.Visible;
                wbMain.Navigate(trainingVideoUri);
            }
            else
            {
                wbMain.Visibility = Visibility.Collapsed;
                tbStatusInfo.Text = LanguageService.Current.HelpMediaInitView;
                tbStatusInfo.Visibility = Visibility.Visible;
            }
        }

        private void WbMainUnloaded(object sender, RoutedEventArgs e)
        {
            // Releases the browser control's underlying resources once it leaves the visual tree.
            wbMain.Dispose();
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            FontSize = ProfileConfigurationService.Current.Profile.FontSize;
            // Static subscriptions keep the window reachable until OnClosed removes them.
            EventManager.ChangeFontSizeEvent += EventManager_ChangeFontSizeEvent;
            FontWeight = ProfileConfigurationService.Current.Profile.IsBoldFont ? FontWeights.Bold : FontWeights.Normal;
            EventManager.ChangeFontWeightEvent += EventManager_ChangeFontWeightEvent;
        }

        private void EventManager_ChangeFontSizeEvent(object obj, ChangeFontSizeEventArg args)
        {
            FontSize = args.FontSize;
        }

        private void EventManager_ChangeFontWeightEvent(object obj, ChangeFontWeightEventArg args)
        {
            FontWeight = args.IsBold ? FontWeights.Bold : FontWeights.Normal;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            EventManager.ChangeFontSizeEvent -= EventManager_ChangeFontSizeEvent;
            EventManager.ChangeFontWeightEvent -= EventManager_ChangeFontWeightEvent;
        }
    }
}
