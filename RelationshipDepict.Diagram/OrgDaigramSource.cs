/*
 * Adapts the relationship diagram source to an organization tree. The constructor sets global zoom
 * limits, and Loaded installs a tip-over tree router before running base loading. Adding a child,
 * reparenting and removing nodes each rebuild links and then run auto layout. Removing a node also
 * removes all descendants reachable through its outgoing links, but company nodes cannot be
 * removed.
 */
using RelationshipDepict.Diagram;
using RelationshipDepict.Diagram.Object;
using System;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls.Diagrams.Extensions;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.Diagram
{
    public class OrgDaigramSource : RelationshipDiagramSource
    {
        public OrgDaigramSource():base()
        {
            // DiagramConstants is static, so these zoom settings apply to every diagram once any
            // instance is constructed.
            DiagramConstants.ZoomScaleFactor = 1.5;
            DiagramConstants.MaximumZoom = 4;
            DiagramConstants.MinimumZoom = 0.1;
        }
        public override void Loaded(object obj)
        {
            // Without a diagram there is nothing to route, so base loading is skipped too.
            if (this.Diagram==null)
            {
                return;
            }
            this.Diagram.RouteConnections = true;
            var router = new OrgTreeRouter() { ConnectionOuterSpacing = 10, TreeLayoutType = TreeLayoutType.TipOverTree };
            this.Diagram.RoutingService.Router = router;
            base.Loaded(obj);
        }
        public override bool RemoveItem(RelationshipNode node)
        {
            // Company nodes are refused, and the caller gets false with nothing changed.
            if (node.Content is CompanyInfoModel)
            {
                return false;
            }
            RemoveChilds(node);
            base.RemoveItem(node);
            this.Diagram.AutoLayoutAsync(8);
            return true;
        }
        private void RemoveChilds(RelationshipNode node)
        {
            // The query also collects links with a null end, so dangling links are cleared as
            // well; ToList takes a snapshot because the loop removes links.
            var links = this.InternalLinks.Where(T=> {
                return T.Source == node ||
                  T.Source == null ||
                  T.Target == null ||
                  T.Target == node; }
            ).ToList();
            foreach (var item in links)
            {
                // A recursive call may already have removed a link in this snapshot, so it is
                // skipped.
                if (!this.InternalLinks.Contains(item))
                {
                    continue;
                }
                this.RemoveLink(item); 
                // Only outgoing links are followed, and self-links are skipped to stop endless
                // recursion. Example: for A→B→C, removing A drops link A-B, recurses into B to
                // drop B-C and then C, and only after that removes B.
                if (item.Target != null && item.Source == node && item.Target != node)
                {
                    RemoveChilds(item.Target);
                    base.RemoveItem(item.Target);
                }
            }
        }
        public  void AddChildNodeItem(RelationshipNode parent, RelationshipNode node)
        {
            base.AddNode(node);
            var link = new RelationshipDepict.Diagram.Object.ManualRelationLink();
            base.AddLinkItem(link, parent, node);
            // Diagram is null-checked here, unlike in RemoveItem and RestParent.
            this.Diagram?.AutoLayoutAsync(8);
        }
        internal void RestParent(RelationshipLink oldLink, RelationshipNode parent, RelationshipNode node)
        {
            // The old link is removed first, then a new manual link joins the new parent to the
            // node.
            RemoveLink(oldLink);
            var link = new RelationshipDepict.Diagram.Object.ManualRelationLink();
            base.AddLinkItem(link, parent, node);
            this.Diagram.AutoLayoutAsync(8);
        }
    }
}
