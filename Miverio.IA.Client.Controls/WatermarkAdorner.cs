/*
 * An adorner that tiles a rotated text watermark over the whole adorned element and ignores the
 * mouse. The text is read from the static WatermarkText each time it renders, so every instance
 * shows the same string and picks up a change on its next render. Brush and opacity are set per
 * instance and default to light gray at 0.3.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Documents;

namespace Miverio.IA.Client.Controls
{
    public class WatermarkAdorner : Adorner
    {
        SolidColorBrush brushTemp = Brushes.LightGray;
        double? opacityTemp = 0.3;
        private string _txt { set; get; }
        public static string WatermarkText = "";

        /// <param name="adornedElement"></param>
        /// <param name="brush">颜色</param>
        /// <param name="opacity">透明度</param>
        public WatermarkAdorner(UIElement adornedElement, SolidColorBrush brush = null, double? opacity = null) : base(adornedElement)
        {
            // With hit testing off, clicks pass through to the element underneath.
            IsHitTestVisible = false;
            if (brush != null)
            {
                brushTemp = brush;
            }
            if (opacity != null)
            {
                opacityTemp = opacity;
            }

        }
        /// <summary>
        /// The viewport is relative to the drawn rectangle, so each tile stays 300 by 168 pixels at
        /// any size. For example, a 600 by 336 element gives a 0.5 by 0.5 viewport, which makes a 2
        /// by 2 grid of tiles.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // Read on every render, so a later change to WatermarkText appears on the next redraw.
            _txt = WatermarkAdorner.WatermarkText;
            // atan2(168, 300) is about 29.25°, so angle is about 330.75°. That turns the text
            // about 29° counterclockwise, along the rising diagonal of the tile.
            double w = 300, h = 168;
            //计算角度
            double angle = 360 - Math.Atan2(h, w) * 180 / Math.PI;
            //文字模型
            Rect rect = new Rect(0, 0, this.ActualWidth, this.ActualHeight);
            //绘图
            GeometryDrawing geometry = new GeometryDrawing(
                new VisualBrush
                {
                    TileMode = TileMode.Tile,
                    Viewport = new Rect(0, 0, w / this.ActualWidth, h / this.ActualHeight),//平铺单位。
                    Stretch = Stretch.None,//必须，不能拉伸变形，TileMode=Tile才有效果。
                    Visual = new TextBlock
                    {
                        Text = _txt, //显示水印文字
                        LayoutTransform = new RotateTransform(angle), //旋转
                        SnapsToDevicePixels = true,
                        UseLayoutRounding = true,
                        Foreground = brushTemp, //画刷
                        FontSize = 30,
                        Opacity = opacityTemp.Value,  //透明度
                    },
                    AutoLayoutContent = true
                },
                null,
                new RectangleGeometry(rect)
            );
            //呈现
            drawingContext.DrawDrawing(geometry);
        }


    }
}
