/*
 * Adds collaborators to the master diagram, attaches icons and cards to nodes, handles
 * drag-and-drop onto diagram shapes, supplies tree-layout presets and style-binding properties,
 * and builds or edits the node tree with undo support. The partner methods first bind the current
 * user to the chart and save it if no user is bound yet. When online, they fetch the existing
 * synergy roles, skip users already present, and grant authority through SynchManage before
 * storing each role through ThinkingMapServiceProxy. They then publish refresh messages on the
 * event bus. Node edits run inside undo transactions and end by selecting the new node through an
 * undoable command. Setting CurrentTreeLayoutType stores a preset that AutoLayout later applies on
 * the dispatcher.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.WebApiClient;
using RelationshipDepict.Dto;
using RelationshipDepict.ThinkingMap.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using Telerik.Windows.Diagrams.Core;
using EvroNix.Controls;
using EvroNix.DataSynchronization;
using EvroNix.Windows;
using RelationshipDepict.Interface;
using EvroNix.Web.Contract;
using Miverio.IA.Client.Windows;
using Telerik.Windows.Controls;

namespace RelationshipDepict.ThinkingMap
{
    public partial class OrgDiagramViewModel : HViewModelBase
    {
        /// <summary>
        /// Adds each partner as a synergy role on MasterId. A null array returns at once, and an
        /// empty array still publishes the success and refresh messages when online. When the
        /// network is reported as disconnected, nothing beyond the chart binding happens and no
        /// message is shown.
        /// </summary>
        private void AddParner(params ParnerModel[] parners)
        {
            try
            {
                if (null == parners)
                {
                    return;
                }
                // The first partner operation on an unbound chart binds it to the current user. It
                // announces AddSynergyRoleComplete with MasterId as both Argument and Source, then
                // saves, so the chart exists with an owner before roles are added.
                if (string.IsNullOrEmpty(this.chartDto.BindUser))
                {
                    this.chartDto.BindUser = SystemContext.User.UserID;

                    MessageEventBus.Instance.Publish<object>(MessageTokens.AddSynergyRoleComplete, null, new MessageEventArgs()
                    {
                        Argument = this.MasterId,
                        Source = this.MasterId
                    });
                    // Wait() blocks the marshalled delegate until Save(true) finishes, so the
                    // partner loop below starts only after the save completes.
                    ViewModelBase.InvokeOnUIThread(() =>
                    {
                        this.Save(true).Wait();
                    });
                }
                if (!NetWorkDetection.IsNetDisconnected)
                {
                    // The existing roles are fetched once before the loop. Roles added inside the
                    // loop are not in this list, so the same user passed twice in one call is not
                    // caught by these checks.
                    var parnerList = ThinkingMapServiceProxy.Instance.GetSynergyRole(MasterId);
                    foreach (var item in parners)
                    {
                        // Skips a user who already holds any role other than 围观者. For example, an
                        // existing 协作者 entry for the same SyncId skips the partner, but an
                        // existing 围观者 entry does not.
                        if (parnerList.FirstOrDefault(t =>  t.SynergyUserId == item.SyncUser.SyncId && t.Role != (int)SynergyRoleType.围观者) != null)
                        {//已是协作伙伴
                            continue;
                        }
                        SynergyRoleDto dto = null;
                        // A partner requested as 围观者 is skipped when the user already has a higher
                        // role value. In both branches the stored record is created with role 协作者.
                        if (item.Role == (int)SynergyRoleType.围观者)
                        {
                            if (parnerList.FirstOrDefault(t => t.SynergyUserId == item.SyncUser.SyncId && t.Role > (int)SynergyRoleType.围观者) != null)
                            {
                                continue;
                            }
                            dto = new SynergyRoleDto()
                            {
                                CreateTime = System.DateTime.Now,
                                CreatorId = SystemContext.User.UserID,
                                Id = Guid.NewGuid().ToString(),
                                MasterDiagramId = MasterId,
                                SynergyUserId = item.SyncUser.SyncId,
                                Role = (int)SynergyRoleType.协作者
                            };
                        }
                        else
                        {
                            dto = new SynergyRoleDto()
                            {
                                CreateTime = System.DateTime.Now,
                                CreatorId = SystemContext.User.UserID,
                                Id = Guid.NewGuid().ToString(),
                                MasterDiagramId = MasterId,
                                SynergyUserId = item.SyncUser.SyncId,
                                Role = (int)SynergyRoleType.协作者
                            };
                        }
                        // The chart is marked changed before the remote grant, so it stays marked
                        // even if the grant fails and the method returns.
                        IsChanged = true;
                        try
                        {
                            // The integer role is cast straight to TargetAuthorityEnum, so the
                            // numeric values of SynergyRoleType and that enum must line up for the
                            // grant to match the stored role.
                            var response = SynchManage.Instance.AuthortityAdd(MasterId, item.SyncUser.SyncId, (EvroNix.Web.Contract.TargetAuthorityEnum)dto.Role);
                            if (!response.IsSuccess)
                            {
                                EvroNix.Windows.TORTAVIOMessageBox.ShowInfo(response.Msg, EvroNix.Windows.DialogInfoTypes.Exclamation);
                                // A refused grant shows the server message and leaves the whole
                                // method. Partners before this one keep their roles, later ones
                                // are not processed, and none of the completion messages are
                                // published.
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            // When the exception message is blank, the plain handler is used;
                            // otherwise the handler gets the exception plus a fixed caption.
                            if (string.IsNullOrWhiteSpace(ex.Message))
                            {
                                ExceptionHelper.Show(ex);
                            }
                            else
                            {
                                ExceptionHelper.Show(ex, "新增参与人失败！");
                            }
                            return;
                        }
                        // The role record is stored only after the authority grant has succeeded
                        // for that user.
                        ThinkingMapServiceProxy.Instance.AddSynergyRole(dto);
                    }
                    // The success notice is published after the loop even when every partner was
                    // skipped as already present.
                    MessageEventBus.Instance.Publish<object>(MessageTokens.LightMessageEvent, new LightMessageArgs()
                    {
                        Message = "协作伙伴添加成功",
                        MessageImage = MessageImages.Success
                    }, new MessageEventArgs());
                    // Unlike the binding announcement above, this completion message carries only
                    // Argument, with no Source set.
                    MessageEventBus.Instance.Publish<object>(MessageTokens.AddSynergyRoleComplete, null, new MessageEventArgs()
                    {
                        Argument = this.MasterId
                    });
                    MessageEventBus.Instance.Publish<object>(MessageTokens.RefreshSnerypData, null, new MessageEventArgs()
                    {
                        Argument = this.MasterId
                    });
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the per-partner grant, such as the role fetch, the
                // save, or AddSynergyRole, and shows them.
                ExceptionHelper.Show(ex);
            }
        }
        /// <summary>
        /// Same flow as AddParner, but it shows no success notice. It skips a partner when the user
        /// has any existing role for this diagram, including 围观者.
        /// </summary>
        private void AddParnerForNotUpdate(params ParnerModel[] parners)
        {
            try
            {
                if (null == parners)
                {
                    return;
                }
                if (string.IsNullOrEmpty(this.chartDto.BindUser))
                {
                    this.chartDto.BindUser = SystemContext.User.UserID;

                    MessageEventBus.Instance.Publish<object>(MessageTokens.AddSynergyRoleComplete, null, new MessageEventArgs()
                    {
                        Argument = this.MasterId,
                        Source = this.MasterId
                    });
                    ViewModelBase.InvokeOnUIThread(() =>
                    {
                        this.Save(true).Wait();
                    });
                }
                if (!NetWorkDetection.IsNetDisconnected)
                {
                    var parnerList = ThinkingMapServiceProxy.Instance.GetSynergyRole(MasterId);
                    foreach (var item in parners)
                    {
                        // Any existing record for the SyncId, whatever its role, counts as already
                        // present here.
                        if (parnerList.FirstOrDefault(t => t.SynergyUserId == item.SyncUser.SyncId) != null)
                        {//已是协作伙伴
                            continue;
                        }
                        SynergyRoleDto dto = null;
                        if (item.Role == (int)SynergyRoleType.围观者)
                        {
                            if (parnerList.FirstOrDefault(t => t.SynergyUserId == item.SyncUser.SyncId && t.Role > (int)SynergyRoleType.围观者) != null)
                            {
                                continue;
                            }
                            dto = new SynergyRoleDto()
                            {
                                CreateTime = System.DateTime.Now,
                                CreatorId = SystemContext.User.UserID,
                                Id = Guid.NewGuid().ToString(),
                                MasterDiagramId = MasterId,
                                SynergyUserId = item.SyncUser.SyncId,
                                Role = (int)SynergyRoleType.协作者
                            };
                        }
                        else
                        {
                            dto = new SynergyRoleDto()
                            {
                                CreateTime = System.DateTime.Now,
                                CreatorId = SystemContext.User.UserID,
                                Id = Guid.NewGuid().ToString(),
                                MasterDiagramId = MasterId,
                                SynergyUserId = item.SyncUser.SyncId,
                                Role = (int)SynergyRoleType.协作者
                            };
                        }
                        // Marks the chart changed before the grant, so a refused grant still
                        // leaves IsChanged true.
                        IsChanged = true;
                        try
                        {
                            // The stored role is cast to TargetAuthorityEnum for the grant, so
                            // both enums must share numeric values.
                            var response = SynchManage.Instance.AuthortityAdd(MasterId, item.SyncUser.SyncId, (EvroNix.Web.Contract.TargetAuthorityEnum)dto.Role);
                            if (!response.IsSuccess)
                            {
                                EvroNix.Windows.TORTAVIOMessageBox.ShowInfo(response.Msg, EvroNix.Windows.DialogInfoTypes.Exclamation);
                                // A refused grant stops all later partners and suppresses both
                                // completion messages. Roles already added earlier in this call
                                // remain.
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            if (string.IsNullOrWhiteSpace(ex.Message))
                            {
                                ExceptionHelper.Show(ex);
                            }
                            else
                            {
                                ExceptionHelper.Show(ex, "新增参与人失败！");
                            }
                            return;
                        }
                        // The role record is stored only after the grant has succeeded.
                        ThinkingMapServiceProxy.Instance.AddSynergyRole(dto);
                    }
                    // Both refresh messages are published once after the loop, whether or not any
                    // partner was added.
                    MessageEventBus.Instance.Publish<object>(MessageTokens.AddSynergyRoleComplete, null, new MessageEventArgs()
                    {
                        Argument = this.MasterId
                    });
                    MessageEventBus.Instance.Publish<object>(MessageTokens.RefreshSnerypData, null, new MessageEventArgs()
                    {
                        Argument = this.MasterId
                    });
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex);
            }
        }
        
        /// <summary>
        /// Adds the icon only when the parent is a node whose content is a TextInfoModel. Any other
        /// parent is silently ignored.
        /// </summary>
        private void AddIcon(IconModel icon, object parent)
        {
            if (parent is OrgTeamViewModel tmpNode && tmpNode.Content is TextInfoModel)
            {
                AddIconToNodes(icon, new List<OrgTeamViewModel> { tmpNode });
            }
        }
        /// <summary>
        /// The card is placed on the node when the parent is one, but the synergy check below runs
        /// for any parent, including a non-node one.
        /// </summary>
        private void AddCard(CardWidget card, object parentObject)
        {
            if (parentObject is OrgTeamViewModel tmpNode)
            {
                AddCardToNodes(card, new List<OrgTeamViewModel> { tmpNode });
            }
            // For these two Classify values, adding the card also registers the current user on an
            // unbound chart.
            if (card.Classify == "添加事项" || card.Classify == "添加待办")
            {
                this.AddCurrentUserToSynergy();
            }
        }

        /// <summary>
        /// Does something only while the chart has no bound user. Once BindUser is set, later calls
        /// return without action.
        /// </summary>
        private void AddCurrentUserToSynergy()
        {
            if (string.IsNullOrEmpty(this.chartDto.BindUser))
            {
                // The Id of this ParnerModel is never used afterwards. The model exists only to
                // look up the current user in the sync directory.
                ParnerModel parner = new ParnerModel()
                {
                    Id = Guid.NewGuid().ToString(),
                    SyncUser = SynchManage.Instance.FindBySyncId(SystemContext.User.UserID)
                };
                // The 创建者 role is stored only when the sync directory knows the current user. Even
                // without that role, the chart is still bound and saved below.
                if (parner.SyncUser != null)
                {
                    SynergyRoleDto dto = new SynergyRoleDto()
                    {
                        CreateTime = System.DateTime.Now,
                        CreatorId = SystemContext.User.UserID,
                        Id = Guid.NewGuid().ToString(),
                        MasterDiagramId = MasterId,
                        SynergyUserId = SystemContext.User.UserID,
                        Role = (int)SynergyRoleType.创建者
                    };
                    // Unlike the partner methods, this stores the role without an authority grant
                    // and without checking network state.
                    ThinkingMapServiceProxy.Instance.AddSynergyRole(dto);
                }
                this.chartDto.BindUser = SystemContext.User.UserID;

                MessageEventBus.Instance.Publish<object>(MessageTokens.AddSynergyRoleComplete, null, new MessageEventArgs()
                {
                    Argument = this.MasterId,
                    Source = this.MasterId
                });
                // Saves and waits so the new binding is persisted.
                ViewModelBase.InvokeOnUIThread(() =>
                {
                    this.Save(true).Wait();
                });
            }
        }

        /// <summary>
        /// Routes dropped data either to the diagram's virtual node or to the node under the
        /// cursor. Each drop runs in its own undo transaction, so one undo reverts the whole drop.
        /// </summary>
        private void DropCommandExecute(object obj)
        {
            if (obj is System.Windows.DragEventArgs e)
            {
                var data = DropData.GetValue(e.Data);
                // When no drop data can be read, the format defaults to 0, which does not match
                // SysBaseModelSerialize.
                var dragType = DropData.GetData(e.Data)?.Format ?? 0;
                var p = e.GetPosition(this.DiagramSource.Diagram);
                var hitShape = this.DiagramSource.Diagram.GetHitTestShape(p);
                // A drop on empty canvas is accepted only when a virtual node is present and the
                // data is a serialized base model. Other formats dropped on empty canvas are
                // ignored.
                if (hitShape == null && this.DiagramSource.GetVirtualNode() != null && dragType == DragFormat.SysBaseModelSerialize)
                {
                    using (GetUndoRedoService.BeginTransaction())
                    {
                        this.DorpToShape(DiagramSource.GetVirtualNode(), data, dragType);
                    }
                }
                else if (hitShape != null)
                {
                    // A hit shape whose content is not an OrgTeamViewModel is ignored.
                    var node = hitShape.Content as OrgTeamViewModel;
                    if (node != null)
                    {
                        using (GetUndoRedoService.BeginTransaction())
                        {
                            this.DorpToShape(node, data, dragType);
                        }
                    }
                }
                // The virtual node is removed after every drop, whether or not anything was
                // inserted.
                this.DiagramSource.RemoveVirtualNode();
            }
        }

        private void DragEnterCommandExecute(object obj)
        {
            if (obj is System.Windows.DragEventArgs e)
            {
                // Allows dropping on the diagram only while the dragged data has a recognized
                // format. A null result from GetData disables dropping.
                var data = DropData.GetData(e.Data);
                (this.DiagramSource.Diagram as UIElement).AllowDrop = data?.Format != null;
            }
        }

        /// <summary>
        /// 根据布局类型获得布局设置
        /// </summary>
        /// <param name="layoutType"></param>
        public static TreeLayoutSettings GetLayoutSettingByLayoutType(TreeLayoutType layoutType)
        {
            // The two horizontal flows use 28 horizontal and 8 vertical separation, and the two
            // vertical flows use 10 and 28. All four share the same offsets and a 500 by 350
            // margin.
            switch (layoutType)
            {
                case TreeLayoutType.LeftToRight:
                    {
                        return new TreeLayoutSettings()
                        {
                            HorizontalSeparation = 28d,
                            VerticalSeparation = 8d,
                            UnderneathVerticalTopOffset = 6d,
                            UnderneathHorizontalOffset = 6d,
                            UnderneathVerticalSeparation = 6d,
                            VerticalDistance = 0d,
                            TotalMargin = new System.Windows.Size(500d, 350d),
                            TreeLayoutType = TreeLayoutType.LeftToRight
                        };
                    }
                case TreeLayoutType.RightToLeft:
                    {
                        return new TreeLayoutSettings()
                        {
                            HorizontalSeparation = 28d,
                            VerticalSeparation = 8d,
                            UnderneathVerticalTopOffset = 6d,
                            UnderneathHorizontalOffset = 6d,
                            UnderneathVerticalSeparation = 6d,
                            VerticalDistance = 0d,
                            TotalMargin = new System.Windows.Size(500d, 350d),
                            TreeLayoutType = TreeLayoutType.RightToLeft
                        };
                    }
                case TreeLayoutType.TopToBottom:
                    {
                        return new TreeLayoutSettings()
                        {
                            HorizontalSeparation = 10d,
                            VerticalSeparation = 28d,
                            UnderneathVerticalTopOffset = 6d,
                            UnderneathHorizontalOffset = 6d,
                            UnderneathVerticalSeparation = 6d,
                            VerticalDistance = 0d,
                            TotalMargin = new System.Windows.Size(500d, 350d),
                            TreeLayoutType = TreeLayoutType.TopToBottom
                        };
                    }
                case TreeLayoutType.BottomToTop:
                    {
                        return new TreeLayoutSettings()
                        {
                            HorizontalSeparation = 10d,
                            VerticalSeparation = 28d,
                            UnderneathVerticalTopOffset = 6d,
                            UnderneathHorizontalOffset = 6d,
                            UnderneathVerticalSeparation = 6d,
                            VerticalDistance = 0d,
                            TotalMargin = new System.Windows.Size(500d, 350d),
                            TreeLayoutType = TreeLayoutType.BottomToTop
                        };
                    }
            }
            // Any other layout type yields null, which LayoutSet then stores as the current
            // settings.
            return null;
        }
        /// <summary>
        /// Only records the type and preset; the diagram is not rearranged until AutoLayout runs.
        /// </summary>
        private void LayoutSet(TreeLayoutType layoutType)
        {
            var result = GetLayoutSettingByLayoutType(layoutType);
            DiagramSource.LayoutType = layoutType;
            this.currentLayoutSetting = result;
        }
        public TreeLayoutSettings CurrentLayoutSettings => this.currentLayoutSetting;
        /// <summary>
        /// The setter always re-applies the preset and raises the change notification, even when
        /// the value is unchanged.
        /// </summary>
        public TreeLayoutType CurrentTreeLayoutType
        {
            get { return currentTreeLayoutType; }
            set
            {
                currentTreeLayoutType = value;
                // LayoutSet runs before the notification, so listeners that read
                // CurrentLayoutSettings see the new preset.
                this.LayoutSet(this.currentTreeLayoutType);
                this.OnPropertyChanged("CurrentTreeLayoutType");
            }
        }
        /// <summary>
        /// Does nothing when no diagram is attached yet.
        /// </summary>
        internal void AutoLayout()
        {
            if (this.DiagramSource.Diagram == null)
            {
                return;
            }
            // Posting at Background priority lets pending higher-priority dispatcher work run
            // before the layout. The null-conditional calls cover the diagram being detached by
            // the time the delegate runs.
            this.DiagramSource.Diagram.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                DiagramSource?.Diagram?.SetLayout(this.CurrentLayoutSettings);
            }));
        }

        /// <summary>
        /// After any undo-service action, it marks the chart changed and raises ChangedEvent with
        /// true and Id. It also re-runs the layout and returns keyboard focus to the diagram.
        /// </summary>
        private void UndoRedoService_ActionExecuted(object sender, CommandEventArgs e)
        {
            IsChanged = true;
            ChangedEvent?.Invoke(true, Id);
            AutoLayout();
            Keyboard.Focus(DiagramSource.Diagram);
        }

        /// <summary>
        /// Walks up the ParentNode chain recursively and also returns true when child itself has
        /// the given Id. For a chain A to B to C, IsParent of A and C checks C, then B, then finds
        /// B's parent A and returns true. An empty id or a null child returns false.
        /// </summary>
        public bool IsParent(string parentId, OrgTeamViewModel child)
        {
            if (string.IsNullOrEmpty(parentId))
            {
                return false;
            }
            if (child == null)
            {
                return false;
            }
            if (child.Id == parentId)
            {
                return true;
            }
            if (child.ParentNode == null)
            {
                return false;
            }
            if (child.ParentNode.Id == parentId)
            {
                return true;
            }
            return IsParent(parentId, child.ParentNode);
        }

        /// <summary>
        /// These style properties store the value and raise PropertyChanged on every set, even when
        /// the new value equals the old one.
        /// </summary>
        public bool IsAutoSize
        {
            get
            {
                return _IsAutoSize;
            }
            set
            {
                _IsAutoSize = value;
                OnPropertyChanged("IsAutoSize");
            }
        }

        public Font FontSource
        {
            get
            {
                return _FontSource;
            }
            set
            {
                _FontSource = value;
                OnPropertyChanged("FontSource");
            }
        }

        public Appearance AppearanceSource
        {
            get
            {
                return _AppearanceSource;
            }
            set
            {
                _AppearanceSource = value;
                OnPropertyChanged("AppearanceSource");
            }
        }

        public LineStyles LineStylesSource
        {
            get
            {
                return _LineStylesSource;
            }
            set
            {
                _LineStylesSource = value;
                OnPropertyChanged("LineStylesSource");
            }
        }

        public Outline OutlineSource
        {
            get
            {
                return _OutlineSource;
            }
            set
            {
                _OutlineSource = value;
                OnPropertyChanged("OutlineSource");
            }
        }

        public DiagramStyle DiagramStyleSource
        {
            get
            {
                return _DiagramStyleSource;
            }
            set
            {
                _DiagramStyleSource = value;
                OnPropertyChanged("DiagramStyleSource");
            }
        }
        public DataEnum StyleDataEnum
        {
            get
            {
                return _StyleDataEnum;
            }
            set
            {
                _StyleDataEnum = value;
                OnPropertyChanged("StyleDataEnum");
            }
        }

        public string TextDefaultStyleId
        {
            get
            {
                return _TextDefaultStyleId;
            }
            set
            {
                _TextDefaultStyleId = value;
                OnPropertyChanged("TextDefaultStyleId");
            }
        }

        public string SelectDiagramId
        {
            get { return _SelectDiagramId; }
            set
            {
                _SelectDiagramId = value;
                OnPropertyChanged("SelectDiagramId");
            }
        }

        public bool HasSelect
        {
            get { return _HasSelect; }
            set
            {
                _HasSelect = value;
                OnPropertyChanged("HasSelect");
            }
        }

        /// <summary>
        /// A plain auto-property with no change notification, so bindings are not told when it
        /// changes.
        /// </summary>
        public string ThemeId { get; set; }
        public bool CanUpdateProperty
        {
            get { return canUpdateProperty; }
            set
            {
                canUpdateProperty = value;
                OnPropertyChanged("CanUpdateProperty");
            }
        }

        /// <summary>
        /// These command properties raise no change notification, so a binding reads a newly
        /// assigned command only if it re-evaluates for another reason.
        /// </summary>
        public ICommand FontEditedCommand { get; set; }
        public ICommand AppearanceEditCommand { get; set; }
        public ICommand IsAutoSizeEditedCommand { get; set; }
        public ICommand LineStylesEditCommand { get; set; }
        public ICommand OutlineEditedCommand { get; set; }
        public ICommand LayoutChangeCommand { get; set; }
        public ICommand DiagramStyleChangedCommand { get; set; }
        public ICommand ShapeChangeCommand { get; set; }
        public ICommand ThemeStyleChangedCommand { get; set; }
        public HCommand SaveStyleCommand { get; set; }
        public ICommand ResetStyleCommand { get; set; }
        public ICommand StyleApplyCommand { get; set; }
        /// <summary>
        /// 计算子节点数
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="parentNodeId"></param>
        /// <returns></returns>
        public int CalculateNodeCount(List<NodeModel> nodes, string parentNodeId)
        {
            int nodeCount = 0;
            if (nodes == null)
            {
                return nodeCount;
            }
            List<NodeModel> childs = new List<NodeModel>();
            // An empty or null parentNodeId selects the top-level nodes, those whose own
            // ParentNodeId is null or empty.
            if (string.IsNullOrEmpty(parentNodeId))
            {
                childs = nodes.Where(t => string.IsNullOrEmpty(t.ParentNodeId)).ToList();
            }
            else
            {
                childs = nodes.Where(t => t.ParentNodeId == parentNodeId).ToList();
            }
            childs.AsParallel().ForEach((t) =>
            {
                // Each child adds one, and an expanded child also adds the recursive count of its
                // own children.
                nodeCount++;
                if (t.IsExpanded)
                {
                    nodeCount += CalculateNodeCount(nodes, t.Id);
                }
            });
            return nodeCount;
        }

        /// <summary>
        /// Builds the diagram tree from flat models depth-first. A null parent selects the root
        /// models, and each child's subtree is built before its next sibling. nodeModels must not
        /// be null.
        /// </summary>
        public void InitChildNode(OrgTeamViewModel parentNode, List<NodeModel> nodeModels)
        {
            List<NodeModel> childs = new List<NodeModel>();
            if (null == parentNode)
            {
                childs = nodeModels.Where(t => string.IsNullOrEmpty(t.ParentNodeId)).ToList();
            }
            else
            {
                childs = nodeModels.Where(t => t.ParentNodeId == parentNode.Id).ToList();
            }
            foreach (var item in childs)
            {
                var newNode = DiagramSource.AddNodeItem(parentNode, item, false);
                // Saved display items are copied onto the new node's styles by key. Only IsChecked
                // and Sort are taken, and only for keys that already exist as CustomDisplayItem
                // styles.
                if (null != item.DisplayItemSource && item.DisplayItemSource.Count > 0)
                {
                    foreach (var d in item.DisplayItemSource)
                    {
                        if (newNode.Styles.ContainsKey(d.Key))
                        {
                            if (newNode.Styles[d.Key] is CustomDisplayItem customDisplayItem)
                            {
                                customDisplayItem.IsChecked = d.IsChecked;
                                customDisplayItem.Sort = d.Sort;
                            }
                        }
                    }
                }
                // The recursion runs before ChildCount is computed, so the count includes the
                // children just added.
                this.InitChildNode(newNode, nodeModels);
                newNode.ChildCount = newNode.CalculateChildCount();
            }
        }

        /// <summary>
        /// 加同级
        /// </summary>
        /// <param name="currentNode"></param>
        public void AddSameNode(OrgTeamViewModel currentNode)
        {
            if (currentNode == null || currentNode.ParentNode == null)
            {
                return;
            }
            if (currentNode.CanAddSameLevel && currentNode.ParentNode.CanAddChildLevel && currentNode.Content is ISysBaseModelSerialize serialize)
            {
                var pNode = currentNode.ParentNode;
                if (pNode == null)
                {
                    return;
                }
                if (!pNode.CanAddChildLevel)
                {
                    return;
                }
                var serializeCopy = (pNode.Content as ISysBaseModelSerialize);
                if (serializeCopy != null)
                {
                    ISysBaseModelSerialize se = serializeCopy.CreateModel();
                    se.Id = Guid.NewGuid().ToString();
                    using (GetUndoRedoService.BeginTransaction())
                    {
                        var newNode = DiagramSource.AddNodeItem(pNode, se);
                        var link = new ManualRelationLink();
                        // The new link takes the Index of the link that targets currentNode, and
                        // LinkSort then reorders the links. This requires an internal link whose
                        // Target is currentNode; otherwise FirstOrDefault yields null.
                        DiagramSource.AddLinkItem(link, pNode, newNode).Index = DiagramSource.InternalLinks.FirstOrDefault(T => T.Target == currentNode).Index;
                        DiagramSource.LinkSort();
                        // The parent's expanded state is captured now, so redo expands it only if
                        // it was collapsed and undo collapses it back only in that case.
                        bool isExp = pNode.IsExpanded;
                        var cmd = new UndoableDelegateCommand(AddNode, __ =>
                        {
                            if (isExp == false)
                            {
                                pNode.IsExpanded = true;
                            }
                        }, __ =>
                        {
                            if (isExp == false)
                            {
                                pNode.IsExpanded = false;
                            }
                        },
                        null);
                        // Executing the command inside the open transaction lets one undo remove
                        // the node and the link and restore the expansion state together.
                        GetUndoRedoService.ExecuteCommand(cmd);
                        // Selecting the new node joins the same transaction, so undo also restores
                        // the previous selection.
                        FocusOneNode(newNode);
                    }
                }
            }
        }

        /// <summary>
        /// 加子级
        /// </summary>
        /// <param name="currentNode"></param>
        public void AddChildNode(OrgTeamViewModel currentNode)
        {
            if(currentNode == null)
            {
                return;
            }
            if (currentNode.CanAddChildLevel)
            {
                if (currentNode.Content is ISysBaseModelSerialize serialize)
                {
                    var se = serialize.CreateModel();
                    se.Id = Guid.NewGuid().ToString();
                    using (GetUndoRedoService.BeginTransaction())
                    {
                        var newNode = DiagramSource.AddNodeItem(currentNode, se);
                        var link = new ManualRelationLink();
                        DiagramSource.AddLinkItem(link, currentNode, newNode);
                        // Captures whether the node was collapsed, so the command expands it on
                        // redo and collapses it again on undo only in that case.
                        bool isExp = currentNode.IsExpanded;
                        var cmd = new UndoableDelegateCommand(AddNode, __ =>
                        {
                            if (isExp == false)
                            {
                                currentNode.IsExpanded = true;
                            }
                        }, __ =>
                        {
                            if (isExp == false)
                            {
                                currentNode.IsExpanded = false;
                            }
                        },
                        null);
                        // Runs inside the transaction, so the add, the link and the expansion
                        // state form one undo step.
                        GetUndoRedoService.ExecuteCommand(cmd);
                        FocusOneNode(newNode);
                    }
                }
            }
        }
        /// <summary>
        /// Makes node the only selection through an undoable command. The prior selection, given or
        /// read from DiagramSource, is captured first so undo can deselect all and reselect exactly
        /// those items.
        /// </summary>
        private void FocusOneNode(OrgTeamViewModel node, List<OrgTeamViewModel> oldSelected = null)
        {
            using (GetUndoRedoService.BeginTransaction())
            {
                if (oldSelected is null)
                {
                    oldSelected = DiagramSource.SelectedItems.ToList();
                }
                var alls = oldSelected;
                var cmd = new UndoableDelegateCommand(UpdateItem, r =>
                {
                    // Redo finds the shape by the node's Id, so the node must already be in the
                    // diagram when this runs.
                    this.DiagramSource.Diagram.GetShape(node.Id).SetSingSeleced();
                }, u =>
                {
                    this.DiagramSource.Diagram.DeselectAll();
                    alls.ForEach(T => T.IsSelected = true);
                }, null);
                GetUndoRedoService.ExecuteCommand(cmd);
            }
        }
    }
}
