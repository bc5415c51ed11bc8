/*
 * Code-behind for a WPF user control; its only logic is loading the XAML markup in the
 * constructor.
 */
using System.Windows.Controls;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// 微信画像的外框视图：WeChatPortaitInfoView 由其确定按钮判断是否可编辑
    /// </summary>
    public partial class WeChatPortraitView : UserControl
    {
        public WeChatPortraitView()
        {
            InitializeComponent();
        }
    }
}
