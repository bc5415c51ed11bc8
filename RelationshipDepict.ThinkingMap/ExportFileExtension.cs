using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 导出导图：把画布连同标题行（标题、发布人、发布时间，定稿时加“定稿”）画成一张图，
    /// 存为 PNG 图片或单页 PDF。
    /// </summary>
    public static class ExportFileExtension
    {
        private const double HeaderHeight = 56;

        public static void ExportImage(OrgChartDiagram diagram, bool isRelease, string fileName, string showName, string showUserName, string showTime)
        {
            var bitmap = Render(diagram, isRelease, showName, showUserName, showTime);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (var stream = File.Create(fileName))
            {
                encoder.Save(stream);
            }
        }

        public static void ExportPDF(FrameworkElement diagram, bool isFinalDoc, string fileName, string title, string author, string createDate)
        {
            var bitmap = Render(diagram, isFinalDoc, title, author, createDate);
            byte[] jpeg;
            using (var ms = new MemoryStream())
            {
                var encoder = new JpegBitmapEncoder { QualityLevel = 90 };
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                encoder.Save(ms);
                jpeg = ms.ToArray();
            }
            WriteImagePdf(fileName, jpeg, bitmap.PixelWidth, bitmap.PixelHeight, title);
        }

        /// <summary>
        /// The diagram as it is shown, under a header band with the given texts.
        /// </summary>
        private static BitmapSource Render(FrameworkElement diagram, bool isFinal, string title, string author, string time)
        {
            double width = Math.Max(1, diagram.ActualWidth);
            double height = Math.Max(1, diagram.ActualHeight);
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, width, height + HeaderHeight));
                var typeface = new Typeface("Microsoft YaHei");
                var titleText = new FormattedText(title ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, 18, Brushes.Black, 1.0);
                dc.DrawText(titleText, new Point(12, 6));
                var infoText = new FormattedText((author ?? string.Empty) + (time ?? string.Empty), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, 12, Brushes.Gray, 1.0);
                dc.DrawText(infoText, new Point(12, 32));
                if (isFinal)
                {
                    var finalText = new FormattedText("定稿", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, 16, Brushes.Red, 1.0);
                    dc.DrawText(finalText, new Point(Math.Max(12, width - finalText.Width - 12), 16));
                }
                dc.DrawRectangle(new VisualBrush(diagram) { Stretch = Stretch.None, AlignmentX = AlignmentX.Left, AlignmentY = AlignmentY.Top }, null, new Rect(0, HeaderHeight, width, height));
            }
            var bitmap = new RenderTargetBitmap((int)Math.Ceiling(width), (int)Math.Ceiling(height + HeaderHeight), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return bitmap;
        }

        /// <summary>
        /// Writes a PDF of one page the size of the image (in points), holding the JPEG image.
        /// </summary>
        private static void WriteImagePdf(string fileName, byte[] jpeg, int width, int height, string title)
        {
            var latin = Encoding.GetEncoding("ISO-8859-1");
            using (var stream = File.Create(fileName))
            {
                var offsets = new long[7];
                Action<string> write = s => { var b = latin.GetBytes(s); stream.Write(b, 0, b.Length); };
                write("%PDF-1.4\n");
                string content = string.Format(CultureInfo.InvariantCulture, "q {0} 0 0 {1} 0 0 cm /Im0 Do Q", width, height);
                // The title goes into the document information as UTF-16 with a byte order mark.
                var titleHex = new StringBuilder("FEFF");
                foreach (char c in title ?? string.Empty)
                {
                    titleHex.Append(((int)c).ToString("X4"));
                }
                string[] objects =
                {
                    "<< /Type /Catalog /Pages 2 0 R >>",
                    "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                    string.Format(CultureInfo.InvariantCulture, "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0} {1}] /Resources << /XObject << /Im0 4 0 R >> >> /Contents 5 0 R >>", width, height),
                    null,
                    string.Format(CultureInfo.InvariantCulture, "<< /Length {0} >>\nstream\n{1}\nendstream", content.Length, content),
                    "<< /Title <" + titleHex + "> >>"
                };
                for (int i = 0; i < objects.Length; i++)
                {
                    offsets[i + 1] = stream.Position;
                    write((i + 1) + " 0 obj\n");
                    if (i == 3)
                    {
                        write(string.Format(CultureInfo.InvariantCulture, "<< /Type /XObject /Subtype /Image /Width {0} /Height {1} /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode /Length {2} >>\nstream\n", width, height, jpeg.Length));
                        stream.Write(jpeg, 0, jpeg.Length);
                        write("\nendstream");
                    }
                    else
                    {
                        write(objects[i]);
                    }
                    write("\nendobj\n");
                }
                long xref = stream.Position;
                write("xref\n0 7\n0000000000 65535 f \n");
                for (int i = 1; i <= 6; i++)
                {
                    write(offsets[i].ToString("D10", CultureInfo.InvariantCulture) + " 00000 n \n");
                }
                write("trailer\n<< /Size 7 /Root 1 0 R /Info 6 0 R >>\nstartxref\n" + xref.ToString(CultureInfo.InvariantCulture) + "\n%%EOF\n");
            }
        }
    }
}
