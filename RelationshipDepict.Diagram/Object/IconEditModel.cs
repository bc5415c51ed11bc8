/*
 * Icon model with a selection flag for the edit view; ToString puts the flag in front of the base
 * fields.
 */
using System;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace RelationshipDepict.Diagram.Object
{
    [Serializable]
    public class IconEditModel: IconModel
    {
        /* 是否被选中 */
        private bool _isSelected = false;
        /// <summary>
        /// Ignored only by JSON; having no XmlIgnore, it is still written by XmlSerializer.
        /// </summary>
        [JsonIgnore]
        public bool IsSelected
        {
            get { return _isSelected; }
            set { this._isSelected = value;OnPropertyChanged("IsSelected"); }
        }


        /// <summary>
        /// 对比显示值
        /// </summary>
        public override string ToString()
        {
            return $"{IsSelected},{Key},{Type},{Classify},{Sort},{Group}";
        }
    }
}
