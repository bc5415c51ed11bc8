/*
 * Implements the diagram's undo/redo service on two observable lists, each with its top entry at
 * index 0. ExecuteCommand decides for each command whether to only run it, add it to the open
 * transaction scope, or run it and push it on the undo stack. Only UndoableDelegateCommand
 * instances whose Name is in the static AllowOperater set are ever recorded. BeginTransaction
 * opens or nests a scope, and when its nesting count reaches zero its CommitEvent records all
 * gathered commands as one composite entry. Undo and Redo move the top command between the two
 * stacks and raise ActionExecuted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.Diagram
{



    public class HUndoRedoService : IUndoRedoService
    {
        /// <summary>
        /// 允许操纵命令(如果需要撤消重做,需要对名称进行登记,没有登记按无事务名字处理)
        /// </summary>
        static private HashSet<string> allowOperater;

        /// <summary>
        /// 允许操纵命令(如果需要撤消重做,需要对名称进行登记,没有登记按无事务名字处理)
        /// </summary>
        static public HashSet<string> AllowOperater
        {
            get
            {
                // The set is static, so every service instance shares it. It is created lazily, so
                // the getter never returns null; assigning null through the setter only makes the
                // next read create a new empty set.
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

        /// <summary>
        /// ExecuteCommand treats a scope with this name as "run but never record"; Ignore opens its
        /// scope under this name.
        /// </summary>
        internal static string IgnoreName = "Ignore";

        /// <summary>
        /// Both lists keep their most recent entry at index 0: InsertCommand and UndoInternal
        /// insert there, and the capacity checks trim from the end, where the oldest entry sits.
        /// </summary>
        private readonly ObservableCollection<ICommand> redoStackInternal = new ObservableCollection<ICommand>();
        private readonly ObservableCollection<ICommand> undoStackInternal = new ObservableCollection<ICommand>();

        /// <summary>
        /// 开启事件监视
        /// </summary>
        /// <param name="name">事物标识</param>
        /// <returns></returns>
        public UndoRedoTransactionScope BeginTransaction(string name = "")
        {
            // An open scope is reused and its count raised, so the name passed here is dropped and
            // only the outermost Dispose commits. Example: outer Begin gives count 1, inner Begin
            // 2, inner Dispose 1, outer Dispose 0, and the commit runs.
            if (TransactionScope != null)
            {
                TransactionScope.TransactionScopeCount++;
                return TransactionScope;
            }

            TransactionScope = new UndoRedoTransactionScope(name);
            TransactionScope.CommitEvent = () =>
            {
                // Commits that arrive after the scope has already been closed and cleared do
                // nothing.
                if (TransactionScope == null)
                    return;

                if (TransactionScope.TransactionScopeCount > 0)
                    TransactionScope.TransactionScopeCount--;

                if (TransactionScope.TransactionScopeCount == 0)
                {
                    var command = TransactionScope.GetCommand();
                    // The field is cleared before recording, so the next BeginTransaction,
                    // including one made from an ActionExecuted handler, opens a new scope instead
                    // of joining the finished one.
                    TransactionScope = null;
                    // An empty composite is dropped, so a scope in which nothing recordable ran
                    // leaves both stacks and the redo history untouched.
                    if (command.Commands.Any())
                        ProcessCommand(command);
                }
            };
            return TransactionScope;
        }

        /// <summary>
        /// 提交事件监视缓存数据
        /// </summary>
        public void Commit()
        {
            // Disposing runs CommitEvent, which closes one nesting level; the composite is
            // recorded only when that was the last level.
            if (TransactionScope != null)
            {
                TransactionScope.Dispose();
            }
        }

        /// <summary>
        /// 忽略事务
        /// </summary>
        /// <returns></returns>
        public UndoRedoTransactionIgnore Ignore()
        {
            // The wrapper turns off CanAddCommand on the scope it gets, either a new scope named
            // Ignore or an outer scope being joined. Its Dispose turns that flag back on and
            // closes the level.
            return new UndoRedoTransactionIgnore(BeginTransaction(IgnoreName));
        }


        /// <summary>
        /// 事件监视类
        /// </summary>
        public UndoRedoTransactionScope TransactionScope { get; set; }
        /// <summary>
        /// 是否有被处理过
        /// </summary>
        public bool IsUndoRedoChanged { get; set; }
        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="command">命令</param>
        /// <param name="state">可选状态</param>
        public virtual void ExecuteCommand(ICommand command, object state = null)
        {
            // Anything that is not an UndoableDelegateCommand is executed here without being
            // recorded.
            var organizeCommand = command as UndoableDelegateCommand;
            if (organizeCommand == null)
            {
                // A null command is skipped without error.
                command?.Execute(state);
                return;
            }
            //不归属需要处理的类型,直接执行
            if (!AllowOperater.Contains(organizeCommand.Name) ||
                (TransactionScope != null && TransactionScope.Name == IgnoreName))
            {
                // Unregistered names, and any command run while a scope named Ignore is open, are
                // executed but leave no undo entry and do not set IsUndoRedoChanged.
                organizeCommand.Execute(state);
                return;
            }
            //执行撤消重做处理
            if (TransactionScope != null && TransactionScope.CanAddCommand)
            {
                // The command goes into the open scope's composite and is recorded as part of one
                // entry when that scope fully commits.
                TransactionScope.AddCommand(organizeCommand);
                organizeCommand.Execute(state);
            }
            else
            {
                // This branch runs when no scope is open, or when a joined scope had CanAddCommand
                // turned off by Ignore; the command is then recorded on its own. While Undo or
                // Redo runs (IsActive), nothing is pushed, so commands executed from inside an
                // undo or redo are not stacked again.
                command.Execute(state);
                if (!IsActive)
                {
                    ProcessCommand(command);
                }
            }
            // Set for every command that went through either recording branch, even when IsActive
            // kept it off the stack; nothing in this class resets it.
            IsUndoRedoChanged = true;

        }

        /// <summary>
        /// 提交数据
        /// </summary>
        private void ProcessCommand(ICommand command)
        {
            // A newly recorded action clears the redo stack, because the undone entries no longer
            // follow from the current state.
            var args = new CommandEventArgs(command, ExecuteAction.Execute);
            InsertCommand(command);
            redoStackInternal.Clear();
            OnActionExecuted(args);
        }

        /// <summary>
        /// 异步命令完成后提交数据
        /// </summary>
        private void OnAsyncStateCommandCompleted(object sender, EventArgs e)
        {
            // The handler detaches itself first, so it runs at most once per command; only a
            // command whose IsCommited is true is recorded.
            var asyncCommand = sender as IAsyncStateCommand;
            if (asyncCommand == null)
                return;
            asyncCommand.Completed -= OnAsyncStateCommandCompleted;
            if (asyncCommand.IsCommited)
            {
                ProcessCommand(asyncCommand);
            }
        }

        /// <summary>
        /// 将操作记录添加到栈中
        /// </summary>
        private void InsertCommand(ICommand command)
        {
            // Index 0 is the top of the stack.
            undoStackInternal.Insert(0, command);
            EnsureUndoCapacity();
        }
        /// <summary>
        /// 栈缓冲区
        /// </summary>
        private void EnsureUndoCapacity()
        {
            // Removes at most one oldest entry per call, which keeps the count within
            // UndoBufferSize as long as entries arrive one at a time.
            if (UndoBufferSize < undoStackInternal.Count)
            {
                undoStackInternal.RemoveAt(undoStackInternal.Count - 1);
            }
        }
        private void EnsureRedoCapacity()
        {
            // Same single-step trim for the redo list, called after each undo.
            if (RedoBufferSize < redoStackInternal.Count)
            {
                redoStackInternal.RemoveAt(redoStackInternal.Count - 1);
            }
        }




        public event EventHandler<CommandEventArgs> ActionExecuted;


        /// <summary>
        /// With int.MaxValue neither stack is ever trimmed until a caller lowers the sizes.
        /// </summary>
        private int redoBufferSize = int.MaxValue;
        private int undoBufferSize = int.MaxValue;
        /// <summary>
        /// 撤消的缓存
        /// </summary>
        public IEnumerable<ICommand> UndoStack
        {
            get { return undoStackInternal; }
        }
        /// <summary>
        /// 重做的缓存
        /// </summary>
        public IEnumerable<ICommand> RedoStack
        {
            get { return redoStackInternal; }
        }
        /// <summary>
        /// 是否正在执行撤消或重做
        /// </summary>
        public bool IsActive { get; private set; }

        /// <summary>
        /// 重做的缓存大小
        /// </summary>
        public int RedoBufferSize
        {
            get { return redoBufferSize; }
            set { redoBufferSize = value; }
        }

        /// <summary>
        /// 撤消的缓存大小
        /// </summary>
        public int UndoBufferSize
        {
            get { return undoBufferSize; }
            set { undoBufferSize = value; }
        }
        /// <summary>
        /// 能否重做
        /// </summary>
        public bool CanRedo()
        {
            return redoStackInternal.Count > 0;
        }

        /// <summary>
        /// 能否撤消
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
            // Redo and Undo both do nothing on an empty stack, so callers need not check CanRedo
            // or CanUndo first.
            if (!this.CanRedo())
                return;
            this.RedoInternal();
        }

        /// <summary>
        /// 撤消
        /// </summary>
        /// <param name="state">撤消状态</param>
        public virtual void Undo(object state = null)
        {
            if (!this.CanUndo())
                return;
            this.UndoInternal(state);
        }

        /// <summary>
        /// 清除撤消重做缓存区
        /// </summary>
        public virtual void Clear()
        {
            // Clears both histories without raising ActionExecuted.
            this.undoStackInternal.Clear();
            this.redoStackInternal.Clear();
        }

        /// <summary>
        /// 添加操作到操作栈
        /// </summary>
        /// <param name="command"></param>
        public void AddCommand(ICommand command)
        {
            // Pushes straight onto the undo stack. Unlike ProcessCommand, it leaves the redo stack
            // intact and raises no ActionExecuted event.
            this.InsertCommand(command);
        }

        /// <summary>
        /// 去除操作栈中的操作
        /// </summary>
        /// <param name="command"></param>
        public void RemoveCommand(ICommand command)
        {
            // Removes the command from whichever stack holds it; a command found in neither is
            // ignored.
            this.redoStackInternal.Remove(command);
            this.undoStackInternal.Remove(command);
        }

        /// <summary>
        /// 撤消重做更新事件触发函数
        /// </summary>
        /// <param name="args"></param>
        protected virtual void OnActionExecuted(CommandEventArgs args)
        {
            if (this.ActionExecuted == null)
                return;
            this.ActionExecuted(this, args);
        }
        /// <summary>
        /// 重做函数
        /// </summary>
        private void RedoInternal()
        {
            // IsActive stays true while the command redoes itself, so ExecuteCommand calls made
            // during it run without being pushed.
            this.IsActive = true;
            ICommand command = this.redoStackInternal[0];
            CommandEventArgs args = new CommandEventArgs(command, ExecuteAction.Redo);
            this.redoStackInternal.RemoveAt(0);
            command.Redo();
            // InsertCommand pushes onto the undo stack without clearing the rest of the redo
            // stack, so several redos can follow one another.
            this.InsertCommand(command);
            this.OnActionExecuted(args);
            this.IsActive = false;
        }
        /// <summary>
        /// 撤消函数
        /// </summary>
        /// <param name="state"></param>
        private void UndoInternal(object state)
        {
            this.IsActive = true;
            ICommand command = this.undoStackInternal[0];
            CommandEventArgs args = new CommandEventArgs(command, ExecuteAction.Undo);
            this.undoStackInternal.RemoveAt(0);
            // The caller's state is passed to the command's Undo. The undone command then goes to
            // the top of the redo stack, which is trimmed to RedoBufferSize.
            command.Undo(state);
            this.redoStackInternal.Insert(0, command);
            this.EnsureRedoCapacity();
            this.OnActionExecuted(args);
            this.IsActive = false;
        }

    }
}
