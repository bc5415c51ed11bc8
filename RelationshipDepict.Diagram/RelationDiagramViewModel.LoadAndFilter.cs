/*
 * Loads a stored relationship chart onto the diagram canvas and shows or hides its elements
 * according to a filter. GetRSChart fetches the chart by id and deserializes it. It then adds the
 * nodes, wraps member items in group borders, draws only the links whose two ends were found, and
 * rebuilds each border's collapsed-link records before refreshing. Link checking is switched off
 * while links are added and switched back on, with a new undo service, whatever the outcome.
 * UpdateDiagram sets node and link visibility through ModelUtils.HandleDiagramUndoRedo and records
 * the earlier visibility so that the undo action can restore it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;

using Miverio.IA.Client.Cache;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;

using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;

namespace RelationshipDepict.Diagram
{
    public partial class RelationDiagramViewModel : HViewModelBase
    {
        #region GetRSChart

        /// <summary>
        /// 获取图表的详细信息。
        /// </summary>
        /// <param name="id">图表的Id。</param>
        public void GetRSChart(string id)
        {
            // Any failure during the load is reported through ExceptionHelper.Show, and the
            // finally block still restores link checking.
            try
            {
                BusyIndicator.SetBusyContent("获取图表数据");
                GetCurrentTaskElements();
                RelationshipChartDto info = RelationshipServiceProxy.Instance.GetRSChart(id);
            
                Name = info.Name;
                // When the chart has no diagram data, only Name changes and the canvas is not
                // rebuilt.
                if (!string.IsNullOrEmpty(info.DiagramData))
                {
                    // Everything below reads Info.Nodes, Info.Groups, Info.Links and
                    // Info.FilterModelEntiry after this call.
                    Deserialize(info.DiagramData);
                 
                    // nodes maps an id to its diagram item, and group borders are added to it
                    // later. It is the only lookup used to resolve link endpoints, and links
                    // collects the created links for the border pass and the final refresh.
                    Dictionary<string, RelationshipNode> nodes = new Dictionary<string, RelationshipNode>();
                    List<RelationshipLink> links = new List<RelationshipLink>();

                    if (Info.FilterModelEntiry != null)
                    {
                        FilterModelEntiry = FilterModel.ToModel(Info.FilterModelEntiry);
                    }
                    
                    // WaitOne's result is ignored, so after 60 seconds the load continues whether
                    // or not the target view has signalled.
                    MainViewModel.TargetObjectView.LoadComplated.WaitOne(60000);
                    // Nodes are added in ascending NodeType order. If two nodes share an id, only
                    // the first created item goes into the map, so links attach to that one.
                    foreach (NodeModel node in Info.Nodes.OrderBy(n => n.NodeType))
                    {
                        var n = DiagramSource.AddNodeItem(node);
                        if (n != null && !nodes.ContainsKey(node.Id))
                        {
                            nodes.Add(node.Id, n);
                        }

                        if (n != null)
                        {
                            // A model found in ModelContainer for the same id replaces the item's
                            // Content.
                            ISynModel model = ModelContainer.Current.GetObject(node.Id);
                            if (model != null)
                            {
                                n.Content = model;
                            }
                        }
                    }

                    // The borders are kept so that the collapse pass below can run after all links
                    // exist.
                    var broders = new List<BorderBase>();
                    foreach (var g in Info.Groups)
                    {
                        var border = g.CreateGroupBorder();
                        border.IsCollapsedCommand = new Telerik.Windows.Controls.DelegateCommand(IsCollapsedCommandExecuted);
                        border.IsInEditModeChanged = BordeTextEdit;
                        foreach (var T in DiagramSource.InternalItems.Where(T => g.Items.Contains(T.Id)))
                        {
                            border.AddItem(T);
                        }

                        DiagramSource.AddNode(border);
                        // Dictionary.Add throws when a border id is already in the map, for
                        // example when it equals a node id, and the outer catch then reports the
                        // load as failed.
                        nodes.Add(border.Id, border);
                        broders.Add(border);
                    }

                    // Link checking stays off while the links are added in bulk and is turned back
                    // on in the finally block.
                    DiagramSource.IsCheckLinks = false;
                    foreach (LinkModel link in Info.Links)
                    {
                        // A link is created only when both of its ends resolved. If its target
                        // node was never added, the link is skipped and is also left out of links.
                        if (nodes.ContainsKey(link.SourceId) && nodes.ContainsKey(link.TargetId))
                        {
                            var l = DiagramSource.AddLinkItem(link, nodes[link.SourceId], nodes[link.TargetId]);
                            links.Add(l);
                        }
                    }
                    #region 加载折叠信息

                    // Each entry in ItemContainerRelationKeyDic lists link keys. The matching
                    // loaded links are copied into TempContainerRelationLinkDic under their
                    // GetKey, and an entry that matches no link is dropped.
                    foreach (var border in broders)
                    {
                        for (int i = 0; i < border.ItemContainerRelationKeyDic.Count; i++)
                        {
                            List<string> keys = border.ItemContainerRelationKeyDic.ElementAt(i).Value;
                            IEnumerable<RelationshipLink> TempContainerRelationLinkDics = links.Where(T => keys.Contains(T.GetKey));
                            if (TempContainerRelationLinkDics.Count() > 0)
                            {
                                foreach (var item in TempContainerRelationLinkDics)
                                {
                                    border.TempContainerRelationLinkDic.Add(item.GetKey, item);
                                }

                            }
                            else
                            {
                                border.ItemContainerRelationKeyDic.Remove(border.ItemContainerRelationKeyDic.ElementAt(i).Key);
                                // The step back keeps the index on the same position after a
                                // removal. For example, with 3 entries, removing entry 0 leaves 2,
                                // i becomes -1 and then 0 again, so the entry that moved into
                                // position 0 is still checked.
                                i--;
                            }
                        }
                    }
                   
                    #endregion

                    DiagramSource.DataStatistics();
                    
                    RefreshDiagramData(nodes, links);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "获取画布详细信息失败。");
            }
            finally
            {
                // Replacing the undo service after the load means none of the history from the old
                // service carries over.
                if (DiagramSource != null)
                {
                    DiagramSource.IsCheckLinks = true;
                    DiagramSource.UndoRedoService = new HUndoRedoService();
                }
            }
        }
        #endregion

        #region UpdateDiagram

        /// <summary>
        /// 根据过滤条件更新画布显示。
        /// </summary>
        /// <param name="isClear">指示是过滤还是取消过滤显示。</param>
        public void UpdateDiagram(bool isClear)
        {
            // Every phone link is paired with every bank link. With 2 phone links and 3 bank links
            // there are 6 pairs and 12 entries, with repeats. If either kind is absent, the list
            // stays empty and filtering collapses every node that is not a border.
            var filterLinks = new List<RelationLinkBase>();

            var bankLinks = DiagramSource.InternalLinks.Where(I => I.Content is BankRelationLink).Select(I => I.Content).Cast<BankRelationLink>().ToList();
            var phoneLinks = DiagramSource.InternalLinks.Where(I => I.Content is PhoneRelationLink).Select(I => I.Content).Cast<PhoneRelationLink>();
            phoneLinks.SelectMany(p => bankLinks, (p, b) => new { pL = p, bL = b }).ToList()
                .ForEach(T =>
                {
                    filterLinks.Add(T.pL);
                    filterLinks.Add(T.bL);
                });

            // ToDictionary throws if two items share an Id.
            var nodes = DiagramSource.InternalItems.ToDictionary(I => I.Id);

            // Earlier visibility is recorded only in filter mode, so undoing a clear restores
            // nothing.
            var nodeVisibility = new Dictionary<string, Visibility>();
            var linkVisibility = new Dictionary<RelationshipLink, Visibility>();

            ModelUtils.HandleDiagramUndoRedo((redo) =>
            {
                foreach (var item in nodes)
                {
                    if (isClear)
                    {
                        item.Value.Visibility = Visibility.Visible;
                        item.Value.IsHide = false;
                    }
                    else
                    {
                        // Only the first visibility seen for a node is kept, so running redo again
                        // does not overwrite the state that undo returns to.
                        if (!nodeVisibility.ContainsKey(item.Key))
                        {
                            nodeVisibility.Add(item.Key, item.Value.Visibility);
                        }
                        //重叠元素过滤条件之外即隐藏。
                        if (filterLinks.Exists(T => T.SourceId == item.Key || T.TargetId == item.Key))
                        {
                            // The node is an endpoint of at least one phone or bank link.
                            item.Value.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            //如果是聚合Border则不隐藏。
                            if (!(item.Value is BorderBase))
                            {
                                // Borders are left unchanged here, and their visibility is decided
                                // from their members below.
                                item.Value.Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                }

                //刷新聚合元素依赖节点的显示状态，聚合节点不能单独隐藏。
                foreach (var item in nodes.Where(t => t.Value is BorderBase))
                {
                    // This check runs in both modes. A border with no items satisfies All and is
                    // collapsed even when the filter is cleared.
                    if ((item.Value as BorderBase).InternalItems.All(t => t.Visibility != Visibility.Visible || t.IsHide))
                    {
                        item.Value.Visibility = Visibility.Collapsed;
                    }
                }

                //更新连线状态。
                foreach (var link in DiagramSource.InternalLinks)
                {
                    if (isClear)
                    {
                        link.Visibility = Visibility.Visible;
                        link.IsHide = false;
                    }
                    else
                    {
                        // As with nodes, the first recorded state of each link is the one restored
                        // on undo.
                        if (!linkVisibility.ContainsKey(link))
                        {
                            linkVisibility.Add(link, link.Visibility);
                        }

                        // In filter mode a link is shown only when both of its end nodes are visible.
                        link.Visibility = link.Source != null && link.Source.Visibility == Visibility.Visible
                            && link.Target != null && link.Target.Visibility == Visibility.Visible
                            ? Visibility.Visible : Visibility.Collapsed;
                    }
                }

                DiagramSource.DataStatistics();
            }, (undo) =>
            {
                // Undo touches only the recorded items and derives IsHide from the restored
                // visibility.
                foreach (var item in nodes)
                {
                    if (nodeVisibility.ContainsKey(item.Key))
                    {
                        item.Value.Visibility = nodeVisibility[item.Key];
                        item.Value.IsHide = item.Value.Visibility == Visibility.Collapsed;
                    }
                }

                foreach (var link in DiagramSource.InternalLinks)
                {
                    // Links created after the filter ran have no recorded state and are left as
                    // they are.
                    if (link != null && linkVisibility.ContainsKey(link))
                    {
                        link.Visibility = linkVisibility[link];
                        link.IsHide = link.Visibility == Visibility.Collapsed;
                    }
                }

                // The statistics are recomputed after each redo and undo so they match the
                // restored visibility.
                DiagramSource.DataStatistics();
            });
        }

        #endregion
    }
}
