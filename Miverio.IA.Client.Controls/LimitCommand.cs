/*
 * Wraps an action as an ICommand that ignores repeat executions within two seconds, tracked in one
 * static MemoryCache shared by all instances. CanExecute defers to the optional predicate and
 * returns true when none was given.
 */
using System;
using System.Runtime.Caching;
using System.Windows.Input;

namespace Miverio.IA.Client.Controls
{
    public class LimitCommand : ICommand
    {
        private Action<object> ExecuteAction;
        private Predicate<object> CanExecuteAction;

        static ObjectCache m_defaultObjectCache = new MemoryCache("CommandCache");

        public LimitCommand(Action<object> execute)
        {
            this.ExecuteAction = execute;
        }

        public LimitCommand(Action<object> execute, Predicate<object> canExecute)
        {
            this.ExecuteAction = execute;
            this.CanExecuteAction = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return (this.CanExecuteAction == null) || (this.CanExecuteAction(parameter));
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // The cache key is the hash code of the action's method, so every LimitCommand
            // wrapping the same method shares one window: a run at 0 s goes ahead, a call at 1 s
            // is ignored, and a call at 2.5 s runs again.
            object objCache = m_defaultObjectCache.Get(ExecuteAction.Method.GetHashCode().ToString());
            if (objCache != null)
            {
                return;
            }

            // The entry is stored before the action runs, so even an action that throws blocks
            // repeats until the two seconds pass.
            m_defaultObjectCache.Set(ExecuteAction.Method.GetHashCode().ToString(), true, DateTimeOffset.Now.AddSeconds(2));
            this.ExecuteAction(parameter);

        }
    }
}
