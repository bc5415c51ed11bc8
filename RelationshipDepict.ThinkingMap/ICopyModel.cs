using System.Collections.Generic;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 复制接口
    /// </summary>
    public interface ICopyModel
    {
        /// <summary>
        /// 获取复制数据 对导入数据进行复制 Dto至模型层的映射
        /// </summary>
        /// <returns></returns>
        ICopyModel GetDeepCopyData();
        /// <summary>
        /// 变更重要度数值
        /// </summary>
        /// <returns></returns>
        void ChangeImportanceValue(Dictionary<string, object> dic);
    }
}
