/*
 * Holds the text of an outline, the ids of the topics it brackets and a direction. It can make a
 * deep copy with its own id list, and it can take a new id and topic list from a dictionary.
 */
using System;
using System.Collections.Generic;
using Telerik.Windows.Controls;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 概要内容: the text of an outline and the topics it brackets.
    /// </summary>
    public class OutlineNodeInfoModel : ViewModelBase, ICopyModel
    {
        private string _SubjectText;

        /// <summary>
        /// Each new instance gets a fresh GUID string. ChangeImportanceValue can replace it.
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString();

        public string SubjectText
        {
            get { return _SubjectText; }
            set { _SubjectText = value; OnPropertyChanged("SubjectText"); }
        }

        public int Direction { get; set; }

        public List<string> OutlineNodes { get; set; } = new List<string>();

        public ICopyModel GetDeepCopyData()
        {
            var copy = (OutlineNodeInfoModel)MemberwiseClone();
            // MemberwiseClone shares the list, so the copy gets its own list; editing it leaves
            // the original alone. A null list becomes an empty one.
            copy.OutlineNodes = new List<string>(OutlineNodes ?? new List<string>());
            return copy;
        }

        public void ChangeImportanceValue(Dictionary<string, object> dic)
        {
            // Only keys that are present are applied.
            if (dic.ContainsKey("Id"))
            {
                Id = dic["Id"].ToString();
            }
            // The ids are taken only when the value is a List<string>. That list is used as it is,
            // not copied.
            if (dic.ContainsKey("OutlineNodeIds") && dic["OutlineNodeIds"] is List<string> ids)
            {
                OutlineNodes = ids;
            }
        }
    }
}
