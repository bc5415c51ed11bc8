// Stands in for the routers of Telerik UI for WPF diagrams (Telerik.Windows.Diagrams.Core.IRouter, Telerik.Windows.Controls.Diagrams.Extensions.OrgTreeRouter): a router gives the bend points of a connection.
using System.Collections.Generic;
using System.Windows;
using Telerik.Windows.Diagrams.Core;

namespace Telerik.Windows.Diagrams.Core
{
    public interface IRouter
    {
        IList<Point> GetRoutePoints(IConnection connection);
    }
}

namespace Telerik.Windows.Controls.Diagrams.Extensions
{
    /// <summary>Routes org-chart connections with right angles: out of the parent, along the level gap (ConnectionOuterSpacing from the parent), into the child.</summary>
    public class OrgTreeRouter : IRouter
    {
        public double ConnectionOuterSpacing { get; set; } = 20;

        public TreeLayoutType TreeLayoutType { get; set; }

        public IList<Point> GetRoutePoints(IConnection connection)
        {
            var points = new List<Point>();
            if (connection.Source == null || connection.Target == null)
            {
                return points;
            }
            var from = connection.Source.Bounds;
            var to = connection.Target.Bounds;
            bool horizontal = TreeLayoutType == TreeLayoutType.TreeRight || TreeLayoutType == TreeLayoutType.TreeLeft || TreeLayoutType == TreeLayoutType.LeftToRight || TreeLayoutType == TreeLayoutType.RightToLeft || TreeLayoutType == TreeLayoutType.MindmapHorizontal;
            if (horizontal)
            {
                double x = to.Left >= from.Right ? from.Right + ConnectionOuterSpacing : from.Left - ConnectionOuterSpacing;
                points.Add(new Point(x, from.Top + from.Height / 2));
                points.Add(new Point(x, to.Top + to.Height / 2));
            }
            else
            {
                double y = to.Top >= from.Bottom ? from.Bottom + ConnectionOuterSpacing : from.Top - ConnectionOuterSpacing;
                points.Add(new Point(from.Left + from.Width / 2, y));
                points.Add(new Point(to.Left + to.Width / 2, y));
            }
            return points;
        }
    }
}
