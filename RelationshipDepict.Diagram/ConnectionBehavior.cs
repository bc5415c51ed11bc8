/*
 * Keeps a bindable point list in step with the bend points of a Telerik RadDiagramConnection,
 * using attached properties. Turning IsAttachConnector on makes each left-button release on the
 * connection push its ConnectionPoints into ConnectorPoints. IsSelectedExt becoming true pushes
 * them the same way. Any change of ConnectorPoints, from code or a binding, goes the other way and
 * rebuilds ConnectionPoints from the new list. Both directions end in OnConnectorPointsChanged,
 * because SetConnectorPoints is the only path back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Diagram
{
    public static class ConnectionBehavior
    {
        /// <summary>
        /// Defaults to false, so the mouse handler is only hooked once a value is set on a
        /// RadDiagramConnection.
        /// </summary>
        public static readonly DependencyProperty IsAttachConnectorProperty =
            DependencyProperty.RegisterAttached("IsAttachConnector", typeof(Boolean), typeof(ConnectionBehavior), new PropertyMetadata(false, IsAttachConnectorChanged));



        public static bool GetIsAttachConnector(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsAttachConnectorProperty);
        }

        public static void SetIsAttachConnector(DependencyObject obj, bool value)
        {
            obj.SetValue(IsAttachConnectorProperty, value);
        }

        private static void IsAttachConnectorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // On any element other than a RadDiagramConnection the property is stored but has no
            // effect.
            RadDiagramConnection rdc = d as RadDiagramConnection;
            if (rdc != null)
            {
                // Removing before adding leaves one subscription, however many times the value
                // changes.
                rdc.MouseLeftButtonUp -= Cnt_MouseLeftButtonUp;
                rdc.MouseLeftButtonUp += Cnt_MouseLeftButtonUp;

            }
        }

        private static void Cnt_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            RadDiagramConnection rdc = sender as RadDiagramConnection;

            if (rdc != null)
            {
                // A connection with no points leaves ConnectorPoints as it was, so an empty list
                // never overwrites a bound value from here.
                if (rdc.ConnectionPoints.Count > 0)
                {
                    SetConnectorPoints(rdc, rdc.ConnectionPoints);
                }
            }
        }

        /// <summary>
        /// The metadata gives no default, so the value stays null until a list is set.
        /// </summary>
        public static readonly DependencyProperty ConnectorPointsProperty =
       DependencyProperty.RegisterAttached("ConnectorPoints", typeof(IList<Point>), typeof(ConnectionBehavior), new FrameworkPropertyMetadata(OnConnectorPointsChanged));



        public static IList<Point> GetConnectorPoints(DependencyObject obj)
        {
            return (IList<Point>)obj.GetValue(ConnectorPointsProperty);
        }

        public static void SetConnectorPoints(DependencyObject obj, IList<Point> value)
        {
            obj.SetValue(ConnectorPointsProperty, value);
        }

        private static void OnConnectorPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadDiagramConnection rdc = d as RadDiagramConnection;
            if (rdc == null)
            {
                return;
            }

            var points = e.NewValue as IList<Point>;
            if (points != null)
            {
                // A copy is taken before Clear because the new value can be ConnectionPoints
                // itself, as passed from the mouse and selection handlers; clearing first would
                // empty the list being read and leave the connection with no points.
                var newPoints = points.ToList();
                rdc.ConnectionPoints.Clear();
                foreach (var point in newPoints)
                {
                    // The connection's old points are replaced by the new list. A point already added is
                    // skipped, so duplicates in the new list end up on it once.
                    if (!rdc.ConnectionPoints.Contains(point))
                    {
                        rdc.ConnectionPoints.Add(point);
                    }
                }
            }
        }




        /// <summary>
        /// 被选中
        /// </summary>
        public static readonly DependencyProperty IsSelectedExtProperty =
            DependencyProperty.RegisterAttached("IsSelectedExt", typeof(Boolean), typeof(ConnectionBehavior), new PropertyMetadata(false, OnIsSelectedExtChanged));

        public static bool GetIsSelectedExt(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsSelectedExtProperty);
        }

        public static void SetIsSelectedExt(DependencyObject obj, bool value)
        {
            obj.SetValue(IsSelectedExtProperty, value);
        }

        private static void OnIsSelectedExtChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadDiagramConnection rdc = d as RadDiagramConnection;
            if (rdc != null)
            {
                // Only a change to true pushes the points; changing to false does nothing.
                if (e.NewValue is bool)
                {
                    var isSelected = (bool)e.NewValue;
                    if (isSelected)
                    {
                        SetConnectorPoints(rdc, rdc.ConnectionPoints);
                    }
                }
            }
        }
    }
}
