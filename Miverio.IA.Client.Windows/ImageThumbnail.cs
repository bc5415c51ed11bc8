/*
 * Produces JPEG byte arrays: thumbnails of GDI+ images, resized or cropped according to a mode
 * string, and snapshots of WPF elements rendered at a scale. The byte-array overload of
 * MakeThumbnail decodes through BitmapImageHelper.BytesToBitmap and passes the Bitmap to the Image
 * overload. That overload works out a target size and a source rectangle, draws onto a white
 * canvas with high-quality interpolation, and encodes through BitmapImageHelper.BitmapToBytes.
 * GetJpgImage with target dimensions picks the larger scale factor and calls the scale overload,
 * which renders the element through a VisualBrush over a background rectangle.
 */
using System;
using System.Windows.Media;
using System.IO;
using System.Drawing;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Linq;

namespace Miverio.IA.Client.Windows
{
    /// <summary>
    /// 照片缩略图
    /// </summary>
    public static class ImageThumbnail
    {
        /// <summary>
        /// 生成指定大小（W = width）的缩略图。并作为byte[]返回。
        /// 若生成高度（H = height）的缩略图，将调用重载方法:MakeThumbnail(File.ReadAllBytes("original.jpg"), 0, height, "H");
        /// 生成0 * 0的缩略图，则会生成与原图大小一样的缩略图图片。
        /// </summary>
        /// <param name="originalImageData">原始图片</param>
        /// <param name="width">缩略图片宽度.width = 0 根据高度height进行等比缩放</param>
        /// <param name="height">缩略图片高度.height = 0 根据宽度width进行等比缩放</param>
        /// <param name="mode">缩略模式:W-指定缩略图的宽度,会进行等比缩放;H-指定缩略图高度,会进行等比缩放;HW-指定缩略图高度跟宽度;Cut从中间开始按指定大小比例对原图进行剪切; CutA-根据大小按数学比例剪切(正方形); Auto-自动选择优化过的缩放模式</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数")]
        public static byte[] MakeThumbnail(byte[] originalImageData, int width, int height, string mode = "W")
        {
            // Null input is returned as null; an empty array instead throws from the Bitmap
            // constructor inside BytesToBitmap.
            if (originalImageData == null)
            {
                return originalImageData;
            }
            // The overload this Bitmap is passed to disposes it.
            return MakeThumbnail(BitmapImageHelper.BytesToBitmap(originalImageData), width, height, mode);
        }

        /// <summary>
        /// 生成指定大小（W = width）的缩略图。并作为byte[]返回。
        /// 若生成高度（H = height）的缩略图，将调用重载方法:MakeThumbnail(File.ReadAllBytes("original.jpg"), 0, height, "H");
        /// 生成0 * 0的缩略图，则会生成与原图大小一样的缩略图图片。
        /// </summary>
        /// <param name="originalImage">原始图片</param>
        /// <param name="width">缩略图片宽度.width = 0 根据高度height进行等比缩放</param>
        /// <param name="height">缩略图片高度.height = 0 根据宽度width进行等比缩放</param>
        /// <param name="mode">缩略模式:W-指定缩略图的宽度,会进行等比缩放;H-指定缩略图高度,会进行等比缩放;HW-指定缩略图高度跟宽度;Cut从中间开始按指定大小比例对原图进行剪切; CutA-根据大小按数学比例剪切(正方形); Auto-自动选择优化过的缩放模式</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:验证公共方法的参数")]
        public static byte[] MakeThumbnail(System.Drawing.Image originalImage, int width, int height, string mode = "W")
        {
            byte[] bytes = null;
            int towidth = width;
            int toheight = height;

            int x = 0;
            int y = 0;
            // ow, oh, x and y form the source rectangle; it starts as the whole image, and only
            // the Cut modes change it.
            int ow = originalImage.Width;
            int oh = originalImage.Height;

            //自动选择缩放模式
            if (mode == "Auto")
            {
                // Both ratios use integer division. Example: 4000 x 3000 for 400 x 400 gives 10
                // against 7, so W, and then 400 x 300. A width or height of 0 throws
                // DivideByZeroException here.
                if (originalImage.Width / width > originalImage.Height / height) mode = "W";
                else mode = "H";
            }
            switch (mode)
            {
                // HW draws the whole image into exactly width x height, so the aspect ratio can
                // change; a 0 there makes the Bitmap constructor throw.
                case "HW"://指定高宽缩放（可能变形）   
                    break;
                case "W"://指定宽，高按比例   
                    // Example with a 1600 x 1200 image: width 400 and height 0 give 400 x 300;
                    // width 0 and height 300 also give 400 x 300; both 0 keep 1600 x 1200. When
                    // both are given, height is recomputed from width.
                    if (width == 0 && height == 0)
                    {
                        towidth = originalImage.Width;
                        toheight = originalImage.Height;
                    }
                    else if (width == 0)
                    {
                        towidth = originalImage.Width * height / originalImage.Height;
                    }
                    else
                    {
                        toheight = originalImage.Height * width / originalImage.Width;
                    }
                    break;
                case "H"://指定高，宽按比例
                    // Height is kept and width derived: 1600 x 1200 at height 300 gives 400 x 300.
                    // Height 0 gives width 0, and the Bitmap constructor then throws.
                    towidth = originalImage.Width * height / originalImage.Height;
                    break;
                case "Cut"://指定高宽裁减（不变形）   
                    //原图的宽高比大于目标宽高比时，先从原图高度开始往目标宽高比切割并依此缩小。
                    if ((double)originalImage.Width / (double)originalImage.Height > (double)towidth / (double)toheight)
                    {
                        oh = originalImage.Height;
                        // A wider source keeps its full height and takes a centred strip of the
                        // target's aspect: 1600 x 1200 into 400 x 400 gives ow 1200 and x 200.
                        ow = originalImage.Height * towidth / toheight;
                        y = 0;
                        x = (originalImage.Width - ow) / 2;
                    }
                    else
                    {
                        //原图的宽高比小于目标宽高比时，先从原图宽度开始往目标宽高比切割并依此缩小。
                        ow = originalImage.Width;
                        // A taller source keeps its full width and takes a centred band: 1200 x
                        // 1600 into 400 x 400 gives oh 1200 and y 200.
                        oh = originalImage.Width * height / towidth;
                        x = 0;
                        y = (originalImage.Height - oh) / 2;
                    }
                    break;
                case "CutA"://根据大小按数学比例剪切（不变形）   
                    //根据大小按数学比例剪切（正方形）   
                    if (ow > towidth || oh > toheight)
                    {
                        if (ow > oh)
                        {
                            x = 0;
                            y = -(ow - oh) / 2;
                            oh = ow;
                        }
                        else
                        {
                            y = 0;
                            x = -(oh - ow) / 2;
                            ow = oh;
                        }
                    }
                    else
                    {
                        //源图片不足以截取时，则调整目标的大小
                        ////正右移、下移  
                        x = -(towidth - ow) / 2;
                        y = -(toheight - oh) / 2;
                        ow = towidth;
                        oh = toheight;
                    }
                    break;
                // Any other mode string leaves the size as given, just like HW.
                default:
                    break;
            }

            //新建一个bmp图片   
            Bitmap bitmap = new Bitmap(towidth, toheight);
            //新建一个画板   
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap);
            //设置高质量插值法   
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
            //设置高质量,低速度呈现平滑程度   
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            //清空画布并以白色背景色填充   
            g.Clear(System.Drawing.Color.White);
            //在指定位置并且按指定大小绘制原图片的指定部分   
            g.DrawImage(originalImage, new Rectangle(0, 0, towidth, toheight),
                new Rectangle(x, y, ow, oh),
                GraphicsUnit.Pixel);
            try
            {
                //以jpg格式保存缩略图
                bytes = BitmapImageHelper.BitmapToBytes(bitmap, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The caller's image is disposed here along with the canvas and the graphics,
                // whether or not encoding succeeded.
                originalImage.Dispose();
                bitmap.Dispose();
                g.Dispose();
            }

            return bytes;
        }

        /// <summary>
        /// 保存图片成JPG格式
        /// </summary>
        /// <param name="source"></param>
        /// <param name="background"></param>
        /// <param name="rect"></param>
        /// <param name="dstWidth"></param>
        /// <param name="dstHeight"></param>
        /// <param name="quality"></param>
        /// <returns></returns>
        public static byte[] GetJpgImage(
                System.Windows.UIElement source,
                System.Windows.Media.Brush background,
                Rect rect,
                double dstWidth,
                double dstHeight,
                int quality = 100)
        {
            // The larger scale factor is used, so the output covers both targets and can exceed
            // one of them. Example: a 200 x 100 element for 400 x 400 gives factors 2 and 4, so
            // scale 4 and an 800 x 400 image.
            double s1 = dstWidth / source.RenderSize.Width;
            double s2 = dstHeight / source.RenderSize.Height;
            if (s2 > s1)
            {
                s1 = s2;
            }

            return GetJpgImage(source, background, rect, s1, quality);
        }

        /// <summary>
        /// 保存图片成JPG格式
        /// </summary>
        /// <param name="source"></param>
        /// <param name="background"></param>
        /// <param name="rect"></param>
        /// <param name="scale"></param>
        /// <param name="quality"></param>
        public static byte[] GetJpgImage(
                System.Windows.UIElement source,
                System.Windows.Media.Brush background,
                Rect rect,
                double scale,
                int quality)
        {
            double actualHeight = source.RenderSize.Height;
            double actualWidth = source.RenderSize.Width;

            // rwidth holds the scaled height and becomes the bitmap's pixel height; both sizes are
            // truncated to whole pixels.
            double rwidth = actualHeight * scale;

            RenderTargetBitmap rtb = new RenderTargetBitmap((int)(actualWidth * scale), //width 
               (int)rwidth, //height 
               96, //dpi x 
               96, //dpi y 
               System.Windows.Media.PixelFormats.Pbgra32 // pixelformat 
               );
            DrawingVisual dv = new DrawingVisual();
            using (DrawingContext dc = dv.RenderOpen())
            {
                ScaleTransform sct = new ScaleTransform(scale, scale);
                // The scale transform is pushed first, so both rectangles are given in unscaled
                // element units and come out at the bitmap's size.
                dc.PushTransform(sct);
                // The background is drawn first so the element, drawn next through a VisualBrush,
                // lies on top of it; transparent parts of the element show the background in the
                // JPEG.
                dc.DrawRectangle(background,
                                 null,
                                 new Rect(new System.Windows.Point(0, 0),
                                               new System.Windows.Point(actualWidth, actualHeight)));
                VisualBrush vb = new VisualBrush(source);
                dc.DrawRectangle(vb, null, new Rect(new System.Windows.Point(0, 0),
                                                         new System.Windows.Point(actualWidth, actualHeight)));
            }
            rtb.Render(dv);
            JpegBitmapEncoder jpeg = new JpegBitmapEncoder();
            // QualityLevel accepts values from 1 to 100.
            jpeg.QualityLevel = quality;
            jpeg.Frames.Add(BitmapFrame.Create(rtb));
            byte[] output;
            using (MemoryStream ms = new MemoryStream())
            {
                jpeg.Save(ms);
                output = ms.ToArray();
            }

            return output;
        }
    }
}
