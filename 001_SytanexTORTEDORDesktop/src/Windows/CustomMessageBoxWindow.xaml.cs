/*
 * Builds a modal message box from a message, caption, MessageBoxButton set and MessageBoxImage,
 * and records which button closed it. The shorter constructors chain down to the full one,
 * defaulting to an empty caption, an OK button and no icon. Each button's click handler goes
 * through the private Close overload, which stores the matching MessageBoxResult and then closes
 * the window.
 */
using System.Drawing;
using System.Windows;

namespace Sytanex.TORTEDOR.Desktop.Windows
{
    /// <summary>
    /// The modal message box CustomMessageBox shows: message, caption, icon and the buttons of a
    /// MessageBoxButton set, whose texts can be changed before ShowDialog. Result is the button
    /// clicked (None when the box is closed otherwise).
    /// </summary>
    public partial class CustomMessageBoxWindow : Window
    {
        public CustomMessageBoxWindow(string message)
            : this(message, string.Empty)
        {
        }

        public CustomMessageBoxWindow(string message, string caption)
            : this(message, caption, MessageBoxButton.OK)
        {
        }

        public CustomMessageBoxWindow(string message, string caption, MessageBoxButton button)
            : this(message, caption, button, MessageBoxImage.None)
        {
        }

        public CustomMessageBoxWindow(string message, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            InitializeComponent();
            Icon = GenericHelper.GetWinIcon();
            Title = caption;
            txtMessage.Text = message;

            // Example: OKCancel shows OK and Cancel with OK as default; YesNoCancel shows Yes, No
            // and Cancel with Yes as default; YesNo shows only Yes and No.
            btnOk.Visibility = button == MessageBoxButton.OK || button == MessageBoxButton.OKCancel ? Visibility.Visible : Visibility.Collapsed;
            btnYes.Visibility = button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel ? Visibility.Visible : Visibility.Collapsed;
            btnNo.Visibility = btnYes.Visibility;
            btnCancel.Visibility = button == MessageBoxButton.OKCancel || button == MessageBoxButton.YesNoCancel ? Visibility.Visible : Visibility.Collapsed;
            (button == MessageBoxButton.OK || button == MessageBoxButton.OKCancel ? btnOk : btnYes).IsDefault = true;

            // Only the four images GetIcon maps get a picture; for None or any other value,
            // imgIcon's source and visibility are left as they were.
            var icon = GetIcon(image);
            if (icon != null)
            {
                imgIcon.Source = icon.ToImageSource();
                imgIcon.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// It is set just before the window closes, so read it after ShowDialog returns.
        /// </summary>
        public MessageBoxResult Result { get; private set; }

        /// <summary>
        /// This is write-only: the text replaces the button's content and cannot be read back, and
        /// it shows only on a button the chosen set makes visible.
        /// </summary>
        public string OkButtonText
        {
            set { btnOk.Content = value; }
        }

        public string CancelButtonText
        {
            set { btnCancel.Content = value; }
        }

        public string YesButtonText
        {
            set { btnYes.Content = value; }
        }

        public string NoButtonText
        {
            set { btnNo.Content = value; }
        }

        private static Icon GetIcon(MessageBoxImage image)
        {
            // Hand, Question, Exclamation and Asterisk share their values with Stop/Error,
            // Warning and Information.
            switch (image)
            {
                case MessageBoxImage.Error:
                    return SystemIcons.Error;
                case MessageBoxImage.Question:
                    return SystemIcons.Question;
                case MessageBoxImage.Warning:
                    return SystemIcons.Warning;
                case MessageBoxImage.Information:
                    return SystemIcons.Information;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The result is stored before closing so it is already there when ShowDialog returns; the
        /// parameterless Close called here is Window.Close.
        /// </summary>
        private void Close(MessageBoxResult result)
        {
            Result = result;
            Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Close(MessageBoxResult.OK);
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            Close(MessageBoxResult.Yes);
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            Close(MessageBoxResult.No);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close(MessageBoxResult.Cancel);
        }
    }
}
