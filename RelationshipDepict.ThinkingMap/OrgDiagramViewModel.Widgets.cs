/*
 * Connects the org diagram's widget panel to the node data: it applies saved view settings to the
 * diagram, serializes with a shared converter list, registers the operation names the undo service
 * accepts, and builds the commands bound to node widgets. Most edits (time ranges, participants,
 * icons) are wrapped in an UndoableDelegateCommand whose redo and undo closures capture the node's
 * old values first. Each command is handed to the HUndoRedoService returned by GetUndoRedoService.
 * Both directions call PushScheduleChanged when the node has a schedule, so the schedule side sees
 * every change and every reversal. InitSerialize must run before Serialize or Deserialize so the
 * converters are present.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Miverio.IA.WebApiClient;
using Miverio.IA.Client.Common;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Client.Navigation;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using Telerik.Windows.Diagrams.Core;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using System.Windows.Shapes;
using DiagramLine = System.Windows.Shapes.Line;
using DiagramPath = System.Windows.Shapes.Path;
using System.IO;
using System.Windows;
using EvroNix.Schedules;
using EvroNix.DataSynchronization;
using EvroNix.Windows;
using EvroNix.Schedules.Controls;
using Telerik.Windows.Controls.Diagrams;
using HUndoRedoService = RelationshipDepict.Diagram.HUndoRedoService;
using Miverio.IA.Client.Windows;
using LimitCommand = Miverio.IA.Client.Controls.LimitCommand;

namespace RelationshipDepict.ThinkingMap
{
    public partial class OrgDiagramViewModel : HViewModelBase
    {
        /// <summary>
        /// Copies zoom, viewport, layout type, grid visibility and background from Info onto
        /// DiagramSource.
        /// </summary>
        public void SetDiagramSourceInfo()
        {
            DiagramSource.Zoom = Info.Zoom;
            DiagramSource.Viewport = Info.Viewport;
            DiagramSource.LayoutType = Info.LayoutType;
            DiagramSource.IsBackgroundSurfaceVisible = Info.IsGridding;
            // Info.HBackground wins when set; otherwise a StyleColorModel is built from the plain
            // Info.Background value.
            if (Info.HBackground == null)
            {
                DiagramSource.HBackground = new StyleColorModel(Info.Background);
            }
            else
                DiagramSource.HBackground = Info.HBackground;
            // Writes the applied zoom and the viewport's location, width and height to the console
            // for diagnostics.
            Console.WriteLine($"W Zomm {Info.Zoom} Viewport {Info.Viewport.Value.Location} W{Info.Viewport.Value.Width} H{Info.Viewport.Value.Height}");
        }

        /// <summary>
        /// Uses every converter currently in JsonConverters, so the output depends on InitSerialize
        /// having added them.
        /// </summary>
        string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj, JsonConverters.ToArray());
        }

        /// <summary>
        /// Reads with the same converter set as Serialize, so custom node models round-trip through
        /// both methods alike.
        /// </summary>
        T Deserialize<T>(string json)
        {
            var temp = JsonConverters.ToList();
            return JsonConvert.DeserializeObject<T>(json, temp.ToArray());
        }

        /// <summary>
        /// Appends the converters for text nodes, manual relation links and outline models, plus
        /// jsonConverter, to the list that Serialize and Deserialize read.
        /// </summary>
        void InitSerialize()
        {
            JsonConverters.Add(jsonConverter);
            JsonConverters.Add(TextInfoModelConverter);
            JsonConverters.Add(ManualRelationLinkConverter);
            JsonConverters.Add(OutlineModelConverter);
        }

        /// <summary>
        /// Static, so it fills the shared HUndoRedoService.AllowOperater list once for all
        /// instances. UpdateItem, used below as the command name for node edits, is one of the
        /// values added.
        /// </summary>
        static void RegisterOperater()
        {
            HUndoRedoService.AllowOperater.Add(DiagramLayout);
            HUndoRedoService.AllowOperater.Add(MoveItems);
            HUndoRedoService.AllowOperater.Add(AddNode);
            HUndoRedoService.AllowOperater.Add(AddOutlineNode);
            HUndoRedoService.AllowOperater.Add(AddLink);
            HUndoRedoService.AllowOperater.Add(HideItems);
            HUndoRedoService.AllowOperater.Add(ShowItems);
            HUndoRedoService.AllowOperater.Add(DeleteItems);
            HUndoRedoService.AllowOperater.Add(TransactionScope);
            HUndoRedoService.AllowOperater.Add(DeleteObject);
            HUndoRedoService.AllowOperater.Add(UpdateLink);
            HUndoRedoService.AllowOperater.Add(PasteItems);
            HUndoRedoService.AllowOperater.Add(ExpandMembers);
            HUndoRedoService.AllowOperater.Add(UpdateLineStyle);
            HUndoRedoService.AllowOperater.Add(UpdateDisplayItem);
            HUndoRedoService.AllowOperater.Add(UpdateFonts);
            HUndoRedoService.AllowOperater.Add(UpdateAppearance);
            HUndoRedoService.AllowOperater.Add(UpdateLineStyles);
            HUndoRedoService.AllowOperater.Add(UpdateDiagramStyles);
            HUndoRedoService.AllowOperater.Add(UpdateItem);
            HUndoRedoService.AllowOperater.Add(ContainerCollapsed);
            HUndoRedoService.AllowOperater.Add(DeleteLink);
            HUndoRedoService.AllowOperater.Add(CreateOrUpdateTags);
            HUndoRedoService.AllowOperater.Add(ChangeNode);
            // These two operation names are given as literal strings rather than through named
            // fields like the entries above.
            HUndoRedoService.AllowOperater.Add("Modify Connection");
            HUndoRedoService.AllowOperater.Add("Modify Connection Points");
        }
        /// <summary>
        /// Null when DiagramSource is null or its undo service is not an HUndoRedoService; the
        /// handlers below call it without a null check, so they need a diagram with an
        /// HUndoRedoService.
        /// </summary>
        public HUndoRedoService GetUndoRedoService
        {
            get
            {
                return DiagramSource?.UndoRedoService as HUndoRedoService;
            }
        }

        /// <summary>
        /// Assigned in InitWidgets and bound from the widget templates.
        /// </summary>
        public ICommand FlagIconCheckedCommand { get; set; }
        public ICommand RbtnClickCommand { get; set; }
        public ICommand ScheduleDelSyncUserCommand { get; set; }
        public ICommand IconCheckedCommand { get; set; }
        public ICommand DeleteIconCommand { get; set; }
        public ICommand TimeDeleteCommand { get; set; }
        public ICommand TimeOkCommand { get; set; }
        public ICommand TimeCancelCommand { get; set; }
        public DelegateCommand DeleteDescriptionCommand { get; set; }
        public DelegateCommand DescriptionClosedCommand { get; set; }
        public DelegateCommand RemoveQuoteCommand { get; set; }

        public DelegateCommand PopupOpenedCommand { get; set; }
        public DelegateCommand PopupClosedCommand { get; set; }
        /// <summary>
        /// ScheduleStateChangeCommand is the only one built as a LimitCommand; every other command
        /// here is a DelegateCommand wrapping its Execute method.
        /// </summary>
        private void InitWidgets()
        {
            RbtnClickCommand = new DelegateCommand(RbtnClickCommandExecute);
            ScheduleStateChangeCommand = new LimitCommand(ScheduleStateClickCommandExecute);
            ScheduleDelSyncUserCommand = new DelegateCommand(ScheduleDelSyncUserCommandExecute);
            FlagIconCheckedCommand = new DelegateCommand(FlagIconCheckedCommandExecute);
            IconCheckedCommand = new DelegateCommand(IconCheckedCommandExecute);
            DeleteIconCommand = new DelegateCommand(DeleteIconCommandExecute);
            TimeDeleteCommand = new DelegateCommand(TimeDeleteCommandExecute);
            TimeOkCommand = new DelegateCommand(TimeOkCommandExecute);
            TimeCancelCommand = new DelegateCommand(TimeCancelCommandExecute);
            TemplateApplyCommand = new DelegateCommand(TemplateApplyCommandexecute);
            TemplateDeleteCommand = new DelegateCommand(TemplateDeleteCommandExecute);
            TemplateRenameCommand = new DelegateCommand(TemplateRenameCommandExecute);
            DeleteDescriptionCommand = new DelegateCommand(DeleteDescriptionCommandExecuted);
            DescriptionClosedCommand = new DelegateCommand(DescriptionClosedCommandExecuted);
            RemoveQuoteCommand = new DelegateCommand(RemoveQuoteCommandExecuted);
            PopupOpenedCommand = new DelegateCommand(PopupOpenedCommandExecuted);
            PopupClosedCommand = new DelegateCommand(PopupClosedCommandExecuted);
        }

        /// <summary>
        /// Cancelling the time picker leaves the node unchanged.
        /// </summary>
        private void TimeCancelCommandExecute(object obj)
        {
        }

        /// <summary>
        /// Expects a two-element array of the node's TextInfoModel and the HDateTimePicker. Invalid
        /// ranges return silently with nothing recorded; otherwise the picker values are applied as
        /// one undoable UpdateItem command.
        /// </summary>
        private void TimeOkCommandExecute(object obj)
        {
            if (obj is object[] arr && arr.Length == 2)
            {
                if (arr[0] is TextInfoModel txt)
                {
                    if (arr[1] is HDateTimePicker picker )
                    {
                        // Range check: begin 5th and end 3rd returns; on the same day, begin 10:00
                        // and end 09:00 also returns. Times on different days are not compared.
                        if (picker.BeginDate.HasValue && picker.EndDate.HasValue)
                        {
                            // 开始日期大于截止日期这是错误的
                            if (picker.BeginDate.Value > picker.EndDate.Value)
                            {
                                return;
                            }
                            // 是否选中同一天
                            if (picker.BeginDate == picker.EndDate)
                            {
                                if (picker.BeginTime.HasValue && picker.EndTime.HasValue)
                                {
                                    // 开始时间大于截止时间这是错误的
                                    if (picker.BeginTime.Value > picker.EndTime.Value)
                                    {
                                        return;
                                    }
                                }
                            }
                        }
                        // With a single date set, only the times are checked against each other,
                        // for example 14:00 to 13:00 is refused.
                        if (picker.OneDate!=null)
                        {
                            if (picker.BeginTime.HasValue && picker.EndTime.HasValue)
                            {
                                // 开始时间大于截止时间这是错误的
                                if (picker.BeginTime.Value > picker.EndTime.Value)
                                {
                                    return;
                                }
                            }
                        }


                        if (txt != null)
                        {
                            // Snapshots taken before the command exists so undo can restore them;
                            // remind times are copied into a new list with ToList.
                            DateTime? oldOneDate = txt.OneDate;
                            DateTime? oldBeginDate = txt.BeginDate;
                            TimeSpan? oldBeginTime = txt.BeginTimes;
                            DateTime? oldEndDate = txt.EndDate;
                            TimeSpan? oldEndTime = txt.EndTimes;
                            string oldModifier = txt.ModifierId;
                            List<EvroNix.Schedules.Model.RemindTimeModel> oldRemindTimes = txt.RemindTimeModels.ToList(); ;
                            // UpdateItem is the operation name; redo writes the picker values and
                            // undo writes back the snapshot.
                            UndoableDelegateCommand cmd = new UndoableDelegateCommand(UpdateItem,
                                redo =>
                                {
                                    txt.OneDate = picker.OneDate;
                                    txt.BeginDate = picker.BeginDate;
                                    txt.BeginTimes = picker.BeginTime;
                                    txt.EndDate = picker.EndDate;
                                    txt.EndTimes = picker.EndTime;
                                    txt.ModifierId = SystemContext.User.UserID;
                                    // Remind times are only applied to nodes with a schedule; each
                                    // entry is stamped with the current user, the node's
                                    // ScheduleId and the schedule object type before the list is
                                    // stored.
                                    if (txt.HasSchedule)
                                    {
                                        var r = picker.RemindTimes as List<EvroNix.Schedules.Model.RemindTimeModel>;
                                        foreach (var item in r)
                                        {
                                            item.UserId = SystemContext.User.UserID;
                                            item.ObjectId = txt.ScheduleId;
                                            item.ObjectType = (sbyte)EvroNix.Schedules.Model.RemindObjectType.Schedule;
                                        }
                                        txt.RemindTimeModels = r;
                                    }
                                    // Tells the schedule side that the remind list changed, so the
                                    // new times reach it.
                                    if (txt.HasSchedule)
                                    {
                                        PushScheduleChanged(txt, ScheduleOperateEnum.UpdateRemindList);
                                    }
                                },
                                undo =>
                                {
                                    // Undo restores all five date and time fields and the
                                    // modifier; remind times are put back only when the node has a
                                    // schedule.
                                    txt.OneDate = oldOneDate;
                                    txt.BeginDate = oldBeginDate;
                                    txt.BeginTimes = oldBeginTime;
                                    txt.EndDate = oldEndDate;
                                    txt.EndTimes = oldEndTime;
                                    txt.ModifierId = oldModifier;
                                    if (txt.HasSchedule)
                                    {
                                        txt.RemindTimeModels = oldRemindTimes;
                                    }

                                    if (txt.HasSchedule)
                                    {
                                        PushScheduleChanged(txt, ScheduleOperateEnum.UpdateRemindList);
                                    }
                                });
                            // The whole edit becomes one entry in the diagram's undo history.
                            GetUndoRedoService.ExecuteCommand(cmd);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles a click on the participants button: if the node has no participants, the popup
        /// named popupSyncuser inside the shape is closed instead of showing an empty list.
        /// </summary>
        private void RbtnClickCommandExecute(object obj)
        { 
            if (obj is TextShape shape)
            {
                // Searches the shape's visual children for popups; the first matching popup whose
                // node has zero participants is closed and the search stops.
                var popups = shape.ChildrenOfType<Popup>();
                if (popups != null)
                {
                    foreach (var p in popups)
                    {
                        if (p.Name == "popupSyncuser")
                        {
                            var vm = shape.DataContext as OrgTeamViewModel;
                            if (vm != null)
                            {
                                if (vm.Content is TextInfoModel txt)
                                {
                                    if (txt.Participants.Count==0)
                                    {
                                        p.IsOpen = false;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The button lives inside the time popup, so the enclosing popup is closed first, then the
        /// node is selected and its time is cleared as an undoable edit.
        /// </summary>
        private void TimeDeleteCommandExecute(object obj)
        {
            if (obj is Button button)
            {
                var popup = button.ParentOfType<Popup>();
                if (popup != null)
                {
                    popup.IsOpen = false;
                }

                var vm = button.DataContext as OrgTeamViewModel;
                if (vm != null)
                {
                    // Selecting the node keeps it as the current item while the change is applied.
                    vm.IsSelected = true;
                    if (vm.Content is TextInfoModel txt)
                    {
                        string oldModifier = txt.ModifierId;
                        DateTime? oldStartDate = txt.BeginDate;
                        TimeSpan? oldStartTime = txt.BeginTimes;
                        DateTime? oldOneDate = txt.OneDate;
                        DateTime? oldEndDate = txt.EndDate;
                        TimeSpan? oldEndTime = txt.EndTimes;
                        List<EvroNix.Schedules.Model.RemindTimeModel> oldRemindTimes = txt.RemindTimeModels;
                        GetUndoRedoService.ExecuteCommand(new UndoableDelegateCommand(UpdateItem,
                            redo =>
                            {
                                // Redo clears every date and time field, marks the node as having
                                // no time and gives it an empty remind list.
                                txt.HasTime = false;
                                txt.BeginDate = null;
                                txt.BeginTimes = null;
                                txt.OneDate = null;
                                txt.EndDate = null;
                                txt.EndTimes = null;
                                txt.ModifierId = SystemContext.User.UserID;
                                txt.RemindTimeModels = new List<EvroNix.Schedules.Model.RemindTimeModel>();
                                if (txt.HasSchedule)
                                {
                                    // RemoveTime tells the schedule side the time was removed;
                                    // undo sends ResetTime instead.
                                    PushScheduleChanged(txt, ScheduleOperateEnum.RemoveTime);
                                }
                                // The shape is looked up by node id and its auto size is reset, so
                                // it shrinks once the time display is gone.
                                var taskShape = DiagramSource.Diagram.GetShape(txt.Id) as TextShape;
                                if (taskShape != null)
                                    taskShape.RestAutoSize();
                            },
                            undo =>
                            {
                                // Undo sets HasTime back to true and restores the snapshotted
                                // fields, modifier and remind list.
                                txt.HasTime = true;
                                txt.BeginDate = oldStartDate;
                                txt.BeginTimes = oldStartTime;
                                txt.OneDate = oldOneDate;
                                txt.EndDate = oldEndDate;
                                txt.EndTimes = oldEndTime;
                                txt.ModifierId = oldModifier;
                                txt.RemindTimeModels = oldRemindTimes;
                                if (txt.HasSchedule)
                                {
                                    PushScheduleChanged(txt, ScheduleOperateEnum.ResetTime);
                                }
                            }));
                    }
                }
            }
        }

        /// <summary>
        /// 关联参与人
        /// </summary>
        public void AddSyncUser(TextInfoModel txt,SyncUserModel syncUser, bool isTodoSchedule = false)
        {
            // A null participant list is replaced with an empty collection so the duplicate check
            // below can run.
            if (txt.Participants == null)
            {
                txt.Participants = new ObservableCollection<SyncScheduleParticipant>();
            }
            var oldHasSchedule = txt.HasSchedule;
            var oldScheduleState = txt.ScheduleState;
            var oldScheduleId = txt.ScheduleId;
            string oldModifier = txt.ModifierId;
            // hasCache is true only when the sync manager knows a schedule for this node's SyncId
            // that is not marked deleted; it decides between re-adding to that schedule and
            // creating the schedule on the node.
            SyncScheduleModel scheduleModel = (SyncScheduleModel)SynchManage.Instance.FindScheduleByNodeId(txt.SyncId);
            var hasCache = scheduleModel != null && !(scheduleModel.IsDeleted);


            // Built before either path; UserRoleType starts at 20 and is replaced in the path that
            // creates the schedule.
            SyncScheduleParticipant participant = new SyncScheduleParticipant
            {
                UserId = syncUser.SyncId,
                ScheduleId = txt.ScheduleId,
                UserRoleType = 20,
                Creator = SystemContext.User?.UserID,
                CreateTime = DateTime.Now,
            };

            // 添加事项
            if (!CanAddSchedule(txt))
            {
                // Stops with no change when CanAddSchedule rejects the node because of attachment
                // size or offline attachments.
                return;
            }

            // A user who is already a participant is ignored, so adding the same user twice
            // records nothing.
            if (!txt.Participants.Any(x => x.UserId == syncUser.SyncId))
            {
                var @enum = ScheduleOperateEnum.AddMemeber;
                UndoableDelegateCommand command;
            // Existing schedule: redo asks the sync manager to reset this participant, and a
            // SCHEDULE message with schedule, participant and operation is queued only when the
            // reset changed at least one record.
            if (hasCache)
            {
                command = new UndoableDelegateCommand(UpdateItem,
                    redo =>
                    {
                        txt.ModifierId = SystemContext.User.UserID;
                        // 参与人在被移除后重新添加
                        object[] dparams = { scheduleModel, participant, @enum };
                        int resetCount = SynchManage.Instance.ResetParticipant(scheduleModel.Id, participant.UserId);
                            if (resetCount > 0)
                        {
                            ProtocalMsgHelper.AddMsg(new MsgInfo(SystemContext.CurrentShareFile, DToDataType.SCHEDULE, dparams));
                        }
                        
                     
                     
                        PushScheduleChanged(txt, @enum);
                    }, undo =>
                    {
                        // 删除参与人
                        object[] dparams = { scheduleModel, participant, @enum };
                        // Undo removes the participant again and queues the same message only when
                        // a record was removed.
                        if (SynchManage.Instance.RemoveParticipant(scheduleModel.Id, participant.UserId) > 0)
                        {
                            ProtocalMsgHelper.AddMsg(new MsgInfo(SystemContext.CurrentShareFile, DToDataType.SCHEDULE, dparams));
                        }
                       
                        PushScheduleChanged(txt, @enum);
                    });
            }
            else
            {
                // New schedule: redo turns the schedule on and creates a ScheduleId only if none
                // exists, so a redo keeps the id from the first run.
                command = new UndoableDelegateCommand(UpdateItem,
                    redo =>
                    {
                        txt.HasSchedule = true;
                        // 首次创建生成scheduleId
                        txt.ScheduleId = txt.ScheduleId.IsNullOrEmpty() ? Guid.NewGuid().ToString() : txt.ScheduleId;
                        // 创建人默认为执行者
                        participant.ScheduleId = txt.ScheduleId;

                        // 执行者
                        if (SystemContext.User.UserID == syncUser.SyncId)
                        {
                            participant.UserRoleType = (sbyte)SynergyModel.ExecuteUser;
                            // ParticipaintState is set only on the first execution, not while
                            // the undo service is redoing the command.
                            if (!((HUndoRedoService)DiagramSource.UndoRedoService).IsActive)
                            {
                                txt.ParticipaintState = (int)ItemShape.ParticipantState.Normal;
                            }
                            
                            if (txt.ScheduleId != null) ProtocalMsgHelper.AddShareMessage(txt.ScheduleId);
                        }
                        else
                        {
                            participant.UserRoleType = (sbyte)SynergyModel.JoinUserAndReadUser;
                        }

                        // The participant list is cleared before adding, so this path always
                        // leaves exactly one participant.
                        txt.Participants.Clear();
                        txt.Participants.Add(participant);

                        txt.ModifierId = SystemContext.User.UserID;
                        // A to-do schedule starts as NotDone; any other new schedule starts as
                        // RemindDone.
                        if (!isTodoSchedule)
                        {
                            txt.ScheduleState = EvroNix.Schedules.ScheduleStates.RemindDone;
                        }
                        else
                        {
                            // 如果一开始没有Schedule,现在的是状态全部设为未完成
                            txt.ScheduleState = EvroNix.Schedules.ScheduleStates.NotDone;
                        }

                        PushScheduleChanged(txt, @enum );
                    }, undo =>
                    {
                        // Undo writes back HasSchedule, ScheduleState, ScheduleId and the modifier
                        // through UpdateItemProperty, which takes the node, a property name and a
                        // value.
                        UpdateItemProperty(new object[] { txt, "HasSchedule", oldHasSchedule });
                        UpdateItemProperty(new object[] { txt, "ScheduleState", oldScheduleState });
                        UpdateItemProperty(new object[] { txt, "ScheduleId", oldScheduleId });
                        UpdateItemProperty(new object[] { txt, "ModifierId", oldModifier });
                        PushScheduleChanged(txt, @enum);
                    });
            }

                var cmd = command;
                // The chosen command is executed through the undo service.
                GetUndoRedoService.ExecuteCommand(cmd, null);
                
            }
        }

        /// <summary>
        /// 判断是否可以添加
        /// </summary>
        private bool CanAddSchedule(TextInfoModel txt, bool needShowMessage = true)
        {
            // 104857600 bytes is 100 × 1024 × 1024, matching the 100M in the message; a file of
            // exactly that size is already refused because the check is >=.
            long limitSize = 104857600L;
            // 文件大小超过限制
            if (!txt.HasSchedule && txt.Files != null && txt.Files.Any(file => file.FileSize >= limitSize))
            {
                if (needShowMessage) TORTAVIOMessageBox.ShowInfo("该节点的附件大小超过100M，添加事项失败 \r\n请调整附件大小后再试！");
                return false;
            }

            // 有附件且不在线
            if (!txt.HasSchedule)
            {
                // A node with attachments cannot get a schedule while the network is disconnected;
                // the warning goes out on the message bus unless needShowMessage is false.
                if (txt.Files?.Count > 0 && NetWorkDetection.IsNetDisconnected)
                {
                    if (needShowMessage) Miverio.IA.Client.Navigation.MessageEventBus.Instance.Publish(Miverio.IA.Client.Windows.MessageTokens.LightMessageEvent,
                    new LightMessageArgs { Message = "离线状态下，不允许往有附件的节点添加事项", MessageImage = MessageImages.Warning }, new MessageEventArgs());
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// 移除关联参与人
        /// </summary>
        private void ScheduleDelSyncUserCommandExecute(object obj)
        {
            // The transaction groups this removal with the focus change that follows it.
            using (GetUndoRedoService.BeginTransaction(string.Empty))
            {
                if (obj is object[] arr && arr.Length == 2)
                {
                    // The view model may arrive in place of its content, so it is swapped for its
                    // TextInfoModel before the type checks.
                    if (arr[0] is OrgTeamViewModel node)
                    {
                        arr[0] = node.Content;
                    }
                    if (!(arr[0] is TextInfoModel text))
                    {
                        return;
                    }
                    if (!(arr[1] is SyncScheduleParticipant syncUser))
                    {
                        return;
                    }

                    var oldScheduleState = text.ScheduleState;
                    var oldModifier = text.ModifierId;
                    var oldHasSchedule = text.HasSchedule;

                    var cmd = new UndoableDelegateCommand(UpdateItem,
                        redo =>
                        {
                            // If the state is not RemindDone or more than one participant remains,
                            // the state becomes RemindDone and the schedule stays; for example,
                            // two participants keep the schedule. Only a RemindDone node with at
                            // most one participant has HasSchedule turned off.
                            if (text.ScheduleState != EvroNix.Schedules.ScheduleStates.RemindDone||text.Participants.Count>1)
                            {
                                text.ScheduleState = EvroNix.Schedules.ScheduleStates.RemindDone;
                            }
                            else
                            {
                                text.HasSchedule = false;
                            }
                            PushScheduleChanged(text, ScheduleOperateEnum.DelMemeber);

                            // 当前操作人，如果是协同人自己，则退出协同
                            // 也隐藏画布的内容
                            if (syncUser.UserId == SystemContext.User.UserID && syncUser.UserRoleType != (sbyte)SynergyModel.ExecuteUser)
                            {
                                text.ParticipaintState = (int)ItemShape.ParticipantState.Quit;
                                // 隐藏按钮
                                var vm = DiagramSource.Diagram.GetShapeVm(text.Id);
                                FocusOneNode(vm);

                                List<object> userIds = text.Participants.Select(p => (object)p.UserId).ToList();
                                // Participant  的创建人当成原创作者
                                var participant = text.Participants.FirstOrDefault(p => p.UserRoleType == (SByte)SynergyModel.ExecuteUser);
                                if (participant != null)
                                {
                                    userIds.Add(participant.UserId);
                                }

                                if (userIds.Count > 0)
                                {
                                    ProtocalMsgHelper.AddShareMessage(text, V2ProcessDataType.ShareSychorinicated,
                                        (int)EvroNix.Schedules.Model.ShareOperaType.Remove, DateTime.Now, userIds);
                                }
                            }
                        },
                        undo =>
                        {
                            // 被执行人如果取消，协同人自己又会变为参加协同的状态
                            if (syncUser.UserId == SystemContext.User.UserID && syncUser.UserRoleType != (sbyte)SynergyModel.ExecuteUser)
                            {
                                text.ParticipaintState = (int)ItemShape.ParticipantState.Normal;
                            }
                            UpdateItemProperty(new object[] { text, nameof(text.ScheduleState), oldScheduleState });
                            UpdateItemProperty(new object[] { text, nameof(text.ModifierId), oldModifier });
                            // HasSchedule is only turned back on if it was on before, so a node
                            // that never had a schedule is not given one by undo.
                            if (oldHasSchedule)
                            {
                                text.HasSchedule = true;
                            }

                            PushScheduleChanged(text, ScheduleOperateEnum.DelMemeber);
                        });

                    GetUndoRedoService.ExecuteCommand(cmd);
                    {
                        // After the command runs, the node is focused again by looking up its view
                        // model by id.
                        var selectVm = DiagramSource.Diagram.GetShapeVm(text.Id);
                        FocusOneNode(selectVm);
                    }
                }
            }
        }

        /// <summary>
        /// An IconModel is applied to every selected node; a CardWidget adds a card, and schedule
        /// or to-do cards also add the current user as a participant.
        /// </summary>
        private void FlagIconCheckedCommandExecute(object obj)
        {
            if (obj is IconModel icon)
            {
                // Nothing happens when nothing is selected or the selection is null.
                if (DiagramSource.SelectedItems?.Count() > 0)
                {
                    var nodes = DiagramSource.SelectedItems.ToList();
                    AddIconToNodes(icon, nodes);
                }
            }

            if (obj is CardWidget cardWidget)
            {
                if (DiagramSource.SelectedItems?.Count() > 0)
                {
                    var nodes = DiagramSource.SelectedItems.ToList();
                    // Description cards are refused with a warning when more than one node is
                    // selected.
                    if (cardWidget.Classify == "添加描述" && nodes.Count>1)
                    {
                        Miverio.IA.Client.Navigation.MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent, new LightMessageArgs { Message = "不支持多节点同时添加描述", MessageImage = MessageImages.Warning }, new MessageEventArgs());
                        return;
                    }
                    AddCardToNodes(cardWidget,nodes);
                    if (cardWidget.Classify == "添加事项" || cardWidget.Classify == "添加待办")
                    {
                        AddCurrentUserToSynergy();
                    }
                }
            }
        }

        /// <summary>
        /// 添加/修改图标
        /// </summary>
        private void AddIconToNodes(IconModel iconModel, List<OrgTeamViewModel> nodes)
        {
            // Holds each node's icons as they were before the last redo, keyed by node id, so undo
            // can put them back.
            Dictionary<string, ObservableCollection<IconModel>> oldIconsDic;
            // The icon is stored as JSON and read back per node, so each node gets its own
            // IconModel instance rather than sharing one.
            string iconStr = Newtonsoft.Json.JsonConvert.SerializeObject(iconModel);
            using (GetUndoRedoService.BeginTransaction(string.Empty))
            {
                oldIconsDic = new Dictionary<string, ObservableCollection<IconModel>>();
                var cmd = new UndoableDelegateCommand(UpdateItem,
                    redo =>
                    {
                        foreach (var item1 in nodes)
                        {
                            if (item1.Content is TextInfoModel text)
                            {
                                var icon = Newtonsoft.Json.JsonConvert.DeserializeObject<IconModel>(iconStr);
                                // The snapshot clones each icon and is overwritten on every redo,
                                // so undo always restores the state just before the latest run.
                                if (!oldIconsDic.ContainsKey(item1.Id))
                                {
                                    var oldIcons = text.Icons == null ? null : new ObservableCollection<IconModel>(text.Icons.Select(i => i.Clone() as IconModel));
                                    oldIconsDic.Add(item1.Id, oldIcons);
                                }
                                else
                                {
                                    var oldIcons = text.Icons == null ? null : new ObservableCollection<IconModel>(text.Icons.Select(i => i.Clone() as IconModel));
                                    oldIconsDic[item1.Id] = oldIcons;
                                }
                                if (text.Icons == null)
                                {
                                    text.Icons = new ObservableCollection<IconModel>();
                                }
                                // One icon per Type: an icon of the same Type is replaced.
                                // Example: icons A(Sort 2) and B(Sort 1) plus a new A(Sort 3)
                                // become B(1), A(3).
                                var same = text.Icons.FirstOrDefault(i => i.Type == icon.Type);
                                if (same != null)
                                {
                                    text.Icons.Remove(same);
                                }
                                text.Icons.Add(icon);
                                // A new collection sorted by Sort is assigned, not sorted in
                                // place, so the property setter runs with the new order.
                                text.Icons = new ObservableCollection<IconModel>(text.Icons.OrderBy(x => x.Sort));

                                if (text.HasSchedule)
                                {
                                    PushScheduleChanged(text, ScheduleOperateEnum.UpdateIcon);
                                }
                                // A tracking event is published for each node that received the
                                // icon, with a label chosen from the icon's group.
                                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs
                                {
                                    Argument = new HCommandTracking
                                    {
                                        ModuleType = "组件面板",
                                        EventOpera = "添加图标",
                                        OperaType = ByryingPoint_GetOperaType(iconModel),
                                    }
                                });
                            }
                        }
                    },
                    undo =>
                    {
                        // Undo restores each node's snapshot; nodes without a snapshot or without
                        // a TextInfoModel are left as they are.
                        foreach (var item1 in nodes)
                        {
                            if (item1.Content is TextInfoModel text)
                            {
                                if (oldIconsDic.ContainsKey(item1.Id))
                                {
                                    text.Icons = oldIconsDic[item1.Id];
                                    if (text.HasSchedule)
                                    {
                                        PushScheduleChanged(text, ScheduleOperateEnum.UpdateIcon);
                                    }
                                }
                            }
                        }
                    });
                GetUndoRedoService.ExecuteCommand(cmd);
            }
        }

        /// <summary>
        /// Maps the icon group (priority, progress, person, symbol) to its tracking label; any
        /// other group gives null.
        /// </summary>
        private string ByryingPoint_GetOperaType(IconModel iconModel)
        {
            switch (iconModel.Group)
            {
                case "优先级":
                    return "设置优先级";
                case "进度":
                    return "设置进度";
                case "人物":
                    return "设置人物";
                case "符号":
                    return "设置符号";
                default:
                    break;
            }
            return null;
        }
    }
}
