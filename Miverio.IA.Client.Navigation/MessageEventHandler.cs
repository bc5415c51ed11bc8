namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// page间信息传递事件处理委托
    /// </summary>
    public delegate void MessageEventHandler(object sender, MessageEventArgs args);
}
