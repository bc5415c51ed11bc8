// Stand-in for EvroNix.Controls of the outside EvroNix libraries: the busy indicator shown over
// the active window, the drag data carried by a drag and drop, and the watermark text box that
// two XAML views place.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvroNix.Controls
{
    /// <summary>Shows a wait cursor while busy; nested calls are counted.</summary>
    public static class BusyLoading
    {
        private static int depth;

        public static void ShowBusy()
        {
            Run(() =>
            {
                depth++;
                Mouse.OverrideCursor = Cursors.Wait;
            });
        }

        public static void CloseBusy()
        {
            Run(() =>
            {
                if (depth > 0)
                {
                    depth--;
                }
                if (depth == 0)
                {
                    Mouse.OverrideCursor = null;
                }
            });
        }

        private static void Run(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }
    }

    public enum DragFormat
    {
        None,
        Move,
        SysBaseModelSerialize
    }

    /// <summary>What a drag carries: its value, where it came from and its kind.</summary>
    public class DropData
    {
        public const string DataFormatName = "EvroNix.Controls.DropData";

        public object Value { get; set; }

        public string Source { get; set; }

        public DragFormat Format { get; set; }

        /// <summary>The DropData a drag carries, or null when it carries none.</summary>
        public static DropData GetData(IDataObject data)
        {
            if (data == null || !data.GetDataPresent(DataFormatName))
            {
                return null;
            }
            return data.GetData(DataFormatName) as DropData;
        }

        /// <summary>The value a drag carries, or null.</summary>
        public static object GetValue(IDataObject data)
        {
            return GetData(data)?.Value;
        }
    }

    /// <summary>A text box that shows a watermark while empty and has no clear button.</summary>
    public class WatermarkTextBoxNoCloseButton : TextBox
    {
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register("Watermark", typeof(string), typeof(WatermarkTextBoxNoCloseButton), new PropertyMetadata(string.Empty));

        public string Watermark
        {
            get { return (string)GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }
    }
}
