/*
 * Filters for the tactics analyses: the chosen accounts, a time range, a deal-amount range and the
 * fast-in-fast-out settings. Every bound is nullable, so it can be left unset.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 战法分析的筛选条件：选择账号窗口就地填写，确认时IsActive为true
    /// </summary>
    [DataContract]
    public class TacticsSearchDto
    {
        [DataMember]
        public List<string> CodeList { get; set; }

        [DataMember]
        public DateTime? BeginTime { get; set; }

        [DataMember]
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// BeginDealMoney and EndDealMoney are nullable decimals, so either bound can be set on its
        /// own.
        /// </summary>
        [DataMember]
        public decimal? BeginDealMoney { get; set; }

        [DataMember]
        public decimal? EndDealMoney { get; set; }

        /// <summary>
        /// 快进快出：进出金额差比例
        /// </summary>
        [DataMember]
        public decimal? InOutBlanceParcent { get; set; }

        /// <summary>
        /// 快进快出：进出时间间隔
        /// </summary>
        [DataMember]
        public int? InOutTimeSpan { get; set; }

        /// <summary>
        /// InOutBlanceParcent, InOutTimeSpan and LowFilterMoney have the same types as inOutblance,
        /// inOutTimeSpan and lowFilterMoney in FastInOutSearcherDto.
        /// </summary>
        [DataMember]
        public decimal? LowFilterMoney { get; set; }

        /// <summary>
        /// 用户是否确认了筛选
        /// </summary>
        [DataMember]
        public bool IsActive { get; set; }
    }
}
