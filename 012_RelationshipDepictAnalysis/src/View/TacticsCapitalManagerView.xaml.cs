using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Controls.Attachment;
using Miverio.IA.Client.Controls.Tag;
using Miverio.IA.Client.Controls.Tag.View;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Dto;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Microsoft.Win32;
using Miverio.IA.Client.Common;
using Telerik.Windows.Controls.RibbonView;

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
