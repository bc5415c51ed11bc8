namespace RelationshipDepict.Dto
{
    /// <summary>
    /// The owner type an attachment is stored under (its name is written as the owner type).
    /// </summary>
    public enum FileType
    {
        Person
    }
}
