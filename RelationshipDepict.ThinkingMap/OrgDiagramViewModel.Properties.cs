using System.Linq;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// The properties over the fields declared in OrgDiagramViewModel.cs.
    /// </summary>
    public partial class OrgDiagramViewModel
    {
        private bool isChanged;

        /// <summary>
        /// 导图信息 (layout, zoom, background, nodes and links as saved)
        /// </summary>
        public DiagramInfo Info
        {
            get { return _Info; }
            set { _Info = value; OnPropertyChanged("Info"); }
        }

        /// <summary>
        /// 页签标题
        /// </summary>
        public string TabHead
        {
            get { return tabHead; }
            set { tabHead = value; OnPropertyChanged("TabHead"); }
        }

        /// <summary>
        /// 是否已转为发布稿
        /// </summary>
        public bool HasChangedToRelease
        {
            get { return hasChangedToRelease; }
            set { hasChangedToRelease = value; OnPropertyChanged("HasChangedToRelease"); }
        }

        /// <summary>
        /// 是否有未保存的修改
        /// </summary>
        public bool IsChanged
        {
            get { return isChanged; }
            set { isChanged = value; OnPropertyChanged("IsChanged"); }
        }

        /// <summary>
        /// 导图主题: the text of the root topic, or the map's name while there is none.
        /// </summary>
        public string SubjectName
        {
            get
            {
                var root = DiagramSource?.InternalItems.FirstOrDefault(T => T.Level == NodeLevelEnum.Root);
                return (root?.Content as TextInfoModel)?.SubjectText ?? Name;
            }
        }
    }
}
