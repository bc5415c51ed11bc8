using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// One watch-list entry: Sort orders the followed objects within a task, and ObjectID holds the
    /// card number for bank card entries.
    /// </summary>
    [DataContract]
    public class FollowSortDto
    {
        /// <summary>
        /// 任务ID
        /// </summary>
        [DataMember]
        public string TaskId { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [DataMember]
        public int FollowType { get; set; }

        /// <summary>
        /// 银行卡卡号
        /// </summary>
        [DataMember]
        public string ObjectID { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        [DataMember]
        public int Sort { get; set; }
    }
}
