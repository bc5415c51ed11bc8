using System;
using Telerik.Windows.Controls;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 节点图标: an icon put on a topic, from one of the icon groups.
    /// </summary>
    public class IconModel : ViewModelBase, ICloneable
    {
        /// <summary>
        /// 图标分组
        /// </summary>
        public enum Classify
        {
            Schedule,
            MenctionInteraction,
            MenctionKntity,
            MenctionEmotion
        }

        public string Key { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Group { get; set; }
        public int Sort { get; set; }
        public string Source { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
