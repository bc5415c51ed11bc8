using System.Windows.Controls;

namespace RelationshipDepict.ThinkingMap.Controls
{
    /// <summary>
    /// 事项详情中的进度下拉框。
    /// </summary>
    public class MiverioComboBox : ComboBox
    {
    }
}
