/*
 * Holds one purchasable product's display data as a view model. Only unitPriceOfMonth, IsHeight,
 * IsLowest, Height and Width raise change notifications; the auto-properties and indate do not.
 * The constructor sets Height to 70, which through the Height setter also sets Width to 252.
 */
using Telerik.Windows.Controls;

namespace RelationshipDepict
{
    public class Product : ViewModelBase
    {
        public Product()
        {
            Height = 70;
        }
        public string id { get; set; }

        public string productID { get; set; }
        public string productName { get; set; }
        public string effectivePeriod { get; set; }
        public string effectivePeriodShow { get; set; }
        public string oPrice { get; set; }
        public string price { get; set; }
        public int reducedRate { get; set; }
        private double _unitPriceOfMonth;
        public double unitPriceOfMonth 
        { 
            get { return _unitPriceOfMonth; }
            set
            {
                _unitPriceOfMonth = value;
                OnPropertyChanged("unitPriceOfMonth");
            }
        }
        private int _indate;

        public int indate
        {
            get { return _indate; }
            // Stores the value without raising a notification, so a view bound to indate does not
            // refresh when it changes later.
            set { _indate = value; ;}
        }
       
        private bool _IsHeight;

        public bool IsHeight
        {
            get { return _IsHeight; }
            set 
            { 
                _IsHeight = value; 
                OnPropertyChanged("IsHeight"); 
            }
        }
        private bool _IsLowest;

        public bool IsLowest
        {
            get { return _IsLowest; }
            set 
            { 
                _IsLowest = value;
                OnPropertyChanged("IsLowest");
            }
        }

        private double _Height;

        public double Height
        {
            get { return _Height; }
            set 
            { 
                _Height = value;
                // Width follows Height at a fixed 3.6 ratio only for non-negative values, e.g. 50
                // gives 180; a negative height is stored but leaves Width as it was. Width's own
                // notification fires before Height's.
                if (value>=0)
                {
                    Width = value * 3.6;
                }
                OnPropertyChanged("Height"); }
        }

        private double _Width;

        public double Width
        {
            get { return _Width; }
            set 
            { 
                _Width = value; 
                OnPropertyChanged("Width"); 
            }
        }

    }
}
