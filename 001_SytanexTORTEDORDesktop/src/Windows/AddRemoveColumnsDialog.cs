/*
 * Dialog window that can take a data context, bind to it, and close itself whenever that context
 * raises ClosingRequest.
 */
using System.Windows.Markup;
using Sytanex.TORTEDOR.Collections.Shared;
using Sytanex.TORTEDOR.ViewModels;

namespace Sytanex.TORTEDOR.Desktop.Windows
{
	public partial class AddRemoveColumnsDialog : BaseWindow, IComponentConnector
	{
		public AddRemoveColumnsDialog()
		{
			InitializeComponent();
		}

		public AddRemoveColumnsDialog(AddRemoveColumnsDialogDataContext dataContext)
		{
			InitializeComponent();
			base.DataContext = dataContext;
			// The context closes the window through this event without holding a window reference;
			// the parameterless constructor sets up no such handler.
			dataContext.ClosingRequest += delegate
			{
				Close();
			};
		}
	}
}
