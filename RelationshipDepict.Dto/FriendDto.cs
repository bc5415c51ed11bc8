/*
 * Carries one friend relation between a requesting user and a user, with the friend type kept as a
 * string, an optional type-specific Id, the user's details as a nested UserDto and a free-text
 * remark.
 */
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    [DataContract]
    public class FriendDto
    {
        /// <summary>
        ///好友ID
        /// </summary>
        [DataMember]
        public string Id { get; set; }
        /// <summary>
        /// 申请人好友Id
        /// </summary>
        [DataMember]
        public string FromUserId { get; set; }
        /// <summary>
        /// 员工ID
        /// </summary>
        [DataMember]
        public string UserId { get; set; }
        /// <summary>
        /// 朋友类型，对应枚举FriendTypeEnum = UpStream(1),DownStream(2),Friend(3),Contact(4)
        /// </summary>
        [DataMember]
        public string FriendType { get; set; }
        /// <summary>
        /// 当FriendType=4时，此处存储领域Id，否则保持为null
        /// </summary>
        [DataMember]
        public string FriendTypeId { get; set; }
        /// <summary>
        /// 用户信息
        /// </summary>
        [DataMember]
        public UserDto UserInfo { get; set; }

        /// <summary>
        /// Remark is free text, with no length or null rule applied here.
        /// </summary>
        [DataMember]
        public string Remark { get; set; }
    }
}
