namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// 选择类型
    /// </summary>
    public enum SelectionTypes : byte
    {
        /// <summary>
        /// 单选
        /// </summary>
        SingleSelection = 1,

        /// <summary>
        /// 多选
        /// </summary>
        MultiSelection = 2
    }
}
