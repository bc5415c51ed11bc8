// Stand-in for the text reading of the outside library iTextSharp (iTextSharp.text.pdf,
// iTextSharp.text.pdf.parser and System.util.RectangleJ): PdfReader opens a PDF file with
// PdfPig, and PdfTextExtractor reads a page either in reading order or through a strategy that
// is told of each text chunk as its own text block.
using System;
using iTextSharp.text.pdf.parser;
using iText.PdfPigBridge;

namespace iTextSharp.text.pdf
{
    public class PdfReader : IDisposable
    {
        internal readonly UglyToad.PdfPig.PdfDocument Document;

        public PdfReader(string filename)
        {
            Document = UglyToad.PdfPig.PdfDocument.Open(filename);
        }

        public int NumberOfPages
        {
            get { return Document.NumberOfPages; }
        }

        public void Close()
        {
            Document.Dispose();
        }

        public void Dispose()
        {
            Close();
        }
    }
}

namespace iTextSharp.text.pdf.parser
{
    public interface IRenderListener
    {
        void BeginTextBlock();

        void RenderText(TextRenderInfo renderInfo);

        void EndTextBlock();

        void RenderImage(ImageRenderInfo renderInfo);
    }

    public interface ITextExtractionStrategy : IRenderListener
    {
        string GetResultantText();
    }

    public class ImageRenderInfo
    {
        internal ImageRenderInfo()
        {
        }
    }

    public class LineSegment
    {
        private readonly float x1, y1, x2, y2;

        public LineSegment(float x1, float y1, float x2, float y2)
        {
            this.x1 = x1;
            this.y1 = y1;
            this.x2 = x2;
            this.y2 = y2;
        }

        public System.util.RectangleJ GetBoundingRectange()
        {
            return new System.util.RectangleJ(Math.Min(x1, x2), Math.Min(y1, y2), Math.Abs(x2 - x1), Math.Abs(y2 - y1));
        }
    }

    public class TextRenderInfo
    {
        private readonly TextChunk chunk;

        internal TextRenderInfo(TextChunk chunk)
        {
            this.chunk = chunk;
        }

        public string GetText()
        {
            return chunk.Text;
        }

        public LineSegment GetBaseline()
        {
            return new LineSegment(chunk.StartX, chunk.BaselineY, chunk.EndX, chunk.BaselineY);
        }

        public LineSegment GetAscentLine()
        {
            return new LineSegment(chunk.StartX, chunk.AscentY, chunk.EndX, chunk.AscentY);
        }

        public LineSegment GetDescentLine()
        {
            return new LineSegment(chunk.StartX, chunk.DescentY, chunk.EndX, chunk.DescentY);
        }
    }

    public static class PdfTextExtractor
    {
        /// <summary>The page's text in reading order, lines separated by '\n'. Pages count from 1.</summary>
        public static string GetTextFromPage(PdfReader reader, int pageNumber)
        {
            return PdfTextSource.LocationText(reader.Document.GetPage(pageNumber));
        }

        /// <summary>
        /// Tells the strategy of every text chunk of the page in drawing order, each as its own
        /// text block (BeginTextBlock, RenderText, EndTextBlock), and returns its resulting text.
        /// </summary>
        public static string GetTextFromPage(PdfReader reader, int pageNumber, ITextExtractionStrategy strategy)
        {
            foreach (TextChunk chunk in PdfTextSource.ReadChunks(reader.Document.GetPage(pageNumber)))
            {
                strategy.BeginTextBlock();
                strategy.RenderText(new TextRenderInfo(chunk));
                strategy.EndTextBlock();
            }
            return strategy.GetResultantText();
        }
    }
}

namespace System.util
{
    public class RectangleJ
    {
        public RectangleJ(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public float X { get; set; }

        public float Y { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }
    }
}
