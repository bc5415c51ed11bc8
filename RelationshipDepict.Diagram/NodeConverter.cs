/*
 * Turns model objects into diagram nodes and links through delegates the caller assigns. A
 * converter claims a model either by a string key or by the model's exact runtime type, so
 * subclasses of T are not matched. Converter casts with as, so a model of another type reaches the
 * delegate as null. With no delegate set, it returns null.
 */
using System;
using System.Windows;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 节点转换接口：由模型创建关系图节点
    /// </summary>
    public interface INodeConverter
    {
        /// <summary>
        /// 由模型创建节点
        /// </summary>
        RelationshipNode Converter(object model);

        /// <summary>
        /// 按键名判断是否由本转换器处理
        /// </summary>
        bool CheckKey(string key);

        /// <summary>
        /// 按模型判断是否由本转换器处理
        /// </summary>
        bool CheckKey(object model);

        /// <summary>
        /// 节点加入图后对节点进行补充
        /// </summary>
        void Complate(RelationshipNode node);
    }

    /// <summary>
    /// 连线转换接口：由模型创建关系图连线
    /// </summary>
    public interface ILinkConverter
    {
        RelationshipLink Converter(object model);

        bool CheckKey(string key);

        bool CheckKey(object model);
    }

    /// <summary>
    /// 按模型类型 T（或给定键名）创建节点的转换器
    /// </summary>
    public class NodeConverter<T> : INodeConverter where T : class
    {
        public NodeConverter()
        {
        }

        public NodeConverter(string key)
        {
            Key = key;
        }

        /// <summary>
        /// 键名，为空时只按类型匹配
        /// </summary>
        public string Key { get; set; }

        public Func<T, RelationshipNode> ConverterDelegate { get; set; }

        /// <summary>
        /// 节点加入图后执行，可为空
        /// </summary>
        public Action<RelationshipNode> ComplateDelegate { get; set; }

        public RelationshipNode Converter(object model)
        {
            return ConverterDelegate?.Invoke(model as T);
        }

        public void Complate(RelationshipNode node)
        {
            // Does nothing when no ComplateDelegate is set.
            ComplateDelegate?.Invoke(node);
        }

        public bool CheckKey(string key)
        {
            // A null Key never matches, not even a null argument; the comparison is ordinal and
            // case-sensitive.
            return Key != null && Key == key;
        }

        public bool CheckKey(object model)
        {
            // Exact type test: for NodeConverter<PersonInfoModel>, a PersonInfoModel matches but
            // an object of a subclass does not.
            return model != null && model.GetType() == typeof(T);
        }
    }

    /// <summary>
    /// 按模型类型 T（或给定键名）创建连线的转换器
    /// </summary>
    public class LinkConverter<T> : ILinkConverter where T : class
    {
        public LinkConverter()
        {
        }

        public LinkConverter(string key)
        {
            Key = key;
        }

        public string Key { get; set; }

        public Func<T, RelationshipLink> ConverterDelegate { get; set; }

        public RelationshipLink Converter(object model)
        {
            return ConverterDelegate?.Invoke(model as T);
        }

        public bool CheckKey(string key)
        {
            return Key != null && Key == key;
        }

        public bool CheckKey(object model)
        {
            return model != null && model.GetType() == typeof(T);
        }
    }
}
