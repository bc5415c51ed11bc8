/*
 * Draws highlight rectangles over case-insensitive matches of the configured keywords in the
 * visible layout, including keywords that run across several span boxes. UpdateUIViewPortOverride
 * walks the visible span boxes in order. For each box after the first, ReCheckHighLightWordItem
 * first extends the open items with that box's text, and then ValidateKeyWords opens new items for
 * keywords the box matches or begins. LayoutBoxEnding closes the open items at an inLine box and
 * after the last box. FlushBoxes then draws each item that is ended and not deleted, in one of two
 * ways: CutRectangle for a single box, or the ComputeItemIndex, FillItemIndex and
 * FlushHighLightItemIndex chain for several boxes. HighLightWordList is shared state that is
 * cleared before and after each pass.
 */
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.UI.Layers;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Linq;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// 高亮显示当前段词语的Layer层(详细查看).
    /// </summary>
    public class HighlightCurrentDetailLayer : HighlightLayerBase
    {
        #region Methods

        /// <summary>
        /// 随UI改变而变化的Layer层(详细查看).
        /// </summary>
        /// <param name="context"></param>
        public override void UpdateUIViewPortOverride(UILayerUpdateContext context)
        {
            this.LastUpdateContext = context;
            // The keyword and colour arrays must both be non-empty and the same length; otherwise
            // base.Clear is called and nothing is drawn.
            if (KeyWords == null || KeyWordsColors == null || KeyWords.Length == 0 || KeyWordsColors.Length == 0
                || (KeyWordsColors.Length != KeyWords.Length))
            {
                base.Clear();
                return;
            }
            // Drops items left from an earlier pass so they are neither extended nor redrawn.
            if (this.HighLightWordList != null && this.HighLightWordList.Count > 0) this.HighLightWordList.Clear();

            // slbPre only marks whether a span box has been seen yet, because the first box has no
            // open items to extend.
            SpanLayoutBox slbPre = null;
            foreach (LayoutBox item in context.GetVisibleLayoutBoxes())
            {
                if (item is SpanLayoutBox)
                {
                    SpanLayoutBox slb = item as SpanLayoutBox;
                    if (slbPre == null)
                        ValidateKeyWords(slb);
                    else
                    {
                        // A box whose text equals inLine closes every open item, so a keyword
                        // never continues past that marker.
                        if (slb.Text == inLine)
                        {
                            this.LayoutBoxEnding();
                        }
                        // Open items are extended before new ones are started, so a box is never
                        // appended to an item it has just opened.
                        ReCheckHighLightWordItem(slb);
                        ValidateKeyWords(slb);
                    }
                    slbPre = slb;
                }
            }
            this.LayoutBoxEnding();
            this.FlushBoxes();
            if (this.HighLightWordList != null && this.HighLightWordList.Count > 0) this.HighLightWordList.Clear();
        }
        /// <summary>
        /// Closes every open, undeleted item. An item whose gathered text equals its keyword
        /// exactly is flagged deleted, and any other item is kept for drawing.
        /// </summary>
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
        /// Appends the box and its text to the item, then picks one of four outcomes. An exact
        /// match ends the item. An item that still looks like a keyword in progress stays open. An
        /// item whose text contains the keyword ends. Anything else ends and is deleted. Callers
        /// ignore the return value.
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
            else if (!KeyWordPartialInclue(item))
            {
                if (KeyWordInclue(item.KeyWord, item.CurrentWord))
                {
                    int classNumber = 0;
                    //查找到，高亮，结束
                    int keywordCount = ComputeKeywordCount(item.KeyWord, item.CurrentWord);
                    // An occurrence that straddles a box boundary appears in the joined count but
                    // in no box's own count. For keyword "ab" and boxes "xa","b", the joined count
                    // is 1 and the box sum is 0, so the item is kept. Boxes "ab","c" give 1 and 1,
                    // so the item is deleted.
                    item.BoxList.ForEach(e => classNumber += ComputeKeywordCount(item.KeyWord, e.Text));
                    item.isDelete = keywordCount == classNumber;
                    item.isEnd = true;
                    return true;
                }
                else
                {
                    //无法查找到，no高亮，结束
                    item.isEnd = true;
                    item.isDelete = true;
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Runs two passes over the keywords. The first adds items flagged true for keywords equal
        /// to or contained in the box text. The second adds unflagged items where FastIndexOf is
        /// non-negative or the box text ends with the start of the keyword.
        /// </summary>
        private void ValidateKeyWords(SpanLayoutBox layoutBox)
        {
            // Indexes come from a lowercase lookup, so keywords differing only in case all map to
            // the first one's index.
            List<string> keyWordList = this.KeyWords.Select(e => e.ToLower()).ToList();
            List<int> excatIndexs = this.KeyWords.Where(e => KeyWordEqual(e, layoutBox.Text)|| KeyWordInclue(e,layoutBox.Text)).Select(e => keyWordList.IndexOf(e.ToLower())).ToList();
            if (excatIndexs.Count() > 0)
            {
                excatIndexs.ForEach(idx =>
                {
                    AddHighLightWordItem(idx, layoutBox, true);
                });
            }
            List<int> multiLineIndexs = this.KeyWords.Where(e => FastIndexOf(e, layoutBox.Text) > -1 || KeyWordPartialInclue(e, layoutBox.Text)).Select(e => keyWordList.IndexOf(e.ToLower())).ToList();
            if (multiLineIndexs.Count() > 0)
            {
                multiLineIndexs.ForEach(idx =>
                {
                    AddHighLightWordItem(idx, layoutBox);
                });
            }
        }
        protected bool KeyWordEqual(string keyWord, string text)
        {
            return keyWord.ToLower() == text.ToLower();
        }
        protected bool KeyWordInclue(string keyWord, string text)
        {
            return (text.ToLower().IndexOf(keyWord.ToLower()) > -1);
        }
        /// <summary>
        /// Grows a keyword prefix one character at a time. It returns true once a prefix sits at
        /// the very end of text, and false as soon as a prefix is not found anywhere. For keyword
        /// "word" and text "a wo", "w" is at index 2, not 3, but "wo" is at index 2, which equals 4
        /// - 2, so the result is true. An empty keyword gives false.
        /// </summary>
        protected bool KeyWordPartialInclue(string keyWord, string text)
        {
            string partialKeyWord = string.Empty;
            foreach (var item in keyWord.ToArray())
            {
                partialKeyWord = partialKeyWord + item.ToString();
                if (KeyWordInclue(partialKeyWord, text))
                {
                    if (text.ToLower().LastIndexOf(partialKeyWord.ToLower()) == text.Length - partialKeyWord.Length)
                        return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the joined text backwards from the last box. Every suffix that still has boxes
        /// before it must give a non-negative FastIndexOf against the keyword. At the first box,
        /// the decision falls to the string overload on CurrentWord. An empty BoxList returns true.
        /// </summary>
        protected bool KeyWordPartialInclue(HighLightWordItem item)
        {
            string currentWord = string.Empty;
            for (int i = item.BoxList.Count - 1; i >= 0; i--)
            {
                currentWord = item.BoxList[i].Text + currentWord;
                if (i > 0)
                {
                    if (FastIndexOf(item.KeyWord.ToLower(), currentWord.ToLower()) < 0) return false;
                }
                else
                {
                    return KeyWordPartialInclue(item.KeyWord.ToLower(), item.CurrentWord.ToLower());
                }
            }
            return true;
        }
        private int ComputeKeywordCount(string keyword, string text)
        {
            // Counts non-overlapping matches through Split. For example, "abab" split on "ab"
            // gives three parts, so the count is 2.
            return text.ToLower().Split(new string[] { keyword.ToLower() }, StringSplitOptions.None).Length - 1;
        }

        /// <summary>
        /// Draws only items that are ended, not deleted, and whose text still contains the keyword,
        /// ignoring case.
        /// </summary>
        public void FlushBoxes()
        {
            IEnumerable<HighLightWordItem> items = null;
            if (this.HighLightWordList != null)
                items = this.HighLightWordList.Where(e => !e.isDelete && e.isEnd);

            if (items != null)
            {
                foreach (var item in items)
                {
                    if (item.CurrentWord.ToLower().IndexOf(item.KeyWord.ToLower()) != -1)
                    {
                        FlushNoSplitBoxes(item);
                    }
                }
            }
        }
        /// <summary>
        /// Covers each whole box, widened by one unit on each side. The first box is narrowed by
        /// the width of BeforeSymbol, the last box by the width of TrailSymbol, and a last box
        /// holding only the trailing symbol is skipped.
        /// </summary>
        private void FlushMultiSplitBoxes(HighLightWordItem item)
        {
            int index = 0;
            foreach (var slb in item.BoxList)
            {
                if (index == item.BoxList.Count - 1 && slb.Text == item.TrailSymbol) return;
                RectangleF rect = new RectangleF();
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
        /// <summary>
        /// One box is cut directly; several boxes need keyword offsets in the joined text, mapped
        /// back to the box that holds each offset.
        /// </summary>
        private void FlushNoSplitBoxes(HighLightWordItem item)
        {
            if (item.BoxList != null && item.BoxList.Count == 1)
            {
                var slb = item.BoxList.FirstOrDefault();

                CutRectangle(slb, item.KeyWord, item.CurrentWord, string.Empty, item.color);
            }
            else if (item.BoxList.Count > 1)
            {
                List<HighLightItemIndex> list = ComputeItemIndex(item);
                FillItemIndex(item, list);
                FlushHighLightItemIndex(list, item.color);
            }

        }
        /// <summary>
        /// Scans text recursively. pritext accumulates the characters already passed on the left,
        /// and its measured width gives each rectangle's x offset. For keyword "ab" and text "xab",
        /// the first match is at 1, so pritext becomes "x". The rectangle then starts at Left +
        /// width("x") and spans width("ab") + 1, and the recursion ends on the empty rest.
        /// </summary>
        private void CutRectangle(SpanLayoutBox slb, string keyWord, string text, string pritext, Color color)
        {
            if (keyWord.Length == 0 || text.Length == 0) return;

            int idx = text.ToLower().IndexOf(keyWord.ToLower());
            if (idx == 0)
            {
                RectangleF html = new RectangleF();
                html.X = slb.ControlBoundingRectangle.Left + GetStringWidth(pritext, slb.AssociatedSpan);
                // The width is measured on the text's own characters, not the keyword's, because
                // the match ignores case.
                string tempWord = text.Substring(0, keyWord.Length);
                html.Width = GetStringWidth(tempWord, slb.AssociatedSpan) + 1;
                html.Y = slb.ControlBoundingRectangle.Top;
                html.Height = slb.ControlBoundingRectangle.Bottom - html.Y;
                AddRectangle(html, color);
                pritext = pritext + keyWord;
                CutRectangle(slb, keyWord, text.Substring(idx + keyWord.Length), pritext, color);
            }
            else if (idx > 0)
            {
                pritext = pritext + text.Substring(0, idx);
                CutRectangle(slb, keyWord, text.Substring(idx), pritext, color);
            }
        }
        /// <summary>
        /// Draws only keyword entries. The offset inside the box is textStartIdx - LayoutStartIdx,
        /// and the rectangle starts one unit left of the text and is one unit wider.
        /// </summary>
        private void FlushHighLightItemIndex(List<HighLightItemIndex> list, Color color)
        {
            var items = list.Where(e => e.isKeyWord);
            foreach (var item in items)
            {
                SpanLayoutBox slb = item.LayoutBox;
                string beforeTextInSlb = slb.Text.Substring(0, item.textStartIdx - item.LayoutStartIdx);
                float t_beforeLeft = GetStringWidth(beforeTextInSlb, slb.AssociatedSpan);
                float t_keyWd = GetStringWidth(item.text, slb.AssociatedSpan);
                RectangleF htmlt = new RectangleF();
                htmlt.X = slb.ControlBoundingRectangle.Left + t_beforeLeft - 1;
                htmlt.Width = t_keyWd + 1;
                htmlt.Y = slb.ControlBoundingRectangle.Top;
                htmlt.Height = slb.ControlBoundingRectangle.Bottom - htmlt.Y;
                AddRectangle(htmlt, color);
            }
        }
        private List<HighLightItemIndex> ComputeItemIndex(HighLightWordItem item)
        {
            List<HighLightItemIndex> resultIndex = new List<HighLightItemIndex>();
            ComputeTextIndex(item.KeyWord, item.CurrentWord, string.Empty, ref resultIndex);
            return resultIndex;
        }
        /// <summary>
        /// tempLen is the number of joined-text characters in the boxes before box i. A span that
        /// fits inside a box is attached to it. A span that starts in a box but runs past it is cut
        /// to that box's tail, and a continuation entry with the remaining keyword characters is
        /// queued for the next box. For keyword "abcd" and boxes "xab","cd", the span 1–5 becomes
        /// "ab" in the first box and "cd" in the second.
        /// </summary>
        private void FillItemIndex(HighLightWordItem item, List<HighLightItemIndex> list)
        {
            List<HighLightItemIndex> newIndex = new List<HighLightItemIndex>();
            var items = list.Where(e => e.isKeyWord);
            foreach (var index in items)
            {
                int tempLen = 0;
                for (int i = 0; i < item.BoxList.Count; i++)
                {
                    SpanLayoutBox slb = item.BoxList[i];
                    if (index.textStartIdx > tempLen + slb.Text.Length)
                    {
                        tempLen += slb.Text.Length;
                        continue;
                    }
                    if (index.textStartIdx < (tempLen + slb.Text.Length) && index.textEndIdx <= (tempLen + slb.Text.Length))
                    {
                        index.LayoutBox = slb;
                        index.LayoutStartIdx = tempLen;
                        break;
                    }
                    if (i < item.BoxList.Count - 1)
                    {
                        index.text = slb.Text.Substring(index.textStartIdx - tempLen);
                        index.textEndIdx = index.textStartIdx + index.text.Length;
                        index.LayoutStartIdx = tempLen;
                        index.LayoutBox = slb;

                        SpanLayoutBox nextSlb = item.BoxList[i + 1];
                        HighLightItemIndex nextItem = new HighLightItemIndex();
                        nextItem.isKeyWord = true;
                        nextItem.LayoutBox = nextSlb;
                        nextItem.LayoutStartIdx = tempLen + nextSlb.Text.Length;
                        // textStartIdx equals LayoutStartIdx here, so FlushHighLightItemIndex
                        // draws the continuation from the very start of the next box.
                        nextItem.textStartIdx = tempLen + nextSlb.Text.Length;
                        nextItem.text = item.KeyWord.Substring(index.text.Length);
                        nextItem.textEndIdx = nextItem.textStartIdx + nextItem.text.Length;
                        newIndex.Add(nextItem);
                        break;
                    }
                }
            }
            // Continuations are added only after the loop, so they are not split again, and a
            // keyword spans at most two boxes this way.
            list.AddRange(newIndex);
        }
        /// <summary>
        /// Splits text into alternating non-keyword and keyword entries with offsets in the joined
        /// text. Recursion stops when no further match is found, so text after the last keyword
        /// gets no entry. For "xab" and keyword "ab", the entries are "x" starting at 0 and "ab"
        /// covering 1 to 3.
        /// </summary>
        private void ComputeTextIndex(string keyWord, string text, string pritxt, ref List<HighLightItemIndex> list)
        {
            if (list == null) list = new List<HighLightItemIndex>();
            int idx = text.ToLower().IndexOf(keyWord.ToLower());
            if (idx == 0)
            {
                HighLightItemIndex item = new HighLightItemIndex();
                item.text = keyWord;
                item.textStartIdx = pritxt.Length;
                item.textEndIdx = pritxt.Length + keyWord.Length;
                item.isKeyWord = true;
                list.Add(item);
                pritxt = pritxt + keyWord;
                ComputeTextIndex(keyWord, text.Substring(idx + keyWord.Length), pritxt, ref list);
            }
            else if (idx > 0)
            {
                HighLightItemIndex item = new HighLightItemIndex();
                item.text = text.Substring(0, idx);
                item.textStartIdx = pritxt.Length;
                item.textEndIdx = pritxt.Length + idx - 1;
                item.isKeyWord = false;
                list.Add(item);
                pritxt = pritxt + text.Substring(0, idx);
                ComputeTextIndex(keyWord, text.Substring(idx), pritxt, ref list);
            }
        }
        #endregion
    }
}
