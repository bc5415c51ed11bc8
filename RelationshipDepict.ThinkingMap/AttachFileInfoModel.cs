/*
 * Holds one file attached to a map topic, with its hashes, storage ids and load state. A new model
 * gets a fresh id and the current time. The other constructor copies every field of a FileInfoDTO,
 * and GetDto copies them back. FileLoaded sets the state and then raises Loaded, and RemoveEvents
 * drops all its listeners. Only IsVisible and FileLoadState raise PropertyChanged.
 */
using System;
using System.IO;
using RelationshipDepict.Dto;
using Telerik.Windows.Controls;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 附件: a file attached to a topic, made from and packed into FileInfoDTO, with its upload or
    /// download state.
    /// </summary>
    public class AttachFileInfoModel : ViewModelBase
    {
        private FileLoadStates _FileLoadState;

        public event EventHandler Loaded;

        public AttachFileInfoModel()
        {
            // A GUID string gives each new attachment its own id.
            Id = Guid.NewGuid().ToString();
            CreateTime = DateTime.Now;
        }

        /// <summary>
        /// Source, IsVisible and FileLoadState are not in the DTO, so here they stay at 0, true and
        /// None.
        /// </summary>
        public AttachFileInfoModel(FileInfoDTO dto)
        {
            Id = dto.Id;
            CreateTime = dto.CreateTime;
            CreateUserId = dto.CreateUserId;
            ScheduleId = dto.ScheduleId;
            MasterDiagramId = dto.MasterDiagramId;
            DiagramId = dto.DiagramId;
            NodeId = dto.NodeId;
            SHA1 = dto.SHA1;
            CloudFileId = dto.CloudFileId;
            UploadUserId = dto.UploadUserId;
            FilePath = dto.Filepath;
            MD5 = dto.Md5;
            FileSize = dto.Filesize;
            Name = dto.Name;
            Extension = dto.Extension;
            UploadTime = dto.Uploadtime;
        }

        public string Id { get; set; }
        public DateTime CreateTime { get; set; }
        public string CreateUserId { get; set; }
        public string ScheduleId { get; set; }
        public string MasterDiagramId { get; set; }
        public string DiagramId { get; set; }
        public string NodeId { get; set; }
        public string SHA1 { get; set; }
        public string MD5 { get; set; }
        public string CloudFileId { get; set; }
        public string UploadUserId { get; set; }
        public DateTime UploadTime { get; set; }
        public string FilePath { get; set; }
        public long FileSize { get; set; }
        public string Name { get; set; }
        public string Extension { get; set; }

        /// <summary>
        /// Extension holds the dot when it comes from FileInfo.Extension: report plus .pdf gives
        /// report.pdf.
        /// </summary>
        public string FullName => Name + Extension;

        /// <summary>
        /// How the file came to the node (an AddFileSource value).
        /// </summary>
        public int Source { get; set; }

        private bool _IsVisible = true;
        public bool IsVisible
        {
            get { return _IsVisible; }
            set { _IsVisible = value; OnPropertyChanged("IsVisible"); }
        }

        public FileLoadStates FileLoadState
        {
            get { return _FileLoadState; }
            set { _FileLoadState = value; OnPropertyChanged("FileLoadState"); }
        }

        /// <summary>
        /// Source, IsVisible and FileLoadState are left out, so the DTO does not carry them.
        /// </summary>
        public FileInfoDTO GetDto()
        {
            return new FileInfoDTO
            {
                Id = Id,
                CreateTime = CreateTime,
                CreateUserId = CreateUserId,
                ScheduleId = ScheduleId,
                MasterDiagramId = MasterDiagramId,
                DiagramId = DiagramId,
                NodeId = NodeId,
                SHA1 = SHA1,
                CloudFileId = CloudFileId,
                UploadUserId = UploadUserId,
                Filepath = FilePath,
                Md5 = MD5,
                Filesize = FileSize,
                Name = Name,
                Extension = Extension,
                Uploadtime = UploadTime
            };
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy; the copy holds the same Loaded delegate, so it
        /// raises to the same listeners.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Ends a load with the given state and tells the listeners.
        /// </summary>
        public void FileLoaded(FileLoadStates state)
        {
            // The state is set before the event so handlers read the new FileLoadState.
            FileLoadState = state;
            Loaded?.Invoke(this, EventArgs.Empty);
        }

        public void RemoveEvents()
        {
            // Setting the field to null removes every handler at once.
            Loaded = null;
        }
    }

    /// <summary>
    /// None is the default value, so a model starts in None until a load sets a state.
    /// </summary>
    public enum FileLoadStates
    {
        None,
        WaitingUpload,
        UpLoading,
        UpLoadFail,
        WaitingDownload,
        Downing,
        DownLoadFail,
        WaitingOpen,
        Success,
        Failed,
        Failure
    }

    public enum AddFileSource
    {
        InsertFile
    }

    /// <summary>
    /// PublishUploadFileFinish turns Success into FileLoadStates.Success and any other value into
    /// UpLoadFail.
    /// </summary>
    public enum FileFinishStates
    {
        Success,
        Failure
    }
}
