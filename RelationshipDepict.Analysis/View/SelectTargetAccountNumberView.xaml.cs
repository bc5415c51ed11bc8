/*
 * Code-behind that just loads the XAML for the account-selection control.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// 选取战法分析的目标账号
    /// </summary>
    public partial class SelectTargetAccountNumberView : UserControl
    {
        public SelectTargetAccountNumberView()
        {
            InitializeComponent();
        }
    }
}
