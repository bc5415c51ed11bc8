using System.Windows;
using Miverio.IA.Client.Navigation;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 要素编辑窗口的数据：被编辑的文字块、编辑宽度和画布缩放比例。
    /// </summary>
    public class ElementEditViewModel : HViewModelBase
    {
        /// <summary>
        /// 被编辑的源文字块，窗口按它的屏幕位置摆放
        /// </summary>
        public FrameworkElement SourceBorderBlock { get; set; }

        /// <summary>
        /// 编辑文字块的宽度
        /// </summary>
        public double EditWidth { get; set; }

        /// <summary>
        /// 画布缩放比例
        /// </summary>
        public double DiagramScale { get; set; } = 1.0;
    }
}
