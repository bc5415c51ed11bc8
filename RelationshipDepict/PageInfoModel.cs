/*
 * Holds one page entry's content text, an integer type, a hidden page index and a checked flag,
 * each setter raising a change notification under the property's own name. The integers start at
 * zero and the flag at false until assigned.
 */
using Telerik.Windows.Controls;

namespace RelationshipDepict
{
    public class PageInfoModel : ViewModelBase
    {
        #region Notify Properties

        private string _Content;

        public string Content
        {
            get { return _Content; }
            set { _Content = value; OnPropertyChanged("Content"); }
        }


        private int _Type;

        public int Type
        {
            get { return _Type; }
            set { _Type = value; OnPropertyChanged("Type"); }
        }


        private int _HidePageIndex;

        public int HidePageIndex
        {
            get { return _HidePageIndex; }
            set { _HidePageIndex = value; OnPropertyChanged("HidePageIndex"); }
        }


        private bool _IsChecked;

        public bool IsChecked
        {
            get { return _IsChecked; }
            set { _IsChecked = value; OnPropertyChanged("IsChecked"); }
        }

        #endregion
    }
}
