using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sytanex.TORTEDOR.Desktop.Helpers;
using Sytanex.TORTEDOR.Desktop.UserControls;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.License;
using Sytanex.TORTEDOR.Services.Themes;
using Sytanex.Logging;
using Microsoft.Win32;
using System;
using System.Reflection;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop.Windows
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Window
    {
        /// <summary>
        /// The events are reached through the type name, so they are static. Each subscription
        /// keeps this window reachable until OnClosed removes it.
        /// </summary>
        public About()
        {
            this.InitializeComponent();
            DataContext = this;
            ResizeMode = ResizeMode.NoResize;
            Icon = GenericHelper.GetWinIcon();
            EventManager.ReloadLicenseInformation += ReloadLicenseInformationEvet;
            EventManager.ChangeThemeEvent += OnChangeThemeEvent;
            SetImageForTheme(ThemeService.Instance.CurrentTheme);
            Icon = GenericHelper.GetWinIcon();
            // A configured company name replaces the title text and forces a black foreground,
            // overriding whatever the XAML set.
            if (!string.IsNullOrEmpty(ApplicationConfigurationService.Current.Company_Name))
            {
                TitleLabel.Text = "Customer Operator";
                TitleLabel.Foreground=Brushes.Black;
            }
        }

        /// <summary>
        /// Only the dark theme value selects the dark image; any other name, including null or an
        /// unknown theme, falls back to the light image. Both are relative pack URIs into the
        /// ConsoleOperator assembly's resources.
        /// </summary>
        private void SetImageForTheme(string themeName)
        {
            if (themeName == UserControls.ThemeManager.VALUE_DARK)
            {
                this.topImageControl.Source = new BitmapImage(new Uri("/ConsoleOperator;component/Images/background_Dark_big.jpg", UriKind.Relative));
            }
            else
            {
                this.topImageControl.Source = new BitmapImage(new Uri("/ConsoleOperator;component/Images/background_big.jpg", UriKind.Relative));
            }
        }

        private void OnChangeThemeEvent(object sender, ChangeThemeEventArgs changeThemeEventArgs)
        {
            SetImageForTheme(changeThemeEventArgs.ThemeName);
        }

        private void ReloadLicenseInformationEvet(object sender, EventArgs e)
        {
            ReloadLicenseInformation();
        }

        /// <summary>
        /// Font settings are applied from the profile first and then subscribed to, so later
        /// profile changes keep the window in step. The Licence inlines are appended in display
        /// order.
        /// </summary>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            FontSize = ProfileConfigurationService.Current.Profile.FontSize;
            EventManager.ChangeFontSizeEvent += EventManager_ChangeFontSizeEvent;

            FontWeight = !ProfileConfigurationService.Current.Profile.IsBoldFont
                ? FontWeights.Normal
                : FontWeights.Bold;
            EventManager.ChangeFontWeightEvent += EventManager_ChangeFontWeightEvent;
            try
            {
                string siteUrl = ApplicationConfigurationService.Current.SiteUrlForUserGuide;
                Licence.Padding = new Thickness(10);
                Licence.Text = "Device Manager v." + Assembly.GetExecutingAssembly().GetName().Version + "\n" + GetLastLinkTime() + "\n\nCopyright © Sytanex " +
                               DateTime.Now.Year +
                               "\n\n";

                // new Uri throws on a null or non-absolute value. Control then jumps to the catch,
                // so the remaining links, the license text and the icon visibility are skipped.
                Hyperlink website = new Hyperlink(new Run(LanguageService.Current.AboutWebSite))
                {
                    NavigateUri = new Uri(siteUrl)
                };
                Licence.Inlines.Add(website);
                website.Click += Hyperlink_Click;

                Hyperlink userDocumentation = new Hyperlink(new Run(LanguageService.Current.AboutUserDocumentation))
                {
                    NavigateUri = new Uri(ApplicationConfigurationService.Current.AcoUserGuide)
                };
                Licence.Inlines.Add(userDocumentation);
                Licence.Inlines.Add("\n\n" + LanguageService.Current.PDFNeededToViewFile + "\n");
                userDocumentation.Click += Hyperlink_Click;

                Hyperlink mail = new Hyperlink(new Run(LanguageService.Current.AboutSendEmail))
                {
                    NavigateUri = new Uri(GetMailtoUrl())
                };
                Licence.Inlines.Add(mail);
                mail.Click += Hyperlink_Click;
               
                // A non-empty license key shows the info icon and hides the import icon. Hidden,
                // unlike Collapsed, keeps the layout space of the icon that is not shown.
                ReloadLicenseInformation();
                if (LicenseService.licenseKey.Length > 0)
                {
                    Import_24.Visibility = System.Windows.Visibility.Hidden;
                    Info_24.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                 
                    Import_24.Visibility = System.Windows.Visibility.Visible;
                    Info_24.Visibility = System.Windows.Visibility.Hidden;
                }               
            }
            catch (Exception exc)
            {
                // Only the stack trace is logged, at INFO level, and nothing is shown to the user.
                Logger.Log("ERROR: " + exc.StackTrace, Logger.LEVEL.INFO);
            }
        }

        private void EventManager_ChangeFontSizeEvent(object obj, ChangeFontSizeEventArg args)
        {
            FontSize = args.FontSize;
        }

        private void EventManager_ChangeFontWeightEvent(object obj, ChangeFontWeightEventArg args)
        {
            FontWeight = !args.IsBold ? FontWeights.Normal : FontWeights.Bold;
        }

        private void ReloadLicenseInformation()
        {
            // The text is replaced rather than appended, so repeated reload events do not stack
            // up.
            licenseLabel.Text = LicenseService.Current.GetLicenseInfo() + "\r";
        }

        /// <summary>
        /// Builds the mailto URI, filling fields in order. If a read throws, the fields not yet
        /// filled stay "", and a URI is still returned. For mail "a@x", cc "b@x", TrustedBy "T",
        /// version V and id H the result is "mailto:?to=a@x\nTrusted by: T\n\nVersion: V\nHardware
        /// Id: H&amp;cc=b@x". Registry.GetValue yields null when the key is absent, and that adds
        /// nothing to the concatenation.
        /// </summary>
        static string GetMailtoUrl()
        {
            var mail = "";
            var cc = "";
            var trustedBy = "";
            string hardwareId = "";

            try
            {
                mail = ApplicationConfigurationService.Current.ContactUsMail;
                cc = ApplicationConfigurationService.Current.ContactUsCCMail;
                trustedBy = "\nTrusted by: " + (string)(Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Sytanex\", "TrustedBy", "")) + "\n";
                hardwareId = string.Format(
                                 "\nVersion: {0}\nHardware Id: {1}",
                                 Assembly.GetExecutingAssembly().GetName().Version,
                                 LicenseService.Current.GetHardwareID());
            }
            catch (Exception e)
            {
                Logger.Log("ERROR: " + e.StackTrace, Logger.LEVEL.INFO);
            }

            string message = "mailto:?" +
                             "to=" + mail +
                             trustedBy +
                             hardwareId +
                             "&cc=" + cc;

            return message;
        }

        /// <summary>
        /// One handler serves all three links. Spaces become %20 before the shell launches the URI,
        /// and senders that are not a Hyperlink are ignored.
        /// </summary>
        static void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var hyperlink = sender as Hyperlink;
                if (hyperlink != null) System.Diagnostics.Process.Start(hyperlink.NavigateUri.ToString().Replace(" ", "%20"));
            }
            catch (Exception exc)
            {
                Logger.Log("ERROR: " + exc.StackTrace, Logger.LEVEL.INFO);
            }

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Button_Import(object sender, RoutedEventArgs e)
        {
            // The dialog blocks until closed and its result is not used here.
            var licenseForm = new LicenseForm().ShowDialog();
        }

        /// <summary>
        /// Reports the file creation time of ConsoleOperator.exe in the running process's
        /// directory. The invariant culture gives a month/day/year, 24-hour string. A missing file
        /// or any exception yields "", which leaves an empty line in the about text.
        /// </summary>
        private static string GetLastLinkTime()
        {
            try
            {
                var path = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName) + "\\ConsoleOperator.exe";
                if (System.IO.File.Exists(path))
                {
                    var localTime = System.IO.File.GetCreationTime(path);
                    var localtimeString = localTime.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    return string.Format("Release Time: {0}", localtimeString);
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Removes all four static subscriptions, including the two added in WindowLoaded.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            EventManager.ReloadLicenseInformation -= ReloadLicenseInformationEvet;
            EventManager.ChangeThemeEvent -= OnChangeThemeEvent;
            EventManager.ChangeFontSizeEvent -= EventManager_ChangeFontSizeEvent;
            EventManager.ChangeFontWeightEvent -= EventManager_ChangeFontWeightEvent;
        }
    }
}
