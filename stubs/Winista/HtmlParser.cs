// Stand-in for the outside library Winista.Text.HtmlParser (Parser, NodeList, NodeClassFilter and
// the table, row, cell, div and link tags) with the members HtmlToExcelHelper calls, as a thin
// layer over HtmlAgilityPack, which parses the HTML. Plain text is the text as written (entities
// such as &nbsp; are not decoded, comments are left out); attribute names are upper-case;
// Children holds the child elements.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;
using Winista.Text.HtmlParser.Nodes;
using Winista.Text.HtmlParser.Tags;
using Winista.Text.HtmlParser.Util;

namespace Winista.Text.HtmlParser
{
    public interface INode
    {
        NodeList Children { get; }

        string ToPlainTextString();
    }

    public interface ITag : INode
    {
        Hashtable Attributes { get; }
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

        /// <summary>Every element of the document, at any depth and in document order, that the filter accepts.</summary>
        public NodeList Parse(NodeFilter filter)
        {
            var document = new HtmlDocument { OptionFixNestedTags = true };
            document.LoadHtml(html);
            return new NodeList(document.DocumentNode.ChildNodes).SearchFor(filter);
        }
    }
}

namespace Winista.Text.HtmlParser.Util
{
    public class NodeList
    {
        private readonly List<INode> nodes;

        internal NodeList(IEnumerable<HtmlNode> elements)
        {
            nodes = elements.Where(n => n.NodeType == HtmlNodeType.Element).Select<HtmlNode, INode>(TagNode.Wrap).ToList();
        }

        public INode this[int index]
        {
            get { return nodes[index]; }
        }

        public int Size()
        {
            return nodes.Count;
        }

        public INode[] ToNodeArray()
        {
            return nodes.ToArray();
        }

        /// <summary>The nodes of the given class (or a subclass) among these nodes and all their descendants.</summary>
        public NodeList SearchFor(Type classType)
        {
            return SearchFor(new Filters.NodeClassFilter(classType));
        }

        internal NodeList SearchFor(NodeFilter filter)
        {
            return new NodeList(nodes.Cast<TagNode>().SelectMany(n => n.Element.DescendantsAndSelf())
                .Where(n => filter == null || filter.Accept(TagNode.Wrap(n))));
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
    public class TagNode : ITag
    {
        internal HtmlNode Element { get; private set; }

        internal static TagNode Wrap(HtmlNode element)
        {
            TagNode tag;
            switch (element.Name)
            {
                case "table": tag = new TableTag(); break;
                case "tr": tag = new TableRow(); break;
                case "td": case "th": tag = new TableColumn(); break;
                case "div": tag = new Div(); break;
                case "a": tag = new LinkTag(); break;
                default: tag = new TagNode(); break;
            }
            tag.Element = element;
            return tag;
        }

        public NodeList Children
        {
            get { return new NodeList(Element.ChildNodes); }
        }

        public Hashtable Attributes
        {
            get
            {
                var attributes = new Hashtable();
                foreach (HtmlAttribute attribute in Element.Attributes)
                {
                    attributes[attribute.Name.ToUpperInvariant()] = attribute.Value;
                }
                return attributes;
            }
        }

        public string ToPlainTextString()
        {
            return string.Concat(Element.Descendants().OfType<HtmlTextNode>().Select(t => t.Text));
        }
    }
}

namespace Winista.Text.HtmlParser.Tags
{
    public class TableTag : TagNode { }

    public class TableRow : TagNode { }

    public class TableColumn : TagNode { }

    public class Div : TagNode { }

    public class LinkTag : TagNode { }
}
