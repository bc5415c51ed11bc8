/*
 * Folds incoming goods, network and transport models into the diagram so that models of one kind
 * sharing a Name end up on one merged node. Each method runs inside one undo/redo transaction and
 * follows the same steps. It indexes the diagram items by Id, pools the models already on the
 * diagram with the incoming ones, and groups the pool by Name. Every group of two or more becomes
 * a merged model, placed on an existing node or a new one. Incoming models in no such group are
 * then added as nodes or written over the item with their Id.
 */
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;

namespace RelationshipDepict.Diagram
{
    public partial class RelationDiagramViewModel : HViewModelBase
    {
        /// <summary>
        /// Example: item "a" named "Pump" is on the diagram and incoming model "b" is also named
        /// "Pump". The group is [a, b], the merged model takes Id "a" and b's Icon, item "a" gets
        /// the merged content, and both Ids go to MergeIntoNode.
        /// </summary>
        private void MergeSameNameGoodsInfoModel(List<GoodsInfoModel> incomingModels)
        {
            // Every node change below sits in this transaction, which is closed when the using
            // block ends, even if a step throws.
            using (GetUndoRedoService().BeginTransaction(MergeGoods))
            {
                // Built once before any change, so nodes added later are absent and keys keep old
                // Ids even after an item's Id is reassigned; ToDictionary throws if two items
                // share an Id.
                var dictionary = DiagramSource.InternalItems.ToDictionary(K => K.Id, V => V);
                // Existing models come first in the Union, so within a group an on-diagram model
                // precedes incoming ones. The inner ToDictionary throws if two distinct existing
                // models share an Id. A name forms a group only when at least two models hold it,
                // whether both are incoming, both existing, or one of each.
                var sameNameGroups = DiagramSource.InternalItems.Where(T => T.Content is GoodsInfoModel)
                    .Select(T => T.Content as GoodsInfoModel).Distinct().ToDictionary(K => K.Id, V => V).Values
                    .Union(incomingModels).GroupBy(a => a.Name).Where(a => a.Count() > 1).ToList();
                foreach (var nv in sameNameGroups)
                {
                    var plist = nv.ToList();
                    var m = GetMergeGoods(plist);
                    // The first member's Id is an existing model's Id whenever the group holds
                    // one, so that item keeps its identity.
                    m.Id = plist.FirstOrDefault()?.Id ?? Guid.NewGuid().ToString();
                    // Taken from the first model in the incoming list whose Id matches a member;
                    // null when no incoming model matches.
                    m.Icon = incomingModels.FirstOrDefault(a => plist.Any(b => b.Id == a.Id))?.Icon;
                    m.OperationType = (int)ViewModelStatus.Merge;
                    if (dictionary.ContainsKey(m.Id))
                    {
                        var tempNode = dictionary[m.Id];
                        tempNode.Content = m;
                        tempNode.Id = m.Id;
                    }
                    else
                    {
                        // When the first Id names no item, as in an all-incoming group, any item
                        // carrying another member's Id is reused; only with no match is a new node
                        // added.
                        var tempNode = dictionary.Values.FirstOrDefault(a => plist.Any(b => b.Id == a.Id));
                        if (tempNode != null)
                        {
                            tempNode.Content = m;
                            tempNode.Id = m.Id;
                        }
                        else
                        {
                            DiagramSource.AddNodeItem(m);
                        }
                    }
                    // Receives all member Ids, not only the one the merged model kept.
                    MergeIntoNode(m, plist.Select(b => b.Id).ToList());
                }

                // Except skips every model handled in a group and also drops repeated incoming
                // models.
                foreach (var model in incomingModels.Except(sameNameGroups.SelectMany(a => a.ToList())))
                {
                    if (!dictionary.ContainsKey(model.Id))
                    {
                        DiagramSource.AddNodeItem(model);
                    }
                    else
                    {
                        var node = dictionary[model.Id];
                        node.Content = model;
                        node.Id = model.Id;
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as the goods merge, for network models, using GetMergeNetWork and the
        /// MergeNetWorks transaction.
        /// </summary>
        private void MergeSameNameNetWorkInfoModel(List<NetworkInfoModel> incomingModels)
        {
            using (GetUndoRedoService().BeginTransaction(MergeNetWorks))
            {
                var dictionary = DiagramSource.InternalItems.ToDictionary(K => K.Id, V => V);
                var sameNameGroups = DiagramSource.InternalItems.Where(T => T.Content is NetworkInfoModel)
                    .Select(T => T.Content as NetworkInfoModel).Distinct().ToDictionary(K => K.Id, V => V).Values
                    .Union(incomingModels).GroupBy(a => a.Name).Where(a => a.Count() > 1).ToList();
                foreach (var nv in sameNameGroups)
                {
                    var plist = nv.ToList();
                    var m = GetMergeNetWork(plist);
                    m.Id = plist.FirstOrDefault()?.Id ?? Guid.NewGuid().ToString();
                    m.Icon = incomingModels.FirstOrDefault(a => plist.Any(b => b.Id == a.Id))?.Icon;
                    m.OperationType = (int)ViewModelStatus.Merge;
                    if (dictionary.ContainsKey(m.Id))
                    {
                        var tempNode = dictionary[m.Id];
                        tempNode.Content = m;
                        tempNode.Id = m.Id;
                    }
                    else
                    {
                        var tempNode = dictionary.Values.FirstOrDefault(a => plist.Any(b => b.Id == a.Id));
                        if (tempNode != null)
                        {
                            tempNode.Content = m;
                            tempNode.Id = m.Id;
                        }
                        else
                        {
                            DiagramSource.AddNodeItem(m);
                        }
                    }
                    MergeIntoNode(m, plist.Select(b => b.Id).ToList());
                }

                // Ungrouped models keep their own Id: new Ids become nodes, and known ones
                // overwrite that item's content.
                foreach (var model in incomingModels.Except(sameNameGroups.SelectMany(a => a.ToList())))
                {
                    if (!dictionary.ContainsKey(model.Id))
                    {
                        DiagramSource.AddNodeItem(model);
                    }
                    else
                    {
                        var node = dictionary[model.Id];
                        node.Content = model;
                        node.Id = model.Id;
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as the goods merge, for transport models, using GetMergeTransport and the
        /// MergeTransports transaction.
        /// </summary>
        private void MergeSameNameTransportInfoModel(List<TransportInfoModel> incomingModels)
        {
            using (GetUndoRedoService().BeginTransaction(MergeTransports))
            {
                var dictionary = DiagramSource.InternalItems.ToDictionary(K => K.Id, V => V);
                // Only items whose content is a TransportInfoModel join the pool, so transport
                // models never merge with goods or network models of the same name.
                var sameNameGroups = DiagramSource.InternalItems.Where(T => T.Content is TransportInfoModel)
                    .Select(T => T.Content as TransportInfoModel).Distinct().ToDictionary(K => K.Id, V => V).Values
                    .Union(incomingModels).GroupBy(a => a.Name).Where(a => a.Count() > 1).ToList();
                foreach (var nv in sameNameGroups)
                {
                    var plist = nv.ToList();
                    var m = GetMergeTransport(plist);
                    m.Id = plist.FirstOrDefault()?.Id ?? Guid.NewGuid().ToString();
                    m.Icon = incomingModels.FirstOrDefault(a => plist.Any(b => b.Id == a.Id))?.Icon;
                    m.OperationType = (int)ViewModelStatus.Merge;
                    if (dictionary.ContainsKey(m.Id))
                    {
                        var tempNode = dictionary[m.Id];
                        tempNode.Content = m;
                        tempNode.Id = m.Id;
                    }
                    else
                    {
                        var tempNode = dictionary.Values.FirstOrDefault(a => plist.Any(b => b.Id == a.Id));
                        if (tempNode != null)
                        {
                            tempNode.Content = m;
                            tempNode.Id = m.Id;
                        }
                        else
                        {
                            DiagramSource.AddNodeItem(m);
                        }
                    }
                    MergeIntoNode(m, plist.Select(b => b.Id).ToList());
                }

                foreach (var model in incomingModels.Except(sameNameGroups.SelectMany(a => a.ToList())))
                {
                    if (!dictionary.ContainsKey(model.Id))
                    {
                        DiagramSource.AddNodeItem(model);
                    }
                    else
                    {
                        var node = dictionary[model.Id];
                        node.Content = model;
                        node.Id = model.Id;
                    }
                }
            }
        }
    }
}
