using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 组织机构实体类
    /// </summary>
    [DataContract]
    public class OrganizationDto : RelationshipDtoBase
    {
        /// <summary>
        /// 名称
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// 图标
        /// </summary>
        [DataMember]
        public string Icon { get; set; }

        /// <summary>
        /// 別名
        /// </summary>
        [DataMember]
        public string Nickname { get; set; }

        /// <summary>
        /// 职位
        /// </summary>
        [DataMember]
        public string Position { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Remark { get; set; }

        /// <summary>
        /// 关联人员
        /// </summary>
        [DataMember]
        public List<PersonDto> PersonList { get; set; }

        /// <summary>
        /// 标签列表
        /// </summary>
        [DataMember]
        public List<TagTitleAplyDto> TagList { get; set; }

        /// <summary>
        /// 当前组织机构的架构
        /// </summary>
        [DataMember]
        public OrganizationChartDto OrganizationChart { get; set; }

        /// <summary>
        /// 布控时间
        /// </summary>
        [DataMember]
        public DateTime? FollowTime { get; set; }

        /// <summary>
        /// 是否布控
        /// </summary>
        [DataMember]
        public int? IsFollow { get; set; } = 0;

        /// <summary>
        /// 布控排序
        /// </summary>
        [DataMember]
        public int? FollowSort { get; set; } = 0;
    }
}
