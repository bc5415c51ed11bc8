/*
 * Keeps an observable list of attachment models and fills it either by uploading local files or by
 * converting existing attachment records. Each entry can then be opened, downloaded on its own, or
 * downloaded along with all the others. Each model carries delete, open, download and download-all
 * commands wired back to this control's handlers, so a click on an entry goes through those
 * handlers into the NewAttachHelper upload and download calls. The public operations call
 * BeginLoadingAction first and run EndLoadingAction on the UI thread from task continuations once
 * work ends or fails. The two loading actions get lazily created defaults from
 * AttachmentSetting.LoadingSetting, so EndLoadingAction has no default until BeginLoadingAction
 * has been read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.LogService.LogLocal;


using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Controls.Attachment
{
    public partial class TortavioAttach : UserControl
    {
        #region 变量

        /// <summary>
        /// Both fields are filled together by the BeginLoadingAction getter whenever the begin
        /// field is null; otherwise the end field changes only through its own setter.
        /// </summary>
        private Action _BeginLoadingAction;
        private Action _EndLoadingAction;
        #endregion

        #region 依赖项
        /// <summary>
        /// Registered with a null default and a change callback with an empty body, so setting it
        /// only stores the value for bindings to read.
        /// </summary>
        public static readonly DependencyProperty HighlightOwerProperty = DependencyProperty.Register("HighlightOwer", typeof(object), typeof(TortavioAttach), new PropertyMetadata(null, new PropertyChangedCallback(Changed)));

        /// <summary>
        ///     显示、下载、删除文件时，高光显示其父控件
        /// </summary>
        public object HighlightOwer
        {
            get { return GetValue(HighlightOwerProperty); }

            set { SetValue(HighlightOwerProperty, value); }
        }

        private static void Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// 构造函数
        /// </summary>
        public TortavioAttach()
        {
            InitializeComponent();

            // Created once here; the Attachs setter can replace it, and every method below works
            // on whatever collection the property holds at that moment.
            Attachs = new ObservableCollection<TortavioAttachModel>();
        }
        /// <summary>
        /// Clears the four commands on each entry so the models stop pointing at this control's
        /// handlers, then empties the list.
        /// </summary>
        public void Dispose()
        {
            foreach (var attach in Attachs)
            {
                attach.DeleteCommand = null;
                attach.DownLoadAllCommand = null;
                attach.DownLoadCommand = null;
                attach.OpenFileCommand = null;
            }

            Attachs.Clear();
        }
        /// <summary>
        ///     要展示的Attach列表
        /// </summary>
        public ObservableCollection<TortavioAttachModel> Attachs { get; set; }

        /// <summary>
        /// Reading this while its field is null installs defaults for both the begin and end
        /// actions, each forwarding to the matching AttachmentSetting delegate when that delegate
        /// is set. A custom EndLoadingAction assigned before that first read is replaced by the
        /// default, and assigning null here makes the next read reset both again.
        /// </summary>
        public Action BeginLoadingAction
        {
            get
            {
                if (_BeginLoadingAction == null)
                {
                    _BeginLoadingAction = () =>
                        {
                            //附件控件默认的读取动作。
                            if (AttachmentSetting.LoadingSetting.DefaultBeginLoadingAction != null)
                            {
                                AttachmentSetting.LoadingSetting.DefaultBeginLoadingAction();
                            }
                        };
                    _EndLoadingAction = () =>
                        {
                            //附件控件默认的读取动作。
                            if (AttachmentSetting.LoadingSetting.DefaultEndLoadingAction != null)
                            {
                                AttachmentSetting.LoadingSetting.DefaultEndLoadingAction();
                            }
                        };
                }

                return _BeginLoadingAction;
            }

            set { _BeginLoadingAction = value; }
        }

        /// <summary>
        /// Returns null until BeginLoadingAction has been read or this setter used; every caller in
        /// this control checks for null before invoking it.
        /// </summary>
        public Action EndLoadingAction
        {
            get { return _EndLoadingAction; }

            set { _EndLoadingAction = value; }
        }

        /// <summary>
        ///     上传&创建附件，并返回FilePath
        /// </summary>
        /// <param name="fileFullPaths"></param>
        /// <param name="attachDeleteExecute"></param>
        /// <param name="isCanDelete">附件是否可删除</param>
        public void UploadAndGetTortavioAttachsNew(string[] fileFullPaths, Action<object> attachDeleteExecute, bool isCanDelete)
        {
            // Only starts the uploads, and each file finishes in its own callback, so the method
            // returns before any entry is added. For three valid paths, loading begins once, but
            // EndLoadingAction runs at least once per file as each upload succeeds or fails.
            try
            {
                ViewModelBase.InvokeOnUIThread(() => { BeginLoadingAction(); });


                // An array with no file to upload ends loading after the loop. A null
                // array throws, and the catch below reports the error and ends loading.
                var anyUploadStarted = false;
                // The dot check looks at the whole path, so a file such as C:\data\readme is
                // skipped silently, while a dot in a folder name lets an extensionless file
                // through.
                foreach (var item in fileFullPaths)
                {
                    //判断文件路径 是否包含‘.' 字符
                    if (item.Contains(".") == false) continue;
                    anyUploadStarted = true;

                    // The callback receives the upload result together with flags for a fault and
                    // for a file in use; success needs IsSuccess and no fault flag.
                    NewAttachHelper.BeginUploadFileRetrunFullName(item, (dto, isExist, isFault, isused) =>
                    {
                        if (dto.IsSuccess && !isFault)
                        {
                            // Built the same way as GenerateTortavioAttachByAttachDto, so the
                            // caller's delete handler and delete flag apply to the new entry.
                            var attach = new TortavioAttachModel
                            {
                                Extension = dto.Extension,
                                FileName = dto.FileName,
                                FileSize = dto.FileSize,
                                FileID = dto.FileID,
                                Id = dto.Id,
                                IsCanDelete = isCanDelete,
                                DeleteCommand = new DelegateCommand(attachDeleteExecute),
                                OpenFileCommand = new DelegateCommand(OpenFileExecute),
                                DownLoadCommand = new DelegateCommand(DownLoadExecute),
                                DownLoadAllCommand = new DelegateCommand(DownLoadAllExecute)
                            };
                            SetAttachIconText(dto, ref attach);
                            if (attach != null)
                                ViewModelBase.InvokeOnUIThread(() =>
                                {
                                    // Adding and ending loading happen together on the UI thread,
                                    // once for each uploaded file.
                                    Attachs.Add(attach);
                                    if (EndLoadingAction != null)
                                    {
                                        EndLoadingAction();
                                    }
                                });
                        }
                        else
                        {
                            ViewModelBase.InvokeOnUIThread(() =>
                            {

                                if (EndLoadingAction != null) EndLoadingAction();

                                // A file in use gets its own message and skips the size check
                                // below.
                                if (isused)
                                {
                                    TORTAVIOMessageBox.Alert("提示", "文件【" + dto.FileName + "】上传异常,请检查文件是否被占用!");
                                    return;
                                }
                                try
                                {

                                    // FileInfo.Length throws when the file no longer exists, so a
                                    // deleted file lands in the catch and is reported with the
                                    // empty-file message.
                                    FileInfo file = new FileInfo(item);
                                    if (file.Length == 0)
                                    {
                                        TORTAVIOMessageBox.Alert("提示", "文件【" + dto.FileName + "】上传异常,文件不能为空!");
                                    }
                                    else
                                    {
                                        TORTAVIOMessageBox.Alert("提示", "文件【" + dto.FileName + "】上传异常,网络故障或其它!");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    ExceptionHelper.Show(ex, "文件【" + dto.FileName + "】上传异常,文件不能为空!");
                                }
                            });
                        }
                    }).ContinueWith((t) =>
                    {
                        // A faulted upload task only ends loading; no message is shown from here.
                        if (t.IsFaulted || t.Exception != null)
                        {
                            ViewModelBase.InvokeOnUIThread(() =>
                            {
                                if (EndLoadingAction != null) EndLoadingAction();
                            });
                        }
                    });
                }
                // Without this branch, the begin call made above would have no matching end call,
                // because no upload callback would ever run.
                if (!anyUploadStarted)
                {
                    ViewModelBase.InvokeOnUIThread(() =>
                    {
                        if (EndLoadingAction != null) EndLoadingAction();
                    });
                }
            }
            catch (Exception ex)
            {
                // The log entry is written on the calling thread, while the message and the end
                // action are sent to the UI thread.
                LogLocalFactory.LogError(ex.Message, ex);
                ViewModelBase.InvokeOnUIThread(() =>
                {
                    TORTAVIOMessageBox.Alert("提示", ex.Message);

                    if (EndLoadingAction != null) EndLoadingAction();
                });
            }
        }

        /// <summary>
        /// Runs the upload method on a thread-pool thread through the delegate's BeginInvoke,
        /// passing the delegate itself as AsyncState to UploadCallBack.
        /// </summary>
        public IAsyncResult UploadAndGetTortavioAttachsAsync(string[] fileFullPaths, Action<object> attachDeleteExecute, bool isCanDelete)
        {
            var dlg = new UploadDelegate(UploadAndGetTortavioAttachsNew);
            return dlg.BeginInvoke(fileFullPaths, attachDeleteExecute, isCanDelete, UploadCallBack, dlg);
        }

        /// <summary>
        /// Uses this control's own delete handler and marks each uploaded entry as deletable.
        /// </summary>
        public IAsyncResult UploadAndGetTortavioAttachsAsync(string[] fileFullPaths)
        {
            return UploadAndGetTortavioAttachsAsync(fileFullPaths, AttachDeleteExecute, true);
        }

        /// <summary>
        /// Completion callback for the asynchronous upload; it receives the upload delegate through
        /// AsyncState.
        /// </summary>
        private void UploadCallBack(IAsyncResult ar)
        {
            var ui = ar.AsyncState as UploadDelegate;
        }

        private delegate void OpenFileDelegate(TortavioAttachModel model);

        private delegate void UploadDelegate(string[] fileFullPaths, Action<object> attachDeleteExecute,
            bool isCanDelete);

        /// <summary>
        ///     查看附件
        /// </summary>
        /// <param name="model"></param>
        public void OpenFile(TortavioAttachModel model)
        {
            // The download starts on the calling thread right after the begin action is sent to
            // the UI thread; loading ends in OpenFileLocalNew's continuation.
            try
            {
                ViewModelBase.InvokeOnUIThread(() => { BeginLoadingAction(); });
                OpenFileLocalNew(model);
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "打开文件异常。");
            }
        }

        /// <summary>
        ///     下载文件
        /// </summary>
        /// <param name="model">附件列表</param>
        /// <param name="path">存储路径</param>
        public void DownLoadFile(TortavioAttachModel model, string path)
        {
            // Same flow as OpenFile, except the file is saved into the chosen folder instead of
            // being opened.
            try
            {
                ViewModelBase.InvokeOnUIThread(() => { BeginLoadingAction(); });
                DownLoadFileLocalNew(model, path);
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "打开文件异常。");
            }
        }


        /// <summary>
        ///     批量下载文件
        /// </summary>
        /// <param name="attachList">附件列表</param>
        /// <param name="path">存储路径</param>
        public void DownLoadFileList(IEnumerable<TortavioAttachModel> attachList, string path)
        {
            // The files are downloaded one after another, and loading ends only after the last one
            // has finished.
            try
            {
                ViewModelBase.InvokeOnUIThread(() => { BeginLoadingAction(); });
                DownLoadFileListLocalNew(attachList, path);
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "打开文件异常。");
            }
        }
        private void OpenFileLocalNew(TortavioAttachModel model)
        {
            try
            {
                // FileID must parse as a GUID; otherwise Guid.Parse throws here and the catch
                // below shows the error. The local name joins DisplayName and Extension with no
                // separator, so report with .pdf gives report.pdf.
                NewAttachHelper.DownloadAndOpen(Guid.Parse(model.FileID), model.DisplayName + model.Extension)
                    .ContinueWith(s =>
                    {
                        // A faulted task reports the first inner exception's message. A
                        // Task<FileInfo> that completes with a null result counts as a failed
                        // download.
                        if (s.Exception != null)
                        {
                            ViewModelBase.InvokeOnUIThread(() =>
                            {
                                TORTAVIOMessageBox.Alert(s.Exception.InnerException.Message);
                            });
                        }
                        else if (s is Task<FileInfo> && (s as Task<FileInfo>).Result == null)
                        {
                            ViewModelBase.InvokeOnUIThread(() =>
                            {
                                TORTAVIOMessageBox.Alert("下载附件失败！");
                            });
                        }
                        // Runs after success and after either failure branch, so every finished
                        // open ends loading. An exception from the end action is shown to the user
                        // rather than left inside the continuation.
                        ViewModelBase.InvokeOnUIThread(() =>
                        {
                            if (EndLoadingAction != null)
                            {
                                try
                                {
                                    EndLoadingAction();
                                }
                                catch (Exception ex)
                                {

                                    ExceptionHelper.Show(ex, ex.Message);
                                }
                            }
                        });
                    });
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "打开文件异常。");
            }
        }

        /// <summary>
        /// 下载附加
        /// </summary>
        /// <param name="model"></param>
        /// <param name="path"></param>
        private void DownLoadFileLocalNew(TortavioAttachModel model, string path)
        {
            try
            {
                if (path == null)
                {
                    return;
                }
                // Unlike OpenFileLocalNew, this passes DisplayName alone without Extension, and a
                // faulted task is shown through ExceptionHelper straight from the continuation
                // thread.
                NewAttachHelper.Download(Guid.Parse(model.FileID), path, model.DisplayName).ContinueWith(s =>
                {
                    if (s.Exception != null)
                    {
                        ExceptionHelper.Show(s.Exception, null);
                    }
                    else if (s is Task<FileInfo> && (s as Task<FileInfo>).Result == null)
                    {
                        ViewModelBase.InvokeOnUIThread(() =>
                        {
                            TORTAVIOMessageBox.Alert("下载附件失败！");
                        });
                    }
                    ViewModelBase.InvokeOnUIThread(() =>
                    {
                        if (EndLoadingAction != null)
                        {
                            EndLoadingAction();
                        }
                    });
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "打开文件异常。");
            }
        }

        /// <summary>
        /// 批量下载附件列表
        /// </summary>
        /// <param name="attachList"></param>
        /// <param name="path"></param>
        private void DownLoadFileListLocalNew(IEnumerable<TortavioAttachModel> attachList, string path)
        {
            try
            {
                if (path == null)
                {
                    return;
                }
                // The Stack constructor pushes items in list order, so Pop returns them reversed:
                // for A, B, C the downloads run C, then B, then A.
                var stack = new System.Collections.Generic.Stack<TortavioAttachModel>(attachList);

                Action<Task> dlg = null;
                // Declared as null first so the lambda can refer to itself. Each download's
                // continuation calls dlg again to start the next one, so only one download runs at
                // a time. A failed download shows its error, and the chain still goes on.
                dlg = (t) =>
                {
                    if (stack.Count > 0)
                    {
                        TortavioAttachModel item = stack.Pop();
                        NewAttachHelper.Download(Guid.Parse(item.FileID), path, item.DisplayName).ContinueWith(s =>
                        {
                            if (s.Exception != null)
                            {
                                ExceptionHelper.Show(s.Exception, null);
                            }
                            else if (s is Task<FileInfo> && (s as Task<FileInfo>).Result == null)
                            {
                                ViewModelBase.InvokeOnUIThread(() =>
                                {
                                    TORTAVIOMessageBox.Alert("下载附件失败！");
                                });
                            }
                            dlg(null);
                        });

                        // Returning here makes the end action wait until the stack is empty.
                        return;
                    }
                    // Reached exactly once, when the stack runs out; for an empty list that
                    // happens on the very first call.
                    ViewModelBase.InvokeOnUIThread(() =>
                    {
                        if (EndLoadingAction != null)
                        {
                            EndLoadingAction();
                        }
                    });
                };
                //开始执行
                dlg(null);
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "打开文件异常。");
            }
        }
        /// <summary>
        /// Matches the AsyncCallback signature and only ends loading on the UI thread.
        /// </summary>
        private void OpenFileCallback(IAsyncResult ar)
        {
            ViewModelBase.InvokeOnUIThread(() =>
            {
                if (EndLoadingAction != null)
                {
                    EndLoadingAction();
                }
            });
        }

        #endregion

        #region 私有方法
        /// <summary>
        ///     利用AttachDTO生成VtaAttach，以便展示
        /// </summary>
        /// <param name="attachDto"></param>
        /// <param name="attachDeleteExecute"></param>
        public TortavioAttachModel GenerateTortavioAttachByAttachDto(AttachModel attachDto, Action<object> attachDeleteExecute, bool isCanDelete)
        {
            // A null attachDto throws inside the initializer; the catch shows the error and the
            // method returns null, so callers must handle a null result.
            try
            {

                var attach = new TortavioAttachModel
                {
                    Extension = attachDto.Extension,
                    FileName = attachDto.FileName,
                    FileSize = attachDto.FileSize,
                    FileID = attachDto.FileID,
                    Id = attachDto.Id,
                    IsCanDelete = isCanDelete,
                    DeleteCommand = new DelegateCommand(attachDeleteExecute),
                    OpenFileCommand = new DelegateCommand(OpenFileExecute),
                    DownLoadCommand = new DelegateCommand(DownLoadExecute),
                    DownLoadAllCommand = new DelegateCommand(DownLoadAllExecute)
                };
                SetAttachIconText(attachDto, ref attach);
                return attach;

            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, null);
            }
            return null;
        }

        /// <summary>
        ///     利用AttachDTO生成VtaAttach，以便展示（可删除）
        /// </summary>
        /// <param name="attachDto"></param>
        public TortavioAttachModel GenerateCanDeletedTortavioAttachByAttachDto(AttachModel attachDto)
        {
            // With a single argument, C# picks this overload over the one with an optional
            // parameter, because that one would need a default value filled in; both produce a
            // deletable entry.
            return GenerateTortavioAttachByAttachDto(attachDto, AttachDeleteExecute, true);
        }

        /// <summary>
        ///     利用AttachDTO生成VtaAttach，以便展示（参数控制是否可以删除）
        /// </summary>
        /// <param name="attachDto"></param>
        /// <param name="isCanDelete"></param>
        public TortavioAttachModel GenerateCanDeletedTortavioAttachByAttachDto(AttachModel attachDto, bool isCanDelete = true)
        {
            return GenerateTortavioAttachByAttachDto(attachDto, AttachDeleteExecute, isCanDelete);
        }

        /// <summary>
        ///     利用AttachDTO生成VtaAttach，以便展示（不可删除）
        /// </summary>
        /// <param name="attachDto"></param>
        public TortavioAttachModel GenerateReadOnlyTortavioAttachByAttachDto(AttachModel attachDto)
        {
            // With the no-op delete handler, the entry stays in Attachs even if its delete command
            // runs.
            return GenerateTortavioAttachByAttachDto(attachDto, o => { }, false);
        }

        /// <summary>
        /// Derives IconText and DisplayName from FileName, not from the Extension property. For
        /// report.final.pdf the extension is .pdf, giving IconText Pdf and DisplayName
        /// report.final. A name with no extension, or one ending in a dot such as notes., keeps the
        /// full name as DisplayName and gets IconText Unk. A null or blank name leaves both values
        /// unset.
        /// </summary>
        private void SetAttachIconText(AttachModel attachDto, ref TortavioAttachModel attach)
        {
            if (attachDto == null || String.IsNullOrWhiteSpace(attachDto.FileName))
            {
                return;
            }
            var extensionName = Path.GetExtension(attachDto.FileName);
            if (!String.IsNullOrEmpty(extensionName))
            {
                // chs[0] always exists here, because GetExtension returns an empty string for a
                // trailing dot, so a non-empty extension has at least one character after its dot.
                extensionName = extensionName.Replace(".", "");
                var chs = extensionName.ToCharArray();
                chs[0] = char.ToUpper(chs[0]);
                attach.IconText = new string(chs);

                attach.DisplayName = Path.GetFileNameWithoutExtension(attachDto.FileName);
            }
            else
            {
                attach.DisplayName = attachDto.FileName;
                attach.IconText = "Unk";
            }
        }

        private void AttachDeleteExecute(object obj)
        {
            var attach = obj as TortavioAttachModel;
            // Remove does nothing when obj is not in the list or is not a TortavioAttachModel.
            Attachs.Remove(attach);
        }

        private void OpenFileExecute(object obj)
        {
            var attach = obj as TortavioAttachModel;
            // A parameter that is not a model becomes null here; the resulting null access in
            // OpenFileLocalNew is caught and shown there.
            OpenFile(attach);
        }

        private void DownLoadExecute(object obj)
        {
            // Any dialog result other than Cancel, such as OK, continues with the selected folder
            // path, trimmed of surrounding spaces.
            var dlg = new System.Windows.Forms.FolderBrowserDialog();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            var path = dlg.SelectedPath.Trim();
            var attach = obj as TortavioAttachModel;
            DownLoadFile(attach, path);
        }

        /// <summary>
        /// 批量下载
        /// </summary>
        /// <param name="obj"></param>
        private void DownLoadAllExecute(object obj)
        {
            var dlg = new System.Windows.Forms.FolderBrowserDialog();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            var path = dlg.SelectedPath.Trim();

            // ToList copies the entries at click time, and every current entry is downloaded, not
            // only the one whose command was clicked.
            DownLoadFileList(Attachs.ToList(), path);
        }
        #endregion
    }

    /// <summary>
    /// Property bag for a single list entry. FileID must hold a GUID string for open and download
    /// to work, and DisplayName and IconText are filled in by SetAttachIconText.
    /// </summary>
    public class TortavioAttachModel
    {
        public string Id { get; set; }
        public string FilePath { get; set; }
        public string FileID { get; set; }
        public string FileName { get; set; }
        public string Extension { get; set; }
        public decimal FileSize { get; set; }
        public string IconText { get; set; }
        public string DisplayName { get; set; }
        public bool IsCanDelete { get; set; }
        public DelegateCommand DeleteCommand { get; set; }

        public DelegateCommand OpenFileCommand { get; set; }

        public DelegateCommand DownLoadCommand { get; set; }

        public DelegateCommand DownLoadAllCommand { get; set; }
    }
}
