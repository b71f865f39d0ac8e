using System.Collections.Generic;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Services.Config;

namespace Sytanex.TORTEDOR.Collections.Shared
{
    /// <summary>
    /// The column chooser of the speed-dial lists. OK also keeps the choice in the layout.
    /// </summary>
    public class AddRemoveColumnsDialogSpeedDialDataContext : AddRemoveColumnsDialogDataContext
    {
        public AddRemoveColumnsDialogSpeedDialDataContext(List<GridViewColumnInfo> columns)
            : base(columns)
        {
        }

        protected override void Applied()
        {
            LayoutService.Instance.SaveLayout();
            EventManager.UpdateSpeedDialGrid();
        }
    }
}
