/*
 * Numbers canvas element kinds 0 to 4; PHONE is 0, so an element whose type was never set reads as
 * a phone.
 */
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto.Enum
{
    [DataContract]
    /// <summary>
    ///     画布元素类型
    /// </summary>
    public enum ElementTypeEnum
    {
        /// <summary>
        ///     手机
        /// </summary>
        [EnumMember]
        PHONE = 0,

        [EnumMember]
        EMAIL = 1, // 邮箱
        [EnumMember]
        ACCOUNT = 2,
        [EnumMember]
        PASSPORT = 3,
        [EnumMember]
        WECHAT = 4
    }
}
