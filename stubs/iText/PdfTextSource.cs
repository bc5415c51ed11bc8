// Part of the stand-in for the outside PDF libraries itext7 and iTextSharp: reads the text of a
// PDF page with PdfPig and hands it out as the text chunks those libraries report, one chunk per
// text-showing operation of the page, with its baseline, ascent and descent lines in PDF user
// space (origin at the bottom left).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.PdfFonts;

namespace iText.PdfPigBridge
{
    internal sealed class TextChunk
    {
        public string Text;
        public float StartX;
        public float EndX;
        public float BaselineY;
        public float AscentY;
        public float DescentY;
        public float CharWidth;
    }

    internal static class PdfTextSource
    {
        public static List<TextChunk> ReadChunks(Page page)
        {
            var chunks = new List<TextChunk>();
            var current = new List<Letter>();
            foreach (Letter letter in page.Letters)
            {
                if (current.Count > 0 && current[0].TextSequence != letter.TextSequence)
                {
                    chunks.Add(ToChunk(current));
                    current = new List<Letter>();
                }
                current.Add(letter);
            }
            if (current.Count > 0)
            {
                chunks.Add(ToChunk(current));
            }
            return chunks;
        }

        private static TextChunk ToChunk(List<Letter> letters)
        {
            Letter first = letters[0];
            Letter last = letters[letters.Count - 1];
            double size = first.PointSize > 0 ? first.PointSize : first.FontSize;
            double ascent = 0.8 * size;
            double descent = -0.2 * size;
            IFont font = first.GetFont();
            if (font != null)
            {
                ascent = Scale(font.GetAscent(), size, ascent);
                descent = Scale(font.GetDescent(), size, descent);
            }
            double baseline = first.StartBaseLine.Y;
            var text = new StringBuilder();
            foreach (Letter letter in letters)
            {
                text.Append(letter.Value);
            }
            float startX = (float)first.StartBaseLine.X;
            float endX = (float)last.EndBaseLine.X;
            return new TextChunk
            {
                Text = text.ToString(),
                StartX = startX,
                EndX = endX,
                BaselineY = (float)baseline,
                AscentY = (float)(baseline + ascent),
                DescentY = (float)(baseline + descent),
                CharWidth = letters.Count == 0 ? 0 : Math.Abs(endX - startX) / letters.Count
            };
        }

        // The font's ascent and descent come either as a fraction of the font size or in
        // thousandths of it; a missing value keeps the fallback.
        private static double Scale(double value, double size, double fallback)
        {
            if (value == 0 || double.IsNaN(value))
            {
                return fallback;
            }
            return Math.Abs(value) <= 2 ? value * size : value * size / 1000.0;
        }

        /// <summary>
        /// The page text in reading order: chunks on one baseline (within half a line) form a
        /// line, lines run top to bottom, chunks left to right, a space where a gap lies between
        /// two chunks.
        /// </summary>
        public static string LocationText(Page page)
        {
            var lines = new List<List<TextChunk>>();
            foreach (TextChunk chunk in ReadChunks(page).OrderByDescending(c => c.BaselineY).ThenBy(c => c.StartX))
            {
                List<TextChunk> line = lines.LastOrDefault();
                float tolerance = Math.Max(1f, (chunk.AscentY - chunk.DescentY) / 2);
                if (line == null || Math.Abs(line[0].BaselineY - chunk.BaselineY) > tolerance)
                {
                    line = new List<TextChunk>();
                    lines.Add(line);
                }
                line.Add(chunk);
            }
            var result = new StringBuilder();
            foreach (List<TextChunk> line in lines)
            {
                if (result.Length > 0)
                {
                    result.Append('\n');
                }
                TextChunk previous = null;
                foreach (TextChunk chunk in line.OrderBy(c => c.StartX))
                {
                    if (previous != null && chunk.StartX - previous.EndX > Math.Max(previous.CharWidth, chunk.CharWidth) / 2
                        && !previous.Text.EndsWith(" ", StringComparison.Ordinal) && !chunk.Text.StartsWith(" ", StringComparison.Ordinal))
                    {
                        result.Append(' ');
                    }
                    result.Append(chunk.Text);
                    previous = chunk;
                }
            }
            return result.ToString();
        }
    }
}
