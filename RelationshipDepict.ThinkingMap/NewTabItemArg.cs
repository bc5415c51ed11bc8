namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 新建标签页消息参数：标签标题、导图Id和标签内容。
    /// </summary>
    public class NewTabItemArg
    {
        public string Header { get; set; }

        public string Id { get; set; }

        public object Content { get; set; }
    }
}
