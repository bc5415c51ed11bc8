/*
 * Converts images between WPF imaging types (BitmapImage, BitmapSource), GDI+ Bitmap, byte arrays,
 * Base64 text, image files and Image controls, and renders framework elements to temporary PNG
 * files. Most methods are standalone stateless conversions. A few chain others: ByteToControlImage
 * decodes bytes to a BitmapImage, re-encodes it as BMP into a Bitmap, then as PNG into a new Image
 * control, and both ToPictureFile overloads render an element and hand the result to
 * BitmapSourceToImageFile. Some methods catch exceptions and return null or nothing, while others
 * let them reach the caller, so callers must handle both outcomes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Image = System.Windows.Controls.Image;

namespace Miverio.IA.Client.Windows
{
    /// <summary>
    /// 在数据库存储照片，byte[]与BitmapImage的相互转换。
    /// </summary>
    public static class BitmapImageHelper
    {
        /// <summary>
        /// 照片在数据库中存储时，为byte数组。该方法转换为BitmapImage
        /// </summary>
        public static BitmapImage Byte2BitmapImage(byte[] by)
        {
            // Null or empty input yields null instead of an exception; by.Count() is the LINQ
            // count of the array, equal to its Length.
            if (by == null || by.Count() == 0)
            {
                return null;
            }

            var bi = new BitmapImage();
            using (var ms = new MemoryStream(by))
            {
                //必须
                ms.Position = 0;

                bi.BeginInit();

                // PreservePixelFormat keeps the pixel format stored in the data instead of
                // converting it to a default one.
                bi.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                // CacheOption is important because this way bitmap gets 
                // read by application while stream is still in scope
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.StreamSource = ms;

                bi.EndInit();
            }

            //在后台线程产生的bitmapImage，转为后台线程访问时会有问题，调用Freeze方法。
            bi.Freeze();
           
            // After freezing, the image is read-only, and any later attempt to change its
            // properties throws.
            return bi;

        }

        /// <summary>
        /// 根据BitmpImage的StreamSource获取图片的字节码。
        /// </summary>
        public static byte[] BitmapImageToByteArray(BitmapImage bmp)
        {
            // Returns null when the image has no StreamSource (for example one loaded from a
            // UriSource), when that stream is empty, or when reading fails, because the catch
            // discards the exception.
            byte[] by = null;
            try
            {
                Stream stream = bmp.StreamSource;
                if (stream != null && stream.Length > 0)
                {
                    //必须，否则会提示：在序列化期间发生不可恢复的错误
                    stream.Position = 0;
                    // Disposing the reader also closes the bitmap's own StreamSource, so a later
                    // call on the same image throws inside the try and returns null.
                    using (BinaryReader br = new BinaryReader(stream))
                    {
                        by = br.ReadBytes((int)stream.Length);
                    }
                }
            }
            catch
            {

            }


            return by;
        }

        /// <summary>
        /// 将BitmapSource转成BitmapImage
        /// </summary>
        public static BitmapImage BitmapSourceToBitmapImage(BitmapSource src)
        {
            // Re-encodes the source as JPEG in memory and decodes it back, so the result has no
            // alpha channel and loses some quality; any failure returns null.
            BitmapImage img = new BitmapImage();
            try
            {
                JpegBitmapEncoder pEncoder = new JpegBitmapEncoder();
                MemoryStream mStrem = new MemoryStream();
                pEncoder.Frames.Add(BitmapFrame.Create(src));
                pEncoder.Save(mStrem);
                img.BeginInit();
                // ToArray copies the encoded bytes, so closing mStrem afterwards does not touch
                // the image's stream, and BitmapImageToByteArray can later read those bytes back.
                img.StreamSource = new MemoryStream(mStrem.ToArray());
                img.EndInit();
                mStrem.Close();
            }
            catch (Exception)
            {
                img = null;
            }

            return img;
        }
        /// <summary>
        /// BitmapSource保存为图片文件
        /// </summary>
        public static void BitmapSourceToImageFile(BitmapSource src, string savePath, BitmapEncoder encoder = null)
        {
            // Every exception is swallowed, so a failed encode or write gives the caller no error
            // and may leave no file.
            try
            {
                // Without an encoder the file is written as PNG, whatever extension savePath has.
                if (encoder == null)
                {
                    encoder = new PngBitmapEncoder();
                }
                // The frame goes into the caller's encoder, and an encoder can be saved only once,
                // so a passed-in encoder cannot be reused for a second image.
                encoder.Frames.Add(BitmapFrame.Create(src));
                using (FileStream stream = new FileStream(savePath, FileMode.Create, FileAccess.ReadWrite))
                {
                    encoder.Save(stream);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// UI控件转图片（未验证）
        /// </summary>
        public static string ToPictureFile(this FrameworkElement element, double zoom = 1d)
        {
            // The file is written to the temp folder under a random GUID name and only its path is
            // returned; nothing here deletes it.
            string savePath = string.Format("{0}{1}.png", Path.GetTempPath(), Guid.NewGuid().ToString());
            // Dividing by zoom shrinks the size, and each side is then raised to at least 600 px.
            // Example: an 800 x 300 element gives 800 x 600 at zoom 1, and 600 x 600 at zoom 2
            // (400 and 150 are both raised).
            int w = (int)((element.ActualWidth) / zoom);
            int h = (int)((element.ActualHeight) / zoom);
            if (h < 600)
            {
                h = 600;
            }
            if (w < 600)
            {
                w = 600;
            }
            var rect = new Rect(0, 0, w, h);
            // At 96 DPI one device-independent unit maps to one pixel, so w and h are both layout
            // size and pixel size.
            RenderTargetBitmap bmp = new RenderTargetBitmap(w, h, 96, 96, System.Windows.Media.PixelFormats.Default);

            System.Windows.Size newSize = new System.Windows.Size(w, h);
            // Measuring and arranging at the bitmap size lays the element out to fill it, so
            // Render captures it at that size even if it was never shown.
            element.Measure(newSize);
            element.Arrange(new Rect(new System.Windows.Point(0, 0), newSize));
            bmp.Render(element);
            BitmapSourceToImageFile(bmp, savePath);
            return savePath;
        }
        /// <summary>
        /// UI控件转图片（未验证）
        /// </summary>
        public static string ToPictureFile(this FrameworkElement element, int width, int height)
        {
            string savePath = string.Format("{0}{1}.png", Path.GetTempPath(), Guid.NewGuid().ToString());
            // Same steps as the zoom overload, but with an explicit pixel size and a floor of 30
            // per side; for example, 20 x 500 becomes 30 x 500.
            if (height < 30)
            {
                height = 30;
            }
            if (width < 30)
            {
                width = 30;
            }
            var rect = new Rect(0, 0, width, height);
            RenderTargetBitmap bmp = new RenderTargetBitmap(width, height, 96, 96, System.Windows.Media.PixelFormats.Default);

            System.Windows.Size newSize = new System.Windows.Size(width, height);
            element.Measure(newSize);
            element.Arrange(new Rect(new System.Windows.Point(0, 0), newSize));
            bmp.Render(element);
            BitmapSourceToImageFile(bmp, savePath);
            return savePath;
        }

        /// <summary>
        /// 将流转换为BitmapImage
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static BitmapImage StreamToBitmapImage(Stream stream)
        {
            BitmapImage bmpImage = new BitmapImage();
            try
            {
                // Decoding can throw, for example on data that is not an image, and the catch
                // rethrows it to the caller.
                bmpImage.BeginInit();
                bmpImage.StreamSource = stream;
                bmpImage.EndInit();
            }
            catch (Exception)
            {
                bmpImage = null;
                throw;
            }
            return bmpImage;
        }


        /// <summary>
        /// Bitmap转byte[]
        /// </summary>
        /// <param name="bitmap">Bitmap对象</param>
        /// <param name="imgFormat">GIF=》System.Drawing.Imaging.ImageFormat.Gif</param>
        /// <returns>返回二进制</returns>
        public static byte[] BitmapToBytes(Bitmap bitmap, System.Drawing.Imaging.ImageFormat imgFormat = null)
        {

            MemoryStream stream = null;

            try
            {
                // JPEG is used when no format is given.
                if (imgFormat == null)
                {
                    imgFormat = System.Drawing.Imaging.ImageFormat.Jpeg;
                }
                stream = new MemoryStream();

                // Save writes the encoded image, so the returned bytes form a complete file in
                // imgFormat.
                bitmap.Save(stream, imgFormat);
                return stream.ToArray();
            }
            catch (ArgumentNullException ex)
            {
                throw ex;
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>
        /// byte[]转Bitmap
        /// </summary>
        /// <param name="Bytes">二进制</param>
        /// <returns>返回Bitmap对象</returns>
        public static Bitmap BytesToBitmap(byte[] Bytes)
        {

            MemoryStream stream = null;

            try
            {
                // Null input makes the MemoryStream constructor throw ArgumentNullException, which
                // is rethrown; stream is then still null, hence the check in finally.
                stream = new MemoryStream(Bytes);
                // GDI+ needs the source stream to stay open for the lifetime of a Bitmap built on
                // it, so the pixels are copied into a new Bitmap that has no tie to the stream
                // closed below.
                using (Bitmap temp = new Bitmap(stream))
                {
                    return new Bitmap(temp);
                }
            }
            catch (ArgumentNullException ex)
            {
                throw ex;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// 从BitmapSource到Bitmap
        /// </summary>
        /// <param name="bs">BitmapSource</param>
        /// <returns>Bitmap</returns>
        public static Bitmap BitmapFromSource(BitmapSource bs)
        {
            Bitmap DstBitmap;
            using (MemoryStream stream = new MemoryStream())
            {
                // The image passes to GDI+ through uncompressed BMP and uses the same
                // copy-before-dispose step as BytesToBitmap.
                BmpBitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bs));
                enc.Save(stream);
                using (Bitmap temp = new Bitmap(stream))
                {
                    DstBitmap = new Bitmap(temp);
                }
            }
            return DstBitmap;
        }

        /// <summary>
        /// Bitmap转Image控件
        /// </summary>
        /// <param name="bi">Bitmap图片</param>
        /// <returns>返回Image控件</returns>
        public static Image Bitmap2Image(Bitmap bi)
        {

            // The Bitmap is encoded as PNG, and a copy of those bytes becomes the StreamSource of
            // a BitmapImage shown by a new Image control.
            MemoryStream stream = new MemoryStream();

            bi.Save(stream, System.Drawing.Imaging.ImageFormat.Png);

            BitmapImage img = new BitmapImage();

            img.BeginInit();

            img.StreamSource = new MemoryStream(stream.ToArray());

            img.EndInit();
            stream.Dispose();
            // The caller's Bitmap is disposed here and must not be used after this call.
            bi.Dispose();
            return new Image { Source = img };
        }

        /// <summary>
        /// byte[]转Image控件
        /// </summary>
        /// <param name="bt">二进制</param>
        /// <returns>返回Image控件</returns>
        public static Image ByteToControlImage(byte[] bt)
        {
            // Null or empty bytes give a null BitmapImage, which BitmapFrame.Create rejects with
            // ArgumentNullException.
            return BitmapImageHelper.Bitmap2Image(BitmapImageHelper.BitmapFromSource(BitmapImageHelper.Byte2BitmapImage(bt)));
        }

        /// <summary>
        /// PNG格式的BitmapImage转换为Base64字符链
        /// </summary>
        /// <param name="bitmap">PNG格式的BitmapImage</param>
        /// <returns></returns>
        public static string PngBitmapImageToBase64String(this BitmapSource bitmap)
        {
            string result = string.Empty;
            using (MemoryStream ms = new MemoryStream())
            {
                PngBitmapEncoder pngBitmapEncoder = new PngBitmapEncoder();
                pngBitmapEncoder.Frames.Add(BitmapFrame.Create(bitmap));
                pngBitmapEncoder.Save(ms);
                // Save leaves the stream positioned at its end, so it is rewound before Read
                // copies back every encoded byte.
                ms.Position = 0L;
                byte[] byteArray = new byte[ms.Length];
                ms.Read(byteArray, 0, byteArray.Length);
                result = Convert.ToBase64String(byteArray);
            }
            return result;
        }

        /// <summary>
        /// Base64字符链转PNG格式的BitmapImage
        /// </summary>
        /// <param name="base64String">PNG格式的Base64字符链</param>
        /// <returns></returns>
        public static BitmapSource PngBitmapImageFromBase64String(this string base64String)
        {
            BitmapSource bitmap = null;
            // Convert throws FormatException on invalid Base64. OnLoad caching decodes all pixels
            // before the stream is disposed, and only the first frame is returned.
            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(base64String)))
            {
                bitmap = BitmapDecoder.Create(ms, BitmapCreateOptions.None,
                                              BitmapCacheOption.OnLoad).Frames.ElementAt(0);
            }
            return bitmap;
        }

        /// <summary>
        /// JPG格式的BitmapImage转换为Base64字符链
        /// </summary>
        /// <param name="bitmap">JPG格式的BitmapImage</param>
        /// <returns></returns>
        public static string JpegBitmapImageToBase64String(this BitmapSource bitmap)
        {
            string result = string.Empty;
            using (MemoryStream ms = new MemoryStream())
            {
                JpegBitmapEncoder jpegBitmapEncoder = new JpegBitmapEncoder();
                jpegBitmapEncoder.Frames.Add(BitmapFrame.Create(bitmap));
                jpegBitmapEncoder.Save(ms);
                ms.Position = 0L;
                byte[] byteArray = new byte[ms.Length];
                ms.Read(byteArray, 0, byteArray.Length);
                result = Convert.ToBase64String(byteArray);
            }
            return result;
        }

        /// <summary>
        /// 网络路径中的图片转换为Base64字符链
        /// </summary>
        /// <param name="uri">网络路径</param>
        /// <returns></returns>
        public static string ImageToBase64String(Uri uri)
        {
            string result = string.Empty;
            using (MemoryStream ms = new MemoryStream())
            {
                // The downloaded bytes are Base64-encoded as they are, in whatever format the
                // server sent, without being decoded.
                byte[] byteArray = GetImageByUri(uri);
                ms.Position = 0L;
                ms.Read(byteArray, 0, byteArray.Length);
                result = Convert.ToBase64String(byteArray);
            }
            return result;
        }

        /// <summary>
        /// Base64字符链转JPG格式的BitmapImage
        /// </summary>
        /// <param name="base64String">JPG格式的Base64字符链</param>
        /// <returns></returns>
        public static BitmapSource JpegBitmapImageFromBase64String(this string base64String)
        {
            BitmapSource bitmap = null;
            // The decoder detects the format from the data itself, so this method and the PNG one
            // both accept PNG or JPEG text.
            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(base64String)))
            {
                bitmap = BitmapDecoder.Create(ms, BitmapCreateOptions.None,
                                              BitmapCacheOption.OnLoad).Frames.ElementAt(0);
            }
            return bitmap;
        }

        public static byte[] GetImageByUri(Uri uri)
        {
            // The URI must give an HTTP response: any other response type makes the cast yield
            // null and the call throw. HTTP error statuses surface as WebException from
            // GetResponse.
            using (Stream imageStream = (WebRequest.Create(uri).GetResponse() as HttpWebResponse).GetResponseStream())
            {
                Byte[] imageBytes = new Byte[4096];
                int readByte;
                List<byte> bytelist = new List<byte>();
                // Read returns how many bytes it filled, which can be fewer than 4096; only that
                // many are copied, and 0 marks the end of the stream.
                while ((readByte = imageStream.Read(imageBytes, 0, 4096)) > 0)
                {
                    for (int i = 0; i < readByte; i++)
                    {
                        bytelist.Add(imageBytes[i]);
                    }
                }
                imageStream.Close();
                return bytelist.ToArray();
            }

        }
    }
}
