/*
 * Bindable row model for a phone number with associated name text, a selection flag and a computed
 * DisplayName. Each setter notifies on every assignment.
 */
using Telerik.Windows.Controls;

namespace RelationshipDepict.Diagram
{
    public class PhoneTitleModel : ViewModelBase
    {
        private bool _IsSelected;

        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                _IsSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        private string _Phone;
        public string Phone
        {
            get { return _Phone; }
            set
            {
                _Phone = value;
                OnPropertyChanged("Phone");
            }
        }

        private string _PersonNameList;

        public string PersonNameList
        {
            get { return _PersonNameList; }
            set
            {
                _PersonNameList = value;
                OnPropertyChanged("PersonNameList");
                // DisplayName has no setter of its own, so changing the name list must announce it
                // here to refresh the bound text.
                OnPropertyChanged("DisplayName");
            }
        }

        private string _maybeUser;
        public string MaybeUser
        {
            get { return _maybeUser; }
            set
            {
                _maybeUser = value;
                OnPropertyChanged("MaybeUser");
            }
        }

        public string DisplayName
        {
            get
            {
                // A null or empty name list shows the phone alone. Otherwise, for example with
                // Phone "123" and list "A,B", the result is "123(A,B)".
                if (PersonNameList == null || PersonNameList.Length == 0)
                {
                    return Phone;
                }
                return $"{Phone}({PersonNameList})";
            }
        }
    }
}
