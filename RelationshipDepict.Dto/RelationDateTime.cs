/*
 * Holds a minimum time and a maximum time as a nullable pair for DataContract serialization.
 */
namespace RelationshipDepict.Dto
{
    using System;
    using System.Runtime.Serialization;
    /// <summary>
    /// Either bound can be null independently of the other.
    /// </summary>
    [DataContract]
    public class RelationDateTime
    {
        [DataMember]
        /// <summary>
        /// 最大交易时间
        /// </summary>
        public DateTime? MaxDateTime { get; set; }
        [DataMember]
        /// <summary>
        /// 最小交易时间
        /// </summary>
        public DateTime? MinDateTime { get; set; }
    }
}
