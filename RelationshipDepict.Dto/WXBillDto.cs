/*
 * Carries one imported WeChat bill row to the import service as an ImportBase, so a batch travels
 * in the List<ImportBase> that BaseImportHandler.Import serializes with protobuf. It holds the
 * trade identity and both sides' account numbers and names. It also holds amounts and balances as
 * double, the trade and original dates, the payer's and receiver's bank details, device and
 * location text, and extension columns.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 微信（财付通）账单的一行交易，由 WXBillImportHandler 生成。
    /// </summary>
    [DataContract]
    [ProtoContract(Name = "WXBillDto")]
    public class WXBillDto : ImportBase
    {
        /// <summary>
        /// Member numbers 1 to 47 are the protobuf wire identity: each must stay fixed and unique,
        /// and a new member takes 48 or above. Renaming a member does not affect protobuf, but
        /// DataMember writes members by name, so a rename changes that form.
        /// </summary>
        [DataMember, ProtoMember(1)]
        public string AccountId { get; set; }

        [DataMember, ProtoMember(2)]
        public string TradeNo { get; set; }

        [DataMember, ProtoMember(3)]
        public string InIdentifying { get; set; }

        [DataMember, ProtoMember(4)]
        public string TradeWay { get; set; }

        /// <summary>
        /// Amounts are double, matching what GetCellDoubleValueByTemplate returns; that reader
        /// yields 0 for a cell it cannot parse.
        /// </summary>
        [DataMember, ProtoMember(5)]
        public double TradeMoney { get; set; }

        [DataMember, ProtoMember(6)]
        public double Balance { get; set; }

        /// <summary>
        /// OrginalTradeDate is not nullable, unlike ReDate. An unreadable time must therefore be
        /// stored as some value, such as the DateTime.MinValue that GetCellDateTimeValueByTemplate
        /// returns.
        /// </summary>
        [DataMember, ProtoMember(7)]
        public DateTime OrginalTradeDate { get; set; }

        [DataMember, ProtoMember(8)]
        public string BankType { get; set; }

        [DataMember, ProtoMember(9)]
        public string TradeDescribe { get; set; }

        [DataMember, ProtoMember(10)]
        public string PayName { get; set; }

        [DataMember, ProtoMember(11)]
        public string AccountNumber { get; set; }

        [DataMember, ProtoMember(12)]
        public string AccountName { get; set; }

        [DataMember, ProtoMember(13)]
        public string OtherAccountNumber { get; set; }

        [DataMember, ProtoMember(14)]
        public string OtherAccountName { get; set; }

        [DataMember, ProtoMember(15)]
        public string BillNo { get; set; }

        [DataMember, ProtoMember(16)]
        public string BankOutSideBillNo { get; set; }

        [DataMember, ProtoMember(17)]
        public double OtherBalance { get; set; }

        [DataMember, ProtoMember(18)]
        public double SendMoney { get; set; }

        [DataMember, ProtoMember(19)]
        public double ReMoney { get; set; }

        [DataMember, ProtoMember(20)]
        public DateTime? ReDate { get; set; }

        [DataMember, ProtoMember(21)]
        public string BankNo { get; set; }

        [DataMember, ProtoMember(22)]
        public string BankCard { get; set; }

        /// <summary>
        /// TradeDirection is a bool, so a row can carry only one of two directions.
        /// </summary>
        [DataMember, ProtoMember(23)]
        public bool TradeDirection { get; set; }

        [DataMember, ProtoMember(24)]
        public DateTime TradeDate { get; set; }

        /// <summary>
        /// EqualHash is an int and MD5 is a string; this class carries both as given and computes
        /// neither.
        /// </summary>
        [DataMember, ProtoMember(25)]
        public int EqualHash { get; set; }

        [DataMember, ProtoMember(26)]
        public string MD5 { get; set; }

        [DataMember, ProtoMember(27)]
        public double MoneyCNY { get; set; }

        [DataMember, ProtoMember(28)]
        public string PayShopNo { get; set; }

        [DataMember, ProtoMember(29)]
        public string Currency { get; set; }

        /// <summary>
        /// Members 30 to 32 hold the payer's bank and members 33 to 35 the receiver's, each as org
        /// number, bank name and card.
        /// </summary>
        [DataMember, ProtoMember(30)]
        public string PayBankOrgNo { get; set; }

        [DataMember, ProtoMember(31)]
        public string PayBankName { get; set; }

        [DataMember, ProtoMember(32)]
        public string PayBankCard { get; set; }

        [DataMember, ProtoMember(33)]
        public string ReceiveBankOrgNo { get; set; }

        [DataMember, ProtoMember(34)]
        public string ReceiveBankName { get; set; }

        [DataMember, ProtoMember(35)]
        public string ReceiveBankCard { get; set; }

        [DataMember, ProtoMember(36)]
        public string POSNo { get; set; }

        [DataMember, ProtoMember(37)]
        public string TradeEquipmentType { get; set; }

        [DataMember, ProtoMember(38)]
        public string TradeIP { get; set; }

        [DataMember, ProtoMember(39)]
        public string TradeMAC { get; set; }

        /// <summary>
        /// TradeLNG and TradeLAT are strings, so whatever the file holds is kept as text, with no
        /// number format imposed.
        /// </summary>
        [DataMember, ProtoMember(40)]
        public string TradeLNG { get; set; }

        [DataMember, ProtoMember(41)]
        public string TradeLAT { get; set; }

        [DataMember, ProtoMember(42)]
        public string TradeEquipmentNo { get; set; }

        [DataMember, ProtoMember(43)]
        public string Remark { get; set; }

        [DataMember, ProtoMember(44)]
        public string Extend1 { get; set; }

        [DataMember, ProtoMember(45)]
        public string Extend2 { get; set; }

        [DataMember, ProtoMember(46)]
        public string Extend3 { get; set; }

        [DataMember, ProtoMember(47)]
        public string Extend4 { get; set; }
    }
}
