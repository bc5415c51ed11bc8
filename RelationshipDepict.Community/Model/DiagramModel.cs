/*
 * Bindable data for one community diagram card, which DiagramPanel receives as its DataContext.
 * Every setter stores its value and raises PropertyChanged under the property's name, except Id,
 * which is a plain auto-property. Avatar is a URL whose last path segment, without the query,
 * names the cached avatar file. ImgPath is the thumbnail's download URL, and the cached thumbnail
 * file is named ImgTag + ".jpg". DiagramPanel reads these three only on load, so changing them
 * later does not repaint the images. The counts Laud, Browse and UseNum are plain ints, and
 * CreateTime may be null.
 */
using System;

namespace RelationshipDepict.Community.Model
{
    public class DiagramModel : Telerik.Windows.Controls.ViewModelBase
    {
        /// <summary>
        /// Raises no change notification, so bindings will not see a new Id assigned later.
        /// </summary>
        public string Id { get; set; }

        private string title;
        public string Title
        {
            get { return this.title; }
            set
            {
                this.title = value;
                this.OnPropertyChanged("Title");
            }
        }

        private string description;
        public string Description
        {
            get { return this.description; }
            set
            {
                this.description = value;
                this.OnPropertyChanged("Description");
            }
        }

        private string nickName;
        public string NickName
        {
            get { return this.nickName; }
            set
            {
                this.nickName = value;
                this.OnPropertyChanged("NickName");
            }
        }

        private string avatar;
        public string Avatar
        {
            get { return this.avatar; }
            set
            {
                this.avatar = value;
                this.OnPropertyChanged("Avatar");
            }
        }

        private string power;
        public string Power
        {
            get { return this.power; }
            set
            {
                this.power = value;
                this.OnPropertyChanged("Power");
            }
        }

        private DateTime? createTime;
        public DateTime? CreateTime
        {
            get { return this.createTime; }
            set
            {
                this.createTime = value;
                this.OnPropertyChanged("CreateTime");
            }
        }

        private int laud;
        public int Laud
        {
            get { return this.laud; }
            set
            {
                this.laud = value;
                this.OnPropertyChanged("Laud");
            }
        }

        private bool isLaud;
        public bool IsLaud
        {
            get { return this.isLaud; }
            set
            {
                this.isLaud = value;
                this.OnPropertyChanged("IsLaud");
            }
        }//根据后台返回结果绘制

        private int browse;
        public int Browse
        {
            get { return this.browse; }
            set
            {
                this.browse = value;
                this.OnPropertyChanged("Browse");
            }
        }

        private int useNum;
        public int UseNum
        {
            get { return this.useNum; }
            set
            {
                this.useNum = value;
                this.OnPropertyChanged("UseNum");
            }
        }

        /// <summary>
        /// DiagramPanel wraps this in new Uri, so it must be absolute; a relative value fails there
        /// and is only logged.
        /// </summary>
        private string imgPath;
        public string ImgPath
        {
            get { return this.imgPath; }
            set
            {
                this.imgPath = value;
                this.OnPropertyChanged("ImgPath");
            }
        }

        /// <summary>
        /// Used as a file name, and DiagramPanel skips the thumbnail when the resulting path
        /// resolves outside the download folder.
        /// </summary>
        private string imgTag;
        public string ImgTag
        {
            get { return this.imgTag; }
            set
            {
                this.imgTag = value;
                this.OnPropertyChanged("ImgTag");
            }
        }

        private string pdfPath;
        public string PdfPath
        {
            get { return this.pdfPath; }
            set
            {
                this.pdfPath = value;
                this.OnPropertyChanged("PdfPath");
            }
        }

        private string zipPath;
        public string ZipPath
        {
            get { return this.zipPath; }
            set
            {
                this.zipPath = value;
                this.OnPropertyChanged("ZipPath");
            }
        }

        private string clientModuleCategory;

        public string ClientModuleCategory
        {
            get { return this.clientModuleCategory; }
            set
            {
                this.clientModuleCategory = value;
                this.OnPropertyChanged("ClientModuleCategory");
            }
        }

    }
}
