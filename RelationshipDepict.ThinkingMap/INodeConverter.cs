using System;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 节点转换接口
    /// 实现创建节点模型 
    /// 以及对节点模型进行扩展
    /// </summary>
    public interface INodeConverter
    {
        /// <summary>
        /// 根节点转换
        /// </summary>
        /// <returns></returns>
        OrgTeamViewModel Converter(object model);
        /// <summary>
        /// Two overloads: one tests a key string, the other a model, to decide whether this
        /// converter handles it. Complate then finishes the node that Converter built.
        /// </summary>
        bool CheckKey(string key);
        bool CheckKey(object model);
        /// <summary>
        /// 创建模型后 对类进行补充
        /// 底层创建模型后对扩展进行进行扩展
        /// </summary>
        /// <returns></returns>
        void Complate(OrgTeamViewModel node);
    }
}
