/*
 * Holds the style values of a thinking-map node: its font, its shape and colours, its connecting
 * line, its outline, the canvas settings and a layout choice. Font, Appearance, LineStyles and
 * Outline implement ICopyModel. Each of their GetDeepCopyData methods starts from MemberwiseClone,
 * which copies numbers, enums and Color structs by value, and then replaces every StyleColorModel
 * property with a new instance, so the copy never shares a colour model with its source.
 * StyleRuleManager calls GetDeepCopyData both when it builds a saved style and when it applies a
 * level's node styles to a topic. DiagramStyle and LayoutTransformModel have no copy method.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 导图节点字体样式
    /// </summary>
    public class Font : ICopyModel
    {
        public FontWeight FontWeight { get; set; } = FontWeights.Normal;
        public FontStyle FontStyle { get; set; } = FontStyles.Normal;
        public FontFamily FontFamily { get; set; } = new FontFamily("微软雅黑");
        public bool TextDecoration { get; set; }
        public double FontSize { get; set; } = 14;
        public Color Background { get; set; } = Colors.Transparent;
        public Color Foreground { get; set; } = Colors.Black;
        /// <summary>
        /// Null unless set; the copy method keeps a null model as null and creates no empty one.
        /// </summary>
        public StyleColorModel HBackground { get; set; }
        public StyleColorModel HForeground { get; set; }
        public HorizontalAlignment TextHorizontalAlignment { get; set; } = HorizontalAlignment.Center;

        public ICopyModel GetDeepCopyData()
        {
            // MemberwiseClone leaves FontFamily as the same object in both the copy and the
            // source; only the two StyleColorModel properties are replaced below.
            var copy = (Font)MemberwiseClone();
            // Rebuilds the model from its four ARGB bytes, so A=255, R=0, G=128, B=0 gives a
            // separate model holding the same four bytes.
            copy.HBackground = HBackground == null ? null : new StyleColorModel(HBackground.GetColor());
            copy.HForeground = HForeground == null ? null : new StyleColorModel(HForeground.GetColor());
            return copy;
        }

        public void ChangeImportanceValue(Dictionary<string, object> dic)
        {
        }
    }

    /// <summary>
    /// 导图节点外观样式
    /// </summary>
    public class Appearance : ICopyModel
    {
        public double IconWidth { get; set; } = 100;
        /// <summary>
        /// Defaults to positive infinity, which in WPF means no upper bound when it is used as a
        /// maximum width.
        /// </summary>
        public double MaxWidth { get; set; } = double.PositiveInfinity;
        public int MaxWidthType { get; set; }
        public double Rate { get; set; } = 100d;
        public bool IsDefaultIcon { get; set; } = true;
        public double IconThickness { get; set; } = 1;
        /// <summary>
        /// It is not initialised, so it starts at ShapeTypes.None, the enum's first member with the
        /// value 0.
        /// </summary>
        public ShapeTypes IconBorderType { get; set; }
        public Color IconBackground { get; set; } = Colors.White;
        public Color IconStroke { get; set; } = Colors.Black;
        public StyleColorModel HIconBackground { get; set; }
        public StyleColorModel HIconStroke { get; set; }

        public ICopyModel GetDeepCopyData()
        {
            var copy = (Appearance)MemberwiseClone();
            copy.HIconBackground = HIconBackground == null ? null : new StyleColorModel(HIconBackground.GetColor());
            copy.HIconStroke = HIconStroke == null ? null : new StyleColorModel(HIconStroke.GetColor());
            return copy;
        }

        public void ChangeImportanceValue(Dictionary<string, object> dic)
        {
        }
    }

    /// <summary>
    /// 导图连线样式
    /// </summary>
    public class LineStyles : ICopyModel
    {
        public Telerik.Windows.Diagrams.Core.CapType CapType { get; set; }
        public bool HadCap { get; set; }
        public double StrokeThickness { get; set; } = 1;
        public Color Stroke { get; set; } = Colors.Black;
        public StyleColorModel HStroke { get; set; }

        public ICopyModel GetDeepCopyData()
        {
            var copy = (LineStyles)MemberwiseClone();
            copy.HStroke = HStroke == null ? null : new StyleColorModel(HStroke.GetColor());
            return copy;
        }

        public void ChangeImportanceValue(Dictionary<string, object> dic)
        {
        }
    }

    /// <summary>
    /// 导图概要样式
    /// </summary>
    public class Outline : ICopyModel
    {
        public Color Stroke { get; set; } = Colors.Black;
        public StyleColorModel HStroke { get; set; }

        public ICopyModel GetDeepCopyData()
        {
            var copy = (Outline)MemberwiseClone();
            copy.HStroke = HStroke == null ? null : new StyleColorModel(HStroke.GetColor());
            return copy;
        }

        public void ChangeImportanceValue(Dictionary<string, object> dic)
        {
        }
    }

    /// <summary>
    /// 导图画布样式
    /// </summary>
    public class DiagramStyle
    {
        public bool IsUndoSetting { get; set; }
        public bool IsGridding { get; set; }
        public StyleColorModel HBackground { get; set; }
        public LayoutTransformModel LayoutTransformSelected { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new instance never holds null here.
        /// </summary>
        public List<LayoutTransformModel> LayoutTransforms { get; set; } = new List<LayoutTransformModel>();
    }

    /// <summary>
    /// 布局结构选项
    /// </summary>
    public class LayoutTransformModel
    {
        /// <summary>
        /// Newtonsoft.Json writes this property under the key "type", keeping the lowercase name as
        /// it stands.
        /// </summary>
        public Telerik.Windows.Diagrams.Core.TreeLayoutType type { get; set; }
    }

    /// <summary>
    /// 节点图形类型
    /// </summary>
    public enum ShapeTypes
    {
        None,
        Rectangle,
        RoundedRectangle,
        Ellipse
    }
}
