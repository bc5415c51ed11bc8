/*
 * Code-behind for the survey archive management view: it builds the XAML content and requests
 * focus on a password box whenever that box's visibility changes.
 */
using System.Windows;
using System.Windows.Controls;
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Windows.Proxy;
using Miverio.IA.Client.Navigation;
using RelationshipDepict;
using Miverio.IA.Client.Cache;
using RelationshipDepict.Dto;
using RelationshipDepict.ServiceProxy;
using Telerik.Windows.Controls;
using RelationshipDepict.Data;
using RelationshipDepict.Dto.Enum;
using System.Web.UI.WebControls;
using Miverio.IA.Client.Controls;

namespace RelationshipDepict.View
{
    /// <summary>
    /// 调查档案管理
    /// </summary>
    public partial class SurveyArchiveManageView : System.Windows.Controls.UserControl
    {
        public SurveyArchiveManageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// IsVisibleChanged fires when the box is shown and also when it is hidden, and focus is
        /// requested both times.
        /// </summary>
        private void passBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ((System.Windows.Controls.PasswordBox)sender).Focus();
        }
    }
}
