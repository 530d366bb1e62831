using System;
using System.Windows.Input;

namespace TwinCAT.Measurement.ControlBaseModels
{
    /// <summary>
    /// A command running an action; CanExecute asks the predicate (always true without one).
    /// WPF asks again after its input events (CommandManager); RaiseCanExecuteChanged asks at once.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;
        private EventHandler canExecuteChanged;

        public RelayCommand(Action<object> action, Predicate<object> canExecute = null)
        {
            this.execute = action ?? throw new ArgumentNullException(nameof(action));
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                canExecuteChanged += value;
                RequerySuggested(value, true);
            }
            remove
            {
                canExecuteChanged -= value;
                RequerySuggested(value, false);
            }
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
                execute(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only a WPF view subscribes; the WPF command manager is touched only then.
        /// </summary>
        private static void RequerySuggested(EventHandler handler, bool add)
        {
            if (add)
                CommandManager.RequerySuggested += handler;
            else
                CommandManager.RequerySuggested -= handler;
        }
    }
}
