/*
 * Wraps a stored DataTemplateDto as a row for template management. The constructor copies the
 * display fields once and keeps the DTO in Model, so later edits to these properties do not reach
 * Model.
 */
using System;
namespace RelationshipDepict.Import
{
    using RelationshipDepict.Dto;

    [Serializable]
    public class TemplateModel : BaseManageModel
    {
        /// <summary>
        /// 构造
        /// </summary>
        public TemplateModel(DataTemplateDto model)
        {
            this.Model = model;
            // A null model throws here.
            this.Id = model.Id;
            this.Name = model.Name;
            // Shows the enum name for the stored number. A value that has no enum member shows as
            // the number itself.
            this.TemplateType = ((RelationshipDepict.Dto.Enum.TemplateTypes)model.TemplateType).ToString();
            // Creator is always this fixed text, whatever the DTO holds.
            this.Creator = "本人";
            this.IsShare = model.IsShare;
            this.CreateTime = model.CreateTime;
            this.Remark = model.Remark;
            this.Source = model.Source;
            this.Origin = model.Origin;
            this.Area = model.Area;
        }

        /// <summary>
        /// 模型 Model
        /// </summary>
        internal DataTemplateDto Model { get; private set; }


        /// <summary>
        /// 模板名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 模板类型
        /// </summary>
        public string TemplateType { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        public string Creator { get; set; }

        /// <summary>
        /// 是否共享
        /// </summary>
        public bool IsShare { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 是否是自动生成
        /// </summary>
        public string Source { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        public string Origin { get; set; }

        public string Area { get; set; }
    }
}
