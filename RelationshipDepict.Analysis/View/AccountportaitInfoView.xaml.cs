/*
 * Code-behind that turns mouse events on the account view into visibility changes and one command
 * call. The view model is read from DataContext only for double-clicks; the hover handlers work
 * directly on the named btnChange, popup and btnUpdate elements.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Interface;
using Telerik.Windows.Controls;
using Miverio.IA.Infrastructure.Core;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// AccountportaitInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class AccountportaitInfoView : UserControl
    {
        public AccountportaitInfoView()
        {
            InitializeComponent();
        }

        private void SelectableTextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var model = DataContext as AccountportaitInfoViewModel;
            // Only the second click of a double-click acts. The view model is passed as the
            // parameter because its handler casts the parameter back to the view model to read the
            // account number.
            if (e.ClickCount == 2 && model != null)
            {
                model.AccountNumberDoubleClickCommand.Execute(model);
            }
        }
        private void TextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            // The popup and btnChange open only while btnChange.Tag is null or converts to an
            // empty string.
            if (this.btnChange.Tag == null || this.btnChange.Tag.ToString() == "")
            {
                this.popup.IsOpen = true;
                this.btnChange.Visibility = Visibility.Visible;
                this.btnChange.BringIntoView();
            }
        }

        private void btnChange_MouseLeave(object sender, MouseEventArgs e)
        {
            this.btnChange.Visibility = Visibility.Hidden;
            this.popup.IsOpen = false;
        }
        private void SelectableTextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            // For example, text "A,B" splits into two parts and keeps btnUpdate collapsed; a
            // source that is not a SelectableTextBlock yields null, null > 1 is false, and the
            // button shows.
            if ((e.Source as SelectableTextBlock)?.Text.Split(',').Length > 1)
            {
                this.btnUpdate.Visibility = Visibility.Collapsed;
                return;
            }
            this.btnUpdate.Visibility = Visibility.Visible;
        }
        private void SelectableTextBlock_MouseLeave(object sender, MouseEventArgs e)
        {
            this.btnUpdate.Visibility = Visibility.Collapsed;
        }
    }
}
