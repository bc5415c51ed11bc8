/*
 * Backs a 370 by 260 settings dialog with a nullable date field. The field defaults to 1 January
 * of the current year and can be picked between 1970 and that same date. Cancel closes the window.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.Windows;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    [RegisterViewModelUrl(typeof(PhoneImportSettingView))]
    public class PhoneImportSettingViewModel : TViewModelBase
    {

        public DelegateCommand ConfirmCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }
        /// <summary>
        /// The default is built from the clock when the view model is created, with the month and
        /// day fixed to 1 January.
        /// </summary>
        private DateTime? _AutoFillYear = new DateTime(DateTime.Now.Year, 1, 1);

        public DateTime? AutoFillYear
        {
            get { return _AutoFillYear; }
            set
            {
                _AutoFillYear = value;
                OnPropertyChanged("AutoFillYear");
            }
        }
        public DateTime MinSelectTime { get; set; } = DateTime.Parse("1970-01-01");
        /// <summary>
        /// The upper bound equals the default, so no date after 1 January of the current year can
        /// be picked.
        /// </summary>
        public DateTime MaxSelectTime { get; set; } = new DateTime(DateTime.Now.Year, 1, 1);

        public PhoneImportSettingViewModel()
        {
            Width = 370;
            Height = 260;
            CancelCommand = new DelegateCommand(CancelCommandExecuted);
        }

        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
        }

        private void CancelCommandExecuted(object obj)
        {
            // Closes the hosting window without applying anything.
            Windowbase.Close();
        }
    }
}
