using System.ComponentModel;
using System.Windows;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// Dialog window of TORTAVIOMessageBox; its DataContext is a TORTAVIOMessageBoxViewModel.
    /// </summary>
    public partial class TORTAVIOMessageBoxView : Window
    {
        public TORTAVIOMessageBoxView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// False keeps the window open until one of its buttons is chosen.
        /// </summary>
        public bool IsCanClose { get; set; } = true;

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            var model = DataContext as TORTAVIOMessageBoxViewModel;
            if (!IsCanClose && model != null && model.ConfirmResult == null)
            {
                e.Cancel = true;
            }
        }
    }
}
