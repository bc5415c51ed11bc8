// Stands in for AttachFileManage of the outside library EvroNix.AttachFileManage (the client's
// attachment manager). It works on this program's own file models, so it lives here: attachment
// records go through the service (IAttachFile), files are picked and opened on this machine, and
// the cloud storage cannot be had: nothing is found there, uploads fail and no download runs.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using EvroNix.Web.Contract.Dto;
using Microsoft.Win32;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;

namespace RelationshipDepict.ThinkingMap
{
    public class AttachFileManage
    {
        public static AttachFileManage Instance { get; } = new AttachFileManage();

        private AttachFileManage()
        {
        }

        /// <summary>Lets the user pick files and makes an attachment of each, with its hashes.</summary>
        public List<AttachFileInfoModel> SelectFiles(bool hasSchedule)
        {
            var files = new List<AttachFileInfoModel>();
            var dialog = new OpenFileDialog { Multiselect = true };
            if (dialog.ShowDialog() != true)
            {
                return files;
            }
            foreach (var path in dialog.FileNames)
            {
                var info = new FileInfo(path);
                files.Add(new AttachFileInfoModel
                {
                    FilePath = info.FullName,
                    Name = Path.GetFileNameWithoutExtension(info.Name),
                    Extension = info.Extension,
                    FileSize = info.Length,
                    MD5 = Hash(MD5.Create(), path),
                    SHA1 = Hash(System.Security.Cryptography.SHA1.Create(), path),
                    CreateUserId = Miverio.IA.Client.Common.SystemContext.User?.UserID,
                    UploadTime = DateTime.Now
                });
            }
            return files;
        }

        private static string Hash(HashAlgorithm algorithm, string path)
        {
            using (algorithm)
            using (var stream = File.OpenRead(path))
            {
                return BitConverter.ToString(algorithm.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        public void AddAttachFile(AttachFileInfoModel file)
        {
            ThinkingMapServiceProxy.Instance.AddAttachFile(file.GetDto());
        }

        public void DeleteAttachFile(AttachFileInfoModel file)
        {
            ThinkingMapServiceProxy.Instance.DeleteAttachFile(file.Id);
        }

        public void UpdateAttachFile(AttachFileInfoModel file)
        {
            ThinkingMapServiceProxy.Instance.UpdateAttachFile(file.GetDto());
        }

        /// <summary>Marks the file as removed from (or back on) its node.</summary>
        public void UpdateNodeAttachFileState(AttachFileInfoModel file, bool isRemoved)
        {
            ThinkingMapServiceProxy.Instance.UpdateNodeAttachFileState(file.GetDto(), isRemoved);
        }

        public List<FileInfoDTO> GetAttachFilesByIds(List<string> fileIds)
        {
            return ThinkingMapServiceProxy.Instance.GetAttachFilesByIds(fileIds);
        }

        /// <summary>Opens the file where it lies on this machine; a file only in the cloud cannot be fetched.</summary>
        public void DownloadAndOpenFile(AttachFileInfoModel file)
        {
            if (!string.IsNullOrEmpty(file.FilePath) && File.Exists(file.FilePath))
            {
                Process.Start(file.FilePath);
                return;
            }
            file.FileLoaded(FileLoadStates.DownLoadFail);
        }

        /// <summary>Reports the upload of the file as finished and keeps its record.</summary>
        public void PublishUploadFileFinish(AttachFileInfoModel file, FileFinishStates state = FileFinishStates.Success)
        {
            file.FileLoaded(state == FileFinishStates.Success ? FileLoadStates.Success : FileLoadStates.UpLoadFail);
            UpdateAttachFile(file);
        }

        /// <summary>Files already in the cloud with those features: none can be found here.</summary>
        public List<BrainFileStorageDto> GetFileInfoByFeatures(FileFeatureRequestDto request)
        {
            return new List<BrainFileStorageDto>();
        }

        /// <summary>The object storage cannot be reached: the upload fails.</summary>
        public Task<OssUploadResult> UploadFileToOSS(AttachFileInfoModel file)
        {
            return Task.FromResult(new OssUploadResult { IsSuccess = false, Message = "The cloud storage cannot be reached." });
        }

        /// <summary>No upload finishes without the cloud: no record is returned.</summary>
        public BrainFileUploadResultDto SetUploadFinish(BrainFileStorageDto dto)
        {
            return null;
        }

        /// <summary>No transfer runs without the cloud, so there is none to cancel.</summary>
        public void CancelUpLoad(string filePath)
        {
        }

        public void CancleDownLoad(string filePath, string cloudFileId)
        {
        }

        /// <summary>Only cloud downloads are cached, and none is made here: nothing to delete.</summary>
        public void DeleteFileFromCould(string masterDiagramId, string cloudFileId)
        {
        }
    }

    /// <summary>The attachment service, reached like the thinking-map service.</summary>
    public class AttachFileServiceProxy
    {
        public static RelationshipDepict.Interface.IRelationshipDepict Instance
        {
            get { return ThinkingMapServiceProxy.Instance; }
        }
    }
}
