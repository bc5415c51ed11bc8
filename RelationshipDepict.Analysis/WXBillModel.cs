/*
 * Carries one WeChat bill row for the view. It holds plain auto-properties for the trade fields,
 * four flags for whether each side appears in the person archive or the account-opening data, and
 * four tag objects for the own and counterparty accounts and persons. Only the four tag properties
 * call OnPropertyChanged, so replacing a tag after binding updates the view, while changes to any
 * other field are not announced. The class has no mapping code of its own, so every value must be
 * assigned by the caller.
 */
using System;
using Miverio.IA.Client.Controls;

namespace RelationshipDepict.Analysis
{
    /// <summary>
    /// 微信账单Model（WXBillDto的字段，加上账户、人员标签对象）
    /// </summary>
    public class WXBillModel : TagModelBase
    {
        public string Id { get; set; }

        public string ImportNo { get; set; }

        public string AccountId { get; set; }
        public string TradeNo { get; set; }
        public string InIdentifying { get; set; }
        public string TradeWay { get; set; }
        /// <summary>
        /// The amounts here are double, unlike the decimal totals in WXAccountStaticModel, so
        /// moving values between the two models needs an explicit cast.
        /// </summary>
        public double TradeMoney { get; set; }
        public double Balance { get; set; }
        public DateTime OrginalTradeDate { get; set; }
        public string BankType { get; set; }
        public string TradeDescribe { get; set; }
        public string PayName { get; set; }
        public string AccountNumber { get; set; }
        public string AccountName { get; set; }
        public string OtherAccountNumber { get; set; }
        public string OtherAccountName { get; set; }
        public string BillNo { get; set; }
        public string BankOutSideBillNo { get; set; }
        public double OtherBalance { get; set; }
        public double SendMoney { get; set; }
        public double ReMoney { get; set; }
        public DateTime? ReDate { get; set; }
        public string BankNo { get; set; }
        public string BankCard { get; set; }
        public bool TradeDirection { get; set; }
        public DateTime TradeDate { get; set; }
        public int EqualHash { get; set; }
        public string MD5 { get; set; }
        public double MoneyCNY { get; set; }
        public string PayShopNo { get; set; }
        public string Currency { get; set; }
        public string PayBankOrgNo { get; set; }
        public string PayBankName { get; set; }
        public string PayBankCard { get; set; }
        public string ReceiveBankOrgNo { get; set; }
        public string ReceiveBankName { get; set; }
        public string ReceiveBankCard { get; set; }
        public string POSNo { get; set; }
        public string TradeEquipmentType { get; set; }
        public string TradeIP { get; set; }
        public string TradeMAC { get; set; }
        public string TradeLNG { get; set; }
        public string TradeLAT { get; set; }
        public string TradeEquipmentNo { get; set; }
        public string Remark { get; set; }
        public string Extend1 { get; set; }
        public string Extend2 { get; set; }
        public string Extend3 { get; set; }
        public string Extend4 { get; set; }

        /// <summary>
        /// 本方户名是否在人员档案中
        /// </summary>
        public bool IsSourceInPerson { get; set; }

        /// <summary>
        /// 对方户名是否在人员档案中
        /// </summary>
        public bool IsOtherInPerson { get; set; }

        /// <summary>
        /// 本方账户是否有开户信息
        /// </summary>
        public bool IsSourceInOpenAccount { get; set; }

        /// <summary>
        /// 对方账户是否有开户信息
        /// </summary>
        public bool IsOtherInOpenAccount { get; set; }

        /// <summary>
        /// Backing field for the own-side account tag; it stays null until a tag object is
        /// assigned.
        /// </summary>
        private WXAccountTagModel _AccountNumberTagModel;
        /// <summary>
        /// 本方账户标签
        /// </summary>
        public WXAccountTagModel AccountNumberTagModel
        {
            get { return _AccountNumberTagModel; }
            set
            {
                // There is no equality check before notifying, so assigning the same instance
                // again still calls OnPropertyChanged.
                _AccountNumberTagModel = value;
                OnPropertyChanged("AccountNumberTagModel");
            }
        }

        private WXAccountTagModel _OtherAccountNumberTagModel;
        /// <summary>
        /// 对方账户标签
        /// </summary>
        public WXAccountTagModel OtherAccountNumberTagModel
        {
            get { return _OtherAccountNumberTagModel; }
            set
            {
                _OtherAccountNumberTagModel = value;
                OnPropertyChanged("OtherAccountNumberTagModel");
            }
        }

        /// <summary>
        /// Person tags use BankCardFormPersonTagModel, while account tags use WXAccountTagModel
        /// from this namespace.
        /// </summary>
        private BankCardFormPersonTagModel _PersonTagModel;
        /// <summary>
        /// 本方人员标签
        /// </summary>
        public BankCardFormPersonTagModel PersonTagModel
        {
            get { return _PersonTagModel; }
            set
            {
                _PersonTagModel = value;
                OnPropertyChanged("PersonTagModel");
            }
        }

        private BankCardFormPersonTagModel _OtherPersonTagModel;
        /// <summary>
        /// 对方人员标签
        /// </summary>
        public BankCardFormPersonTagModel OtherPersonTagModel
        {
            get { return _OtherPersonTagModel; }
            set
            {
                // As with the other tag setters, the string passed to OnPropertyChanged must match
                // the property name exactly, or WPF bindings miss the change.
                _OtherPersonTagModel = value;
                OnPropertyChanged("OtherPersonTagModel");
            }
        }
    }
}
