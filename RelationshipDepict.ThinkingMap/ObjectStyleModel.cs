/*
 * Holds style data. ObjectStyleModel keeps observable node and line style dictionaries for one
 * node level. StyleContentModel groups an overall StyleDiagramModel with a list of StyleNodeModel
 * entries, each holding plain node and link style dictionaries for one level.
 */
using System.Collections.Generic;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 对象样式
    /// </summary>
    public class ObjectStyleModel
    {
        /// <summary>
        /// Both dictionaries start empty rather than null, so entries can be added at once; the
        /// setters can still replace them.
        /// </summary>
        public ObjectStyleModel()
        {
            nodeStyles = new ObservableDictionary<string, object>();
            lineStyles = new ObservableDictionary<string, object>();
        }
        /// <summary>
        /// 节点样式
        /// </summary>
        public ObservableDictionary<string,object> nodeStyles { get; set; }
        /// <summary>
        /// 线样式
        /// </summary>
        public ObservableDictionary<string, object> lineStyles { get; set; }

        public NodeLevelEnum levelEnum { get; set; }
    }


    /// <summary>
    /// 样式内容DTO
    /// </summary>
    public class StyleContentModel
    {
        /// <summary>
        /// 总体样式
        /// </summary>
        public StyleDiagramModel StyleDiagram;

        /// <summary>
        /// 节点
        /// </summary>
        public List<StyleNodeModel> StyleNodes = new List<StyleNodeModel>();
    }

    public class StyleDiagramModel
    {
        /// <summary>
        /// The tree layout is kept as an int, not as a TreeLayoutType value.
        /// </summary>
        public int TreeLayoutTypeEnum { get; set; }
        public bool IsBackgroundSurfaceVisible { get; set; }

        public System.Windows.Media.Color BackgroundColor { get; set; }

      

        public StyleColorModel HBackgroundColor { get; set; }
    }

    public class StyleNodeModel
    {
        /// <summary>
        /// 级别
        /// </summary>
        public NodeLevelEnum Level { get; set; }

        /// <summary>
        /// Both style dictionaries start empty, so a new StyleNodeModel with no styles serializes
        /// as empty maps rather than nulls.
        /// </summary>
        public Dictionary<string,object> NodeStyles = new Dictionary<string, object>();
    
        public Dictionary<string, object> LinkStyles = new Dictionary<string, object>();
    }
}
