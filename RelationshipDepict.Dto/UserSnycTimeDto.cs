using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Each nullable time is null until that area first syncs, meaning a full sync rather than an
    /// incremental one.
    /// </summary>
    [DataContract]
    public class UserSnycTimeDto
    {
        /// <summary>
        ///ID
        /// </summary>
        [DataMember]
        public string Id { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        [DataMember]
        public string userId { get; set; }
        /// <summary>
        /// 人脉更新时间
        /// </summary>
        [DataMember]
        public DateTime? FriendSnycTime { get; set; }
        /// <summary>
        /// 模板更新时间
        /// </summary>
        [DataMember]
        public DateTime? MasterSnycTime { get; set; }
        /// <summary>
        /// 模板权限更新时间
        /// </summary>
        [DataMember]
        public DateTime? MasterAuthSnycTime { get; set; }
        /// <summary>
        /// 日程最后同步时间
        /// </summary>
        [DataMember]
        public DateTime? ScheduleSnycTime { get; set; }

    }
}
