/*
 * Tag model carrying an Id and PersonName; setting Id raises change notification, but writing the
 * public _Id field directly does not.
 */
using Miverio.IA.Client.Controls;

namespace RelationshipDepict.Analysis
{
    public class BankCardFormPersonTagModel : TagModelBase
    {
        public string _Id;

        public string Id
        {
            get
            {
                return _Id;
            }

            set
            {
                _Id = value;
                OnPropertyChanged("Id");
            }
        }

        public string PersonName { get; set; }
    }
}
