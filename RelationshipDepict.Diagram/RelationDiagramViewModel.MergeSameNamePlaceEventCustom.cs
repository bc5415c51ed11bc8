/*
 * Merges incoming place, event and custom models into the diagram so that each name ends up on a
 * single node. Each of the three merge methods opens an undo/redo transaction and pools the models
 * already on the diagram with the incoming ones. It then groups them by Name and collapses every
 * group of two or more into one merged model, built by GetMergePlace, GetMergeEvent or
 * GetMergeCustom. The merged model goes onto a matching node or a new one, and MergeIntoNode then
 * folds the other member nodes into it. Incoming models that belong to no group are added, or put
 * onto their node by Id.
 */
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Diagram;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Diagram
{
    public partial class RelationDiagramViewModel : HViewModelBase
    {
        /// <summary>
        /// 地点合并
        /// </summary>
        /// <param name="incomingModels"></param>
        void MergeSameNamePlaceInfoModel(List<PlaceInfoModel> incomingModels)
        {
            // All node changes below happen while the MergePlaces transaction is open; the using
            // block closes it on exit, including when an exception is thrown.
            using (GetUndoRedoService().BeginTransaction(MergePlaces))
            {
                // Snapshot of the nodes keyed by Id, taken once. ToDictionary throws if two nodes
                // share an Id, and nodes added or given a new Id later in this method are not
                // reflected here.
                var nodes = DiagramSource.InternalItems.ToDictionary(K => K.Id, V => V);
                // Distinct drops a model that is the content of more than one node, so this
                // ToDictionary fails only when two different place models share an Id.
                var diagramModels = DiagramSource.InternalItems.Where(T => T.Content is PlaceInfoModel)
                    .Select(T => (PlaceInfoModel)T.Content).Distinct().ToDictionary(K => K.Id, V => V);
                // Union lists diagram models before incoming ones and drops duplicates; only names
                // with at least two entries form a group. Example: a diagram place "Harbor" (Id A)
                // plus incoming "Harbor" (Id B) and "Market" (Id C) gives one group [A, B], and C
                // stays ungrouped.
                var sameNameGroups = diagramModels.Values
                    .Union(incomingModels)
                    .GroupBy(a => a.Name, a => a)
                    .Where(a => a.Count() > 1).ToList();
                foreach (var v in sameNameGroups)
                {
                    var members = v.ToList();
                    var vm = GetMergePlace(members);
                    // The merged model takes the first member's Id, which is the diagram model's
                    // Id when one exists (A in the example); a new GUID is used only if that Id is
                    // null.
                    vm.Id = members.FirstOrDefault()?.Id ?? Guid.NewGuid().ToString();
                    // The icon comes from the first incoming member of the group (B's icon in the
                    // example), or is null when the group holds only diagram models.
                    vm.Icon = incomingModels.FirstOrDefault(a => members.Any(b => b.Id == a.Id))?.Icon;
                    vm.OperationType = OperationType.Update;
                    // A node already carries the chosen Id, so its content is replaced in place.
                    if (nodes.ContainsKey(vm.Id))
                    {
                        var node = nodes[vm.Id];
                        node.Content = vm;
                        node.Id = vm.Id;
                    }
                    else
                    {
                        // One matching node receives the merged content; the nodes holding the
                        // other group members are folded into it below.
                        var nd = nodes.Values.FirstOrDefault(a => members.Any(b => b.Id == a.Id));
                        // Otherwise the first node whose Id matches any member is reused and
                        // re-identified with the merged Id.
                        if (nd != null)
                        {
                            nd.Content = vm;
                            nd.Id = vm.Id;
                        }
                        else
                        {
                            // No node holds any member, so the merged model gets a fresh node.
                            DiagramSource.AddNodeItem(vm);
                        }
                    }
                    // This runs after the node is settled, so MergeIntoNode can find it by
                    // content. Every member Id, including the one kept, is passed; the kept node
                    // itself is skipped there.
                    MergeIntoNode(vm, members.Select(b => b.Id).ToList());
                }
                // Incoming models that no group consumed are handled one by one: either put onto
                // the node with the same Id or added as new nodes.
                foreach (var model in incomingModels.Except(sameNameGroups.SelectMany(a => a.ToList())))
                {
                    if (!nodes.ContainsKey(model.Id))
                    {
                        DiagramSource.AddNodeItem(model);
                    }
                    else
                    {
                        var node = nodes[model.Id];
                        node.Content = model;
                        node.Id = model.Id;
                    }
                }
            }
        }

        /// <summary>
        /// 同名合并后，其余成员的节点并入合并节点：连线改接到合并节点，再删去这些节点
        /// </summary>
        private void MergeIntoNode(object merged, List<string> memberIds)
        {
            // The == on object compares references, so this finds the node whose Content is
            // exactly the merged instance.
            var node = DiagramSource.InternalItems.FirstOrDefault(T => T.Content == merged);
            // ToList snapshots the matches so the loop does not enumerate InternalItems while
            // FoldNodeInto changes it.
            foreach (var other in DiagramSource.InternalItems.Where(T => T != node && memberIds.Contains(T.Id)).ToList())
            {
                FoldNodeInto(other, node);
            }
        }

        /// <summary>
        /// 事件合并
        /// </summary>
        /// <param name="incomingModels"></param>
        void MergeSameNameEventInfoModel(List<EventInfoModel> incomingModels)
        {
            // Same steps as the place merge, applied to event models under the MergeEvents
            // transaction.
            using (GetUndoRedoService().BeginTransaction(MergeEvents))
            {
                var nodes = DiagramSource.InternalItems.ToDictionary(K => K.Id, V => V);
                var diagramModels = DiagramSource.InternalItems.Where(T => T.Content is EventInfoModel)
                    .Select(T => (EventInfoModel)T.Content).Distinct().ToDictionary(K => K.Id, V => V);
                var sameNameGroups = diagramModels.Values
                    .Union(incomingModels)
                    .GroupBy(a => a.Name, a => a)
                    .Where(a => a.Count() > 1).ToList();
                foreach (var v in sameNameGroups)
                {
                    var members = v.ToList();
                    var vm = GetMergeEvent(members);
                    // Id choice, icon and node placement follow the place merge: the first
                    // member's Id, and the icon from the first incoming member.
                    vm.Id = members.FirstOrDefault()?.Id ?? Guid.NewGuid().ToString();
                    vm.Icon = incomingModels.FirstOrDefault(a => members.Any(b => b.Id == a.Id))?.Icon;
                    vm.OperationType = OperationType.Update;
                    if (nodes.ContainsKey(vm.Id))
                    {
                        var node = nodes[vm.Id];
                        node.Content = vm;
                        node.Id = vm.Id;
                    }
                    else
                    {
                        var nd = nodes.Values.FirstOrDefault(a => members.Any(b => b.Id == a.Id));
                        if (nd != null)
                        {
                            nd.Content = vm;
                            nd.Id = vm.Id;
                        }
                        else
                        {
                            DiagramSource.AddNodeItem(vm);
                        }
                    }
                    MergeIntoNode(vm, members.Select(b => b.Id).ToList());
                }
                // Ungrouped incoming events are added, or replace the content of the node with
                // their Id.
                foreach (var model in incomingModels.Except(sameNameGroups.SelectMany(a => a.ToList())))
                {
                    if (!nodes.ContainsKey(model.Id))
                    {
                        DiagramSource.AddNodeItem(model);
                    }
                    else
                    {
                        var node = nodes[model.Id];
                        node.Content = model;
                        node.Id = model.Id;
                    }
                }
            }
        }

        /// <summary>
        /// 客观节点合并
        /// </summary>
        /// <param name="incomingModels"></param>
        void MergeSameNameCustomInfoModel(List<CustomInfoModel> incomingModels)
        {
            // Same steps again for custom models, recorded under MergeCustoms.
            using (GetUndoRedoService().BeginTransaction(MergeCustoms))
            {
                var nodes = DiagramSource.InternalItems.ToDictionary(K => K.Id, V => V);
                var diagramModels = DiagramSource.InternalItems.Where(T => T.Content is CustomInfoModel)
                    .Select(T => (CustomInfoModel)T.Content).Distinct().ToDictionary(K => K.Id, V => V);
                var sameNameGroups = diagramModels.Values
                    .Union(incomingModels)
                    .GroupBy(a => a.Name, a => a)
                    .Where(a => a.Count() > 1).ToList();
                foreach (var v in sameNameGroups)
                {
                    var members = v.ToList();
                    var vm = GetMergeCustom(members);
                    // As for places, the first member supplies the Id, and that member is a
                    // diagram model whenever one exists.
                    vm.Id = members.FirstOrDefault()?.Id ?? Guid.NewGuid().ToString();
                    vm.Icon = incomingModels.FirstOrDefault(a => members.Any(b => b.Id == a.Id))?.Icon;
                    vm.OperationType = OperationType.Update;
                    if (nodes.ContainsKey(vm.Id))
                    {
                        var node = nodes[vm.Id];
                        node.Content = vm;
                        node.Id = vm.Id;
                    }
                    else
                    {
                        var nd = nodes.Values.FirstOrDefault(a => members.Any(b => b.Id == a.Id));
                        if (nd != null)
                        {
                            nd.Content = vm;
                            nd.Id = vm.Id;
                        }
                        else
                        {
                            DiagramSource.AddNodeItem(vm);
                        }
                    }
                    MergeIntoNode(vm, members.Select(b => b.Id).ToList());
                }
                // Incoming custom models outside every name group go onto a new node or the node
                // with the same Id.
                foreach (var model in incomingModels.Except(sameNameGroups.SelectMany(a => a.ToList())))
                {
                    if (!nodes.ContainsKey(model.Id))
                    {
                        DiagramSource.AddNodeItem(model);
                    }
                    else
                    {
                        var node = nodes[model.Id];
                        node.Content = model;
                        node.Id = model.Id;
                    }
                }
            }
        }
    }
}
