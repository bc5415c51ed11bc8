/*
 * Static helper that moves attachments between the client and the file service reached through
 * NewFileServiceProxy.Instance. An upload first registers a local file with CreateFile; only when
 * the server reports no existing copy does it run a chunked upload, whose task is held in
 * _upload_tasks, and the result is reported through a four-argument callback. Files downloaded for
 * viewing go into TempPath, one folder per file Guid, and are tracked in _attach_handles so that
 * concurrent opens of one Guid share a single download. They stay held open read-only until
 * ClearAttachCache releases and deletes them. Other members build file-server URLs, load images,
 * save copies elsewhere and hash local files.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.LogService.LogLocal;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Miverio.IA.Client.Controls.Attachment
{
    //添加附件帮助类
    public static class NewAttachHelper
    {
        #region 本地方法(附件上传)

        /// <summary>
        /// Chunk-upload tasks still in flight, added and removed under a lock on the list itself,
        /// so that ClearAttachCache can wait for them before clearing.
        /// </summary>
        private static List<Task> _upload_tasks = new List<Task>();

        /// <summary>
        /// Cache entry for one downloaded attachment, shared by every DownloadAndOpen call for the
        /// same Guid. FileOK is set once the file is on disk and held open, or when the cache is
        /// cleared. HoldingStream is non-null only after a completed download.
        /// </summary>
        internal class AttachFileHandle
        {
            public Guid GUID { get; set; }
            public FileInfo File { get; set; }
            public FileStream HoldingStream { get; set; }
            public String FileName { get; set; }
            internal ManualResetEventSlim FileOK = new ManualResetEventSlim();
        }

        /// <summary>
        /// 文件上传
        /// </summary>
        /// <param name="paths"></param>
        /// <param name="token"></param>
        /// <param name="fileOkAction"></param>
        /// <param name="Completed"></param>
        public static void BeginUploadFilesReturnFullName(List<string> paths,
            CancellationToken token,
            Action<AttachModel, bool, bool, bool> fileOkAction = null,
            Action Completed = null)
        {
            // A null or empty list still calls Completed, so callers always get the completion
            // signal.
            if (paths == null || paths.Count == 0)
            {
                if (null != Completed)
                {
                    Completed();
                }
                return;
            }

            // Files are uploaded one after another. Each continuation increments the captured
            // index and calls uploadAction again, so at most one CreateFile step runs at a time.
            // The chain moves on as soon as the returned task finishes, which is before that
            // file's chunk upload has completed.
            int index = 0;
            Action uploadAction = null;
            uploadAction = () =>
            {
                BeginUploadFileRetrunFullName(paths[index], fileOkAction).ContinueWith(g =>
                {
                    index++;
                    // Cancellation is checked only between files, so the current file is never
                    // interrupted; Completed runs once, either after the last file or on
                    // cancellation.
                    if (index >= paths.Count || token.IsCancellationRequested)
                    {
                        if (null != Completed)
                        {
                            Completed();
                        }
                        return;
                    }
                    else
                    {
                        uploadAction();
                    }
                });
            };
            uploadAction();
        }

        public static Task<Guid> BeginUploadFileRetrunFullName(string path, Action<AttachModel, bool, bool, bool> fileOkAction = null)
        {
            bool isFaulted = false;
            // A missing file only marks the upload as failed here, and its length is taken as
            // zero.
            if (!File.Exists(path))
            {
                isFaulted = true;
                LogLocalFactory.LogInfo("本地文件找不到");
            }
            // A FileInfo is built even for a missing path, so that dto still gets a name and an
            // extension for the failure callback.
            FileInfo info = new FileInfo(path);
            long length = isFaulted ? 0 : info.Length;
            // Zero-length files are refused with the same failure flag as missing ones.
            if (!isFaulted && length == 0)
            {
                isFaulted = true;
                LogLocalFactory.LogInfo("不允许上传空文件");
            }
            AttachModel dto = new AttachModel
            {
                Id = Guid.NewGuid().ToString(),
                FileName = info.Name,
                FileSize = length,
                Extension = info.Extension,
                FileFullName = path,
                IsSuccess = false
            };

            byte[] md5 = null;
            bool exist = false;
            bool isused = false;
            // Created cold so that the continuation below is attached before the task is started.
            // The out values exist and md5 are written inside the task and read later by the
            // continuation through the captured locals.
            Task<Guid> taskPre = new Task<Guid>(() =>
            {
                if (isFaulted)
                {
                    return Guid.Empty;
                }
                else
                {
                    try
                    {
                        return NewFileServiceProxy.Instance.CreateFile(path, out exist, out md5);
                    }
                    catch (Exception ex)
                    {
                        // A match on this fixed message text sets isused, which reaches the
                        // callback as its fourth argument. Every exception here ends as Guid.Empty
                        // instead of a faulted task.
                        if (ex.Message.IndexOf("正由另一进程使用，因此该进程无法访问此文件") != -1)
                        {
                            isused = true;
                        }
                        isFaulted = true;
                        LogLocalFactory.LogError(ex.Message, ex);
                        return Guid.Empty;
                    }
                }
            });

            Task<Guid> continueTask = taskPre.ContinueWith(t =>
            {
                // A Guid.Empty result covers both pre-check failures and caught service errors.
                // The callback then runs on its own task with isFaulted true, and the returned
                // task yields Guid.Empty.
                if (t.IsFaulted || t.Result == Guid.Empty || t.Exception != null)
                {
                    LogLocalFactory.LogInfo("上传文件失败");
                    isFaulted = true;
                    if (fileOkAction != null)
                    {
                        new Task(() => fileOkAction(dto, exist, isFaulted, isused)).Start();
                    }

                    return Guid.Empty;
                }
                dto.FileID = t.Result.ToString();
                dto.IsSuccess = true;
                dto.Md5 = md5;
                // When the server reports that it already holds the content, no bytes are sent and
                // the callback fires at once with exist true.
                if (!exist)
                {
                    LogLocalFactory.LogInfo("即将启动" + info.Length.FileSizeString() + "的文件上传" + t.Result.ToString());
                    // The returned task is started explicitly below, after it has been registered
                    // in _upload_tasks and its continuation attached, so ClearAttachCache cannot
                    // miss it.
                    Task<Guid> task = NewFileServiceProxy.Instance.UploadFileTrunkAsync(t.Result, info);
                    lock (_upload_tasks)
                    {
                        _upload_tasks.Add(task);
                    }
                    task.ContinueWith((Task<Guid> ut) =>
                    {
                        lock (_upload_tasks)
                        {
                            _upload_tasks.Remove(ut);
                        }

                        // An upload result of Guid.Empty flips the shared isFaulted flag before
                        // the callback reads it. dto.IsSuccess was already set true above and is
                        // not reset here.
                        if (ut.Result == Guid.Empty)
                        {
                            isFaulted = true;
                        }

                        if (fileOkAction != null)
                        {
                            new Task(() => fileOkAction(dto, exist, isFaulted, isused)).Start();
                        }
                    });
                    task.Start();
                }
                else
                {
                    if (fileOkAction != null)
                    {
                        new Task(() => fileOkAction(dto, exist, isFaulted, isused)).Start();
                    }
                }
                // The returned task carries the server file id even while the chunk upload is
                // still running in the background.
                return t.Result;

            });
            taskPre.Start();

            return continueTask;
        }

        /// <summary>
        /// Blocks the calling thread until the whole file has been downloaded. The bytes are used
        /// only to confirm that data exists; the image itself is loaded from the picture.ashx URL.
        /// </summary>
        public static BitmapImage GetImageAsync(Guid guid)
        {
            if (guid == Guid.Empty)
            {
                return null;
            }
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.None;
            Task<byte[]> task = NewFileServiceProxy.Instance.DownloadFileAsync(guid);
            task.Wait();
            if (task.Result == null || task.Result.Length == 0)
            {
                //没取到数据
                string str = "下载图片失败:" + guid.ToString();
                LogLocalFactory.LogError(str, new Exception(str));
                image.UriSource = null;
            }
            else
            {
                image.UriSource = NewAttachHelper.GetImageUrl(guid.ToString());
            }
            image.EndInit();
            return image;
        }

        /// <summary>
        /// The download stream is copied into a MemoryStream that is left open, because with
        /// CacheOption None the bitmap keeps reading from its StreamSource after EndInit, once the
        /// download stream has been disposed.
        /// </summary>
        public static BitmapImage GetImage(Guid guid)
        {
            if (guid == Guid.Empty)
            {
                return null;
            }
            BitmapImage destination = new BitmapImage();
            using (Stream pictureStream = NewFileServiceProxy.Instance.DownloadFile(guid))
            {
                MemoryStream outstream = new MemoryStream();
                pictureStream.CopyTo(outstream);
                outstream.Position = 0;
                outstream.Seek(0, SeekOrigin.Begin);
                destination.BeginInit();
                destination.CacheOption = BitmapCacheOption.None;
                destination.StreamSource = outstream;
                destination.EndInit();
            }
            return destination;
        }

        public static Uri GetImageUrl(string guid)
        {
            // The empty Guid's text yields null instead of a URL. The id is appended to the query
            // string unchanged.
            if (guid == Guid.Empty.ToString())
            {
                return null;
            }
            return new Uri(new Uri(ServiceConsts.FileServerUrl), "picture.ashx?id=" + guid);
        }

        public static Uri GetRealityImageUrl(string guid)
        {
            if (guid == Guid.Empty.ToString())
            {
                return null;
            }
            return new Uri(new Uri(ServiceConsts.FileServerUrl), "picture.ashx?imagetype=reality&id=" + guid);
        }

        public static Uri GetFileUrl(string guid)
        {
            if (guid == Guid.Empty.ToString())
            {
                return null;
            }
            return new Uri(new Uri(ServiceConsts.FileServerUrl), "file.ashx?id=" + guid.ToString());
        }

        #region 打开附件并返回打开附件任务
        /// <summary>
        /// Returns null rather than a task for an empty Guid, so callers must check for null. The
        /// handle is looked up and inserted under one lock, so for each Guid only the first caller,
        /// where isNew is true, downloads and later callers reuse its handle.
        /// </summary>
        public static Task DownloadAndOpen(Guid guid, string fileName)
        {
            //这个方法是客服端调用的，因此暂时没有对服务端的unity依赖
            if (guid == Guid.Empty)
            {
                return null;
            }

            AttachFileHandle handle = null;
            bool isNew = false;
            lock (_attach_handles)
            {
                if (!_attach_handles.TryGetValue(guid, out handle))
                {
                    handle = new AttachFileHandle()
                    {
                        GUID = guid,
                        FileName = fileName
                    };
                    _attach_handles[guid] = handle;
                    isNew = true;
                }
            }

            if (!isNew)
            {
                //已下载并缓存
                Task task;

                // A non-null HoldingStream means the file is already downloaded and held, so the
                // file is opened straight away.
                if (handle.HoldingStream != null)
                {
                    //持有流且已打开
                    task = new Task(() =>
                    {
                        try
                        {
                            Process p = Process.Start(handle.File.FullName); //WaitForInputIdle只能用于Win32
                            if (p != null)
                            {
                                p.WaitForInputIdle(WAIT_FOR_PROCESS_START);
                            }
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                    });
                }
                else
                {
                    // Another call is still downloading this Guid. This task waits up to 30
                    // seconds for FileOK and gives up quietly on timeout, or when ClearAttachCache
                    // has nulled File.
                    task = new Task(() =>
                    {
                        //等待另一个任务已下载
                        if (!handle.FileOK.Wait(TimeSpan.FromSeconds(30)))
                        {
                            LogLocalFactory.LogError("等另一个任务下载没等来!", new TimeoutException(guid.ToString()));
                            return;
                        }
                        if (handle.File == null)
                        {
                            return;
                        }

                        try
                        {
                            var p = Process.Start(handle.File.FullName);//WaitForInputIdle只能用于Win32
                            if (p != null)
                            {
                                p.WaitForInputIdle(WAIT_FOR_PROCESS_START);
                            }
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                    });
                }
                task.Start();
                return task;
            }
            else
            {
                Task task = new Task(() =>
                {
                    try
                    {
                        FileInfoWithoutMD5Dto file = NewFileServiceProxy.Instance.GetFileInfo(guid);
                        if (file == null)
                        {
                            LogLocalFactory.LogError("文件服务器找不到文件!", new FileNotFoundException(guid.ToString()));
                            throw new FileNotFoundException(guid.ToString());
                        }
                        // Files go to TempPath\<guid>\<fileName>. EnsureWithinFolder throws if
                        // fileName would resolve outside that folder, for example through "..\".
                        string tempDir = Path.Combine(TempPath, guid.ToString());
                        if (!Directory.Exists(tempDir))
                        {
                            Directory.CreateDirectory(tempDir);
                        }

                        string pathFile = Path.Combine(tempDir, fileName);
                        EnsureWithinFolder(tempDir, pathFile);
                        //不需要解压，取出即附件
                        if (!File.Exists(pathFile))
                        {
                            // An existing temp file is reused without downloading again. In both
                            // branches handle.File is set before FileOK is signalled.
                            handle.File = new FileInfo(pathFile);
                            using (FileStream destination = new FileStream(pathFile, FileMode.Create, FileAccess.Write, FileShare.None))
                            {
                                using (Stream stream = NewFileServiceProxy.Instance.DownloadFile(guid))
                                {
                                    stream.CopyTo(destination);
                                    destination.Flush();
                                    stream.Close();
                                    destination.Close();
                                }
                            }
                        }
                        else
                        {
                            handle.File = new FileInfo(pathFile);
                        }

                        //只读模式再次打开
                        File.SetAttributes(pathFile, handle.File.Attributes | FileAttributes.ReadOnly);
                        // The read-only attribute plus this shared-read stream keep the cached
                        // copy in place while readers can still open it. The stream stays open
                        // until ClearAttachCache disposes it.
                        handle.HoldingStream = new FileStream(pathFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                        // Signalling here releases any callers waiting in the branch above before
                        // the viewer is launched.
                        handle.FileOK.Set();
                        try
                        {
                            Process p = Process.Start(handle.File.FullName);//WaitForInputIdle只能用于Win32
                            if (p != null)
                            {
                                // WAIT_FOR_PROCESS_START caps the wait at 5 seconds.
                                p.WaitForInputIdle(WAIT_FOR_PROCESS_START);
                            }//文件打开需要0.01-0.02s, 本机设立的5秒阈值足以覆盖客户端崩溃情况(限本机)
                        }
                        catch (Exception ex)
                        {
                            LogLocalFactory.LogError(ex.Message, ex);
                            throw ex;
                        }
                    }
                    catch (InvalidDataException e)
                    {
                        // On any failure the handle is dropped so the next call for this Guid
                        // downloads again. FileOK is not set on this path, so callers already
                        // waiting return after their 30-second timeout.
                        lock (_attach_handles)
                        {
                            _attach_handles.Remove(guid);
                        }
                        LogLocalFactory.LogError("服务端的文件还没上传完", e);
                        throw e;
                    }
                    catch (Exception ex)
                    {
                        lock (_attach_handles)
                        {
                            _attach_handles.Remove(guid);
                        }
                        LogLocalFactory.LogError("文件服务未知错误", ex);
                        throw ex;
                    }
                });
                task.Start();
                return task;
            }
        }
        #endregion 打开附件并返回打开附件任务

        #region 清除所有附件缓存
        /// <summary>
        /// Waits up to 8 seconds for running chunk uploads and then forgets them whether or not
        /// they have finished.
        /// </summary>
        public static void ClearAttachCache()
        {
            //等附件都传完
            Task.WaitAll(_upload_tasks.ToArray(), TimeSpan.FromSeconds(8));

            AttachFileHandle[] handles;
            lock (_upload_tasks)
            {
                _upload_tasks.Clear();
            }
            // The handles are snapshotted and the dictionary cleared under the lock, so the slow
            // file deletion below runs without holding it.
            lock (_attach_handles)
            {
                handles = _attach_handles.Values.ToArray();
                _attach_handles.Clear();
            }
            foreach (var handle in handles)
            {
                try
                {
                    // The held stream is disposed first, because the file cannot be deleted while
                    // it is open.
                    if (handle.HoldingStream != null)
                    {
                        handle.HoldingStream.Dispose();
                        handle.HoldingStream = null;
                    }

                    if (handle.File != null)
                    {
                        string dir = Path.Combine(TempPath, handle.GUID.ToString());
                        if (Directory.Exists(dir))
                        {
                            foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                            {
                                // The read-only attribute set in DownloadAndOpen is removed first,
                                // because Directory.Delete fails on read-only files.
                                File.SetAttributes(f, FileAttributes.Normal);
                            }
                            Directory.Delete(dir, true);
                        }
                        handle.File = null;
                    }
                    // Waking any waiters lets them see File as null and return instead of sitting
                    // out the 30-second timeout.
                    handle.FileOK.Set();
                }
                catch (Exception ex)
                {
                    LogLocalFactory.LogError(ex.Message, ex);
                }
            }
            // A final sweep of TempPath removes whatever the handles did not cover; the folder
            // itself is kept.
            DelDirInfo(TempPath, false);
        }

        /// <summary>
        /// With delSelf true the whole tree is deleted, after read-only flags are cleared. With
        /// delSelf false, files directly in path are deleted, except names containing ".vtaimg"
        /// that were created within the last 30 days, and every subfolder is deleted recursively.
        /// Errors are logged per item and do not stop the sweep.
        /// </summary>
        private static void DelDirInfo(string path, bool delSelf)
        {
            if (!Directory.Exists(path))
            {
                return;
            }
            if (delSelf)
            {
                try
                {
                    foreach (string f in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                    {
                        File.SetAttributes(f, FileAttributes.Normal);
                    }
                    Directory.Delete(path, true);
                }
                catch (Exception ex)
                {
                    LogLocalFactory.LogError(ex.Message, ex);
                }
            }
            else
            {
                string[] fileList = Directory.GetFiles(path);
                foreach (string file in fileList)
                {
                    try
                    {
                        if (file.Contains(".vtaimg"))
                        {
                            FileInfo f = new FileInfo(file);
                            if (f.CreationTime.AddDays(30) < DateTime.Now)
                            {
                                File.Delete(file);
                            }
                        }
                        else
                        {
                            File.Delete(file);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogLocalFactory.LogError(ex.Message, ex);
                    }
                }
                string[] dirs = Directory.GetDirectories(path);
                foreach (string dir in dirs)
                {
                    DelDirInfo(dir, true);
                }
            }
        }
        #endregion 清除所有附件缓存
        #endregion 本地方法(附件上传)

        private static MD5 _md5 = MD5.Create();


        /// <summary>
        /// Milliseconds passed to WaitForInputIdle after a viewer process is started.
        /// </summary>
        private const int WAIT_FOR_PROCESS_START = 5000;




        public static Action DowloadImageFailed;

        public static Action<System.Windows.Media.ImageSource> DowloadImageSucccess;


        /// <summary>
        /// Recomputed and created if missing on every read. The path lies under the application
        /// base directory and ends with a backslash, so callers can combine names onto it.
        /// </summary>
        public static string TempPath
        {
            get
            {
                string path = AppDomain.CurrentDomain.BaseDirectory + "temp\\";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }

        /// <summary>
        /// Acts only on a cached Guid. The new path is built by replacing the old FileName text
        /// inside the cached full path. The file is copied, not moved, when that target is absent,
        /// and the handle is pointed at the new copy so later opens use the new name.
        /// </summary>
        public static void RenameFile(Guid guid, string fileName)
        {
            if (_attach_handles.Keys.Contains(guid))
            {
                string fullName = _attach_handles[guid].File.FullName;
                fullName = fullName.Replace(_attach_handles[guid].FileName, fileName);
                EnsureWithinFolder(Path.Combine(TempPath, guid.ToString()), fullName);

                if (!File.Exists(fullName))
                {
                    FileInfo file = _attach_handles[guid].File.CopyTo(fullName);
                    _attach_handles[guid].File = file;
                }
                _attach_handles[guid].FileName = fileName;

            }
        }


        /// <summary>
        /// 文件大小转为BKMGTP简化形式
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public static string FileSizeString(this long size)
        {
            // Each step is a factor of 1024, obtained by shifting 10 bits, and the result is
            // truncated. For example 1536: 1536 >> 10 = 1 is non-zero, then 1536 >> 20 = 0, so it
            // returns 1536 >> 10 = 1 with "K", giving "1K". 0 gives "0B". Values too large for the
            // loop fall through to whole P units.
            string unit = "BKMGTP";
            for (int i = 0; i < unit.Length; i++)
            {
                if ((size >> (i + 1) * 10) == 0)
                {
                    return (size >> (i * 10)).ToString() + unit[i].ToString();
                }
            }
            return (size >> 50) + "P";
        }

        /// <summary>
        /// Saves a copy to myPath\name plus extension, using the server's extension when none is
        /// given. For example name "report" with server extension ".pdf" gives myPath\report.pdf.
        /// An existing file is not downloaded again, and action receives the path either way. A
        /// file the server does not know is logged, and the task then ends without calling action.
        /// </summary>
        public static Task Download(Guid guid, string myPath, string name, Action<string> action = null, string extension = "")
        {
            if (guid == Guid.Empty)
            {
                return null;
            }

            Task task = new Task(() =>
            {
                try
                {
                    FileInfoWithoutMD5Dto file = NewFileServiceProxy.Instance.GetFileInfo(guid);
                    if (file == null)
                    {
                        LogLocalFactory.LogError("文件服务器找不到文件!", new FileNotFoundException(guid.ToString()));
                        return;
                    }

                    string path = Path.Combine(myPath, name + (string.IsNullOrWhiteSpace(extension) ? file.Extension : extension));
                    EnsureWithinFolder(myPath, path);
                    if (!File.Exists(path))
                    {
                        using (FileStream destination = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            using (Stream stream = NewFileServiceProxy.Instance.DownloadFile(guid))
                            {
                                stream.CopyTo(destination);
                                destination.Flush();
                                stream.Close();
                                destination.Close();
                            }
                        }
                    }
                    if (action != null)
                    {
                        action(path);
                    }
                }
                catch (Exception ex)
                {
                    LogLocalFactory.LogError("文件服务未知错误", ex);
                    throw ex;
                }
            });
            task.Start();
            return task;
        }

        /// <summary>
        /// Cached downloads keyed by server file Guid. DownloadAndOpen and ClearAttachCache change
        /// it only under a lock on this dictionary.
        /// </summary>
        private static Dictionary<Guid, AttachFileHandle> _attach_handles = new Dictionary<Guid, AttachFileHandle>();

        private static void EnsureWithinFolder(string folder, string path)
        {
            // The root is normalised to a full path with exactly one trailing separator, so
            // "C:\t\g" does not accept "C:\t\gx\a". For example folder "C:\t\g" and path
            // "C:\t\g\..\x.txt" resolve to "C:\t\x.txt", which fails the case-insensitive prefix
            // test and throws ArgumentException.
            string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("文件路径不在目标目录内: " + path);
            }
        }

        #region 计算附件文件的md5
        /// <summary>
        /// Returns an empty string for a null, empty or missing path. Otherwise the file is hashed
        /// in 16 KB blocks and the result returned as 32 uppercase hex characters without dashes.
        /// </summary>
        public static string GetAttachMD5(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return string.Empty;
            }
            if (!File.Exists(filePath))
            {
                return string.Empty;
            }
            int buffSize = 16384; //缓冲区大小
            byte[] buffer = new byte[buffSize];

            //在不同平台上运行，可以使用MD5CryptoServiceProvider（原装）或者MD5Cng（兼容FIPS）
            System.IO.Stream inputStream = System.IO.File.Open(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
            System.Security.Cryptography.HashAlgorithm hashAlgorithm = new System.Security.Cryptography.MD5CryptoServiceProvider();
            int readLength = 0; //每次读取长度
            byte[] output = new byte[buffSize];
            while ((readLength = inputStream.Read(buffer, 0, buffer.Length)) > 0)
            {
                //计算MD5
                hashAlgorithm.TransformBlock(buffer, 0, readLength, output, 0);
            }
            //完成最后计算，必须调用(由于上一部循环已经完成所有运算，所以调用此方法时后面的两个参数都为0)
            hashAlgorithm.TransformFinalBlock(buffer, 0, 0);
            string md5 = System.BitConverter.ToString(hashAlgorithm.Hash);

            //释放资源
            hashAlgorithm.Clear();
            inputStream.Close();

            //去掉“-”
            return md5.Replace("-", "");
        }
        #endregion 计算附件文件的md5

        #region 城市图-IFileServiceProxy方法转接器

        public static FileInfoWithoutMD5Dto GetFileInfo(string id)
        {
            // Guid.Parse throws FormatException when id is not valid Guid text.
            return NewFileServiceProxy.Instance.GetFileInfo(Guid.Parse(id));
        }

        public static string GetFileContent(Guid guid)
        {
            return NewFileServiceProxy.Instance.GetFileContent(guid);
        }

        #endregion 城市图-IFileServiceProxy方法转接器
    }
}
