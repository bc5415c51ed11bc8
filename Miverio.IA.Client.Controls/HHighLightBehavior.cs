/*
 * Attached properties and extension helpers for keyword highlighting. Setting the attached Text
 * raises the tunnelling HighLightChanged routed event on the element stored in the attached Ower
 * property, carrying the old and new text. If Ower is not set yet, raising waits for the element's
 * Loaded event and reads Ower again then. TextBlockHighLight splits text on a case-insensitive
 * pattern built from the keywords. HightLight rebuilds a TextBlock's inlines with red runs for the
 * matches, and HightLight2 returns one flagged entry per character.
 */
using Miverio.IA.LogService.LogLocal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Miverio.IA.Client.Controls
{
    public class HighLightBehavior
    {
        /// <summary>
        /// Element that receives the event. It is typed as object, but only UIElement values are
        /// used; anything else makes the event go unraised.
        /// </summary>
        public static readonly DependencyProperty OwerProperty = DependencyProperty.RegisterAttached("Ower", typeof(object), typeof(HighLightBehavior));
        /// <summary>
        /// The callback fires on each change of the value, with an empty string as the default.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.RegisterAttached("Text", typeof(string), typeof(HighLightBehavior), new PropertyMetadata(string.Empty, new PropertyChangedCallback(TextChanged)));

        private static void TextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                UIElement ower = GetOwer(d) as UIElement;
                // The lambda captures the variable ower, not its value, so the new value assigned
                // inside the Loaded handler is the one the action uses.
                Action action = () =>
                {
                    HighLightEventArgs customizedRoutedEventArgs = new HighLightEventArgs(HighLightChangedEvent, d);
                    customizedRoutedEventArgs.OldText = e.OldValue == null ? string.Empty : e.OldValue.ToString();
                    customizedRoutedEventArgs.NewText = e.NewValue == null ? string.Empty : e.NewValue.ToString();
                    if (ower != null)
                    {
                        customizedRoutedEventArgs.Ower = ower;
                        ower.RaiseEvent(customizedRoutedEventArgs);
                    }
                };
                // When no owner exists yet, raising is deferred to Loaded. If d is not a
                // FrameworkElement, the cast yields null and the resulting exception is logged.
                if (ower != null)
                {
                    action.Invoke();
                }
                else
                {
                    (d as FrameworkElement).Loaded += (a, b) =>
                    {
                        // If Ower is still unset at Loaded, the action builds the arguments but
                        // raises nothing.
                        ower = GetOwer(d) as UIElement;
                        action.Invoke();
                    };
                }
            }
            catch (Exception ex)
            {
                LogLocalFactory.LogError("高亮出错", ex);
            }

        }

        public static object GetOwer(DependencyObject obj)
        {
            return obj.GetValue(OwerProperty);
        }

        public static void SetOwer(DependencyObject obj, object value)
        {
            obj.SetValue(OwerProperty, value);
        }

        public static string GetText(DependencyObject obj)
        {
            return (string)obj.GetValue(TextProperty);
        }

        public static void SetText(DependencyObject obj, string value)
        {
            obj.SetValue(TextProperty, value);
        }

        /// <summary>
        /// Tunnel routing: the event travels from the root of the tree down to the Ower element it
        /// is raised on.
        /// </summary>
        public static readonly RoutedEvent HighLightChangedEvent = EventManager.RegisterRoutedEvent("HighLightChanged", RoutingStrategy.Tunnel, typeof(HighLightChangedEventHandler), typeof(HighLightBehavior));
        public static void AddHighLightChangedEventHandler(UIElement target, HighLightChangedEventHandler handler)
        {
            // Removing first means that registering the same handler twice still leaves only one
            // registration.
            target.RemoveHandler(HighLightBehavior.HighLightChangedEvent, handler);
            target.AddHandler(HighLightBehavior.HighLightChangedEvent, handler);
        }
        public static void RemoveHighLightChangedEventHandler(UIElement target, HighLightChangedEventHandler handler)
        {
            target.RemoveHandler(HighLightBehavior.HighLightChangedEvent, handler);
        }
    }

    public class HighLightEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Starts empty and is exposed read-only, but handlers can add items to the list.
        /// </summary>
        private List<object> _HighLightItems = new List<object>();
        public string OldText = string.Empty;
        public string NewText = string.Empty;
        public HighLightEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
            this.Source = source;
        }
        public object Ower
        {
            get;
            set;
        }
        public List<object> HighLightItems
        {
            get { return this._HighLightItems; }
        }
    }
    public static class TextBlockHighLight
    {
        /// <summary>
        /// Keywords are matched as literal text, ignoring case; empty keywords are skipped, as they
        /// would match everywhere.
        /// </summary>
        public static List<object> HightLight(this TextBlock textBlock, List<string> keyWords)
        {
            // Text is read before the inlines are cleared. Example: for "Pump A pump" and
            // ["pump"], the pattern "(pump)" splits into "", "Pump", " A ", "pump", "". After
            // empty pieces are dropped, the result is red "Pump", plain " A " and red "pump", and
            // both red runs are returned.
            var text = textBlock.Text;
            List<object> runs = new List<object>();
            StringBuilder sb = new StringBuilder();
            foreach (var keyword in keyWords.Where(T => !string.IsNullOrEmpty(T)))
            {
                sb.AppendFormat("({0})|", System.Text.RegularExpressions.Regex.Escape(keyword));
            }
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(sb.ToString().TrimEnd('|'), System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            // Because each keyword sits in a capturing group, Regex.Split also returns the matched
            // text, not only the pieces between matches.
            var array = regex.Split(text).Where(T => !string.IsNullOrEmpty(T));
            textBlock.Inlines.Clear();
            foreach (var str in array)
            {
                // With no non-empty keyword the pattern is empty, and this check keeps every
                // piece as plain text.
                if (!string.IsNullOrEmpty(regex.ToString()) && regex.Match(str).Success)
                {

                    var highLightText = new Run(str);
                    highLightText.Foreground = Brushes.Red;
                    textBlock.Inlines.Add(highLightText);
                    runs.Add(highLightText);
                }
                else
                {
                    textBlock.Inlines.Add(str);
                }
            }
            return runs;
        }

        /// <summary>
        /// Same split as HightLight, but it returns one entry per character with a flag marking
        /// matched text. Example: "ab" with ["b"] gives ("a", false) then ("b", true).
        /// </summary>
        public static List<Tuple<string, bool>> HightLight2(this string text, List<string> keyWords)
        {
            List<Tuple<string, bool>> runs = new List<Tuple<string, bool>>();
            StringBuilder sb = new StringBuilder();
            foreach (var keyword in keyWords.Where(T => !string.IsNullOrEmpty(T)))
            {
                sb.AppendFormat("({0})|", System.Text.RegularExpressions.Regex.Escape(keyword));
            }
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(sb.ToString().TrimEnd('|'), System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            var array = regex.Split(text).Where(T => !string.IsNullOrEmpty(T));

            foreach (var str in array)
            {
                if (!string.IsNullOrEmpty(regex.ToString()) && regex.Match(str).Success)
                {
                    foreach (var c in str.ToCharArray())
                    {
                        runs.Add(new Tuple<string, bool>(c.ToString(), true));
                    }

                }
                else
                {
                    foreach (var c in str.ToCharArray())
                    {
                        runs.Add(new Tuple<string, bool>(c.ToString(), false));
                    }
                }
            }
            return runs;
        }
    }
}
