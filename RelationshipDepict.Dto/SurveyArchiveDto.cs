/*
 * Carries a survey archive through DataContract serialization: identity, password, pin flag,
 * thumbnail bytes, audit times and users, an enabled flag, the tags applied to it and a record
 * count.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    [DataContract]
    public class SurveyArchiveDto
    {
        [DataMember]
        public String Id { get; set; }
        [DataMember]
        public String Name { get; set; }
        [DataMember]
        public String Code { get; set; }
        [DataMember]
        public String Password { get; set; }
        [DataMember]
        public Int32 IsTop { get; set; }
        [DataMember]
        public byte[] Thumbnail { get; set; }
        /// <summary>
        /// The DateTime fields are not nullable, so one that is never set holds DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime Opentime { get; set; }
        [DataMember]
        public DateTime CREATETIME { get; set; }
        [DataMember]
        public String CREATOR { get; set; }
        [DataMember]
        public DateTime MODIFYTIME { get; set; }
        [DataMember]
        public String Modifier { get; set; }
        [DataMember]
        public Int32 IsEnabled { get; set; }
        /// <summary>
        /// Derived from Password; any value assigned to it is ignored. It is true whenever Password is neither null
        /// nor empty.
        /// </summary>
        [DataMember]
        public bool IsEncryption { get { return !string.IsNullOrEmpty(Password); } private set { } }
        /// <summary>
        /// Each entry adds object type, task id and tag value to the tag title fields; the list is
        /// not initialised here, so it stays null until assigned.
        /// </summary>
        [DataMember]
        public List<TagTitleAplyDto> TagList { get; set; }
        [DataMember]
        public int RecordCount { get; set; }
    }
}
