/*
 * Bindable record pairing a bank name and card type with a province, city and attribution place.
 * It only stores values and raises change notifications by literal property name, and it has no
 * DTO mapping or ToString of its own.
 */
namespace RelationshipDepict
{
    /// <summary>
    /// Inheriting BaseManageModel gives it the string Id and IsSelected flag that
    /// BaseManageViewModel works with for selection and deletes.
    /// </summary>
    public class BankAttributionModel : BaseManageModel
    {
        /// <summary>
        /// 银行名称
        /// </summary>
        private string _bankName;

        /// <summary>
        /// 卡种
        /// </summary>
        private string _bankCardType;

        /// <summary>
        /// 省
        /// </summary>
        private string _Province;

        /// <summary>
        /// 市
        /// </summary>
        private string _Region;

        /// <summary>
        /// 归属地
        /// </summary>
        private string _Attribution;

        /// <summary>
        /// 银行名称
        /// </summary>
        public string BankName
        {
            get { return _bankName; }
            set
            {
                _bankName = value;
                // The literal must match the property name; a renamed property with a stale string
                // stops refreshing its bindings.
                OnPropertyChanged("BankName");
            }
        }

        /// <summary>
        /// 卡种
        /// </summary>
        public string BankCardType
        {
            get { return _bankCardType; }
            set
            {
                _bankCardType = value;
                OnPropertyChanged("BankCardType");
            }
        }

        /// <summary>
        /// 省
        /// </summary>
        public string Province
        {
            get { return _Province; }
            set
            {
                _Province = value;
                OnPropertyChanged("Province");
            }
        }

        /// <summary>
        /// 市
        /// </summary>
        public string Region
        {
            get { return _Region; }
            set
            {
                _Region = value;
                OnPropertyChanged("Region");
            }
        }

        /// <summary>
        /// 归属地
        /// </summary>
        public string Attribution
        {
            get { return _Attribution; }
            set
            {
                _Attribution = value;
                OnPropertyChanged("Attribution");
            }
        }
    }
}
