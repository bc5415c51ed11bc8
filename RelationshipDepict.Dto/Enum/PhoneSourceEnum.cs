/*
 * Phone data sources; 未知 is 0, so an unset value reads as unknown.
 */
using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto.Enum
{
    [DataContract]
    public enum PhoneSourceEnum
    {
        [EnumMember]
        未知 = 0,

        [EnumMember]
        手机用户资料 = 1
    }
}
