namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// diagram与默认样式相关系的对象
    /// </summary>
    public class DiagramDefaultStyleRelationModel
    {
        /// <summary>
        /// diagramId
        /// </summary>
        public string DiagramId { get; set; }
        /// <summary>
        /// 人样式Id
        /// </summary>
        public string DefaultPersonId { get; set; }
        /// <summary>
        /// 文本样式Id
        /// </summary>
        public string DefaultTextId { get; set; }
    }
}
