using System.Collections.Generic;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// A batch of labels paired with the kind of change made to them.
    /// </summary>
    public class CustomModifyTagModel
    {
        /// <summary>
        /// 初始化实例
        /// </summary>
        public CustomModifyTagModel()
        {

            // Starts with an empty list so callers can add to it without a null check.
            this.Tags = new List<CustomTagModel>();
        }

        /// <summary>
        /// 获取或设置 标签模型集合
        /// </summary>
        public List<CustomTagModel> Tags { get; set; }
        /// <summary>
        /// 获取或设置 操作类型
        /// </summary>
        public ModifyTagOperationEnum operationEnum { get; set; }
    }
}
