namespace RelationshipDepict
{
    /// <summary>
    /// 模板所有权
    /// </summary>
    public enum TemplateOwnTypes
    {
        /// <summary>
        /// Marks whether a template belongs to the current user or to someone else.
        /// </summary>
        本人,
        他人
    }
}
