/*
 * A node in a tree of community file types, holding an Id, a display name and its child types,
 * with change notification on each property. The constructor starts with an empty child list.
 * Adding to that list raises nothing; only assigning a new list notifies bindings.
 */
using Miverio.IA.Client.Navigation;
using System.Collections.Generic;

namespace RelationshipDepict.Community.Model
{
    public class CommunityFileTypeModel : HViewModelBase
    {
        public CommunityFileTypeModel()
        {
            this.ChildrenTypes = new List<CommunityFileTypeModel>();
        }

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

        private string _TypeName;
        public string TypeName
        {
            get { return _TypeName; }
            set 
            {
                _TypeName = value;
                OnPropertyChanged("TypeName");
            }
        }

        private List<CommunityFileTypeModel> _ChildrenTypes;
        public List<CommunityFileTypeModel> ChildrenTypes
        {
            get { return _ChildrenTypes; }
            set 
            {
                _ChildrenTypes = value;
                OnPropertyChanged("ChildrenTypes");
            }
        }
    }
}
