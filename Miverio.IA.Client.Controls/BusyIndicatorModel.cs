/*
 * Observable state shared by BusyIndicator's bindings and its background tasks. Every property
 * except IsBusy raises PropertyChanged through the Telerik ViewModelBase expression overload, so
 * the bound progress bar, label and panel visibility update whenever a property is set.
 */
namespace Miverio.IA.Client.Controls
{
    using System.Windows;
    using Telerik.Windows.Controls;

    public class BusyIndicatorModel : ViewModelBase
    {
        private string busContent;

        /// <summary>
        /// Raises no change notification; BusyIndicator reads it from its delayed-show loop instead
        /// of binding to it.
        /// </summary>
        public bool IsBusy { get; set; }
        public string BusContent
        {
            get
            {
                return this.busContent;
            }
            set
            {
                this.busContent = value;
                this.OnPropertyChanged(() => this.BusContent);
            }
        }
        private int maxValue;
        public int MaxValue
        {
            get
            {
                return this.maxValue;
            }
            set
            {
                this.maxValue = value;
                this.OnPropertyChanged(() => this.MaxValue);
            }
        }
        private int minValue;
        public int MinValue
        {
            get
            {
                return this.minValue;
            }
            set
            {
                this.minValue = value;
                this.OnPropertyChanged(() => this.MinValue);
            }
        }
        /// <summary>
        /// The auto loop in BusyIndicator writes this every 100 ms, and each write notifies the
        /// bound progress bar.
        /// </summary>
        private int _value;
        public int Value
        {
            get
            {
                return this._value;
            }
            set
            {
                this._value = value;
                this.OnPropertyChanged(() => this.Value);
            }
        }
        /// <summary>
        /// Starts as Hidden; BusyIndicator sets it to Collapsed on each busy start and to Visible
        /// after the delay.
        /// </summary>
        private Visibility visibility = Visibility.Hidden;
        public Visibility Visibility
        {
            get
            {
                return this.visibility;
            }
            set
            {
                this.visibility = value;
                this.OnPropertyChanged(() => this.Visibility);
            }
        }
    }
}
