using System;
using System.Windows.Input;

namespace Sytanex.TORTEDOR.Collections.Shared
{
    /// <summary>
    /// A command that runs an action. CanExecute asks canExecute; every command asks again after
    /// Requery.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private static event EventHandler Requeried;

        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { Requeried += value; }
            remove { Requeried -= value; }
        }

        /// <summary>
        /// Has the commands ask CanExecute again.
        /// </summary>
        public static void Requery()
        {
            Requeried?.Invoke(null, EventArgs.Empty);
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }
}
