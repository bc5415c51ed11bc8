/*
 * Handles copy, select-all, save-as-template, subtree expand and collapse, paste, outline creation
 * and converter setup for the diagram behind this view model. Copy serializes the selected nodes
 * and every link touching them into a CopyData string on the clipboard, and Paste deserializes
 * such a string and rebuilds nodes and links under each selected item inside one undo transaction.
 * Outline creation groups the selected siblings into runs of consecutive Sort values and adds one
 * OutlineViewModel per run that no visible outline already covers. The converters registered by
 * InitConverters turn content models into diagram items; the int.MinValue index that Paste puts on
 * manual links is read back by the ManualRelationLink converter.
 */
using EvroNix.Schedules;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using EvroNix.DataSynchronization;
using EvroNix.Schedules.Model;
using EvroNix.Windows;
using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;
using Miverio.IA.Client.Windows;
using FileAndFolderConstants = RelationshipDepict.Import.FileAndFolderConstants;

namespace RelationshipDepict.ThinkingMap
{
    public partial class OrgDiagramViewModel : HViewModelBase
    {
        #region 属性

        #region 绑定于界面的数据

        /// <summary>
        /// Used as the diagram key for style lookups, both for a template's theme and for the
        /// default style of new outlines.
        /// </summary>
        public string Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Copied into pasted text nodes that carry a schedule, as their MasterDiagramId.
        /// </summary>
        public string MasterId { get; set; }
        /// <summary>
        /// A plain auto-property, so setting it raises no change notification by itself.
        /// </summary>
        public bool IsSelected { get; set; } = false;

        #endregion 绑定于界面的数据

        #endregion 属性

        #region 事件

        #region 复制

        /// <summary>
        /// Does nothing when no nodes are selected, so the clipboard keeps its old content. Any
        /// exception is logged and not rethrown, so a failed copy leaves the clipboard unchanged.
        /// </summary>
        private void CopyCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                var nodes = DiagramSource.GetFullSelectedNodes().Select(T => (NodeModel)T).ToList();
                if (nodes.Count > 0)
                {
                    var ids = nodes.Select(T => T.Id).ToList();
                    // A link is kept when either end is selected, so links reaching outside the
                    // selection are copied too. Paste relies on this: a link whose source was not
                    // copied marks its target as a root of the pasted fragment. Ordering by Index
                    // lets Paste re-add the links in their original order.
                    var links = DiagramSource.InternalLinks
                         .Where(t => ids.Contains(t.Source.Id) || ids.Contains(t.Target.Id))
                         .OrderBy(t => t.Index)
                         .Select(T => (LinkModel)T)
                         .ToList();

                    CopyData copyData = new CopyData()
                    {
                        NodeData = Serialize(nodes),
                        LinkData = Serialize(links),
                    };

                    // Two levels of serialization: nodes and links are each serialized into
                    // strings, and the CopyData holding both strings is serialized again under the
                    // custom data format.
                    HClipboard.SetData(Serialize(copyData), NODETEXT_DATAFORMAT);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }

        #endregion 复制

        #region 全选

        /// <summary>
        /// Select-all is always enabled.
        /// </summary>
        private void CanSelectAllCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// 全选
        /// </summary>
        private void SelectAllCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // The flag stays false while IsSelected is set on many items, and is restored only
            // after a single UpdateProperty and DataStatistics pass.
            CanUpdateProperty = false;

            // Only visible items are selected, so nodes and links inside collapsed subtrees stay
            // unselected.
            foreach (OrgTeamViewModel node in DiagramSource.InternalItems.Where(T => T.Visibility == Visibility.Visible))
            {
                node.IsSelected = true;
            }

            foreach (Link link in DiagramSource.InternalLinks.Where(T => T.Visibility == Visibility.Visible))
            {
                link.IsSelected = true;
            }

            UpdateProperty();
            DiagramSource?.DataStatistics();

            CanUpdateProperty = true;
            // Listeners are told once, with a null argument, after the whole selection is done.
            DiagramSelectionChanged?.Invoke(null);
        }

        #endregion 全选

        #region 保存模板

        /// <summary>
        /// Saving as a template is enabled only when nothing is selected.
        /// </summary>
        private void CanSaveToTemplateCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DiagramSource.SelectedItems.Count() == 0;
        }

        /// <summary>
        /// The thumbnail is taken before the dialog opens. The template is built and saved on a
        /// thread-pool task started from the dialog's confirm callback, so the dialog does not wait
        /// for the save. The theme comes from this diagram's default theme style, and a success
        /// message is published after the save.
        /// </summary>
        private void SaveToTemplateCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            byte[] Thumbnail = GetDiagramThumbnail();
            NavigationService.OpenWindow<DialogWindow>(new Uri("tortavio://SaveTemplateViewModel"), (HViewModelBase para) =>
            {
                if (para is SaveTemplateViewModel vm)
                {
                    // Default name shown in the dialog before the user edits it.
                    vm.Name = "自定义模板名称";
                    vm.ConfirmComplated = args =>
                    {
                        Task.Run(new Action(() =>
                        {
                            var model = new TemplateModel()
                            {
                                Id = Guid.NewGuid().ToString(),
                                IsSystem = false,
                                CanEdit = true,
                                CreateTime = DateTime.Now,
                                Name = args.Name,
                                PriviewName = args.PrivewName,
                                DiagramData = Serialize(),
                                ThemeId = ThinkingMapStyleCache.Instance.GetDiagramDefaultStyle(Id,DataEnum.主题).Id,
                                Creator = SystemContext.User?.UserID,
                                Thumbnail = Thumbnail
                            };
                            // User templates go to the local custom-template folder, marked as
                            // editable and not system-owned.
                            SaveToTemplate(model, FileAndFolderConstants.LocalApplicationCustomTemplatePath);
                            MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent, new LightMessageArgs() { Message = "模板保存成功", MessageImage = MessageImages.Success });
                        }));
                    };
                }
            }, null, false, true);
        }

        /// <summary>
        /// Same flow as the user template, but the dialog is taller and shows a preview. The
        /// template is marked as system-owned and not editable, its theme comes from the dialog's
        /// result, no creator is recorded, and no success message is published.
        /// </summary>
        private void SaveToSystemTemplateCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            byte[] Thumbnail = GetDiagramThumbnail();
            NavigationService.OpenWindow<DialogWindow>(new Uri("tortavio://SaveTemplateViewModel"), (HViewModelBase para) =>
            {
                if (para is SaveTemplateViewModel vm)
                {
                    vm.Name = "自定义模板名称";
                    vm.Height = 400;
                    vm.HasPriview = true;
                    vm.ConfirmComplated = args =>
                    {
                        Task.Run(new Action(() =>
                        {
                            var model = new TemplateModel()
                            {
                                Id = Guid.NewGuid().ToString(),
                                IsSystem = true,
                                CanEdit = false,
                                CreateTime = DateTime.Now,
                                Name = args.Name,
                                PriviewName = args.PrivewName,
                                ThemeId = args.ThemeId,
                                DiagramData = Serialize(),
                                Thumbnail = Thumbnail
                            };
                            // System templates go to a separate local folder from user templates.
                            SaveToTemplate(model, FileAndFolderConstants.LocalApplicationSystemTemplatePath);
                        }));
                    };
                }
            }, null, false, true);
        }

        #endregion 保存模板

        #region 切换子节点可见

        /// <summary>
        /// Sets IsExpanded on every descendant, depth first; each child's own subtree is handled
        /// before the child itself. The starting node is not changed. A child that is not an
        /// OrgTeamViewModel is skipped together with its subtree.
        /// </summary>
        private void ContractionChild(OrgTeamViewModel orgTeamViewModel, bool isExpanded)
        {
            if (orgTeamViewModel.Children is null)
                return;
            foreach (var childNode in orgTeamViewModel.Children)
            {
                if (childNode is OrgTeamViewModel node)
                {
                    ContractionChild(node, isExpanded);
                    node.SetIsExpanded(isExpanded);
                }
            }
        }

        /// <summary>
        /// Shows or hides every descendant and clears its selection, so hidden items cannot stay
        /// selected. At each level it also sets the links leaving that node. Example: collapsing A
        /// with child B and grandchild C hides B and C, and hides links A→B and B→C.
        /// </summary>
        internal void ToggleChildrenVisibility(HierarchicalNodeViewModel node, bool isExpanded)
        {
            Visibility visibility = isExpanded ? Visibility.Visible : Visibility.Collapsed;
            foreach (OrgTeamViewModel childNode in node.Children)
            {
                childNode.Visibility = visibility;
                childNode.IsSelected = false;
                ToggleChildrenVisibility(childNode, isExpanded);
            }

            // Only links whose source is the current node are changed; the recursion above reaches
            // the links of deeper nodes.
            DiagramSource.InternalLinks.Where(link => link.Source == node)
                .ToList()
                .ForEach(link =>
                {
                    link.Visibility = visibility;
                    link.IsSelected = false;
                });
        }

        #endregion 切换子节点可见

        #region 粘贴

        /// <summary>
        /// Returns at once when there is no diagram or no selection. Every selected item that is
        /// not an outline node gets its own copy of the pasted data, and one undo reverts the whole
        /// paste because everything runs inside the PasteItems transaction. Exceptions are logged
        /// and not rethrown.
        /// </summary>
        private void Paste(string dataStr)
        {
            try
            {
                if (DiagramSource == null || DiagramSource.SelectedItems.Count() == 0)
                {
                    return;
                }
                // Taken as a list before items are added, so the loop works on a fixed snapshot of
                // the selection.
                var selectItems = DiagramSource?.SelectedItems.ToList();

                using (GetUndoRedoService.BeginTransaction(PasteItems))
                {
                    OrgTeamViewModel model;
                    foreach (var selectItem in selectItems)
                    {
                        if (!(selectItem.Content is OutlineNodeInfoModel))
                        {
                            // Deserialized again for each target, so each selected item receives
                            // new node and link objects and not shared instances.
                            var copyData = Deserialize<CopyData>(dataStr.GetPasteCopyDateStr());
                            if (copyData != null)
                            {
                                var nodes = Deserialize<List<NodeModel>>(copyData.NodeData);
                                foreach (var node in nodes)
                                {
                                    var nodeContent = node.Content;

                                    // A pasted node with a schedule gets a new schedule identity.
                                    // It receives a new ScheduleId, this diagram and master, no
                                    // cloud id, the current user as creator and modifier, no
                                    // participants or reminders, and no attached files.
                                    if (nodeContent is TextInfoModel txt && txt.HasSchedule)
                                    {
                                        txt.HasSchedule = true;
                                        txt.ScheduleId = System.Guid.NewGuid().ToString();
                                        txt.MasterDiagramId = MasterId;
                                        txt.DiagramId = chartDto.DiagramId;
                                        txt.CloudScheduleId = string.Empty;
                                        txt.CreateTime = DateTime.Now;
                                        txt.CreatorId = SystemContext.User.UserID;
                                        txt.IsSendByMe = true;
                                        txt.Operator = (SyncUserModel)SynchManage.Instance.FindBySyncId(txt.CreatorId);
                                        // The first redo pushes this Add operation; later redos
                                        // push an update instead, as the comment in the redo
                                        // explains.
                                        var schedulOperateEnum = ScheduleOperateEnum.Add;
                                        txt.ScheduleState = EvroNix.Schedules.ScheduleStates.None;
                                        txt.Participants = new System.Collections.ObjectModel.ObservableCollection<SyncScheduleParticipant>();
                                        txt.RemindTimeModels = new List<RemindTimeModel>();
                                        txt.ModifierId = SystemContext.User?.UserID;
                                        txt.CreatorId = SystemContext.User?.UserID;
                                        bool isAdd = false;
                                        if (node.Content is TextInfoModel _nodeContent)
                                        {
                                            // node.Content is the same object as txt, so the
                                            // copy's attachments are dropped together with its
                                            // schedule data.
                                            _nodeContent.Files = new System.Collections.ObjectModel.ObservableCollection<FileInfoModel>();
                                            _nodeContent.HasFile = false;
                                        }
                                        var cmd = new Telerik.Windows.Diagrams.Core.UndoableDelegateCommand(UpdateItem,
                                            redo =>
                                            {
                                                // The first redo runs inside ExecuteCommand and
                                                // pushes an Add operation. Later redos
                                                // after an undo set isAdd and restore the node as
                                                // reverted from deleted.
                                                if (isAdd)
                                                {
                                                    txt.HasSchedule = true;
                                                    txt.IsRevertFromDeleted = true;
                                                    PushScheduleChanged(txt, ScheduleOperateEnum.UpdateHasScheduleModel);
                                                }
                                                else
                                                {
                                                    txt.HasSchedule = true;
                                                    PushScheduleChanged(txt, schedulOperateEnum);
                                                }
                                                isAdd = true;
                                            },
                                            undo =>
                                            {
                                                // Undo clears the schedule flag and pushes the
                                                // matching "no schedule" update, so a redo can
                                                // restore it.
                                                txt.HasSchedule = false;
                                                txt.IsRevertFromDeleted = false;
                                                PushScheduleChanged(txt, ScheduleOperateEnum.UpdateUnHasScheduleModel);
                                            });
                                        // Runs the first redo at once, which sets isAdd so later
                                        // redos take the restore path.
                                        GetUndoRedoService.ExecuteCommand(cmd);
                                    }
                                }

                                //直接粘贴子节点（或孤立节点）

                                var links = Deserialize<List<LinkModel>>(copyData.LinkData);

                                //概要
                                var outlines = nodes.Where(T => T.OutlineNodes != null && T.OutlineNodes.Count > 0).OrderBy(T => T.OutlineNodes.Count).ToList();
                                //是否与上级相连
                                var isConnect = true;
                                //根节点集合
                                var rootNodes = nodes.Where(T => T.OutlineNodes == null && T.ParentNodeId == null);
                                //获取复制的节点id集合
                                var nodeIds = nodes.Where(T => T.OutlineNodes == null).Select(T => T.Id).ToList();
                                // No parentless node means a fragment of a tree was copied. In
                                // that case the roots are the targets of links whose source was
                                // not copied, and they are reconnected through those original
                                // links, not through new ones. Example: with A→B and B→C, copying
                                // B and C makes B the root, and link A→B is later redirected from
                                // the selected item to B.
                                if (rootNodes.Count() == 0)
                                {
                                    isConnect = false;
                                    var rootNodeIds = links.Where(T => !nodeIds.Contains(T.SourceId)).Select(T => T.TargetId);
                                    //获取与其他复制的节点不相交的节点---根节点集合
                                    rootNodes = nodes.Where(T => rootNodeIds.Contains(T.Id));
                                }

                                foreach (var item in rootNodes)
                                {
                                    // Each root is added under the selected item, and
                                    // InitChildNode is then given the full copied list to build
                                    // the nodes below it.
                                    model = DiagramSource.AddNodeItem(selectItem, item, false);
                                    InitChildNode(model, nodes);
                                    // Only parentless roots get a new manual link to the selected
                                    // item; fragment roots are reconnected in the link loop below.
                                    if (isConnect)
                                    {
                                        var manualRelationLink = new ManualRelationLink();
                                        DiagramSource.AddLinkItem(manualRelationLink, selectItem, model);
                                    }
                                }

                                // Endpoints are looked up by id among the current items, so this
                                // runs only after all roots and their children have been added.
                                foreach (var link in links)
                                {
                                    if (!isConnect)
                                    {
                                        if (!nodeIds.Contains(link.SourceId))
                                        {
                                            // Redirects the fragment's incoming link to the paste
                                            // target, turning A→B into target→B.
                                            link.SourceId = selectItem.Id;
                                        }
                                    }
                                    var sourceModel = DiagramSource.InternalItems.FirstOrDefault(t => t.Id == link.SourceId);
                                    var targetModel = DiagramSource.InternalItems.FirstOrDefault(t => t.Id == link.TargetId);
                                    if (link.Content is ManualRelationLink linkViewModel)
                                    {
                                        // int.MinValue tells the ManualRelationLink converter to
                                        // leave the link's Index unset. The copied line style is
                                        // moved onto the view model so that the converter can
                                        // rebuild it.
                                        link.Index = int.MinValue;
                                        linkViewModel.CapDirection = link.LineStyle.CapType;
                                        linkViewModel.StrokeThickness = link.LineStyle.StrokeThickness;
                                        linkViewModel.HStrokeColor = link.LineStyle.HStroke;
                                    }

                                    var linkVm = DiagramSource.AddLinkItem(link, sourceModel, targetModel);
                                    // Replaces whatever line style the converter built with the
                                    // copied one.
                                    linkVm.Styles["LineStyle"] = link.LineStyle;
                                }

                                // Sorted once, after every link has been added.
                                DiagramSource.LinkSort();

                                //添加概要
                                foreach (var item in outlines)
                                {
                                    //如果是孤立节点概要，那么直接添加概要，否则添加概要子节点
                                    if (item.OutlineNodes.Intersect(nodes.Select(T => T.Id)).Count() == item.OutlineNodes.Count)
                                    {
                                        // Outlines are handled smallest group first. An outline
                                        // whose member ids were all copied is added again as an
                                        // outline, with no parent.
                                        DiagramSource.AddNodeItem(null, item, false);
                                    }
                                    else
                                    {
                                        // An outline that covered nodes outside the copy cannot
                                        // keep its group, so it becomes a plain text node with the
                                        // same subject, linked under the selected item.
                                        var textModel = new TextInfoModel() { SubjectText = (item.Content as OutlineNodeInfoModel).SubjectText };
                                        var outlineModel = DiagramSource.AddNodeItem(selectItem, textModel, true);
                                        var manualRelationLink = new ManualRelationLink();
                                        DiagramSource.AddLinkItem(manualRelationLink, selectItem, outlineModel);
                                    }
                                }
                                // Captured before the command runs: redo expands the target and
                                // undo collapses it, but only when the target was collapsed at
                                // paste time.
                                var isExp = selectItem.IsExpanded;
                                var cmd1 = new Telerik.Windows.Diagrams.Core.UndoableDelegateCommand(AddNode,
                                    _ =>
                                    {
                                        if (!isExp)
                                        {
                                            selectItem.IsExpanded = true;
                                        }
                                    },
                                    _ =>
                                    {
                                        if (!isExp)
                                        {
                                            selectItem.IsExpanded = false;
                                        }
                                    });
                                GetUndoRedoService.ExecuteCommand(cmd1);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }

        #endregion 粘贴

        #region 增加概要

        /// <summary>
        /// Creates one outline per group of adjacent selected siblings, all in one AddNode
        /// transaction. When nodeModel is given, its subject, appearance and font are reused
        /// (appearance and font as deep copies). Without it, the subject is "概要" and a default
        /// blue-on-white icon appearance is used.
        /// </summary>
        private void AddOutlineNodeExecute(IEnumerable<OrgTeamViewModel> selectItems, NodeModel nodeModel = null)
        {
            var subject = "";
            if (nodeModel != null)
            {
                if (nodeModel.Content is TextInfoModel contentModel)
                {
                    subject = contentModel.SubjectText;
                }
            }

            // 分组
            var items = GetOutlineGroups(selectItems);

            // This query is deferred, so it runs again for each group.
            var outlines = DiagramSource.InternalItems.Where(T => T.Visibility == Visibility.Visible && T is OutlineViewModel).Cast<OutlineViewModel>();

            using (GetUndoRedoService.BeginTransaction(AddNode))
            {
                //遍历分组-创建概要
                foreach (var item in items)
                {
                    var ids = item.Value.Select(K => K.Id);
                    // A group matches an existing outline when both hold the same number of ids
                    // and all of the outline's ids are in the group. Example: group {a,b} matches
                    // an outline over {b,a} but not one over {a,b,c}.
                    var isExist = outlines.FirstOrDefault(T =>
                           T.OutlineNodes.Count() == ids.Count()
                        && T.OutlineNodes.Intersect(ids).Count() == T.OutlineNodes.Count());

                    // A group already covered by a visible outline gets no second outline.
                    if (isExist == null)//不存在概要分组才添加
                    {
                        var content = new OutlineNodeInfoModel() { SubjectText = string.IsNullOrEmpty(subject) ? "概要" : subject };
                        var vm = DiagramSource.GetConverter(content).Converter(content) as OutlineViewModel;
                        // The outline takes the direction of the current tree layout.
                        vm.Direction = (int)CurrentTreeLayoutType;
                        vm.OutlineNodes.AddRange(item.Value.Select(T => T.Id));
                        // Example: for Level 2 the style name is
                        // "Default_2_OutlineNodeInfoModelStyle".
                        vm.StyleName = string.Format("Default_" + vm.Level + "_" + content.GetType().Name + "Style");
                        StyleRuleManager.Instance.SetDefaultNodeStyle(vm, Id);
                        if (nodeModel == null)
                        {
                            var appearance = vm.Styles["Appearance"] as Appearance;
                            appearance.IconWidth = 54;
                            appearance.IconThickness = 2;
                            appearance.IconBorderType = ShapeTypes.None;
                            appearance.HIconStroke = new StyleColorModel((System.Windows.Media.Color)Application.Current.TryFindResource("tz_Color_Blue4"));
                            appearance.HIconBackground = new StyleColorModel((System.Windows.Media.Color)Application.Current.TryFindResource("tz_Color_White"));
                            vm.Styles["Outline"] = new Outline();
                        }
                        else
                        {
                            vm.Styles["Appearance"] = nodeModel.AppearanceStyle.GetDeepCopyData();
                            vm.Styles["Font"] = nodeModel.FontStyle.GetDeepCopyData();
                        }

                        // Adding through an undoable command means undo removes the outline and
                        // redo adds it back.
                        var command = new Telerik.Windows.Diagrams.Core.UndoableDelegateCommand(AddOutlineNode, _ =>
                          {
                              DiagramSource.AddNode(vm);
                          },
                          _ =>
                          {
                              DiagramSource.RemoveItem(vm);
                          });
                        GetUndoRedoService.ExecuteCommand(command);
                    }
                }
            }
        }

        /// <summary>
        /// Splits the selection by parent, and within one parent into runs of consecutive Sort
        /// values. The input comes from GetListNodeToTreeRoot and is used in the order it returns.
        /// The GUID keys only keep the groups apart; callers use just the values.
        /// </summary>
        private Dictionary<string, List<OrgTeamViewModel>> GetOutlineGroups(IEnumerable<OrgTeamViewModel> selectItems)
        {
            Dictionary<string, List<OrgTeamViewModel>> result = new Dictionary<string, List<OrgTeamViewModel>>();
            var list = DiagramSource.GetListNodeToTreeRoot(selectItems.ToList());

            List<OrgTeamViewModel> selectNodeList = new List<OrgTeamViewModel>();
            List<OrgTeamViewModel> resultList = new List<OrgTeamViewModel>();
            Dictionary<OrgTeamViewModel, List<OrgTeamViewModel>> parentChildrenGroup = new Dictionary<OrgTeamViewModel, List<OrgTeamViewModel>>();

            foreach (var item in list)
            {
                // The first item under a parent creates that parent's running list and a new
                // group.
                if (!parentChildrenGroup.TryGetValue(item.ParentNode, out selectNodeList))
                {
                    resultList = new List<OrgTeamViewModel>();
                    selectNodeList = new List<OrgTeamViewModel>();
                    result.Add(Guid.NewGuid().ToString(), resultList);
                    parentChildrenGroup.Add(item.ParentNode, selectNodeList);
                }

                selectNodeList.Add(item);

                // The current item is already appended, so the element at Count - 2 is the
                // previous item under the same parent. Example: siblings with Sort 1, 2, 4 in that
                // order give groups {1,2} and {4}.
                if (selectNodeList.Count == 1 || selectNodeList[selectNodeList.Count - 2].Sort == item.Sort - 1)
                {
                    resultList.Add(item);
                }
                else
                {
                    // A gap in Sort starts a new group for this parent; later items with
                    // consecutive Sort values join it.
                    resultList = new List<OrgTeamViewModel> { item }; //分为两组-选中节点相连---分开
                    result.Add(Guid.NewGuid().ToString(), resultList);
                }
            }

            return result;
        }

        #endregion 增加概要

        #endregion 事件

        #region 转换器

        /// <summary>
        /// Registers with DiagramSource the converters that turn content models into diagram items,
        /// one call per kind of content: object, virtual node and outline nodes, then links.
        /// </summary>
        private void InitConverters()
        {
            CreateObjecteConverter();
            CreateVirtualNodeConverter();
            CreateOutlineNodeConverter();
            CreateLinkConverter();
        }

        /// <summary>
        /// Null content yields no node. The outline keeps the content's id, direction and member
        /// ids. Its drop command passes the node itself to DropExecute, and its visibility toggle
        /// is enabled only when it has children.
        /// </summary>
        private void CreateOutlineNodeConverter()
        {
            var nodeConverter = new NodeConverter<OutlineNodeInfoModel>()
            {
                ConverterDelegate = data =>
                {
                    if (data == null)
                    {
                        return null;
                    }

                    var node = new OutlineViewModel()
                    {
                        Id = data.Id,
                        Content = data,
                        Direction = data.Direction,
                        OutlineNodes = data.OutlineNodes
                    };

                    var appearance = node.Styles["Appearance"] as Appearance;
                    node.DropCompletedCommand = new DelegateCommand(obj =>
                    {
                        DropExecute(obj, node);
                    }, obj => CheckedCanDropExecute(obj));

                    node.ToggleVisibilityCommand = new DelegateCommand(ToggleVisibilityCommandExecute, _ => node.Children.Count > 0);
                    return node;
                }
            };
            DiagramSource.NodeConverters.Add(nodeConverter);
        }

        /// <summary>
        /// Registers two link converters. The LinkModel converter passes the content to the
        /// converter chosen by the content's type, then copies visibility, index, opacity and, when
        /// present, the saved line style. The ManualRelationLink converter builds a visible link
        /// with a capped line style taken from the model's cap, thickness and color.
        /// </summary>
        private void CreateLinkConverter()
        {
            var linkConverter1 = new LinkConverter<LinkModel>()
            {
                ConverterDelegate = model =>
                {
                    // Example: a LinkModel holding a ManualRelationLink goes through the second
                    // converter below, and then its LineStyle, if not null, replaces the one built
                    // there.
                    var link = DiagramSource.GetLinkConverter(model.Content).Converter(model.Content);
                    link.Visibility = model.Visibility;
                    link.Index = model.Index;
                    link.Opacity = model.Opacity;
                    if (model.LineStyle != null)
                    {
                        link.Styles["LineStyle"] = model.LineStyle;
                    }
                    return link;
                }
            };
            DiagramSource.LinkConverters.Add(linkConverter1);

            var linkConverter2 = new LinkConverter<ManualRelationLink>()
            {
                ConverterDelegate = model =>
                {
                    var link = new Link()
                    {
                        Content = model,
                        Visibility = Visibility.Visible
                    };
                    link.Styles.Add("LineStyle", new LineStyles()
                    {
                        HadCap = true,
                        CapType = model.CapDirection,
                        StrokeThickness = model.StrokeThickness,
                        HStroke = model.HStrokeColor
                    });

                    // int.MinValue is the marker Paste sets, so pasted manual links keep the
                    // link's default Index instead of the marker value.
                    if (model.Index != int.MinValue)
                    {
                        link.Index = model.Index;
                    }

                    return link;
                }
            };
            DiagramSource.LinkConverters.Add(linkConverter2);
        }

        /// <summary>
        /// Null content yields no node; otherwise a VirtualModelNode gets the content's Id and the
        /// content itself.
        /// </summary>
        private void CreateVirtualNodeConverter()
        {
            var virtualTemplate = new NodeConverter<VirtualNodeInfoModel>()
            {
                ConverterDelegate = data =>
                {
                    if (data == null)
                    {
                        return null;
                    }
                    var node = new VirtualModelNode()
                    {
                        Id = data.Id,
                        Content = data
                    };
                    return node;
                }
            };
            DiagramSource.NodeConverters.Add(virtualTemplate);
        }

        #endregion 转换器
    }
}
