using System;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// One application of a label to an object, tied by TitleId to the label and by TaskId to a
    /// task.
    /// </summary>
    public class CustomApplyTagModel
    {
        /// <summary>
        /// 获取或设置 标签关系模型的唯一Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 获取或设置使用的标签的唯一Id
        /// </summary>
        public string TitleId { get; set; }

        /// <summary>
        /// 获取或设置 类别
        /// </summary>
        public int ObjectType { get; set; }

        /// <summary>
        /// 获取或设置 图谱项目编号
        /// </summary>
        public string TaskId { get; set; }

        /// <summary>
        /// 获取或设置 使用的标签的值
        /// </summary>
        public string TagValue { get; set; }

        /// <summary>
        /// 获取或设置 创建者
        /// </summary>
        public string Creater { get; set; }

        /// <summary>
        /// 获取或设置 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
    }
}
