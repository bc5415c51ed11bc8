/*
 * Supplies the fixed set of tree layout choices. Each choice pairs a display name, a
 * TreeLayoutType and an SVG path that serves as its icon.
 */
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 两边图片展示选项
    /// </summary>
    public class TreeLayoutSettingsModel
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string LayoutName { get; set; }
        /// <summary>
        /// 布局格式
        /// </summary>
        public TreeLayoutType type { get; set; }
        /// <summary>
        /// svg图标
        /// </summary>
        public string SvgPath { get; set; }

        /// <summary>
        /// 配置两边的图片模式
        /// </summary>
        /// <returns></returns>
        public static System.Collections.Generic.List<TreeLayoutSettingsModel> CreateLayoutSetting()
        {
            // Each call builds a new list of four entries in the order TreeRight, TreeDown,
            // TreeLeft, TreeUp. A caller can therefore reorder or change its list without
            // affecting later calls. The SVG path strings keep their embedded line breaks and tab
            // exactly as written.
            System.Collections.Generic.List<TreeLayoutSettingsModel> te = new System.Collections.Generic.List<TreeLayoutSettingsModel>()
            {
                new TreeLayoutSettingsModel() {LayoutName = "向右排列",SvgPath= "M16.1,8H21v4.9h-4.9V8z M16.1,0.6v1.6h-6v1.2h0v6H4.9V7.4H0v4.9h4.9v-1.8h5.2v7.1h0v1.2h0v0h1.2v0h4.8v1.6H21\r\n\tv-4.9h-4.9v2.1h-4.8v-7.1h3.1V9.3h-3.1v-6h4.8v2.1H21V0.6H16.1z",type=TreeLayoutType.TreeRight },
                new TreeLayoutSettingsModel() {LayoutName = "向下排列",SvgPath= "M13,16.1V21H8.1v-4.9H13z M20.4,16.1h-1.6v-6h-1.2l0,0h-6V4.9h2V0H8.7v4.9h1.8v5.2H3.4l0,0H2.2l0,0l0,0v1.2l0,0\r\n\tv4.8H0.6V21h4.9v-4.9H3.4v-4.8h7.1v3.1h1.2v-3.1h6v4.8h-2.1V21h4.8V16.1z" ,type=TreeLayoutType.TreeDown},
                new TreeLayoutSettingsModel() {LayoutName = "向左排列",SvgPath= "M4.9,13H0V8.1h4.9V13z M4.9,20.4v-1.6h6v-1.2l0,0v-6h5.2v2H21V8.7h-4.9v1.8h-5.2V3.4l0,0V2.2l0,0l0,0H9.7l0,0\r\n\tH4.9V0.6H0v4.9h4.9V3.4h4.8v7.1H6.6v1.2h3.1v6H4.9v-2.1H0v4.8H4.9z",type=TreeLayoutType.TreeLeft },
                new TreeLayoutSettingsModel() {LayoutName = "向上排列",SvgPath= "M8,4.9V0h4.9v4.9H8z M0.6,4.9h1.6v6h1.2l0,0h6v5.2h-2V21h4.9v-4.9h-1.8v-5.2h7.1l0,0h1.2l0,0l0,0V9.7l0,0V4.9\r\n\th1.6V0h-4.9v4.9h2.1v4.8h-7.1V6.6H9.3v3.1h-6V4.9h2.1V0H0.6V4.9z" ,type=TreeLayoutType.TreeUp}

            };

            // The returned list is never shared, so there is no cached instance to reset.
            return te;
        }
    }
}
