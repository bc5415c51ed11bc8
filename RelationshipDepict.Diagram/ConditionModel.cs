/*
 * A bindable condition made of optional start/end pairs for time, count and money. Each setter
 * stores its value and then raises a property change, so bound UI refreshes whenever a bound is
 * edited. A null value means that bound is not set.
 */
using RelationshipDepict.Dto;
using System;
using System.Windows;
namespace RelationshipDepict.Diagram
{
    public class ConditionModel : Telerik.Windows.Controls.ViewModelBase, Object.IModelSerialize
    {


        /// <summary>
        /// Plain auto-property, so changing Id raises no property change notification.
        /// </summary>
        public string Id { get; set; }


        private DateTime? _timeStart;
        public DateTime? TimeStart
        {
            get { return _timeStart; }
            set
            {
                _timeStart = value;
                OnPropertyChanged("TimeStart");
            }
        }
        private DateTime? _timeEnd;
        public DateTime? TimeEnd
        {
            get { return _timeEnd; }
            set
            {
                _timeEnd = value;
                OnPropertyChanged("TimeEnd");
            }
        }
        private int? _countStart;
        public int? CountStart
        {
            get { return _countStart; }
            set
            {
                _countStart = value;
                OnPropertyChanged("CountStart");
            }
        }
        private int? _countEnd;
        public int? CountEnd
        {
            get { return _countEnd; }
            set
            {
                _countEnd = value;
                OnPropertyChanged("CountEnd");
            }
        }

        private decimal? _moneyStart;
        public decimal? MoneyStart
        {
            get { return _moneyStart; }
            set
            {
                _moneyStart = value;
                OnPropertyChanged("MoneyStart");
            }
        }

        private decimal? _moneyEnd;
        public decimal? MoneyEnd
        {
            get { return _moneyEnd; }
            set
            {
                _moneyEnd = value;
                OnPropertyChanged("MoneyEnd");
            }
        }


        /// <summary>
        /// Returns the model instance itself whatever ignoreOperationType is, so callers serialize
        /// the live object and later edits show through.
        /// </summary>
        public object GetData(bool ignoreOperationType = false)
        {
            return this;
        }

    }
}
