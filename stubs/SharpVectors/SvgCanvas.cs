// Stand-in for SharpVectors.Converters.SvgCanvas of the outside library SharpVectors: a Canvas
// that draws the SVG file named by Source with the small renderer beside it.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SharpVectors.Converters
{
    public class SvgCanvas : Canvas
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(Uri), typeof(SvgCanvas), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

        public Uri Source
        {
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        private Drawing Drawing
        {
            get { return SvgRenderer.Load(Source); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            base.MeasureOverride(constraint);
            Drawing drawing = Drawing;
            return drawing == null ? new Size() : new Size(drawing.Bounds.Right, drawing.Bounds.Bottom);
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            Drawing drawing = Drawing;
            if (drawing != null)
            {
                dc.DrawDrawing(drawing);
            }
        }
    }
}
