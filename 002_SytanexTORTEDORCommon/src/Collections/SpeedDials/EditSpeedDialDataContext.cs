using System.Linq;

namespace Sytanex.TORTEDOR.Collections.SpeedDials
{
    /// <summary>
    /// The dialog that edits a speed dial.
    /// </summary>
    public class EditSpeedDialDataContext : SpeedDialEntryDataContext
    {
        private string _displayName = string.Empty;

        public EditSpeedDialDataContext(string separator)
            : base(separator)
        {
        }

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        public void Search(string name, string number, string email)
        {
            Find(name, number, string.Empty, email);
        }

        /// <summary>
        /// Takes the partition of the first contact the last search found, its directory
        /// partition; the values entered stay the speed dial's until a contact is chosen.
        /// </summary>
        public void DisplayLastSearchEntry()
        {
            if (SearchResults.Any())
            {
                partition = SearchResults.First().Partition;
            }
        }
    }
}
