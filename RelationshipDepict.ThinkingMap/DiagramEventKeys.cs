namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 导图事件主键管理
    /// </summary>
    public class DiagramEventKeys
    {
        /// <summary>
        /// 鼠标双击
        /// </summary>
        public const string DoubleClickedEvent = "DoubleClicked";

        /// <summary>
        /// 图元选中
        /// </summary>
        public const string SelectedEvent = "Selected";
    }
}
