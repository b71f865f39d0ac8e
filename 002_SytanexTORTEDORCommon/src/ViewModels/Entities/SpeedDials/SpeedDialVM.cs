using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services.Exchange;
using Sytanex.TORTEDOR.Services.Note;

namespace Sytanex.TORTEDOR.ViewModels.Entities.SpeedDials
{
    /// <summary>
    /// A speed dial of a tab's list. The Column properties are what the list's columns show and
    /// sort by; their names are the columns' ids.
    /// </summary>
    public class SpeedDialVM : SpeedDial
    {
        private bool _isSelected;

        public SpeedDialVM(SpeedDial speedDial)
            : base(speedDial)
        {
        }

        /// <summary>
        /// Set while the entry is selected in the list.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public string ColumnName => DisplayName;

        public string ColumnNumber => Number;

        public string ColumnEmail => Email;

        public string ColumnDepartment => Department;

        /// <summary>
        /// The tab of the entry, which the search tab shows.
        /// </summary>
        public string ColumnSpeedDialGroup => Title;

        /// <summary>
        /// The note kept on the number.
        /// </summary>
        public string ColumnNotes => NotesService.Get(Number, NotesTypes.SpeedDial).Content;

        /// <summary>
        /// The Exchange presence of the e-mail address, as the directory shows it; null until it
        /// is read.
        /// </summary>
        public string ColumnExchange => ExchangeService.GetStatus(Email);

        internal void OnExchangeStatusChanged()
        {
            OnPropertyChanged(nameof(ColumnExchange));
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            switch (propertyName)
            {
                case nameof(DisplayName):
                    base.OnPropertyChanged(nameof(ColumnName));
                    break;
                case nameof(Number):
                    base.OnPropertyChanged(nameof(ColumnNumber));
                    base.OnPropertyChanged(nameof(ColumnNotes));
                    break;
                case nameof(Email):
                    base.OnPropertyChanged(nameof(ColumnEmail));
                    base.OnPropertyChanged(nameof(ColumnExchange));
                    break;
                case nameof(Department):
                    base.OnPropertyChanged(nameof(ColumnDepartment));
                    break;
                case nameof(Title):
                    base.OnPropertyChanged(nameof(ColumnSpeedDialGroup));
                    break;
            }
        }
    }
}
