using Miverio.IA.Client.Commands;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Controls.Attachment;
using Miverio.IA.Client.Controls.Display;
using Miverio.IA.Client.Controls.Tag;
using Miverio.IA.Client.Controls.Tag.View;
using Miverio.IA.Client.Converters;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using RelationshipDepict.BLL;
using RelationshipDepict.BLL.Info;
using RelationshipDepict.Common;
using RelationshipDepict.Common.Interface;
using RelationshipDepict.Common.Resources;
using RelationshipDepict.Dto;
using RelationshipDepict.SvgViewModel;
using RelationshipDepict.SvgViewModel.Extensions;
using RelationshipDepict.SvgViewModel.Manager;
using RelationshipDepict.SvgViewModel.Models;
using RelationshipDepict.SvgViewModel.Models.TaskManager;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Microsoft.Win32;
using Miverio.IA.Client.Common;
using Telerik.Windows.Controls.RibbonView;
using Miverio.IA.Client.Controls.CustomControls;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// TacticsCapitalManagerView.xaml 的交互逻辑
    /// </summary>
    public partial class TacticsCapitalManagerView : UserControl
    {
        public TacticsCapitalManagerView()
        {
            InitializeComponent();
        }
    }


    [RegisterViewModelUrl(typeof(TacticsCapitalManagerView), "TacticsCapitalManagerViewModel", false)]
    public class TacticsCapitalManagerViewModel : RsWindowBase
    {
        public TacticsCapitalManagerViewModel()
        {
            // Same 1040×600 maximizable window as the data-management view, with no commands or
            // data of its own.
            this.CanMaxBox = true;
            this.Width = 1040;
            this.Height = 600;
            CanMaxBox = true;
        }
    }
}
