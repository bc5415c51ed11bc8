/*
 * Backs a window that hosts two capital analyses, each shown through its own content property.
 * Initialized asks the navigation service to open one view model per analysis by URL, tagging each
 * request with a frame name. Navigate receives content together with a frame name, stores it in
 * the property of the same name and raises a change notification. Other frame names go to the base
 * implementation.
 */
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Controls.Attachment;
using Miverio.IA.Client.Controls.Tag;
using Miverio.IA.Client.Controls.Tag.View;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Dto;
using System;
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
            // data of its own: it hosts the two capital analyses.
            this.CanMaxBox = true;
            this.Width = 1040;
            this.Height = 600;
            CanMaxBox = true;
        }

        private HViewModelBase _fastInOutContent;
        /// <summary>
        /// 资金快进快出
        /// </summary>
        public HViewModelBase FastInOutContent
        {
            get { return _fastInOutContent; }
            // Without this notification a bound view would keep showing the earlier content after
            // Navigate replaces it.
            set { _fastInOutContent = value; OnPropertyChanged("FastInOutContent"); }
        }

        private HViewModelBase _sourceDestinationContent;
        /// <summary>
        /// 资金来源去向
        /// </summary>
        public HViewModelBase SourceDestinationContent
        {
            get { return _sourceDestinationContent; }
            set { _sourceDestinationContent = value; OnPropertyChanged("SourceDestinationContent"); }
        }

        /// <summary>
        /// Both analyses work on the case the diagram page opened (SystemContext.CurrentOpenedTaskId).
        /// </summary>
        public override void Initialized()
        {
            base.Initialized();
            // The second argument must equal a frame name tested in Navigate, or the content
            // bypasses these properties and goes to base navigation.
            NavigationService.Navigate(new Uri("tortavio://CapitalFastInOutViewModel"), "FastInOutContent");
            NavigationService.Navigate(new Uri("tortavio://CapitalSourceDestinationViewModel"), "SourceDestinationContent");
        }

        public override void Navigate(HViewModelBase content, string frame_name)
        {
            // Matching is exact and case-sensitive, and each branch returns, so content for a
            // known frame never reaches base.Navigate.
            if (frame_name == "FastInOutContent")
            {
                FastInOutContent = content;
                return;
            }
            if (frame_name == "SourceDestinationContent")
            {
                SourceDestinationContent = content;
                return;
            }
            base.Navigate(content, frame_name);
        }
    }
}
