using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// StylePanelView.xaml 的交互逻辑
    /// </summary>
    public partial class StylePanelView : UserControl
    {
        /// <summary>
        /// 正在操作的Diagram，由操作者指定
        /// </summary>
        public string DiagramId
        {
            get { return (string)GetValue(DiagramIdProperty); }
            set { SetValue(DiagramIdProperty, value); }
        }

        public static readonly DependencyProperty DiagramIdProperty =
          DependencyProperty.Register(nameof(DiagramId), typeof(string), typeof(StylePanelView), new PropertyMetadata("", DiagramIdChanged));
        /// <summary>
        /// The id is always forwarded, but the style list refreshes only for a non-empty id. With
        /// the default "", nothing loads.
        /// </summary>
        private static void DiagramIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var style = d as StylePanelView;
            if (style != null)
            {
                var styleView = style.Tag as StylePanelViewModel;
                if (styleView != null)
                {
                    styleView.DiagramId = style.DiagramId;
                    if (!string.IsNullOrEmpty(style.DiagramId))
                    {
                        styleView?.StyleListFresh(null, null);
                    }
                }
            }
        }
        /// <summary>
        /// 外部控制样式列表情况
        /// </summary>
        public DataEnum StyleDataEnum
        {
            get { return (DataEnum)GetValue(StyleDataEnumProperty); }
            set { SetValue(StyleDataEnumProperty, value); }
        }

        public static readonly DependencyProperty StyleDataEnumProperty =
          DependencyProperty.Register("StyleDataEnum", typeof(DataEnum), typeof(StylePanelView), new PropertyMetadata(DataEnum.无, StyleDataEnumChanged));
        private static void StyleDataEnumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var style = d as StylePanelView;
            if (style != null)
            {
                var data = style.StyleDataEnum;
                var styleView = style.Tag as StylePanelViewModel;
                if (styleView != null)
                {
                    styleView.StyleDataEnum = style.StyleDataEnum;
                }
            }
        }

        public ICommand StyleApplyCommand
        {
            get { return (ICommand)GetValue(StyleApplyCommandProperty); }
            set { SetValue(StyleApplyCommandProperty, value); }
        }

        public static readonly DependencyProperty StyleApplyCommandProperty =
          DependencyProperty.Register(nameof(StyleApplyCommand), typeof(ICommand), typeof(StylePanelView), new PropertyMetadata(null, StyleApplyCommandChanged));
        private static void StyleApplyCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var style = d as StylePanelView;
            var styleView = style.Tag as StylePanelViewModel;
            if (styleView != null)
            {
                styleView.StyleApplyCommand = style.StyleApplyCommand;
            }
        }
        /// <summary>
        /// 人员默认样式
        /// </summary>
        public string PersonDefaultStyleId
        {
            get { return (string)GetValue(PersonDefaultStyleIdProperty); }
            set { SetValue(PersonDefaultStyleIdProperty, value); }
        }

        public static readonly DependencyProperty PersonDefaultStyleIdProperty =
          DependencyProperty.Register("PersonDefaultStyleId",
            typeof(string),
            typeof(StylePanelView),
            new PropertyMetadata(null, PersonDefaultStyleIdChanged));

        private static void PersonDefaultStyleIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast is unchecked. d is always a StylePanelView because the property is
            // registered on that type.
            var stylePanel = d as StylePanelView;
            var stylePanelModel = stylePanel.Tag as StylePanelViewModel;
            stylePanelModel?.SetPersonDefaultId(stylePanel.PersonDefaultStyleId);
        }
        /// <summary>
        /// 主题 默认样式
        /// </summary>
        public string TextDefaultStyleId
        {
            get { return (string)GetValue(TextDefaultStyleIdProperty); }
            set { SetValue(TextDefaultStyleIdProperty, value); }
        }

        public static readonly DependencyProperty TextDefaultStyleIdProperty =
          DependencyProperty.Register("TextDefaultStyleId",
            typeof(string),
            typeof(StylePanelView),
            new PropertyMetadata(null, TextDefaultStyleIdChanged));

        private static void TextDefaultStyleIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var stylePanel = d as StylePanelView;
            var stylePanelModel = stylePanel.Tag as StylePanelViewModel;
            stylePanelModel?.SetTextDefaultId(stylePanel.TextDefaultStyleId);
        }

        public StylePanelView()
        {
            InitializeComponent();
            this.DataContextChanged += StylePanelView_DataContextChanged;
            // Created after InitializeComponent, so property changes raised while building the
            // XAML find Tag null and are dropped. DataContextChanged pushes them later.
            this.Tag = new StylePanelViewModel();
        }
        /// <summary>
        /// Not tied to Unloaded; the host must call it to release the view-model.
        /// </summary>
        public void StylePanelDispose()
        {
            var vmodel = this.Tag as StylePanelViewModel;
            vmodel?.Dispose();
        }
        /// <summary>
        /// Copies all five values again, covering changes that arrived before Tag held the
        /// view-model.
        /// </summary>
        private void StylePanelView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var vmodel = Tag as StylePanelViewModel;
            if (vmodel != null)
            {
                vmodel.DiagramId = DiagramId;
                vmodel.StyleDataEnum = StyleDataEnum;
                vmodel.StyleApplyCommand = StyleApplyCommand;
                vmodel?.SetPersonDefaultId(this.PersonDefaultStyleId);
                vmodel?.SetTextDefaultId(this.TextDefaultStyleId);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var vmodel = this.Tag as StylePanelViewModel;
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            var vmodel = this.Tag as StylePanelViewModel;
            // The button Tag must be the string "文本" or "人员". Any other value loads nothing, and a
            // null Tag throws.
            var dataEnum = button.Tag.ToString();
            if (dataEnum == "文本")
            {
                if (vmodel == null)
                {
                    return;
                }
                vmodel.TextStyleListLoadMore();
            }
            else if (dataEnum == "人员")
            {
                vmodel?.PersonStyleListLoadMore();
            }
        }

        private void pStyleButton_Checked(object sender, RoutedEventArgs e)
        {
            // Unless the host binds StyleDataEnum TwoWay, this local value replaces the host's
            // binding.
            this.StyleDataEnum = DataEnum.人员;
            var vmodel = this.Tag as StylePanelViewModel;
            if (vmodel != null)
            {
                vmodel.StyleDataEnum = StyleDataEnum;
            }
        }

        private void tStyleButton_Checked(object sender, RoutedEventArgs e)
        {
            this.StyleDataEnum = DataEnum.主题;
            var vmodel = this.Tag as StylePanelViewModel;
            if (vmodel != null)
            {
                vmodel.StyleDataEnum = StyleDataEnum;
            }
        }

        /// <summary>
        /// 主题样式面板滚动改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textStyleList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var scrollViewer = e.OriginalSource as ScrollViewer;
            var height = scrollViewer.ScrollableHeight;
            var offset = scrollViewer.VerticalOffset;
            // Loads more only when scrolled to the bottom. Height 0 means the content fits without
            // scrolling, so a short list never pages itself by scrolling; the button does that.
            if (height == offset)
            {
                if (height == 0)
                {
                    return;
                }
                var vmodel = this.Tag as StylePanelViewModel;
                if (vmodel != null)
                {
                    vmodel.TextStyleListLoadMore();
                }
            }
        }
        /// <summary>
        /// 人员样式面板滚动改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void personStyleList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var scrollViewer = e.OriginalSource as ScrollViewer;
            var height = scrollViewer.ScrollableHeight;
            var offset = scrollViewer.VerticalOffset;
            if (height == offset)
            {
                if (height == 0)
                {
                    return;
                }
                var vmodel = this.Tag as StylePanelViewModel;
                if (vmodel != null)
                {
                    vmodel.PersonStyleListLoadMore();
                }
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            // Caps the text at 9 characters by removing the character before the caret. For
            // example, a 10th character typed at the end has the caret at 10, so index 9 is
            // removed. Assigning Text raises TextChanged again, so a longer paste is cut one
            // character per pass until 9 remain.
            if (textBox.Text.Length > 9)
            {
                var selectionStart = textBox.SelectionStart - 1;
                if (selectionStart < 0)
                    selectionStart = 0;
                textBox.Text = textBox.Text.Remove(selectionStart, 1);
                textBox.SelectionStart = selectionStart;
            }
        }

        private void TextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            // Selecting all when the box appears means typing replaces the whole text.
            if(textBox.IsVisible)
            {
                textBox.SelectAll();
            }
        }
    }
}
