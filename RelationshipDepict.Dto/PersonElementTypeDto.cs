using System;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// Node of an element-type tree. Paretn_Id points at the parent Id and Depth gives the level.
    /// The misspelled member name is also the data contract member name. Renaming the property
    /// changes the wire name and breaks peers that still expect the old one, unless
    /// DataMember(Name) keeps it. Both timestamps default to DateTime.MinValue when unset.
    /// </summary>
    [DataContract]
    ///<summary>PersonElementTypeDto: </summary>
    public class PersonElementTypeDto : RelationshipDtoBase
    {
        #region fields

        /// <summary>
        /// 类型ID，编码规则来自LawsCase_PublicType表按顺序取得类型ID，类型ID
        /// </summary>
        [DataMember]
        public String Id { get; set; }

        /// <summary>
        /// 父ID，父ID
        /// </summary>
        [DataMember]
        public string Paretn_Id { get; set; }

        /// <summary>
        /// 类型级次，类型级次
        /// </summary>
        [DataMember]
        public int Depth { get; set; }

        /// <summary>
        /// 名称，名称
        /// </summary>
        [DataMember]
        public String Name { get; set; }

        /// <summary>
        /// 备注，备注
        /// </summary>
        [DataMember]
        public string Meaning { get; set; }

        /// <summary>
        /// 图标文件名，图标文件名
        /// </summary>
        [DataMember]
        public String Icon_File_Name { get; set; }

        /// <summary>
        /// 备注，备注
        /// </summary>
        [DataMember]
        public String Remark { get; set; }

        /// <summary>
        /// 创建时间 创建时间
        /// </summary>
        [DataMember]
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 创建人 创建人
        /// </summary>
        [DataMember]
        public String Creator { get; set; }

        /// <summary>
        /// 修改时间 修改时间
        /// </summary>
        [DataMember]
        public DateTime ModifyTime { get; set; }

        /// <summary>
        /// 修改者 修改者
        /// </summary>
        [DataMember]
        public String Modifier { get; set; }

        /// <summary>
        /// 是否可用，是否可用
        /// </summary>
        [DataMember]
        public int IsEnabled { get; set; }

        /// <summary>
        /// 是否入档（0 否，1入档），是否入档（0 否，1入档）
        /// </summary>
        [DataMember]
        public int IsArchives { get; set; }

        #endregion
    }
}
