// Stand-in for the outside library Winista.Text.HtmlParser (Parser, nodes, tags, NodeList and
// NodeClassFilter): a small tolerant HTML parser that builds a node tree and finds nodes by
// class. Text is kept as written (entities such as &nbsp; are not decoded); attribute names are
// kept upper-case.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Winista.Text.HtmlParser.Filters;
using Winista.Text.HtmlParser.Lex;
using Winista.Text.HtmlParser.Nodes;
using Winista.Text.HtmlParser.Tags;
using Winista.Text.HtmlParser.Util;

namespace Winista.Text.HtmlParser
{
    public interface INode
    {
        INode Parent { get; }

        NodeList Children { get; }

        string ToPlainTextString();
    }

    public interface ITag : INode
    {
        string TagName { get; }

        Hashtable Attributes { get; }

        string GetAttribute(string name);
    }

    public interface NodeFilter
    {
        bool Accept(INode node);
    }

    public class Parser
    {
        private readonly string html;

        private Parser(string html)
        {
            this.html = html ?? string.Empty;
        }

        /// <summary>A parser over the given HTML text; the text is already decoded, so the charset is not used.</summary>
        public static Parser CreateParser(string html, string charset)
        {
            return new Parser(html);
        }

        /// <summary>Every node of the document, at any depth and in document order, that the filter accepts.</summary>
        public NodeList Parse(NodeFilter filter)
        {
            NodeList roots = HtmlLexer.Parse(html);
            var result = new NodeList();
            foreach (INode node in roots.ToNodeArray())
            {
                if (filter == null || filter.Accept(node))
                {
                    result.Add(node);
                }
                result.AddAll(node.Children?.SearchFor(filter));
            }
            return result;
        }
    }
}

namespace Winista.Text.HtmlParser.Util
{
    public class NodeList
    {
        private readonly List<INode> nodes = new List<INode>();

        public INode this[int index]
        {
            get { return nodes[index]; }
        }

        public int Size()
        {
            return nodes.Count;
        }

        public void Add(INode node)
        {
            nodes.Add(node);
        }

        internal void AddAll(NodeList list)
        {
            if (list != null)
            {
                nodes.AddRange(list.nodes);
            }
        }

        public INode[] ToNodeArray()
        {
            return nodes.ToArray();
        }

        /// <summary>The nodes of the given class (or a subclass) among these nodes and all their descendants.</summary>
        public NodeList SearchFor(Type classType)
        {
            return SearchFor(new NodeClassFilter(classType));
        }

        internal NodeList SearchFor(NodeFilter filter)
        {
            var result = new NodeList();
            foreach (INode node in nodes)
            {
                if (filter == null || filter.Accept(node))
                {
                    result.Add(node);
                }
                if (node.Children != null)
                {
                    result.AddAll(node.Children.SearchFor(filter));
                }
            }
            return result;
        }
    }
}

namespace Winista.Text.HtmlParser.Filters
{
    public class NodeClassFilter : NodeFilter
    {
        private readonly Type type;

        public NodeClassFilter(Type type)
        {
            this.type = type;
        }

        public bool Accept(INode node)
        {
            return node != null && type.IsInstanceOfType(node);
        }
    }
}

namespace Winista.Text.HtmlParser.Nodes
{
    public abstract class AbstractNode : INode
    {
        public INode Parent { get; internal set; }

        public NodeList Children { get; } = new NodeList();

        public virtual string ToPlainTextString()
        {
            var text = new StringBuilder();
            foreach (INode child in Children.ToNodeArray())
            {
                text.Append(child.ToPlainTextString());
            }
            return text.ToString();
        }
    }

    public class TextNode : AbstractNode
    {
        private readonly string text;

        public TextNode(string text)
        {
            this.text = text;
        }

        public override string ToPlainTextString()
        {
            return text;
        }
    }

    public class TagNode : AbstractNode, ITag
    {
        public string TagName { get; internal set; }

        public Hashtable Attributes { get; } = new Hashtable();

        public string GetAttribute(string name)
        {
            return Attributes[name.ToUpperInvariant()] as string;
        }
    }
}

namespace Winista.Text.HtmlParser.Tags
{
    public class TableTag : TagNode { }

    public class TableRow : TagNode { }

    public class TableColumn : TagNode { }

    public class TableHeader : TableColumn { }

    public class Div : TagNode { }

    public class LinkTag : TagNode { }
}

namespace Winista.Text.HtmlParser.Lex
{
    internal static class HtmlLexer
    {
        private static readonly HashSet<string> VoidTags = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "area", "base", "br", "col", "embed", "hr", "img", "input", "link", "meta", "param", "source", "track", "wbr"
        };

        private static readonly HashSet<string> RawTextTags = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "script", "style" };

        public static NodeList Parse(string html)
        {
            var roots = new NodeList();
            var open = new List<TagNode>();
            int pos = 0;
            while (pos < html.Length)
            {
                int lt = html.IndexOf('<', pos);
                if (lt < 0)
                {
                    AddText(html.Substring(pos), roots, open);
                    break;
                }
                if (lt > pos)
                {
                    AddText(html.Substring(pos, lt - pos), roots, open);
                }
                if (string.CompareOrdinal(html, lt, "<!--", 0, 4) == 0)
                {
                    int end = html.IndexOf("-->", lt + 4, StringComparison.Ordinal);
                    pos = end < 0 ? html.Length : end + 3;
                    continue;
                }
                int gt = FindTagEnd(html, lt + 1);
                if (gt < 0)
                {
                    AddText(html.Substring(lt), roots, open);
                    break;
                }
                string inner = html.Substring(lt + 1, gt - lt - 1);
                pos = gt + 1;
                if (inner.StartsWith("!", StringComparison.Ordinal) || inner.StartsWith("?", StringComparison.Ordinal))
                {
                    continue;
                }
                if (inner.StartsWith("/", StringComparison.Ordinal))
                {
                    CloseTag(inner.Substring(1).Trim().ToLowerInvariant(), open);
                    continue;
                }
                bool selfClosing = inner.EndsWith("/", StringComparison.Ordinal);
                if (selfClosing)
                {
                    inner = inner.Substring(0, inner.Length - 1);
                }
                TagNode tag = CreateTag(inner);
                if (tag == null)
                {
                    AddText("<" + inner + ">", roots, open);
                    continue;
                }
                CloseImplied(tag.TagName, open);
                AddNode(tag, roots, open);
                if (RawTextTags.Contains(tag.TagName))
                {
                    int end = html.IndexOf("</" + tag.TagName, pos, StringComparison.OrdinalIgnoreCase);
                    end = end < 0 ? html.Length : end;
                    tag.Children.Add(new TextNode(html.Substring(pos, end - pos)) { Parent = tag });
                    int close = end < html.Length ? html.IndexOf('>', end) : -1;
                    pos = close < 0 ? html.Length : close + 1;
                    continue;
                }
                if (!selfClosing && !VoidTags.Contains(tag.TagName))
                {
                    open.Add(tag);
                }
            }
            return roots;
        }

        private static int FindTagEnd(string html, int start)
        {
            char quote = '\0';
            for (int i = start; i < html.Length; i++)
            {
                char c = html[i];
                if (quote != '\0')
                {
                    if (c == quote)
                    {
                        quote = '\0';
                    }
                }
                else if (c == '"' || c == '\'')
                {
                    quote = c;
                }
                else if (c == '>')
                {
                    return i;
                }
            }
            return -1;
        }

        private static TagNode CreateTag(string inner)
        {
            int i = 0;
            while (i < inner.Length && !char.IsWhiteSpace(inner[i]))
            {
                i++;
            }
            string name = inner.Substring(0, i).ToLowerInvariant();
            if (name.Length == 0 || !char.IsLetter(name[0]))
            {
                return null;
            }
            TagNode tag;
            switch (name)
            {
                case "table": tag = new TableTag(); break;
                case "tr": tag = new TableRow(); break;
                case "td": tag = new TableColumn(); break;
                case "th": tag = new TableHeader(); break;
                case "div": tag = new Div(); break;
                case "a": tag = new LinkTag(); break;
                default: tag = new TagNode(); break;
            }
            tag.TagName = name;
            ReadAttributes(inner.Substring(i), tag.Attributes);
            return tag;
        }

        private static void ReadAttributes(string text, Hashtable attributes)
        {
            int i = 0;
            while (i < text.Length)
            {
                while (i < text.Length && (char.IsWhiteSpace(text[i]) || text[i] == '/'))
                {
                    i++;
                }
                int start = i;
                while (i < text.Length && !char.IsWhiteSpace(text[i]) && text[i] != '=')
                {
                    i++;
                }
                if (i == start)
                {
                    break;
                }
                string name = text.Substring(start, i - start).ToUpperInvariant();
                string value = string.Empty;
                while (i < text.Length && char.IsWhiteSpace(text[i]))
                {
                    i++;
                }
                if (i < text.Length && text[i] == '=')
                {
                    i++;
                    while (i < text.Length && char.IsWhiteSpace(text[i]))
                    {
                        i++;
                    }
                    if (i < text.Length && (text[i] == '"' || text[i] == '\''))
                    {
                        char quote = text[i++];
                        int end = text.IndexOf(quote, i);
                        end = end < 0 ? text.Length : end;
                        value = text.Substring(i, end - i);
                        i = end + 1;
                    }
                    else
                    {
                        start = i;
                        while (i < text.Length && !char.IsWhiteSpace(text[i]))
                        {
                            i++;
                        }
                        value = text.Substring(start, i - start);
                    }
                }
                attributes[name] = value;
            }
        }

        // A new row closes an open cell or row of the same table; a new cell closes an open cell.
        private static void CloseImplied(string name, List<TagNode> open)
        {
            if (name != "tr" && name != "td" && name != "th")
            {
                return;
            }
            for (int i = open.Count - 1; i >= 0; i--)
            {
                string openName = open[i].TagName;
                if (openName == "table")
                {
                    return;
                }
                if (openName == "td" || openName == "th" || (name == "tr" && openName == "tr"))
                {
                    open.RemoveRange(i, open.Count - i);
                    if (name != "tr" || openName == "tr")
                    {
                        return;
                    }
                }
            }
        }

        private static void CloseTag(string name, List<TagNode> open)
        {
            for (int i = open.Count - 1; i >= 0; i--)
            {
                if (open[i].TagName == name)
                {
                    open.RemoveRange(i, open.Count - i);
                    return;
                }
            }
        }

        private static void AddText(string text, NodeList roots, List<TagNode> open)
        {
            if (text.Length > 0)
            {
                AddNode(new TextNode(text), roots, open);
            }
        }

        private static void AddNode(AbstractNode node, NodeList roots, List<TagNode> open)
        {
            if (open.Count == 0)
            {
                roots.Add(node);
                return;
            }
            TagNode parent = open[open.Count - 1];
            node.Parent = parent;
            parent.Children.Add(node);
        }
    }
}
