/*
 * Merges the packaged icon resource dictionary into the shared icon resources, then builds the
 * icon configuration on a background task. The task loads the stored IconCollectionKey setting or,
 * when it is absent, seeds it from the XML embedded in the icon resource assembly. It then applies
 * optional remove and add/modify patch files from UserSetting, sorts categories and icons, caches
 * both lists as JSON and saves the result back. Each patch file is deleted after it is applied, so
 * a patch runs once; a failing patch is logged and left on disk while the rest continues.
 */
using Miverio.IA.Client.Cache;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core.Serializer;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using RelationshipDepict.ServiceProxy;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;

namespace RelationshipDepict
{
    /// <summary>
    /// 创建用户默认资源文件
    /// </summary>
    public class IconResourceController
    {
        /// <summary>
        /// Returns right after starting the task, so the IconClassify and Icons cache entries are
        /// set only once the task finishes. Any failure in the outer block is logged and leaves
        /// them unset.
        /// </summary>
        public static void Init()
        {
            ResourceDictionary dictionary = new ResourceDictionary();
            dictionary.Source = new Uri($"/RelationshipDepict;component/RelationshipDepict/Resources/IconResource.xaml", UriKind.RelativeOrAbsolute);
            Miverio.IA.Client.Common.SystemContext.IconResource.MergedDictionaries.Add(dictionary);

            var amPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserSetting/IconConfigToAddMod.xml");
            var rmPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserSetting/IconConfigToRemove.xml");

            Task.Factory.StartNew(() =>
            {
                try
                {
                    IconConfig config;
                    var setting = RelationshipDepictProxy.Instance.GetSetting("IconCollectionKey");
                    if (setting == null)
                    {
                        //读取默认图标分类及配置
                        var asmLoad = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RelationshipDepict.IconResource.dll"));
                        var rsPath = asmLoad.GetName().Name + ".UserSetting.IconConfig.xml";
                        var stream = asmLoad.GetManifestResourceStream(rsPath);
                        var buff = new byte[stream.Length];
                        stream.Read(buff, 0, buff.Length);
                        config = new XmlSerializer<IconConfig>(Encoding.UTF8).DeserializeFromSteam(buff);

                        // The unpatched default is saved here before any patch applies; the
                        // patched and sorted config is saved again under the same key at the end.
                        setting = new SystemSettingDto
                        {
                            Key = "IconCollectionKey",
                            Value = JsonConvert.SerializeObject(config, Newtonsoft.Json.Formatting.Indented),
                            ModifyTime = DateTime.Now,
                            Descript = "图标分类配置"
                        };
                        RelationshipDepictProxy.Instance.SaveSetting(setting);
                    }
                    else
                    {
                        config = JsonConvert.DeserializeObject<IconConfig>(setting.Value);
                    }

                    //应用图标配置中待删除分类
                    if (File.Exists(rmPath))
                    {
                        try
                        {
                            var ser = new XmlSerializer<IconConfig>(rmPath, Encoding.UTF8);
                            var patch = ser.DeserializeFromFile();
                            // Drops every category whose Name, and every icon whose Key, appears
                            // in the remove patch; only names and keys are compared, and other
                            // fields in the patch are ignored.
                            config.Classifys = config.Classifys.Where(x => patch.Classifys.Find(y => y.Name == x.Name) == null).ToList();
                            config.Icons = config.Icons.Where(x => patch.Icons.Find(y => y.Key == x.Key) == null).ToList();
                            File.Delete(rmPath);
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.CatchAndLog(ex);
                        }
                    }
                    //应用图标配置更新、新增
                    if (File.Exists(amPath))
                    {
                        try
                        {
                            //子类置后，分类取最后的
                            var ser = new XmlSerializer<IconConfig>(amPath, Encoding.UTF8);
                            var patch = ser.DeserializeFromFile();
                            // Union followed by GroupBy and Last lets patch entries win: for a
                            // name present in both lists, the group holds the existing item before
                            // the patch item, so the patch version is kept. Names that exist only
                            // in the patch are added.
                            config.Classifys = config.Classifys.Union(patch.Classifys).GroupBy(x => x.Name).Select(x => x.Last()).ToList();
                            config.Icons = config.Icons.Union(patch.Icons).GroupBy(x => x.Key).Select(x => x.Last()).ToList();
                            File.Delete(amPath);
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.CatchAndLog(ex);
                        }
                    }

                    //排序
                    config.Classifys = config.Classifys.OrderBy(x => x.Sort).ThenBy(x => x.Name).ToList();
                    var idxRef = config.Classifys.Select(x => x.Name).ToList();
                    //子类排序
                    var icons2 = config.Icons.Where(x =>string.IsNullOrEmpty(x.Group));
                    // Grouped icons sort by their category's position in idxRef, then by Sort. An
                    // icon whose Group matches no category gets IndexOf -1 and sorts first.
                    // Ungrouped icons are added after the grouped ones. For example, categories
                    // [A, B] with icons B/1, A/2 and an ungrouped one give A/2, B/1, then the
                    // ungrouped icon.
                    config.Icons = config.Icons.Where(x => !string.IsNullOrEmpty(x.Group)).OrderBy(x => idxRef.IndexOf(x.Group)).ThenBy(x=>x.Sort).Union(icons2).ToList();
                    DataCache.Set("IconClassify", JsonConvert.SerializeObject(config.Classifys));
                    DataCache.Set("Icons", JsonConvert.SerializeObject(config.Icons));
                    // Stores the final config so that on a later start GetSetting returns it and
                    // the embedded default is not seeded again.
                    setting.Value = JsonConvert.SerializeObject(config, Newtonsoft.Json.Formatting.Indented);
                    RelationshipDepictProxy.Instance.SaveSetting(setting);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex);
                    return;
                }
            });
        }
    }
}
