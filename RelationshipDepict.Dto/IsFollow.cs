namespace RelationshipDepict.Dto
{
    /// <summary>
    /// The IsFollow flag of a person, phone or bank card: 1 when it is followed as a target.
    /// </summary>
    public enum IsFollow
    {
        Follow = 1
    }
}
