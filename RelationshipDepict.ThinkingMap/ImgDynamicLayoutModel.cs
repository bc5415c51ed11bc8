using System.Collections.Generic;
using System.Windows.Controls;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 节点图片停靠位置
    /// </summary>
    public class ImgDynamicLayoutModel : ICopyModel
    {
        public Dock ImgDockOrientation { get; set; } = Dock.Left;

        /// <summary>
        /// 是否显示图片
        /// </summary>
        public bool IsShowImage { get; set; } = true;

        public ICopyModel GetDeepCopyData()
        {
            return (ImgDynamicLayoutModel)MemberwiseClone();
        }

        public void ChangeImportanceValue(Dictionary<string, object> dic)
        {
        }
    }
}
