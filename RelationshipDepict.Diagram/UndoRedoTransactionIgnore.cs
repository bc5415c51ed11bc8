/*
 * Scope guard returned by HUndoRedoService.Ignore: while it lives, the wrapped transaction scope
 * refuses new commands. Disposing it turns adding back on and closes one nesting level of that
 * scope.
 */
using System;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 要忽略的记录
    /// </summary>
    public class UndoRedoTransactionIgnore : IDisposable
    {
        /// <summary>
        /// 事件监视
        /// </summary>
        private UndoRedoTransactionScope TransactionScope
        {
            get;
            set;
        }

        /// <summary>
        /// 要忽略的记录
        /// </summary>
        /// <param name="tscope"></param>
        public UndoRedoTransactionIgnore(UndoRedoTransactionScope tscope)
        {
            // A null scope is accepted, and then both the constructor and Dispose do nothing to
            // any scope.
            if (tscope != null)
            {
                tscope.CanAddCommand = false;
            }
            this.TransactionScope = tscope;
        }

        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
            if (this.TransactionScope != null)
            {
                this.TransactionScope.CanAddCommand = true;
                this.TransactionScope.Dispose();
            }
        }
    }
}
