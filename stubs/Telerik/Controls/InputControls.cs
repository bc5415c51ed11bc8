// Stands in for input controls of Telerik UI for WPF (RadNumericUpDown, RadMaskedTextInput, RadComboBox, RadRibbonComboBox, RadBreadcrumb, RadToggleButton, RadProgressBar): the nearest WPF controls with the members the program uses.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls
{
    public class RadNumericUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double?), typeof(RadNumericUpDown), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => { if (!Equals(((RadNumericUpDown)d).TextValue(), e.NewValue)) ((TextBox)d).Text = System.Convert.ToString(e.NewValue); }));

        public RadNumericUpDown()
        {
            TextChanged += (s, e) => Value = TextValue();
        }

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private double? TextValue()
        {
            double value;
            return double.TryParse(Text, out value) ? value : (double?)null;
        }
    }

    public class RadMaskedTextInput : TextBox
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(RadMaskedTextInput), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((TextBox)d).Text = (string)e.NewValue));

        public RadMaskedTextInput()
        {
            TextChanged += (s, e) => Value = Text;
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string Mask { get; set; }
    }

    public class RadComboBox : ComboBox
    {
    }

    public class RadToggleButton : ToggleButton
    {
    }

    /// <summary>Shows the current item's path as editable text.</summary>
    public class RadBreadcrumb : ComboBox
    {
        public static readonly DependencyProperty CurrentItemProperty =
            DependencyProperty.Register("CurrentItem", typeof(object), typeof(RadBreadcrumb), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((RadBreadcrumb)d).SelectedItem = e.NewValue));

        public RadBreadcrumb()
        {
            SelectionChanged += (s, e) => CurrentItem = SelectedItem;
        }

        public object CurrentItem
        {
            get { return GetValue(CurrentItemProperty); }
            set { SetValue(CurrentItemProperty, value); }
        }

        public string HeaderMemberPath
        {
            get { return DisplayMemberPath; }
            set { DisplayMemberPath = value; }
        }

        public string HierarchicalItemsSource { get; set; }

        public string HierarchicalMemberPath { get; set; }

        public string ImagePath { get; set; }

        public string TextModePath { get; set; }
    }
}

namespace Telerik.Windows.Controls.RibbonView
{
    using System.Windows.Controls;

    public class RadRibbonComboBox : ComboBox
    {
    }
}

namespace Telerik.Windows.Controls
{
    using System.Windows.Controls;

    // Stands in for Telerik.Windows.Controls.RadProgressBar (Telerik UI for WPF): a WPF ProgressBar.
    public class RadProgressBar : ProgressBar
    {
    }
}
