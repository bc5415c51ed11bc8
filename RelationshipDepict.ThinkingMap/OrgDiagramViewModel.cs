/*
 * Manages file attachments on the text nodes of the diagram: adding, removing, opening, cancelling
 * pending transfers and clearing failed ones. InitAttachFile creates the bound commands and
 * subscribes to the shared delete event, so attachment lists elsewhere stay in step with the
 * nodes. Adding and removing run as undoable commands through GetUndoRedoService. Each side
 * publishes add or delete events on MessageEventBus, and nodes with a schedule also push a
 * schedule change. Files on scheduled nodes are uploaded to object storage, unless the server
 * already holds a copy with the same MD5, SHA1 and name. A file is passed around as a
 * FileInfoModel whose FileLoadState decides what the stop and failure commands do.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Miverio.IA.Client.Auth;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.LogService.LogLocal;
using Miverio.IA.WebApiClient.Model;
using iTextSharp.text.pdf;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using EvroNix.DataSynchronization;
using EvroNix.Schedules;
using EvroNix.Web.Contract;
using EvroNix.Windows;
using EvroNix.AttachFileManage;
using EvroNix.Web.Contract.Dto;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using Telerik.Windows.Diagrams.Core;
using Color = System.Drawing.Color;
using DataFormats = System.Windows.DataFormats;
using DragEventArgs = System.Windows.DragEventArgs;
using File = System.IO.File;
using FileAttributes = System.IO.FileAttributes;
using FontFamily = System.Windows.Media.FontFamily;
using ICommand = System.Windows.Input.ICommand;
using Path = System.IO.Path;
using Point = System.Windows.Point;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;
using Miverio.IA.Client.Windows;

namespace RelationshipDepict.ThinkingMap
{
    [RegisterViewModelUrl(typeof(OrgDiagramView), "ThinkingMap/OrgDiagramViewModel", false)]
    public partial class OrgDiagramViewModel : HViewModelBase
    {
        #region CommandText

        private const string NODETEXT_DATAFORMAT = "Node";

        private DiagramGraphSource _diagramSource;


        #region  Fonts

        /// <summary>
        /// 结构布局属性
        /// </summary>
        TreeLayoutSettings currentLayoutSetting;

        private bool _IsAutoSize;
        private Font _FontSource;
        private Appearance _AppearanceSource;
        private LineStyles _LineStylesSource;
        private Outline _OutlineSource;
        private DiagramStyle _DiagramStyleSource;
        private DataEnum _StyleDataEnum;
        private bool _HasSelect;

        /// <summary>
        /// 后台请求的数据
        /// </summary>
        public ThinkingChartDto chartDto;


        #endregion

        public const string HideItems = "Hide Items";
        public const string ShowItems = "Show Items";
        // Diagram item updates.
        public const string UpdateItem = "Update Item";
        /// <summary>
        /// Names given to undoable commands. Of these, the attachment code here uses only
        /// UpdateItem, for both removal and insertion.
        /// </summary>
        private const string DeleteObject = "Delete Object";
        private const string UpdateLink = "Update Link";
        private const string PasteItems = "Paste Items";
        private const string ExpandMembers = "Expand Members";
        private const string UpdateLineStyle = "Update LineStyle";
        private const string UpdateDisplayItem = "Update DisplayItem";
        private const string UpdateFonts = "Update Fonts";
        private const string UpdateAppearance = "Update Appearance";
        private const string UpdateLineStyles = "Update LineStyles";
        private const string UpdateDiagramStyles = "Update DiagramStyles";
        private const string ContainerCollapsed = "container collapsed";
        public const string DiagramLayout = "ThinkingMap Diagram Layout";
        private const string MoveItems = "Move Items";
        private const string AddNode = "Add Node";
        private const string AddOutlineNode = "AddOutline Node";
        private const string ChangeNode = "Change Node";
        private const string AddLink = "Add Link";
        private const string DeleteItems = "Delete Items";
        private const string TransactionScope = "TransactionScope";
        private const string DeleteLink = "Delete Link";
        public const string CreateOrUpdateTags = "CreateOrUpdate Tags";
        private const int NodeNumber = 80;



        bool isSelected = false;

        public bool HasUpdateThumbnail;

        private bool hasChangedToRelease;

        private string tabHead;

        private int index;

        private DiagramInfo _Info;

        public ICommand OpenAttachFileCommand { get; set; }
        public ICommand RemoveAttachFileCommand { get; set; }
        public ICommand StopLoadCommand { get; set; }
        public ICommand LoadFailCommand { get; set; }

        /// <summary>
        /// Until this runs, the four command properties are null and the delete subscription is
        /// absent, so it has to be called before the view binds to them.
        /// </summary>
        private void InitAttachFile()
        {
            OpenAttachFileCommand = new HCommand(OpenAttachFileCommandExecute);
            RemoveAttachFileCommand = new HCommand(RemoveAttachFileCommandExecute);
            StopLoadCommand = new HCommand(StopLoadCommandExecute);
            LoadFailCommand = new HCommand(LoadFailCommandExecute);

            MessageEventBus.Instance.Subscribe(MessageTokens.DeleteAttachFileEvent, DeleteAttachFileEvent);
        }

        /// <summary>
        /// Reacts only when the argument is an AttachFileInfoModel and the source is exactly an
        /// AttachFileListViewModel; the GetType comparison also rejects subclasses. Events this
        /// view model publishes itself carry "this" as source, so they do not loop back here.
        /// </summary>
        private void DeleteAttachFileEvent(object sender, MessageEventArgs args)
        {
            try
            {
                if (!(args.Argument is AttachFileInfoModel file))
                {
                    return;
                }
                if (file == null || args.Source == null || args.Source.GetType() != typeof(AttachFileListViewModel))
                {
                    return;
                }

                // Does not stop at the first match: every text node that holds a file with this Id
                // loses it. HasFile is left as it is.
                foreach (OrgTeamViewModel node in DiagramSource.InternalItems.Where(a => a.Content != null))
                {
                    if (!(node.Content is TextInfoModel info))
                    {
                        continue;
                    }

                    var deleteFile = info.Files.FirstOrDefault(a => a.Id == file.Id);
                    if (deleteFile == null)
                    {
                        continue;
                    }

                    info.Files.Remove(deleteFile);
                    // Only scheduled nodes report the removal onward; plain nodes just drop the
                    // entry.
                    if (info.HasSchedule)
                    {
                        PushScheduleChanged(info, ScheduleOperateEnum.DeleteFile);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }

        /// <summary>
        /// Unlike DeleteAttachFileEvent, this looks up a single node, the first whose SyncId equals
        /// the file's NodeId. It then both removes the file from that node and deletes the server
        /// record and the local cache through DeleteFile.
        /// </summary>
        private void DeleteFailFileEventHander(object sender, MessageEventArgs args)
        {
            try
            {
                if (!(args.Argument is AttachFileInfoModel file))
                {
                    return;
                }

                var item = DiagramSource.InternalItems.FirstOrDefault(a => a.Content is TextInfoModel info && info.SyncId == file.NodeId);
                if (item == null)
                {
                    return;
                }

                if (item.Content is TextInfoModel node)
                {
                    var deleteFile = node.Files?.FirstOrDefault(a => a.Id == file.Id);
                    if (deleteFile != null)
                    {
                        node.Files.Remove(deleteFile);
                        DeleteFile(deleteFile);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex);
            }
        }

        /// <summary>
        /// The parameter must be a two-element array of [node, file]; any other shape, or a node
        /// without text content, is ignored. A pending upload is cancelled, dropped from the node
        /// and deleted remotely and locally. A pending download is cancelled and its file events
        /// detached. Either way the file is reset to WaitingOpen, so the node shows it as openable
        /// again. Files already in WaitingOpen, or in any other state, are left untouched.
        /// </summary>
        private void StopLoadCommandExecute(object obj)
        {
            try
            {
                if (!(obj is Array arr) || arr.Length != 2)
                {
                    return;
                }

                var node = arr.GetValue(0) as OrgTeamViewModel;
                var file = arr.GetValue(1) as FileInfoModel;

                if (!(node?.Content is TextInfoModel textNode) || file == null)
                {
                    return;
                }

                var deleteFile = false;

                switch (file.FileLoadState)
                {
                    case FileLoadStates.WaitingUpload:
                        AttachFileManage.Instance.CancelUpLoad(file.FilePath);
                        textNode.Files.Remove(file);
                        DeleteFile(file);
                        // Announces the deletion so other attachment views drop the file too.
                        // Because this object is the source, DeleteAttachFileEvent ignores it.
                        MessageEventBus.Instance.Publish(MessageTokens.DeleteAttachFileEvent, this, new MessageEventArgs() { Argument = file });
                        MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent, new LightMessageArgs() { Message = "已取消上传附件", MessageImage = MessageImages.Warn }, new MessageEventArgs());
                        deleteFile = true;
                        break;
                    case FileLoadStates.WaitingDownload:
                        AttachFileManage.Instance.CancleDownLoad(file.FilePath, file.CloudFileId);
                        file.RemoveEvents();
                        MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent, new LightMessageArgs() { Message = "已取消下载", MessageImage = MessageImages.Warn }, new MessageEventArgs());
                        deleteFile = true;
                        break;
                    case FileLoadStates.WaitingOpen:
                        break;
                    default:
                        break;
                }

                if (deleteFile)
                {
                    file.FileLoaded(FileLoadStates.WaitingOpen);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex);
            }
        }

        /// <summary>
        /// Clears a failed transfer so the file returns to WaitingOpen. States still in progress
        /// (waiting upload, uploading, downloading) are left alone. Errors are only logged, not
        /// shown to the user.
        /// </summary>
        private void LoadFailCommandExecute(object obj)
        {
            try
            {
                if (!(obj is Array arr) || arr.Length != 2)
                {
                    return;
                }

                var node = arr.GetValue(0) as OrgTeamViewModel;
                var file = arr.GetValue(1) as FileInfoModel;

                if (!(node?.Content is TextInfoModel textNode) || file == null)
                {
                    return;
                }

                switch (file.FileLoadState)
                {
                    case FileLoadStates.WaitingUpload:
                    case FileLoadStates.UpLoading:
                    case FileLoadStates.Downing:
                        break;
                    case FileLoadStates.UpLoadFail:
                        // After a failed upload, only a scheduled node loses the file and its
                        // server record. On a plain node the entry stays and only its state is
                        // reset.
                        if (textNode.HasSchedule)
                        {
                            if (textNode.Files != null && textNode.Files.Contains(file))
                            {
                                textNode.Files.Remove(file);
                                DeleteFile(file);
                            }
                        }

                        file.FileLoaded(FileLoadStates.WaitingOpen);
                        break;
                    case FileLoadStates.DownLoadFail:
                        // Removes whatever partial local copy the failed download left at FilePath
                        // before the state is reset.
                        File.Delete(file.FilePath);
                        file.FileLoaded(FileLoadStates.WaitingOpen);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }

        /// <summary>
        /// Deletes the server record first, then the cached local copy under the master diagram. If
        /// the first call throws, the cache deletion is skipped, and the exception is logged and
        /// swallowed.
        /// </summary>
        private void DeleteFile(AttachFileInfoModel file)
        {
            try
            {
                AttachFileServiceProxy.Instance.DeleteAttachFile(file.Id);
                //删除本地缓存
                AttachFileManage.Instance.DeleteFileFromCould(file.MasterDiagramId, file.CloudFileId);
            }
            catch (Exception e)
            {
                ExceptionHelper.CatchAndLog(e);
            }
        }

        /// <summary>
        /// Expects an object array of [OrgTeamViewModel, FileInfoModel] whose node content is a
        /// TextInfoModel. Scheduled nodes ask for confirmation first; any answer other than true,
        /// including a closed dialog, aborts. The removal then runs as an undoable command.
        /// </summary>
        private void RemoveAttachFileCommandExecute(object obj)
        {
            try
            {
                if (!(obj is object[] arr) || arr.Count() != 2)
                {
                    return;
                }

                var orgTeamModel = arr[0] as OrgTeamViewModel;
                var file = arr[1] as FileInfoModel;
                if (orgTeamModel == null || file == null)
                {
                    return;
                }

                var node = orgTeamModel.Content as TextInfoModel;
                if (node == null)
                {
                    return;
                }
                if (node.HasSchedule)
                {
                    var value = TORTAVIOMessageBox.ShowConfirm("是否移除附件？", DialogInfoTypes.Information, "是", "否",true);
                    if (value != true)
                    {
                        return;
                    }
                }
                var command = new UndoableDelegateCommand(UpdateItem,
                    arg =>
                    {
                        node.Files?.Remove(file);
                        if (node.Files.Count == 0)
                        {
                            node.HasFile = false;
                        }
                        // On scheduled nodes the delete event and the schedule change are
                        // published here, and the early return skips the shared publish at the
                        // end, so the event goes out once.
                        if (node.HasSchedule)
                        {
                            AttachFileManage.Instance.UpdateNodeAttachFileState(file, true);
                            MessageEventBus.Instance.Publish(MessageTokens.DeleteAttachFileEvent,
                                    this, new MessageEventArgs() { Argument = file });
                            PushScheduleChanged(node, ScheduleOperateEnum.DeleteFile);
                            return;
                        }
                        else
                        {
                            // Without a CloudFileId the file never reached the cloud, so dropping
                            // its local record is all that is needed.
                            if (string.IsNullOrEmpty(file.CloudFileId))
                            {
                                AttachFileManage.Instance.DeleteAttachFile(file);
                            }
                            else
                            {
                                // The server decides whether the cloud file may go. The node's
                                // attachment state is updated regardless, but the locally cached
                                // copy is deleted only when the server allows it.
                                var canDelete = AttachFileServiceProxy.Instance.GetFileCanDelete(file.GetDto());
                                AttachFileManage.Instance.UpdateNodeAttachFileState(file, true);
                                if (canDelete)
                                {
                                    //删除本地缓存文件
                                    AttachFileManage.Instance.DeleteFileFromCould(file.MasterDiagramId, file.CloudFileId);
                                }
                            }
                        }

                        MessageEventBus.Instance.Publish(MessageTokens.DeleteAttachFileEvent,
                            this, new MessageEventArgs() { Argument = file });

                    },
                    r =>
                    {
                        // Undo re-adds the same file object and sets HasFile back. A scheduled
                        // node gets an AddFile schedule change; a plain node gets its attachment
                        // record re-registered.
                        node.Files.Add(file);
                        node.HasFile = true;

                        if (node.HasSchedule)
                        {
                            PushScheduleChanged(node, ScheduleOperateEnum.AddFile);
                            AttachFileManage.Instance.UpdateNodeAttachFileState(file, false);
                        }
                        else
                        {
                            AttachFileManage.Instance.AddAttachFile(file);

                        }

                        MessageEventBus.Instance.Publish(MessageTokens.AddAttachFileEvent,
                            this, new MessageEventArgs() { Argument = file });
                    });

                GetUndoRedoService.ExecuteCommand(command);


                // Tracking is published after every executed removal, but not when the
                // confirmation was declined.
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null,
                    new MessageEventArgs()
                    {
                        Argument = new HCommandTracking()
                        {
                            ModuleType = "目标愿景",
                            EventOpera = "附件",
                            OperaType = "移除附件"
                        }
                    });
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex);
            }
        }

        /// <summary>
        /// Before opening, the uploader and upload time are refreshed from the stored record by Id.
        /// If no record is found, the file opens with the values it already had.
        /// </summary>
        private void OpenAttachFileCommandExecute(object obj)
        {
            try
            {

                if (!(obj is FileInfoModel file))
                {
                    return;
                }

                var fileDto = AttachFileManage.Instance.GetAttachFilesByIds(new List<string>() { file.Id })?.FirstOrDefault();
                if (fileDto != null)
                {
                    file.UploadUserId = fileDto.UploadUserId;
                    file.UploadTime = fileDto.Uploadtime;
                }
                AttachFileManage.Instance.DownloadAndOpenFile(file);
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "打开文件失败");
            }
        }

        /// <summary>
        /// Enabled only when exactly one diagram item is selected and its content is a
        /// TextInfoModel.
        /// </summary>
        private void CanAddAttachFileCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var orgChart = sender as OrgChartDiagram;
            var diagramSource = orgChart.DataContext as DiagramGraphSource;
            if (diagramSource != null && diagramSource.SelectedItems.Count() == 1)
            {
                var currentNode = diagramSource.SelectedItems.FirstOrDefault();
                if (currentNode.Content is TextInfoModel)
                {
                    e.CanExecute = true;
                    return;
                }
            }

            e.CanExecute = false;
        }

        private void AddAttachFileCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            var orgChart = sender as OrgChartDiagram;
            var diagramSource = orgChart.DataContext as DiagramGraphSource;
            if (diagramSource != null && diagramSource.SelectedItems.Count() == 1)
            {
                var currentNode = diagramSource.SelectedItems.FirstOrDefault();
                if (currentNode.Content is TextInfoModel node)
                {
                    try
                    {
                        // The picker is told whether the node has a schedule, and each picked item
                        // is wrapped as a FileInfoModel. An empty selection stops here.
                        var files = AttachFileManage.Instance.SelectFiles(node.HasSchedule)?.Select(a => new FileInfoModel(a.GetDto())).ToList();
                        if (files.Count == 0)
                        {
                            return;
                        }
                        AddFilesToNode(node, files);

                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.Show(ex, "插入附件失败!");
                    }
                    finally
                    {
                        // Runs on every exit, including the early return for an empty selection
                        // and a failed insert, so the busy indicator is always cleared.
                        IsBusy = false;
                    }

                }
            }
        }

        /// <summary>
        /// Filters out duplicates, links each new file to an existing cloud copy when one exists,
        /// registers the files, and then attaches them through an undoable command. Example: the
        /// node already holds a.txt with MD5 X; picking a.txt (X) and b.txt (Y) leaves only b.txt
        /// to add.
        /// </summary>
        private void AddFilesToNode(TextInfoModel node, List<FileInfoModel> files)
        {
            if (node.Files == null)
            {
                node.Files = new ObservableCollection<FileInfoModel>();
            }

            files = files.Where(file => !node.Files.Any(a => a.MD5 == file.MD5 && a.Name == file.Name))?.ToList();
            // Loads every attachment already recorded under this master diagram, so a file
            // identical in MD5 and name on another node can reuse its cloud copy.
            var masterFiles = AttachFileServiceProxy.Instance.GetAttachFilesByMasterId(MasterId, false);
            foreach (var file in files)
            {
                var remoteFile = masterFiles.FirstOrDefault(a => a.Md5 == file.MD5 && a.Name == file.Name);

                if (remoteFile != null)
                {
                    // Copying the cloud id together with the upload and creation audit fields
                    // makes the new entry point at the existing stored file. The later upload step
                    // skips files that have a cloud id.
                    file.CloudFileId = remoteFile.CloudFileId;
                    file.UploadUserId = remoteFile.UploadUserId;
                    file.UploadTime = remoteFile.Uploadtime;
                    file.CreateTime = remoteFile.CreateTime;
                    file.CreateUserId = remoteFile.CreateUserId;
                }

                file.NodeId = node.SyncId;
                file.MasterDiagramId = MasterId;
                file.DiagramId = SelectDiagramId;
                // Only scheduled nodes get a ScheduleId and an InsertFile source; on plain nodes
                // these fields are left as they are.
                if (node.HasSchedule)
                {
                    file.ScheduleId = node.ScheduleId;
                    file.Source = (int)AddFileSource.InsertFile;
                }

                // Registration and the add event happen once, outside the undoable command. Undo
                // does not reverse them; it only detaches the files and updates their state. A
                // clone is published, so listeners do not hold the node's own instance.
                AttachFileManage.Instance.AddAttachFile(file);
                MessageEventBus.Instance.Publish(MessageTokens.AddAttachFileEvent,
                    this, new MessageEventArgs() { Argument = file.Clone() });
            }

            var command = new UndoableDelegateCommand(UpdateItem,
                async (r) =>
                {
                    if (node.Files == null)
                    {
                        node.Files = new ObservableCollection<FileInfoModel>();
                    }

                    // Collects MD5, SHA1 and name for every file, so a single server query can
                    // find files already uploaded under any diagram.
                    var fileFeature = new FileFeatureRequestDto();
                    foreach (var file in files)
                    {
                        fileFeature.FileFeatureDtos.Add(new FileFeatureDto() { MD5 = file.MD5, Hash = file.SHA1, FileName = file.Name });
                    }

                    //判断远端是否已经有文件
                    var hasUploadedFiles = AttachFileManage.Instance.GetFileInfoByFeatures(fileFeature);

                    foreach (var file in files)
                    {
                        node.Files.Add(file);
                        node.HasFile = true;
                        node.Files = node.Files;
                        AttachFileManage.Instance.UpdateNodeAttachFileState(file, false);
                        // Only scheduled nodes whose file still lacks a CloudFileId need a cloud
                        // copy. If the server already has the same SHA1, MD5 and name, its id is
                        // reused and the upload is reported as finished without sending any data.
                        if (node.HasSchedule && string.IsNullOrEmpty(file.CloudFileId))
                        {
                            var remoteFile = hasUploadedFiles.FirstOrDefault(a => a.Hash == file.SHA1 && a.MD5 == file.MD5 && a.FileName == file.Name);
                            if (remoteFile != null)
                            {
                                //本对象已存在
                                file.CloudFileId = remoteFile.Id;
                                AttachFileManage.Instance.PublishUploadFileFinish(file);
                            }
                            else if (!await UploadFileToCloudAsync(file, node))
                            {
                                file.FileLoadState = FileLoadStates.UpLoadFail;
                            }
                        }
                    }
                    // The schedule change is pushed after the loop, so it comes only after every
                    // awaited upload has finished or failed.
                    if (node.HasSchedule)
                    {
                        PushScheduleChanged(node, ScheduleOperateEnum.AddFile);
                    }


                },
                (u) =>
                {
                    // Undo detaches the files one at a time; HasFile turns false as soon as the
                    // node's list becomes empty.
                    foreach (var file in files)
                    {
                        node.Files.Remove(file);
                        if (node.Files.Count == 0)
                        {
                            node.HasFile = false;
                        }
                        AttachFileManage.Instance.UpdateNodeAttachFileState(file, true);

                    }
                    if (node.HasSchedule)
                    {
                        PushScheduleChanged(node, ScheduleOperateEnum.DeleteFile);

                    }


                });

            GetUndoRedoService.ExecuteCommand(command);


            MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null,
                new MessageEventArgs()
                {
                    Argument = new HCommandTracking()
                    {
                        ModuleType = "目标愿景",
                        EventOpera = "附件",
                        OperaType = "插入附件"
                    }
                });
        }

        /// <summary>
        /// 上传文件至阿里云
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private async Task<bool> UploadFileToCloudAsync(FileInfoModel file, TextInfoModel node)
        {
            return await Task.Run(async () =>
            {
                var ossTaskResult = await AttachFileManage.Instance.UploadFileToOSS(file);
                if (ossTaskResult.IsSuccess)
                {
                    var dto = new BrainFileStorageDto()
                    {
                        MD5 = file.MD5,
                        Hash = file.SHA1,
                        FileName = file.Name,
                        FilePath = ossTaskResult.OSSPath,
                        FilePathType = (sbyte)BrainFilePathType.OSS,
                        FileSize = file.FileSize,
                        OSSETag = ossTaskResult.ETag,
                        Extensions = file.Extension
                    };

                    var uploadResult = AttachFileManage.Instance.SetUploadFinish(dto);
                    file.CloudFileId = uploadResult?.fileStorageDto?.Id;
                    AttachFileManage.Instance.UpdateAttachFile(file);
                    AttachFileManage.Instance.UpdateNodeAttachFileState(file, false);
                    MessageEventBus.Instance.Publish(MessageTokens.AddAttachFileEvent,
                        this, new MessageEventArgs() { Argument = file.Clone() });

                    return true;
                }
                else
                {
                    MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent,
                        new LightMessageArgs() { Message = "附件上传失败", MessageImage = MessageImages.Warn }, new MessageEventArgs());
                    return false;
                }
            });
        }

        public List<FileInfoModel> GetAllAttachFiles()
        {
            // Flattens the files of every text node that has HasFile set and a non-null Files
            // list. If InternalItems is null, an empty list comes back.
            var files = DiagramSource.InternalItems?.Where(a => (a.Content as TextInfoModel)?.HasFile == true)?.Select(a => a.Content as TextInfoModel)?.Where(a => a.Files != null)?.SelectMany(a => a.Files)?.ToList() ?? new List<FileInfoModel>();
            // As a side effect, every collected file is marked visible and reset to WaitingOpen
            // before the list is returned.
            files?.ForEach(a =>
            {
                a.IsVisible = true;
                a.FileLoadState = FileLoadStates.WaitingOpen;
            });
            return files;
        }

        public static RoutedUICommand SaveCommand { get; set; }

        #endregion

    }
}
