/*
 * Backs a 500 by 340 confirmation dialog. It shows a file name and a sheet name passed in through
 * the parameter dictionary, and holds a remark the user can edit.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using System.Collections.Generic;
using System.Windows;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    [RegisterViewModelUrl(typeof(TemplateUploadConfirmView))]
    public class TemplateUploadConfirmViewModel : RsWindowBase
    {
        private string _fileName;
        private string _sheetName;

        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                OnPropertyChanged("FileName");
            }
        }
        public string SheetName
        {
            get { return _sheetName; }
            set
            {
                _sheetName = value;
                OnPropertyChanged("SheetName");
            }
        }

        public string Remark
        {
            get { return _remark; }
            set
            {
                _remark = value;
                OnPropertyChanged("Remark");
            }
        }
        /// <summary>
        /// Remark starts as an empty string rather than null.
        /// </summary>
        private string _remark = "";

        public TemplateUploadConfirmViewModel() : base()
        {
            Width = 500;
            Height = 340;
        }

        public override void InitParm(Dictionary<string, object> param = null)
        {
            Name = "提示";
            // The "filename" and "sheetname" keys are optional: a missing key leaves the property
            // unchanged, and a null value becomes "".
            if (param.ContainsKey("filename"))
            {
                FileName = param["filename"]?.ToString() ?? "";
            }
            if (param.ContainsKey("sheetname"))
            {
                SheetName = param["sheetname"]?.ToString() ?? "";
            }
        }

        public DelegateCommand CancelCommand { get; set; }
        public DelegateCommand ConfirmCommand { get; set; }


        /// <summary>
        /// Adds nothing beyond the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            base.Dispose(disposing);
        }
    }
}
