/*
 * Lets the user pick how a connection is linked: focusing a radio button copies its Content text
 * into LinkMode. Confirm passes LinkMode to ConfirmComplated with true and then closes; Cancel
 * only closes.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace RelationshipDepict.CustomImport.View.Dialogs
{
    /// <summary>
    /// SetConnetionTypeDialog.xaml 的交互逻辑
    /// </summary>
    public partial class SetConnetionTypeDialog : UserControl
    {
        public SetConnetionTypeDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Focus, not a checked-state binding, drives the value, so the button that last gained
        /// focus sets LinkMode; the DataContext must be SetConnetionTypeDialogViewModel.
        /// </summary>
        private void RadioButton_GotFocus(object sender, RoutedEventArgs e)
        {
            var mode = this.DataContext as SetConnetionTypeDialogViewModel;
            var btn = sender as RadioButton;
            mode.LinkMode = btn.Content.ToString();
        }
    }
    [RegisterViewModelUrl(typeof(SetConnetionTypeDialog), "SetConnetionTypeDialogViewModel")]
    public class SetConnetionTypeDialogViewModel : RsWindowBase
    {
        public SetConnetionTypeDialogViewModel()
        {
            Width = 480;
            Height = 400;
            Name = "连线方式";
            CanMaxBox = false;
            ResizeMode = ResizeMode.NoResize;
            CancelCommand = new DelegateCommand(CancelExecute);
            ConfirmCommand = new DelegateCommand(ConfirmExecute);
        }

        /// <summary>
        /// If no radio button ever gains focus, Confirm reports this initial value unchanged.
        /// </summary>
        private string _linkMode = "单一的";
        public string LinkMode
        {
            get
            {
                return _linkMode;
            }
            set
            {
                _linkMode = value;
                OnPropertyChanged("LinkMode");
            }
        }

        public DelegateCommand CancelCommand { get; set; }
        public DelegateCommand ConfirmCommand { get; set; }

        public Action<bool, string> ConfirmComplated;
        public Action<int> CancleComplated;

        public override void InitParm(System.Collections.Generic.Dictionary<string, object> param = null)
        {
            base.InitParm(param);
        }
        /// <summary>
        /// Closes the window without calling either callback.
        /// </summary>
        private void CancelExecute(object obj)
        {
            Windowbase.Close();
        }
        private void ConfirmExecute(object obj)
        {
            // The callback runs before the window closes, and the mode text is its only result.
            ConfirmComplated.Invoke(true, LinkMode);
            Windowbase.Close();
        }


    }
}
