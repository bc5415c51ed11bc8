namespace Miverio.IA.Client.Controls
{

    /// <summary>
    /// 选项发生变化前引发的事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void ItemSelectionChangingEventHandler(object sender, ItemSelectionChangingEventArgs e);
}
