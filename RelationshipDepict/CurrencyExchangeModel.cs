/*
 * Holds one currency entry as a bindable view model: a name, a matching rule, an exchange rate and
 * two flags. Every setter stores the value and then raises a change notification.
 */
using Telerik.Windows.Controls;

namespace RelationshipDepict
{
    public class CurrencyExchangeModel : ViewModelBase
    {
        private string _currencyName;
        /// <summary>
        /// 币种名称
        /// </summary>
        public string CurrencyName
        {
            get { return _currencyName; }
            // The notification fires on every set, even when the value is unchanged. The name
            // passed must match the property name, or bound views will not refresh.
            set { _currencyName = value; OnPropertyChanged("CurrencyName"); }
        }

        private string _matchingRule;
        /// <summary>
        /// 匹配规则
        /// </summary>
        public string MatchingRule
        {
            get { return _matchingRule; }
            set { _matchingRule = value; OnPropertyChanged("MatchingRule"); }
        }

        private double _exchangeRate;
        /// <summary>
        /// 汇率
        /// </summary>
        public double ExchangeRate
        {
            get { return _exchangeRate; }
            set { _exchangeRate = value; OnPropertyChanged("ExchangeRate"); }
        }

        private bool _showAddButton;

        public bool ShowAddButton
        {
            get { return _showAddButton; }
            set { _showAddButton = value; OnPropertyChanged("ShowAddButton"); }
        }

        private bool _showDelButton;

        public bool ShowDelButton
        {
            get { return _showDelButton; }
            set { _showDelButton = value; OnPropertyChanged("ShowDelButton"); }
        }
    }
}
