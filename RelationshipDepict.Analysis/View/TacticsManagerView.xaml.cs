/*
 * Hosts a tactics window whose only content area, FullContent, is filled by navigation. When the
 * window initializes, it navigates the FullContent frame to TacticsCapitalManagerViewModel. The
 * Navigate override catches that frame name and stores the arriving view model in FullContent,
 * which raises change notification. Navigation to any other frame is passed to the base class, and
 * opening parameters are ignored.
 */
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Controls.Attachment;
using Miverio.IA.Client.Controls.Tag;
using Miverio.IA.Client.Controls.Tag.View;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using SharpVectors.Converters;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// TacticsManagerView.xaml 的交互逻辑
    /// </summary>
    public partial class TacticsManagerView : UserControl
    {
        public TacticsManagerView()
        {
            InitializeComponent();
        }
    }

    [RegisterViewModelUrl(typeof(TacticsManagerView), "TacticsManagerViewModel", false)]
    public class TacticsManagerViewModel : RsWindowBase
    {
        private ViewModelBase _fullContent;
        public DelegateCommand OpenCapitalManagerCommand;
        public TacticsManagerViewModel()
        {
            OpenCapitalManagerCommand = new DelegateCommand(OpenCapitalManagerCommandExecute);
        }
        public ViewModelBase FullContent
        {
            get
            {
                return _fullContent;

            }
            set
            {
                _fullContent = value;
                this.OnPropertyChanged(() => this.FullContent);
            }
        }

        /// <summary>
        /// Left empty: this window takes no opening parameters and does no loading here.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
        }
        public override void Initialized()
        {
            base.Initialized();
            // Shows the capital manager as soon as the window initializes; the same handler is
            // also exposed through OpenCapitalManagerCommand.
            OpenCapitalManagerCommandExecute(null);
        }

        public override void Navigate(HViewModelBase content, string frame_name)
        {
            // Only the FullContent frame is handled here, and the return keeps base navigation
            // from also acting on it.
            if (frame_name == "FullContent")
            {
                this.FullContent = content;
                return;
            }
            base.Navigate(content, frame_name);
        }
        private void OpenCapitalManagerCommandExecute(object obj)
        {
            NavigationService.Navigate(new Uri("tortavio://TacticsCapitalManagerViewModel"), "FullContent");
        }
    }
}
