using System;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 事件监视类
    /// </summary>
    public class UndoRedoTransactionScope : IDisposable
    {
        /// <summary>
        /// 命令
        /// </summary>
        private CompositeCommand Command { get; set; } = new CompositeCommand("TransactionScope", null, null, null);
        /// <summary>
        /// 是否可以添加命令
        /// </summary>
        public bool CanAddCommand = true;
        /// <summary>
        /// 嵌套事务计数
        /// </summary>
        internal int TransactionScopeCount = 1;
        
        /// <summary>
        /// 提交事件
        /// </summary>
        public Action CommitEvent;

        /// <summary>
        /// 事务描述
        /// </summary>
        public UndoRedoTransactionScope()
        {
        }

        /// <summary>
        /// 事务名
        /// </summary>
        public string Name
        {
            get
            {
                // This is the composite's name: "TransactionScope" unless a non-empty name was
                // passed in.
                return this.Command.Name;
            }
        }

        /// <summary>
        /// 事务描述
        /// </summary>
        /// <param name="name">事务名</param>
        public UndoRedoTransactionScope(string name)
        {
            // A null or empty name keeps the default "TransactionScope".
            if (!string.IsNullOrEmpty(name))
            {
                this.Command.Name = name;
            }
        }
        /// <summary>
        /// 添加命令
        /// </summary>
        /// <param name="command"></param>
        public void AddCommand(ICommand command)
        {
            // The command is only collected here. Executing it is the caller's job.
            this.Command.AddCommand(command);
        }
        /// <summary>
        /// 获取命令
        /// </summary>
        public CompositeCommand GetCommand()
        {
            return this.Command;
        }
        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
            // Each Dispose runs CommitEvent again. Disposing one scope twice therefore closes two
            // nesting levels.
            this.Commit();
        }

        /// <summary>
        /// 执行提交事件
        /// </summary>
        public void Commit()
        {
            // A scope built without the service has no CommitEvent, so committing it does nothing.
            if (CommitEvent != null)
            {
                CommitEvent();
            }
        }
    }
}
