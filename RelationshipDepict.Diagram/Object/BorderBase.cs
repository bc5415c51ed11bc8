/*
 * Tracks the relationship nodes held in a diagram container and keeps two tables in step with
 * them: relationship keys per node Id, and the RelationshipLink per key. The constructor
 * subscribes to InternalItems, so removing a node from the container purges its keys and their
 * links from both tables. DeleteUndo and DeleteRedo share the Nodes list. DeleteUndo snapshots the
 * current items, and DeleteRedo re-adds that snapshot through AddItem, so DeleteUndo must run
 * first for DeleteRedo to restore anything.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.Diagram.Object
{
    public class BorderBase : ContainerNodelBase<RelationshipNode>
    {
        /// <summary>
        /// Starts empty, so calling DeleteRedo before any DeleteUndo adds nothing.
        /// </summary>
        private List<RelationshipNode> Nodes = new List<RelationshipNode>();

        /// <summary>
        /// 容器内节点的全部关系key
        /// </summary>
        private readonly Dictionary<string, List<string>> itemContainerRelationKeyDic = new Dictionary<string, List<string>>();

        /// <summary>
        /// 模板全部根节点关系集合
        /// </summary>
        private readonly Dictionary<string, RelationshipLink> tempContainerRelationLinkDic = new Dictionary<string, RelationshipLink>();

        public BorderBase()
        {
            InternalItems.CollectionChanged += InternalItems_CollectionChanged;
        }

        /// <summary>
        /// Reacts only to Remove actions and reads only OldItems[0]; a removed item that is not a
        /// RelationshipNode is ignored.
        /// </summary>
        private void InternalItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                var relationshipNode = e.OldItems[0] as RelationshipNode;
                if (relationshipNode == null)
                {
                    return;
                }

                RemoveItemContainerRelation(relationshipNode);
            }
        }

        /// <summary>
        /// Each key listed under the node's Id is removed from TempContainerRelationLinkDic, then
        /// the node's own entry is removed. Example: Id "n1" with keys ["k1","k2"] drops links k1
        /// and k2 and entry n1. An Id with no entry changes nothing.
        /// </summary>
        private void RemoveItemContainerRelation(RelationshipNode r)
        {
            List<string> relationKeys;
            if (this.ItemContainerRelationKeyDic.TryGetValue(r.Id, out relationKeys))
            {
                foreach (var key in relationKeys)
                {
                    this.TempContainerRelationLinkDic.Remove(key);
                }
                this.ItemContainerRelationKeyDic.Remove(r.Id);
            }
        }

        private void R_DeleteCompalted(RelationshipNode obj)
        {
            RemoveItemContainerRelation(obj);
        }

        /// <summary>
        /// Admits only RelationshipNode items and returns false for anything else without touching
        /// the container.
        /// </summary>
        public override bool AddItem(object item)
        {
            if (item is RelationshipNode)
            {
                return base.AddItem(item);
            }
            return false;
        }

        /// <summary>
        /// 撤销
        /// </summary>
        public void DeleteUndo()
        {
            // Builds a new list from the current items, replacing the previous snapshot, so later
            // container changes do not alter it.
            Nodes = new List<RelationshipNode>(InternalItems);
        }

        /// <summary>
        /// 还原
        /// </summary>
        public void DeleteRedo()
        {
            // The snapshot is kept after this loop, so a second call passes the same nodes through
            // AddItem again.
            foreach (var r in Nodes)
            {
                AddItem(r);
            }
        }

        /// <summary>
        /// 容器内节点的全部关系key
        /// </summary>
        public Dictionary<string, List<string>> ItemContainerRelationKeyDic => itemContainerRelationKeyDic;

        /// <summary>
        /// 容器内全部节点的关系集合
        /// </summary>
        public Dictionary<string, RelationshipLink> TempContainerRelationLinkDic => tempContainerRelationLinkDic;
    }
}
