/*
 * Opens the shortcut-keys editor. Its view model is built from the "userShortCuts" application
 * setting and set as the DataContext. Closing is wired both ways: the window's Closed event
 * notifies the view model, and the view model's ClosingRequest closes the window. Key presses
 * previewed by the window are passed straight to the view model.
 */
namespace Sytanex.TORTEDOR.Desktop.Windows
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using Sytanex.TORTEDOR.Collections.Windows;
    using Sytanex.TORTEDOR.Desktop.Properties;

    /// <summary>
    /// Interaction logic for ShorcutKeysDialog.xaml
    /// </summary>
    public partial class ShorcutKeysDialog : BaseWindow
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ShorcutKeysDialog"/> class.
        /// </summary>
        public ShorcutKeysDialog()
        {
            this.InitializeComponent();

            var dataContext = new ShortcutKeysDialogDataContext(Settings.Default["userShortCuts"].ToString());
            // Closed is raised when the window closes for any reason, so the view model is
            // notified whether it or the user started the close.
            this.Closed += dataContext.OnPreferencesDialogClosed;
            dataContext.ClosingRequest += (sender, e) => { this.Close(); };
            this.DataContext = dataContext;
        }

        #endregion Constructors and Destructors

        #region Methods

        private void PreviewKeyDownEvt(object sender, KeyEventArgs e)
        {
            // The cast assumes DataContext is still the view model set in the constructor. Any
            // other object there throws InvalidCastException.
            var viewModel = (ShortcutKeysDialogDataContext)this.DataContext;
            viewModel.PreviewKeyDownEvt(sender, e);
        }

        #endregion Methods
    }
}
