/*
 * Provides shared helpers for a Telerik rich-text decoration layer that highlights keywords. The
 * helpers classify the first or last character of layout boxes, record matched boxes as
 * HighLightWordItem entries, search text, and paint colored rectangles onto the layer. KeyWords
 * and KeyWordsColors are read at the same index when an item is recorded, so both must cover that
 * index. The document and viewport hooks here do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Text.RegularExpressions;
using Telerik.Windows;
using Telerik.Windows.Documents.DocumentStructure;
using Telerik.Windows.Documents.FormatProviders;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.UI;
using Telerik.Windows.Documents.UI.Layers;
using Telerik.Windows.Documents.UI.Tables;

namespace Miverio.IA.Client.Controls
{
    public class HighlightLayerBase : DecorationUILayerBase
    {
        protected static readonly double StrokeThikness = 1;
        protected static readonly Brush StrokeBrush = new SolidColorBrush(Color.FromArgb(255, 160, 160, 160));

        public override string Name { get { return "HighlightCurrentWordLayer"; } }
        /// <summary>
        /// reNumber matches if any digit, colon or period occurs. reHalfAngle matches any character
        /// that is not a colon, caret, period, U+FF00–U+FFFF form, U+4E00–U+9FA5 ideograph, digit
        /// or whitespace. Inside a negated class, the second ^ is a literal.
        /// </summary>
        protected static Regex reNumber = new Regex(@"[\d:\.]");
        protected static Regex reHalfAngle = new Regex(@"[^:^.\uFF00-\uFFFF\u4E00-\u9FA5\d\s]");

        /// <summary>
        /// Null until the first AddHighLightWordItem call creates it.
        /// </summary>
        protected List<HighLightWordItem> HighLightWordList;

        public UILayerUpdateContext LastUpdateContext { get; protected set; }
        public string[] KeyWords { get; set; }
        public Color[] KeyWordsColors { get; set; }

        protected readonly static string multiLine = "☆";
    

        protected readonly static string inLine = "¶";

        protected enum CharType
        {
            Number,//数字
            HalfAngle,//半角分词
            Other         //其他
        }
        /// <summary>
        /// 字符类型
        /// </summary>
        protected CharType GetCharType(string str)
        {
             CharType charType;

            // The checks run in order and the first hit wins, so "a1" is Number. Further examples:
            // ":" is Number, "a" is HalfAngle, and "中" or " " is Other.
            if (str.Equals(inLine))
            {
                charType = CharType.Other;
            }
            //输入为数字!!!!
            else if (reNumber.IsMatch(str))
            {
                charType = CharType.Number;
            }
            //输入为半角分词
            else if (reHalfAngle.IsMatch(str))
            {
                charType = CharType.HalfAngle;
            }

            //其他
            else
            {
                charType = CharType.Other;
            }
            return charType;
            }
        /// <summary>
        /// 字符类型
        /// </summary>
        protected CharType GetCharTypeByBox(SpanLayoutBox box)
        {
            CharType charType = CharType.Other;
            if (box == null)
            {
                return charType;
            }
            // Only the box's first character decides its type. A leading ¶ hands the decision to
            // the next box in the layout list, repeating past further markers, and gives Other at
            // the end of the list.
            string str = ((InlineLayoutBox)box).Text[0].ToString();
            if (str.Equals(inLine))
            {
                var nextNode = ((RadLinkedListNode<LayoutBox>)((LayoutBox)box).Node).Next;
                charType = GetCharTypeByBox(nextNode == null ? null : nextNode.Value as SpanLayoutBox);
            }
            //输入为数字!!!!
            else if (reNumber.IsMatch(str))
            {
                charType = CharType.Number;
            }
            //输入为半角分词
            else if (reHalfAngle.IsMatch(str))
            {
                charType = CharType.HalfAngle;
            }

            //其他
            else
            {
                charType = CharType.Other;
            }
            return charType;
        }
        /// <summary>
        /// Records an item holding one box. Its color and keyword come from the same index of the
        /// two arrays, and CurrentWord is the box's whole text.
        /// </summary>
        protected void AddHighLightWordItem(int keyWordIdx, SpanLayoutBox layoutBox,bool isEnd=false)
        {
            if (HighLightWordList == null)
            {
                HighLightWordList = new List<HighLightWordItem>();
            }
            HighLightWordItem highLightWordItem = new HighLightWordItem();
            highLightWordItem.BoxList.Add(layoutBox);
            highLightWordItem.color = KeyWordsColors[keyWordIdx];
            highLightWordItem.KeyWord = KeyWords[keyWordIdx];
            highLightWordItem.isEnd = isEnd;
            highLightWordItem.CurrentWord = ((InlineLayoutBox)layoutBox).Text;
            HighLightWordList.Add(highLightWordItem);
        }
        /// <summary>
        /// True only when the first box's last character and the second box's first character are
        /// both Number or both HalfAngle. Example: "ab" then "cd" gives true, while "12" then "中"
        /// gives false.
        /// </summary>
        protected bool hasMultiLine(SpanLayoutBox FirstLayoutBox, SpanLayoutBox SecondLayoutBox)
        {
            string SecondStr = ((InlineLayoutBox)SecondLayoutBox).Text[0].ToString();
            string firstStr = ((InlineLayoutBox)FirstLayoutBox).Text[((InlineLayoutBox)FirstLayoutBox).Text.Length - 1].ToString();
            CharType charType = GetCharType(SecondStr);
            if (charType != CharType.Other && charType == GetCharType(firstStr))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #region 临时
        public void FlushBoxes(SpanLayoutBox spanBox, Color fillColor)
        {
            Telerik.Windows.Documents.Model.RectangleF spanRect = new Telerik.Windows.Documents.Model.RectangleF();
            // Widens the box by one unit on each side horizontally: Left 10 and Right 30 give X 9
            // and Width 30 - 9 + 1 = 22.
            spanRect.X = spanBox.ControlBoundingRectangle.Left - 1;
            spanRect.Width = spanBox.ControlBoundingRectangle.Right - spanRect.X + 1;
            spanRect.Y = spanBox.ControlBoundingRectangle.Top;
            spanRect.Height = spanBox.ControlBoundingRectangle.Bottom - spanRect.Y;
            AddRectangle(spanRect, fillColor);

        }
        #endregion
        /// <summary>
        /// Ordinal search that returns -1 when either string is blank or the keyword is longer than
        /// the source. length is the number of possible start indexes, so index + i stays inside
        /// the source. Example: "abcabd" and "abd" give length 4; index 0 fails at 'c', and the
        /// search resumes at 1 and returns 3.
        /// </summary>
        protected int FastIndexOf(string source, string keyword)
        {
            if (string.IsNullOrWhiteSpace(source) || string.IsNullOrWhiteSpace(keyword))
            {
                return -1;
            }
            bool find;
            int length = source.Length - keyword.Length + 1;
            if (length < 1)
            {
                return -1;
            }
            char first_char = keyword[0];
            char second_char = keyword.Length > 1 ? keyword[1] : ' ';
            int index = source.IndexOf(first_char, 0, length);

            while (index != -1)
            {
                if (keyword.Length > 1 && source[index + 1] != second_char)
                {
                    // ++index is evaluated before length - index, so the count shrinks with the
                    // new start.
                    index = source.IndexOf(first_char, ++index, length - index);
                    continue;
                }
                find = true;
                for (int i = 2; i < keyword.Length; ++i)
                {
                    if (source[index + i] != keyword[i])
                    {
                        find = false;
                        break;
                    }
                }
                if (find)
                {
                    return index;
                }
                index = source.IndexOf(first_char, ++index, length - index);
            }

            return -1;
        }
        /// <summary>
        /// 添加高亮样式
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="fillColor"></param>
        public void AddRectangle(Telerik.Windows.Documents.Model.RectangleF rect, Color fillColor)
        {
            // A negative width is clamped to 0, while the height is used as given.
            Rectangle rectangle = new Rectangle();
            rectangle.Width = Math.Max(0, (double)rect.Width);
            rectangle.Height = (double)rect.Height;
            rectangle.Fill = new SolidColorBrush(fillColor);
            Canvas.SetTop((UIElement)rectangle, (double)rect.Top);
            Canvas.SetLeft((UIElement)rectangle, (double)rect.Left);
            this.AddDecorationElement((UIElement)rectangle);
        }

        /// <summary>
        /// 获取字符宽度
        /// </summary>
        /// <param name="content"></param>
        /// <param name="span"></param>
        /// <returns></returns>
        protected float GetStringWidth(string content, Telerik.Windows.Documents.Model.Span span)
        {
            // The Typeface uses only the span's font family name, so the span's weight and style
            // do not affect the measured width.
            FormattedText formattedText = new FormattedText(
              content,
              System.Globalization.CultureInfo.CurrentCulture,
              FlowDirection.LeftToRight,
              new Typeface(span.FontFamily.ToString()),
              span.FontSize,
              new SolidColorBrush(span.ForeColor));
            return (float)formattedText.Width;
        }


        protected override void OnDocumentChanged()
        {
            base.OnDocumentChanged();

        }

        protected override void OnDocumentChanging()
        {
        }
        protected void CaretPosition_PositionChanged(object sender, EventArgs e)
        {
        }
        public override void UpdateUIViewPortOverride(UILayerUpdateContext context)
        {
        }
    }
    /// <summary>
    /// 高亮关键词对象
    /// </summary>
    public class HighLightWordItem
    {
        /// <summary>
        /// Starts with an empty BoxList, so AddHighLightWordItem can add the first box directly.
        /// </summary>
        public HighLightWordItem()
        {
            this.BoxList = new List<SpanLayoutBox>();
            this.isEnd = false;
            this.isDelete = false;
        }
        /// <summary>
        /// 颜色
        /// </summary>
        public Color color { get; set; }  //颜色

        /// <summary>
        /// 关键词
        /// </summary>
        public string KeyWord { get; set; }
        /// <summary>
        /// 但区域的box
        /// </summary>
        public List<SpanLayoutBox> BoxList { get; set; }

        public string CurrentWord { get; set; }

        public string BeforeSymbol { get; set; }

        public string TrailSymbol { get; set; }
        /// <summary>
        /// 是否为最后一个关键词字,因为最后一个定位置为BOX尾部，需要解析
        /// </summary>
        public bool isEnd { get; set; }

        public bool isDelete { get; set; }
    }
}
