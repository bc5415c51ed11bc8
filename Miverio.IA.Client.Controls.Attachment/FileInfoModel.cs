/*
 * Holds one file's data for display in the attachment UI. Every property except FileSize raises a
 * change notification from its setter, so bindings refresh when a value is replaced, while a
 * changed FileSize is not pushed to the UI.
 */
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Controls.Attachment
{
    /// <summary>
    /// 文件UI模型
    /// </summary>
    public class FileInfoModel : ViewModelBase
    {
        private string _id;

        /// <summary>
        /// 付件表Id
        /// </summary>
        public string Id
        {
            get { return _id; }
            set
            {
                _id = value;
                // Notifies on every set, even when the new value equals the old one.
                OnPropertyChanged("Id");
            }
        }


        private string _fileID;

        /// <summary>
        /// 文件Guid
        /// 文件的guid存储，不为空则从文件服务器上读取文件
        /// </summary>
        public string FileID
        {
            get { return _fileID; }
            set
            {
                _fileID = value;
                OnPropertyChanged("FileID");
            }
        }

        private string _fileName;

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                OnPropertyChanged("FileName");
            }
        }

        private string _filePath;

        /// <summary>
        /// 文件完整路径
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
            set
            {
                _filePath = value;
                OnPropertyChanged("FilePath");
            }
        }

        private ImageSource _imageSource;

        /// <summary>
        /// 文件类型图片
        /// </summary>
        public ImageSource ImageSource
        {
            get { return _imageSource; }
            set
            {
                _imageSource = value;
                // The lambda form takes the property name from the expression, so it follows a
                // rename; the string forms elsewhere must be kept in step by hand.
                OnPropertyChanged(() => ImageSource);
            }
        }

        private string _fileType;

        /// <summary>
        /// 文件类型(后缀名)
        /// </summary>
        public string FileType
        {
            get { return _fileType; }
            set
            {
                _fileType = value;
                OnPropertyChanged("FileType");
            }
        }

        /// <summary>
        /// 文件大小
        /// </summary>
        public decimal FileSize { get; set; }

        /// <summary>
        /// New items can be deleted unless CanDelete is set to false.
        /// </summary>
        private bool _CanDelete = true;

        public bool CanDelete
        {
            get { return _CanDelete; }
            set
            {
                _CanDelete = value;
                OnPropertyChanged(() => CanDelete);
            }
        }
    }
}
