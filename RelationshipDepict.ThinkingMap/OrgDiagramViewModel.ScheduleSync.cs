/*
 * Wraps schedule edits on diagram text nodes in undoable commands, so that the undo/redo service
 * can replay or reverse each change. Each command saves the node's earlier values before it runs,
 * and its undo lambda writes them back. One path takes a schedule edited in the detail dialog,
 * adds the matching sync users as partners in the background and pushes an update. Another binds
 * the current user to a node's schedule, syncing unlinked files, and a third removes a partner and
 * deactivates the schedule once no participants remain. Most redo and undo branches end by pushing
 * a schedule change with an operation kind.
 */
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using RelationshipDepict.ThinkingMap.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Diagrams.Core;
using MenuData = Miverio.IA.Client;
using EvroNix.Schedules;
using EvroNix.Windows;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Auth;
using EvroNix.Schedules.Interface;
using System.Collections.Concurrent;
using System.Drawing;
using static System.Net.Mime.MediaTypeNames;
using EvroNix.DataSynchronization;
using EvroNix.Web.Contract.Dto;
using EvroNix.Schedules.View;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using Miverio.IA.WebApiClient.Model;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using Miverio.IA.Client.Windows;

namespace RelationshipDepict.ThinkingMap
{
    public partial class OrgDiagramViewModel : HViewModelBase
    {
        #region (schedule)

        #region 给未关联节点绑定事项

        /// <summary>
        /// The callback given to UpdateScheduleForTextInfo receives the edited dto and the pressed
        /// button. Only Save builds and executes an undoable command, but the mask message is
        /// published for every button.
        /// </summary>
        public void UpdateScheduleWhenChangedText(TextInfoModel text)
        {
            bool oldHasDescription;
            ScheduleDto oldDto;
            // Both values are read once, before the dialog callback exists, so undo can restore
            // the description flag and push the schedule as it was before the edit.
            oldHasDescription = text.HasDescription;
            oldDto = ManualRelationManager.Instance.GetScheduleDtoForTextInfo(text);
            Action<ScheduleDto, ScheduleDetailViewModel.BtnExecute> execute = (dto, e) =>
            {
                if (e == ScheduleDetailViewModel.BtnExecute.Save)
                {
                    // The timestamp is set outside the redo lambda, so a later redo reuses the
                    // same time instead of taking a new one.
                    dto.LocalModifyTime = DateTime.Now;
                    UndoableDelegateCommand command = new UndoableDelegateCommand(UpdateItem, (redo) =>
                    {
                        // Participants whose UserId does not resolve to a SyncUserModel are
                        // skipped. For example, three participants with one unknown id give two
                        // partners.
                        List<ParnerModel> parners = new List<ParnerModel>();
                        foreach (ScheduleParticipantDto participant in dto.Participants)
                        {
                            var syncUser = SynchManage.Instance.FindBySyncId(participant.UserId) as SyncUserModel;
                            if (syncUser != null)
                            {
                                parners.Add(new ParnerModel { SyncUser = syncUser });
                            }
                        }
                        // The partner list is fully built before the task starts and the task is
                        // not awaited, so the push below can run before the partners are added.
                        Task.Run(() =>
                        {
                            AddParnerForNotUpdate(parners.ToArray());
                        });
                        // This only ever turns the flag on: clearing the description in the dialog
                        // leaves it set, and only undo restores the earlier value.
                        if (!text.HasDescription && !string.IsNullOrEmpty(dto.Description))
                        {
                            text.HasDescription = true;
                        }
                        ScheduleManage.PushScheduleChanged(dto, ScheduleOperateEnum.Update);
                    },
                    (undo) =>
                    {
                        text.HasDescription = oldHasDescription;
                        // Undo republishes the pre-edit DTO as an Update, not as a removal.
                        ScheduleManage.PushScheduleChanged(oldDto, ScheduleOperateEnum.Update);
                    });

                    GetUndoRedoService.ExecuteCommand(command, null);
                }
                MessageEventBus.Instance.Publish(MessageTokens.ShowMask, this);
            };
            ManualRelationManager.Instance.UpdateScheduleForTextInfo(text, execute);
        }

        #endregion 给未关联节点绑定事项

        #endregion (schedule)

        /// <summary>
        /// Binds the current user, looked up from ManualRelationManager.CurrentUserId, to the
        /// node's schedule. When isTodoSchedule is true, neither redo nor undo pushes a change,
        /// although the local state still changes.
        /// </summary>
        private void UpdateScheduleByUser(TextInfoModel text, ScheduleStates newScheduleState, bool isTodoSchedule = false)
        {
            // Stops with a message box when the current user id is not known to SynchManage as a
            // SyncUserModel.
            var syncUser = SynchManage.Instance.FindBySyncId(ManualRelationManager.Instance.CurrentUserId) as SyncUserModel;
            if (syncUser == null)
            {
                TORTAVIOMessageBox.Show("找不到对应的云端账户", TORTAVIOMessageBox.Buttons.OK);
                return;
            }
            var txt = text;
            // The cache state and all earlier node values are captured here, outside the command,
            // so every redo and undo works from this snapshot.
            var hasCache = CacheManager.Instance.ContainsKey(text.Id);
            var scheduleModel = CacheManager.Instance.GetScheduleModel(text.Id);
            var oldScheduleId = txt.ScheduleId;
            var oldScheduleState = txt.ScheduleState;
            var oldModifier = txt.ModifierId;
            var oldHasSchedule = txt.HasSchedule;
            // This value is the object added to, and later removed from, the node's participant
            // list.
            SyncScheduleParticipant participant = syncUser;
            // A node without a schedule and without a cache entry gets a warning and no command.
            if (!txt.HasSchedule)
            {
                if (!hasCache)
                {
                    TORTAVIOMessageBox.ShowInfo("该节点未绑定实务数据，请至实务数据管理，新建或导入实务数据据绑定该节点。 ", 
                        DialogInfoTypes.Warning);
                    return;
                }

                int confirmResult = ConfirmWindow.Confirm("未找到改节点绑定的事项是否重建？", "事项丢失提示", null, "从服务器恢复", 
                    new System.Windows.Style() { TargetType = typeof(System.Windows.Controls.Button) }, null, "删除数据", new System.Windows.Style() { TargetType = typeof(System.Windows.Controls.Button) });
                // Result 0 cancels. Result -1 drops the cached schedule and stops. Any other
                // result continues to the command.
                if (confirmResult == 0)
                {
                    return;
                }
                else if (confirmResult == -1)
                {
                    CacheManager.Instance.RemoveSchedule(text.Id);
                    return;
                }
            }

            ScheduleOperateEnum enumParam = ScheduleOperateEnum.Update;
            bool participantAdded = false;
            // Because redo is async, the code after its first await runs as a continuation after
            // the first file upload finishes.
            UndoableDelegateCommand command = new UndoableDelegateCommand(UpdateItem, async (redo) =>
            {
                // This is the path taken after choosing restore in the dialog: a node without a
                // schedule but with a cache entry is refilled from the cached model with a
                // warning, and nothing is pushed.
                if (!txt.HasSchedule && hasCache)
                {
                    TORTAVIOMessageBox.ShowInfo("该节点已被其他伙伴更新！", DialogInfoTypes.Warning);
                    txt.UpdateSchedule(scheduleModel.GetScheduleDto());
                    return;
                }

                if (!txt.HasSchedule)
                {
                    txt.HasSchedule = true;
                    // A new GUID is generated only when the node has no earlier schedule id;
                    // keeping an existing id marks the node as restored from deletion.
                    if (string.IsNullOrEmpty(oldScheduleId)) oldScheduleId = Guid.NewGuid().ToString();
                    else txt.IsRevertFromDeleted = true;

                    #region (Generate One Schedule)
                    txt.ScheduleId = oldScheduleId;
                    txt.MasterDiagramId = MasterId;
                    txt.DiagramId = chartDto.DiagramId;
                    txt.CreateTime = DateTime.Now;
                    txt.CreatorId = SystemContext.User.UserID;
                    txt.IsSendByMe = true;
                    txt.Operator = SynchManage.Instance.FindBySyncId(txt.CreatorId) as SyncUserModel;
                    #endregion (Generate One Schedule)
                    enumParam = txt.IsRevertFromDeleted ? ScheduleOperateEnum.PermanentDeleteRevert : ScheduleOperateEnum.Create;
                    // Restored nodes use PermanentDeleteRevert. Otherwise the operation is Create
                    // when the resolved user is the logged-in user, and AssignTask when it is
                    // someone else.
                    if (txt.IsRevertFromDeleted)
                        enumParam = ScheduleOperateEnum.PermanentDeleteRevert;
                    else if (syncUser.SyncId == SystemContext.User.UserID)
                        enumParam = ScheduleOperateEnum.Create;
                    else
                        enumParam = ScheduleOperateEnum.AssignTask;
                    DiagramSource.Diagram.GetShape(txt.Id).RestAutoSize();
                }

                // The flag records whether this redo added the user, so undo removes only a
                // participant it added and leaves one that already existed.
                participantAdded = !txt.Participants.Any(a => a.UserId == participant?.UserId);
                if (participantAdded)
                {
                    txt.Participants?.Add(participant);
                }

                // At least one participant moves an Inactive schedule to Activate; any other state
                // is left unchanged.
                if (txt.Participants?.Count > 0 && txt.ScheduleState == ScheduleStates.Inactive)
                {
                    txt.ScheduleState = ScheduleStates.Activate;
                }

                // Reassigns the same collection through its setter, so any setter logic runs after
                // the in-place Add.
                txt.Participants = txt.Participants;
                txt.ModifierId = SystemContext.User?.UserID;
                if (string.IsNullOrEmpty(txt.CreatorId))
                {
                    txt.CreatorId = SystemContext.User?.UserID;
                }
                // File sync runs only when the node had no schedule before this call, and only for
                // files that have no CloudFileId yet.
                if (!oldHasSchedule)
                {
                    var fileInfoList = txt.Files?.Where(a => string.IsNullOrEmpty(a.CloudFileId))?.ToList();

                    if (fileInfoList?.Count > 0)
                    {
                        // All features go into one request, so the server lookup is a single call
                        // for every pending file.
                        var dtos = new FileFeatureRequestDto();
                        foreach (var file in fileInfoList)
                        {
                            dtos.FileFeatureDtos.Add(new FileFeatureDto { MD5 = file.MD5, Hash = file.SHA1, FileName = file.Name });
                        }
                        var utdFiles = AttachFileManage.Instance.GetFileInfoByFeatures(dtos);

                        foreach (var file in fileInfoList)
                        {
                            // Each file is deleted and added again through the proxy so that it is
                            // stored under the node's schedule id.
                            RelationshipDepict.ThinkingMap.ThinkingMapServiceProxy.Instance.DeleteAttachFile(file.Id);
                            file.ScheduleId = txt.ScheduleId;
                            RelationshipDepict.ThinkingMap.ThinkingMapServiceProxy.Instance.AddAttachFile(file.GetDto());

                            // A server match needs the same SHA1, MD5 and name. On a match the
                            // cloud id is reused and success is published; otherwise the file is
                            // uploaded and marked Failure if the upload returns false.
                            var fileItem = utdFiles.FirstOrDefault(a => a.Hash == file.SHA1 && a.MD5 == file.MD5 && a.FileName == file.Name);
                            if (fileItem != null)
                            {
                                file.CloudFileId = fileItem.Id;
                                AttachFileManage.Instance.PublishUploadFileFinish(file, FileFinishStates.Success);
                            }
                            else if (!await UploadFileToCloudAsync(file, txt))
                            {
                                file.FileLoadState = FileLoadStates.Failure;
                            }
                        }
                    }
                }

                if (!isTodoSchedule)
                    PushScheduleChanged(txt, enumParam);
            },
            (undo) =>
            {
                // Undo pushes Remove regardless of which operation redo pushed.
                txt.HasSchedule = oldHasSchedule;
                txt.ScheduleId = oldScheduleId;
                txt.ScheduleState = oldScheduleState;
                if (participantAdded)
                    txt.Participants?.Remove(txt.Participants.FirstOrDefault(a => a.UserId == participant?.UserId));
                txt.Participants = txt.Participants;
                txt.ModifierId = oldModifier;
                if (!isTodoSchedule)
                    PushScheduleChanged(txt, ScheduleOperateEnum.Remove);
            });
            GetUndoRedoService.ExecuteCommand(command, null);
        }

        /// <summary>
        ///partner 加入\移除事项后相应状态变更
        /// </summary>
        private void UpdateScheduleByPartner(TextInfoModel text, SyncScheduleParticipant syncUser)
        {
            // The state and modifier are captured before the command, so undo restores them even
            // after the schedule became Inactive.
            var oldScheduleState = text.ScheduleState;
            var oldModifier = text.ModifierId;
            UndoableDelegateCommand command = new UndoableDelegateCommand(UpdateItem, (redo) =>
            {
                if (text.Participants != null)
                {
                    //移除
                    if (text.Participants.Any(a => a.UserId == syncUser.UserId))
                    {
                        // Only the first participant with this UserId is removed.
                        var participant = text.Participants.FirstOrDefault(x => x.UserId == syncUser.UserId);
                        text.Participants.Remove(participant);
                        // For example, removing the only participant leaves a count of zero, so
                        // the schedule becomes Inactive and a light message is published.
                        if (text.Participants.Count <= 0)
                        {
                            text.ScheduleState = ScheduleStates.Inactive;
                            MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent, 
                                new LightMessageArgs { Message = "事项状态变为未激活" }, new MessageEventArgs());
                        }
                    }
                }
                text.Participants = text.Participants;
                text.ModifierId = SystemContext.User?.UserID;
                // Remove is pushed even when no participant matched the given user.
                PushScheduleChanged(text, ScheduleOperateEnum.Remove);
            },
            (undo) =>
            {
                // When the list is null, undo skips re-adding the user but still restores the
                // state and pushes the revert.
                if (text.Participants != null)
                {
                    if (!text.Participants.Any(a => a.UserId == syncUser.UserId))
                    {
                        // Undo adds the passed syncUser object back, not the instance that redo
                        // removed.
                        text.Participants?.Add(syncUser);
                    }
                }
                text.ScheduleState = oldScheduleState;
                text.Participants = text.Participants;
                text.ModifierId = oldModifier;
                PushScheduleChanged(text, ScheduleOperateEnum.ParterRevertAssignTask);
            });
            GetUndoRedoService.ExecuteCommand(command, null);
        }
    }
}
