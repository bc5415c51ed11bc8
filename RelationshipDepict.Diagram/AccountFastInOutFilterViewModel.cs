/*
 * Collects the optional thresholds of a fast-in/fast-out account analysis in a dialog. Confirm
 * hands the view model itself to ConfirmComplated and then closes the window. Cancel closes it
 * without calling back. The three thresholds raise no change notification, so values set from code
 * after binding do not reach the view.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using System;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 快进快出分析条件
    /// </summary>
    [RegisterViewModelUrl(typeof(AccountFastInOutFilterView), null, false)]
    public class AccountFastInOutFilterViewModel : RsWindowBase
    {
        public AccountFastInOutFilterViewModel()
        {
            this.ConfirmCommand = new DelegateCommand(this.ConfirmExecute);
            this.CancelCommand = new DelegateCommand(this.CancelExecute);
        }

        /// <summary>
        /// 进出差额
        /// </summary>
        public decimal? InOutblance { get; set; }

        /// <summary>
        /// 进出时间间隔
        /// </summary>
        public int? InOutTimeSpan { get; set; }

        /// <summary>
        /// 最低金额
        /// </summary>
        public decimal? LowFilterMoney { get; set; }

        /// <summary>
        /// 确认后执行
        /// </summary>
        public Action<AccountFastInOutFilterViewModel> ConfirmComplated;

        public DelegateCommand ConfirmCommand { get; set; }

        public DelegateCommand CancelCommand { get; set; }

        private void ConfirmExecute(object obj)
        {
            // Runs before the close, so the callback reads the entered values while the dialog
            // still exists; when Windowbase is null nothing is closed.
            ConfirmComplated?.Invoke(this);
            this.Windowbase?.Close();
        }

        private void CancelExecute(object obj)
        {
            this.Windowbase?.Close();
        }
    }
}
