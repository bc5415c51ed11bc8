namespace RelationshipDepict.Dto.Enum
{
    /// <summary>
    /// A person's gender as stored in t_rs_person.Gender (the import writes 1 for female, 2 for
    /// male, 0 when not known).
    /// </summary>
    public enum GenderEnum
    {
        NotKnown = 0
    }
}
