using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.Models.Entities;

namespace Sytanex.TORTEDOR.Collections.Shared
{
    /// <summary>
    /// A grid's column chooser, here the directory grid's: the saved columns in their order, each
    /// shown or hidden. OK keeps the choice (the order stays) and has the grid build its columns
    /// again.
    /// </summary>
    public class AddRemoveColumnsDialogDataContext
    {
        private readonly List<GridViewColumnInfo> _columns;

        public AddRemoveColumnsDialogDataContext(List<GridViewColumnInfo> columns)
        {
            _columns = columns;
            Columns = columns.OrderBy(c => c.DisplayIndex)
                .Select(c => new GridViewColumnInfo { ColumnId = c.ColumnId, Name = c.Name, DisplayIndex = c.DisplayIndex, IsVisible = c.IsVisible })
                .ToList();
            OkCommand = new RelayCommand(Apply);
            CancelCommand = new RelayCommand(Close);
        }

        public event EventHandler ClosingRequest;

        /// <summary>
        /// Copies of the columns, whose visibility the dialog changes until OK.
        /// </summary>
        public List<GridViewColumnInfo> Columns { get; }

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        private void Apply()
        {
            foreach (var column in Columns)
            {
                _columns.First(c => c.ColumnId == column.ColumnId).IsVisible = column.IsVisible;
            }
            Applied();
            Close();
        }

        /// <summary>After OK: the grid builds its columns again.</summary>
        protected virtual void Applied()
        {
            EventManager.UpdateDirectoryGrid();
        }

        private void Close()
        {
            ClosingRequest?.Invoke(this, EventArgs.Empty);
        }
    }
}
