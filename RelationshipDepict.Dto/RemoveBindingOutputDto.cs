namespace RelationshipDepict.Dto
{
    using Newtonsoft.Json;

    /// <summary>
    /// Result of an unbind request. Success is false by default, so an empty response reads as
    /// failure.
    /// </summary>
    public class RemoveBindingOutputDto
    {
        /// <summary>
        /// 是否成功
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// 结果描述
        /// </summary>
        public string Message { get; set; }
    }
}
