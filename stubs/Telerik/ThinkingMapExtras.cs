// Stands in for RadDiagram.AutoFit(Thickness, bool) of Telerik UI for WPF (used by RelationshipDepict.ThinkingMap's thinking map):
// fits every shape, with the padding kept free around them, into the diagram; animation is not played.
using System;
using System.Windows;
using Telerik.Windows.Diagrams.Core;

namespace Telerik.Windows.Controls
{
    public static class ThinkingMapDiagramExtensions
    {
        public static void AutoFit(this RadDiagram diagram, Thickness padding, bool useAnimation)
        {
            var bounds = Rect.Empty;
            foreach (var shape in diagram.Shapes)
            {
                bounds.Union(shape.Bounds);
            }
            double width = diagram.ActualWidth - padding.Left - padding.Right;
            double height = diagram.ActualHeight - padding.Top - padding.Bottom;
            if (bounds.IsEmpty || bounds.Width <= 0 || bounds.Height <= 0 || width <= 0 || height <= 0)
            {
                return;
            }
            diagram.Zoom = Math.Max(DiagramConstants.MinimumZoom, Math.Min(DiagramConstants.MaximumZoom, Math.Min(width / bounds.Width, height / bounds.Height)));
            diagram.BringIntoView(new Rect(bounds.X * diagram.Zoom, bounds.Y * diagram.Zoom, bounds.Width * diagram.Zoom, bounds.Height * diagram.Zoom));
        }
    }
}
