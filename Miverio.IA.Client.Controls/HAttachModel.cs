using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Controls
{
    public class HAttachModel
    {
        /// <summary>
        /// 附件ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 附件上传后的本地路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 附件上传后的ServerID
        /// </summary>
        public string FileID { get; set; }

        /// <summary>
        /// 附件名称
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 附件后缀
        /// </summary>
        public string Extension { get; set; }

        /// <summary>
        /// 附件大小
        /// </summary>
        public decimal FileSize { get; set; }

        /// <summary>
        /// 图标
        /// </summary>
        public string IconText { get; set; }

        //显示附件名称
        public string DisplayName { get; set; }

        /// <summary>
        /// 是否可以删除
        /// </summary>
        public bool IsCanDelete { get; set; }

        /// <summary>
        /// 是否显示右键菜单
        /// </summary>
        public bool IsShowContextMenu { get; set; }

        /// <summary>
        /// The model does not create its commands, so both stay null until the owner assigns them.
        /// </summary>
        public DelegateCommand DeleteCommand { get; set; }

        public DelegateCommand OpenFileCommand { get; set; }

        /// <summary>
        /// Sets IsShowContextMenu to false here, so the context menu stays hidden until a caller
        /// turns it on.
        /// </summary>
        public HAttachModel()
        {
            IsShowContextMenu = false;
        }
    }
}
