/*
 * Holds the construction, message handling, teardown and drag-and-drop logic of the diagram view
 * model. The constructor attaches selection and drag commands to a `DiagramGraphSource`,
 * subscribes handlers to the shared `MessageEventBus`, then runs the `Init*` steps; `Dispose`
 * reverses the subscriptions and tears down the undo/redo service. Node converters turn
 * `TextInfoModel` and `NodeModel` data into `OrgTeamViewModel` nodes, with the `NodeModel`
 * converter delegating to the content's converter before copying layout and style values. Bus
 * handlers react to schedule searches, deleted sync users, finished releases and offline schedule
 * sync. Drag-over shows a placeholder node, and the drop path dispatches on the payload type; node
 * moves reparent inside one undo transaction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Miverio.IA.Client.Auth;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.WebApiClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using RelationshipDepict.ThinkingMap.Model;
using EvroNix.Controls;
using EvroNix.DataSynchronization;
using EvroNix.Schedules;
using EvroNix.Web.Contract;
using EvroNix.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using Telerik.Windows.Diagrams.Core;
using DragEventArgs = System.Windows.DragEventArgs;
using Point = System.Windows.Point;
using ContextMenuItem = Miverio.IA.Client.Controls.ContextMenuItem;
using Miverio.IA.Client.Windows;

namespace RelationshipDepict.ThinkingMap
{
    public partial class OrgDiagramViewModel : HViewModelBase
    {
        private ObservableCollection<ContextMenuItem> _ContextMenuList = new ObservableCollection<ContextMenuItem>();
        private TreeLayoutType currentTreeLayoutType = TreeLayoutType.TreeRight;

        private string _TextDefaultStyleId = "";
        private string _SelectDiagramId = "";

        public bool IsSaveComplated { get; private set; } = true;
        private bool canUpdateProperty = true;

        private int level = -1;
        /// <summary>
        /// One content converter per node content type; these sit alongside the `JsonConverters`
        /// list, which `Dispose` empties.
        /// </summary>
        private JsonConverter TextInfoModelConverter = new ContentJsonConverter<TextInfoModel>();
        private JsonConverter OutlineModelConverter = new ContentJsonConverter<OutlineNodeInfoModel>();
        private JsonConverter ManualRelationLinkConverter = new ContentJsonConverter<ManualRelationLink>();

        private ObjectJsonConverter jsonConverter = new ObjectJsonConverter();
        private List<JsonConverter> JsonConverters = new List<JsonConverter>();

        #region 命令

        public DelegateCommand OpenQuoteCommand { get; set; }

        #endregion

        #region 数据源

        /// <summary>
        /// The setter raises change notification on every assignment, even when the same instance
        /// is assigned again, so anything bound to the source re-reads it.
        /// </summary>
        public DiagramGraphSource DiagramSource
        {
            get => _diagramSource;
            set
            {
                _diagramSource = value;
                OnPropertyChanged(nameof(DiagramSource));
            }
        }

        #endregion 

        /// <summary>
        /// `Dispose` detaches `DiagramSelectionChangedHandle` from this event.
        /// </summary>
        private event Action<object> DiagramSelectionChanged;

        public event Action<bool, string> ChangedEvent;
        
        public OrgDiagramViewModel()
        {
            // Any exception from the setup steps below is logged and swallowed. The instance is
            // then still returned, possibly only partly initialised, so later steps in the list
            // may not have run.
            try
            {
                DiagramSource = new DiagramGraphSource();
                // Automatic layout is off, so node positions come from the models. Layout is
                // applied explicitly instead, for example by the `SetLayout` call in
                // `LocalScheduleChanged`.
                DiagramSource.AutoLayout = false;
                DiagramSource.SelectionChangedCommand = new DelegateCommand(SelectionChangedCommandExecute);
                DiagramSource.DragEnterCommand = new DelegateCommand(DragEnterCommandExecute);
                DiagramSource.DropCommand = new DelegateCommand(DropCommandExecute);
                DiagramSource.DragOverCommand = new DelegateCommand(DragOverCommandExecute);
                OpenQuoteCommand = new DelegateCommand(OpenQuoteCommandExecuted);
                 Subscribe();
                InitContextMenu();

                InitSerialize();

                InitConverters();
                 
                InitProperty();
                InitWidgets();
                InitAttachFile();
                InitSchedule();
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }

        /// <summary>
        /// Runs once for the type, before the first instance is built, so command and operator
        /// registration is shared by every diagram view model.
        /// </summary>
        static OrgDiagramViewModel()
        {
            RegisterUICommand();
            RegisterOperater();
        }

        /// <summary>
        /// Registers two converters on the diagram source. The `NodeModel` converter does not build
        /// nodes itself: it asks `DiagramSource.GetConverter` for the converter matching the
        /// wrapped `Content`, then overlays the saved position, state and styles on the node it
        /// gets back.
        /// </summary>
        private void CreateObjecteConverter()
        {
            var textConverter = new NodeConverter<TextInfoModel>()
            {
                ConverterDelegate = data =>
                {
                    if (data == null)
                        return null;

                    var node = new OrgTeamViewModel() { Id = data.Id, Content = data };
                    // The lambda captures `node`, so `DropExecute` receives the drop target
                    // together with the command argument; whether the command may run is decided
                    // by `CheckedCanDropExecute`.
                    node.DropCompletedCommand = new DelegateCommand(obj => DropExecute(obj, node), CheckedCanDropExecute);
                    // Toggling is enabled only while the node has children, and the count is read
                    // each time the command's can-execute state is queried.
                    node.ToggleVisibilityCommand = new DelegateCommand(ToggleVisibilityCommandExecute, _ => node.Children.Count > 0);
                    return node;
                }
            };
            DiagramSource.NodeConverters.Add(textConverter);

            var nodeModelConverter = new NodeConverter<NodeModel>()
            {
                ConverterDelegate = model =>
                {
                    if (model == null)
                        return null;

                    var node = DiagramSource.GetConverter(model.Content).Converter(model.Content);
                    if (node != null)
                    {
                        node.Position = model.Position;
                        node.Visibility = model.Visibility;
                        node.IsExpanded = model.IsExpanded;
                        node.ChildCount = model.ChildCount;
                        node.Id = model.Id;
                        node.Sort = model.Sort;
                        node.IsDrag = model.IsDraged;
                        // `ZIndex` is always written. The optional styles below are written only
                        // when the saved value is non-null, so otherwise the node keeps whatever
                        // style entry it already had.
                        node.Styles["ZIndex"] = model.ZIndex;
                        if (model.FontStyle != null)
                        {
                            node.Styles["Font"] = model.FontStyle;
                        }
                        if (model.AppearanceStyle != null)
                        {
                            node.Styles["Appearance"] = model.AppearanceStyle;
                        }
                        if (model.OutlineStyles != null)
                        {
                            node.Styles["Outline"] = model.OutlineStyles;
                        }
                        else if (model.Content is OutlineNodeInfoModel)
                        {
                            node.Styles["Outline"] = new Outline();
                        }
                        // The whole list is stored under `"DisplayItem"`, and each item is also
                        // stored under its own `Key`, added or overwritten. For example, items
                        // keyed "A" and "B" leave `Styles` holding `"DisplayItem"`, `"A"` and
                        // `"B"`. An item whose key matches a built-in key such as `"Font"`
                        // replaces that entry.
                        if (model.DisplayItemSource != null)
                        {
                            node.Styles["DisplayItem"] = model.DisplayItemSource;
                            foreach (CustomDisplayItem item in model.DisplayItemSource)
                            {
                                if (!node.Styles.ContainsKey(item.Key))
                                {
                                    node.Styles.Add(item.Key, item);
                                }
                                else
                                {
                                    node.Styles[item.Key] = item;
                                }
                            }
                        }
                    }
                    return node;
                }
            };
            DiagramSource.NodeConverters.Add(nodeModelConverter);
        }

        /// <summary>
        /// Selects the node, then routes the expand/collapse through the undo/redo service with
        /// `HideItems` as the command's first argument. Both values are captured before execution,
        /// so redo and undo stay fixed. For example, a node that is expanded gets `false` on redo
        /// and `true` back on undo.
        /// </summary>
        private void ToggleVisibilityCommandExecute(object obj)
        {
            if (obj is OrgTeamViewModel orgTeamViewModel)
            {
                orgTeamViewModel.IsSelected = true;
                var shrinkValue = !orgTeamViewModel.IsExpanded;
                var oldShrinkValue = orgTeamViewModel.IsExpanded;
                var hideCommand = new UndoableDelegateCommand(HideItems,
                    (redo) =>
                    {
                        orgTeamViewModel.IsExpanded = shrinkValue;
                    },
                    (undo) =>
                    {
                        orgTeamViewModel.IsExpanded = oldShrinkValue;
                    }, null);
                GetUndoRedoService.ExecuteCommand(hideCommand, null);
            }
        }

        /// <summary>
        /// Marks the drag event as handled so it stops routing further, then clears the diagram
        /// selection.
        /// </summary>
        private void DropExecute(object obj, OrgTeamViewModel target)
        {
            if (obj is DragEventArgs args)
            {
                args.Handled = true;
            }
            DiagramSource.Diagram.SelectedItem = null;
        }

        /// <summary>
        /// Always returns false, so the node drop commands built in the text converter report that
        /// they cannot execute.
        /// </summary>
        private bool CheckedCanDropExecute(object obj)
        {
            return false;
        }

        /// <summary>
        /// Walks up from `target` through its incoming link and returns false if `source` is the
        /// target or one of its ancestors. Only the first link found into each node is followed.
        /// Trace for the chain A→B→C with source A and target C: the link into C comes from B, and
        /// B≠A, so the method recurses on B; the link into B comes from A, which is the source, so
        /// it returns false. A node with no incoming link ends the walk with true.
        /// </summary>
        private bool CheckedDorpTargetValid(OrgTeamViewModel source, OrgTeamViewModel target)
        {
            if (source == target)
                return false;

            var link = DiagramSource.InternalLinks.FirstOrDefault(T => T.Target == target);
            if (link != null)
            {
                if (link.Source == source)
                    return false;

                return CheckedDorpTargetValid(source, link.Source);
            }

            return true;
        }

        private void SearchScheduleHander(object sender, MessageEventArgs args)
        {
            // Reacts only to `"schedule"` events for this diagram's `MasterId`, where the event
            // source is a schedule id string.
            if (args.Argument is string str && str == this.MasterId)
            {
                if (args.EventType == "schedule")
                {
                    object source = args.Source;

                    if (source is string scheduleId)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            // This blocks a pool thread, not the UI thread, until the diagram-open
                            // signal is set. The lookup then runs on the dispatcher at
                            // `Background` priority.
                            ThinkMapManualResetEvent.openDiagramEnd.WaitOne();
                            //在未加载布局出来之前，点击事项，这个是找不到形状的
                            DiagramSource.Diagram.Dispatcher.BeginInvoke(() =>
                            {
                                //根据ID查找元素
                                using (GetUndoRedoService.Ignore())
                                {
                                    // Runs under `Ignore()`, so selecting and focusing the found
                                    // node stays out of the undo history; if no text node carries
                                    // that schedule id, nothing happens.
                                    var orgTeamViewModel = DiagramSource.InternalItems.FirstOrDefault(T => T.Content is TextInfoModel m && m.HasSchedule && m.ScheduleId == scheduleId);
                                    if (orgTeamViewModel == null)
                                        return;
                                    FocusOneNode(orgTeamViewModel);
                                    //聚焦到节点上
                                    var nodeSharp = DiagramSource.Diagram.GetShape(orgTeamViewModel.Id);
                                    DiagramSource.Diagram.ViewFouseShape(nodeSharp);
                                }

                            }, System.Windows.Threading.DispatcherPriority.Background);
                        });

                    }
                }
            }
        }

        /// <summary>
        /// 删除同步用户时清除节点上的该用户
        /// </summary>
        private void RefreshNodeUsers(object sender, MessageEventArgs args)
        {
            // Acts only when the deleted user belongs to this master diagram. It clears
            // `SyncUserId` on every text node assigned to that user and leaves other nodes
            // untouched.
            if (args.Argument is DeleteSnycUserArg arg)
            {
                if (arg.MasterId == MasterId)
                {
                    foreach (var model in DiagramSource.InternalItems)
                    {
                        if (model.Content is TextInfoModel info)
                        {
                            if (info.SyncUserId == arg.UserId)
                            {
                                info.SyncUserId = null;
                            }
                        }
                    }
                }
            }
        }

        private void RefreshTabName(object sender, MessageEventArgs args)
        {
            // When a release created from this diagram completes, the tab name is reloaded and the
            // diagram is flagged as synergy and as changed to release.
            if (args.Argument is ThinkingMapRelease obj)
            {
                if (obj.ParentDiagramId == chartDto.DiagramId)
                {
                    this.GetTabName();
                    chartDto.HasSynergy = true;
                    HasChangedToRelease = true;
                }
            }
        }

        private void LocalScheduleChanged(object sender, MessageEventArgs args)
        {
            try
            {
                // A revert whose source is a text node is fully handled here, and it is pushed
                // only when the node belongs to this master diagram. A revert event whose source
                // is not a `TextInfoModel` falls through to the schedule-list handling below.
                if (args.EventType == ScheduleOperateEnum.Revert.ToString())
                {
                    var textInfo = args.Source as TextInfoModel;
                    if (textInfo != null)
                    {
                        if (textInfo.MasterDiagramId == MasterId)
                        {
                            PushScheduleChanged(args.Source as TextInfoModel, ScheduleOperateEnum.Revert);
                        }
                        return;
                    }
                }
               
                var scheduleList = args.Argument as List<ScheduleDto>;
                if (scheduleList is null)
                {
                    return;
                }
                var hasConflict = false;
                bool isFresh = false;
                foreach (var schedule in scheduleList)
                {
                    // Matches a node by node id, or by cloud schedule id when that id is
                    // non-empty. Because `&&` binds tighter than `||`, the empty check applies
                    // only to the cloud-id test, so nodes with no cloud id never match each other
                    // through it.
                    var textModel = DiagramSource.InternalItems.FirstOrDefault(a =>
                            (a.Content as TextInfoModel)?.Id == schedule.NodeId ||
                            (!string.IsNullOrEmpty((a.Content as TextInfoModel)?.CloudScheduleId)) &&
                            (a.Content as TextInfoModel)?.CloudScheduleId == schedule.CloudScheduleId
                        )
                        ?.Content as TextInfoModel;
                    if (textModel != null)
                    {
                        
                        // This is the case of an incoming record that is this client's own edit:
                        // same modifier as the node, that modifier is the current user, and the
                        // local copy is not older. Example: node modified at 10:05 and schedule at
                        // 10:00, both by the current user, so the node only takes the cloud id,
                        // clears its offline flag and fills `Operator` from the schedule creator.
                        // While offline, such records are skipped with no change at all.
                        if(schedule.Modifier == textModel.ModifierId)
                        {
                            if (schedule.Modifier == SystemContext.User?.UserID)
                            {
                                if (textModel.LocalModifyTime >=
                                    schedule.LocalModifyTime)
                                {
                                    if (NetWorkDetection.IsNetDisconnected)
                                        continue;

                                    textModel.CloudScheduleId = schedule.CloudScheduleId;
                                    textModel.IsOfflineOperation = false;



                                    if(textModel.Operator ==null)
                                    {
                                        textModel.Operator = (SyncUserModel)  SynchManage.Instance.FindBySyncId(schedule.Creator); 
                                    }
    
                                    continue;
                                }
                            }
                        }

                      // Every other matched schedule counts as a refresh. It is checked for
                      // conflict first, then removed from or applied to the node.
                      isFresh = true;
                        if(HandleScheduleConflict(textModel, schedule))
                        {
                            hasConflict = true;
                        }
                        if (schedule.IsDeleted)
                        {
                            textModel.RemoveSchedule();
                        }
                        else
                        {
                            textModel.UpdateSchedule(schedule);
                        }
                    }
                }

                // Layout is re-run once at `ApplicationIdle` after all updates, not once per
                // schedule.
                if(isFresh)
                {
                    DiagramSource?.Diagram?.Dispatcher?.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, () =>
                    {
                        DiagramSource?.Diagram?.SetLayout(CurrentLayoutSettings);
                    });
                }

                // The warning dialog is shown on the UI thread only when at least one schedule
                // conflicted.
                if(!hasConflict)
                {
                    return;
                }

                InvokeOnUIThread(() =>
                {
                    TORTAVIOMessageBox.ShowInfo("事项离线同步时已被更新，请检查有感叹号的事项任务！", DialogInfoTypes.Information);
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }


        /// <summary>
        /// 处理冲突
        /// </summary>
        private bool HandleScheduleConflict(TextInfoModel txt, ScheduleDto schedule)
        {
            // Conflicts are judged only while online. A node that has a schedule and pending
            // offline edits conflicts when the incoming modifier is not the current user. The
            // offline flag is cleared whenever online, conflict or not, so the same edits are not
            // reported twice. While offline, the method returns false and changes nothing.
            bool hasConflict = false;
            if (!NetWorkDetection.IsNetDisconnected)
            {
                //当前有离线操作的数据，且修改人与编辑员工员不同，则表示冲突
                if (txt.HasSchedule && txt.IsOfflineOperation)
                {
                    if (schedule.Modifier != SystemContext.User?.UserID)
                    {
                        txt.IsConflict = true;
                        hasConflict = true;
                    }
                }

                //清除离线操作标记
                txt.IsOfflineOperation = false;
            }

            return hasConflict;
        }

      
        /// <summary>
        /// Drops the fractional seconds by formatting to whole seconds and parsing back; for
        /// example, 10:15:30.789 becomes 10:15:30.
        /// </summary>
        private DateTime GetToSecDateTime(DateTime originDt)
        {
            return DateTime.Parse(originDt.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        private void Subscribe()
        {
            // Handlers stay registered on the shared bus instance until `UnSubscribe` runs from
            // `Dispose`.
            MessageEventBus.Instance.Subscribe(MessageTokens.StyleDefaultFreshEvent, StyleDefaultFresh);
            MessageEventBus.Instance.Subscribe(MessageTokens.ReleaseComplete, RefreshTabName);
            MessageEventBus.Instance.Subscribe(MessageTokens.DeleteSnycUser, RefreshNodeUsers);
            MessageEventBus.Instance.Subscribe(MessageTokens.AddQuoteComplete, AddQuoteCompleteHanlder);
            MessageEventBus.Instance.Subscribe(MessageTokens.LocalScheduleChanged, LocalScheduleChanged);
            MessageEventBus.Instance.Subscribe(MessageTokens.DeleteFailFileEvent, DeleteFailFileEventHander);
            MessageEventBus.Instance.Subscribe(MessageTokens.SearchSchedule, SearchScheduleHander);

        }

        private void UnSubscribe()
        {
            MessageEventBus.Instance.UnSubscribe(MessageTokens.StyleDefaultFreshEvent, StyleDefaultFresh);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.ReleaseComplete, RefreshTabName);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.DeleteSnycUser, RefreshNodeUsers);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.AddQuoteComplete, AddQuoteCompleteHanlder);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.LocalScheduleChanged, LocalScheduleChanged);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.DeleteAttachFileEvent, DeleteAttachFileEvent);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.DeleteFailFileEvent, DeleteFailFileEventHander);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.SearchSchedule, SearchScheduleHander);

        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribing comes first, so no bus handler runs against the view model while it is
            // being torn down.
            this.UnSubscribe();

            if (DiagramSource.UndoRedoService != null)
            {
                // The `ActionExecuted` handler is detached before the history is cleared and the
                // service reference dropped.
                DiagramSource.UndoRedoService.ActionExecuted -= UndoRedoService_ActionExecuted;
                DiagramSource.UndoRedoService.Clear();
                DiagramSource.UndoRedoService = null;
            }

            chartDto = null;
            DiagramSource.Diagram?.ClearProperty();
            DiagramSource?.Dispose();
            JsonConverters.Clear();
            ContextMenuList.Clear();
            DiagramSelectionChanged -= DiagramSelectionChangedHandle;
            base.Dispose(disposing);
        }

        private void DragOverCommandExecute(object obj)
        {
            // Only move-format drags over a loaded diagram with a current selection show a
            // placeholder.
            if (!(obj is DragEventArgs args) || DiagramSource.Diagram == null)
                return;

            if (DiagramSource.SelectedItems.Count() == 0)
                return;


            if (EvroNix.Controls.DropData.GetData(args.Data)?.Format != EvroNix.Controls.DragFormat.Move)
                return;

            // The pointer position is converted into diagram coordinates before asking the source
            // where a virtual node would go.
            Point point = DiagramSource.Diagram.GetTransformedPointFrom(args.GetPosition(DiagramSource.Diagram));
            VirtualShapePositionInfo virtualShape = DiagramSource.GetVirtualPosition(point);

            var parentNode = DiagramSource.SelectedItems.FirstOrDefault().ParentNode;
            // When the drop spot is under the selection's own parent and that parent has a single
            // child, the move would leave the tree unchanged, so the placeholder is left as it is.
            if (virtualShape != null && virtualShape.parentNode == parentNode && parentNode.ChildCount == 1)
            {
                if (virtualShape == null)
                {
                    DiagramSource.RemoveVirtualNode();
                }
            }
            else
            {
                // Adding or removing the placeholder happens under `Ignore()`, so drag previews
                // never become undo steps.
                using (GetUndoRedoService.Ignore())
                {
                    if (virtualShape != null)
                        DiagramSource.AddVirtualNode(virtualShape);

                    if (virtualShape == null)
                    {
                        DiagramSource.RemoveVirtualNode();
                    }
                }
            }
        }
        /// <summary>
        /// `int.MinValue` means no insert position: the new links keep their default index and no
        /// re-sort happens. The move is refused when the new parent is one of the moved nodes or
        /// lies inside any moved subtree, since that would create a cycle.
        /// </summary>
        private void MoveNode(OrgTeamViewModel parent, List<OrgTeamViewModel> source, int insertIndex = int.MinValue)
        {
            if (source.Contains(parent))
                return;

            using (GetUndoRedoService.BeginTransaction(""))
            {
                var roots = DiagramSource.GetListNodeToTreeRoot(source);
                foreach (var nodeModel in roots)
                {
                    if (DiagramSource.GetFullTreeNodes(nodeModel).Contains(parent))
                        return;
                }

                // The old parents are recorded before any link changes, so undo can restore each
                // root to where it was.
                var parentDic = roots.ToDictionary(K => K, V => V.ParentNode);

                // Each incoming link of a moved root is deleted and replaced by a new link from
                // `parent`. When an index is given, it is written to each new link and `LinkSort`
                // reorders the siblings.
                var linkModels = DiagramSource.InternalLinks.Where(T => roots.Contains(T.Target)).ToList();
                DiagramSource.DeleteLinks(linkModels.ToArray());
                foreach (Link linkModel in linkModels)
                {
                    var link = new ManualRelationLink();
                    var addLink = DiagramSource.AddLinkItem(link, parent, linkModel.Target);
                    if (insertIndex != int.MinValue)
                    {
                        addLink.Index = insertIndex;
                    }
                }

                if (insertIndex != int.MinValue)
                {
                    DiagramSource.LinkSort();
                }

                var isexp = parent.IsExpanded;
                // Reparenting runs as one undoable command inside the transaction. A node whose
                // level changes, for example from 2 to 3 when moved under a level-2 parent, gets
                // the default style for its new level again; undo does the same for the old level
                // and restores the parent's expand state.
                var alignShpes = new UndoableDelegateCommand(ChangeNode,
                    (redo) =>
                    {
                        foreach (var item in roots)
                        {
                            var oleLevel = item.Level;
                            item.SetParentNode(parent);
                            if (oleLevel != item.Level)
                            {
                                StyleRuleManager.Instance.SetDefaultNodeStyle(item, DiagramSource.DiagramId);
                            }
                        }

                        parent.IsExpanded = true;
                    },
                    (undo) =>
                    {
                        foreach (var item in roots)
                        {
                            var oleLevel = item.Level;
                            item.SetParentNode(parentDic[item]);
                            if (oleLevel != item.Level)
                            {
                                StyleRuleManager.Instance.SetDefaultNodeStyle(item, DiagramSource.DiagramId);
                            }
                        }

                        parent.IsExpanded = isexp;
                    }, null);

                DiagramSource.UndoRedoService.ExecuteCommand(alignShpes, null);
            }
        }

        /// <summary>
        /// Dispatches on the dragged payload's type. The `dragFormat` parameter is not consulted in
        /// the branches below.
        /// </summary>
        private void DorpToShape(OrgTeamViewModel target, object source, EvroNix.Controls.DragFormat dragFormat)
        {
            if (target == null)
                return;

            //移动节点
            if (source is List<OrgTeamViewModel> list && target is not OutlineViewModel)
            {
                // Node moves use the placeholder's parent and `Sort` as the destination and insert
                // index, not `target` itself, and they do nothing without a placeholder or when
                // dropped on an outline node.
                var v = DiagramSource.GetVirtualNode();
                if (v == null)
                    return;

                MoveNode(v.ParentNode, list, v.Sort);
            }
            else if (source is ParnerModel parner)
            {
                var content = target.Content as TextInfoModel;
                if (content != null)
                {
                    // The sync user is attached to the text content right away, while `AddParner`
                    // runs on a pool thread. It is skipped when the target is a text node for
                    // which `CanAddSchedule` returns false.
                    AddSyncUser(content, parner.SyncUser, false);
                }

                Task.Run(() =>
                {
                    if (target.Content is TextInfoModel textModel && !(CanAddSchedule(textModel, false)))
                        return;

                    AddParner(parner);
                });
            }
            else if (source is IconModel icon)
            {
                AddIcon(icon, target);
            }
            else if (source is CardWidget card)
            {
                AddCard(card, target);
            }
            else if (source is AttachFileInfoModel file)
            {
                // Files attach only to text nodes. A copy gets a new Guid, so the same file can be
                // dropped more than once.
                if (target.Content is not TextInfoModel text)
                {
                    return;
                }

                var fdto = new FileInfoModel(file.GetDto());
                fdto.Id = Guid.NewGuid().ToString();
                var fileMaxSize = 100;
                // The limit applies only to nodes with a schedule: `FileSize` is compared with 100
                // * 1024 * 1024 = 104,857,600. An oversized file produces a light error message
                // and is not added.
                if (text.HasSchedule && fdto.FileSize > fileMaxSize * 1024 * 1024)
                {
                    MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent, new LightMessageArgs()
                    {
                        Message = $"文件大小超过{fileMaxSize}M限制，请选择较小的文件",
                        MessageImage = MessageImages.Error
                    }, new MessageEventArgs());
                    return;
                }

                this.AddFilesToNode(text, [fdto]);
            }
        }
    }
}
