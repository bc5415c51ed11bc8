using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 重写进销存
    /// </summary>
    public class HUndoRedoService :  IUndoRedoService
    {
        /// <summary>
        /// 事务
        /// </summary>
        public UndoRedoTransactionScope TransactionScope
        {
            get;
            set;
        }
        /// <summary>
        /// 是否存在撤销，重做
        /// </summary>
        public bool IsUndoRedoChanged
        {
            get;
            set;
        }

        /// <summary>
        /// 允许进销存的操作者
        /// </summary>
        private static HashSet<string> allowOperater;

        /// <summary>
        /// 允许的操作者(默认空：所有操作者，不进销存)
        /// </summary>
        public static HashSet<string> AllowOperater
        {
            get
            {
                if (allowOperater == null)
                {
                    allowOperater = new HashSet<string>();
                }
                return allowOperater;
            }
            set
            {
                allowOperater = value;
            }
        }



        #region 重写方法

        /// <summary>
        /// 总得操作动作
        /// </summary>
        public virtual void ExecuteCommand(ICommand command, object state = null)
        {
            var DelegateCommand = command as UndoableDelegateCommand;
            if (DelegateCommand != null)
            {
                //没有名称的，不进销存
                if (!AllowOperater.Contains(DelegateCommand.Name) || (TransactionScope != null && TransactionScope.Name == IgnoreName))
                {
                    DelegateCommand.Execute(state);
                    return;
                }
                //存在事务的情况
                if (TransactionScope != null && TransactionScope.CanAddCommand)
                {
                    TransactionScope.AddCommand(DelegateCommand);
                    DelegateCommand.Execute(state);
                }
                else
                {
                    command.Execute(state);

                    // Commands run while an undo or redo is executing are not recorded, which
                    // keeps the stacks from being rebuilt by the replay itself.
                    if (!IsActive)
                    {
                        //进销存
                        this.ProcessCommand(command);
                    }
                }
                // Set only for UndoableDelegateCommand; other command types are executed without
                // being recorded.
                IsUndoRedoChanged = true;
            }
            else if (command != null)
            {
                command.Execute(state);
            }

        }

        /// <summary>
        /// 开始事务
        /// </summary>
        public UndoRedoTransactionScope BeginTransaction(string name = "")
        {
            // Nested BeginTransaction calls reuse the open scope and raise its count, so only the
            // outermost commit ends it.
            if (TransactionScope != null)
            {
                TransactionScope.TransactionScopeCount++;
                return TransactionScope;
            }
            TransactionScope = new UndoRedoTransactionScope(name);
            TransactionScope.CommitEvent = () =>
              {
                  if (TransactionScope == null)
                  {
                      return;
                  }

                  // Each commit lowers the count; two nested begins need two commits before the
                  // composite is recorded.
                  if (TransactionScope.TransactionScopeCount > 0)
                  {
                      TransactionScope.TransactionScopeCount--;
                  }

                  if (TransactionScope.TransactionScopeCount == 0)
                  {
                      var command = TransactionScope.GetCommand();
                      // The scope is cleared before recording so the next BeginTransaction starts
                      // a fresh scope.
                      TransactionScope = null;

                      // An empty transaction leaves both stacks untouched, so the redo stack
                      // survives it.
                      if (command.Commands.Any())
                      {
                          this.ProcessCommand(command);
                      }
                  }
              };
            return TransactionScope;
        }
        /// <summary>
        /// 提交事务
        /// </summary>
        public void Commit()
        {
            if (TransactionScope != null)
            {
                TransactionScope.Dispose();
            }
        }

        /// <summary>
        /// 忽略事务(优先级高，相当于有一个空的事务在执行，导致并发过程中的动作，启用被忽略)
        /// </summary>
        public UndoRedoTransactionIgnore Ignore()
        {
            // The ignore scope takes part in the same nesting count, and any outer scope reused
            // here has its name unchanged.
            return new UndoRedoTransactionIgnore(this.BeginTransaction(IgnoreName));
        }

        /// <summary>
        /// 忽略名称
        /// </summary>
        internal static string IgnoreName = "Ignore";
        #endregion

        #region 属性、字段、事件
        /// <summary>
        /// Index 0 is the top of each stack; new entries are inserted at the front.
        /// </summary>
        readonly ObservableCollection<ICommand> redoStackInternal = new ObservableCollection<ICommand>();

        readonly ObservableCollection<ICommand> undoStackInternal = new ObservableCollection<ICommand>();

        /// <summary>
        /// int.MaxValue means trimming never happens until a smaller size is set.
        /// </summary>
        int redoBufferSize = int.MaxValue;

        int undoBufferSize = int.MaxValue;
        #endregion

        #region 构造器
        /// <summary>
        /// Creates new instance of the <see cref="HUndoRedoService" /> class.
        /// </summary>
        public HUndoRedoService()
        {
        }
        #endregion

       

        #region Events
        /// <summary>
        /// Occurs when an undo or redo operation has been executed.
        /// </summary>
        public event EventHandler<CommandEventArgs> ActionExecuted;
        #endregion

        #region  IUndoRedoService  继承有效无需重写内容

        /// <summary>
        /// Gets an ordered collection of all undo actions that are currently stored within the service.
        /// </summary>
        public IEnumerable<ICommand> UndoStack
        {
            get { return undoStackInternal; }
        }

        /// <summary>
        /// Gets an ordered collection of all redo actions that are currently stored within the service.
        /// </summary>
        public IEnumerable<ICommand> RedoStack
        {
            get { return redoStackInternal; }
        }

        /// <summary>
        /// Gets a value indicating whether the service is being used to undo or redo a command.
        /// </summary>
        public bool IsActive { get; private set; }

        /// <summary>
        /// Gets or sets the maximum number of commands that can be redone.
        /// </summary>
        public int RedoBufferSize
        {
            get
            {
                return this.redoBufferSize;
            }

            set
            {
                this.redoBufferSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of commands that can be undone.
        /// </summary>
        public int UndoBufferSize
        {
            get
            {
                return this.undoBufferSize;
            }

            set
            {
                this.undoBufferSize = value;
            }
        }

        /// <summary>
        /// Determines if the Redo operation can be performed.
        /// </summary>
        /// <returns>Returns true if Redo can be executed, otherwise returns false</returns>
        public bool CanRedo()
        {
            return this.redoStackInternal.Count > 0;
        }

        /// <summary>
        /// 是否可以进销存
        /// </summary>
        public bool CanUndo()
        {
            return undoStackInternal.Count > 0;
        }

      
        /// <summary>
        /// 重做
        /// </summary>
        public virtual void Redo()
        {
            if (this.CanRedo())
            {
                this.RedoInternal();
            }
        }

        /// <summary>
        /// 撤销
        /// </summary>
        public virtual void Undo(object state = null)
        {
            if (this.CanUndo())
            {
                this.UndoInternal(state);
            }
        }

        /// <summary>
        /// 清除进销存
        /// </summary>
        public virtual void Clear()
        {
            undoStackInternal.Clear();
            redoStackInternal.Clear();
        }


        /// <summary>
        /// 添加command
        /// </summary>
        public void AddCommand(ICommand command)
        {
            this.InsertCommand(command);
        }

        /// <summary>
        /// 删除command
        /// </summary>
        public void RemoveCommand(ICommand command)
        {
            redoStackInternal.Remove(command);
            undoStackInternal.Remove(command);
        }

        /// <summary>
        /// Raises the ActionExecuted event.
        /// </summary>
        /// <param name="args">
        /// Provides additional data about the action being executed.
        /// </param>
        protected virtual void OnActionExecuted(CommandEventArgs args)
        {
            if (ActionExecuted != null)
            {
                ActionExecuted(this, args);
            }
        }

        /// <summary>
        /// 重做
        /// </summary>
        private void RedoInternal()
        {
            this.IsActive = true;

            var action = this.redoStackInternal[0];
            var args = new CommandEventArgs(action, ExecuteAction.RedoAction);
            // Redone commands go back onto the undo stack through InsertCommand, which applies the
            // undo capacity.
            redoStackInternal.RemoveAt(0); action.Redo();
            InsertCommand(action);
            OnActionExecuted(args);
            this.IsActive = false;
            this.IsUndoRedoChanged = true;
        }

        /// <summary>
        /// 撤销
        /// </summary>
        private void UndoInternal(object state)
        {
            this.IsActive = true;

            var action = undoStackInternal[0];
            var args = new CommandEventArgs(action, ExecuteAction.UndoAction);
            // The entry is removed before Undo runs so that commands issued by the undo cannot
            // find it still on the stack.
            undoStackInternal.RemoveAt(0);
            action.Undo(state);
            redoStackInternal.Insert(0, action);
            EnsureRedoCapacity();
            OnActionExecuted(args);
            this.IsActive = false;
            this.IsUndoRedoChanged = true;
        }

        /// <summary>
        /// Adjusts the undo stack to meet the required capacity.
        /// </summary>
        private void EnsureUndoCapacity()
        {
            // Only one entry is dropped per call, which is enough because each insert adds exactly
            // one; the oldest entry, at the end, is the one removed.
            if (this.UndoBufferSize < undoStackInternal.Count)
            {
                this.undoStackInternal.RemoveAt(undoStackInternal.Count - 1);
            }
        }

        /// <summary>
        /// Adjusts the redo stack to meet the required capacity.
        /// </summary>
        private void EnsureRedoCapacity()
        {
            if (this.RedoBufferSize < redoStackInternal.Count)
            {
                this.redoStackInternal.RemoveAt(redoStackInternal.Count - 1);
            }
        }

        /// <summary>
        /// 进销存
        /// </summary>
        private void ProcessCommand(ICommand command)
        {
            var args = new CommandEventArgs(command, ExecuteAction.ExecuteAction);
            this.InsertCommand(command);
            // A new recorded action invalidates everything that could be redone.
            this.redoStackInternal.Clear();
            this.OnActionExecuted(args);
        }

        /// <summary>
        /// 异步进销存
        /// </summary>
        private void OnAsyncStateCommandCompleted(object sender, EventArgs e)
        {
            var command = sender as IAsyncStateCommand;

            if (command == null)
            {
                return;
            }

            // The handler unsubscribes itself so each async command is recorded at most once.
            command.Completed -= this.OnAsyncStateCommandCompleted;

            if (command.IsCommited)
            {
                this.ProcessCommand(command);
            }
        }

        /// <summary>
        ///指令
        /// </summary>
        private void InsertCommand(ICommand command)
        {
            undoStackInternal.Insert(0, command);
            this.EnsureUndoCapacity();
        }


        #endregion


    }
}
