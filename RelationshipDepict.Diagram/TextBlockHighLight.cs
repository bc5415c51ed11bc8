/*
 * Extension method that colors every keyword occurrence in a TextBlock's text and returns the Runs
 * it colored. The keywords are escaped and joined into a case-insensitive alternation in which
 * each keyword is a capturing group. Because of the groups, Regex.Split keeps the matched pieces
 * in its output. Example: text "a+b" and keyword "+" give the pattern "(\+)", which splits into
 * "a", "+" and "b". Only "+" becomes a colored Run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace RelationshipDepict.Diagram
{
    public static class TextBlockHighLight
    {
        public static List<object> HightLight(this TextBlock textBlock, List<string> keyWords)
        {
            var text = textBlock.Text;


            List<object> runList = new List<object>();

            StringBuilder keyWordStr = new StringBuilder();
            // Each of these regex metacharacters is prefixed with a backslash so that keywords
            // match literally.
            string[] splitWords = new string[] { "\\", "$", "(", ")", "*", "+", ".", "[", "]", "?", "^", "{", "}", "|" };
            foreach (var word in keyWords)
            {
                var str = word;
                foreach (var item in splitWords)
                {
                    if (str.Contains(item))
                    {
                        str = str.Replace(item, "\\" + item);
                    }
                }
                keyWordStr.AppendFormat("({0})|", str);
            }
            var regex = new System.Text.RegularExpressions.Regex(keyWordStr.ToString().TrimEnd('|'), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            // Split yields empty strings where matches touch each other or the text ends, and
            // these are dropped.
            var arr = regex.Split(text).Where((T) => !string.IsNullOrEmpty(T)); ;

            // Clearing replaces any earlier highlighting, so calling again with new keywords
            // starts from plain text.
            textBlock.Inlines.Clear();
            foreach (var item in arr)
            {
                // With no keywords the pattern is empty; that check keeps every piece as plain
                // text, although Split then returns the text one character at a time.
                if (!string.IsNullOrEmpty(regex.ToString()) && regex.Match(item).Success)
                {
                    Run run = new Run(item);

                    SolidColorBrush brush = new SolidColorBrush(Color.FromRgb(247, 78, 150));
                    run.Foreground = brush;
                    textBlock.Inlines.Add(run);
                    // Only the colored pieces are returned, in text order, which fits the
                    // HighLightItems list a HighLightChanged handler fills.
                    runList.Add(run);
                }
                else
                {
                    textBlock.Inlines.Add(item);
                }
            }

            return runList;

        }

    }
}
