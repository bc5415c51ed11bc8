/*
 * Code-behind for the rename view: the constructor only loads the markup, and
 * UpdateSnergyNameViewModel is registered to it.
 */
using Miverio.IA.Client.Auth;
using Miverio.IA.Client.Common;
using System.Windows;
using System.Windows.Controls;
using EvroNix.Windows;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// UpdateSnergyNameView.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateSnergyNameView : UserControl
    {

        public UpdateSnergyNameView()
        {
            InitializeComponent();
        }

    }
}
