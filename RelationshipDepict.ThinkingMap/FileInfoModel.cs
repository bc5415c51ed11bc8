/*
 * Exposes AttachFileInfoModel here, either empty or built from a FileInfoDTO.
 */
using RelationshipDepict.Dto;

namespace RelationshipDepict.ThinkingMap
{
    public class FileInfoModel : AttachFileInfoModel
    {
        public FileInfoModel()
        {

        }

        public FileInfoModel(FileInfoDTO dto):base(dto)
        {

        }

    }
}
