/*
 * Base for every managed record: a serializable bindable item with a string Id, which multi-delete
 * collects, and an IsSelected flag, which the edit command sets.
 */
using System;
using Telerik.Windows.Controls;

namespace RelationshipDepict
{
    [Serializable]
    public class BaseManageModel : ViewModelBase
    {
        private string _Id;

        public virtual string Id
        {
            get { return _Id; }
            set
            {
                _Id = value;
                OnPropertyChanged("Id");
            }
        }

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
    }
}
