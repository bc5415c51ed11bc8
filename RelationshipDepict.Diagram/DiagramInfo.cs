/*
 * Defines the saved form of a relationship diagram and converts live nodes, links and group
 * borders to and from it. Each content object is stored as the data it serialises to, together
 * with that data's full type name. When Content comes back from JSON as a token, GetContent uses
 * ContentConverter to rebuild an object of the recorded type. Groups refer to their members only
 * by node id.
 */
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 关系图保存的内容：视图、筛选条件、节点、分组与连线
    /// </summary>
    public class DiagramInfo
    {
        public Rect? Viewport { get; set; }

        /// <summary>
        /// 缩放，默认 1
        /// </summary>
        public double Zoom { get; set; } = 1;

        /// <summary>
        /// 筛选条件
        /// </summary>
        public FilterModelDto FilterModelEntiry { get; set; }

        /// <summary>
        /// Lists start empty rather than null, so code can add to a new DiagramInfo without a null
        /// check.
        /// </summary>
        public List<NodeModel> Nodes { get; set; } = new List<NodeModel>();

        public List<GroupModel> Groups { get; set; } = new List<GroupModel>();

        public List<LinkModel> Links { get; set; } = new List<LinkModel>();
    }

    /// <summary>
    /// 保存的节点
    /// </summary>
    public class NodeModel
    {
        public string Id { get; set; }

        /// <summary>
        /// 节点类型，加载时按此排序
        /// </summary>
        public int NodeType { get; set; }

        public Point Position { get; set; }

        public Visibility Visibility { get; set; }

        /// <summary>
        /// 节点内容（人员、号码、账号等）
        /// </summary>
        public object Content { get; set; }

        public Font FontStyle { get; set; }

        public Outline OutlineStyle { get; set; }

        /// <summary>
        /// 内容的类型名（本程序集中的类型）
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// 按保存的类型名还原内容；类型不在本程序集中时为 null
        /// </summary>
        public object GetContent()
        {
            return ContentConverter.Read(ContentType, Content);
        }

        /// <summary>
        /// 保存节点：对象存为其数据（IModelSerialize.GetData，不带操作类型），打开时再由数据建对象
        /// </summary>
        public static NodeModel FromNode(RelationshipNode node)
        {
            var content = (node.Content as IModelSerialize)?.GetData(true) ?? node.Content;
            // Serialisable content is stored as GetData(true), which clears the operation type.
            // Other content, or a null result from GetData, falls back to the node content as is.
            // The recorded type name is that of the stored data; a PersonInfoModel node records
            // the PersonDto type its GetData returns. Font and Outline are kept only when present
            // and of the right type, otherwise null.
            return new NodeModel
            {
                Id = node.Id,
                Position = node.Position,
                Visibility = node.Visibility,
                Content = content,
                ContentType = content?.GetType().FullName,
                FontStyle = node.Styles.ContainsKey("Font") ? node.Styles["Font"] as Font : null,
                OutlineStyle = node.Styles.ContainsKey("Outline") ? node.Styles["Outline"] as Outline : null,
            };
        }
    }

    /// <summary>
    /// 保存的连线
    /// </summary>
    public class LinkModel
    {
        public string SourceId { get; set; }

        public string TargetId { get; set; }

        public object Content { get; set; }

        public Visibility Visibility { get; set; }

        public LineStyles LineStyle { get; set; }

        public string ContentType { get; set; }

        public object GetContent()
        {
            return ContentConverter.Read(ContentType, Content);
        }

        /// <summary>
        /// A null link gives null, and an end with no Source or Target is stored with a null id.
        /// </summary>
        public static explicit operator LinkModel(RelationshipLink link)
        {
            if (link == null)
                return null;
            var content = (link.Content as IModelSerialize)?.GetData(true) ?? link.Content;
            return new LinkModel
            {
                SourceId = link.Source?.Id,
                TargetId = link.Target?.Id,
                Content = content,
                ContentType = content?.GetType().FullName,
                Visibility = link.Visibility,
                LineStyle = link.Styles.ContainsKey("LineStyle") ? link.Styles["LineStyle"] as LineStyles : null,
            };
        }
    }

    /// <summary>
    /// 保存的分组框
    /// </summary>
    public class GroupModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public Point Position { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        /// <summary>
        /// 组内节点 Id
        /// </summary>
        public List<string> Items { get; set; } = new List<string>();

        /// <summary>
        /// 组内节点与折叠后临时连线键的对应
        /// </summary>
        public Dictionary<string, List<string>> ItemContainerRelationKeys { get; set; } = new Dictionary<string, List<string>>();

        /// <summary>
        /// Copies the border's id, name, geometry and the ids of its inner items in their current
        /// order.
        /// </summary>
        public static GroupModel FromBorder(BorderBase border)
        {
            var group = new GroupModel
            {
                Id = border.Id,
                Name = border.Name,
                Position = border.Position,
                Width = border.Width,
                Height = border.Height,
                Items = border.InternalItems.Select(T => T.Id).ToList(),
            };
            // Entries go into the group's own dictionary, but each list is the same object the
            // border holds, not a copy.
            foreach (var pair in border.ItemContainerRelationKeyDic)
            {
                group.ItemContainerRelationKeys[pair.Key] = pair.Value;
            }
            return group;
        }

        /// <summary>
        /// 按保存的内容建分组框（组内节点由调用方加入）
        /// </summary>
        public BorderBase CreateGroupBorder()
        {
            // Items is not used here; the border gets only its geometry and relation keys.
            var border = new BorderBase
            {
                Id = Id,
                Name = Name,
                Position = Position,
                Width = Width,
                Height = Height,
            };
            // As in FromBorder, the key lists are handed over by reference, so the record and the
            // border share them.
            foreach (var pair in ItemContainerRelationKeys)
            {
                border.ItemContainerRelationKeyDic[pair.Key] = pair.Value;
            }
            return border;
        }
    }

    /// <summary>
    /// 保存内容的还原：只认本程序集中的类型
    /// </summary>
    internal static class ContentConverter
    {
        /// <summary>
        /// Content that is null, has no type name, or is not a JSON token comes back unchanged. A
        /// token is converted with ToObject into the named type.
        /// </summary>
        public static object Read(string typeName, object content)
        {
            if (content == null || string.IsNullOrEmpty(typeName))
                return content;
            var token = content as JToken;
            if (token == null)
                return content;
            // Lookup is by full name in this assembly only; a name it cannot find yields null
            // rather than an exception.
            var type = typeof(ContentConverter).Assembly.GetType(typeName);
            return type == null ? null : token.ToObject(type);
        }
    }
}
