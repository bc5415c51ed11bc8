// Stands in for the pie chart of Telerik UI for WPF (Telerik.Windows.Controls.ChartView: RadPieChart, PieSeries, palettes, legend and label settings): the series lists its data points as "title: value" lines, coloured from the palette.
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Telerik.Windows.Controls.ChartView
{
    public class ChartPalette
    {
        public ChartPalette()
        {
            GlobalEntries = new List<Brush>();
        }

        public string Name { get; set; }

        public List<Brush> GlobalEntries { get; }
    }

    public static class ChartPalettes
    {
        public static ChartPalette Windows8 { get; } = Create("Windows8", "#FF1BA1E2", "#FFA05000", "#FF339933", "#FF8CBF26", "#FFE671B8", "#FFF09609", "#FF00ABA9", "#FFE51400");

        private static ChartPalette Create(string name, params string[] colors)
        {
            var palette = new ChartPalette { Name = name };
            foreach (var color in colors)
            {
                var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
                brush.Freeze();
                palette.GlobalEntries.Add(brush);
            }
            return palette;
        }
    }

    public enum PieChartLabelsDisplayMode
    {
        Value,
        Percent,
        ValueAndPercent,
    }

    public class PieChartSmartLabelsStrategy
    {
        public PieChartLabelsDisplayMode DisplayMode { get; set; }
    }

    public class DataPointLegendSettings
    {
        public string TitleBinding { get; set; }
    }

    public class RadPieChart : ItemsControl
    {
        public static readonly DependencyProperty PaletteProperty =
            DependencyProperty.Register("Palette", typeof(ChartPalette), typeof(RadPieChart), new PropertyMetadata(null));

        public ChartPalette Palette
        {
            get { return (ChartPalette)GetValue(PaletteProperty); }
            set { SetValue(PaletteProperty, value); }
        }

        public PieChartSmartLabelsStrategy SmartLabelsStrategy { get; set; }
    }

    /// <summary>Lists each data point as "title: value" (or the value alone when no legend title is bound).</summary>
    public class PieSeries : ItemsControl
    {
        public string ValueBinding { get; set; }

        public bool ShowLabels { get; set; }

        public DataPointLegendSettings LegendSettings { get; set; }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TextBlock();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return false;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            var text = (TextBlock)element;
            var value = Read(item, ValueBinding);
            var title = LegendSettings == null ? null : Read(item, LegendSettings.TitleBinding);
            text.Text = title == null ? string.Format(CultureInfo.CurrentCulture, "{0}", value) : string.Format(CultureInfo.CurrentCulture, "{0}: {1}", title, value);
            var chart = ItemsControl.ItemsControlFromItemContainer(this) as RadPieChart ?? Parent as RadPieChart;
            var palette = chart == null ? null : chart.Palette;
            if (palette != null && palette.GlobalEntries.Count > 0)
            {
                text.Foreground = palette.GlobalEntries[Items.IndexOf(item) % palette.GlobalEntries.Count];
            }
        }

        private static object Read(object item, string path)
        {
            if (item == null || string.IsNullOrEmpty(path))
            {
                return null;
            }
            var property = TypeDescriptor.GetProperties(item)[path];
            return property == null ? null : property.GetValue(item);
        }
    }
}
