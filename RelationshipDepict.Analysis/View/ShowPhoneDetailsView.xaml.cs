/*
 * Code-behind for the phone details view; its constructor only loads the XAML-defined layout
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// ShowPhoneDetailsView.xaml 的交互逻辑
    /// </summary>
    public partial class ShowPhoneDetailsView : UserControl
    {
        #region ---构造函数---
        public ShowPhoneDetailsView()
        {
            InitializeComponent();
        }

        #endregion ---构造函数---
    }
}
