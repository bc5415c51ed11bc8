/*
 * Fetches images and files for the UI in three ways. DownLoad queues an id for one background
 * loop, which gets the bytes from an in-memory cache or from NewFileServiceProxy and hands one
 * BitmapImage to every waiting callback on the UI thread. The reality-image methods download from
 * a NewAttachHelper URL on OneTaskScheduler and keep the file in TempPath. DownLoadUrlImageBytes
 * blocks while it downloads a URL once, through a temporary file, and reuses the saved copy
 * afterwards.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.LogService.LogLocal;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Controls.Attachment
{
    public class DownLoadImageHelper
    {
        private static object lockObj = new object();
        static DownLoadImageHelper()
        {
            // The worker starts on first use of the class and its loop never exits, so it runs for
            // the life of the process.
            BackgroundWorker bw = new BackgroundWorker();

            // Starts signalled, so the first pass finds the queue empty, resets the event and then
            // sleeps until DownLoad sets it.
            @event = new ManualResetEvent(true);
            bw.DoWork += new DoWorkEventHandler(bw_DoWork);
            bw.RunWorkerAsync();
        }
        /// <summary>
        /// Queued ids, each held at most once; always locked, since DownLoad adds from caller
        /// threads while the worker removes.
        /// </summary>
        private static readonly List<String> _waittingList = new List<string>();


        /// <summary>
        /// Callbacks per id. Keys are never removed, only emptied once their callbacks have run.
        /// </summary>
        private static readonly ConcurrentDictionary<string, List<Action<ImageSource>>> _waittingDic = new ConcurrentDictionary<string, List<Action<ImageSource>>>();

        private static ManualResetEvent @event;

        /// <summary>
        /// 单线程任务调度器
        /// </summary>
        private static LimitedConcurrencyLevelTaskScheduler OneTaskScheduler = new LimitedConcurrencyLevelTaskScheduler(1);

        /// <summary>
        /// Takes one id per pass, gets its bytes, then builds the image and runs the callbacks on
        /// the UI thread. The outer catch keeps one failing pass from ending the loop, and with it
        /// all image loading.
        /// </summary>
        private static void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            string _tempPath = NewAttachHelper.TempPath;
            while (true)
            {
                try
                {
                    @event.WaitOne();
                    string result = string.Empty;
                    lock (_waittingList)
                    {
                        // LastOrDefault serves the newest request first: a queue of a, b, c yields
                        // c, then b, then a, unless more ids arrive meanwhile.
                        result = _waittingList.LastOrDefault();
                        if (result == null)
                        {
                            // The reset happens inside the lock, and DownLoad adds and sets under
                            // the same lock, so an id added at this moment still wakes the worker.
                            @event.Reset();
                            continue;
                        }
                        _waittingList.Remove(result);
                    }
                    List<Action<ImageSource>> dic;
                    if (_waittingDic.TryGetValue(result, out dic))
                    {
                        byte[] _bydata = new byte[0];
                        if (ImagesCache.ContainsKey(result))
                        {
                            _bydata = ImagesCache[result];
                        }
                        else
                        {
                            Guid guid;
                            if (Guid.TryParse(result, out guid))
                            {
                                var _imageUrl = NewAttachHelper.GetImageUrl(result);
                                try
                                {
                                    using (Stream st = NewFileServiceProxy.Instance.DownloadFile(guid))
                                    {
                                        System.IO.MemoryStream stream = new System.IO.MemoryStream();
                                        st.CopyTo(stream);
                                        _bydata = stream.ToArray();
                                        stream.Close();
                                        stream.Dispose();
                                    }
                                    // Only successful downloads are cached and nothing is evicted,
                                    // so each id is fetched successfully at most once per process.
                                    ImagesCache.Add(result, _bydata);
                                }
                                catch (Exception ex)
                                {
                                    // After a failure, or for an id that is not a GUID, the bytes
                                    // stay empty and the callbacks stay listed; they run only if
                                    // the same id is requested again and succeeds.
                                    LogLocalFactory.LogError(string.Format("下载图片失败附件Id：[{0}]！", result), ex);
                                }
                            }
                        }
                        // The BitmapImage is built on the UI thread so it belongs to the thread
                        // whose controls receive it.
                        ViewModelBase.InvokeOnUIThread(() =>
                        {
                            try
                            {
                                if (_bydata.Length > 0)
                                {


                                    BitmapImage _bitmapSource = new BitmapImage();
                                    _bitmapSource.BeginInit();
                                    // With CacheOption.None the image reads its stream when
                                    // decoding, so this MemoryStream is kept open and not
                                    // disposed.
                                    _bitmapSource.CacheOption = BitmapCacheOption.None;
                                    _bitmapSource.StreamSource = new System.IO.MemoryStream(_bydata);
                                    _bitmapSource.EndInit();

                                    // Loops over a copy because each callback is removed from the
                                    // live list inside the loop. All callbacks share one
                                    // BitmapImage.
                                    foreach (var item in dic.ToList())
                                    {
                                        item.Invoke(_bitmapSource);
                                        dic.Remove(item);
                                    }
                                }

                            }
                            catch (Exception ex)
                            {
                                LogLocalFactory.LogError(ex.Message, ex);
                            }
                        });
                    }
                }
                catch (Exception ex)
                {
                    LogLocalFactory.LogError(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Returns at once; the callback later runs on the UI thread. Null or blank ids are
        /// ignored, and their callback never runs.
        /// </summary>
        public static void DownLoad(string guid, Action<ImageSource> complated)
        {
            if ((string.IsNullOrWhiteSpace(guid)))
            {
                return;
            }
            // Two calls for the same id before the worker takes it leave one queued id with two
            // callbacks, and one download serves both.
            _waittingDic.AddOrUpdate(guid, new List<Action<ImageSource>> { complated }, (key, oldvalue) =>
            {
                oldvalue.Add(complated);
                return oldvalue;
            });
            lock (_waittingList)
            {
                // The event is set only when a new id joins the queue, which wakes a waiting
                // worker.
                if (!_waittingList.Contains(guid))
                {
                    _waittingList.Add(guid);
                    @event.Set();
                }
            }
        }

        /// <summary>
        /// 获取默认图片的地址
        /// </summary>
        /// <param name="guid"></param>
        private static Uri GetImageDefaultUrl(string guid)
        {
            if (string.IsNullOrEmpty(guid))
            {
                return null;
            }
            string webUri = ConfigurationManager.AppSettings["WebServerUrl"];
            if (string.IsNullOrEmpty(webUri))
            {
                return null;
            }

            return new Uri(string.Format("{0}/Resources/Image/Default/{1}.png", webUri, guid));
        }

        #region  RealityImage


        /// <summary>
        /// 下载Gif格式
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="complated"></param>
        public static void DownLoadRealityImage(string guid, Action<string> complated)
        {
            // The file goes to TempPath as <id>.reality.vtaimg. If it already exists, the callback
            // runs at once on the caller's thread; otherwise it runs on the scheduler's thread
            // after the download, and not at all for a non-GUID id or a failed download.
            string _tempPath = NewAttachHelper.TempPath;
            WebClient wb = new WebClient();
            var _filePath = string.Format("{0}/{1}{2}", _tempPath, guid, ".reality.vtaimg");
            if (!File.Exists(_filePath))
            {

                // The file check is made before queueing, so two calls for one id before the file
                // exists queue two downloads, and the later write replaces the first.
                new TaskFactory(OneTaskScheduler).StartNew(() =>
                {

                    Guid _guid;
                    if (Guid.TryParse(guid, out _guid))
                    {
                        var _imageRealityUri = NewAttachHelper.GetRealityImageUrl(guid);
                        try
                        {
                            var contentbyte = wb.DownloadData(_imageRealityUri);
                            File.WriteAllBytes(_filePath, contentbyte);
                            contentbyte = null;
                            complated.Invoke(_filePath);
                        }
                        catch (Exception ex)
                        {
                            LogLocalFactory.LogError(string.Format("从文件服务器下载图片失败附件Id：[{0}]！", guid), ex);
                        }
                    }
                });
            }
            else
            {
                complated.Invoke(_filePath);
            }

        }

        /// <summary>
        ///  下载Gif 格式转换成字节
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="complated"></param>
        public static void DownLoadRealityImageBytes(string guid, Action<string, byte[]> complated)
        {
            string _tempPath = NewAttachHelper.TempPath;
            WebClient wb = new WebClient();
            // Same flow as DownLoadRealityImage; the callback also gets the bytes, either as
            // downloaded or as read back from the existing file.
            var _filePath = string.Format("{0}/{1}{2}", _tempPath, guid, ".reality.vtaimg");
            if (!File.Exists(_filePath))
            {

                new TaskFactory(OneTaskScheduler).StartNew(() =>
                {

                    Guid _guid;
                    if (Guid.TryParse(guid, out _guid))
                    {
                        var _imageRealityUri = NewAttachHelper.GetRealityImageUrl(guid);
                        try
                        {
                            var contentbyte = wb.DownloadData(_imageRealityUri);
                            File.WriteAllBytes(_filePath, contentbyte);
                            complated.Invoke(_filePath, contentbyte);
                        }
                        catch (Exception ex)
                        {
                            LogLocalFactory.LogError(ex.Message, ex);
                        }
                    }
                });
            }
            else
            {
                FileInfo fi = new FileInfo(_filePath);
                byte[] _bdata = new byte[fi.Length];
                using (FileStream _fstream = new FileStream(_filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    _fstream.Read(_bdata, 0, (int)fi.Length);
                    _fstream.Close();
                    _fstream.Dispose();
                }

                complated.Invoke(_filePath, _bdata);
            }

        }
        #endregion




        #region  下载Url

        private static List<Task> ImgWaittingList = new List<Task>();
        private static Dictionary<string, byte[]> ImagesCache = new Dictionary<string, byte[]>();
        private static Dictionary<string, string> ImgList = new Dictionary<string, string>();
        private static AutoResetEvent _Img_Sigh = new AutoResetEvent(false);
        private static AutoResetEvent _ImgWait_Sigh = new AutoResetEvent(true);


        /// <summary>
        /// 下载Url模型图片
        /// </summary>
        /// <param name="url"></param>
        /// <param name="complated"></param>
        public static void DownLoadUrlImageBytes(string url, Action<string, byte[]> complated)
        {
            bool _fileNo = false;
            string _filePath = "";
            // Runs on the calling thread, so this method blocks for the whole download.
            DownloadLabFile(url, out _fileNo, out _filePath);
            if (string.IsNullOrEmpty(_filePath) || _fileNo)
            {
                // Thrown, without a message, when no local path was produced or the server
                // returned a web error.
                throw new Exception();
            }
            FileInfo fi = new FileInfo(_filePath);
            byte[] _bdata = new byte[fi.Length];
            using (FileStream _fstream = new FileStream(_filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                _fstream.Read(_bdata, 0, (int)fi.Length);
                _fstream.Close();
                _fstream.Dispose();
            }

            complated.Invoke(_filePath, _bdata);
        }
        /// <summary>
        /// 下载文件到临时文件夹,返回本地文件路径
        /// </summary>
        /// <param name="url"></param>
        /// <param name="filemiss">是否下载文件不存在</param>
        /// <param name="filePath"></param>
        private static void DownloadLabFile(string url, out bool filemiss, out string filePath)
        {
            // Outputs start empty and false, so early returns mean no file. Exceptions go to
            // ExceptionHelper.Show instead of propagating.
            filePath = "";
            filemiss = false;
            try
            {
                string LabFileName = GetLabFileName(url);
                LabFileName = Path.GetFileName(LabFileName);
                if (String.IsNullOrEmpty(LabFileName))
                {
                    return;
                }
                // Plain concatenation: TempPath must already end with a directory separator for
                // the file to land inside it.
                filePath = string.Format("{0}{1}", NewAttachHelper.TempPath, Path.GetFileName(LabFileName));
                // An existing file counts as a finished download, which holds because HttpDownload
                // only creates that name after a complete transfer.
                if (System.IO.File.Exists(filePath))
                {
                    return;
                }
                else
                {
                    if (HttpDownload(url, filePath, out filemiss))
                    {
                        if (!System.IO.File.Exists(filePath))
                        {
                            filePath = "";
                        }
                        return;//下载成功
                    }
                    else
                    {
                        filePath = "";
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex);
            }
        }
        /// <summary>
        /// Streams the response into a temporary file and moves it to Path only when complete, so a
        /// partial transfer never appears under the final name. Returns false on any failure;
        /// fileMiss is true only for a WebException.
        /// </summary>
        public static bool HttpDownload(string url, string Path, out bool fileMiss, string fileExtend = "")
        {
            fileMiss = false;
            string tempPath = System.IO.Path.GetDirectoryName(Path) + @"\temp";
            System.IO.Directory.CreateDirectory(tempPath); //创建临时文件目录
            // Example: Path C:\Tmp\a.png without fileExtend gives C:\Tmp\temp\a.png.temp. A
            // leftover temp file is deleted first because the stream below appends.
            string tempFile = tempPath + @"\" + System.IO.Path.GetFileName(Path) + (fileExtend == "" ? ".temp" : fileExtend); //临时文件           
            if (System.IO.File.Exists(tempFile)) //存在则删除
            {
                System.IO.File.Delete(tempFile);
            }
            // File.Move throws if Path already exists; the catch then returns false with fileMiss
            // left false.
            try
            {
                using (FileStream fs = new FileStream(tempFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                //从服务端获取文件流
                using (System.IO.Stream responseSteam = ((HttpWebResponse)HttpWebRequest.Create(url).GetResponse()).GetResponseStream())
                {
                    //接收缓冲区
                    byte[] bArr = new byte[1024];
                    int size = responseSteam.Read(bArr, 0, bArr.Length);

                    //写入本地文件

                    while (size > 0)
                    {
                        fs.Write(bArr, 0, size);
                        size = responseSteam.Read(bArr, 0, bArr.Length);
                    }
                    //关闭流
                    fs.Close();
                    responseSteam.Close();
                }

                //下载成功移动文件
                System.IO.File.Move(tempFile, Path);
                return true;
            }
            catch (Exception ex)
            {
                if (ex is WebException)
                {
                    fileMiss = true;  //服务器异常不存在该文件
                }
                return false;
            }
        }

        /// <summary>
        /// Without a query the name is the last path segment; with one it is the last non-empty
        /// query token. new Uri throws for relative or malformed URLs.
        /// </summary>
        public static string GetLabFileName(string url)
        {
            string query = new Uri(url).Query; //?ft=img&version=1&guid=80c551a57d324da3b5de7618fd7da851
            string fileName = System.IO.Path.GetFileName(url);
            if (!string.IsNullOrEmpty(query))
            {
                // Example: query ?a=1&b=xyz gives xyz, but ?a=1&b= gives b, because the empty
                // entry after the last = is removed.
                fileName = query.Split(new string[] { "?", "&", "=" }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
            }
            return fileName;
        }
        #endregion
    }
}
