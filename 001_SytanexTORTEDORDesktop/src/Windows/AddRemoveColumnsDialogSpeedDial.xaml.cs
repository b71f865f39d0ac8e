using Sytanex.TORTEDOR.ViewModels;
using System.Windows.Controls;

namespace Sytanex.TORTEDOR.Desktop.Windows
{
    /// <summary>
    /// Using for Speedial/grid table for adding/removing columns
    /// </summary>
    public partial class AddRemoveColumnsDialogSpeedDial : BaseWindow
    {
        /// <summary>
        /// Overloaded constructor. Initialized dialog window component, assigns data context.
        /// </summary>
        /// <param name="dataContext">Data context to be used for Speedial window.</param>
        public AddRemoveColumnsDialogSpeedDial(Collections.Shared.AddRemoveColumnsDialogSpeedDialDataContext dataContext)
        {
            InitializeComponent();
            DataContext = dataContext;
            // The settings object drives closing: whenever it raises ClosingRequest, this window
            // closes.
            dataContext.ClosingRequest += (sender, e) => { Close(); };
        }

        /// <summary>
        /// Basic constructor, initializes only dialog window component.
        /// </summary>
        public AddRemoveColumnsDialogSpeedDial()
        {
            // No data context is set and no closing request is wired, so this instance never
            // closes itself on request.
            InitializeComponent();
        }

    }
}
