namespace RelationshipDepict.Dto
{
    /// <summary>
    /// The kind of data CacheTagsStartable.AddTagHandle tags; 1 is bank bills.
    /// </summary>
    public enum CacheTagModel
    {
        BILL = 1
    }
}
