/*
 * Holds one diagram link as plain data: endpoint ids, order, level, visibility, line style and
 * content. The implicit conversion builds it from a diagram Link, GetDeepCopyData produces an
 * independent copy, and ChangeImportanceValue rewrites the endpoint ids.
 */
using System.Collections.Generic;
using System.Windows;
using Miverio.IA.Infrastructure.Core.Exceptions;
using RelationshipDepict.Dto;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 连线模型
    /// </summary>
    public class LinkModel:ICopyModel
    {
        public string SourceId { get; set; }

        public string TargetId { get; set; }

        public int Index { get; set; }
        public object Content { get; set; }

        public LineStyles LineStyle { get; set; }

        /// <summary>
        /// The conversion below doesn't fill this, so converted links keep the default of 1.
        /// </summary>
        public double Opacity { get; set; } = 1;

        public Visibility Visibility { get; set; }

        public NodeLevelEnum level { get; set; }


        /// <summary>
        /// 连线转换
        /// </summary>
        /// <param name="dto"></param>
        public static implicit operator LinkModel(Link dto)
        {
            return new LinkModel()
            {
                SourceId = dto.Source.Id,
                TargetId = dto.Target.Id,
                level = dto.Level,
                Index = dto.Index,
                Content = dto.Content as ICopyModel,
                Visibility = dto.Visibility,
                LineStyle = dto.Styles["LineStyle"] as LineStyles,
            }; 
        }

        public ICopyModel GetDeepCopyData()
        {
            // MemberwiseClone shares reference fields, so content and line style are replaced by
            // their own copies; the strings and value fields need no copying.
            var rValue = MemberwiseClone() as LinkModel;
            var copyData = rValue.Content as ICopyModel;
            //深度复制,防止对象属性意外更改
            if (copyData != null)
            {
                rValue.Content = copyData.GetDeepCopyData();
            }
            rValue.LineStyle = rValue.LineStyle?.GetDeepCopyData() as LineStyles;
            return rValue;
        }
        public void ChangeImportanceValue(Dictionary<string,object> dic)
        {
            // Only keys present in the dictionary are applied. They go to the link and, when its
            // content is a RelationLinkBase, to the content too, which keeps both sets of ids in
            // step.
            if (dic.ContainsKey("SourceId"))
            {
                this.SourceId = dic["SourceId"].ToString();
            }
            if (dic.ContainsKey("TargetId"))
            {
                this.TargetId= dic["TargetId"].ToString();
            }
            var data = this.Content as RelationLinkBase;
            if (data != null)
            {
                if (dic.ContainsKey("SourceId"))
                {
                    data.SourceId = dic["SourceId"].ToString();
                }
                if (dic.ContainsKey("TargetId"))
                {
                    data.TargetId = dic["TargetId"].ToString();
                }
            }

        }

    }
}
