// Stands in for the undo/redo command types of Telerik UI for WPF (Telerik.Windows.Diagrams.Core): named commands that run, undo and redo delegates, grouped in composite commands.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telerik.Windows.Diagrams.Core
{
    public interface ICommand
    {
        string Name { get; set; }

        void Execute(object state = null);

        void Undo(object state = null);

        void Redo(object state = null);
    }

    public class UndoableDelegateCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Action<object> undo;

        public UndoableDelegateCommand(string name, Action<object> execute, Action<object> undo)
        {
            Name = name;
            this.execute = execute;
            this.undo = undo;
        }

        public UndoableDelegateCommand(string name, Action<object> execute, Action<object> undo, Predicate<object> canExecute)
            : this(name, execute, undo)
        {
            this.canExecute = canExecute;
        }

        private readonly Predicate<object> canExecute;

        public bool CanExecute(object state)
        {
            return canExecute == null || canExecute(state);
        }

        public string Name { get; set; }

        public virtual void Execute(object state = null)
        {
            execute?.Invoke(state);
        }

        public virtual void Undo(object state = null)
        {
            undo?.Invoke(state);
        }

        /// <summary>Redo runs the execute delegate again.</summary>
        public virtual void Redo(object state = null)
        {
            execute?.Invoke(state);
        }
    }

    /// <summary>Runs its commands in order; undo runs them in reverse order.</summary>
    public class CompositeCommand : UndoableDelegateCommand
    {
        private readonly List<ICommand> commands = new List<ICommand>();

        public CompositeCommand(string name, Action<object> execute, Action<object> undo, IEnumerable<ICommand> commands)
            : base(name, execute, undo)
        {
            if (commands != null)
            {
                this.commands.AddRange(commands);
            }
        }

        public IEnumerable<ICommand> Commands
        {
            get { return commands; }
        }

        public void AddCommand(ICommand command)
        {
            commands.Add(command);
        }

        public override void Execute(object state = null)
        {
            base.Execute(state);
            foreach (var command in commands.ToList())
            {
                command.Execute(state);
            }
        }

        public override void Undo(object state = null)
        {
            for (int i = commands.Count - 1; i >= 0; i--)
            {
                commands[i].Undo(state);
            }
            base.Undo(state);
        }

        public override void Redo(object state = null)
        {
            base.Redo(state);
            foreach (var command in commands.ToList())
            {
                command.Redo(state);
            }
        }
    }

    public enum ExecuteAction
    {
        Execute,
        Undo,
        Redo,
        ExecuteAction,
        UndoAction,
        RedoAction,
    }

    public class CommandEventArgs : EventArgs
    {
        public CommandEventArgs(ICommand command, ExecuteAction action)
        {
            Command = command;
            Action = action;
        }

        public ICommand Command { get; }

        public ExecuteAction Action { get; }
    }

    public interface IUndoRedoService
    {
        event EventHandler<CommandEventArgs> ActionExecuted;

        IEnumerable<ICommand> UndoStack { get; }

        IEnumerable<ICommand> RedoStack { get; }

        bool IsActive { get; }

        int RedoBufferSize { get; set; }

        int UndoBufferSize { get; set; }

        void ExecuteCommand(ICommand command, object state = null);

        bool CanRedo();

        bool CanUndo();

        void Redo();

        void Undo(object state = null);

        void Clear();

        void AddCommand(ICommand command);

        void RemoveCommand(ICommand command);
    }


}
