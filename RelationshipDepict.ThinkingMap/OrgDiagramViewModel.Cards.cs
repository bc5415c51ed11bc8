/*
 * Handles the panel actions that add a schedule, to-do, time or description to the selected
 * diagram nodes, and the action that clears one class of icons from them. Each action is wrapped
 * in an UndoableDelegateCommand whose redo and undo closures share captured state, such as the
 * per-node schedule ids or the saved icon collections, so that undoing and then redoing hits the
 * same records. Every schedule change goes through PushScheduleChanged, which stamps the node,
 * builds a ScheduleDto in PreHandleScheduleDto and queues it on SynchManage. The file also maps
 * schedule states to queue operations and saves a template with its schedules, references and
 * files stripped.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using RelationshipDepict.ThinkingMap.Model;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using Telerik.Windows.Diagrams.Core;
using EvroNix.DataSynchronization;
using EvroNix.Schedules;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using System.Windows.Threading;
using EvroNix.Windows;
using EvroNix.Web.Contract.Dto;
using Miverio.IA.WebApiClient;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Security;
using Miverio.IA.WebApiClient.Model;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Import;
using TemplateModel = RelationshipDepict.Dto.TemplateModel;
using Telerik.Windows.Controls;

namespace RelationshipDepict.ThinkingMap
{
    public partial class OrgDiagramViewModel : HViewModelBase
    {
        #region 图标

        /// <summary>
        /// Filters the nodes for the card kind and then runs one undoable command over what is
        /// left. Redo sets the flags and fields on each TextInfoModel and pushes schedule changes;
        /// undo reverses them. Before the command runs, a schedule or to-do card binds the current
        /// user as creator if the diagram has no bound user. The nodes list is filtered in place,
        /// so the caller's list changes too.
        /// </summary>
        private void AddCardToNodes(CardWidget card, List<OrgTeamViewModel> nodes)
        {
            // currentClassify picks the branch inside the command. card.Classify still drives the
            // filtering and the creator binding outside it.
            var currentClassify = card.Classify;
            // Without an access token a to-do card is handled as a plain schedule card. For
            // example, a 添加待办 card with a blank token runs the 添加事项 branch and pushes Add instead
            // of All.
            if (string.IsNullOrWhiteSpace(Miverio.IA.Client.Common.SystemContext.User?.AccessToken) && card.Classify == "添加待办")
            {
                currentClassify = "添加事项";
            }

            // Both schedule kinds share one flag, HasSchedule, so a node that already has either
            // kind is dropped.
            if (card.Classify == "添加事项" || card.Classify == "添加待办")
            {
                // RemoveAll keeps only nodes that are not TextInfoModel or do not yet have a
                // schedule. Nodes with non-text content stay in the list, but the command skips
                // them later.
                nodes.RemoveAll(T => (T.Content as TextInfoModel)?.HasSchedule ?? false);
            }
            else if (card.Classify == "添加时间")
            {
                nodes.RemoveAll(T => (T.Content as TextInfoModel)?.HasTime ?? false);
            }
            else if (card.Classify == "添加描述")
            {
                // When any node already has a description, nothing is added. The existing
                // description is focused instead, and the method returns without pushing an undo
                // entry.
                var first = nodes.FirstOrDefault(T => (T.Content as TextInfoModel)?.HasDescription ?? false);
                if (first != null)
                {
                    TextInfoModel txt = first.Content as TextInfoModel;

                    // The checked flag is set through the diagram dispatcher at Loaded priority,
                    // so it applies after pending layout work rather than immediately.
                    DiagramSource.Diagram.Dispatcher.BeginInvoke(new Action(() => { txt.IsDescriptionChecked = true; }), DispatcherPriority.Loaded);
                    first.IsInEditMode = false;
                    return;
                }
            }

            // Returns when filtering has removed every node, so no empty command reaches the undo
            // stack.
            if (nodes.Count == 0)
            {
                return;
            }
            // Maps each node's text.Id to the schedule id created for it on the first redo. It is
            // captured by both closures and outlives a single redo/undo cycle.
            var scheduleIdDic = new Dictionary<string, string>();
            // The redo lambda is async because file uploads are awaited, so the statements after
            // an await run later than ExecuteCommand's return.
            UndoableDelegateCommand command = new UndoableDelegateCommand(UpdateItem, async (redo) =>
            {
                foreach (var selectItem in nodes)
                {
                    var content = selectItem.Content;
                    TextInfoModel text = content as TextInfoModel;

                    if (text != null)
                    {
                        if (currentClassify == "添加事项")
                        {
                            if (text.HasSchedule)
                            {
                                continue;
                            }
                            // Nodes rejected by CanAddSchedule are skipped here and also in the
                            // undo branch, so the two sides stay in step.
                            if (!CanAddSchedule(text, true))
                            {
                                continue;
                            }
                            // A live schedule for this node's SyncId that is not deleted means
                            // another user has already added one. The node takes that schedule's
                            // data and no new one is created.
                            var schedule = (SyncScheduleModel)SynchManage.Instance.FindScheduleByNodeId(text.SyncId);
                            if (schedule != null && !schedule.IsDeleted)
                            {
                                EvroNix.Windows.TORTAVIOMessageBox.ShowInfo("该节点已被其他伙伴更新！", DialogInfoTypes.Sure);
                                text.UpdateSchedule(schedule.GetScheduleDto());
                                continue;
                            }
                            // The first redo generates a new Guid. A redo after an undo reuses the
                            // stored id and marks the node as reverted, so the same schedule
                            // record is restored rather than duplicated.
                            string scheduleId = null;
                            //情况：删除后又恢复
                            if (!scheduleIdDic.ContainsKey(text.Id))
                            {
                                scheduleId = Guid.NewGuid().ToString();
                                scheduleIdDic.Add(text.Id, scheduleId);
                            }
                            else
                            {
                                scheduleId = scheduleIdDic[text.Id];
                                text.IsRevertFromDeleted = true;
                            }
                            text.HasSchedule = true;
                            text.ScheduleId = scheduleId;
                            text.MasterDiagramId = MasterId;
                            text.DiagramId = chartDto.DiagramId;
                            text.CreatorId = SystemContext.User.UserID;
                            text.CreateTime = DateTime.Now;
                            text.IsSendByMe = true;
                            // The operator is looked up by the creator id that was just assigned,
                            // so it is the current user's sync record.
                            text.Operator = (SyncUserModel)SynchManage.Instance.FindBySyncId(text.CreatorId);

                            // A restored schedule is queued as Revert and a new one as Add. The
                            // to-do branch uses All for the new case.
                            var operateEnum = text.IsRevertFromDeleted ? ScheduleOperateEnum.Revert :  ScheduleOperateEnum.Add;
                            // Only attachments without a CloudFileId need handling. Files already
                            // in the cloud keep their existing records.
                            var feachFiles = text.Files?.Where(a => string.IsNullOrEmpty(a.CloudFileId))?.ToList();
                            if (feachFiles?.Count > 0)
                            {
                                var request = new FileFeatureRequestDto();
                                foreach (var tempFile in feachFiles)
                                {
                                    request.FileFeatureDtos.Add(new FileFeatureDto()
                                    {
                                        MD5 = tempFile.MD5,
                                        Hash = tempFile.SHA1,
                                        FileName = tempFile.Name
                                    });
                                }
                                // Asks the file service which of these files, matched by MD5, SHA1
                                // and name, are already stored, so that they are not uploaded
                                // again.
                                var hasUploadedFiles = AttachFileManage.Instance.GetFileInfoByFeatures(request);
                                foreach (var file in feachFiles)
                                {
                                    // The attachment record is deleted and added again so that it
                                    // carries the new ScheduleId.
                                    ThinkingMapServiceProxy.Instance.DeleteAttachFile(file.Id);
                                    file.ScheduleId = text.ScheduleId;
                                    ThinkingMapServiceProxy.Instance.AddAttachFile(file.GetDto());
                                    // A file matches only when all three of hash, MD5 and file
                                    // name are equal. On a match its cloud id is reused and
                                    // success is reported without an upload. Otherwise it is
                                    // uploaded, and a false result marks the file Failed.
                                    var hasUploadedFile = hasUploadedFiles.FirstOrDefault(a => a.Hash == file.SHA1 && a.MD5 == file.MD5 && a.FileName == file.Name);
                                    if (hasUploadedFile != null)
                                    {
                                        file.CloudFileId = hasUploadedFile.Id;
                                        AttachFileManage.Instance.PublishUploadFileFinish(file, FileFinishStates.Success);
                                    }
                                    else if (!await UploadFileToCloudAsync(file, text))
                                    {
                                        file.FileLoadState = FileLoadStates.Failed;
                                    }
                                }
                            }
                            // Called after the file loop, so the queued schedule already refers to
                            // files whose cloud ids are set, except those that failed.
                            PushScheduleChanged(text, operateEnum);
                        }
                        else if (currentClassify == "添加时间")
                        {
                            if (text.HasTime)
                            {
                                continue;
                            }
                            // Adding a time clears any date range and time-of-day values and sets
                            // a single date of now.
                            text.HasTime = true;
                            text.BeginDate = null;
                            text.EndDate = null;
                            text.BeginTimes = null;
                            text.EndTimes = null;
                            text.OneDate = DateTime.Now;
                            // A time change is queued only for a node that already has a schedule.
                            // A node without one changes locally only.
                            if (text.HasSchedule)
                            {
                                PushScheduleChanged(text, ScheduleOperateEnum.ModifyTime);
                            }
                            
                            // Publishes a tracking event on the message bus after the time has
                            // been added.
                            MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null,
                                new MessageEventArgs()
                                {
                                    Argument = new HCommandTracking()
                                    {
                                        ModuleType = "组件面板", EventOpera = "添加时间",
                                        OperaType = "添加时间完成"
                                    }
                                });
                        }
                        else if (currentClassify == "添加待办")
                        {
                            if (text.HasSchedule)
                            {
                                continue;
                            }
                            if (!CanAddSchedule(text, true))
                            {
                                continue;
                            }
                            string scheduleId = null;
                            //情况：删除后又恢复
                            if (!scheduleIdDic.ContainsKey(text.Id))
                            {
                                scheduleId = Guid.NewGuid().ToString();
                                scheduleIdDic.Add(text.Id, scheduleId);
                            }
                            else
                            {
                                scheduleId = scheduleIdDic[text.Id];
                                text.IsRevertFromDeleted = true;
                            }
                            // For a to-do, the current user is looked up first. If found, the user
                            // is added as a sync user of the node through AddSyncUser, in addition
                            // to being the operator.
                            var operatorUser = (SyncUserModel)SynchManage.Instance.FindBySyncId(SystemContext.User?.UserID);
                            text.HasSchedule = true;
                            text.ScheduleId = scheduleId;
                            text.MasterDiagramId = MasterId;
                            text.DiagramId = chartDto.DiagramId;
                            text.CreatorId = SystemContext.User?.UserID;
                            text.CreateTime = DateTime.Now;
                            text.IsSendByMe = true;
                            text.Operator = operatorUser;

                            if (operatorUser != null)
                            {
                                AddSyncUser(text, operatorUser, true);
                            }

                            // A new to-do is queued with All rather than Add. The revert case
                            // matches the schedule branch.
                            var operateEnum = text.IsRevertFromDeleted ? ScheduleOperateEnum.Revert : ScheduleOperateEnum.All;
                            var feachFiles = text.Files?.Where(a => string.IsNullOrEmpty(a.CloudFileId))?.ToList();
                            if (feachFiles?.Count > 0)
                            {
                                var request = new FileFeatureRequestDto();
                                foreach (var tempFile in feachFiles)
                                {
                                    request.FileFeatureDtos.Add(new FileFeatureDto()
                                    {
                                        MD5 = tempFile.MD5,
                                        Hash = tempFile.SHA1,
                                        FileName = tempFile.Name
                                    });
                                }
                                var hasUploadedFiles = AttachFileManage.Instance.GetFileInfoByFeatures(request);
                                foreach (var file in feachFiles)
                                {
                                    ThinkingMapServiceProxy.Instance.DeleteAttachFile(file.Id);
                                    file.ScheduleId = text.ScheduleId;
                                    ThinkingMapServiceProxy.Instance.AddAttachFile(file.GetDto());
                                    var hasUploadedFile = hasUploadedFiles.FirstOrDefault(a => a.Hash == file.SHA1 && a.MD5 == file.MD5 && a.FileName == file.Name);
                                    if (hasUploadedFile != null)
                                    {
                                        file.CloudFileId = hasUploadedFile.Id;
                                        AttachFileManage.Instance.PublishUploadFileFinish(file, FileFinishStates.Success);
                                    }
                                    else if (!await UploadFileToCloudAsync(file, text))
                                    {
                                        file.FileLoadState = FileLoadStates.Failed;
                                    }
                                }
                            }
                            PushScheduleChanged(text, operateEnum);
                        }
                        else if (currentClassify == "添加描述")
                        {
                            // Sets HasDescription and, after layout, the checked flag. It also
                            // leaves edit mode, which mirrors the early-return path above.
                            if (text.HasDescription)
                            {
                                continue;
                            }
                            text.HasDescription = true;
                            DiagramSource.Diagram.Dispatcher.BeginInvoke(new Action(() => { text.IsDescriptionChecked = true; }), DispatcherPriority.Loaded);
                            selectItem.IsInEditMode = false;
                            MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null,
                                new MessageEventArgs()
                                {
                                    Argument = new HCommandTracking()
                                    {
                                        ModuleType = "组件面板", EventOpera = "描述",
                                        OperaType = "添加描述"
                                    }
                                });
                        }

                        // After any branch changes the node, the shape is re-measured so it can
                        // grow or shrink to fit the added parts.
                        var diagramShape = DiagramSource.Diagram.GetShape(text.Id) as TextShape;
                        diagramShape?.RestAutoSize();
                    }
                }
            }, (undo) =>
            {
                foreach (var selectItem in nodes)
                {
                    var content = selectItem.Content;
                    TextInfoModel text = content as TextInfoModel;
                    if (text != null)
                    {
                        if (currentClassify == "添加事项")
                        {
                            if (!CanAddSchedule(text, true))
                            {
                                continue;
                            }
                            // Undo removes only a schedule this command created. Nodes with no
                            // stored id, or whose ScheduleId has since changed, for example
                            // through another user's update, are left alone.
                            if (!scheduleIdDic.TryGetValue(text.Id, out var ownScheduleId) || text.ScheduleId != ownScheduleId)
                            {
                                continue;
                            }
                            // Setting HasSchedule to false makes PreHandleScheduleDto mark the
                            // queued DTO as deleted.
                            text.HasSchedule = false;
                            text.IsRevertFromDeleted = false;
                            PushScheduleChanged(text, ScheduleOperateEnum.Delete);
                        }
                        else if (currentClassify == "添加时间")
                        {
                            // Undo clears HasTime, OneDate, BeginTimes and EndTimes. A remaining
                            // schedule gets a DeleteTime operation.
                            text.HasTime = false;
                            text.OneDate = null;
                            text.BeginTimes = null;
                            text.EndTimes = null;
                            if (text.HasSchedule)
                            {
                                PushScheduleChanged(text, ScheduleOperateEnum.DeleteTime);
                            }
                        }
                        else if (currentClassify == "添加待办") //待办
                        {
                            // The to-do undo has no schedule-id check, so any node that passes
                            // CanAddSchedule loses its schedule.
                            if (!CanAddSchedule(text, true))
                            {
                                continue;
                            }
                            text.HasSchedule = false;
                            text.IsRevertFromDeleted = false;
                            // Clears the participants in place and then assigns the same
                            // collection back, so the change passes through the Participants
                            // setter. If Participants was null, the assignment stores null again.
                            text.Participants?.Clear();
                            text.Participants = text.Participants;
                            PushScheduleChanged(text, ScheduleOperateEnum.DeleteWithoutSynergy);
                        }
                        else if (currentClassify == "添加描述")
                        {
                            // The description undo resets both flags directly, without the
                            // dispatcher delay the redo uses.
                            text.HasDescription = false;
                            text.IsDescriptionChecked = false;
                        }

                        var diagramShape = DiagramSource.Diagram.GetShape(text.Id) as TextShape;
                        diagramShape?.RestAutoSize();
                    }
                }
            });

            // This tests card.Classify, not currentClassify, so the creator binding still runs when
            // 添加待办 was turned into 添加事项 for lack of a token. It runs before ExecuteCommand, so
            // BindUser is already set when the first schedule is pushed.
            if (card.Classify == "添加事项" || card.Classify == "添加待办")
            {
                #region 如果当前图未绑定用户， 绑定创建者 后执行命令
                // Binds the creator only once per diagram, when BindUser is empty.
                if (string.IsNullOrEmpty(chartDto.BindUser))
                {
                    // The ParnerModel is built only to look up the current user's sync record. The
                    // creator role is stored only when that lookup succeeds.
                    var pm = new ParnerModel { Id = System.Guid.NewGuid().ToString(), SyncUser = (SyncUserModel)SynchManage.Instance.FindBySyncId(SystemContext.User.UserID) };
                    if (null != pm.SyncUser)
                    {
                        var dto = new SynergyRoleDto()
                        {
                            CreateTime = DateTime.Now,
                            CreatorId = SystemContext.User.UserID,
                            Id = System.Guid.NewGuid().ToString(),
                            MasterDiagramId = MasterId,
                            SynergyUserId = SystemContext.User.UserID,
                            Role = (int)SynergyRoleType.创建者
                        };

                        ThinkingMapServiceProxy.Instance.AddSynergyRole(dto);
                    }
                    // BindUser is set even when no role was added, so this block does not run
                    // again for this diagram.
                    chartDto.BindUser = SystemContext.User.UserID;
                    MessageEventBus.Instance.Publish(MessageTokens.AddSynergyRoleComplete, null, new MessageEventArgs { Argument = MasterId, Source = MasterId });

                    // Saves the diagram on the UI thread and blocks until Save finishes, before
                    // the command executes.
                    ViewModelBase.InvokeOnUIThread(new Action(() =>
                    {
                        Save(true).Wait();
                    }));
                }
                #endregion
            }
            // The undo/redo service runs the redo action and records the command, so a later undo
            // calls the undo lambda on the same filtered nodes.
            GetUndoRedoService.ExecuteCommand(command);
        }

        #endregion

        #region 文本
        #region 选中文本框

        /// <summary>
        /// Selects the given node as the only selection by clearing the diagram selection first. A
        /// non-OrgTeamViewModel argument does nothing.
        /// </summary>
        private void IconCheckedCommandExecute(object obj)
        {
            var view = obj as OrgTeamViewModel;
            if (view != null)
            {
                DiagramSource?.Diagram?.DeselectAll();
                view.IsSelected = true;
            }
        }

        #endregion

        #region 文本删除命令

        /// <summary>
        /// Removes one class of icons from every selected text node as one undoable step. The
        /// parameter is compared with the names of IconModel.Classify members.
        /// </summary>
        private void DeleteIconCommandExecute(object obj)
        {
            // A null or blank parameter ends the call before any command is built.
            string objectType = obj?.ToString() ?? "";
            if (string.IsNullOrWhiteSpace(objectType))
            {
                return;
            }
            if (DiagramSource.SelectedItems?.Count() > 0)
            {
                // The transaction groups the command into one undo entry and ends when the using
                // block is disposed.
                using (GetUndoRedoService.BeginTransaction(string.Empty))
                {
                    // Copies the selection into a list, so redo and undo act on these nodes even
                    // if the selection changes later.
                    List<OrgTeamViewModel> selectItems = DiagramSource.SelectedItems.ToList();

                    // Keeps each node's previous icon collection by node Id. Undo restores this
                    // same collection instead of a copy.
                    Dictionary<string, ObservableCollection<IconModel>> oldIconsDic = new Dictionary<string, ObservableCollection<IconModel>>();
                    UndoableDelegateCommand command = new UndoableDelegateCommand(UpdateItem, (redo) =>
                    {
                        foreach (var selectItem in selectItems)
                        {
                            // Every selected text node is marked hidden before the type check,
                            // even when the parameter matches no icon class.
                            if (selectItem.Content is TextInfoModel)
                            {
                                ((TextInfoModel)selectItem.Content).IsHidden = true;
                                var text = selectItem.Content as TextInfoModel;
                                if (objectType.Equals(IconModel.Classify.Schedule.ToString()))
                                {
                                    // For schedule icons, the emptied node is pushed as an Update
                                    // on the UI thread. Undo pushes it again with the old icons
                                    // restored.
                                    oldIconsDic[selectItem.Id] = text.ScheduleIcons;
                                    text.ScheduleIcons = new ObservableCollection<IconModel>();
                                    //情况：取消绑定又恢复
                                    ViewModelBase.InvokeOnUIThread(new Action(() =>
                                    {
                                        PushScheduleChanged(text, ScheduleOperateEnum.Update);
                                    }));
                                }
                                else if (objectType.Equals(IconModel.Classify.MenctionInteraction.ToString()))
                                {
                                    oldIconsDic[selectItem.Id] = text.InteractionIcons;
                                    text.InteractionIcons = new ObservableCollection<IconModel>();
                                }
                                else if (objectType.Equals(IconModel.Classify.MenctionKntity.ToString()))
                                {
                                    oldIconsDic[selectItem.Id] = text.EntityIcons;
                                    text.EntityIcons = new ObservableCollection<IconModel>();
                                }
                                else if (objectType.Equals(IconModel.Classify.MenctionEmotion.ToString()))
                                {
                                    oldIconsDic[selectItem.Id] = text.WeatherIcons;
                                    text.WeatherIcons = new ObservableCollection<IconModel>();
                                }
                                (DiagramSource.Diagram.GetShape(text.Id) as TextShape)?.RestAutoSize();
                            }
                        }
                    }, (undo) =>
                    {
                        foreach (var selectItem in selectItems)
                        {
                            // Undo clears IsHidden before checking the dictionary, so a node with
                            // no saved icons is still unhidden.
                            if (selectItem.Content is TextInfoModel)
                            {
                                ((TextInfoModel)selectItem.Content).IsHidden = false;
                                var text = selectItem.Content as TextInfoModel;
                                // No entry means redo stored nothing for this node, which happens
                                // when the parameter matched no class, so the icons are left as
                                // they are.
                                if (!oldIconsDic.TryGetValue(selectItem.Id, out var icons))
                                {
                                    continue;
                                }
                                if (objectType.Equals(IconModel.Classify.Schedule.ToString()))
                                {
                                    text.ScheduleIcons = icons;
                                    PushScheduleChanged(text, ScheduleOperateEnum.Update);
                                }
                                else if (objectType.Equals(IconModel.Classify.MenctionInteraction.ToString()))
                                {
                                    text.InteractionIcons = icons;
                                }
                                else if (objectType.Equals(IconModel.Classify.MenctionKntity.ToString()))
                                {
                                    text.EntityIcons = icons;
                                }
                                else if (objectType.Equals(IconModel.Classify.MenctionEmotion.ToString()))
                                {
                                    text.WeatherIcons = icons;
                                }
                                (DiagramSource.Diagram.GetShape(text.Id) as TextShape)?.RestAutoSize();
                            }
                        }
                    });

                    // Executing inside the transaction runs redo immediately and adds it to the
                    // open transaction.
                    GetUndoRedoService.ExecuteCommand(command);
                    
                }
            }
        }

        #endregion
        #endregion

        #region 事项

        #region 添加(找同步Id)

        /// <summary>
        /// Every schedule change goes through here, so each one is stamped with the modifier, time
        /// and offline flag before it is queued.
        /// </summary>
        private void PushScheduleChanged(TextInfoModel txt, ScheduleOperateEnum operateEnum)
        {
            var dto = PreHandleScheduleDto(txt);
            SynchManage.Instance.PushScheduleToQueue(dto, operateEnum);
        }

        /// <summary>
        /// Updates the node itself, then builds a DTO from it and fills in the diagram ids. The
        /// caller's model keeps the new modifier, time and offline values.
        /// </summary>
        private ScheduleDto PreHandleScheduleDto(TextInfoModel txt)
        {
            txt.ModifierId = SystemContext.User?.UserID;
            // The local modify time is the current time passed through GetToSecDateTime.
            txt.LocalModifyTime = GetToSecDateTime(DateTime.Now);
            // The offline flag reflects the network state at queue time, not at the time of the
            // edit.
            if (NetWorkDetection.IsNetDisconnected)
            {
                txt.IsOfflineOperation = true;
            }
            else
            {
                txt.IsOfflineOperation = false;
            }

            var dto = txt.GetScheduleDto();
            dto.MasterDiagramId = MasterId;
            dto.DiagramId = chartDto.DiagramId;
            // The deleted state comes only from HasSchedule. For example, after an undo sets
            // HasSchedule to false, the DTO has IsDeleted true and IsRevertFromDeleted forced to
            // false.
            dto.IsDeleted = !txt.HasSchedule;
            dto.IsSynced = 0;
            if (dto.IsDeleted)
            {
                dto.IsRevertFromDeleted = false;
            }
            // A DTO built without an id gets a fresh Guid so the queue always receives one.
            if (string.IsNullOrEmpty(dto.Id))
            {
                dto.Id = Guid.NewGuid().ToString();
            }
            return dto;
        }
        #endregion
        #region 取消选中节点Conflict
        /// <summary>
        /// Clears the conflict flag on each selected node whose content is a TextInfoModel. A null
        /// selection does nothing.
        /// </summary>
        private void CancleSelectedNodeConflict()
        {
            var selectedItem = DiagramSource.SelectedItems;
            if (selectedItem != null)
            {
                foreach (var item in selectedItem)
                {
                    if (item.Content is TextInfoModel textFromShow)
                    {
                        textFromShow.IsConflict = false;
                    }
                }
            }
        }
        #endregion
        #region 根据事项的状态匹配枚举

        private ScheduleOperateEnum GetOperateEnumByState(ScheduleStates scheduleStates, bool HasSchedule)
        {
            // Ready, Doing and Done have their own cases. Any other state keeps this default of
            // ToExecute.
            ScheduleOperateEnum scheduleOperate = ScheduleOperateEnum.ToExecute;
            if (HasSchedule)
            {
                switch (scheduleStates)
                {
                    case ScheduleStates.Ready:
                        scheduleOperate = ScheduleOperateEnum.ToReady;
                        break;
                    case ScheduleStates.Doing:
                        scheduleOperate = ScheduleOperateEnum.ToExecute;
                        break;
                    case ScheduleStates.Done:
                        scheduleOperate = ScheduleOperateEnum.ToDone;
                        break;
                }
            }
            else
            {
                scheduleOperate = ScheduleOperateEnum.Delete;
            }
            return scheduleOperate;
        }

        #endregion
        #endregion

        #region 模板
        public ICommand TemplateApplyCommand { get; set; }
        public ICommand TemplateDeleteCommand { get; set; }
        public ICommand TemplateRenameCommand { get; set; }
        /// <summary>
        /// Writes a template file to Dir. The diagram's nodes are stripped of schedule ids,
        /// participants, diagram references and files, so a reused template carries no links to
        /// live records.
        /// </summary>
        public void SaveToTemplate(TemplateModel template, string Dir)
        {
            try
            {
                if (!Directory.Exists(Dir))
                {
                    Directory.CreateDirectory(Dir);
                }
                // The diagram JSON is read with the shared converters so node contents come back
                // as TextInfoModel. It is written back the same way further down.
                var obj = JsonConvert.DeserializeObject<DiagramInfo>(template.DiagramData, JsonConverters.ToArray());
                foreach (var node in obj.Nodes)
                {
                    if (node.Content is TextInfoModel txt)
                    {
                        // Schedule nodes keep HasSchedule but lose their id and participants, and
                        // their state is reset to Ready.
                        if (txt.HasSchedule)
                        {
                            txt.ScheduleId = string.Empty;
                            txt.ScheduleState = ScheduleStates.Ready;
                            txt.Participants.Clear();
                        }
                        // Drops the diagram reference flag and its quote name.
                        if (txt.HasDiagaramReference)
                        {
                            txt.HasDiagaramReference = false;
                            txt.QuoteName = string.Empty;
                        }
                        // Drops the attachments and the flag that shows them.
                        if (txt.HasFile)
                        {
                            txt.HasFile = false;
                            txt.Files.Clear();
                        }
                    }
                }
                // The cleaned diagram replaces template.DiagramData, so the caller's template
                // object is changed as well as the file.
                template.DiagramData = JsonConvert.SerializeObject(obj, JsonConverters.ToArray());
                // The file name is the template Id followed by the template suffix, so saving with
                // the same Id overwrites the earlier file.
                string path = Path.Combine(Dir, template.Id + FileAndFolderConstants.TemplateFileSuffix);
                // The whole template, including the cleaned diagram JSON, is serialized and
                // DES-encrypted before it is written as text.
                string text = DESCode.EncryptDES(JsonConvert.SerializeObject(template));
                File.WriteAllText(path, text);
                // Tells template lists to refresh, then publishes a tracking event for the save.
                MessageEventBus.Instance.Publish(MessageTokens.RefreshTemplateListEvent, this, null);

                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new HCommandTracking() { ModuleType = "目标愿景", EventOpera = "模板", OperaType = "保存为模板" } });
            }
            catch (Exception ex)
            {
                // Any failure in the directory, JSON, encryption or write steps is shown to the
                // user instead of being rethrown.
                ExceptionHelper.Show(ex, "保存模板失败");
            }
        }
        #endregion
    }

}
