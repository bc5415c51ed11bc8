/*
 * Search criteria for phone relations within one task, sent as a data contract. They hold a phone
 * list, optional count and date bounds, a daily time window, a flag, and a dictionary from string
 * keys to string lists.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    [DataContract]
    public class PhoneRelationSearchDto
    {
        [DataMember]
        public string TaskId { get; set; }

        [DataMember]
        public List<string> PhoneList { get; set; }

        /// <summary>
        /// Being nullable, an unset bound stays null and can be told apart from 0.
        /// </summary>
        [DataMember]
        public int? CountStart { get; set; }
        [DataMember]
        public int? CountEnd { get; set; }
        /// <summary>
        /// These carry full dates, while StartTime and EndTime count only the time of day.
        /// </summary>
        [DataMember]
        public DateTime? StartDateTime { get; set; }
        [DataMember]
        public DateTime? EndDateTime { get; set; }
        /// <summary>
        /// 每日时段起(只取时刻)
        /// </summary>
        [DataMember]
        public DateTime? StartTime { get; set; }
        /// <summary>
        /// 每日时段止(只取时刻)
        /// </summary>
        [DataMember]
        public DateTime? EndTime { get; set; }
        [DataMember]
        public bool IsCommmentRelationship { get; set; }
        [DataMember]
        public Dictionary<string, List<string>> PersionGroupDic { get; set; }
    }
}
