/*
 * A templated WPF control that shows one community diagram card. On Loaded it takes the
 * DiagramModel from DataContext, finds the template's borders and wires clicks on two of them to
 * the bound preview and laud commands. It then starts a BackgroundWorker that picks an avatar
 * image and fetches the thumbnail into the community download folder when it is not already there.
 * The worker hands each finished ImageSource to the UI thread through Dispatcher.BeginInvoke,
 * which paints the matching border. IsLoading is Visible from the moment the worker starts until
 * RunWorkerCompleted collapses it, and the worker only paints borders that the template supplied
 * by Loaded time.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Windows;
using Miverio.IA.LogService.LogLocal;
using RelationshipDepict.Community.Model;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RelationshipDepict.Community.Controls
{
    public class DiagramPanel : Control
    {
        /// <summary>
        /// A new worker is created on every Loaded event, so each Loaded runs another image pass.
        /// </summary>
        private BackgroundWorker backgroundWorker;
        /// <summary>
        /// Set only on Loaded. It stays null when DataContext is not a DiagramModel, and the worker
        /// then does nothing except let the loading state clear.
        /// </summary>
        private RelationshipDepict.Community.Model.DiagramModel? diagramModel;
        /// <summary>
        /// Template parts "Border_Preview", "Path_Laud" and "Border_Avatar", in that order. Each is
        /// null when the template has no Border of that name.
        /// </summary>
        private Border? body;
        private Border? lborder;
        private Border? aborder;

        public DiagramPanel()
        {
            Loaded += DiagramPanel_Loaded;
        }

        /// <summary>
        /// WPF can raise Loaded more than once, for example when the control re-enters the visual
        /// tree, so every step here has to tolerate running again.
        /// </summary>
        private void DiagramPanel_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is RelationshipDepict.Community.Model.DiagramModel model)
            {
                diagramModel = model;
            }

            body = GetTemplateChild("Border_Preview") as Border;
            if (body != null)
            {
                // Removing the handler before adding it keeps a repeated Loaded from attaching it
                // twice, which would run the command twice per click.
                body.MouseLeftButtonDown -= Border_MouseLeftButtonDown;
                body.MouseLeftButtonDown += Border_MouseLeftButtonDown;
            }
            lborder = GetTemplateChild("Path_Laud") as Border;
            if (lborder != null)
            {
                lborder.MouseLeftButtonDown -= Border_MouseLeftButtonDown1;
                lborder.MouseLeftButtonDown += Border_MouseLeftButtonDown1;
            }
            aborder = GetTemplateChild("Border_Avatar") as Border;

            // Set before the worker starts, so the loading state is already showing before any
            // image work begins.
            this.SetValue(IsLoadingProperty, Visibility.Visible);
            backgroundWorker = new BackgroundWorker();

            backgroundWorker.DoWork += BackgroundWorker_DoWork;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;



            backgroundWorker.RunWorkerAsync();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The command gets the DataContext, normally the DiagramModel. When no command is
            // bound, the click does nothing.
            PreviewDiagramCommand?.Execute(this.DataContext);
        }

        private void Border_MouseLeftButtonDown1(object sender, MouseButtonEventArgs e)
        {
            LaudDiagramCommand?.Execute(this.DataContext);
            // Marking the event handled stops it from bubbling. If the laud border sits inside an
            // element that also reacts to the click, such as the preview border, the preview
            // command then does not run as well.
            e.Handled = true;
        }

        private void BackgroundWorker_RunWorkerCompleted(object? sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // The worker was created on the UI thread, so this runs there. DoWork catches its own
            // exceptions, so this runs and clears IsLoading after both success and failure.
            this.SetValue(IsLoadingProperty, Visibility.Collapsed);
        }

        /// <summary>
        /// Runs on a pool thread, so UI elements are touched only inside Dispatcher.BeginInvoke
        /// lambdas. The avatar is queued before the thumbnail work starts, so an early return still
        /// leaves the avatar painted.
        /// </summary>
        private void BackgroundWorker_DoWork(object? sender, System.ComponentModel.DoWorkEventArgs e)
        {

            if (diagramModel != null)
            {
                try
                {
                    // A packaged default image, used when Avatar is blank or no cached file
                    // matches it.
                    string AvatarPath = $"pack://application:,,,/RelationshipDepict;component/Miverio.IA.Client.Themes/DefaultTheme/Images/Relationship/img_user_login.png";
                    if (!string.IsNullOrWhiteSpace(diagramModel.Avatar))
                    {
                        if (!Directory.Exists(NameConstants.CommunityDownLoadPath))
                        {
                            Directory.CreateDirectory(NameConstants.CommunityDownLoadPath);
                        }

                        int index = diagramModel.Avatar.IndexOf('?');
                        string savePath = index >= 0 ? diagramModel.Avatar.Substring(0, index) : diagramModel.Avatar;
                        int indexEnd = savePath.LastIndexOf('/');
                        savePath = savePath.Substring(indexEnd + 1);
                        savePath = System.IO.Path.Combine(NameConstants.CommunityDownLoadPath, savePath);
                        if (File.Exists(savePath))
                        {
                            AvatarPath = savePath;
                        }

                    }
                    // ImageSourceConverter accepts both the pack URI and a plain file path, so the
                    // same call handles the default and the cached file.
                    var idsc = new ImageSourceConverter();
                    ImageSource AvatarSource = (ImageSource)idsc.ConvertFromString(AvatarPath);
                    if (AvatarSource != null)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (aborder != null)
                            {
                                aborder.Background = new ImageBrush(AvatarSource);
                            }
                        }));
                    }

                    if (!string.IsNullOrWhiteSpace(diagramModel.ImgPath))
                    {
                        if (!Directory.Exists(NameConstants.CommunityDownLoadPath))
                        {
                            Directory.CreateDirectory(NameConstants.CommunityDownLoadPath);
                        }

                        // The thumbnail is cached as ImgTag + ".jpg"; a null ImgTag gives just
                        // ".jpg".
                        string imgPath = System.IO.Path.Combine(NameConstants.CommunityDownLoadPath, diagramModel.ImgTag + ".jpg");
                        // Path.Combine returns the second argument when it is rooted, and ".."
                        // segments can climb out of the folder. The check rejects any result that
                        // resolves outside the download folder, and then only the thumbnail is
                        // skipped.
                        if (!IsInsideDirectory(NameConstants.CommunityDownLoadPath, imgPath))
                        {
                            return;
                        }
                        // The file is downloaded only when it is missing, so an existing file for
                        // the same ImgTag is reused and never refreshed.
                        if (!File.Exists(imgPath))
                        {
                            WebClient wc = new WebClient();
                            // DownloadData reads the whole body into memory and needs ImgPath to
                            // be an absolute URI. A failed download reaches the outer catch; a
                            // failed file write is only logged here.
                            using (var memStream = new MemoryStream(wc.DownloadData(new Uri(diagramModel.ImgPath))))
                            {
                                try
                                {
                                    var streamW = new FileStream(imgPath, FileMode.OpenOrCreate);
                                    memStream.WriteTo(streamW);
                                    memStream.Close();
                                    streamW.Close();
                                }
                                catch (Exception ex)
                                {
                                    LogLocalFactory.LogInfo("省略图下载异常:" + ex.Message);
                                }
                            }
                            Thread.Sleep(1500);
                        }
                        // The second existence check covers a failed write, where no file was
                        // created and nothing should be painted.
                        if (File.Exists(imgPath))
                        {
                            var idsc1 = new ImageSourceConverter();
                            object sourcefile = idsc1.ConvertFromString(imgPath);
                            if (sourcefile is ImageSource imageSource)
                            {
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    if (body != null)
                                    {
                                        body.Background = new ImageBrush(imageSource);
                                    }
                                }));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any error is logged and swallowed: a bad URI, a network or IO failure, or an
                    // image that cannot be decoded.
                    ExceptionHelper.CatchAndLog(ex);
                }
            }

        }

        /// <summary>
        /// Both paths are made absolute, the base gets exactly one trailing separator, and the
        /// prefix is compared ignoring case. For example, base "C:\dl" becomes "C:\dl\", so
        /// "C:\dl\a.jpg" passes and "C:\dlx\a.jpg" fails.
        /// </summary>
        private static bool IsInsideDirectory(string baseDir, string path)
        {
            string root = System.IO.Path.GetFullPath(baseDir).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            return System.IO.Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 获取url响应的字节数据
        /// </summary>
        /// <param name="url">请求地址</param>
        /// <param name="cookie">请求附带的cookie</param>
        /// <returns>响应内容，失败时为null</returns>
        public static byte[] GetHttpsStreamFromResponse(string url, string? cookie = null)
        {
            // Any failure returns null, including a bad URL, a network error or an HTTP error
            // status, so callers must check for null.
            try
            {
                var request = WebRequest.Create(url);
                if (!string.IsNullOrWhiteSpace(cookie))
                {
                    request.Headers[HttpRequestHeader.Cookie] = cookie;
                }
                using (var stream = request.GetResponse().GetResponseStream())
                {
                    using (var ms = new MemoryStream())
                    {
                        byte[] b = new byte[1024];
                        int bufferSize = 0;
                        int readLen = 0;
                        // The write happens one step behind the read. The first pass writes 0
                        // bytes, and the loop stops once Read returns 0. A 2500-byte body reads
                        // 1024, 1024, 452, 0 and writes 0, 1024, 1024, 452.
                        do
                        {
                            ms.Write(b, 0, bufferSize);
                            readLen = stream.Read(b, 0, b.Length);
                            bufferSize = readLen;
                        } while (readLen != 0);
                        return ms.ToArray();
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Overriding the default style key makes the control take its template from the theme
        /// style keyed by DiagramPanel, which is where the named borders come from.
        /// </summary>
        static DiagramPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DiagramPanel), new FrameworkPropertyMetadata(typeof(DiagramPanel)));
        }

        /// <summary>
        /// Defaults to an empty string; its change callback does nothing.
        /// </summary>
        public string SearchText
        {
            get { return (string)GetValue(SearchTextProperty); }
            set { SetValue(SearchTextProperty, value); }
        }

        // Using a DependencyProperty as the backing store for SearchText.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SearchTextProperty =
            DependencyProperty.Register("SearchText",
                typeof(string),
                typeof(DiagramPanel),
                new PropertyMetadata("", SearchTextChenged));

        // Search Text 属性已更改
        private static void SearchTextChenged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {


        }



        // 是否正在加载
        public Visibility IsLoading
        {
            // Typed as Visibility, so it can bind straight to a Visibility property. The default
            // is Collapsed.
            get
            {
                return (Visibility)GetValue(IsLoadingProperty);
            }
            set
            {
                SetValue(IsLoadingProperty, value);
            }
        }

        // Using a DependencyProperty as the backing store for IsLoading.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsLoadingProperty =
            DependencyProperty.Register("IsLoading",
                typeof(Visibility),
                typeof(DiagramPanel),
                new PropertyMetadata(Visibility.Collapsed));



        // 点击预览命令委托对象
        public ICommand PreviewDiagramCommand
        {
            // May be left null; clicks on the preview border are then ignored.
            get { return (ICommand)GetValue(PreviewDiagramCommandProperty); }
            set { SetValue(PreviewDiagramCommandProperty, value); }
        }
        // 点击预览命令 属性
        public static readonly DependencyProperty PreviewDiagramCommandProperty =
            DependencyProperty.Register("PreviewDiagramCommand",
                typeof(ICommand),
                typeof(DiagramPanel),
                new PropertyMetadata(null));


        // 点赞命令委托对象
        public ICommand LaudDiagramCommand
        {
            get { return (ICommand)GetValue(LaudDiagramCommandProperty); }
            set { SetValue(LaudDiagramCommandProperty, value); }
        }
        // 点赞命令 属性
        public static readonly DependencyProperty LaudDiagramCommandProperty =
            DependencyProperty.Register("LaudDiagramCommand",
                typeof(ICommand),
                typeof(DiagramPanel),
                new PropertyMetadata(null));

    }
}
