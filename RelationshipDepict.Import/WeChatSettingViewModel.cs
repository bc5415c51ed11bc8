/*
 * Edits two matching tolerances kept as system settings: a money offset in percent and a time
 * offset in seconds, the latter also edited as days, hours, minutes and seconds. Each setter of
 * the two stored values saves at once through ImportDataServiceProxy, and each part setter
 * recomputes the total and so saves too. Initialized loads both settings into backing fields
 * without saving, then splits the seconds into parts.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Dto;
using RelationshipDepict.Import.ServiceProxy;
using System;

namespace RelationshipDepict.Import
{
    [RegisterViewModelUrl(typeof(View.WeChatSettingView), "dataimport/WeChatSettingViewModel")]
    public class WeChatSettingViewModel: TViewModelBase
    {
        /// <summary>
        /// The four parts are the editable form of RelateBillTradeTimeOffset and are kept in step
        /// with it in both directions.
        /// </summary>
        private int _DayBias;
        private int _HourBias;
        private int _MiniteBias;
        private int _SecondBias;

        private double _RelateBillMoneyOffsetPercentage;
        /// <summary>
        /// 第三方流水金额偏差,单位：%
        /// </summary>
        public double RelateBillMoneyOffsetPercentage
        {
            get { return _RelateBillMoneyOffsetPercentage; }
            set
            {
                _RelateBillMoneyOffsetPercentage = value;
                OnPropertyChanged("RelateBillMoneyOffsetPercentage");
                // Saved on every change; a failed save does not undo the in-memory value.
                SaveBoolKeyToDb("RelateBillMoneyOffsetPercentage", value, "关联第三方流水金额偏差（%）");
            }
        }

        private int _RelateBillTradeTimeOffset;
        /// <summary>
        /// 第三方流水时间偏差,单位：秒
        /// </summary>
        public int RelateBillTradeTimeOffset
        {
            get { return _RelateBillTradeTimeOffset; }
            set
            {
                _RelateBillTradeTimeOffset = value;
                OnPropertyChanged("RelateBillTradeTimeOffset");
                // This save also runs each time one of the four parts changes.
                SaveBoolKeyToDb("RelateBillTradeTimeOffset", value, "关联第三方流水时间偏差（秒）");
            }
        }
        public int DayBias
        {
            get { return _DayBias; }
            set { _DayBias = value; OnPropertyChanged("DayBias"); CaculateTimeOffSet(); }
        }

        public int HourBias
        {
            get { return _HourBias; }
            set { _HourBias = value; OnPropertyChanged("HourBias"); CaculateTimeOffSet(); }
        }

        public int MiniteBias
        {
            get { return _MiniteBias; }
            set { _MiniteBias = value; OnPropertyChanged("MiniteBias"); CaculateTimeOffSet(); }
        }

        public int SecondBias
        {
            get { return _SecondBias; }
            set { _SecondBias = value; OnPropertyChanged("SecondBias"); CaculateTimeOffSet(); }
        }

        public WeChatSettingViewModel()
        {
           
        }

        private void CaculateTimeOffSet()
        {
            // Total seconds: 1 day, 2 h, 3 min and 4 s give 86400 + 7200 + 180 + 4 = 93784.
            RelateBillTradeTimeOffset = DayBias * 24 * 60 * 60 + HourBias * 60 * 60 + MiniteBias * 60 + SecondBias;
        }

        private void DeCaculateTimeOffSet()
        {
            // Splits the seconds back into parts: 93784 gives 1, 2, 3 and 4, with hours kept
            // within 0–23 and the surplus in days. Each part setter recomputes the total from the
            // parts set so far, so the total passes 86400, 93600 and 93780 before ending at 93784,
            // saving at each step.
            TimeSpan ts = new TimeSpan(0, 0, RelateBillTradeTimeOffset);
            DayBias = ts.Days;
            HourBias = ts.Hours;
            MiniteBias = ts.Minutes;
            SecondBias = ts.Seconds;
        }

        public override void Initialized()
        {
            base.Initialized();
            LoadConfig();
        }

        private bool SaveBoolKeyToDb(string key, object val, string descrption)
        {
            // The value is stored as val.ToString(), so the double and the int are written in
            // their default text form.
            var systemSetting = new SystemSettingDto
            {
                Key = key,
                Value = val.ToString(),
                Descript = descrption
            };
            // Returns false when the proxy reports a failed save.
            if (!ImportDataServiceProxy.Instance.SaveSetting(systemSetting))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 读取配置参数
        /// </summary>
        private void LoadConfig()
        {
            try
            {
                var RelateBillMoneyOffsetPercentage = ImportDataServiceProxy.Instance.GetSetting("RelateBillMoneyOffsetPercentage");
                if (RelateBillMoneyOffsetPercentage != null)
                {
                    if (!string.IsNullOrEmpty(RelateBillMoneyOffsetPercentage.Value))
                    {
                        // Parsing into the backing field skips the setter, so loading does not
                        // write the value back. An unparsable value leaves 0, because TryParse
                        // sets its out value to 0 on failure.
                        double.TryParse(RelateBillMoneyOffsetPercentage.Value, out _RelateBillMoneyOffsetPercentage);
                        OnPropertyChanged("RelateBillMoneyOffsetPercentage");
                    }
                }

                var RelateBillTradeTimeOffset = ImportDataServiceProxy.Instance.GetSetting("RelateBillTradeTimeOffset");
                if (RelateBillTradeTimeOffset != null)
                {
                    if (!string.IsNullOrEmpty(RelateBillTradeTimeOffset.Value))
                    {
                        // As above, the seconds go straight into the backing field, so no save
                        // happens here.
                        int.TryParse(RelateBillTradeTimeOffset.Value, out _RelateBillTradeTimeOffset);
                        OnPropertyChanged("RelateBillTradeTimeOffset");
                    }
                }

                // Runs even when nothing was loaded, splitting either 0 or the loaded seconds into
                // the four parts.
                DeCaculateTimeOffSet();
            }
            catch (Exception ex)
            {
                // Any load failure is shown to the user; values read before it are kept.
                ExceptionHelper.Show(ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
