namespace RelationshipDepict.Import
{
    public class FileAndFolderConstants
    {
    }
}
