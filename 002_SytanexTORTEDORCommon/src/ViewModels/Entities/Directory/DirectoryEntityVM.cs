using System.ComponentModel;
using Sytanex.TORTEDOR.Models.Entities.Directories;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services.Exchange;
using Sytanex.TORTEDOR.Services.Note;

namespace Sytanex.TORTEDOR.ViewModels.Entities.Directory
{
    /// <summary>
    /// A contact as the directory list shows it and drags it: with its note and its Exchange
    /// presence.
    /// </summary>
    public class DirectoryEntityVM : DirectoryEntity, INotifyPropertyChanged
    {
        public DirectoryEntityVM(DirectoryEntity entity)
        {
            FirstName = entity.FirstName;
            LastName = entity.LastName;
            Title = entity.Title;
            Department = entity.Department;
            Mail = entity.Mail;
            PhoneNBR = entity.PhoneNBR;
            MobileNBR = entity.MobileNBR;
            HomeNBR = entity.HomeNBR;
            ManagerId = entity.ManagerId;
            PartitionName = entity.PartitionName;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string MainNumber
        {
            get { return Number; }
        }

        /// <summary>
        /// The text of the contact's note; empty without one.
        /// </summary>
        public string Note
        {
            get { return NotesService.Get(Number, NotesTypes.Standard).Content; }
        }

        /// <summary>
        /// The free/busy state of the contact's mailbox; null until it is read.
        /// </summary>
        public string ExchangeStatus
        {
            get { return ExchangeService.GetStatus(Mail); }
        }

        internal void OnExchangeStatusChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ExchangeStatus)));
        }
    }
}
