/*
 * Backs the settings menu: its entries are the names of the private enum in declaration order, and
 * choosing one navigates to the settings page mapped to it. Setting SelectMenuItem raises change
 * notification and then runs SelectChange, which parses the text back into the enum and picks the
 * page URI.
 */
using Miverio.IA.Client.Navigation;
using System;
using System.Collections.ObjectModel;

namespace RelationshipDepict.Import.View
{
    public class SystemSettingViewModel : HViewModelBase
    {
        public ObservableCollection<string> MenuItems
        {
            get => _MenuItems;
            set
            {
                _MenuItems = value;
                OnPropertyChanged("MenuItems");
            }
        }
        private ObservableCollection<string> _MenuItems;

        public string SelectMenuItem
        {
            get => _SelectMenuItem;
            set
            {
                _SelectMenuItem = value;
                OnPropertyChanged("SelectMenuItem");
                // Navigation runs on every assignment, even when the same item is set again.
                SelectChange();
            }
        }
        private string _SelectMenuItem;

        /// <summary>
        /// Member names double as the displayed menu texts, so renaming one changes the menu and
        /// the text SelectChange must parse.
        /// </summary>
        private enum SettinMenuItem
        {
            数据导入设置,
            分析报告参数设置,
            初始模板规则设置,
            数据转换设置,
            导入数据管理
        }

        public SystemSettingViewModel()
        {
            MenuItems = new ObservableCollection<string>();
            foreach (var item in Enum.GetNames(typeof(SettinMenuItem)))
            {
                MenuItems.Add(item);
            }
        }

        void SelectChange()
        {
            // Text that is not one of the enum names, null included, leaves the current page as it
            // is.
            if (!Enum.TryParse(SelectMenuItem, out SettinMenuItem menuItem))
                return;
            switch (menuItem)
            {
                case SettinMenuItem.数据导入设置:
                    NavigationService.Navigate(new Uri("tortavio://ImportSettingViewModel"));
                    break;

                case SettinMenuItem.分析报告参数设置:
                    NavigationService.Navigate(new Uri("tortavio://AnalysisReportSettingViewModel"));
                    break;

                case SettinMenuItem.初始模板规则设置:
                    NavigationService.Navigate(new Uri("tortavio://SettingIniTemplateViewModel"));
                    break;
                case SettinMenuItem.数据转换设置:
                    NavigationService.Navigate(new Uri("tortavio://ABChtmlFileConvertViewModel"));
                    break;
                case SettinMenuItem.导入数据管理:
                    NavigationService.Navigate(new Uri("tortavio://ImportFileRecordViewModel"));
                    break;
            }
        }
    }
}
