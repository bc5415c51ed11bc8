/*
 * Keeps the CSV and TXT separator strings for the import settings view in a setting store reached
 * through ImportDataServiceProxy. Initialized calls LoadConfig, which fills both backing fields
 * from stored values. After that, every assignment through a property raises change notification
 * and at once saves the value under the same key, with a description.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Dto;
using RelationshipDepict.Import.View;
using System;

namespace RelationshipDepict.Import
{
    [RegisterViewModelUrl(typeof(FileSettingView), "dataimport/FileSettingViewModel")]
    public class FileSettingViewModel : TViewModelBase
    {
        /// <summary>
        /// Stays null until LoadConfig finds a non-empty stored value or the property is set.
        /// </summary>
        private string _CSVSeparator;
        private string _TXTSeparator;

        #region  变量定义
        public FileSettingViewModel()
        {

        }

        public string CSVSeparator
        {
            get { return _CSVSeparator; }
            set
            {
                // Each set is saved, even when the value has not changed. The key string must
                // match the one LoadConfig reads.
                _CSVSeparator = value;
                this.OnPropertyChanged("CSVSeparator");
                SaveBoolKeyToDb("CSVSeparator", value, "CSV分割符");
            }
        }

        public string TXTSeparator
        {
            get { return _TXTSeparator; }
            set
            {
                _TXTSeparator = value;
                this.OnPropertyChanged("TXTSeparator");
                SaveBoolKeyToDb("TXTSeparator", value, "TXT分割符");
            }
        }
        #endregion

        #region 重写方法区域

        public override void Initialized()
        {
            base.Initialized();
            LoadConfig();
        }

        /// <summary>
        /// Packs the key, the value's text and the description into a SystemSettingDto and reports
        /// whether the service accepted it. val must be non-null because ToString is called on it.
        /// </summary>
        private bool SaveBoolKeyToDb(string key, Object val, string descrption)
        {
            SystemSettingDto setting = new SystemSettingDto { Key = key, Value = val.ToString(), Descript = descrption };
            if (!(ServiceProxy.ImportDataServiceProxy.Instance.SaveSetting(setting)))
            {
                return false;
            }

            return true;
        }



        /// <summary>
        /// Assigns the fields rather than the properties, so loading does not write the values
        /// straight back to the service. A missing or empty stored value leaves the field as it
        /// was.
        /// </summary>
        private void LoadConfig()
        {
            SystemSettingDto CSVSeparatorSetting = ServiceProxy.ImportDataServiceProxy.Instance.GetSetting("CSVSeparator");
            if (CSVSeparatorSetting != null && !string.IsNullOrEmpty(CSVSeparatorSetting.Value))
            {
                this._CSVSeparator = CSVSeparatorSetting.Value;
                this.OnPropertyChanged("CSVSeparator");
            }
            SystemSettingDto TXTSeparatorSetting = ServiceProxy.ImportDataServiceProxy.Instance.GetSetting("TXTSeparator");
            if (TXTSeparatorSetting != null && !string.IsNullOrEmpty(TXTSeparatorSetting.Value))
            {
                this._TXTSeparator = TXTSeparatorSetting.Value;
                this.OnPropertyChanged("TXTSeparator");
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion

    }
}
