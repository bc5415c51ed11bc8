/*
 * Holds one diagram node as plain data copied from its view model: identity, parent id, position,
 * visibility, expansion and drag state, child count, styles and content. The implicit conversion
 * reads style objects from the view model's Styles dictionary by key. It sends OutlineViewModel
 * instances to a variant that also copies outline size and member ids. GetDeepCopyData duplicates
 * the style objects, content and lists, and ChangeImportanceValue rewrites ids on the node and
 * passes the same dictionary down to the content.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Miverio.IA.Infrastructure.Core.Exceptions;
using RelationshipDepict.Dto;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 节点模型
    /// </summary>
    public class NodeModel:ICopyModel
    {
        /// <summary>
        /// 节点Id
        /// </summary>
        public string Id { get; set; }
        public Visibility Visibility { get; set; }
        public Point Position { get; set; }
        public object Content { get; set; }
        public int ZIndex { get; set; }
        public int Sort { get; set; }
        public bool IsExpanded { get; set; }
        public bool IsDraged { get; set; }
        public int ChildCount { get; set; }
        public Font FontStyle { get; set; }
        public Appearance AppearanceStyle { get; set; }
        public Outline OutlineStyles { get; set; }

        public string ParentNodeId { get; set; }

        public double OutlineRectWidth { get; set; }
        public double OutlineRectHeight { get; set; }

        public List<string> OutlineNodes { get; set; }

        public List<CustomDisplayItem> DisplayItemSource { get; set; }


        /// <summary>
        /// 将视图模型转换为数据模型
        /// </summary>
        /// <param name="dto"></param>
        public static implicit operator NodeModel(OrgTeamViewModel dto)
        {
            if (dto == null)
                return null;

            // Outline nodes need the extra outline fields, so they take the separate path.
            var outline = dto as OutlineViewModel;
            if(outline != null)
                return OutLineConvertToNode(outline);

            var nodedto = new NodeModel();

            // ParentNode is optional, so a root node gets a null ParentNodeId.
            nodedto.ParentNodeId = dto?.ParentNode?.Id;
            nodedto.Id = dto.Id;
            nodedto.Sort = dto.Sort;
            nodedto.Position = dto.Position;
            nodedto.Content = dto.Content as ICopyModel;
            nodedto.Visibility = dto.Visibility;
            // A null ZIndex entry becomes 0; any other value must be a boxed int, or the unboxing
            // cast throws.
            nodedto.ZIndex = dto.Styles["ZIndex"] == null ? 0 : (int)dto.Styles["ZIndex"];
            // Only "Font" and "DisplayItem" are guarded with ContainsKey, and the other style keys
            // are read directly.
            nodedto.FontStyle = dto.Styles.ContainsKey("Font") ? dto.Styles["Font"] as Font : null;
            nodedto.IsExpanded = dto.IsExpanded;
            nodedto.ChildCount = dto.ChildCount;
            nodedto.IsDraged = dto.IsDrag;
            nodedto.AppearanceStyle = dto.Styles["Appearance"] as Appearance;
            nodedto.OutlineStyles = dto.Styles["Outline"] as Outline;
            nodedto.DisplayItemSource = dto.Styles.ContainsKey("DisplayItem") ? dto.Styles["DisplayItem"] as List<CustomDisplayItem> : null;
            // Content that is not an ICopyModel was turned into null above, so such a node fails
            // conversion with MiverioException.
            if (nodedto.Content == null)
            {
                throw new MiverioException("节点转换失败");
            }
            return nodedto;
        }

        private static NodeModel OutLineConvertToNode(OutlineViewModel dto)
        {
            if (dto == null)
                return null;
            var nodedto = new NodeModel();
            nodedto.ParentNodeId = dto?.ParentNode?.Id;
            nodedto.Id = dto.Id;
            nodedto.Sort = dto.Sort;
            nodedto.Position = dto.Position;
            nodedto.Content = dto.Content as ICopyModel;
            nodedto.Visibility = dto.Visibility;
            //节点的层级
            nodedto.ZIndex = dto.Styles["ZIndex"] == null ? 0 : (int)dto.Styles["ZIndex"];
            nodedto.FontStyle = dto.Styles.ContainsKey("Font") ? dto.Styles["Font"] as Font : null;
            nodedto.IsExpanded = dto.IsExpanded;
            nodedto.ChildCount = dto.ChildCount;
            nodedto.IsDraged = dto.IsDrag;
            nodedto.AppearanceStyle = dto.Styles["Appearance"] as Appearance;
            nodedto.OutlineStyles = dto.Styles["Outline"] as Outline;
            nodedto.DisplayItemSource = dto.Styles.ContainsKey("DisplayItem") ? dto.Styles["DisplayItem"] as List<CustomDisplayItem> : null;
            nodedto.OutlineRectHeight = dto.OutlineRectHeight;
            nodedto.OutlineRectWidth = dto.OutlineRectWidth;
            // The list reference is shared with the view model, not copied.
            nodedto.OutlineNodes = dto.OutlineNodes;
            if (nodedto.Content == null)
            {
                throw new MiverioException("节点转换失败");
            }
            return nodedto;
        }

        public virtual ICopyModel GetDeepCopyData()
        {
            // MemberwiseClone leaves reference fields shared, so each one below is swapped for its
            // own copy and edits to the clone do not reach the original.
            var rValue = MemberwiseClone() as NodeModel;
            //深度复制,防止对象属性意外更改
            var copyData = rValue.Content as ICopyModel;
            if (copyData != null)
            {
                rValue.Content = copyData.GetDeepCopyData();
            }
            rValue.FontStyle = rValue.FontStyle?.GetDeepCopyData() as Font;
            rValue.AppearanceStyle = rValue.AppearanceStyle?.GetDeepCopyData() as Appearance;
            rValue.OutlineStyles = rValue.OutlineStyles?.GetDeepCopyData() as Outline;
            // A null DisplayItemSource becomes an empty list in the copy.
            List<CustomDisplayItem> clist=new List<CustomDisplayItem>();
            if (rValue.DisplayItemSource != null)
            {
                foreach (var item in rValue.DisplayItemSource)
                {
                    clist.Add(item.GetDeepCopyData() as CustomDisplayItem);
                }
            }
            rValue.DisplayItemSource = clist;

            // A null or empty OutlineNodes list is kept as the same reference, while a non-empty
            // one is copied into a new list of the same ids.
            if (rValue.OutlineNodes != null && rValue.OutlineNodes.Count > 0)
            {
                List<string> outlineNodes = new List<string>();
                outlineNodes.AddRange(rValue.OutlineNodes);
                rValue.OutlineNodes = outlineNodes;
            }

            return rValue;
        }
        /// <summary>
        /// Keys absent from the dictionary leave their fields unchanged. "OutlineNodeIds" feeds
        /// OutlineNodes, and a value that is not a List&lt;string&gt; sets it to null.
        /// </summary>
        public virtual void ChangeImportanceValue(Dictionary<string, object> dic)
        {
            if (dic.ContainsKey("Id"))
            {
                this.Id = dic["Id"].ToString();
            }
            if (dic.ContainsKey("ParentNodeId"))
            {
                this.ParentNodeId = dic["ParentNodeId"].ToString();
            }
            if (dic.ContainsKey("OutlineNodeIds"))
            {
                this.OutlineNodes = dic["OutlineNodeIds"] as List<string>;
            }
            // The content receives the whole dictionary, so it can pick up the same id changes.
            var data = this.Content as ICopyModel;
            if (data != null)
            {
                data.ChangeImportanceValue(dic);
            }
        }

    }
}
