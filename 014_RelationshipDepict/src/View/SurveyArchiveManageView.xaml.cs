using System.Windows;
using System.Windows.Controls;
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Windows.Proxy;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows.Controls;
using Miverio.IA.Client.Windows.Navigation;
using RelationshipDepict;
using Miverio.IA.Client.Cache;
using RelationshipDepict.Dto;
using RelationshipDepict.ServiceProxy;
using Telerik.Windows.Controls;
using RelationshipDepict.Properties;
using RelationshipDepict.Tools;
using RelationshipDepict.Data;
using RelationshipDepict.View.SurveyArchive;
using RelationshipDepict.Dto.Interface;
using RelationshipDepict.Dto.Enum;
using System.Web.UI.WebControls;
using Miverio.IA.Infrastructure.Core.Logging;
using Miverio.IA.Client.Controls;
using Miverio.IA.Infrastructure.Core.IO;
using RelationshipDepict.Motif.Dto;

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

        private void passBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ((System.Windows.Controls.PasswordBox)sender).Focus();
        }
    }
}
