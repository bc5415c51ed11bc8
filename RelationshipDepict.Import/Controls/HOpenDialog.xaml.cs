/*
 * Implements a file and folder picker that runs as a modal window, browses the local disk in a
 * grid, and returns the picked paths. ShowDialog wraps the control in a new window. The nested
 * view model builds Desktop, My Documents and drive roots. Navigation flows through each item's
 * ClickedCommand into OpenFloder, which refills FolderView and moves CurrentRoot and CurrentItem;
 * setting CurrentItem runs the item's command again, and the upOpenPath field keeps that from
 * reopening the same folder. The last opened path lives in a static field shared by every dialog
 * in the process and is saved to a text file on close, so the next dialog starts there.
 */
using Miverio.IA.Client.Controls.Converter;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using IWshRuntimeLibrary;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using File = System.IO.File;
using System.Windows.Interop;

namespace RelationshipDepict.Import.Controls
{
    /// <summary>
    /// HOpenDialog.xaml 的交互逻辑
    /// </summary>
    public partial class HOpenDialog : UserControl
    {
        /// <summary>
        /// Filled only after the window closes with a true result, and null until then. Shortcut
        /// rows never appear in either array.
        /// </summary>
        public string[] FileNames;
        public string[] DirectoryNames;

        /// <summary>
        /// Static, so every dialog in the process shares it. OpenFloder overwrites it on each open,
        /// and the view model constructor navigates to it.
        /// </summary>
        private static string recentlyPath = string.Empty;
        /// <summary>
        /// A relative name, so the file is read and written in the process's current directory.
        /// </summary>
        private static string recentFileInfo = "recent.txt";
        /// <summary>
        /// Icon cache keyed by extension, shared by all instances and locked in GridRow_Loaded. All
        /// folders share one key, the marker that GetDirectorExplorerItems stores in Extension.
        /// </summary>
        private static Dictionary<string, ImageSource> ImageList = new Dictionary<string, ImageSource>();//缓存图标

        public HOpenDialog()
        {
            InitializeComponent();
            // Must run before the view model is built, because its constructor navigates to
            // recentlyPath.
            GetRecentFile();
            CommonOpenDialogViewModel viewModel = new CommonOpenDialogViewModel();
            // The view model only holds these commands. OpenFloder calls OKCommand when a file is
            // opened, which ends in OKCommandExecute.
            viewModel.OKCommand = new DelegateCommand(OKCommandExecute);
            viewModel.CancelCommand = new DelegateCommand(CancelCommandExecute);
            DataContext = viewModel;
            // The drag handlers are wired in the grid's Loaded event.
            InitAdorner();
        }
        void GetRecentFile()
        {
            // The file is read only while the shared path is empty. Within one process, the
            // in-memory value from earlier dialogs therefore wins over the file.
            if (File.Exists(recentFileInfo) && string.IsNullOrEmpty(recentlyPath))
            {
                recentlyPath = File.ReadAllText(recentFileInfo);
            }
        }

        void SaveRecentFile()
        {
            // An empty path is never written, so a session that opened nothing leaves the earlier
            // file content in place.
            if (!string.IsNullOrEmpty(recentlyPath))
            {
                File.WriteAllText(recentFileInfo, recentlyPath, Encoding.UTF8);
            }
        }

        private void GridView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = gridView.SelectedItem as ExplorerItem;
            if (item != null && item.ClickedCommand != null)
            {
                // Runs the same command a tree click runs: it opens a folder, follows a shortcut,
                // or for a file accepts the dialog.
                item.ClickedCommand.Execute(item);
            }
        }

        void CancelCommandExecute(object obj)
        {
            // OwerWin is set only by ShowDialog, so when the control is hosted any other way
            // Cancel does nothing.
            if (OwerWin != null)
            {
                OwerWin.DialogResult = false;
                OwerWin.Close();
            }
        }

        void OKCommandExecute(object obj)
        {
            // A row must be selected; without one, OK leaves the window open.
            if (OwerWin != null && this.gridView.SelectedItem != null)
            {
                OwerWin.DialogResult = true;
                OwerWin.Close();
            }
        }

        List<ExplorerItem> Selections = new List<ExplorerItem>();

        /// <summary>
        /// 文件过滤，多个后醉；分割，如("rs",......"xls;xlsx")
        /// </summary>
        public static string Filter { get; set; }

        Window OwerWin { get; set; }
        /// <summary>
        /// Blocks until the window closes. Only a true result sorts the selected rows into folders
        /// (DirectoryInfo data) and files (FileInfo data); shortcut rows and rows with other data
        /// are dropped. The recent path is saved on every close, including a cancel.
        /// </summary>
        public bool? ShowDialog(Window owner = null, string title = null)
        {
            // A new window is made on each call, with this control as its content, so OK and
            // Cancel close this window.
            OwerWin = new RsToolWindow()
            {
                Width = 960,
                Height = 600
            };
            OwerWin.Owner = owner;
            OwerWin.Content = this;
            OwerWin.Title = title ?? "选择文件及文件夹";
            var result = OwerWin.ShowDialog();
            if (result == true)
            {
                List<string> directoryNames = new List<string>();
                List<string> filenames = new List<string>();
                if (this.gridView.SelectedItems != null)
                {
                    foreach (var select in this.gridView.SelectedItems)
                    {
                        var data = select as ExplorerItem;
                        // Shortcuts serve only for navigation and are never returned, even when
                        // selected.
                        if (data.Extension == ".lnk")
                        {
                            continue;
                        }
                        if (data.Data is DirectoryInfo)
                        {
                            directoryNames.Add(data.Path);
                        }
                        else if (data.Data is FileInfo)
                        {
                            filenames.Add(data.Path);
                        }
                    }
                }
                DirectoryNames = directoryNames.ToArray();
                FileNames = filenames.ToArray();
            }
            SaveRecentFile();
            return result;
        }

        /// <summary>
        /// 返回上一级目录
        /// </summary>
        void btn_GoBack(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as CommonOpenDialogViewModel;
            // Stops at the current root, since drive, Desktop and My Documents items have no
            // Parent. Setting CurrentItem runs the parent's command, which lists the parent
            // folder.
            if (viewModel.CurrentRoot != viewModel.CurrentItem && viewModel.CurrentItem != null)
            {
                viewModel.CurrentItem = viewModel.CurrentItem.Parent;
            }
        }

        //根据路径地址进入对应文件夹
        void explorerBreadcrumb_KeyDown(object sender, KeyEventArgs e)
        {
            // On Enter the path comes from the clipboard. It is copied into txtCopy and passed to
            // GotoPath, which picks the matching root and walks down to it. Handled keeps the key
            // from going further.
            if (e.Key == Key.Enter)
            {
                //要解决IME会吃掉回车符。
                txtCopy.Text = Clipboard.GetText();
                (explorerBreadcrumb.DataContext as CommonOpenDialogViewModel).GotoPath(txtCopy.Text);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 加载附件文件图标
        /// </summary>
        void GridRow_Loaded(object sender, RowLoadedEventArgs e)
        {
            var explorerItem = (e.Row as GridViewRow)?.DataContext as ExplorerItem;
            // Items that already have an image, such as the root entries, are left as they are.
            if (explorerItem != null && explorerItem.Image == null)
            {
                //查询文件图标
                ImageSource iconSouce = null;
                lock (ImageList)
                {
                    // On a cache miss the shell icon is fetched once for that extension. Later
                    // rows reuse it, so a hundred .xlsx rows cost one lookup.
                    if (!ImageList.TryGetValue(explorerItem.Extension, out iconSouce))
                    {
                        string imageKey = explorerItem.Extension ?? "未知";
                        // GetDirectorExplorerItems stores this marker as Extension for folders, so
                        // it selects the directory icon.
                        if (explorerItem.Extension == "文件夹")
                        {
                            iconSouce = ShellIconHelper.GetDefaultIcon(explorerItem.Extension, ShellIconHelper.FILE_ATTRIBUTE.DIRECTORY);
                        }
                        else
                        {
                            iconSouce = ShellIconHelper2.GetDefaultIcon(explorerItem.Extension ?? "未知");
                        }
                        ImageList.Add(imageKey, iconSouce);
                    }
                    explorerItem.Image = iconSouce;
                }
            }
        }


        /// <summary>
        /// 框选
        /// </summary>
        /// 
        private ListViewSimpleAdorner myAdorner { get; set; }
        private Point? myDragStartPoint { get; set; }
        /// <summary>
        /// Drag selection. Mouse down records the start point. Moving sets the adorner rectangle
        /// and replaces the selection with the rows under it. Releasing the button, or leaving the
        /// grid, resets both.
        /// </summary>
        private void InitAdorner()
        {
            gridView.Loaded += (a, c) =>
            {
                // Done inside Loaded, once the grid is in the visual tree and its adorner layer
                // can be found.
                var adornerLayer = AdornerLayer.GetAdornerLayer(gridView);
                adornerLayer.Add(myAdorner = new ListViewSimpleAdorner(gridView));
                gridView.PreviewMouseDown += (o, e) =>
                {
                    // With Shift or Ctrl held no drag starts, so the grid's own range and toggle
                    // selection stay in effect.
                    if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                    {
                        return;
                    }
                    if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                    {
                        return;
                    }
                    // Only a single left click starts a drag. A double click passes through, so
                    // the grid's MouseDoubleClick can open the row.
                    if (e.ChangedButton == MouseButton.Left && e.ClickCount == 1)
                    {
                        myDragStartPoint = e.GetPosition(gridView);
                        gridView.SelectedItems.Clear();
                    }
                };
                gridView.PreviewMouseMove += (o, e) =>
                {
                    // If the button is no longer pressed, for example after it was released where
                    // the grid did not see the mouse up, the drag is dropped and the rectangle
                    // reset.
                    if (e.LeftButton != MouseButtonState.Pressed)
                    {
                        myDragStartPoint = null;
                        myAdorner.HighlightArea = new Rect();
                    }
                    if (myDragStartPoint != null)
                    {
                        Point pointA = myDragStartPoint.Value;
                        Point pointB = e.GetPosition(gridView);

                        // A Rect built from a point and a vector spans both corners in any
                        // direction. Start (100,50) and current (40,80) give vector (-60,30) and a
                        // rectangle at (40,50) sized 60 by 30.
                        Rect rubberBandRectangle = new Rect(pointA, pointB - myDragStartPoint.Value);
                        myAdorner.HighlightArea = rubberBandRectangle;

                        var hittedItems = this.GetItemAt<ExplorerItem>(gridView, rubberBandRectangle);
                        // The selection is rebuilt on every move, so rows leave it again when the
                        // rectangle shrinks.
                        if (hittedItems.Count > 0)
                        {
                            gridView.SelectedItems.Clear();
                            foreach (var item in hittedItems)
                            {
                                gridView.SelectedItems.Add(item);
                            }
                        }
                        else
                        {
                            gridView.SelectedItems.Clear();
                        }
                    }
                };
                gridView.PreviewMouseUp += (o, e) =>
                {
                    if (e.ChangedButton == MouseButton.Left)
                    {
                        myDragStartPoint = null;
                        myAdorner.HighlightArea = new Rect();
                    }
                };
                gridView.MouseLeave += (o, e) =>
                {
                    myDragStartPoint = null;
                    myAdorner.HighlightArea = new Rect();
                };
            };
        }

        /// <summary>
        /// Collects the data items of the grid rows reached by a hit test with the rectangle. Items
        /// are gathered in the filter callback, which always returns Continue so the walk goes on
        /// into child visuals; the result callback only keeps the test running. A row whose
        /// DataContext cannot be cast to T is logged and skipped.
        /// </summary>
        public List<T> GetItemAt<T>(RadGridView gridView, Rect areaOfInterest)
        {
            List<T> hittedItems = new List<T>();
            GeometryHitTestParameters hitTestParameters = new GeometryHitTestParameters(new RectangleGeometry(areaOfInterest));
            HitTestResultCallback callback = x => HitTestResultBehavior.Continue;
            HitTestFilterCallback filterCallback = potentialHitTestTarget =>
            {
                if (potentialHitTestTarget is GridViewRowItem)
                {
                    try
                    {
                        T item = (T)(potentialHitTestTarget as GridViewRowItem).DataContext;
                        hittedItems.Add(item);
                    }
                    catch (Exception ex)
                    {
                        ex.CatchAndLog();
                    }
                }
                return HitTestFilterBehavior.Continue;
            };
            VisualTreeHelper.HitTest(gridView, filterCallback, callback, hitTestParameters);
            return hittedItems;
        }

        #region 内部对象

        //打开文件浏览

        /// <summary>
        /// 文件浏览内部对象
        /// </summary>
        protected class CommonOpenDialogViewModel : ViewModelBase
        {
            /// <summary>
            /// Roots of the navigation tree, all built in the constructor.
            /// </summary>
            public ExplorerItem RecentlyItem { get; set; }
            public ExplorerItem Desktop { get; set; }
            public ExplorerItem MyDocuments { get; set; }
            public ExplorerItem LogicalDrives { get; set; }

            /// <summary>
            /// The path OpenFloder last opened. Opening the same path again returns early, which
            /// ends the re-entry caused by setting CurrentItem. GotoChildPath clears it to force
            /// each level open.
            /// </summary>
            private string upOpenPath;

            /// <summary>
            /// Turns Filter into bare lowercase extensions by dropping everything up to the first
            /// dot: "rs;.XLS;xlsx" gives rs, xls and xlsx. It is null when no Filter is set, which
            /// lets every extension through.
            /// </summary>
            private IEnumerable<string> filters
            {
                get
                {
                    if (HOpenDialog.Filter != null)
                    {
                        return HOpenDialog.Filter.Split(';').Select(T => T.ToLower().Substring(T.IndexOf(".") + 1));
                    }
                    return null;
                }
            }


            private ObservableCollection<ExplorerItem> _FolderView = new ObservableCollection<ExplorerItem>();

            /// <summary>
            /// 绑定Grid显示的文件夹目录结构
            /// </summary>
            public ObservableCollection<ExplorerItem> FolderView
            {
                get { return _FolderView; }
                set { _FolderView = value; OnPropertyChanged(() => FolderView); }
            }

            private ExplorerItem _CurrentRoot;

            /// <summary>
            /// 左边是哪一个的文件夹结构
            /// </summary>
            public ExplorerItem CurrentRoot
            {
                get { return _CurrentRoot; }
                set { _CurrentRoot = value; OnPropertyChanged(() => CurrentRoot); }
            }

            private ExplorerItem _CurrentItem;

            /// <summary>
            /// 当前文件夹路径
            /// </summary>
            public ExplorerItem CurrentItem
            {
                get { return _CurrentItem; }
                set
                {
                    // This != compares references, not the Path-based Equals, so a different
                    // object for the same folder still counts as a change.
                    if (_CurrentItem != value)
                    {
                        _CurrentItem = value;
                        OnPropertyChanged(() => CurrentItem);
                        if (_CurrentItem != null)
                        {
                            // Running the command lists the folder, so any code that moves
                            // CurrentItem also refreshes the grid.
                            _CurrentItem.ClickedCommand.Execute(_CurrentItem);
                        }
                    }
                }
            }

            public CommonOpenDialogViewModel()
            {
                RecentlyItem = new ExplorerItem()
                {
                    IsRoot = true,
                    Header = "最近打开位置",
                    ClickedCommand = new DelegateCommand(OpenFloder)
                };
                Desktop = new ExplorerItem()
                {
                    IsRoot = true,
                    Header = "桌面",
                    ClickedCommand = new DelegateCommand(OpenFloder)
                };
                Desktop.FolderPath = Desktop.Path = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                Desktop.Image = System.Windows.Application.Current.Resources["desktop"] as BitmapImage;
                ImageSourceConverter converter = new ImageSourceConverter();
                Desktop.Image = (ImageSource)converter.ConvertFromString("pack://application:,,,/RelationshipDepict;component/Miverio.IA.Client.Themes/DefaultTheme/Images/Import/Desktop.png");
                MyDocuments = new ExplorerItem()
                {
                    IsRoot = true,
                    Header = "我的文档",
                    ClickedCommand = new DelegateCommand(OpenFloder)
                };
                MyDocuments.FolderPath = MyDocuments.Path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                MyDocuments.Image = ShellIconHelper.GetDefaultIcon(MyDocuments.Path, ShellIconHelper.FILE_ATTRIBUTE.DIRECTORY);
                // The computer entry has no ClickedCommand and acts as a container. Its drive
                // children are marked as roots and open like folders.
                LogicalDrives = new ExplorerItem()
                {
                    IsRoot = true,
                    Header = "计算机",
                    Path = Environment.GetFolderPath(Environment.SpecialFolder.System),
                    CanExpaned = true
                };
                LogicalDrives.Image = System.Windows.Application.Current.Resources["computer"] as BitmapImage;
                LogicalDrives.Image = (ImageSource)converter.ConvertFromString("pack://application:,,,/RelationshipDepict;component/Miverio.IA.Client.Themes/DefaultTheme/Images/Import/Computer.png");
                string[] drives = Environment.GetLogicalDrives();
                foreach (var diskDrive in drives)
                {
                    var driveItem = new ExplorerItem()
                    {
                        IsRoot = true,
                        Header = string.Format("本地磁盘({0})", diskDrive),
                        Path = diskDrive,
                        FolderPath = diskDrive,
                        ClickedCommand = new DelegateCommand(OpenFloder)
                    };
                    driveItem.Image = ShellIconHelper.GetDefaultIcon(driveItem.Path, ShellIconHelper.FILE_ATTRIBUTE.DIRECTORY);
                    LogicalDrives.Children.Add(driveItem);
                }

                // Runs last, after every root exists, because GotoPath matches the path against
                // them.
                GotoPath(recentlyPath);
            }

            public ICommand OKCommand { get; set; }
            public ICommand CancelCommand { get; set; }

            /// <summary>
            /// Resolves a shortcut to its target and a file to its folder. It then picks the root
            /// in this order: Desktop, then My Documents, then the first drive whose path starts
            /// with the path's root. From there it walks down. An empty path just shows the
            /// Desktop. Errors are reported through the logger instead of being thrown.
            /// </summary>
            internal void GotoPath(string path)
            {
                try
                {
                    if (string.IsNullOrEmpty(path))
                    {
                        Desktop.IsSelected = true;
                        CurrentRoot = Desktop;
                        CurrentItem = Desktop;
                        return;
                    }
                    if (Path.GetExtension(path) == ".lnk")
                    {
                        var shell = new WshShell();

                        path = ((IWshShortcut)shell.CreateShortcut(path)).TargetPath;
                    }
                    // For C:\data\report.xlsx this yields C:\data, so the folder that holds a
                    // recent file is reopened.
                    if (File.Exists(path))
                    {
                        path = Directory.GetParent(path).FullName;
                    }
                    string root = Path.GetPathRoot(path);
                    //桌面目录
                    if (path.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory)))
                    {
                        Desktop.IsSelected = true;
                        CurrentRoot = Desktop;
                    }
                    else if (path.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.Personal)))
                    {
                        MyDocuments.IsSelected = true;
                        CurrentRoot = MyDocuments;
                    }
                    else
                    {
                        // If no drive matches, CurrentRoot keeps its earlier value.
                        foreach (var drive in LogicalDrives.Children)
                        {
                            if (drive.Path.StartsWith(root))
                            {
                                drive.IsSelected = true;
                                CurrentRoot = drive;
                                break;
                            }
                        }
                    }
                    GotoChildPath(CurrentRoot, path);
                }
                catch (Exception ex)
                {
                    LoggerHelper.ShowLocalError(ex, "");
                }
            }

            /// <summary>
            /// upOpenPath is cleared first, so each level is really reopened and its Children
            /// filled. The walk then descends into the first child whose Path is the target or
            /// one of its parent folders, until none matches.
            /// </summary>
            private void GotoChildPath(ExplorerItem explorer, string targetPath)
            {
                upOpenPath = string.Empty;
                explorer.ClickedCommand.Execute(explorer);
                // The separator is appended before the prefix test, so D:\workshop does not count
                // as inside D:\work. Only folders are in Children. For D:\work\data the walk opens
                // D:\, then D:\work, then D:\work\data, and stops there.
                var child = explorer.Children.FirstOrDefault(T => targetPath == T.Path || targetPath.StartsWith(T.Path.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar));
                if (child != null)
                {
                    GotoChildPath(child, targetPath);
                }
            }

            /// <summary>
            /// 打开文件夹切换视图
            /// </summary>
            /// <param name="obj"></param>
            private void OpenFloder(object obj)
            {
                try
                {
                    var explorerItem = obj as ExplorerItem;
                    if (explorerItem == null || explorerItem.Path == null)
                    {
                        return;
                    }
                    // Stored before the repeat check, so even a reopen or a file click updates the
                    // path saved for next time.
                    recentlyPath = explorerItem.Path;
                    if (upOpenPath == explorerItem.Path)
                    {
                        return;
                    }
                    upOpenPath = explorerItem.Path;
                    // A shortcut goes through GotoPath, which resolves its target and rebuilds the
                    // navigation from the right root.
                    if (explorerItem.Extension == ".lnk")
                    {
                        GotoPath(explorerItem.Path);
                    }
                    else if (File.Exists(explorerItem.Path))
                    {
                        // Opening a file accepts the dialog, but OKCommandExecute closes it only
                        // when a row is selected.
                        OKCommand.Execute(null);
                    }
                    else if (Directory.Exists(explorerItem.Path))
                    {
                        //取文件夹 .直接子级,非当前文件夹
                        var subofDirectors = GetDirectorExplorerItems(explorerItem);
                        //取文件
                        var subofFiles = GetFileExplorerItems(explorerItem.Path);
                        // Folders are listed before files.
                        FolderView = new ObservableCollection<ExplorerItem>(subofDirectors.Concat(subofFiles));
                        // Setting CurrentItem here re-enters OpenFloder through the item's
                        // command. upOpenPath already matches, so that call returns at once.
                        if (explorerItem != CurrentRoot)
                        {
                            if (explorerItem.IsRoot)
                            {
                                CurrentRoot = explorerItem;
                                CurrentItem = explorerItem;
                            }
                            else
                            {
                                CurrentItem = explorerItem;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.ShowLocalError(ex, "打开文件失败！");
                }
            }

            //子节点文件夹
            private List<ExplorerItem> GetDirectorExplorerItems(ExplorerItem parent)
            {
                List<ExplorerItem> subsets = new List<ExplorerItem>();
                //加入文件夹
                foreach (DirectoryInfo folder in Directory.GetDirectories(parent.Path).Select(T => new DirectoryInfo(T)))
                {
                    //隐藏文件不显示
                    if ((folder.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                    {
                        // Existing children are reused by Path, so tree nodes and their Parent
                        // links survive when a folder is reopened. Only newly found folders are
                        // added to Children.
                        var directoryItem = parent.Children.FirstOrDefault(T => T.Path == folder.FullName);
                        if (directoryItem == null)
                        {
                            directoryItem = new ExplorerItem()
                            {
                                Header = folder.Name,
                                FolderPath = folder.Name,
                                Path = folder.FullName,
                                Extension = "文件夹",
                                Data = folder,
                                ModifDate = folder.LastWriteTime,
                                Parent = parent,
                                ClickedCommand = new DelegateCommand(OpenFloder)
                            };
                            subsets.Add(directoryItem);
                            parent.Children.Add(directoryItem);
                        }
                        else
                        {
                            subsets.Add(directoryItem);
                        }
                    }
                }

                return subsets;
            }

            //子节点文件
            private List<ExplorerItem> GetFileExplorerItems(string dir)
            {
                List<ExplorerItem> subsets = new List<ExplorerItem>();
                //取文件
                foreach (var file in Directory.GetFiles(dir).Select(T => new FileInfo(T)))
                {
                    //隐藏文件不显示
                    if ((file.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                    {
                        // A shortcut is kept only if its target is an existing folder. The
                        // extension filter does not apply to shortcuts.
                        if (file.Extension == ".lnk")
                        {
                            WshShell shell = new WshShell();
                            var targetShell = (IWshShortcut)shell.CreateShortcut(file.FullName);
                            //快捷方式目录为空
                            if (string.IsNullOrEmpty(targetShell.TargetPath))
                            {
                                continue;
                            }
                            //快捷方式指向文件夹才显示
                            if (!Directory.Exists(targetShell.TargetPath))
                            {
                                continue;
                            }
                        }
                        else if (filters != null && !filters.Contains(file.Extension.ToLower().TrimStart(new char[] { '.' })) || file.Name.StartsWith("."))
                        {
                            // && binds tighter than ||. Names starting with a dot are therefore
                            // skipped even when no Filter is set, while dropping by extension
                            // needs a Filter.
                            continue;
                        }
                        long size = file.Length;
                        // Non-empty files under 1 KB are stored as 1024; for example, 300 bytes
                        // becomes 1024. An empty file stays 0.
                        if (size > 0 && size < 1024)
                        {
                            size = 1024;
                        }
                        // File items get no Parent and are not added to Children, so the tree and
                        // GotoChildPath only ever hold folders.
                        var explorerItem = new ExplorerItem()
                        {
                            Header = file.Name,
                            Path = file.FullName,
                            Extension = file.Extension,
                            FileSize = size,
                            Data = file,
                            ModifDate = file.LastWriteTime,
                            ClickedCommand = new DelegateCommand(OpenFloder)
                        };
                        subsets.Add(explorerItem);
                    }
                }
                return subsets;
            }
        }

        /// <summary>
        /// One node for a root, folder, file or shortcut, used by both the tree and the grid. Path
        /// is its identity: Equals and GetHashCode both use it.
        /// </summary>
        public class ExplorerItem : ViewModelBase
        {
            public bool IsRoot { get; set; }
            public ExplorerItem Parent { get; set; }
            public string Header { get; set; }
            public string Path { get; set; }
            public long FileSize { get; set; }
            public string FolderPath { get; set; }
            public string Extension { get; set; }
            public DateTime ModifDate { get; set; }
            public ObservableCollection<ExplorerItem> Children { get; set; }
            public object Data { get; set; }
            public ExplorerItem()
            {
                Children = new ObservableCollection<ExplorerItem>();
            }

            public bool CanExpaned { get; set; }

            private bool _isSelected;

            public bool IsSelected
            {
                get { return _isSelected; }
                set { _isSelected = value; OnPropertyChanged(() => IsSelected); }
            }


            private ImageSource _Image { get; set; }
            public ImageSource Image
            {
                get
                {
                    return _Image;
                }
                set
                {
                    _Image = value;
                    OnPropertyChanged(() => Image);
                }
            }
            public ICommand ClickedCommand { get; set; }
            public override string ToString()
            {
                return Header;
            }

            public override bool Equals(object obj)
            {
                var other = obj as ExplorerItem;
                if (other == null)
                {
                    return false;
                }
                return other.Path.Equals(this.Path);
            }

            public override int GetHashCode()
            {
                return this.Path.GetHashCode();
            }
        }


        /// <summary>
        /// Draws the rubber-band rectangle over the grid. HighlightArea is registered with
        /// AffectsRender, so each new value calls OnRender again. The drag handlers set a zero-size
        /// Rect when a drag ends.
        /// </summary>
        public class ListViewSimpleAdorner : Adorner
        {
            public static readonly DependencyProperty HighlightAreaProperty = DependencyProperty.Register("HighlightArea", typeof(Rect), typeof(ListViewSimpleAdorner), new FrameworkPropertyMetadata(default(Rect), FrameworkPropertyMetadataOptions.AffectsRender));

            public SolidColorBrush backgroundBrush { get; set; }
            public SolidColorBrush penBrush { get; set; }
            public Pen drawingPen { get; set; }

            public Rect HighlightArea
            {
                get
                {
                    return (Rect)GetValue(HighlightAreaProperty);
                }
                set
                {
                    SetValue(HighlightAreaProperty, value);
                }
            }

            public ListViewSimpleAdorner(UIElement element) : base(element)
            {
                this.backgroundBrush = new SolidColorBrush(Colors.LightBlue);
                this.backgroundBrush.Opacity = .5;

                this.penBrush = new SolidColorBrush(Colors.Black);
                this.penBrush.Opacity = .5;
                this.drawingPen = new Pen(this.penBrush, 1);

                // Keeps the overlay from taking the mouse events the grid needs for clicking and
                // dragging.
                this.IsHitTestVisible = false;
            }

            protected override void OnRender(DrawingContext dc)
            {
                dc.DrawRectangle(backgroundBrush, drawingPen, HighlightArea);
            }
        }
        #endregion
    }
}
