/*
 * Shows the opening details of a bank account. InitParm takes the account parameter and fetches
 * its details from the relationship service straight away. The cancel command only closes the
 * window.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Diagram;
using RelationshipDepict.Dto;
using System.Collections.Generic;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// 开户资料：按账号读出的银行开户信息
    /// </summary>
    [RegisterViewModelUrl(typeof(ShowOpenAccountView), "ShowOpenAccountViewModel")]
    public class ShowOpenAccountViewModel : RsWindowBase
    {
        public ShowOpenAccountViewModel()
        {
            Name = "开户资料";
            CancelCommand = new DelegateCommand(obj => this.Windowbase?.Close());
        }

        public string Account { get; private set; }

        /// <summary>
        /// 开户信息，账号没有开户记录时为空
        /// </summary>
        public BankCardUserInfoDto AccountInfo { get; private set; }

        public DelegateCommand CancelCommand { get; set; }

        /// <summary>
        /// 参数：account
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
            if (param != null && param.ContainsKey("account"))
            {
                Account = param["account"]?.ToString();
                // Without an account parameter nothing is fetched, and both Account and
                // AccountInfo stay null. The fetch runs synchronously on the calling thread.
                AccountInfo = RelationshipServiceProxy.Instance.GetBankAccountInfoByAccount(Account);
            }
        }
    }
}
