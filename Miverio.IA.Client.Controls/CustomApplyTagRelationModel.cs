using System.Collections.Generic;
using System.Linq;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// Groups the label relations applied under one TagValue.
    /// </summary>
    public class CustomApplyTagRelationModel
    {
        /// <summary>
        /// 初始化实例
        /// </summary>
        public CustomApplyTagRelationModel()
        {
            this.ApplyTagModels = new List<CustomApplyTagModel>();
        }

        /// <summary>
        /// 获取或设置 使用的标签的值
        /// </summary>
        public string TagValue { get; set; }

        /// <summary>
        /// 获取或设置 使用的标签关系模型集合
        /// </summary>
        public List<CustomApplyTagModel> ApplyTagModels { get; set; }

        /// <summary>
        /// 获取 应用集合中是否包含指定标签
        /// </summary>
        /// <param name="tagId"></param>
        /// <returns></returns>
        public bool IsContainTag(string tagId)
        {
            // Matches on TitleId, the label's id, not on the relation's own Id.
            return this.ApplyTagModels.Any(t => t.TitleId == tagId);
        }
    }
}
