// Stands in for Telerik.Windows.Controls.RadAutoCompleteBox (Telerik UI for WPF): an editable WPF ComboBox whose typed text is SearchText.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadAutoCompleteBox : ComboBox
    {
        public RadAutoCompleteBox()
        {
            IsEditable = true;
            IsTextSearchEnabled = true;
        }

        public string SearchText
        {
            get { return Text; }
            set { Text = value; }
        }

        public string TextSearchPath
        {
            get { return TextSearch.GetTextPath(this); }
            set { TextSearch.SetTextPath(this, value); }
        }

        public SelectionMode SelectionMode { get; set; }
    }
}
