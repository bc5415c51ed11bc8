/*
 * Tree-node view model for a target. It holds identity and task fields, display text, a checkbox
 * flag that cascades through the tree, and icon and photo data loaded as side effects of setting
 * their source strings. Setting IsChecked pushes the value down to all descendants, then
 * recomputes the parent's flag from its children without going further up. Setting Icon builds an
 * SVG presenter, Photo starts an image download that later fills PhotoData, and DefaultPhotoPath
 * looks up an application resource. MapToDto turns a node into the transfer object with its id,
 * task, name and numeric target type.
 */
using System;
using System.Linq;
using RelationshipDepict.Dto;
using Telerik.Windows.Controls;
using Miverio.IA.Client.Controls.Attachment;
using Miverio.IA.Client.Cache;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// Model
    /// </summary>
    public class TargetModel : ViewModelBase
    {
        private string _TaskID;
        public string TaskId
        {
            get { return _TaskID; }
            set
            {
                this._TaskID = value;
                this.OnPropertyChanged("TaskId");
            }
        }

        /// <summary>
        /// 标识
        /// </summary>
        private string _id;

        public string Id
        {
            get { return _id; }
            set
            {
                _id = value;
                this.OnPropertyChanged("Id");
            }
        }
        /// <summary>
        /// 目标类型
        /// </summary>
        public Dto.Enum.TargetSearchTypes TargetType { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        private string _targetName;

        public string TargetName
        {
            get { return _targetName; }
            set
            {
                _targetName = value;
                this.OnPropertyChanged("TargetName");
            }
        }

        /// <summary>
        /// 手机实际使用人
        /// </summary>
        private string _ActualUser;

        public string ActualUser
        {
            get { return _ActualUser; }
            set
            {
                _ActualUser = value;
                this.OnPropertyChanged("ActualUser");
            }
        }
        /// <summary>
        /// 手机疑似使用人
        /// </summary>
        private string _maybeUser;

        public string MaybeUser
        {
            get { return _maybeUser; }
            set
            {
                _maybeUser = value;
                this.OnPropertyChanged("MaybeUser");
            }
        }
        /// <summary>
        /// 父节点
        /// </summary>
        private TargetModel _parent;

        /// <summary>
        /// Setting Parent does not add this node to the parent's Children. Whoever builds the tree
        /// sets both links, and ParentChanged only counts nodes that are in Parent.Children.
        /// </summary>
        public TargetModel Parent
        {
            get { return _parent; }
            set
            {
                _parent = value;
                this.OnPropertyChanged("Parent");
            }
        }

        /// <summary>
        ///是否选中
        /// </summary>
        private bool _isChecked;

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                // Children are set first, and each child's setter recomputes this node's
                // _isChecked from its siblings. Take children A and B, both unchecked, with this
                // node set to true. After A, B still differs, so _isChecked is written false.
                // After B, both match and it is written true again.
                ChildrenChanged(this, value);
                ParentChanged(this, value);
                this.OnPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// 子节点选中状态变更
        /// </summary>
        /// <param name="data"></param>
        /// <param name="isChecked"></param>
        private void ChildrenChanged(TargetModel data, bool isChecked)
        {
            // Each child's IsChecked setter repeats this step, so the value reaches every
            // descendant.
            if (data.Children != null && data.Children.Count > 0)
            {
                foreach (var item in data.Children)
                {
                    item.IsChecked = isChecked;
                    item.OnPropertyChanged("IsChecked");
                }
            }
        }
        /// <summary>
        /// 父节点选中状态变更
        /// </summary>
        /// <param name="data"></param>
        /// <param name="isChecked"></param>
        private void ParentChanged(TargetModel data, bool isChecked)
        {
            if (data.Parent != null)
            {
                // The parent ends up true only when every one of its children is checked;
                // unchecking any child makes it false. _isChecked is written directly, bypassing
                // the setter, so the parent's other children are left alone and the grandparent is
                // not recomputed.
                if (data.Parent.Children.Count(p => p.IsChecked == isChecked) == data.Parent.Children.Count)
                {
                    data.Parent._isChecked = isChecked;
                    data.Parent.OnPropertyChanged("IsChecked");

                }
                else
                {
                    data.Parent._isChecked = false;
                    data.Parent.OnPropertyChanged("IsChecked");
                }
            }
        }
        /// <summary>
        /// 是否已关联使用人(人员节点，或其实际使用人的号码节点)
        /// </summary>
        private bool _isUsed;

        public bool IsUsed
        {
            get { return _isUsed; }
            set
            {
                _isUsed = value;
                this.OnPropertyChanged("IsUsed");
            }
        }
        /// <summary>
        /// 是否显示勾选框
        /// </summary>
        private bool _isShowCheckBox;

        public bool IsShowCheckBox
        {
            get { return _isShowCheckBox; }
            set
            {
                _isShowCheckBox = value;
                this.OnPropertyChanged("IsShowCheckBox");
            }
        }
        /// <summary>
        /// 是否可见
        /// </summary>
        private bool _isDisplay;

        public bool IsDisplay
        {
            get { return _isDisplay; }
            set
            {
                _isDisplay = value;
                this.OnPropertyChanged("IsDisplay");
            }
        }
        /// <summary>
        /// 图标
        /// </summary>
        private string _icon;
        public string Icon
        {
            get { return _icon; }
            set
            {
                _icon = value;
                // A null or empty value leaves the previous IconData in place.
                if (!string.IsNullOrEmpty(value))
                {
                    // WPF controls belong to the thread that creates them, so Icon should be set
                    // on the UI thread.
                    IconData = new SvgContentPresenter() { TargetSource = value };
                }
                this.OnPropertyChanged("Icon");
            }
        }
        /// <summary>
        /// 图标数据
        /// </summary>
        private ContentControl _iconData;
        public ContentControl IconData
        {
            get { return _iconData; }
            set
            {
                _iconData = value;
                this.OnPropertyChanged("IconData");
            }
        }
        /// <summary>
        /// 照片
        /// </summary>
        private string _photo;
        public string Photo
        {
            get { return _photo; }
            set
            {
                _photo = value;
                // As with Icon, an empty value keeps the old PhotoData. A new id starts a download
                // whose callback replaces PhotoData later.
                if (!string.IsNullOrEmpty(value))
                {
                    DownloadImg(value);
                }
                this.OnPropertyChanged("Photo");
            }
        }

        /// <summary>
        /// 照片数据
        /// </summary>
        private ImageSource _photoData;
        public ImageSource PhotoData
        {
            get { return _photoData; }
            set
            {
                _photoData = value;
                this.OnPropertyChanged("PhotoData");
            }
        }

        /// <summary>
        /// 默认头像图片
        /// </summary>
        private string _defaultPhotoPath;
        public string DefaultPhotoPath
        {
            get { return _defaultPhotoPath; }
            set
            {
                _defaultPhotoPath = value;
                if (!string.IsNullOrEmpty(value))
                {
                    LoadDefaultImg(value);
                }
                this.OnPropertyChanged("DefaultPhotoPath");
            }
        }
        /// <summary>
        /// 照片数据
        /// </summary>
        private ImageSource _defaultPhotoData;
        public ImageSource DefaultPhotoData
        {
            get { return _defaultPhotoData; }
            set
            {
                _defaultPhotoData = value;
                this.OnPropertyChanged("DefaultPhotoData");
            }
        }
        /// <summary>
        /// 子
        /// </summary>
        private ObservableCollection<TargetModel> _children;

        public ObservableCollection<TargetModel> Children
        {
            get
            {
                // Created on first read, so the getter never returns null, even after null is
                // assigned. Replacing the collection raises a notice, while additions are reported
                // by the ObservableCollection itself.
                if (_children == null)
                {
                    _children = new ObservableCollection<TargetModel>();
                }
                return _children;
            }
            set
            {
                _children = value;
                this.OnPropertyChanged("Children");
            }
        }


        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="model1"></param>
        /// <returns></returns>
        public static TargetDto MapToDto(TargetModel model1)
        {
            // Returns null for a null node. TargetType is sent as its underlying integer, and
            // PersonId, ElementId and the display fields are not copied.
            if (model1 == null)
            {
                return null;
            }
            return new TargetDto() { Id = model1.Id, TaskId = model1.TaskId, Name = model1.TargetName, TargetType = (int)model1.TargetType };
        }

        /// <summary>
        /// 加载照片
        /// </summary>
        /// <param name="fileID"></param>
        private void DownloadImg(string fileID)
        {
            if (string.IsNullOrEmpty(fileID))
            {
                return;
            }

            // PhotoData keeps its previous value until the helper's callback delivers the image.
            DownLoadImageHelper.DownLoad(fileID, (img) =>
            {
                this.PhotoData = img;
            });
        }
        /// <summary>
        /// 加载默认头像
        /// </summary>
        /// <param name="fileNamePath"></param>
        private void LoadDefaultImg(string fileNamePath)
        {
            if (string.IsNullOrEmpty(fileNamePath))
            {
                return;
            }

            // The path is used as a key into the application resources, not as a file on disk. A
            // missing key, or a resource that is not a BitmapImage, sets DefaultPhotoData to null.
            DefaultPhotoData = Application.Current.Resources[fileNamePath] as System.Windows.Media.Imaging.BitmapImage;
        }

        /// <summary>
        /// 关联人员ID
        /// </summary>
        public string PersonId { get; set; }
        /// <summary>
        /// 这个目标相关对象ID
        /// </summary>
        public string ElementId { get; set; }

        private string _ElementNO;
        public string ElementNO
        {
            get { return _ElementNO; }
            set
            {
                _ElementNO = value;
                OnPropertyChanged("ElementNO");
            }
        }
    }
}
