// Stands in for the diagram enumerations, constants and tree-layout settings of Telerik UI for WPF (Telerik.Windows.Diagrams.Core).
using System.Collections.Generic;
using System.Windows;

namespace Telerik.Windows.Diagrams.Core
{
    public enum TreeLayoutType
    {
        TreeDown,
        TreeUp,
        TreeLeft,
        TreeRight,
        TipOverTree,
        RadialTree,
        MindmapHorizontal,
        MindmapVertical,
        TopToBottom,
        BottomToTop,
        LeftToRight,
        RightToLeft,
    }

    /// <summary>
    /// This enumeration has only Tree. Telerik's also has Sugiyama.
    /// </summary>
    public enum LayoutType
    {
        Tree,
    }

    /// <summary>
    /// This enumeration has two tools. Telerik's also has path, pencil, text and connector tools.
    /// </summary>
    public enum MouseTool
    {
        PointerTool,
        PanTool,
    }

    public enum Alignment
    {
        Left,
        Top,
        Right,
        Bottom,
    }

    public enum ConnectionType
    {
        Polyline,
        Bezier,
        Spline,
    }

    public enum CapType
    {
        None,
        Arrow1Filled,
    }

    /// <summary>Diagram-wide settings, shared by every diagram in the process.</summary>
    public static class DiagramConstants
    {
        public static double ZoomScaleFactor { get; set; } = 1.1;

        public static double MaximumZoom { get; set; } = 5;

        public static double MinimumZoom { get; set; } = 0.1;

        public static double ConnectorActivationRadius { get; set; } = 20;

        public static double ContainerMargin { get; set; } = 10;
    }

    public class TreeLayoutSettings
    {
        public TreeLayoutSettings()
        {
            Roots = new List<IShape>();
        }

        public TreeLayoutType TreeLayoutType { get; set; }

        public IList<IShape> Roots { get; }

        public double HorizontalSeparation { get; set; } = 90;

        public double VerticalSeparation { get; set; } = 50;

        public double UnderneathVerticalTopOffset { get; set; }

        public double UnderneathHorizontalOffset { get; set; }

        public double UnderneathVerticalSeparation { get; set; }

        public double VerticalDistance { get; set; }

        public Size TotalMargin { get; set; }

        public bool KeepComponentsInOneRadialLayout { get; set; }

        public double RadialFirstLEvelSeparation { get; set; }

        public double RadialSeparation { get; set; }
    }
}
