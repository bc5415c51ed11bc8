/*
 * An ICommand built from delegates. Execute ignores calls while the action is already running,
 * optionally publishes a message on MessageEventBus first, and resets its flag in a finally block
 * so that an exception does not leave the command blocked. CanExecuteChanged fires only through
 * RaiseCanExecuteChanged. HCommandExecutedLogs holds string constants whose values equal their
 * identifiers.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using System;

using System.Windows.Input;

namespace Miverio.IA.Client.Common
{
    public class HCommand : ICommand
    {
        private Action<object> ExecuteAction;
        private Predicate<object> CanExecuteAction;
        /// <summary>
        /// True while ExecuteAction runs. A nested call, such as the action invoking the same
        /// command, returns without doing anything.
        /// </summary>
        private bool executind;

        public HCommand(Action<object> execute, string exeLog = "") : this(execute, null, exeLog)
        {
        }

        private string executedLog = string.Empty;
        public HCommand(Action<object> execute, Predicate<object> canExecute, string exeLog = "")
        {
            ExecuteAction = execute;
            CanExecuteAction = canExecute;
            executedLog = exeLog;
        }

        public bool CanExecute(object parameter)
        {
            // A null predicate means the command can always execute.
            return CanExecuteAction == null || CanExecuteAction(parameter);
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            if (executind)
            {
                return;
            }
            executind = true;

            // An empty log text suppresses the message. The message is sent before the action
            // runs, so it is published even if the action then throws.
            if (!string.IsNullOrEmpty(executedLog))
            {
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, this, new MessageEventArgs() { Argument = executedLog });
            }
            try
            {
                ExecuteAction(parameter);
            }
            finally
            {
                executind = false;
            }
        }

        protected virtual void OnCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
        public void RaiseCanExecuteChanged()
        {
            OnCanExecuteChanged();
        }
    }

    public class HCommandExecutedLogs
    {
        /// <summary>
        /// nameof makes each value equal to its identifier, so open is "open".
        /// </summary>
        public const string open = nameof(open);
        public const string close = nameof(close);
        public const string 导出图片 = nameof(导出图片);
        public const string 档案点击 = nameof(档案点击);
        public const string 手机分析画像 = nameof(手机分析画像);
        public const string 银行卡账户分析画像 = nameof(银行卡账户分析画像);
        public const string 筛选面板搜索 = nameof(筛选面板搜索);
        public const string 共同通话分析 = nameof(共同通话分析);
        public const string 直接通话分析 = nameof(直接通话分析);
        public const string 共同账户分析 = nameof(共同账户分析);
        public const string 相互交易分析 = nameof(相互交易分析);
        public const string 人员关系分析 = nameof(人员关系分析);

        public const string 人员导入 = nameof(人员导入);
        public const string 资金导入 = nameof(资金导入);
        public const string 话单导入 = nameof(话单导入);
        public const string 数据管理 = nameof(数据管理);

    }
}
