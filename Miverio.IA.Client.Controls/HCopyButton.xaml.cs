/*
 * Copies its Text to the clipboard when pressed, then raises btnCloseEvent so a subscriber can
 * react, for example by closing what hosts the button. Any exception from the clipboard call or
 * from a subscriber is logged, not thrown.
 */
using Miverio.IA.Infrastructure.Core;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// HCopyButton.xaml 的交互逻辑
    /// </summary>
    public partial class HCopyButton : UserControl
    {

        public delegate void btnCloseDelegate();

        public event btnCloseDelegate btnCloseEvent;

        /// <summary>
        /// Text defaults to an empty string, so a button with no Text set copies an empty string.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
                "Text", typeof(string),
                typeof(HCopyButton), new PropertyMetadata(""));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        public HCopyButton()
        {
            InitializeComponent();
            // The tunneling preview event fires before child elements see the press, so the copy
            // still runs if they handle the click.
            this.PreviewMouseLeftButtonDown += HCopyButton_PreviewMouseLeftButtonDown;
        }

        private void HCopyButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Clipboard.SetDataObject(Text);
                if (btnCloseEvent != null)
                {
                    btnCloseEvent();
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex, "");
            }
        }
    }
}
