using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Summary row for one card in a task; the nullable counts and amounts stay null when no
    /// statistics were computed, as distinct from zero.
    /// </summary>
    [DataContract]
    public class BankCardDto : RelationshipDtoBase
    {
        /// <summary>
        /// 银行卡号
        /// </summary>
        [DataMember]
        public string AccountNumber { get; set; }

        /// <summary>
        /// 银行名称
        /// </summary>
        [DataMember]
        public string BankName { get; set; }

        /// <summary>
        /// 户主名称
        /// </summary>
        [DataMember]
        public string AccountName { get; set; }

        /// <summary>
        /// 是否布控
        /// </summary>
        [DataMember]
        public int? IsFollow { get; set; }

        /// <summary>
        /// 布控排序
        /// </summary>
        [DataMember]
        public int? FollowSort { get; set; }

        /// <summary>
        /// 布控时间
        /// </summary>
        [DataMember]
        public DateTime? FollowTime { get; set; }

        /// <summary>
        /// 布控状态
        /// </summary>
        [DataMember]
        public int? IsManual { get; set; }

        /// <summary>
        /// 是否主体账户
        /// </summary>
        [DataMember]
        public int? IsMaster { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Remark { get; set; }

        /// <summary>
        /// 标签列表
        /// </summary>
        [DataMember]
        public List<TagTitleAplyDto> TagList { get; set; }

        /// <summary>
        /// 银行卡卡主名称
        /// </summary>
        [DataMember]
        public string BankCardUser { get; set; }

        /// <summary>
        /// 人员ID
        /// </summary>
        [DataMember]
        public string PersonID { get; set; }

        /// <summary>
        /// 交易次数
        /// </summary>
        [DataMember]
        public int TradeNumber { get; set; }

        /// <summary>
        /// 标签
        /// </summary>
        [DataMember]
        public string TagString { get; set; }

        /// <summary>
        /// 最后交易日期
        /// </summary>
        [DataMember]
        public DateTime? LastTradeDate { get; set; }       

        /// <summary>
        /// 首次交易时间
        /// </summary>
        [DataMember]
        public DateTime? FirstTradeDate { get; set; } 

        /// <summary>
        /// 交易统计
        /// </summary>
        [DataMember]
        public int? TrandInCount { get; set; }

        /// <summary>
        /// 交易统计
        /// </summary>
        [DataMember]
        public decimal? TrandInMoney { get; set; }


        /// <summary>
        /// 交易统计
        /// </summary>
        [DataMember]
        public int? TrandOutCount { get; set; }

        /// <summary>
        /// 交易统计
        /// </summary>
        [DataMember]
        public decimal? TrandOutMoney { get; set; }

        /// <summary>
        /// 交易统计
        /// </summary>
        [DataMember]
        public decimal? TrandBalance { get; set; }

        /// <summary>
        /// 交易统计
        /// </summary>
        [DataMember]
        public decimal? TrandMoney { get; set; }

        /// <summary>
        /// 美元交易额
        /// </summary>
        [DataMember]
        public decimal? TrandMoneyUSA { get; set; }

        /// <summary>
        /// Same data contract as the other members; unlike TrandMoneyUSA it is non-nullable, so it
        /// reads 0 when absent.
        /// </summary>
        [DataMember]
        public int TradeNumberUSA { get; set; }

        /// <summary>
        /// Sent as free text; the shown code places no restriction on its values.
        /// </summary>
        [DataMember]
        public string BankCardTagType { get; set; }

        /// <summary>
        /// 图标
        /// </summary>
        [DataMember]
        public string Icon { get; set; } = "gbankcard";

        /// <summary>
        /// 本/副卡
        /// </summary>
        [DataMember]
        public string ThisNo { get; set; }

        /// <summary>
        /// 归属地
        /// </summary>
        [DataMember]
        public string Attribution { get; set; }

        /// <summary>
        /// 账户状态
        /// </summary>
        [DataMember]
        public string Accountstatus { get; set; }

        /// <summary>
        /// 卡号
        /// </summary>
        [DataMember]
        public string Cardno { get; set; }

        /// <summary>
        /// 银行卡类型
        /// </summary>
        [DataMember]
        public string Bankcardtype { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember]
        public DateTime Createtime { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [DataMember]
        public DateTime Modifytime { get; set; }
    }
}
