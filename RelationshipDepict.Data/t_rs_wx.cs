/*
 * Dapper.Contrib entities, each bound by its Table attribute to one table. The bill handler maps
 * WXBillDto rows into t_rs_wxbilldetails and creates t_rs_wxaccount rows for new own account
 * numbers. The registration handler maps its rows into t_rs_wxregisterinfo. In both detail tables
 * EqualHash, read per TaskId, is what the handlers compare to skip rows already stored.
 */
using Dapper.Contrib.Extensions;
using System;

namespace RelationshipDepict.Data
{
    /// <summary>
    /// 微信账单明细（TradeDirection 1为收入）
    /// </summary>
    [Table("t_rs_wxbilldetails")]
    public class t_rs_wxbilldetails : BaseInfo
    {
        public string AccountId { get; set; }
        public string TradeNo { get; set; }
        public string InIdentifying { get; set; }
        public string TradeWay { get; set; }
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
        /// <summary>
        /// Nullable, while TradeDate and OrginalTradeDate always hold a value.
        /// </summary>
        public DateTime? ReDate { get; set; }
        public string BankNo { get; set; }
        public string BankCard { get; set; }
        /// <summary>
        /// Filled by the bill handler from the DTO's bool: 1 when true, 0 otherwise.
        /// </summary>
        public int TradeDirection { get; set; }
        public DateTime TradeDate { get; set; }
        /// <summary>
        /// The handlers read these values for one TaskId and insert only rows whose value is not
        /// among them.
        /// </summary>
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
        public string TaskId { get; set; }
        public string ImportNo { get; set; }
    }

    /// <summary>
    /// 微信（财付通）注册信息
    /// </summary>
    [Table("t_rs_wxregisterinfo")]
    public class t_rs_wxregisterinfo : BaseInfo
    {
        public string Account { get; set; }
        public string BankCard { get; set; }
        public string BindPhone { get; set; }
        public string BindState { get; set; }
        public string Openbank { get; set; }
        public string ReCard { get; set; }
        public DateTime Redate { get; set; }
        public string State { get; set; }
        public string UserName { get; set; }
        public string Remark { get; set; }
        public DateTime UpdateDate { get; set; }
        /// <summary>
        /// Compared per TaskId by the registration handler; a row with a stored value is reported
        /// as a repeat and not inserted.
        /// </summary>
        public int EqualHash { get; set; }
        public string TaskId { get; set; }
        public string ImportNo { get; set; }
    }

    /// <summary>
    /// 案件下的微信账户
    /// </summary>
    [Table("t_rs_wxaccount")]
    public class t_rs_wxaccount : BaseInfo
    {
        public string TaskId { get; set; }
        /// <summary>
        /// The bill handler adds a number only when no row with it exists for the task, so each
        /// number is created once per task by that path.
        /// </summary>
        public string AccountNumber { get; set; }
        /// <summary>
        /// Taken from the first bill row of the number with a non-empty name; null when none has
        /// one.
        /// </summary>
        public string AccountName { get; set; }
        public string PersonID { get; set; }
        public string ActualUser { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// Not set by the bill handler, so accounts it creates keep 0, as PersonID, ActualUser and
        /// Remark keep null.
        /// </summary>
        public int IsFollow { get; set; }
        /// <summary>
        /// Set to local DateTime.Now when the bill handler creates the account.
        /// </summary>
        public DateTime? CreateTime { get; set; }
    }
}
