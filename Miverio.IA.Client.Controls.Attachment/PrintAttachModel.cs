/*
 * View model for one printable attachment entry: setting Header, IsSelected or ViewContent raises
 * a property-change notification through the Telerik ViewModelBase, so bound WPF controls refresh,
 * while FileStream is a plain property.
 */
using System;
using System.IO;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Controls.Attachment
{
    public class PrintAttachModel : ViewModelBase
    {
        private string _header;
        public string Header
        {
            get
            {
                return _header;
            }
            set
            {
                _header = value;
                OnPropertyChanged("Header");
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        private Object _viewContent;
        public Object ViewContent
        {
            get
            {
                return _viewContent;
            }
            set
            {
                _viewContent = value;
                OnPropertyChanged("ViewContent");
            }
        }

        /// <summary>
        /// Setting FileStream raises no change notification, so bindings do not notice a new stream
        /// assigned after the view has read it.
        /// </summary>
        public Stream FileStream { get; set; }
    }
}
