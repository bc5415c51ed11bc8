/*
 * Refreshes the connections of the enclosing OrgChartDiagram whenever the attached Border changes
 * size. On each size change it switches every connection's auto-update suppression off and then
 * back on, so all connections end up suppressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.ThinkingMap
{
    public class ShapeBorderBehavior : Behavior<Border>
    {
        public ThinkingMapShapeBase Shape
        {
            get { return (ThinkingMapShapeBase)GetValue(ShapeProperty); }
            set { SetValue(ShapeProperty, value); }
        }
        public static readonly DependencyProperty ShapeProperty = DependencyProperty.Register(nameof(Shape), typeof(ThinkingMapShapeBase), typeof(ShapeBorderBehavior));

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.SizeChanged += AssociatedObject_SizeChanged;
        }

        void AssociatedObject_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Looks for an enclosing OrgChartDiagram; when none is found, the size change is
            // ignored.
            OrgChartDiagram diagram = VisualTreeHelperEx.FindVisualParent<OrgChartDiagram>(AssociatedObject);
            if (diagram != null)
            {
                // Each connection is cast to RadDiagramConnection. The off-then-on order leaves
                // automatic updates suppressed once both passes finish.
                diagram.Connections?.ForEach(x => RadDiagramConnection.SetIsAutoUpdateSuppressed((RadDiagramConnection)x, false));

                diagram.Connections?.ForEach(x => RadDiagramConnection.SetIsAutoUpdateSuppressed((RadDiagramConnection)x, true));
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.SizeChanged -= AssociatedObject_SizeChanged;
        }
    }
}
