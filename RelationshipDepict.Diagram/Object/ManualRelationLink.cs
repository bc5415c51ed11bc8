/*
 * Relation line drawn by hand between two objects. On top of RelationLinkBase it carries a line
 * type, endpoint names, an arrow direction and endpoint groups, and it converts itself to a
 * ManualRelationshipDto.
 */
using RelationshipDepict.Dto;
using Miverio.IA.Infrastructure.Core;
using System;

namespace RelationshipDepict.Diagram.Object
{
    /// <summary>
    /// 人工分析自定义线
    /// </summary>
    public class ManualRelationLink : RelationLinkBase
    {
        /// <summary>
        /// 线类型
        /// </summary>
        public ManualRelationshipTypeEnum LineType { get; set; }

        public string SourceName
        {
            get;
            set;
        }
        public string TargetName
        {
            get;
            set;
        }

        /// <summary>
        /// 是否单箭头
        /// </summary>
        public CapDirection CapDir { get; set; }

        /// <summary>
        /// 设置分组
        /// </summary>
        public string SourceGroup { get; set; }

        /// <summary>
        /// 设置分组
        /// </summary>
        public string TargetGroup { get; set; }

        /// <summary>
        /// The DTO receives only Id, both endpoint Ids, TaskId, OperationType, the enum name of
        /// LineType as Type, and Content as Value. Names, CapDir and groups are left out.
        /// </summary>
        public ManualRelationshipDto MapToDto()
        {
            var dto = new ManualRelationshipDto
            {
                Id = this.Id,
                ObjecTOne = SourceId,
                ObjectTwo = TargetId,
                TaskId = TaskId
            };
            dto.OperationType = OperationType;
            dto.Type = LineType.ToString();
            dto.Value = Content;
            return dto;
        }

        /// <summary>
        /// OperationType is set to 0 on the result of MapTo only when ignoreOperationType is true.
        /// </summary>
        public override object GetData(bool ignoreOperationType)
        {
            var linkBase = this.MapTo<ManualRelationLink, ManualRelationLink>();
            if (ignoreOperationType)
            {
                linkBase.OperationType = 0;
            }
            return linkBase;
        }
    }
}
