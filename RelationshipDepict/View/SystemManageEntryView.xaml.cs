/*
 * Code-behind and view model for the system-management entry screen, which hosts one settings page
 * at a time in its ClientContent region. Each of the five commands asks NavigationService to open
 * a settings view model URL into the frame named "ClientContent". The overridden Navigate catches
 * that frame name and stores the result in ClientContent, which raises a change notification so
 * the view can display it. On initialization it opens fund settings.
 */
using Miverio.IA.Client.Navigation;
using System;
using Telerik.Windows.Controls;

namespace RelationshipDepict.View
{
    /// <summary>
    /// SystemManageEntryView.xaml 的交互逻辑
    /// </summary>
    public partial class SystemManageEntryView
    {
        public SystemManageEntryView()
        {
            InitializeComponent();
        }
    }

    [RegisterViewModelUrl(typeof(SystemManageEntryView), "analysis/home/SystemManageEntryViewModel", false)]
    public class SystemManageEntryViewModel : HViewModelBase
    {
        /// <summary>
        /// Holds the settings view model currently shown in the content area; it is set only
        /// through the ClientContent property so a change notification is raised.
        /// </summary>
        private ViewModelBase _clientContent;

        public SystemManageEntryViewModel()
        {
            // Binds each navigation command to its handler; every handler ignores its parameter.
            NaviDiagramSettingsCommand = new DelegateCommand(NaviDiagramSettingsCommandExecute);
            NaviFundSettingsCommand = new DelegateCommand(NaviFundSettingsCommandExecute);
            NaviIconClassficationCommand = new DelegateCommand(OnNaviIconClassficationCommandExecute);
            NaviLineSettingCommand = new DelegateCommand(NaviLineSettingCommandExecute);
            NaviPhoneSettingsCommand = new DelegateCommand(NaviPhoneSettingsCommandExecute);
        }

        public override void Initialized()
        {
            base.Initialized();
            // Runs the base initialization, then opens fund settings by default by calling the
            // handler directly with a null parameter.
            NaviFundSettingsCommandExecute(null);
        }

        public ViewModelBase ClientContent
        {
            get
            {
                return _clientContent;
            }
            set
            {
                _clientContent = value;
                OnPropertyChanged("ClientContent");
            }
        }

        public DelegateCommand NaviFundSettingsCommand { get; set; }
        public DelegateCommand NaviDiagramSettingsCommand { get; set; }
        public DelegateCommand NaviIconClassficationCommand { get; set; }
        public DelegateCommand NaviLineSettingCommand { get; set; }
        public DelegateCommand NaviPhoneSettingsCommand { get; set; }

        /// <summary>
        /// Only navigation aimed at the "ClientContent" frame is kept here, and the ClientContent
        /// setter raises the change notification; any other frame name goes to the base
        /// implementation.
        /// </summary>
        public override void Navigate(HViewModelBase content, string frame_name)
        {
            if (frame_name == "ClientContent")
            {
                ClientContent = content;
            }
            else
            {
                base.Navigate(content, frame_name);
            }
        }

        private void NaviFundSettingsCommandExecute(object obj)
        {
            // Fund and phone settings come from the dataimport area, while the diagram,
            // icon-classification and line settings use analysis/diagram URLs.
            NavigationService.Navigate(new Uri("tortavio://dataimport/FundSettingsViewModel"), "ClientContent");
        }

        private void NaviPhoneSettingsCommandExecute(object obj)
        {
            NavigationService.Navigate(new Uri("tortavio://dataimport/PhoneSettingViewModel"), "ClientContent");
        }

        private void NaviDiagramSettingsCommandExecute(object obj)
        {
            NavigationService.Navigate(new Uri("tortavio://analysis/diagram/DiagramSettingsViewModel"), "ClientContent");
        }

        private void OnNaviIconClassficationCommandExecute(object obj)
        {
            NavigationService.Navigate(new Uri("tortavio://analysis/diagram/IconClassificationViewModel"), "ClientContent");
        }

        private void NaviLineSettingCommandExecute(object obj)
        {
            NavigationService.Navigate(new Uri("tortavio://analysis/diagram/LineSettingViewModel"), "ClientContent");
        }
    }
}
