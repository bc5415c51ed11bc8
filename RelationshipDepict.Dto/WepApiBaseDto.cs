/*
 * Base contract carrying the interface version string, which ClientUseDto inherits.
 */
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    [DataContract]
    public class WepApiBaseDto
    {
        /// <summary>
        /// 接口版本
        /// </summary>
        [DataMember]
        public string Version { get; set; }
    }
}
