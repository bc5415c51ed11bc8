namespace RelationshipDepict.Interface
{
    /// <summary>
    /// Service contract of the thinking-map attachments; RelationshipDepict.WCF.RelationshipDepict carries it out.
    /// </summary>
    public interface IAttachFile
    {
        string AddAttachFile(Dto.FileInfoDTO fileinfo);
        bool DeleteAttachFile(string fileId);
    }
}
