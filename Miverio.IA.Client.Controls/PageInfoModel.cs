/*
 * Bindable page entry with content text, a type code, a hidden page index and a checked flag, each
 * raising a change notification through ViewModelBase on every assignment.
 */
using System;
using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Controls
{
    public class PageInfoModel : ViewModelBase
    {
        #region 属性注入

        private string _Content;
        public string Content
        {
            get
            {
                return this._Content;
            }
            set
            {
                // There is no equality check: assigning the same Content again still raises
                // PropertyChanged, and Type, HidePageIndex and IsChecked behave the same way.
                this._Content = value;
                this.OnPropertyChanged("Content");
            }
        }
        private int _Type;
        public int Type
        {
            get
            {
                return this._Type;
            }
            set
            {
                this._Type = value;
                this.OnPropertyChanged("Type");
            }
        }
        private int _HidePageIndex;
        public int HidePageIndex
        {
            get
            {
                return this._HidePageIndex;
            }
            set
            {
                this._HidePageIndex = value;
                this.OnPropertyChanged("HidePageIndex");
            }
        }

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
        #endregion
    }
}
