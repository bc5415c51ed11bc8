/*
 * Numbers file kinds from 1, so an unset FileTypes value of 0 names no member.
 */
using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto.Enum
{
    [DataContract]
    public enum FileTypes
    {
        [EnumMember]
        话单流水 = 1,
        [EnumMember]
        银行流水 = 2,
        [EnumMember]
        银行开户 = 3,
        [EnumMember]
        WX = 4,
    }
}
