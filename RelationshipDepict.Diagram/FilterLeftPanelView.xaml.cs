/*
 * User control that exposes a bindable FilterModel through a dependency property. The change
 * callback is empty, so a new value is only stored and read back through the wrapper property.
 */
using System.Windows;
using System.Windows.Controls;
using RelationshipDepict.Diagram.Object;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// Interaction logic for FilterLeftPanelView.xaml
    /// </summary>
    public partial class FilterLeftPanelView : UserControl
    {
        public static readonly DependencyProperty FilterModelSourceProperty =
        DependencyProperty.Register("FilterModelSource", typeof(FilterModel), typeof(FilterLeftPanelView), new PropertyMetadata(null, FilterModelSourceyChanged));

        public FilterLeftPanelView()
        {
            // Tag is set to the control itself before the XAML loads, so anything reading Tag
            // during InitializeComponent already sees the control.
            this.Tag = this;
            InitializeComponent();
        }

        public FilterModel FilterModelSource
        {
            get { return (FilterModel)GetValue(FilterModelSourceProperty); }
            set { SetValue(FilterModelSourceProperty, value); }
        }
        private static void FilterModelSourceyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

    }
}
