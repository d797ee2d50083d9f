using System;
using System.Windows.Input;

namespace ObteTia.Helpers
{
    /// <summary>
    /// A command whose action runs only while its predicate accepts the command parameter
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;

        /// <summary>
        /// Creates the command for the given action and predicate
        /// </summary>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Raised when WPF asks the commands to be checked again
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Asks the predicate
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(parameter);
        }

        /// <summary>
        /// Runs the action
        /// </summary>
        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }
}
