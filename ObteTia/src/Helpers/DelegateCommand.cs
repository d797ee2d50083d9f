using System;
using System.Windows.Input;

namespace ObteTia.Helpers
{
    /// <summary>
    /// A command that always runs its action with the command parameter as T
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> execute;

        /// <summary>
        /// Creates the command for the given action
        /// </summary>
        public DelegateCommand(Action<T> execute)
        {
            this.execute = execute;
        }

        /// <summary>
        /// Never raised: the command can always run
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        /// <summary>
        /// Always true
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Runs the action with the parameter; null gives T's default
        /// </summary>
        public void Execute(object parameter)
        {
            execute(parameter == null ? default(T) : (T)parameter);
        }
    }
}
