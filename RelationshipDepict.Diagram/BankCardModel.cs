/*
 * Bindable row model that holds a bank card number, some associated name text and a selection
 * flag. Each setter stores the value and then raises PropertyChanged with its own property name,
 * so bound views refresh.
 */
using Telerik.Windows.Controls;

namespace RelationshipDepict.Diagram
{
    public class BankCardModel : ViewModelBase
    {
        private bool _IsSelected;
        public bool IsSelected
        {
            get { return _IsSelected; }
            // This setter notifies on every assignment, even when the value is unchanged, unlike
            // the equality-checked setters in ChartItem.
            set 
            {
                _IsSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }



        private string _BankCardNO;
        /// <summary>
        /// 银行卡号
        /// </summary>
        public string BankCardNO
        {
            get { return _BankCardNO; }
            set 
            {
                _BankCardNO = value;
                OnPropertyChanged("BankCardNO");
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
            }
        }

        private string _MaybeUser;
        public string MaybeUser
        {
            get { return _MaybeUser; }
            set
            {
                _MaybeUser = value;
                OnPropertyChanged("MaybeUser");
            }
        }
    }
}
