/*
 * Holds the saved state of one diagram: view settings such as zoom, background, viewport, grid and
 * layout, plus the node and link models and a theme id.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 图信息
    /// </summary>
    public class DiagramInfo
    {
        public double Zoom { get; set; } = 1;
        public Color Background { get; set; } = Colors.White;
        public Rect? Viewport { get; set; }
        public bool IsGridding { get; set; }
        public StyleColorModel HBackground { get; set; }
        public TreeLayoutType LayoutType { get; set; }
        /// <summary>
        /// Nodes and Links stay null until assigned, unlike Zoom and Background, which have
        /// defaults.
        /// </summary>
        public List<NodeModel> Nodes { get; set; }
        public List<LinkModel> Links { get; set; }
        public string ThemeId { get; set; }
    }
}
