/*
 * Keeps the category border sized to the home view's width and tells the CommunityHomeViewModel
 * data context how many panel columns fit. It also blocks keyboard input on the search list. It
 * provides a check for whether a scroll viewer has reached the bottom of its content.
 */
using RelationshipDepict.Community;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Community.View
{
    /// <summary>
    /// 商母体应用首页
    /// </summary>
    public partial class CommunityHomeView : UserControl
    {
        /// <summary>
        /// 商母体应用首页构造函数
        /// </summary>
        public CommunityHomeView()
        {
            InitializeComponent();
            this.SizeChanged += CommunityHomeView_SizeChanged;
            LstSearch.PreviewKeyDown += LstSearch_PreviewKeyDown;
        }

        private void LstSearch_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking every preview key press as handled keeps the search list from acting on
            // keys, such as arrow-key navigation.
            e.Handled = true;
        }

        /// <summary>
        /// 宽度变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommunityHomeView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Subtracts a fixed 120 margin and clamps the result at zero; each column takes 260.
            // For example, an ActualWidth of 900 gives 780 and 3 columns.
            double tt = System.Math.Max(0, this.ActualWidth - 120);
            bdCategory.Width = tt;
            int cc = (int)tt / 260;
            // Widths under 260 give zero columns, which are never written, so the view model keeps
            // its last count.
            if (cc > 0)
            {
                CommunityHomeViewModel vm = this.DataContext as CommunityHomeViewModel;
                // Writes only when the count changes, so resizing within one column band leaves
                // PanelColums untouched.
                if (vm != null && vm.PanelColums != cc)
                {
                    vm.PanelColums = cc;
                }
            }

        }
        /// <summary>
        /// 滚动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {

            if (sender is ScrollViewer svSender && IsVerticalScrollBarAtButtom(svSender))
            {
            }
        }
        /// <summary>
        /// 是否滚动条到达尾部
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public bool IsVerticalScrollBarAtButtom(ScrollViewer s)
        {
            bool reValue = false;
            var verticalOffset = s.VerticalOffset;
            var heightPort = s.ViewportHeight;
            var heightAll = s.ExtentHeight;
            if (verticalOffset != 0)
            {
                // Compares doubles exactly: offset 300 plus viewport 200 with extent 500 counts as
                // the bottom. An offset of zero never does.
                if (verticalOffset + heightPort == heightAll)
                {
                    reValue = true;
                }
                else { reValue = false; }
            }
            else { reValue = false; }
            // A disabled or hidden vertical scroll bar reports the bottom whatever the offset.
            if (s.VerticalScrollBarVisibility == System.Windows.Controls.ScrollBarVisibility.Disabled || s.VerticalScrollBarVisibility == System.Windows.Controls.ScrollBarVisibility.Hidden)
            {
                reValue = true;
            }
            return reValue;
        }



    }
}
