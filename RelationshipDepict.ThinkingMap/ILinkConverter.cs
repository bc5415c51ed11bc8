using System;


namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 连线转换接口
    /// 实现创建连线模型
    /// 以及对连线模型进行扩展
    /// </summary>
    public interface ILinkConverter
    {
        /// <summary>
        /// 根节点转换
        /// </summary>
        /// <returns></returns>
        Link Converter(object model);
        /// <summary>
        /// Two overloads: one tests a key string, the other a model, to decide whether this
        /// converter handles it.
        /// </summary>
        bool CheckKey(string key);
        bool CheckKey(object model);
    }
}
