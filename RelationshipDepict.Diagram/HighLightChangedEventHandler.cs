namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 高亮变化事件
    /// </summary>
    public delegate void HighLightChangedEventHandler(object sender, HighLightEventArgs e);
}
