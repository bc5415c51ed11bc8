/*
 * Tag kinds; 自定义标签 is 0, so it is the default value.
 */
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto.Enum
{
    [DataContract]
    public enum BusTypes
    {
        [EnumMember]
        自定义标签 = 0,

        [EnumMember]
        业务标签 = 1
    }
}
