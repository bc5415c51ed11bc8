/*
 * Collects commands into one CompositeCommand while the scope is open. TransactionScopeCount
 * counts nested begins, starting at 1. Dispose and Commit both invoke CommitEvent, which
 * HUndoRedoService sets to decrement the count and, at zero, to push the composite onto its undo
 * stack. UndoRedoTransactionIgnore clears CanAddCommand while it is open, and on disposal it
 * restores the flag and disposes the scope.
 */
using System;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 进销存事务
    /// </summary>
    public class UndoRedoTransactionScope : IDisposable
    {
        /// <summary>
        /// 高并发情况下用于对操作次数的计算
        /// </summary>
        internal int TransactionScopeCount = 1;

        /// <summary>
        /// Command
        /// </summary>
        CompositeCommand Command { get; set; } =new CompositeCommand("TransactionScope", null, null, null);

        /// <summary>
        /// 事务名称
        /// </summary>
        public string Name
        {
            get
            {
                // The name stays "TransactionScope" unless a non-empty name is given;
                // HUndoRedoService compares it with IgnoreName.
                return this.Command.Name;
            }
        }

        /// <summary>
        /// 是否可添加command
        /// </summary>
        public bool CanAddCommand = true;

        /// <summary>
        /// Comit函数
        /// </summary>
        public Action CommitEvent;
        public UndoRedoTransactionScope()
        {
        }

        public UndoRedoTransactionScope(string name)
        {
            // A null or empty name keeps the default name.
            if (!string.IsNullOrEmpty(name))
            {
                this.Command.Name = name;
            }
        }

        /// <summary>
        /// 添加Command
        /// </summary>
        /// <param name="command"></param>
        public void AddCommand(ICommand command)
        {
            Command.AddCommand(command);
        }


        /// <summary>
        /// 获取Command集合
        /// </summary>
        /// <returns></returns>
        public CompositeCommand GetCommand()
        {
            // Returns the live composite itself, so commands added later still appear in it.
            return Command;
        }

        /// <summary>
        /// 销毁 ,同时执行Comit的动作
        /// </summary>
        public void Dispose()
        {
            // Leaving a using block therefore commits, and with nested begins each disposal lowers
            // the count by one.
            Commit();
        }

        public void Commit()
        {
            // Without a CommitEvent, committing does nothing, as with a scope built directly.
            CommitEvent?.Invoke();
        }
    }


    /// <summary>
    /// 忽略进销存的事务
    /// </summary>
    public class UndoRedoTransactionIgnore : IDisposable
    {
        /// <summary>
        /// 进销存统一栈
        /// </summary>
        UndoRedoTransactionScope TransactionScope { get; set; }

        /// <summary>
        /// 构造
        /// </summary>
        public UndoRedoTransactionIgnore(UndoRedoTransactionScope tscope)
        {
            if (tscope != null)
            {
                // While the flag is false, HUndoRedoService does not add commands to this scope's
                // composite.
                tscope.CanAddCommand = false;
            }
            TransactionScope = tscope;
        }

        /// <summary>
        /// 销毁
        /// </summary>
        public void Dispose()
        {
            // A null scope makes disposal a no-op.
            if (TransactionScope == null) return;
            // The flag is restored before disposing, so the scope accepts commands again if an
            // outer nesting still keeps it open.
            TransactionScope.CanAddCommand = true;
            TransactionScope.Dispose();
        }
    }
}
