/*
 * Sets the shared watermark text and makes sure the element's adorner layer holds a
 * WatermarkAdorner, adding one if missing and otherwise refreshing the layer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Documents;

namespace Miverio.IA.Client.Controls
{
    public static class WatermarkAdornerExtension
    {
        /// <summary>
        /// 为指定对象增加水印（仅当该对象成为活动元素时起作用）
        /// </summary>
        /// <param name="v"></param>
        /// <param name="text"></param>
        public static void UpdateWatermark(this UIElement v, string text)
        {
            // The text is static, so this changes it for every WatermarkAdorner, including those
            // on other elements. It changes even when the element has no adorner layer and nothing
            // is drawn.
            WatermarkAdorner.WatermarkText = text;
            var layer = AdornerLayer.GetAdornerLayer(v);
            if (layer != null)
            {
                var adorners = layer.GetAdorners(v);
                if (adorners == null || !adorners.Any(T => T is WatermarkAdorner))
                {
                    layer.Add(new WatermarkAdorner(v));
                }
                else
                    layer.Update();

            }
        }
    }
}
