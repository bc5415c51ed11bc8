/*
 * Carries one imported person row to the import service. It derives from ImportBase, so a batch
 * can travel in the List<ImportBase> that BaseImportHandler.Import serializes with protobuf. Its
 * protobuf member numbers fix its wire layout. Besides the identity and document fields, it holds
 * extension text, the follow flag and time, and display icons.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 导入到思维导图的人员一行，由 PersonForThinkImportHandler 生成。
    /// </summary>
    [DataContract]
    [ProtoContract(Name = "PersonForThinkDataDto")]
    public class PersonForThinkDataDto : ImportBase
    {
        /// <summary>
        /// Protobuf reads members by these numbers, 1 to 20. Once data has been written, a number
        /// must never change or be reused, and a new member takes 21 or above.
        /// </summary>
        [DataMember, ProtoMember(1)]
        public string PersonType { get; set; }

        /// <summary>
        /// Gender is a plain int; GenderEnum names only 0, as NotKnown.
        /// </summary>
        [DataMember, ProtoMember(2)]
        public int Gender { get; set; }

        [DataMember, ProtoMember(3)]
        public string Name { get; set; }

        [DataMember, ProtoMember(4)]
        public string Nationality { get; set; }

        [DataMember, ProtoMember(5)]
        public string Nickname { get; set; }

        [DataMember, ProtoMember(6)]
        public string IDCard { get; set; }

        [DataMember, ProtoMember(7)]
        public string Passport { get; set; }

        [DataMember, ProtoMember(8)]
        public string CarNO { get; set; }

        [DataMember, ProtoMember(9)]
        public string Position { get; set; }

        [DataMember, ProtoMember(10)]
        public string Address { get; set; }

        [DataMember, ProtoMember(11)]
        public string Remark { get; set; }

        [DataMember, ProtoMember(12)]
        public string Duty { get; set; }

        [DataMember, ProtoMember(13)]
        public int State { get; set; }

        [DataMember, ProtoMember(14)]
        public string Extend1 { get; set; }

        [DataMember, ProtoMember(15)]
        public string Extend2 { get; set; }

        [DataMember, ProtoMember(16)]
        public string Extend3 { get; set; }

        [DataMember, ProtoMember(17)]
        public string Extend5 { get; set; }

        /// <summary>
        /// IsFollow is a plain int; the IsFollow enum gives 1 as Follow.
        /// </summary>
        [DataMember, ProtoMember(18)]
        public int IsFollow { get; set; }

        [DataMember, ProtoMember(19)]
        public DateTime? FollowTime { get; set; }

        /// <summary>
        /// Holds AttachDto entries of the shape that GetCellPicValueByTemplate builds from picture
        /// cells.
        /// </summary>
        [DataMember, ProtoMember(20)]
        public List<AttachDto> DisplayIconList { get; set; }
    }
}
