using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Models.Entities.Directories;
using Sytanex.TORTEDOR.Services.Config;

namespace Sytanex.TORTEDOR.Collections.SpeedDials
{
    /// <summary>
    /// What the add and edit dialogs of a speed dial share: the values entered, and the contacts of
    /// the directory found for them, one of which the operator may take instead.
    /// </summary>
    public abstract class SpeedDialEntryDataContext : INotifyPropertyChanged
    {
        private readonly string _separator;
        private string _name = string.Empty;
        private string _number = string.Empty;
        private string _email = string.Empty;
        private string _department = string.Empty;

        /// <param name="separator">Joins the numbers of a contact that has several.</param>
        protected SpeedDialEntryDataContext(string separator)
        {
            _separator = separator;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public string Number
        {
            get { return _number; }
            set
            {
                _number = value;
                OnPropertyChanged(nameof(Number));
            }
        }

        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        public string Department
        {
            get { return _department; }
            set
            {
                _department = value;
                OnPropertyChanged(nameof(Department));
            }
        }

        /// <summary>
        /// The partition of the contact taken; null while none was.
        /// </summary>
        public Partition partition { get; protected set; }

        /// <summary>
        /// The contacts the last search found.
        /// </summary>
        public ObservableCollection<DirectoryEntity> SearchResults { get; } = new ObservableCollection<DirectoryEntity>();

        /// <summary>
        /// Takes the selected contact's values.
        /// </summary>
        public void SetDefault(DirectoryEntity entity)
        {
            Take(entity);
        }

        /// <summary>
        /// Takes the clicked contact's values, also when it was already selected.
        /// </summary>
        public void SetLastClickedObject(DirectoryEntity entity)
        {
            Take(entity);
        }

        /// <summary>
        /// Looks the values that are not empty up in the directory as its search does: the
        /// contacts whose name holds the name, whose numbers hold the number and whose address
        /// holds the e-mail, of the department.
        /// </summary>
        protected void Find(string name, string number, string department, string email)
        {
            SearchResults.Clear();
            var directory = ProfileConfigurationService.Current.Profile.DirectoryService;
            if (directory == null || new[] { name, number, department, email }.All(string.IsNullOrEmpty))
            {
                return;
            }
            foreach (DirectoryEntity entity in directory.Search(name, department).Intersect(directory.Search(number, department))
                .Where(e => string.IsNullOrEmpty(email) || (e.Mail ?? string.Empty).IndexOf(email.Trim(), StringComparison.OrdinalIgnoreCase) >= 0))
            {
                SearchResults.Add(entity);
            }
        }

        /// <summary>
        /// The contact's values become the entered ones; of several numbers the first.
        /// </summary>
        protected void Take(DirectoryEntity entity)
        {
            Name = string.Join(" ", new[] { entity.FirstName, entity.LastName }.Where(n => !string.IsNullOrEmpty(n)));
            Number = (entity.Number ?? string.Empty).Split(new[] { _separator }, StringSplitOptions.None)[0].Trim();
            Email = entity.Mail;
            Department = entity.Department;
            partition = entity.Partition;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
