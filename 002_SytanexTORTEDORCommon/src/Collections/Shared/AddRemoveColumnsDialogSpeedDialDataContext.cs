using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Services.Config;

namespace Sytanex.TORTEDOR.Collections.Shared
{
    /// <summary>
    /// The columns of the speed-dial lists, each shown or hidden by the operator. OK keeps the
    /// choice in the layout and has the lists build their columns again.
    /// </summary>
    public class AddRemoveColumnsDialogSpeedDialDataContext
    {
        private readonly List<GridViewColumnInfo> _columns;

        public AddRemoveColumnsDialogSpeedDialDataContext(List<GridViewColumnInfo> columns)
        {
            _columns = columns;
            // Copies, so Cancel leaves the layout as it was.
            Columns = columns.OrderBy(c => c.DisplayIndex)
                .Select(c => new GridViewColumnInfo { ColumnId = c.ColumnId, Name = c.Name, IsVisible = c.IsVisible })
                .ToList();
            OkCommand = new RelayCommand(Ok);
            CancelCommand = new RelayCommand(() => ClosingRequest?.Invoke(this, EventArgs.Empty));
        }

        public event EventHandler ClosingRequest;

        public List<GridViewColumnInfo> Columns { get; }

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        private void Ok()
        {
            foreach (GridViewColumnInfo column in Columns)
            {
                _columns.First(c => c.ColumnId == column.ColumnId).IsVisible = column.IsVisible;
            }
            LayoutService.Instance.SaveLayout();
            EventManager.UpdateSpeedDialGrid();
            ClosingRequest?.Invoke(this, EventArgs.Empty);
        }
    }
}
