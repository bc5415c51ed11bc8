using Miverio.IA.Infrastructure.Core;
using System.Windows;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 模型动态配置
    /// </summary>
    public class ModelDynanmic
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string ModelPropertyKey { get; set; }

        /// <summary>
        /// 给新建item是赋值
        /// </summary>
        public string DefaultValue { get; set; }
       
        /// <summary>
        /// 获取模型指定项的表达式
        /// </summary>
        public string GetModelProperty { get; set; }
        /// <summary>
        /// 设置模型指定项的表达式
        /// </summary>
        public string SetModelProperty { get; set; }

        /// <summary>
        /// 模型类型
        /// </summary>
        public System.Type ModelType { get; set; }

        /// <summary>
        /// 是否多选
        /// </summary>
        public bool IsMultiple { get; set; }
        /// <summary>
        /// 是否必要
        /// </summary>
        public bool IsMust { get; set; }
        /// <summary>
        /// 对应的要素类型（与要素类型的 Meaning 相同）
        /// </summary>
        public RelationshipDepict.Dto.Enum.ElementTypeEnum ModelElementTypeEnum { get; set; }
    }


}
