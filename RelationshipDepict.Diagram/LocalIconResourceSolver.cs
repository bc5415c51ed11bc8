/*
 * Registers each .jpg, .jpeg, .png or .bmp file directly inside the application's Resources/Images
 * folder as an icon. For every file, it builds a DataTemplate whose Image source is a BitmapImage
 * loaded through a site-of-origin pack URI. It adds that template to SystemContext.IconResource
 * under the file name without extension. It then appends a matching Icon record with Source
 * "local" to the JSON list held under the "Icons" cache key, which is written back after the loop.
 * If the folder is missing, nothing changes and the method still returns true.
 */
using Miverio.IA.Client.Windows;
using Newtonsoft.Json;
using RelationshipDepict.Diagram;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Icon = RelationshipDepict.Dto.Icon;
using Miverio.IA.Client.Common;

namespace RelationshipDepict.Diagram
{
    public class LocalIconResourceSolver
    {
        /// <summary>
        /// 初始化本地资源
        /// </summary>
        /// <returns></returns>
        public static bool InitLocalResource()
        {
            try
            {

                string jsonIcons = Miverio.IA.Client.Cache.DataCache.Get<string>("Icons");

                string resourceDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Images");
                // 检查目录是否存在
                if (Directory.Exists(resourceDir))
                {
                    // 定义常见的图片扩展名列表
                    var imageExtensions = new[] { ".jpg", ".jpeg", ".png", ".bmp" };

                    // 获取目录下的所有文件，并筛选出图片文件
                    var localImages = Directory.GetFiles(resourceDir, "*.*")
                                                 .Where(f => imageExtensions.Contains(Path.GetExtension(f), StringComparer.OrdinalIgnoreCase))
                                                 .ToArray();

                    // The cached value must be a JSON array of Icon. A missing entry makes
                    // deserialization throw, and a "null" value makes the later Find fail.
                    var icons = JsonConvert.DeserializeObject<List<Icon>>(jsonIcons);

                    foreach (var srcUrl in localImages)
                    {
                        //subpath of the source URL,
                        //Meaning the file name without the extension.
                        string subpath = Path.GetFileNameWithoutExtension(srcUrl);
                        // Rebuilds the full path from name and extension; for example,
                        // ...\Resources\Images\star.png gives subpath "star" and the same path.
                        string path = Path.Combine(resourceDir, subpath + Path.GetExtension(srcUrl));

                        //2、创建模板
                        Image image = new Image();
                        BitmapImage bitmapImage = new BitmapImage();

                        bitmapImage.BeginInit();
                        // Only the file name goes into the URI, which is enough because GetFiles
                        // above lists the top folder only.
                        bitmapImage.UriSource = new Uri($"pack://SiteOfOrigin:,,,/Resources/Images/{Path.GetFileName(path)}", UriKind.RelativeOrAbsolute);
                        bitmapImage.EndInit();

                        image.Source = bitmapImage;
                        image.Stretch = System.Windows.Media.Stretch.Uniform;
                        image.Width = 56;
                        image.Height = 56;

                        //模板
                        FrameworkElementFactory factory = new FrameworkElementFactory(typeof(Image));

                        factory.SetValue(Image.SourceProperty, image.Source);
                        DataTemplate dt2 = new DataTemplate(typeof(Image))
                        {
                            VisualTree = factory
                        };

                        // Files sharing a name with different extensions, such as star.png and
                        // star.jpg, share one key, so only whichever is listed first is
                        // registered.
                        if (!SystemContext.IconResource.Contains(subpath))
                        {
                            SystemContext.IconResource.Add(subpath, dt2);


                            var ico = new Icon();
                            ico.Key = subpath;
                            ico.Name = subpath;
                            ico.Type = "custom";
                            ico.Classify = "";
                            ico.Group = "";
                            ico.Sort = 1;
                            ico.Source = "local";
                            // An Icon already cached under the same key is kept unchanged, and no
                            // duplicate is added.
                            if (icons.Find(t => t.Key == ico.Key) == null)
                            {
                                icons.Add(ico);
                            }


                        }
                    } // end of foreach

                    //写入缓存
                    Miverio.IA.Client.Cache.DataCache.Set<string>("Icons", Newtonsoft.Json.JsonConvert.SerializeObject(icons));

                }

                return true;
            }
            catch (Exception ex)
            {
                // Any failure reaches the caller, so the method never returns false.
                throw ex;
            }

        }
    }
}
