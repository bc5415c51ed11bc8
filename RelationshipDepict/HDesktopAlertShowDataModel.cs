/*
 * Holds a file name and an upload time for display, each property raising a change notification
 * under its own name when set so bound views refresh. UploadTime stays DateTime.MinValue until
 * assigned.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

using System.Windows.Interop;
using Microsoft.Win32;
using Miverio.IA.Client.Windows;

namespace RelationshipDepict
{
    public class HDesktopAlertShowDataModel : ViewModelBase
    {
        #region Notify Properties

        private string _ShowFileName;

        public string ShowFileName
        {
            get { return _ShowFileName; }
            set { _ShowFileName = value; OnPropertyChanged("ShowFileName"); }
        }


        private DateTime _UploadTime;

        public DateTime UploadTime
        {
            get { return _UploadTime; }
            set { _UploadTime = value; OnPropertyChanged("UploadTime"); }
        }

        #endregion
    }
}
