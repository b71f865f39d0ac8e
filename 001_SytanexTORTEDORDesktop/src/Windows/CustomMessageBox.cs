/*
 * Shows modal message boxes through CustomMessageBoxWindow, with overloads that differ only in
 * which constructor arguments, owner and button captions they pass on. Each call builds a new
 * window, sets any owner and button text, then opens it with ShowDialog, which blocks until the
 * window closes, and finally returns the window's Result. All property assignments must come
 * before ShowDialog, because anything set after it returns would only change a window that is
 * already closed. The ShowOK overloads without a caption or OK text fill them from
 * ApplicationConfigurationService and LanguageService.
 */
using Sytanex.TORTEDOR.Services.Config;
using System.Windows;


namespace Sytanex.TORTEDOR.Desktop.Windows
{
    /// <summary>
    /// Holds no state of its own; each call creates a fresh window, so nothing carries over from
    /// one dialog to the next.
    /// </summary>
    public static class CustomMessageBox
    {
        #region Default MessageBox Methods
        /// <summary>
        /// Passes only the text, so the caption, buttons and icon are whatever the window's
        /// one-argument constructor chooses; no owner is set.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText);
            // Blocks the calling thread's message loop until the user closes the box; Result is
            // read only after that, when the choice is known.
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText, caption);
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        /// <summary>
        /// Same as the one-argument Show, but with an owner window, which must be assigned before
        /// ShowDialog because the call does not return until the dialog closes.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string messageBoxText)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText);
            messageBox.Owner = owner;
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText, caption);
            messageBox.Owner = owner;
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        /// <summary>
        /// The button set is passed through, but the button captions are left to the window, unlike
        /// the ShowOK, ShowOKCancel, ShowYesNo and ShowYesNoCancel families.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText, caption, button);
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText, caption, button, icon);
            messageBox.ShowDialog();
            return messageBox.Result;
        }
        #endregion

        #region ShowOK
        /// <summary>
        /// The caption comes from the configured application title and the OK caption from the
        /// current language, so callers only supply the message.
        /// </summary>
        public static MessageBoxResult ShowOK(string messageBoxText)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText, ApplicationConfigurationService.Current.AppTitle, MessageBoxButton.OK);
            messageBox.OkButtonText = LanguageService.Current.DialogOkButton;
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        public static MessageBoxResult ShowOK(string messageBoxText, string caption)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.OK);
            messageBox.OkButtonText = LanguageService.Current.DialogOkButton;
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        /// <summary>
        /// A caller-supplied OK caption replaces the localized DialogOkButton text used by the
        /// shorter overloads.
        /// </summary>
        public static MessageBoxResult ShowOK(string messageBoxText, string caption, string okButtonText)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.OK);
            messageBox.OkButtonText = okButtonText;
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        public static MessageBoxResult ShowOK(string messageBoxText, string caption, string okButtonText, MessageBoxImage icon)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.OK, icon);
            messageBox.OkButtonText = okButtonText;
            messageBox.ShowDialog();
            return messageBox.Result;
        }
        #endregion

        #region ShowOKCancel

        /// <summary>
        /// Only the OK and Cancel captions are set, matching MessageBoxButton.OKCancel; Yes and No
        /// captions are left untouched.
        /// </summary>
        public static MessageBoxResult ShowOKCancel(string messageBoxText, string caption, string okButtonText, string cancelButtonText)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.OKCancel);
            messageBox.OkButtonText = okButtonText;
            messageBox.CancelButtonText = cancelButtonText;
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        public static MessageBoxResult ShowOKCancel(string messageBoxText, string caption, string okButtonText, string cancelButtonText, MessageBoxImage icon)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.OKCancel, icon);
            messageBox.OkButtonText = okButtonText;
            messageBox.CancelButtonText = cancelButtonText;
            messageBox.ShowDialog();
            return messageBox.Result;
        }
        #endregion

        #region ShowYesNo
        /// <summary>
        /// Only the Yes and No captions are set, matching MessageBoxButton.YesNo.
        /// </summary>
        public static MessageBoxResult ShowYesNo(string messageBoxText, string caption, string yesButtonText, string noButtonText)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.YesNo);
            messageBox.YesButtonText = yesButtonText;
            messageBox.NoButtonText = noButtonText;
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        public static MessageBoxResult ShowYesNo(string messageBoxText, string caption, string yesButtonText, string noButtonText, MessageBoxImage icon)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.YesNo, icon);
            messageBox.YesButtonText = yesButtonText;
            messageBox.NoButtonText = noButtonText;
            messageBox.ShowDialog();
            return messageBox.Result;
        }
        #endregion

        #region ShowYesNoCancel
        /// <summary>
        /// Sets all three captions for MessageBoxButton.YesNoCancel; the icon-less overload leaves
        /// the icon to the window's constructor.
        /// </summary>
        public static MessageBoxResult ShowYesNoCancel(string messageBoxText, string caption, string yesButtonText, string noButtonText, string cancelButtonText)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.YesNoCancel);
            messageBox.YesButtonText = yesButtonText;
            messageBox.NoButtonText = noButtonText;
            messageBox.CancelButtonText = cancelButtonText;
            messageBox.ShowDialog();
            return messageBox.Result;
        }

        public static MessageBoxResult ShowYesNoCancel(string messageBoxText, string caption, string yesButtonText, string noButtonText, string cancelButtonText, MessageBoxImage icon)
        {
            CustomMessageBoxWindow messageBox = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.YesNoCancel, icon);
            messageBox.YesButtonText = yesButtonText;
            messageBox.NoButtonText = noButtonText;
            messageBox.CancelButtonText = cancelButtonText;
            messageBox.ShowDialog();
            return messageBox.Result;
        }
        #endregion
    }
}
