namespace Miverio.IA.Client.Controls
{

    /// <summary> 选项发生变化事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void ItemSelectionChangedEventHandler(object sender, ItemSelectionChangedEventArgs e);
}
