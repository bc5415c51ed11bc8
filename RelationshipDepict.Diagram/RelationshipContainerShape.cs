/*
 * A diagram container shape with hover-driven collapse handling and moving of inner connections.
 * The collapse toggle shows on mouse enter and hides on leave, but stays visible while the shape
 * is collapsed. Collapsing shrinks the width to MinWidth, and expanding restores the width saved
 * at collapse. When the container moves after loading, connections with both ends inside it shift
 * by the same offset, and their points are copied into the link's line style.
 */
using RelationshipDepict.Diagram.Object;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Diagrams.Core;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;

namespace RelationshipDepict.Diagram
{
    public class RelationshipContainerShape : RadDiagramContainerShape
    {
        /// <summary>
        /// Set by Loaded; until then UpdateChildrenPositions does not shift connections.
        /// </summary>
        bool isLoaded = false;

        public RelationshipContainerShape() : base()
        {
            MinWidth = 140;
            IsCollapsedChanged += RelationshipContainerShape_IsCollapsedChanged;
            this.MouseEnter += RelationshipContainerShape_MouseEnter;
            this.MouseLeave += RelationshipContainerShape_MouseLeave;
            this.Loaded += RelationshipContainerShape_Loaded;
        }

        private void RelationshipContainerShape_Loaded(object sender, RoutedEventArgs e)
        {
            isLoaded = true;
        }

        private void RelationshipContainerShape_MouseLeave(object sender, MouseEventArgs e)
        {
            // A collapsed shape keeps its toggle visible so it can still be expanded.
            if (toggleCollapseButton != null && !IsCollapsed)
            {
                toggleCollapseButton.Visibility = Visibility.Collapsed;
            }
        }

        private void RelationshipContainerShape_MouseEnter(object sender, MouseEventArgs e)
        {
            if (toggleCollapseButton != null)
            {
                toggleCollapseButton.Visibility = Visibility.Visible;
            }
        }

        RadToggleButton toggleCollapseButton;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // This is null when the template has no such part, which is why both mouse handlers
            // check for null.
            toggleCollapseButton = GetTemplateChild("ToggleCollapseButton") as RadToggleButton;
        }

        private void RelationshipContainerShape_IsCollapsedChanged(object sender, RoutedEventArgs e)
        {
            SetCollapsedContentWidth();
        }
        /// <summary>
        /// Holds the width captured at the moment of collapse, for restoring on expand.
        /// </summary>
        double tmp;
        internal void SetCollapsedContentWidth()
        {
            if (IsCollapsed)
            {
                tmp = Width;
                Width = MinWidth;
            }
            else
            {
                Width = tmp;
            }
        }

        protected override void UpdateChildrenPositions(Point oldPosition, Point newPosition)
        {
            base.UpdateChildrenPositions(oldPosition, newPosition);
            // Positioning during initial layout, before Loaded, must not move connection points.
            if (!isLoaded)
            {
                return;
            }
            // During a resize the children move for another reason, so the connections are left
            // alone.
            if (ServiceLocator!=null&& ServiceLocator.ResizingService != null && ServiceLocator.ResizingService.IsResizing)
            {
                return;
            }
            // Example: moving from (10,20) to (40,25) gives a translation of (30,5), which is
            // added to every connection point.
            Point translation = newPosition.Substract(oldPosition);
            // Connections with only one end inside are not shifted here.
            var containedConnections = Diagram.Connections.Where(T => this.Items.Contains(T.Source.Content) && this.Items.Contains(T.Target.Content));
            foreach (IConnection connection in containedConnections)
            {
                for (int i = 0; i < connection.ConnectionPoints.Count; i++)
                {
                    connection.ConnectionPoints[i] = connection.ConnectionPoints[i].Add(translation);
                }
                connection.Update(false);


                // The "LineStyle" entry of the link's Styles receives the shifted points, keeping
                // it in step with the moved route.
                var link = connection.Content as RelationshipLink;
                var lineStyle = link.Styles["LineStyle"] as LineStyles;
                lineStyle.ConnectionPoints = connection.ConnectionPoints;
            }
        }
    }
}
