/*
 * Mirrors a thinking chart row for export files: its identity and name, the diagram data text,
 * sort order and top flag, creator and modifier with their times, synergy and binding fields,
 * thumbnail bytes and an MD5 string. As a DataContract with unnamed DataMembers, each member is
 * written under its own name.
 */
using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// A thinking chart (t_rs_thinkingchart) as written into and read back from an exported chart file.
    /// </summary>
    [DataContract]
    public class ThinkingChartSerializeDto
    {
        /// <summary>
        /// Renaming a member changes the name written to files, so files exported earlier would no
        /// longer fill it.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Diagramdata { get; set; }

        [DataMember]
        public int Sort { get; set; }

        [DataMember]
        public string Creatorid { get; set; }

        /// <summary>
        /// The DateTime members are not nullable, so a file that lacks one reads back as
        /// DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime Createtime { get; set; }

        [DataMember]
        public string Modifyerid { get; set; }

        [DataMember]
        public DateTime Modifytime { get; set; }

        [DataMember]
        public bool IsTop { get; set; }

        [DataMember]
        public int State { get; set; }

        [DataMember]
        public bool HasSynergy { get; set; }

        [DataMember]
        public byte[] Thumbnail { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public DateTime OpenTime { get; set; }

        [DataMember]
        public string Subject { get; set; }

        [DataMember]
        public bool IsRename { get; set; }

        [DataMember]
        public string MD5 { get; set; }

        [DataMember]
        public string BindUser { get; set; }

        [DataMember]
        public string UserId { get; set; }

        [DataMember]
        public string DiagramId { get; set; }
    }
}
