using System;
using System.Windows.Input;

namespace TwinCAT.Scope2.Tools.Dialogs.UnitDictionaryEditor
{
    /// <summary>
    /// This event handler supports the command mechanic of this control
    /// </summary>
    public class RelayCommand : ICommand
    {
        /// <summary>
        /// This delegate defines an action reference incl. method implementation
        /// </summary>
        private readonly Action<object> ExecuteAction;

        /// <summary>
        /// This delegate defines a predicate reference incl. its predicate implementation
        /// </summary>
        private readonly Predicate<object> CanExecuteAction;

        /// <summary>
        /// This constructor creates a new instance of a RelayCommand with a default CanExecute method implementing a default predicate like 'return true;'
        /// </summary>
        /// <param name="execute">execute the defined action</param>
        public RelayCommand(Action<object> execute) : this(execute, _ => true)
        {
        }

        /// <summary>
        /// This constructor creates a new instance of a RelayCommand incl. its execute method and its predicate
        /// </summary>
        /// <param name="action">action method to be executed</param>
        /// <param name="canExecute">predicate defining the boolean state of this RelayCommand</param>
        public RelayCommand(Action<object> action, Predicate<object> canExecute)
        {
            // Neither delegate is checked for null; a null one throws when CanExecute or Execute
            // is called.
            this.ExecuteAction = action;
            this.CanExecuteAction = canExecute;
        }

        /// <summary>
        /// This method invokes an internal predicate to verify, how the UI elements depending on this RelayCommand is enabled or not
        /// </summary>
        /// <param name="parameter">internal parameter passed automatically via invoking the predicate method</param>
        /// <returns>true, if the UI elements are to be enabled, false otherwise</returns>
        public bool CanExecute(object parameter)
        {
            // With the single-argument constructor this always returns true.
            return this.CanExecuteAction(parameter);
        }

        /// <summary>
        /// This event handler is used to verify the CanExecute parameter used to enable/disable RelayCommand related UI elements
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                // Handlers are forwarded to CommandManager.RequerySuggested, so WPF asks
                // CanExecute again after its own input events and no manual raise exists. The WPF
                // CommandManager keeps only weak references to these handlers, so a listener that
                // is not held elsewhere can stop getting notifications.
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        /// <summary>
        /// This method invokes the ExecuteAction to perform a predefined method when a UI elements was invoked
        /// </summary>
        /// <param name="parameter">some parameter (i.e. per default null) may be passed to the executed method</param>
        public void Execute(object parameter)
        {
            // The parameter goes to the action unchanged, with no CanExecute check here; WPF
            // command sources check it first, but a direct call does not.
            this.ExecuteAction(parameter);
        }
    }
}
