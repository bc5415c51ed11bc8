/*
 * Shows a short message as an overlay on a window. ShowMsg builds a MessageMark, picks the active
 * window, optionally that window's parent Window, or else the main window, and sets the message as
 * the content of a single WinGlobalMsgAdorner on that window's content. It then schedules the
 * adorner's removal on UIBackgroundTimer after the given number of seconds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Controls
{
    public class WinGlobalMsgAdorner : Adorner
    {
        public UIElement Content { get; set; }

        public WinGlobalMsgAdorner(UIElement elem) : base(elem)
        {
            // Turning off hit testing lets mouse input pass through the message to the controls
            // underneath.
            this.IsHitTestVisible = false;
        }

        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            if (Content != null)
            {
                // Paints Content through a tiled VisualBrush at its natural size over the whole
                // adorner area. Layout is taken from the brush through AutoLayoutContent, because
                // Content is never added to the visual tree.
                Rect adornedElementRect = new Rect(0.0, 0.0, this.ActualWidth, this.ActualHeight);
                GeometryDrawing geoDrawing = new GeometryDrawing(new VisualBrush()
                {
                    TileMode = System.Windows.Media.TileMode.Tile,
                    Stretch = System.Windows.Media.Stretch.None,
                    Visual = Content,
                    AutoLayoutContent = true
                },
                null,
                new RectangleGeometry(adornedElementRect));
                drawingContext.DrawDrawing(geoDrawing);
            }
            else
                base.OnRender(drawingContext);
        }
    }

    public static class WinGlobalMsgAdornerExtension
    {
        /// <summary>
        /// 保存成功
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="time">显示时间，单位：s</param>
        public static void ShowMsg(string msg, int time = 3, bool showParent = false)
        {
            // Uses the resource key Tortavio_Path_SaveSucceed for the icon Path style; a missing
            // key gives a null style.
            ShowMsg("Tortavio_Path_SaveSucceed", msg, time, showParent);
        }


        public static void ShowMsg(string resourceKey, string msg, int time = 3, bool showParent = false)
        {
            MessageMark mm = new MessageMark(msg, Application.Current.TryFindResource(resourceKey) as Style);

            //激活状态的窗体进行装饰
            Window window = Application.Current.Windows.OfType<Window>().FirstOrDefault(t => t.IsActive);
            // With no active window, for example while the application is in the background, the
            // message goes to MainWindow.
            if (window == null)
            {
                window = Application.Current.MainWindow;
            }

            if (showParent)
            {
                // When no parent Window is found, the message falls back to the main window.
                window = window.ParentOfType<Window>() ?? Application.Current.MainWindow;
            }

            UIElement content = window.Content as UIElement;
            AdornerLayer al = AdornerLayer.GetAdornerLayer(content);
            if (al != null)
            {
                var ads = al.GetAdorners(content);
                // GetAdorners returns null when the element has no adorners, so it is replaced
                // with an empty array before the search.
                if (ads == null) ads = new Adorner[] { };
                var ad = ads.OfType<Adorner>().FirstOrDefault(t => t is WinGlobalMsgAdorner) as WinGlobalMsgAdorner;
                if (ad == null)
                {
                    ad = new WinGlobalMsgAdorner(content) { Content = mm };
                    al.Add(ad);
                }
                else
                {
                    ad.Content = mm;
                    al.Update();
                }

                // The removal callback returns -1, so UIBackgroundTimer runs it only once. The
                // time value is the countdown passed to UIBackgroundTimer, so the default of 3
                // removes the message after about three to four seconds.
                UIBackgroundTimer.AddAction(null, time, (obj) =>
                {
                    al.Remove(ad);
                    return -1;
                });
            }
        }
    }
}
