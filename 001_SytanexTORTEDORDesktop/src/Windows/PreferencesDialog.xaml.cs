/*
 * Builds a PreferencesDialogDataContext from the "DepartmentsUrl" setting, binds it as the
 * DataContext and wires it both ways: it is told when the window closes and can close the window
 * itself. After that, a background thread pushes the context's selected department index into the
 * combo box through the UI dispatcher, unless the index is -1.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Sytanex.TORTEDOR.Collections.Windows;
using Sytanex.TORTEDOR.Desktop.Windows;
using Sytanex.TORTEDOR.Desktop.Properties;

namespace Sytanex.TORTEDOR.Desktop.Windows
{
    /// <summary>
    /// Interaction logic for PreferencesDialog.xaml
    /// </summary>
    public partial class PreferencesDialog : BaseWindow
    {
        #region Fields

        /// <summary>
        /// The data context
        /// </summary>
        private readonly PreferencesDialogDataContext dataContext;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PreferencesDialog"/> class.
        /// </summary>
        public PreferencesDialog()
        {
            this.InitializeComponent();
            this.dataContext = new PreferencesDialogDataContext(Settings.Default["DepartmentsUrl"].ToString(), this);
            this.Closed += this.dataContext.OnPreferencesDialogClosed;
            // Raising ClosingRequest from the data context closes this dialog.
            this.dataContext.ClosingRequest += (sender, e) => Close();
            DataContext = this.dataContext;

            this.SetDepartment();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the department in combobox.
        /// </summary>
        public void SetDepartment()
        {
            // The second Thread argument, 10, is the maximum stack size.
            var t = new Thread(() =>
                {
                    Thread.Sleep(100);
                    if (this.dataContext.SelectedDepartmentIndex != -1)
                    {
                        // The combo box may only be changed on its own dispatcher thread, so the
                        // assignment is queued there; the lambda reads SelectedDepartmentIndex
                        // again when it runs.
                        this.cmbDepartments.Dispatcher.BeginInvoke(
                            new System.Action(
                                () => cmbDepartments.SelectedIndex = dataContext.SelectedDepartmentIndex),
                            DispatcherPriority.Normal);
                    }
                }, 10);
            // SetApartmentState must be called before Start, or it throws.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
        }

        #endregion
    }
}
