// Stand-in for the text reading of the outside library itext7 (iText.Kernel.Pdf,
// iText.Kernel.Geom, iText.Kernel.Pdf.Canvas.Parser and its Data and Listener namespaces):
// a PdfDocument opened on a PdfReader gives pages, and PdfTextExtractor hands each text chunk
// of a page, read by PdfPig, to a listener as a RENDER_TEXT event.
using System;
using System.Collections.Generic;
using iText.Kernel.Geom;
using iText.Kernel.Pdf.Canvas.Parser;
using iText.Kernel.Pdf.Canvas.Parser.Data;
using iText.Kernel.Pdf.Canvas.Parser.Listener;
using iText.PdfPigBridge;

namespace iText.Kernel.Pdf
{
    public class PdfReader : IDisposable
    {
        /// <summary>
        /// Only keeps the file name, and the file is opened when a PdfDocument is made from this
        /// reader; iText's PdfReader opens the file in its constructor, so there a missing file
        /// fails here.
        /// </summary>
        public PdfReader(string filename)
        {
            FileName = filename;
        }

        internal string FileName { get; }

        /// <summary>
        /// Empty in this stub, since the reader holds nothing open; iText's Close releases the file
        /// the reader opened.
        /// </summary>
        public void Close()
        {
        }

        public void Dispose()
        {
            Close();
        }
    }

    public class PdfDocument : IDisposable
    {
        private readonly UglyToad.PdfPig.PdfDocument document;

        public PdfDocument(PdfReader reader)
        {
            document = UglyToad.PdfPig.PdfDocument.Open(reader.FileName);
        }

        public int GetNumberOfPages()
        {
            return document.NumberOfPages;
        }

        /// <summary>The page of that number, counted from 1.</summary>
        public PdfPage GetPage(int pageNum)
        {
            return new PdfPage(document.GetPage(pageNum));
        }

        public void Close()
        {
            document.Dispose();
        }

        public void Dispose()
        {
            Close();
        }
    }

    public class PdfPage
    {
        internal PdfPage(UglyToad.PdfPig.Content.Page page)
        {
            Page = page;
        }

        internal UglyToad.PdfPig.Content.Page Page { get; }
    }
}

namespace iText.Kernel.Geom
{
    public class Rectangle
    {
        private readonly float x;
        private readonly float y;
        private readonly float width;
        private readonly float height;

        public Rectangle(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float GetX() { return x; }

        public float GetY() { return y; }

        public float GetWidth() { return width; }

        public float GetHeight() { return height; }

        public float GetLeft() { return x; }

        public float GetRight() { return x + width; }

        public float GetBottom() { return y; }

        public float GetTop() { return y + height; }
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

        public Rectangle GetBoundingRectangle()
        {
            return new Rectangle(Math.Min(x1, x2), Math.Min(y1, y2), Math.Abs(x2 - x1), Math.Abs(y2 - y1));
        }
    }
}

namespace iText.Kernel.Pdf.Canvas.Parser
{
    public enum EventType
    {
        BEGIN_TEXT,
        RENDER_TEXT,
        END_TEXT,
        RENDER_IMAGE,
        RENDER_PATH,
        CLIP_PATH_CHANGED
    }

    public static class PdfTextExtractor
    {
        /// <summary>
        /// Hands every text chunk of the page, in the page's drawing order, to the strategy as a
        /// RENDER_TEXT event (when it asks for that event) and returns its resulting text.
        /// </summary>
        public static string GetTextFromPage(iText.Kernel.Pdf.PdfPage page, ITextExtractionStrategy strategy)
        {
            // Only RENDER_TEXT is ever sent here, while iText's parser also sends BEGIN_TEXT,
            // END_TEXT and the image, path and clip events to a listener that asks for them.
            ICollection<EventType> supported = strategy.GetSupportedEvents();
            if (supported == null || supported.Contains(EventType.RENDER_TEXT))
            {
                foreach (TextChunk chunk in PdfTextSource.ReadChunks(page.Page))
                {
                    strategy.EventOccurred(new TextRenderInfo(chunk), EventType.RENDER_TEXT);
                }
            }
            return strategy.GetResultantText();
        }
    }
}

namespace iText.Kernel.Pdf.Canvas.Parser.Data
{
    public interface IEventData
    {
    }

    public class TextRenderInfo : IEventData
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
}

namespace iText.Kernel.Pdf.Canvas.Parser.Listener
{
    public interface IEventListener
    {
        void EventOccurred(IEventData data, EventType type);

        ICollection<EventType> GetSupportedEvents();
    }

    public interface ITextExtractionStrategy : IEventListener
    {
        string GetResultantText();
    }
}
