using System.Windows.Media;

namespace RelationshipDepict.Diagram.Object
{
    /// <summary>
    /// 画布参数
    /// </summary>
    public class DiagramStyle
    {
        /// <summary>
        /// 是否显示网格
        /// </summary>
        public bool IsGridding
        {
            // Plain auto-properties with no change notification, so bindings do not see later
            // updates.
            get;
            set;
        }
        /// <summary>
        /// 画布背景
        /// </summary>
        public Color Background
        {
            get;
            set;
        }
    }
}
