/*
 * A WPF user control that shows a sliding strip of picture thumbnails built from IconPathList,
 * lets the user upload one image at a time and delete the selected one. Assigning a new
 * IconPathList rebuilds one radio button per picture, kept both in sp_ThumbnailList and in dicRB
 * keyed by FileID. DisplayIndex is the first visible position, and each time it is set
 * Show_RadioButton hides every button and then shows at most ShowIconCount of them from that
 * position. An upload checks the file size, sends it through NewAttachHelper, and on the UI thread
 * adds the picture to IconPathList and dicRB, selects it and scrolls to it. The list, the panel
 * and the dictionary are changed together, so any new add or remove path must update all three.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls; 
using Miverio.IA.Client.Windows;
using Miverio.IA.LogService.LogLocal;
namespace Miverio.IA.Client.Controls.Attachment
{
    /// <summary>
    /// TortavioPicUploader.xaml 的交互逻辑
    /// </summary>
    public partial class TortavioPicUploader : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name when anyone is listening; in this control only
        /// the DisplayIndex setter calls it.
        /// </summary>
        public void PropertyChangedInstance(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        //缩略图容器,Key：图片FileID，value：缩略图按钮
        private Dictionary<string, RadioButton> dicRB = new Dictionary<string, RadioButton>();


        public static readonly DependencyProperty IsUplodingProperty =
            DependencyProperty.Register("IsUploding", typeof(bool), typeof(TortavioPicUploader), new PropertyMetadata((PropertyChangedCallback)null));
        public static readonly DependencyProperty PersonSexProperty =
            DependencyProperty.Register("PersonSex", typeof(int), typeof(TortavioPicUploader), new PropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Border size defaults to 140 by 140 and icon size to 36 by 36 unless the host sets other
        /// values.
        /// </summary>
        public static readonly DependencyProperty BorderWidthProperty =
            DependencyProperty.Register("BorderWidth", typeof(int), typeof(TortavioPicUploader), new FrameworkPropertyMetadata(140));

        public static readonly DependencyProperty BorderHeightProperty =
            DependencyProperty.Register("BorderHeight", typeof(int), typeof(TortavioPicUploader), new FrameworkPropertyMetadata(140));
        public static readonly DependencyProperty IconWidthProperty =
            DependencyProperty.Register("IconWidth", typeof(int), typeof(TortavioPicUploader), new FrameworkPropertyMetadata(36));

        public static readonly DependencyProperty IconHeightProperty =
            DependencyProperty.Register("IconHeight", typeof(int), typeof(TortavioPicUploader), new FrameworkPropertyMetadata(36));
        /// <summary>
        /// Defaults to true, so the control starts read-only until the host clears it.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(TortavioPicUploader), new PropertyMetadata(true));

        /// <summary>
        /// The default icon model is created once, when the type is first used, and reads its image
        /// from the application resource dictionary at that moment.
        /// </summary>
        public static readonly DependencyProperty DefaultIconProperty =
            DependencyProperty.Register("DefaultIcon", typeof(FileInfoModel), typeof(TortavioPicUploader), new PropertyMetadata(new FileInfoModel()
            {
                ImageSource = Application.Current.Resources["Tortavio_Path_Person_Unknow"] as ImageSource
            }));

        public static readonly DependencyProperty SelPathProperty =
             DependencyProperty.Register("SelPath", typeof(FileInfoModel), typeof(TortavioPicUploader), new PropertyMetadata((PropertyChangedCallback)null));

        public static readonly DependencyProperty IsDefaultPersonImgProperty =
            DependencyProperty.Register("IsDefaultPersonImg", typeof(bool), typeof(TortavioPicUploader),
            new PropertyMetadata(false) { });


        /// <summary>
        /// The default collection is created once in this metadata; each instance sets its own
        /// collection in the constructor. The callback runs only when the property gets a new
        /// collection, not when items are added or removed.
        /// </summary>
        public static readonly DependencyProperty IconPathListProperty =
            DependencyProperty.Register("IconPathList", typeof(ObservableCollection<FileInfoModel>), typeof(TortavioPicUploader),
            new PropertyMetadata(new ObservableCollection<FileInfoModel>(), new PropertyChangedCallback(TortavioPicUploader.UploaderPropertyChanged)));

        /// <summary>
        /// Width of the visible window of thumbnails, 3 by default; DisplayIndex and
        /// Show_RadioButton both clamp against it.
        /// </summary>
        public static readonly DependencyProperty ShowIconCountProperty =
            DependencyProperty.Register("ShowIconCount", typeof(int), typeof(TortavioPicUploader),
            new FrameworkPropertyMetadata(3) { });

        public TortavioPicUploader()
        {
            // InitializeComponent must run first: the next line fires UploaderPropertyChanged,
            // which clears sp_ThumbnailList, and that element only exists after the XAML is
            // loaded.
            this.InitializeComponent();
            // SetCurrentValue replaces the shared default without removing a binding the host may
            // set later, and because the value changes it runs the callback that empties the strip
            // and resets DisplayIndex.
            this.SetCurrentValue(IconPathListProperty, new ObservableCollection<FileInfoModel>());
        }
         

        #region 依赖属性

        /// <summary>
        /// 是否正在上传
        /// </summary>
        public bool IsUploding
        {
            get { return (bool)GetValue(IsUplodingProperty); }
            set { SetValue(IsUplodingProperty, value); }
        }

        //人员性别
        public int PersonSex
        {
            get { return (int)GetValue(PersonSexProperty); }
            set { SetValue(PersonSexProperty, value); }
        }

        //框子的宽度（含左右移动按钮）
        public int BorderWidth
        {
            get { return (int)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }
        //框子的高度
        public int BorderHeight
        {
            get { return (int)GetValue(BorderHeightProperty); }
            set { SetValue(BorderHeightProperty, value); }
        }

        //图标的宽度
        public int IconWidth
        {
            get { return (int)GetValue(IconWidthProperty); }
            set { SetValue(IconWidthProperty, value); }
        }

        //图标的高度
        public int IconHeight
        {
            get { return (int)GetValue(IconHeightProperty); }
            set { SetValue(IconHeightProperty, value); }
        }

        //是否只读
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        //默认图标
        public FileInfoModel DefaultIcon
        {
            get { return (FileInfoModel)GetValue(DefaultIconProperty); }
            set { SetValue(DefaultIconProperty, value); }
        }

        //选中的图标
        public FileInfoModel SelPath
        {
            get { return (FileInfoModel)GetValue(SelPathProperty); }
            set { SetValue(SelPathProperty, value); }
        }

        //是否使用默认的图片
        public bool IsDefaultPersonImg
        {
            get { return (bool)GetValue(IsDefaultPersonImgProperty); }
            set { SetValue(IsDefaultPersonImgProperty, value); }
        }

        //图片路径集合
        public ObservableCollection<FileInfoModel> IconPathList
        {
            get { return (ObservableCollection<FileInfoModel>)GetValue(IconPathListProperty); }
            set { SetValue(IconPathListProperty, value); }
        }

        //图片显示个数
        public int ShowIconCount
        {
            get { return (int)GetValue(ShowIconCountProperty); }
            set { SetValue(ShowIconCountProperty, value); }
        }

        public int _showIconCount
        {
            get
            {
                return ShowIconCount;
            }
        }
        #endregion


        /// <summary>
        /// Runs when IconPathList is given a new collection: it rebuilds all thumbnails and scrolls
        /// back to the start, and any exception is passed to Show instead of reaching the property
        /// system.
        /// </summary>
        static void UploaderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (d is TortavioPicUploader)
                {
                    var Upload = d as TortavioPicUploader;
                    if (e.Property == TortavioPicUploader.IconPathListProperty)
                    {
                        Upload.Init_sp_ThumbnailList();
                        //还原界面显示缩略图位置
                        Upload.DisplayIndex = 0;
                    }
                }
            }
            catch (Exception _e)
            {
                _e.Show();
            }
        }


        private int _DisplayIndex;
        /// <summary>
        /// 当前选中的图标在所有图标中的位置
        /// </summary>
        public int DisplayIndex
        {
            // The getter clamps again because IconPathList or ShowIconCount may have changed since
            // the last set; with 2 pictures and 3 shown, 2 minus 3 gives -1, which the next check
            // turns into 0.
            get
            {
                //重置值范围
                if (this.IconPathList != null && this._DisplayIndex > this.IconPathList.Count - this._showIconCount)
                {
                    this._DisplayIndex = this.IconPathList.Count - this._showIconCount;
                }
                if (this._DisplayIndex < 0) { this._DisplayIndex = 0; }
                return this._DisplayIndex;
            }
            // Values are clamped to the range 0 to Count minus ShowIconCount; with 5 pictures and
            // 3 shown, setting 4 stores 2, so the last full page is shown.
            set
            {
                //重置值范围
                if (value < 0) { value = 0; }
                if (this.IconPathList != null && value > this.IconPathList.Count - this._showIconCount)
                {
                    value = this.IconPathList.Count - this._showIconCount;
                }
                this._DisplayIndex = value;
                this.PropertyChangedInstance("DisplayIndex");

                // Every assignment, even one that clamps to the same value, refreshes which
                // thumbnails are visible.
                Show_RadioButton();
            }
        }

        /// <summary>
        /// Rebuilds the strip from scratch, so buttons for pictures no longer in the list are
        /// dropped and a picture whose FileID repeats gets only one button.
        /// </summary>
        private void Init_sp_ThumbnailList()
        {
            dicRB.Clear();
            sp_ThumbnailList.Children.Clear();
            if(this.IconPathList!=null)
            foreach (var pic in this.IconPathList)
            {
                AddRadioButton(pic);
            }
        }
        /// <summary>
        /// 添加一个RadioButton
        /// </summary>
        /// <param name="pic"></param>
        private void AddRadioButton(FileInfoModel pic)
        {
            // A FileID that already has a button is skipped, which keeps dicRB and the panel free
            // of duplicates.
            if (dicRB.ContainsKey(pic.FileID)) { return; }
            RadioButton r = new RadioButton();
            r.Style = (System.Windows.Style)this.Resources["ThumbnailStyle"];
            r.DataContext = pic;
            r.FocusVisualStyle = null;

            //绑定路径，供界面删除时使用
            Binding bind = new Binding("SelPath");
            // IsChecked is bound two-way to SelPath on the element named its, with the picture as
            // converter parameter, so checking a thumbnail goes back through
            // StringToBoolConverter2 to SelPath and a change of SelPath updates every button.
            bind.ElementName = "its";
            bind.Converter = new StringToBoolConverter2();
            bind.ConverterParameter = pic;
            bind.Mode = BindingMode.TwoWay;
            bind.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            BindingOperations.SetBinding(r, RadioButton.IsCheckedProperty, bind);

            sp_ThumbnailList.Children.Add(r);

            // Added right after the panel child, in the same order as IconPathList;
            // Show_RadioButton looks buttons up by FileID.
            dicRB.Add(pic.FileID, r);


        }

        /// <summary>
        /// 移除一个RadioButton
        /// </summary>
        /// <param name="pic"></param>
        private void RemoveRadioButton(FileInfoModel pic)
        {
            // Does nothing when the picture has no button; otherwise it takes the button out of
            // the panel and the picture out of IconPathList by matching FileID, then drops the
            // dictionary entry.
            if (!dicRB.ContainsKey(pic.FileID)) { return; }

            sp_ThumbnailList.Children.Remove(dicRB[pic.FileID]);
            // The match is by FileID rather than by reference, so an equal-ID model that is a
            // different object is still removed.
            var p = IconPathList.FirstOrDefault(c => c.FileID.Equals(pic.FileID));
            if (p != null)
            {
                IconPathList.Remove(p);
            }
            dicRB.Remove(pic.FileID);
        }


        /// <summary>
        /// Called from the DisplayIndex setter; it reads DisplayIndex through the getter, which
        /// clamps it once more.
        /// </summary>
        private void Show_RadioButton()
        {
            try
            {
                //先全部隐藏
                this.dicRB.Values.ToList().ForEach(T =>
                {
                    // Hidden, unlike Collapsed, keeps each button's layout space.
                    T.Visibility = Visibility.Hidden;
                });

                //再只显示指定的
                for (int i = this.DisplayIndex; i < Math.Min(this.DisplayIndex + this._showIconCount, this.IconPathList.Count); i++)
                {
                    // Buttons are looked up in dicRB by the FileID at each position in
                    // IconPathList. A missing button lands in the catch and is only logged.
                    // Example: DisplayIndex 2, 3 shown, 5 pictures shows positions 2 to 4.
                    this.dicRB[this.IconPathList[i].FileID].Visibility = Visibility.Visible;
                }
            }
            catch (Exception e)
            {

                // Errors here are only logged, so a failed refresh leaves all buttons hidden or
                // only some of them shown without telling the user.
                LogLocalFactory.LogError("图片控件异常：", e);
            }
        }



        #region        前后移动图片位置

        /// <summary>
        /// Moving left from 0 or right past the last page is absorbed by the clamping in the
        /// DisplayIndex setter, so these handlers need no bounds checks.
        /// </summary>
        private void Left_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DisplayIndex--;
        }
        private void Right_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DisplayIndex++;
        }
        #endregion

        private BitmapImage GetImg(string imgPath)
        {
            BitmapImage bitMap = new BitmapImage();

            bitMap.BeginInit();
            // The whole file is read into memory with File.ReadAllBytes, so the image keeps no
            // open handle on the file.
            bitMap.StreamSource = new MemoryStream(File.ReadAllBytes(imgPath));
            bitMap.EndInit();

            return bitMap;
        }

        #region 图片上传处理
        /// <summary>
        /// 上传图片
        /// </summary>
        private void Upload()
        {
            string fileName = string.Empty;

            try
            {
                // Uses the Windows Forms file dialog with single selection, so exactly one file
                // path comes back when the user confirms.
                System.Windows.Forms.OpenFileDialog odlg = new System.Windows.Forms.OpenFileDialog();
                odlg.Multiselect = false;
                odlg.Filter = "图片支持|*.jpg;*.jpeg;*.png;*.bmp;*.tiff";
                if (odlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var filePath = odlg.FileName;
                    fileName = odlg.SafeFileName;
                    //大小验证
                    FileInfo fi = new FileInfo(filePath);
                    if (fi != null)
                    {
                        // A zero-length file is rejected with a message before anything is sent.
                        if (fi.Length == 0)
                        {
                            TORTAVIOMessageBox.Show("提示", "不能上传空照片!");
                            return;
                        }

                        // The limit is 1,048,576 bytes, so a file of exactly that size passes and
                        // one byte more is refused.
                        if (fi.Length > 1048576)
                        {
                            TORTAVIOMessageBox.Show("提示", "图片大小不能超过1M!");
                            return;
                        }
                    }

                    // Set only after both size checks pass; the upload callback clears it again on
                    // the UI thread.
                    IsUploding = true;
                    #region 保存到服务器

                    // The callback runs when the upload finishes, and its work is marshalled to
                    // the UI thread because it changes IconPathList, the panel and dependency
                    // properties.
                    Task<Guid> res=NewAttachHelper.BeginUploadFileRetrunFullName(filePath, (dto, e, a, isUsed) =>
                    {
                        ViewModelBase.InvokeOnUIThread(() =>
                        {
                            // Cleared before the other checks, so the busy flag is reset even when
                            // no FileID comes back or the file is already in the list.
                            IsUploding = false;
                            if (string.IsNullOrEmpty(dto.FileID)) { return; }
                            // A FileID that is already in the list adds nothing, so uploading the
                            // same server file twice leaves one thumbnail.
                            if (IconPathList.All(t => t.FileID != dto.FileID))
                            {
                                FileInfoModel pic = new FileInfoModel();
                                pic.FileID = (dto.FileID);
                                pic.FileName = fileName;
                                // FileType keeps the dot, so a file named photo.jpg gives ".jpg".
                                pic.FileType = fileName.Substring(fileName.LastIndexOf("."));
                                pic.CanDelete = true;
                                try
                                {
                                    pic.ImageSource=NewAttachHelper.GetImage(Guid.Parse(dto.FileID));
                                }
                                catch (Exception ee)
                                {
                                    // When the image cannot be decoded the picture is not added at
                                    // all; any other loading error is shown but the picture is
                                    // still added, with no image.
                                    if (ee is NotSupportedException)
                                    {
                                        ee.Show("加载图片失败，请检查文件并重新上传。");
                                        return;
                                    }
                                    else
                                    {
                                        ee.Show();
                                    }
                                }
                                // The model goes into the list and then gets its button; adding to
                                // the collection does not fire the property callback, so
                                // AddRadioButton must be called here by hand.
                                IconPathList.Add(pic);

                                AddRadioButton(pic);

                                // Selecting the new picture checks its thumbnail through the
                                // IsChecked binding, and setting DisplayIndex to the last position
                                // scrolls to the last page, where the new picture is.
                                SelPath =  pic;
                                //界面显示选择的图片位置
                                DisplayIndex = IconPathList.Count - 1;

                            }
                        });
                    });
                    // A faulted upload task is only written to the local log; the dialog has
                    // already closed by then.
                    res.ContinueWith(t=> { if (t.IsFaulted) LogLocalFactory.LogError("", t.Exception ?? new Exception("上传图片未知错误!"));});
                    #endregion
                }
            }
            catch (Exception e)
            {
                e.Show("添加附件失败！");
            }
        }
        #endregion
        //上传图片按钮事件
        private void btnUpload_Click(object sender, RoutedEventArgs e)
        {
            Upload();
        }

        /// <summary>
        /// 删除图标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Removes the selected picture's button and model, after which the last remaining
            // picture becomes the selection.
            RemoveRadioButton(SelPath);
            // When the list is now empty SelPath becomes null, and Count minus 1 is -1, which the
            // setter clamps to 0.
            SelPath = IconPathList.LastOrDefault();
            //删除后，显示最后一张图片
            DisplayIndex = IconPathList.Count - 1;
        }
    }
}
