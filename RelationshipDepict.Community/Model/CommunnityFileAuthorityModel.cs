/*
 * A bindable permission option holding an Id, a display name and a selected flag. Each setter
 * stores the value and then raises a change notification under the property's own name.
 */
using Miverio.IA.Client.Navigation;

namespace RelationshipDepict.Community.Model
{
    public class CommunnityFileAuthorityModel : HViewModelBase
    {
        private string _Id;
        public string Id
        {
            get { return _Id; }
            set 
            {
                _Id = value;
                OnPropertyChanged("Id");
            }
        }

        private string _AuthorityName;
        public string AuthorityName
        {
            get { return _AuthorityName; }
            set 
            {
                _AuthorityName = value;
                OnPropertyChanged("AuthorityName");
            }
        }

        private bool _AuthoritySelect;
        public bool AuthoritySelect
        {
            get { return _AuthoritySelect; }
            set 
            {
                _AuthoritySelect = value;
                OnPropertyChanged("AuthoritySelect");
            }
        }
    }
}
