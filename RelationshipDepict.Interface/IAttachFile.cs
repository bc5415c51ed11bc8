/*
 * Declares adding, reading, updating and deleting the attachment files of a map. Files are found
 * by their id strings or by a master diagram id, and updates and deletions return their result as
 * a bool.
 */
namespace RelationshipDepict.Interface
{
    /// <summary>
    /// Service contract of the thinking-map attachments; RelationshipDepict.WCF.RelationshipDepict carries it out.
    /// </summary>
    public interface IAttachFile
    {
        string AddAttachFile(Dto.FileInfoDTO fileinfo);
        bool DeleteAttachFile(string fileId);
        bool GetFileCanDelete(Dto.FileInfoDTO fileInfoDTO);
        System.Collections.Generic.List<Dto.FileInfoDTO> GetAttachFilesByMasterId(string masterDiagramId, bool includeDeleted);
        bool UpdateNodeAttachFileState(Dto.FileInfoDTO dto, bool isRemoved);
        System.Collections.Generic.List<Dto.FileInfoDTO> GetAttachFilesByIds(System.Collections.Generic.List<string> fileIds);
        bool UpdateAttachFile(Dto.FileInfoDTO dto);
    }
}
