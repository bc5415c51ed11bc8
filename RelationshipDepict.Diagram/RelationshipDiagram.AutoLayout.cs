/*
 * Registers a bool dependency property AutoLayout on RelationshipDiagram, false by default, with a
 * CLR wrapper that reads and writes it.
 */
using System.Windows;

namespace RelationshipDepict.Diagram
{
    public partial class RelationshipDiagram
    {
        /// <summary>
        /// 是否自动布局，绑定到图源的 AutoLayout
        /// </summary>
        public static readonly DependencyProperty AutoLayoutProperty =
            DependencyProperty.Register("AutoLayout", typeof(bool), typeof(RelationshipDiagram), new PropertyMetadata(false));

        public bool AutoLayout
        {
            get { return (bool)GetValue(AutoLayoutProperty); }
            set { SetValue(AutoLayoutProperty, value); }
        }
    }
}
