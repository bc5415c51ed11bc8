/*
 * Represents one analysis element identified by type id and value, with archive and follow flags
 * for binding; each property raises PropertyChanged when set. Editing the value of an element that
 * already had one clears its link Id and sets OperationType to 1. Equality rests entirely on the
 * type id joined to the value, so two instances with the same ETypeID and EValue count as the same
 * element.
 */
using Miverio.IA.Client.Windows;
using Newtonsoft.Json;
using System;
using Telerik.Windows.Data;

namespace RelationshipDepict.Diagram.Object
{
    /// <summary>
    /// 分析元素
    /// </summary>
    public class ElementModel : ObjectViewModelBase
    {
        /// <summary>
        /// 要素ID
        /// </summary>
        private string _ID;
        public string Id
        {
            get { return _ID; }
            set { _ID = value; OnPropertyChanged("Id"); }
        }

        /// <summary>
        /// 类型ID
        /// </summary>
        private string _ETypeID;
        public string ETypeID
        {
            get { return _ETypeID; }
            set { _ETypeID = value; OnPropertyChanged("ETypeID"); }


        }

        /// <summary>
        /// 类型名称
        /// </summary>
        private string _EType;
        public string EType
        {
            get { return _EType; }
            set { _EType = value; OnPropertyChanged("EType"); }
        }

        /// <summary>
        /// 名称
        /// </summary>
        private string _EName;
        public string EName
        {
            get { return _EName; }
            set { _EName = value; OnPropertyChanged("EName"); }
        }

        /// <summary>
        /// 内容
        /// </summary>
        private string _EValue;
        public string EValue
        {
            get { return _EValue; }
            set
            {
                // Only a change from a non-empty value to a different one counts as an edit. A
                // first assignment from null or empty keeps EId, and reassigning the same value
                // does nothing extra. Example: "100" to "200" sets EId to null and OperationType
                // to 1, then stores "200".
                if (!string.IsNullOrEmpty(_EValue) && _EValue != value)
                {
                    this.EId = null;
                    OperationType = 1;
                }
                _EValue = value;
                OnPropertyChanged("EValue");
            }
        }

        /// <summary>
        /// 是否显示查档
        /// </summary>
        private bool _CanShowArchives;
        public bool CanShowArchives
        {
            get { return _CanShowArchives; }
            set { _CanShowArchives = value; OnPropertyChanged("CanShowArchives"); }
        }

        /// <summary>
        /// 是否已查档
        /// </summary>
        private int _IsArchives;
        public int IsArchives
        {
            get { return _IsArchives; }
            set { _IsArchives = value; OnPropertyChanged("IsArchives"); }
        }

        /// <summary>
        /// 关联ID
        /// </summary>
        private string _EId;
        public string EId
        {
            get { return _EId; }
            set { _EId = value; OnPropertyChanged("EId"); }
        }

        /// <summary>
        /// 要素关注标识：0未关注 1已关注
        /// </summary>
        private int _isfollow;
        public int Isfollow
        {
            get { return _isfollow; }
            set { _isfollow = value; OnPropertyChanged("Isfollow"); }
        }

        /// <summary>
        /// Compares only the results of GetHashCode; a null argument or one that is not an
        /// ElementModel is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var ElementModelOne = obj as ElementModel;
            if (ElementModelOne == null || ElementModelOne.GetHashCode() != this.GetHashCode())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Hashes ETypeID concatenated with EValue, a null part adding nothing; example: "T1" and
        /// "100" hash the string "T1100". Changing either property changes the hash, so an instance
        /// must not be edited while it sits in a hashed collection.
        /// </summary>
        public override int GetHashCode()
        {
            return (this.ETypeID + this.EValue).GetHashCode();
        }
    }
}
