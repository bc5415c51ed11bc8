/*
 * Code-behind that offers edit controls only when the enclosing WeChatPortraitView shows its
 * okBtn. On load, and again on a click on selectable text, it checks that button; if it is
 * visible, it reveals gridOper and sets a flag. While the flag is set, hovering shows btnChange in
 * a popup or btnUpdate, and mouse leave hides them again.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// WeChatPortaitInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class WeChatPortaitInfoView : UserControl
    {
        /// <summary>
        /// Once set to true, this is never reset in this control.
        /// </summary>
        bool isOkButtonVisible = false;
        public WeChatPortaitInfoView()
        {
            InitializeComponent();
            this.Loaded += WeChatPortaitInfoView_Loaded;
        }

        private void WeChatPortaitInfoView_Loaded(object sender, RoutedEventArgs e)
        {
            var control = this.ParentOfType<WeChatPortraitView>();
            if (control != null)
            {
                if (control.okBtn.Visibility == Visibility.Visible)
                {
                    isOkButtonVisible = true;

                    gridOper.Visibility = Visibility.Visible;
                }
            }
        }



        /// <summary>
        /// Repeats the load check at click time, so an okBtn that becomes visible after load is
        /// still detected.
        /// </summary>
        private void SelectableTextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var control = this.ParentOfType<WeChatPortraitView>();
            if (control != null)
            {
                if (control.okBtn.Visibility == Visibility.Visible)
                {
                    isOkButtonVisible = true;

                    gridOper.Visibility = Visibility.Visible;
                }
            }
        }

        private void TextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            if (isOkButtonVisible)
            {
                // btnChange is offered only when its Tag is null or empty.
                if (btnChange.Tag == null || btnChange.Tag.ToString() == "")
                {
                    popup.IsOpen = true;
                    btnChange.Visibility = Visibility.Visible;
                    btnChange.BringIntoView();
                }
            }
        }

        private void btnChange_MouseLeave(object sender, MouseEventArgs e)
        {
            btnChange.Visibility = Visibility.Collapsed;
            popup.IsOpen = false;

        }

        private void SelectableTextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            var txt = (e.Source as SelectableTextBlock);
            // "a,b" splits into two parts, so btnUpdate stays hidden. When the source is not a
            // SelectableTextBlock, the lifted comparison is false and the flag decides.
            if (txt?.Text.Split(',').Length > 1)
            {
                btnUpdate.Visibility = Visibility.Hidden;
                return;
            }
            if (isOkButtonVisible)
            {
                btnUpdate.Visibility = Visibility.Visible;
            }
        }

        private void SelectableTextBlock_MouseLeave(object sender, MouseEventArgs e)
        {
            btnUpdate.Visibility = Visibility.Hidden;
        }

        private void TxtAccount_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            txtAccount.SelectAll();
        }
    }
}
