/*
 * Checkable named entry keyed by Key that reports each check change to an optional callback before
 * raising PropertyChanged.
 */
using System;
using System.Linq.Expressions;
using Newtonsoft.Json;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Diagram.Object
{
    public class DisplayItem : ViewModelBase
    {
        private bool _isChecked;

        [JsonIgnore]
        public Action<DisplayItem, bool> IsCheckedChanged;

        public string Key { get; set; }
        public bool IsChecked
        {
            get { return _isChecked; }
            // Runs on every set, even when the value is unchanged.
            set
            {
                _isChecked = value;
                IsCheckedChanged?.Invoke(this, _isChecked);
                OnPropertyChanged(() => IsChecked);
            }
        }
        public string Name { get; set; }

        /// <summary>
        /// The copy has no IsCheckedChanged callback, so setting IsChecked here invokes nothing.
        /// </summary>
        public DisplayItem Clone()
        {
            return new DisplayItem() { Key = this.Key, IsChecked = this.IsChecked, Name = this.Name };
        }
    }
}
