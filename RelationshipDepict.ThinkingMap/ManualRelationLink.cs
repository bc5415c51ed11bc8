using System;
using System.Collections.Generic;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 导图连线内容基类: the content of a link, naming its two ends.
    /// </summary>
    public class RelationLinkBase : ViewModelBase, ICopyModel
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();
        public string SourceId { get; set; }
        public string TargetId { get; set; }

        public virtual ICopyModel GetDeepCopyData()
        {
            return (RelationLinkBase)MemberwiseClone();
        }

        public virtual void ChangeImportanceValue(Dictionary<string, object> dic)
        {
            if (dic.ContainsKey("SourceId"))
            {
                SourceId = dic["SourceId"].ToString();
            }
            if (dic.ContainsKey("TargetId"))
            {
                TargetId = dic["TargetId"].ToString();
            }
        }
    }

    /// <summary>
    /// 手动关系连线: a link drawn by the user between any two topics, with its own cap, width and colour.
    /// </summary>
    public class ManualRelationLink : RelationLinkBase
    {
        /// <summary>
        /// int.MinValue means the link takes no saved order.
        /// </summary>
        public int Index { get; set; } = int.MinValue;
        public CapType CapDirection { get; set; }
        public double StrokeThickness { get; set; } = 1;
        public StyleColorModel HStrokeColor { get; set; }

        public override ICopyModel GetDeepCopyData()
        {
            var copy = (ManualRelationLink)MemberwiseClone();
            copy.HStrokeColor = HStrokeColor == null ? null : new StyleColorModel(HStrokeColor.GetColor());
            return copy;
        }
    }
}
