/*
 * Highlights configured keywords in the visible text boxes, matching case-sensitively but
 * tolerating punctuation around a word. It follows the same per-pass cycle as the detail layer:
 * extend open items, start new ones, close them, then draw them. Open items are closed whenever
 * hasMultiLine reports a break between consecutive boxes. FlushBoxes shades whole boxes and trims
 * the punctuation that ExtractSymbol finds around the keyword. The file also defines
 * HighLightItemIndex, the span record the detail layer uses.
 */
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.UI.Layers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// 高亮显示当前段词语的Layer层.
    /// </summary>
    public class HighlightCurrentWordLayer : HighlightLayerBase
    {
        #region Fields

        /// <summary>
        /// Every entry is one character, which matches the one-character Substring trims that strip
        /// them. The two lists differ: only suffixs has ’ and the comma, and only prefixs has ‘.
        /// </summary>
        protected static readonly string[] prefixs = new string[]{ ".", ":", "(", ")", "\"", "“", "”", "'", "‘"};
        protected static readonly string[] suffixs = new string[]{ ".", ":", "(", ")", "\"", "“", "”", "'", "’", ","};

        #endregion

        #region Methods

        /// <summary>
        /// 随UI改变而变化的Layer层.
        /// </summary>
        /// <param name="context"></param>
        public override void UpdateUIViewPortOverride(UILayerUpdateContext context)
        {
            this.LastUpdateContext = context;
            // Unlike the detail layer, a bad keyword or colour setup returns without clearing
            // anything already drawn.
            if (KeyWords == null || KeyWordsColors == null || KeyWords.Length == 0 || KeyWordsColors.Length == 0
                || (KeyWordsColors.Length != KeyWords.Length))
            {
                return;
            }
            if (this.HighLightWordList != null && this.HighLightWordList.Count > 0) this.HighLightWordList.Clear();
            
            SpanLayoutBox slbPre = null;
            foreach (var item in context.GetVisibleTextLayoutBoxes())
            {
                if (slbPre == null)
                    ValidateKeyWords(item);
                else
                {
                    // When hasMultiLine reports true for the previous and current box, open items
                    // are closed before the new box can extend them.
                    if (hasMultiLine(slbPre, item))
                    {
                        this.LayoutBoxEnding();
                    }
                    ReCheckHighLightWordItem(item);
                    ValidateKeyWords(item);
                }
                slbPre = item;
            }
            this.LayoutBoxEnding();
            this.FlushBoxes();
            if (this.HighLightWordList != null && this.HighLightWordList.Count > 0) this.HighLightWordList.Clear();
        }
        private void LayoutBoxEnding()
        {
            if (this.HighLightWordList == null || this.HighLightWordList.Count == 0) return;

            foreach (var item in this.HighLightWordList.Where(e => !e.isEnd && !e.isDelete))
            {
                item.isEnd = true;
                if (KeyWordEqual(item.KeyWord, item.CurrentWord))
                {
                    item.isDelete = true;
                }
                else
                {
                    item.isDelete = false;
                }
            }
        }
        private void ReCheckHighLightWordItem(SpanLayoutBox layoutBox)
        {
            if (this.HighLightWordList == null || this.HighLightWordList.Count == 0) return;
            List<HighLightWordItem> items = this.HighLightWordList.Where(e => !e.isEnd).ToList();
            if (items != null && items.Count > 0)
            {
                items.ForEach(item =>
                {
                    ComparHighLightWordItem(item, layoutBox);
                });
            }
        }
        /// <summary>
        /// An item stays open while the gathered text still passes KeyWordFastIndexOf, and is ended
        /// and deleted as soon as it does not.
        /// </summary>
        private bool ComparHighLightWordItem(HighLightWordItem item, SpanLayoutBox layoutBox)
        {
            item.BoxList.Add(layoutBox);
            item.CurrentWord = item.CurrentWord + layoutBox.Text;
            if (KeyWordEqual(item.KeyWord, item.CurrentWord))
            {
                item.isEnd = true;
                return true;
            }
            else if (!KeyWordFastIndexOf(item.KeyWord, item.CurrentWord))
            {
                item.isEnd = true;
                item.isDelete = true;
                return false;
            }
            return true;
        }

        private void ValidateKeyWords(SpanLayoutBox layoutBox)
        {
            // The lookup is case-sensitive, so exact duplicate keywords all map to the first
            // index.
            List<string> keyWordList = this.KeyWords.ToList();
            List<int> excatIndexs = this.KeyWords.Where(e => KeyWordEqual(e, layoutBox.Text)).Select(e => keyWordList.IndexOf(e)).ToList();
            if (excatIndexs.Count() > 0)
            {
                excatIndexs.ForEach(idx =>
                {
                    AddHighLightWordItem(idx, layoutBox, true);
                });
            }
            List<int> multiLineIndexs = this.KeyWords.Where(e => KeyWordFastIndexOf(e, layoutBox.Text)).Select(e => keyWordList.IndexOf(e)).ToList();
            if (multiLineIndexs.Count() > 0)
            {
                multiLineIndexs.ForEach(idx =>
                {
                    AddHighLightWordItem(idx, layoutBox);
                });
            }
        }

        /// <summary>
        /// Peels one punctuation character at a time and recurses. For keyword "word" and text
        /// "(word).", stripping "(" gives "word).", stripping "." gives "word)", and stripping ")"
        /// gives "word", so the result is true. A leading symbol is always removed before any
        /// trailing one.
        /// </summary>
        protected bool KeyWordEqual(string keyWord, string text)
        {
            if (keyWord == text) return true;

            bool isPrefix = false;
            bool isSuffix = false;
            foreach (string item in prefixs)
            {
                if (isPrefix = text.IndexOf(item) == 0) break;
            }
            if (isPrefix) //除去前缀，再进行比较判断.
            {
                string str = text.Substring(1);
                if (str == keyWord) return true;
                if (String.IsNullOrEmpty(str)) return false;
                return KeyWordEqual(keyWord, str);
            }
            foreach (var item in suffixs)
            {
                // The > -1 test matters for empty text, where LastIndexOf gives -1 and Length - 1
                // is also -1.
                bool tempSfx = text.LastIndexOf(item) > -1 && text.LastIndexOf(item) == text.Length - 1;
                if (isSuffix = tempSfx) break;
            }
            if (isSuffix) //除去后缀，再进行比较判断.
            {
                string str = text.Substring(0, text.Length - 1);
                if (str == keyWord) return true;
                if (String.IsNullOrEmpty(str)) return false;
                return KeyWordEqual(keyWord, str);
            }
            return false;
        }

        /// <summary>
        /// Returns true when FastIndexOf gives 0. Otherwise a leading prefix symbol is dropped and
        /// the check recurses on the shorter text, until no prefix remains or the text runs out.
        /// </summary>
        protected bool KeyWordFastIndexOf(string keyWord, string text)
        {
            if (FastIndexOf(keyWord, text) == 0) return true;

            bool isPrefix = false;
            foreach (var item in prefixs)
            {
                if (isPrefix = text.IndexOf(item) == 0) break;
            }
            if (isPrefix) //除去前缀，再进行比较判断.
            {
                string str = text.Substring(1);
                if (FastIndexOf(keyWord, text) == 0) return true;
                if (String.IsNullOrEmpty(str)) return false;
                return KeyWordFastIndexOf(keyWord, str);
            }
            return false;
        }

        public void FlushBoxes()
        {
            IEnumerable<HighLightWordItem> items = null;
            if (this.HighLightWordList != null)
                items = this.HighLightWordList.Where(e => !e.isDelete && e.isEnd);

            if (items != null)
            {
                foreach (var item in items)
                {
                    // Unlike the detail layer, this containment test is case-sensitive.
                    if (item.CurrentWord.IndexOf(item.KeyWord) != -1)
                    {
                        ExtractSymbol(item);
                        int index = 0;
                        foreach (var slb in item.BoxList)
                        {
                            // A last box holding nothing but the trailing punctuation is left
                            // unshaded.
                            if(index == item.BoxList.Count-1 && slb.Text == item.TrailSymbol) break;
                            RectangleF rect = new RectangleF();
                            // Each box is widened by one unit on each side, then the first and
                            // last boxes are narrowed by the measured width of the punctuation
                            // outside the keyword.
                            rect.X = slb.ControlBoundingRectangle.Left - 1;
                            rect.Width = slb.ControlBoundingRectangle.Right - rect.X + 1;
                            rect.Y = slb.ControlBoundingRectangle.Top;
                            rect.Height = slb.ControlBoundingRectangle.Bottom - rect.Y;
                            if (index == 0 && !string.IsNullOrEmpty(item.BeforeSymbol))
                            {
                                float tempWd = GetStringWidth(item.BeforeSymbol, slb.AssociatedSpan);
                                rect.X += tempWd;
                                rect.X += 1;
                                rect.Width -= tempWd;
                                rect.Width -= 2;
                            }
                            if (index == item.BoxList.Count - 1 && !string.IsNullOrEmpty(item.TrailSymbol))
                            {
                                rect.Width -= GetStringWidth(item.TrailSymbol, slb.AssociatedSpan);
                                rect.Width -= 1;
                            }
                            AddRectangle(rect, item.color);
                            index++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits the gathered text on the keyword. With exactly one occurrence, the parts before
        /// and after become the symbols; for example, "(word)." gives "(" and ").". With more
        /// occurrences, both symbols are left as they were.
        /// </summary>
        protected void ExtractSymbol(HighLightWordItem item)
        {
            string[] texts = item.CurrentWord.Split(new string[] { item.KeyWord }, StringSplitOptions.None);
            if (texts.Length == 2)
            {
                item.BeforeSymbol = texts[0];
                item.TrailSymbol = texts[1];
            }
            if (texts.Length == 1)
            {
                if (FastIndexOf(item.CurrentWord, item.KeyWord) == 0) 
                    item.BeforeSymbol = texts[0];
                else item.TrailSymbol = texts[0];
            }
        }

        #endregion
    }
    /// <summary>
    /// Describes one span of an item's joined text from textStartIdx up to textEndIdx.
    /// LayoutStartIdx is where LayoutBox's text begins in that joined text, and isKeyWord separates
    /// keyword spans from the text between them.
    /// </summary>
    public class HighLightItemIndex
    {
        public string text { get; set; }
        public SpanLayoutBox LayoutBox { get; set; }
        public int LayoutStartIdx { get; set; }
        public int textStartIdx { get; set; }
        public int textEndIdx { get; set; }
        public bool isKeyWord { get; set; }
    }
} 
