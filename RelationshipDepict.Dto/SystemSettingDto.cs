/*
 * A key/value setting record with a description and modify time, exchanged through DataContract
 * members.
 */
using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    [DataContract]
    public class SystemSettingDto
    {
        [DataMember]
        public String Id { get; set; }
        [DataMember]
        public String Key { get; set; }
        [DataMember]
        public String Value { get; set; }
        [DataMember]
        public String Descript { get; set; }
        [DataMember]
        public DateTime ModifyTime { get; set; }
        /// <summary>
        /// Nullable, so null, meaning not set, stays distinct from false.
        /// </summary>
        [DataMember]
        public Nullable<Boolean> ISFIXED { get; set; }
    }
}
