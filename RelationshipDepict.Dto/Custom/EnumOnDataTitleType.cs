namespace RelationshipDepict.Dto.Custom
{
    /// <summary>
    /// Kinds of tag title (the tag's TitleType, stored as its number): archive tags, object tags
    /// with their picture, remark and network-name kinds, and record-row tags.
    /// </summary>
    public enum EnumOnDataTitleType
    {
        BasicTags = 0,
        ObjectTag = 1,
        RecordRowsTag = 2,
        ImageUrl = 3,
        Remark = 4,
        NetspecGzmc = 5
    }

    /// <summary>
    /// Pages whose tags the service lists; All lists every tag.
    /// </summary>
    public enum EnumPageType
    {
        All = 0
    }
}
