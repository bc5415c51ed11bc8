/*
 * A RadioButton with a ButtonVerticalAlignment dependency property, which defaults to Center, for
 * its markup to bind to.
 */
using System.Windows;
using System.Windows.Controls;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// VRadioButton.xaml 的交互逻辑
    /// </summary>
    public partial class VRadioButton : RadioButton
    {
        public VRadioButton()
        {
            InitializeComponent();
        }

        public VerticalAlignment ButtonVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(ButtonVerticalAlignmentProperty); }
            set { SetValue(ButtonVerticalAlignmentProperty, value); }
        }

        public static readonly DependencyProperty ButtonVerticalAlignmentProperty =
            DependencyProperty.Register("ButtonVerticalAlignment", typeof(VerticalAlignment), typeof(VRadioButton), new PropertyMetadata(VerticalAlignment.Center));
    }
}
