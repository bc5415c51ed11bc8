/*
 * Statistics of calls under one base station: its code and name, the call count, the shares of
 * calls and of talk time, the first and last call, and the detail rows behind them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 基站分析：一个基站下的通话统计
    /// </summary>
    [DataContract]
    public class PhoneJzmAnalysisDto
    {
        /// <summary>
        /// 基站代码
        /// </summary>
        [DataMember]
        public string Jzm { get; set; }

        /// <summary>
        /// 基站名称
        /// </summary>
        [DataMember]
        public string JzmName { get; set; }

        /// <summary>
        /// 通话次数
        /// </summary>
        [DataMember]
        public int CallNumber { get; set; }

        /// <summary>
        /// 通话次数占比(%)
        /// </summary>
        [DataMember]
        public double CallNumberPer { get; set; }

        /// <summary>
        /// 通话时长占比(%)
        /// </summary>
        [DataMember]
        public double CallTimePer { get; set; }

        /// <summary>
        /// First and last call times are nullable, so a station without dated calls can leave them
        /// unset.
        /// </summary>
        [DataMember]
        public DateTime? FirstCallDate { get; set; }

        [DataMember]
        public DateTime? LastCallDate { get; set; }

        /// <summary>
        /// 该基站下的通话详单
        /// </summary>
        [DataMember]
        public List<PhoneDetailsDto> Children { get; set; }
    }
}
