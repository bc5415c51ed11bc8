/*
 * Wraps delegates as an ICommand so views can bind to actions. Execute calls the stored action.
 * CanExecute asks the predicate, or allows execution when none was given. Bound controls re-query
 * CanExecute only after RaiseCanExecuteChanged is called.
 */
using System;
using System.Windows.Input;

namespace Miverio.IA.Client.Controls
{
    public class HCommand : ICommand
    {
        private Action<object> ExecuteAction;
        private Predicate<object> CanExecuteAction;

        public HCommand(Action<object> execute)
        {
            ExecuteAction = execute;
        }

        public HCommand(Action<object> execute, Predicate<object> canExecute)
        {
            ExecuteAction = execute;
            CanExecuteAction = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // A missing predicate means the command is always enabled.
            return CanExecuteAction == null || CanExecuteAction(parameter);
        }

        public event EventHandler CanExecuteChanged;//此代码不能删除，否则UI上command的命令将不会起作用

        public void Execute(object parameter)
        {
            ExecuteAction(parameter);
        }
        protected virtual void OnCanExecuteChanged()
        {
            // Invoking the captured handler with ?. does nothing when no control has subscribed.
            var handler = CanExecuteChanged;

            handler?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseCanExecuteChanged()
        {
            OnCanExecuteChanged();
        }
    }
}
