// Stand-in for the SVG reading of the outside library SharpVectors: a small renderer that turns
// the shapes of an SVG file (path, rect, circle, ellipse, line, polyline, polygon, nested g with
// fill, stroke, opacity and translate/scale/matrix transforms) into a WPF Drawing. Gradients,
// text, filters and CSS classes are not drawn.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

namespace SharpVectors.Converters
{
    internal static class SvgRenderer
    {
        public static Drawing Load(Uri source)
        {
            if (source == null)
            {
                return null;
            }
            Stream stream = OpenStream(source);
            if (stream == null)
            {
                return null;
            }
            using (stream)
            {
                XDocument doc = XDocument.Load(stream);
                var group = new DrawingGroup();
                RenderChildren(doc.Root, group, new Style());
                group.Freeze();
                return group;
            }
        }

        private static Stream OpenStream(Uri source)
        {
            if (source.IsAbsoluteUri && source.IsFile)
            {
                return File.Exists(source.LocalPath) ? File.OpenRead(source.LocalPath) : null;
            }
            var info = Application.GetResourceStream(source);
            return info?.Stream;
        }

        private sealed class Style
        {
            public string Fill = "black";
            public string Stroke = "none";
            public double StrokeWidth = 1;
            public double Opacity = 1;
            public double FillOpacity = 1;
            public double StrokeOpacity = 1;
            public FillRule FillRule = FillRule.Nonzero;

            public Style Copy()
            {
                return (Style)MemberwiseClone();
            }
        }

        private static void RenderChildren(XElement parent, DrawingGroup target, Style inherited)
        {
            foreach (XElement element in parent.Elements())
            {
                Render(element, target, inherited);
            }
        }

        private static void Render(XElement element, DrawingGroup target, Style inherited)
        {
            string name = element.Name.LocalName;
            if (name == "defs" || name == "title" || name == "desc" || name == "style" || name == "metadata")
            {
                return;
            }
            Style style = ReadStyle(element, inherited);
            if (name == "g" || name == "svg" || name == "a")
            {
                var group = new DrawingGroup { Transform = ReadTransform(element), Opacity = style.Opacity };
                var childStyle = style.Copy();
                childStyle.Opacity = 1;
                RenderChildren(element, group, childStyle);
                target.Children.Add(group);
                return;
            }
            Geometry geometry = ReadGeometry(element, name, style);
            if (geometry == null)
            {
                return;
            }
            Transform transform = ReadTransform(element);
            if (transform != null)
            {
                geometry.Transform = transform;
            }
            Brush fill = name == "line" || name == "polyline" && style.Fill == "black" ? null : ReadBrush(style.Fill, style.FillOpacity);
            Brush strokeBrush = ReadBrush(style.Stroke, style.StrokeOpacity);
            Pen pen = strokeBrush == null ? null : new Pen(strokeBrush, style.StrokeWidth);
            var drawing = new GeometryDrawing(fill, pen, geometry);
            if (style.Opacity < 1)
            {
                var group = new DrawingGroup { Opacity = style.Opacity };
                group.Children.Add(drawing);
                target.Children.Add(group);
            }
            else
            {
                target.Children.Add(drawing);
            }
        }

        private static Geometry ReadGeometry(XElement e, string name, Style style)
        {
            switch (name)
            {
                case "path":
                    string d = (string)e.Attribute("d");
                    if (string.IsNullOrWhiteSpace(d))
                    {
                        return null;
                    }
                    var path = PathGeometry.CreateFromGeometry(Geometry.Parse(d));
                    path.FillRule = style.FillRule;
                    return path;
                case "rect":
                    double rx = Num(e, "rx"), ry = Num(e, "ry");
                    if (rx == 0) rx = ry;
                    if (ry == 0) ry = rx;
                    return new RectangleGeometry(new Rect(Num(e, "x"), Num(e, "y"), Num(e, "width"), Num(e, "height")), rx, ry);
                case "circle":
                    return new EllipseGeometry(new Point(Num(e, "cx"), Num(e, "cy")), Num(e, "r"), Num(e, "r"));
                case "ellipse":
                    return new EllipseGeometry(new Point(Num(e, "cx"), Num(e, "cy")), Num(e, "rx"), Num(e, "ry"));
                case "line":
                    return new LineGeometry(new Point(Num(e, "x1"), Num(e, "y1")), new Point(Num(e, "x2"), Num(e, "y2")));
                case "polyline":
                case "polygon":
                    double[] values = Numbers((string)e.Attribute("points"));
                    if (values.Length < 4)
                    {
                        return null;
                    }
                    var figure = new PathFigure { StartPoint = new Point(values[0], values[1]), IsClosed = name == "polygon" };
                    for (int i = 2; i + 1 < values.Length; i += 2)
                    {
                        figure.Segments.Add(new LineSegment(new Point(values[i], values[i + 1]), true));
                    }
                    var geometry = new PathGeometry { FillRule = style.FillRule };
                    geometry.Figures.Add(figure);
                    return geometry;
                default:
                    return null;
            }
        }

        private static Style ReadStyle(XElement e, Style inherited)
        {
            Style style = inherited.Copy();
            foreach (var attribute in e.Attributes())
            {
                Apply(style, attribute.Name.LocalName, attribute.Value);
            }
            string css = (string)e.Attribute("style");
            if (!string.IsNullOrEmpty(css))
            {
                foreach (string part in css.Split(';'))
                {
                    int colon = part.IndexOf(':');
                    if (colon > 0)
                    {
                        Apply(style, part.Substring(0, colon).Trim(), part.Substring(colon + 1).Trim());
                    }
                }
            }
            return style;
        }

        private static void Apply(Style style, string name, string value)
        {
            switch (name)
            {
                case "fill": style.Fill = value; break;
                case "stroke": style.Stroke = value; break;
                case "stroke-width": style.StrokeWidth = Parse(value, 1); break;
                case "opacity": style.Opacity = Parse(value, 1); break;
                case "fill-opacity": style.FillOpacity = Parse(value, 1); break;
                case "stroke-opacity": style.StrokeOpacity = Parse(value, 1); break;
                case "fill-rule": style.FillRule = value == "evenodd" ? FillRule.EvenOdd : FillRule.Nonzero; break;
            }
        }

        private static Brush ReadBrush(string value, double opacity)
        {
            if (string.IsNullOrWhiteSpace(value) || value == "none" || value.StartsWith("url(", StringComparison.Ordinal))
            {
                return null;
            }
            try
            {
                Color color;
                if (value.StartsWith("rgb(", StringComparison.OrdinalIgnoreCase))
                {
                    double[] rgb = Numbers(value.Substring(4).TrimEnd(')'));
                    color = Color.FromRgb((byte)rgb[0], (byte)rgb[1], (byte)rgb[2]);
                }
                else if (value.Length == 4 && value[0] == '#')
                {
                    color = (Color)ColorConverter.ConvertFromString("#" + value[1] + value[1] + value[2] + value[2] + value[3] + value[3]);
                }
                else
                {
                    color = (Color)ColorConverter.ConvertFromString(value);
                }
                var brush = new SolidColorBrush(color) { Opacity = opacity };
                brush.Freeze();
                return brush;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private static Transform ReadTransform(XElement e)
        {
            string value = (string)e.Attribute("transform");
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }
            var group = new TransformGroup();
            foreach (string part in value.Split(new[] { ')' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int open = part.IndexOf('(');
                if (open < 0)
                {
                    continue;
                }
                string kind = part.Substring(0, open).Trim(' ', ',');
                double[] v = Numbers(part.Substring(open + 1));
                Transform t = null;
                switch (kind)
                {
                    case "translate": t = new TranslateTransform(v.ElementAtOrDefault(0), v.ElementAtOrDefault(1)); break;
                    case "scale": t = new ScaleTransform(v.ElementAtOrDefault(0), v.Length > 1 ? v[1] : v.ElementAtOrDefault(0)); break;
                    case "rotate": t = v.Length >= 3 ? new RotateTransform(v[0], v[1], v[2]) : new RotateTransform(v.ElementAtOrDefault(0)); break;
                    case "matrix": if (v.Length == 6) t = new MatrixTransform(v[0], v[1], v[2], v[3], v[4], v[5]); break;
                }
                if (t != null)
                {
                    // SVG applies the listed transforms right to left.
                    group.Children.Insert(0, t);
                }
            }
            return group;
        }

        private static double Num(XElement e, string name)
        {
            return Parse((string)e.Attribute(name), 0);
        }

        private static double Parse(string value, double fallback)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return fallback;
            }
            value = value.Trim();
            if (value.EndsWith("px", StringComparison.Ordinal))
            {
                value = value.Substring(0, value.Length - 2);
            }
            double result;
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : fallback;
        }

        private static double[] Numbers(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return new double[0];
            }
            return text.Split(new[] { ' ', ',', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => Parse(s, 0)).ToArray();
        }
    }
}
