using System;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 节点转换器: builds the node view model for one content type.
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

        public string Key { get; set; }

        public Func<T, OrgTeamViewModel> ConverterDelegate { get; set; }

        public Action<OrgTeamViewModel> ComplateDelegate { get; set; }

        public OrgTeamViewModel Converter(object model)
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

        public void Complate(OrgTeamViewModel node)
        {
            ComplateDelegate?.Invoke(node);
        }
    }

    /// <summary>
    /// 连线转换器: builds the link view model for one content type.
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

        public Func<T, Link> ConverterDelegate { get; set; }

        public Link Converter(object model)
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
