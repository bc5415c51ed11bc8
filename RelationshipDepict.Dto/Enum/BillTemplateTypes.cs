/*
 * Two bill template kinds; 普通模板 is 0, the value an unset field takes.
 */
using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto.Enum
{
    [DataContract]
    public enum BillTemplateTypes
    {
        [EnumMember]
        普通模板 = 0,

        [EnumMember]
        反洗钱模板 = 1,
    }
}
