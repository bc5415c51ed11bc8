/*
 * Extends CustomTagModel with a checked flag, an enabled flag, a count and the ids of items that
 * use the tag. Every setter stores the value and raises a change notification, even when the value
 * is unchanged.
 */
using System.Collections.Generic;

namespace Miverio.IA.Client.Controls
{
    public class ECustomTagModel : CustomTagModel
    {
        #region 属性注入

        private bool _IsChecked;
        public bool IsChecked
        {
            get
            {
                return this._IsChecked;
            }
            set
            {
                this._IsChecked = value;
                this.OnPropertyChanged("IsChecked");
            }
        }

        private bool _IsEnabled;
        public bool IsEnabled
        {
            get
            {
                return this._IsEnabled;
            }
            set
            {
                this._IsEnabled = value;
                this.OnPropertyChanged("IsEnabled");
            }
        }

        private int _Count;
        public int Count
        {
            get
            {
                return this._Count;
            }
            set
            {
                this._Count = value;
                this.OnPropertyChanged("Count");
            }
        }

        /// <summary>
        /// 获取或设置 应用了该标签的id集合
        /// </summary>
        private List<string> _ApplyIds;
        /// <summary>
        /// Notification fires only when the list is replaced; adding to or removing from the
        /// existing List raises nothing, so bound views see content changes only after a new list
        /// is assigned.
        /// </summary>
        public List<string> ApplyIds
        {
            get
            {
                return this._ApplyIds;
            }
            set
            {
                this._ApplyIds = value;
                this.OnPropertyChanged("ApplyIds");
            }
        }

        #endregion
    }
}
