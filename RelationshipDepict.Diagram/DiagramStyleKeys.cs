namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// Constant key names for style entries. Each value equals its field name, so a lookup made
    /// with plain text must use the same spelling.
    /// </summary>
    public class DiagramStyleKeys
    {
        /// <summary>
        /// 位置
        /// </summary>
        public const string Position = "Position";
        /// <summary>
        /// 边刷
        /// </summary>
        public const string BorderBrush = "BorderBrush";
        /// <summary>
        /// 背景
        /// </summary>
        public const string Background = "Background";
        /// <summary>
        /// 前台
        /// </summary>
        public const string Foreground = "Foreground";
        /// <summary>
        /// 边宽
        /// </summary>
        public const string BorderThickness = "BorderThickness";
        /// <summary>
        /// 字体粗细
        /// </summary>
        public const string FontWeight = "FontWeight";
        /// <summary>
        /// 字体大小
        /// </summary>
        public const string FontSize = "FontSize";
        /// <summary>
        /// 宽
        /// </summary>
        public const string Width = "Width";
        /// <summary>
        /// 限制最大宽
        /// </summary>
        public const string MaxWidth = "MaxWidth";
        /// <summary>
        /// 高
        /// </summary>
        public const string Height = "Height";
        /// <summary>
        /// 边距
        /// </summary>
        public const string Margin = "Margin";
        /// <summary>
        /// 空白
        /// </summary>
        public const string Padding = "Padding";
        /// <summary>
        /// 拐角半径
        /// </summary>
        public const string CornerRadius = "CornerRadius";
        /// <summary>
        /// 警告按钮显示
        /// </summary>
        public const string CrimeBtnVisibility = "CrimeBtnVisibility";

        /// <summary>
        /// Only constants are declared, so an instance carries no state.
        /// </summary>
        public DiagramStyleKeys()
        {
        }
    }
}
