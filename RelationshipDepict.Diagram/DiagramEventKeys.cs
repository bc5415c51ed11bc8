/*
 * Defines two string constants, "DoubleClicked" and "Selected", that serve as event keys, plus an
 * empty public constructor.
 */
namespace RelationshipDepict.Diagram
{
    public class DiagramEventKeys
    {
        /// <summary>
        /// 双击事件
        /// </summary>
        public const string DoubleClickedEvent = "DoubleClicked";

        /// <summary>
        /// 选中事件
        /// </summary>
        public const string SelectedEvent = "Selected";

        public DiagramEventKeys()
        {
        }
    }
}
