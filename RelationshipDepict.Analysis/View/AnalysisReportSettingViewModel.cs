/*
 * Lets the user set how many rows each table of the report shows, stored as system settings
 * through the relationship service. InitParm replaces the built-in defaults with saved values.
 * SaveCommand writes all seven counts back. The static ReadCount gives other code the same lookup.
 * Keys are KeyPrefix plus the property name, so renaming a property changes its setting key and
 * orphans the saved value.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Diagram;
using RelationshipDepict.Dto;
using System.Collections.Generic;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// 分析报告参数设置：资金分析报告各表显示的行数，经 ISetting 保存；报告（AccountportaitReportFilterViewModel）打开时读取
    /// </summary>
    [RegisterViewModelUrl(typeof(AnalysisReportSettingView), "AnalysisReportSettingViewModel")]
    public class AnalysisReportSettingViewModel : RsWindowBase
    {
        /// <summary>
        /// 设置的关键字为此前缀加属性名，如 ANALYSISREPORT_RivalShowCount
        /// </summary>
        public const string KeyPrefix = "ANALYSISREPORT_";

        public AnalysisReportSettingViewModel()
        {
            SaveCommand = new DelegateCommand(SaveExecute);
        }

        /// <summary>
        /// These initializers are the defaults used when nothing is saved: 10 rows for rivals and
        /// 20 for each other table.
        /// </summary>
        public int? RivalShowCount { get; set; } = 10;

        public int? PersonShowCount { get; set; } = 20;

        public int? CompanyShowCount { get; set; } = 20;

        public int? ThirdPayShowCount { get; set; } = 20;

        public int? NullShowCount { get; set; } = 20;

        public int? InShowCount { get; set; } = 20;

        public int? OutShowCount { get; set; } = 20;

        public DelegateCommand SaveCommand { get; set; }

        /// <summary>
        /// 保存的行数；没有保存或不是数字时为 fallback
        /// </summary>
        public static int? ReadCount(string name, int? fallback)
        {
            // A missing setting, a null Value or text such as "abc" all fail TryParse and return
            // fallback. A saved "15" returns 15.
            return int.TryParse(RelationshipServiceProxy.Instance.GetSetting(KeyPrefix + name)?.Value, out var count) ? count : fallback;
        }

        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
            // Each current initializer value is passed as the fallback, so a count that was never
            // saved keeps its default.
            RivalShowCount = ReadCount(nameof(RivalShowCount), RivalShowCount);
            PersonShowCount = ReadCount(nameof(PersonShowCount), PersonShowCount);
            CompanyShowCount = ReadCount(nameof(CompanyShowCount), CompanyShowCount);
            ThirdPayShowCount = ReadCount(nameof(ThirdPayShowCount), ThirdPayShowCount);
            NullShowCount = ReadCount(nameof(NullShowCount), NullShowCount);
            InShowCount = ReadCount(nameof(InShowCount), InShowCount);
            OutShowCount = ReadCount(nameof(OutShowCount), OutShowCount);
        }

        /// <summary>
        /// Each count is saved by its own service call with its own description. An exception part
        /// way through leaves the earlier counts saved.
        /// </summary>
        private void SaveExecute(object obj)
        {
            Save(nameof(RivalShowCount), RivalShowCount, "交易对手统计显示位数");
            Save(nameof(PersonShowCount), PersonShowCount, "个人账户统计显示位数");
            Save(nameof(CompanyShowCount), CompanyShowCount, "公司账户统计显示位数");
            Save(nameof(ThirdPayShowCount), ThirdPayShowCount, "第三方支付统计显示位数");
            Save(nameof(NullShowCount), NullShowCount, "空账户统计显示位数");
            Save(nameof(InShowCount), InShowCount, "流入统计显示位数");
            Save(nameof(OutShowCount), OutShowCount, "流出统计显示位数");
        }

        private static void Save(string name, int? count, string descript)
        {
            // A cleared (null) count is stored as text that does not parse as a number, so
            // ReadCount returns the default for it next time.
            RelationshipServiceProxy.Instance.SaveSetting(new SystemSettingDto { Key = KeyPrefix + name, Value = count.ToString(), Descript = descript });
        }
    }
}
