/*
 * Selects call records of one phone in a case for base-station analysis. The start and end times
 * are nullable, so either one can be left unset.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 基站分析查询条件
    /// </summary>
    [DataContract]
    public class JzAnalysisSearchDto
    {
        [DataMember]
        public string TaskId { get; set; }

        [DataMember]
        public string Phone { get; set; }

        [DataMember]
        public DateTime? StartDateTime { get; set; }

        [DataMember]
        public DateTime? EndDateTime { get; set; }
    }
}
