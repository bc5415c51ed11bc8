/*
 * Holds one editable currency-rate row for binding: a currency text, a numeric rate, an
 * identifying string and two flags for showing delete and add controls. Each setter stores the
 * value and then raises a change notification with the property's own name, so bound views
 * refresh. No setter compares with the old value, so assigning the same value still notifies.
 */
using Miverio.IA.Client.Navigation;
using System;

namespace RelationshipDepict.Import
{
    public class CurrencyRateViewModel : HViewModelBase
    {
        private string currency;
        /// <summary>
        /// Plain double with no range check; zero or negative rates are stored as given.
        /// </summary>
        private Double rate;
        private string identifying;
        private Boolean showDel;
        private Boolean showAdd;
        public string Currency
        {
            get { return currency; }
            set
            {
                currency = value;
                this.OnPropertyChanged("Currency");
            }
        }
        public Double Rate
        {
            get { return rate; }
            set
            {
                rate = value;
                this.OnPropertyChanged("Rate");
            }
        }
        public string Identifying
        {
            get { return identifying; }
            set
            {
                identifying = value;
                this.OnPropertyChanged("Identifying");
            }
        }
        public Boolean ShowDel
        {
            get { return showDel; }
            set
            {
                showDel = value;
                this.OnPropertyChanged("ShowDel");
            }
        }
        public Boolean ShowAdd
        {
            get { return showAdd; }
            set
            {
                showAdd = value;
                this.OnPropertyChanged("ShowAdd");
            }
        }
    }

}
