/*
 * Base model for list items that carries an Id and an IsSelected flag and notifies bound views
 * through INotifyPropertyChanged. Each setter stores the new value first and then raises
 * PropertyChanged with its own property name.
 */
using System.ComponentModel;
namespace RelationshipDepict.Import
{

    [System.SerializableAttribute()]
    public  class BaseManageModel:INotifyPropertyChanged
    {
        private string _Id;
        private bool _IsSelected;

 
        public virtual string Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                this._Id = value;
                OnPropertyChanged("Id");
            }
        }
  
        public bool IsSelected 
        {
            get
            {
                return this._IsSelected;
            }
            set
            {
                this._IsSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is subscribed. A subclass can call it with any property
        /// name to notify bound views.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
