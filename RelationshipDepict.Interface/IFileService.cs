/*
 * Declares file storage keyed by Guid. A file record is created, its content is uploaded in chunks
 * at given byte positions, and the content is read back as a stream or a byte array, or its
 * metadata is read with or without MD5.
 */
using System;
using System.Collections.Generic;

namespace RelationshipDepict.Interface
{
    /// <summary>
    /// Service contract of the file jobs; RelationshipDepict.WCF.RelationshipDepict carries it out.
    /// </summary>
    public interface IFileService
    {
        /// <summary>
        /// Returns the new Guid and also sets the out flag exist.
        /// </summary>
        Guid CreateFile(Dto.FileInfoDTO fileinfo, out bool exist);
        System.IO.Stream DownloadFile(Guid guid);
        byte[] GetFileContent(Guid guid);
        Dto.FileInfoDTO GetFileInfo(Guid guid);
        Dto.FileInfoWithoutMD5Dto GetFileInfoWithoutMD5(Guid guid);
        List<Dto.FileInfoDTO> GetFilesByIds(List<string> ids);
        List<Dto.FileInfoDTO> GetFilesByTaskId(string taskId, int chartType);
        bool UploadFileTrunk(Guid guid, byte[] content, long position = 0, int contentLength = 0);
    }
}
