namespace RelationshipDepict.Import
{
    /// <summary>
    /// 模板归属类型
    /// </summary>
    public enum TemplateOwnTypes
    {
        /// <summary>
        /// 本人
        /// </summary>
        本人 = 0,

        /// <summary>
        /// 他人
        /// </summary>
        他人 = 1
    }
}
