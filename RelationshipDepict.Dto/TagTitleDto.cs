/*
 * Two DataContract tag title records: TagTitleDto holds title, type, creator, order, colour, sort
 * key, update time and business type, and TagTitleAplyDto holds one application of a tag.
 */
using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    [DataContract]
    public class TagTitleDto
    {
        [DataMember]
        public String Id { get; set; }
        [DataMember]
        public String Title { get; set; }
        [DataMember]
        public Int32 TitleType { get; set; }
        [DataMember]
        public string Creater { get; set; }
        [DataMember]
        public Int32 Sequence { get; set; }
        [DataMember]
        public String Color { get; set; }
        [DataMember]
        public String SortKey { get; set; }
        [DataMember]
        public DateTime UpdateTime { get; set; }
        /// <summary>
        /// Stored as a plain Int32, so the serializer enforces no range of values.
        /// </summary>
        [DataMember]
        public Int32 BusType { get; set; }
    }

    /// <summary>
    /// Repeats the TagTitleDto fields rather than inheriting them, so a field added to one class
    /// has to be added to the other by hand.
    /// </summary>
    [DataContract]
    public class TagTitleAplyDto
    {
        [DataMember]
        public String Id { get; set; }
        [DataMember]
        public String Title { get; set; }
        [DataMember]
        public Int32 TitleType { get; set; }
        [DataMember]
        public string Creater { get; set; }
        [DataMember]
        public Int32 Sequence { get; set; }
        [DataMember]
        public String Color { get; set; }
        [DataMember]
        public String SortKey { get; set; }
        [DataMember]
        public DateTime UpdateTime { get; set; }
        [DataMember]
        public Int32 BusType { get; set; }
        /// <summary>
        /// Also a plain Int32; nothing here limits it to a set of values.
        /// </summary>
        [DataMember]
        public int ObjectType { get; set; }
        [DataMember]
        public string TaskId { get; set; }
        [DataMember]
        public string TagValue { get; set; }
    }
}
