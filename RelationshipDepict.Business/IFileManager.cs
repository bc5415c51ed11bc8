using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.IO;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// File storage: upload in chunks, read back, download, and attachments bound to an owner.
    /// </summary>
    public interface IFileManager
    {
        /// <summary>
        /// 上传文件
        /// </summary>
        Guid CreateFile(FileInfoDTO fileinfo,out bool exist);

        /// <summary>
        /// 获取文件信息
        /// </summary>
        /// <param name="id">文件ID</param>
        /// <returns>文件信息</returns>
        FileInfoDTO GetFileInfo(Guid guid);

        /// <summary>
        /// GetFileInfoWithoutMD5 
        /// </summary>
        /// <param name="guid"></param>
        FileInfoWithoutMD5Dto GetFileInfoWithoutMD5(Guid guid);

        /// <summary>
        /// 获取文件二进制内容
        /// </summary>
        /// <param name="id">文件ID</param>
        /// <returns></returns>
        byte[] GetFileContent(Guid guid);

        /// <summary>
        /// 上传文件片段
        /// </summary>
        /// <param name="fileId">文件ID</param>
        /// <param name="content">文件片段内容</param>
        /// <returns>文件内容是否为空</returns>
        bool UploadFileTrunk(Guid guid, byte[] content, long position = 0, int contentLength = 0);

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="fileId">文件ID</param>
        /// <returns></returns>
        Stream DownloadFile(Guid guid);

        /// <summary>
        /// 根据批注ID查询附件
        /// </summary>
        /// <param name="owner"></param>
        /// <returns></returns>
        List<AttachDto> GetAttachs(List<string> owner);

        /// <summary>
        /// Updates the attachments of one owner to match the new list.
        /// </summary>
        void UpdateAttachs(string owner, string ownerType, List<AttachDto> newDatas);

        List<FileInfoDTO> GetFilesByIds(List<string> ids);

        List<FileInfoDTO> GetFilesByTaskId(string taskId, int chartType);
    }
}
