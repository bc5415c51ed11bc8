/*
 * A base view-model for login screens. It offers four Telerik DelegateCommand slots that are
 * assigned from outside, plus a Version string that raises PropertyChanged on every set.
 */
using Miverio.IA.Client.Navigation;
using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Common
{
    public class LoginViewModelBase : HViewModelBase
    {
        public DelegateCommand OpenMainViewCommand { get; set; }
        public DelegateCommand ExitAppCommand { get; set; }
        public DelegateCommand AutoLoginCommand { get; set; }
        public DelegateCommand InitDataCommand { get; set; }
        private string _version;
        public string Version
        {
            get
            {
                return _version;
            }
            set
            {
                _version = value;
                OnPropertyChanged("Version");
            }
        }
    }
}
