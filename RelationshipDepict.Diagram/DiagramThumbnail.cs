/*
 * A content control with a bindable IsExpanded flag. Each change of the flag raises the bubbling
 * ExpanedChanged routed event from the control, so parent elements can react without holding a
 * reference to it.
 */
using System.Windows;
using System.Windows.Controls;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 关系图缩略图面板：可展开、收起，展开状态变化时发出 ExpanedChanged
    /// </summary>
    public class DiagramThumbnail : ContentControl
    {
        public static readonly RoutedEvent ExpanedChangedEvent =
            EventManager.RegisterRoutedEvent("ExpanedChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DiagramThumbnail));

        public event RoutedEventHandler ExpanedChanged
        {
            add { AddHandler(ExpanedChangedEvent, value); }
            remove { RemoveHandler(ExpanedChangedEvent, value); }
        }

        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded", typeof(bool), typeof(DiagramThumbnail),
                new PropertyMetadata(false, (d, e) => ((DiagramThumbnail)d).RaiseEvent(new RoutedEventArgs(ExpanedChangedEvent, d))));

        /// <summary>
        /// 是否展开
        /// </summary>
        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }
    }
}
