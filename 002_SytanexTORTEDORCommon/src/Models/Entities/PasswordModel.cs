using System.ComponentModel;

namespace Sytanex.TORTEDOR.Models.Entities
{
    /// <summary>
    /// A new password typed twice: complete once it is not empty and both entries are the same
    /// (an ordinal, case-sensitive comparison).
    /// </summary>
    public class PasswordModel : INotifyPropertyChanged
    {
        private string _password;
        private string _confirmPassword;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                OnEntryChanged();
            }
        }

        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            set
            {
                _confirmPassword = value;
                OnEntryChanged();
            }
        }

        public bool IsComplete
        {
            get { return !string.IsNullOrEmpty(_password) && string.Equals(_password, _confirmPassword); }
        }

        private void OnEntryChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsComplete)));
        }
    }
}
