using System.Collections.Generic;
using RelationshipDepict.Dto;
using RelationshipDepict.Data;
using Miverio.IA.Infrastructure.Core;

namespace RelationshipDepict.Business
{
    /// <summary>
    /// Node attachments of a diagram, stored per master diagram; some removals only mark files
    /// deleted and others remove them.
    /// </summary>
    public interface IAttachFileManager
    {
        /// <summary>
        /// 添加节点附件
        /// </summary>
        /// <param name="fileinfo"></param>
        /// <returns></returns>
        string AddAttachFile(FileInfoDTO fileinfo);

        /// <summary>
        /// 返回指定的MasterDiagramID下的所有附件对象列表
        /// </summary>
        /// <param name="masterDiagramId">脑图的根节点ID</param>
        /// <param name="includeDeleted">包括已经标记为【删除】的（不是真正删除，仅仅是标记为删除）</param>
        /// <returns></returns>
        List<FileInfoDTO> GetAttachFilesByMasterId(string masterDiagramId, bool includeDeleted);
        /// <summary>
        /// 根据云端ID和文件名删除文件
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        bool UpdateNodeAttachFileState(FileInfoDTO dto, bool isRemoved);
        /// <summary>
        /// 【物理删除】指定脑图的所有附件（当一个脑图被删除的时候）
        /// </summary>
        /// <param name="masterDiagramId"></param>
        /// <returns></returns>
        bool DeleteAttachFilesByMasterId(string masterDiagramId);
        /// <summary>
        /// 获文件节点和脑图Id获取附件列表
        /// </summary>
        /// <param name="masterDiagramId"></param>
        /// <param name="diagramId"></param>
        /// <returns></returns>
        List<FileInfoDTO> GetAttachFilesByDiagramId(string masterDiagramId, string diagramId);
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        bool DeleteAttachFile(string fileId);
        /// <summary>
        /// 根据脑图id删除它所包含的文件
        /// </summary>
        /// <param name="masterId"></param>
        /// <returns></returns>
        bool DeleteFileFromFileListManage(string masterId, FileInfoDTO file, bool isLogicalDelete);

        /// <summary>
        /// Looks a file up by its cloud file id together with its file name.
        /// </summary>
        FileInfoDTO GetAttachFileByCloudIdAndName(string cloudFileId, string fileName);

        /// <summary>
        /// 查找文件一周前是否已被引用
        /// </summary>
        /// <param name="fileInfoDTO">文件信息</param>
        /// <returns></returns>
        bool GetFileCanDelete(FileInfoDTO fileInfoDTO);
        /// <summary>
        /// 更新附近文件信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        bool UpdateAttachFile(FileInfoDTO dto);
        /// <summary>
        /// 根据fileId批量获取信息
        /// </summary>
        /// <param name="fileIds"></param>
        /// <returns></returns>
        List<FileInfoDTO> GetAttachFilesByIds(List<string> fileIds);
        /// <summary>
        /// 添加和更新附件
        /// </summary>
        /// <param name="masterId"></param>
        /// <param name="fileDtos"></param>
        /// <returns></returns>
        bool UpdateTargetAttachFiles(string masterId, List<FileInfoDTO> fileDtos);
    }
}
