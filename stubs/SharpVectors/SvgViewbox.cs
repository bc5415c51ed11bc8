// Stand-in for SharpVectors.Converters.SvgViewbox of the outside library SharpVectors: a Viewbox
// that shows the SVG file named by Source, drawn by the small renderer beside it.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SharpVectors.Converters
{
    public class SvgViewbox : Viewbox
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(Uri), typeof(SvgViewbox), new PropertyMetadata(null, OnSourceChanged));

        public Uri Source
        {
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (SvgViewbox)d;
            Drawing drawing = SvgRenderer.Load(e.NewValue as Uri);
            box.Child = drawing == null ? null : new Image { Source = new DrawingImage(drawing) };
        }
    }
}
