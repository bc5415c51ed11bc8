/*
 * Numbers canvas relation kinds 0 to 2: canvas to object, canvas to manual relation, group to
 * object.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
namespace RelationshipDepict.Dto.Enum
{
    [DataContract]
    /// <summary>
    ///  画布对象关系类型
    /// </summary>
    public enum RelationTypes
    {
        /// <summary>
        /// 画布 *** 对象
        /// </summary>
        [EnumMember]
        画布与对象 = 0,

        [EnumMember]
        画布与手工关系 = 1,

        [EnumMember]
        分组与对象 = 2,
    }
}
