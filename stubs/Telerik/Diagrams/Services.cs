// Stands in for the diagram service registry and the default undo/redo service of Telerik UI for WPF (Telerik.Windows.Diagrams.Core): services are kept by interface type.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telerik.Windows.Diagrams.Core
{
    public interface IGraphServiceLocator
    {
        T GetService<T>() where T : class;

        void Register<T>(T service) where T : class;

        IHitTestService HitTestService { get; }

        IManipulationPointService ManipulationPointService { get; }

        IUndoRedoService UndoRedoService { get; }

        ISelectionService<IDiagramItem> SelectionService { get; }

        ISnappingService SnappingService { get; }

        IResizingService ResizingService { get; }
    }

    public interface IResizingService
    {
        bool IsResizing { get; }
    }

    public class GraphServiceLocator : IGraphServiceLocator
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public IHitTestService HitTestService
        {
            get { return GetService<IHitTestService>(); }
        }

        public IManipulationPointService ManipulationPointService
        {
            get { return GetService<IManipulationPointService>(); }
        }

        public IUndoRedoService UndoRedoService
        {
            get { return GetService<IUndoRedoService>(); }
        }

        public ISelectionService<IDiagramItem> SelectionService
        {
            get { return GetService<ISelectionService<IDiagramItem>>(); }
        }

        public ISnappingService SnappingService
        {
            get { return GetService<ISnappingService>(); }
        }

        public IResizingService ResizingService
        {
            get { return GetService<IResizingService>(); }
        }

        public T GetService<T>() where T : class
        {
            return services.TryGetValue(typeof(T), out var service) ? (T)service : null;
        }

        /// <summary>Registers the service under T and, when T is a class type, under each interface it implements.</summary>
        public void Register<T>(T service) where T : class
        {
            services[typeof(T)] = service;
            if (service != null && !typeof(T).IsInterface)
            {
                foreach (var type in service.GetType().GetInterfaces())
                {
                    services[type] = service;
                }
            }
        }
    }

    /// <summary>Runs commands and keeps undo and redo stacks of at most the given sizes.</summary>
    public class UndoRedoService : IUndoRedoService
    {
        private readonly LinkedList<ICommand> undo = new LinkedList<ICommand>();
        private readonly LinkedList<ICommand> redo = new LinkedList<ICommand>();

        public event EventHandler<CommandEventArgs> ActionExecuted;

        public IEnumerable<ICommand> UndoStack
        {
            get { return undo; }
        }

        public IEnumerable<ICommand> RedoStack
        {
            get { return redo; }
        }

        public bool IsActive { get; private set; }

        public int RedoBufferSize { get; set; } = 100;

        public int UndoBufferSize { get; set; } = 100;

        public void ExecuteCommand(ICommand command, object state = null)
        {
            command.Execute(state);
            AddCommand(command);
            ActionExecuted?.Invoke(this, new CommandEventArgs(command, ExecuteAction.Execute));
        }

        public bool CanRedo()
        {
            return redo.Count > 0;
        }

        public bool CanUndo()
        {
            return undo.Count > 0;
        }

        public void Redo()
        {
            if (!CanRedo())
            {
                return;
            }
            var command = redo.First.Value;
            redo.RemoveFirst();
            IsActive = true;
            try
            {
                command.Redo();
            }
            finally
            {
                IsActive = false;
            }
            Push(undo, command, UndoBufferSize);
            ActionExecuted?.Invoke(this, new CommandEventArgs(command, ExecuteAction.Redo));
        }

        public void Undo(object state = null)
        {
            if (!CanUndo())
            {
                return;
            }
            var command = undo.First.Value;
            undo.RemoveFirst();
            IsActive = true;
            try
            {
                command.Undo(state);
            }
            finally
            {
                IsActive = false;
            }
            Push(redo, command, RedoBufferSize);
            ActionExecuted?.Invoke(this, new CommandEventArgs(command, ExecuteAction.Undo));
        }

        public void Clear()
        {
            undo.Clear();
            redo.Clear();
        }

        public void AddCommand(ICommand command)
        {
            Push(undo, command, UndoBufferSize);
            redo.Clear();
        }

        public void RemoveCommand(ICommand command)
        {
            undo.Remove(command);
            redo.Remove(command);
        }

        private static void Push(LinkedList<ICommand> stack, ICommand command, int size)
        {
            if (size <= 0)
            {
                return;
            }
            stack.AddFirst(command);
            while (stack.Count > size)
            {
                stack.RemoveLast();
            }
        }
    }
}
