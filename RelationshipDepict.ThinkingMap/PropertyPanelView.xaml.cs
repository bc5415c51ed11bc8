/*
 * Keeps a StylePanelViewModel in the control's Tag and copies the control's dependency properties
 * into it: the diagram id, the style data kind, the apply command and the two default style ids.
 * Each property's change callback forwards that one value, and a DataContext change copies all of
 * them again. A non-empty diagram id also triggers a style-list refresh. Buttons, scrolling a list
 * to its bottom and the two toggle buttons either ask the view model to load more text or person
 * styles or switch its data kind, while a text box handler caps its input at nine characters.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// PropertyPanelView.xaml 的交互逻辑
    /// </summary>
    public partial class PropertyPanelView : UserControl
    {
        public PropertyPanelView()
        {
            this.InitializeComponent();
            this.DataContextChanged += this.PropertyPanelView_DataContextChanged;
            // The view model lives in Tag rather than DataContext, so an outer binding of
            // DataContext does not replace it. Every handler reads it back with "as", so each one
            // does nothing if Tag holds something else.
            this.Tag = new StylePanelViewModel();
        }

        /// <summary>
        /// Nothing in this control calls this, so whoever owns the control must call it to dispose
        /// the view model.
        /// </summary>
        public void StylePanelDispose()
        {
            (this.Tag as StylePanelViewModel)?.Dispose();
        }

        /// <summary>
        /// Pushes all five current values in one pass, so the view model matches the control after
        /// a DataContext switch no matter which individual callbacks fired. The id, data kind and
        /// command are set before the two default style ids.
        /// </summary>
        private void PropertyPanelView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.Tag is StylePanelViewModel viewModel)
            {
                viewModel.DiagramId = this.DiagramId;
                viewModel.StyleDataEnum = this.StyleDataEnum;
                viewModel.StyleApplyCommand = this.StyleApplyCommand;

                viewModel?.SetPersonDefaultId(this.PersonDefaultStyleId);
                viewModel?.SetTextDefaultId(this.TextDefaultStyleId);
            }
        }

        /// <summary>
        /// diagramId
        /// </summary>
        public static readonly DependencyProperty DiagramIdProperty = DependencyProperty.Register("DiagramId", typeof(string), typeof(PropertyPanelView), new PropertyMetadata("", DiagramIdChanged));
        public string DiagramId
        {
            get
            {
                return (string)GetValue(DiagramIdProperty);
            }
            set
            {
                SetValue(DiagramIdProperty, value);
            }
        }

        /// <summary>
        /// The id is always copied, but a refresh runs only for a non-empty id. Clearing it back to
        /// the default "" therefore leaves the current list loaded.
        /// </summary>
        private static void DiagramIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyPanelView o = d as PropertyPanelView;
            if (null != o && o.Tag is StylePanelViewModel viewModel)
            {
                viewModel.DiagramId = o.DiagramId;
                if (!string.IsNullOrEmpty(o.DiagramId))
                {
                    viewModel?.StyleListFresh(null, null);
                }
            }
        }

        /// <summary>
        /// StyleDataEnum
        /// </summary>
        public static readonly DependencyProperty StyleDataEnumProperty = DependencyProperty.Register("StyleDataEnum", typeof(DataEnum), typeof(PropertyPanelView), new PropertyMetadata(DataEnum.无, StyleDataEnumChanged));
        public DataEnum StyleDataEnum
        {
            get
            {
                return (DataEnum)GetValue(StyleDataEnumProperty);
            }
            set
            {
                SetValue(StyleDataEnumProperty, value);
            }
        }

        /// <summary>
        /// Only forwards the value and does not refresh the list, unlike the diagram id callback.
        /// </summary>
        private static void StyleDataEnumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyPanelView o = d as PropertyPanelView;
            if (null != o)
            {
                var type = o.StyleDataEnum;
                if (o.Tag is StylePanelViewModel viewModel)
                {
                    viewModel.StyleDataEnum = o.StyleDataEnum;
                }
            }
        }

        /// <summary>
        /// StyleApplyCommand
        /// </summary>
        public static readonly DependencyProperty StyleApplyCommandProperty = DependencyProperty.Register("StyleApplyCommand", typeof(ICommand), typeof(PropertyPanelView), new PropertyMetadata(null, StyleApplyCommandChanged));
        public ICommand StyleApplyCommand
        {
            get
            {
                return (ICommand)GetValue(StyleApplyCommandProperty);
            }
            set
            {
                SetValue(StyleApplyCommandProperty, value);
            }
        }

        private static void StyleApplyCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyPanelView o = d as PropertyPanelView;
            if (o.Tag is StylePanelViewModel viewModel)
            {
                viewModel.StyleApplyCommand = o.StyleApplyCommand;
            }
        }

        /// <summary>
        /// Default节点所有外观样式
        /// </summary>
        public static readonly DependencyProperty PersonDefaultStyleIdProperty = DependencyProperty.Register("PersonDefaultStyleId", typeof(string), typeof(PropertyPanelView), new PropertyMetadata(null, PersonDefaultStyleIdChanged));
        public string PersonDefaultStyleId
        {
            get
            {
                return (string)GetValue(PersonDefaultStyleIdProperty);
            }
            set
            {
                SetValue(PersonDefaultStyleIdProperty, value);
            }
        }

        /// <summary>
        /// A null id, which is the default, is passed to SetPersonDefaultId unchanged.
        /// </summary>
        private static void PersonDefaultStyleIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyPanelView o = d as PropertyPanelView;
            (o.Tag as StylePanelViewModel)?.SetPersonDefaultId(o.PersonDefaultStyleId);
        }

        /// <summary>
        /// defaultText节点所有外观样式
        /// </summary>
        public static readonly DependencyProperty TextDefaultStyleIdProperty = DependencyProperty.Register("TextDefaultStyleId", typeof(string), typeof(PropertyPanelView), new PropertyMetadata(null, TextDefaultStyleIdChanged));
        public string TextDefaultStyleId
        {
            get
            {
                return (string)GetValue(TextDefaultStyleIdProperty);
            }
            set
            {
                SetValue(TextDefaultStyleIdProperty, value);
            }
        }

        private static void TextDefaultStyleIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyPanelView o = d as PropertyPanelView;
            (o.Tag as StylePanelViewModel)?.SetTextDefaultId(o.TextDefaultStyleId);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = this.Tag as StylePanelViewModel;
        }

        /// <summary>
        /// The clicked button's Tag text picks which list loads its next batch: "文本" picks the text
        /// list and "人员" the person list. Any other tag does nothing.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btnSender = sender as Button;
            StylePanelViewModel vm = this.Tag as StylePanelViewModel;
            var obj = btnSender.Tag.ToString();
            switch (obj)
            {
                case "文本":
                    vm?.TextStyleListLoadMore();
                    break;

                case "人员":
                    vm?.PersonStyleListLoadMore();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Switches the panel to DataEnum.人员. This sets both the dependency property and the view
        /// model's copy.
        /// </summary>
        private void pStyleButton_Checked(object sender, RoutedEventArgs e)
        {
            this.StyleDataEnum = DataEnum.人员;
            var vm = this.Tag as StylePanelViewModel;
            if(vm != null)
            {
                vm.StyleDataEnum = this.StyleDataEnum;
            }
        }

        /// <summary>
        /// Same as the person toggle, but the kind becomes DataEnum.主题.
        /// </summary>
        private void tStyleButton_Checked(object sender, RoutedEventArgs e)
        {
            this.StyleDataEnum = DataEnum.主题;
            var vm = this.Tag as StylePanelViewModel;
            if (vm != null)
            {
                vm.StyleDataEnum = this.StyleDataEnum;
            }
        }

        /// <summary>
        /// Loads more text styles once the list reaches its bottom, which is when VerticalOffset
        /// equals ScrollableHeight. For example, a height of 300 and an offset of 300 loads more.
        /// The non-zero test skips lists that fit inside the viewport, where both values are 0, so
        /// no load fires on every scroll change. OriginalSource is used because the ScrollViewer
        /// inside the list raises the event.
        /// </summary>
        private void textStyleList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = e.OriginalSource as ScrollViewer;
            double scrollableHeight = scrollViewer.ScrollableHeight; //可以垂直滚动的距离
            double verticalOffset = scrollViewer.VerticalOffset;   // 垂直滚动的距离
            if (scrollableHeight == verticalOffset && scrollableHeight != 0)
            {
                var vm = this.Tag as StylePanelViewModel;
                vm?.TextStyleListLoadMore();
            }
        }

        /// <summary>
        /// Same bottom-of-list test as the text list, but it loads more person styles.
        /// </summary>
        private void personStyleList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = e.OriginalSource as ScrollViewer;
            double scrollableHeight = scrollViewer.ScrollableHeight; //可以垂直滚动的距离
            double verticalOffset = scrollViewer.VerticalOffset;   // 垂直滚动的距离
            if (scrollableHeight == verticalOffset && scrollableHeight != 0)
            {
                var vm = this.Tag as StylePanelViewModel;
                vm?.PersonStyleListLoadMore();
            }
        }

        /// <summary>
        /// Keeps the text at no more than nine characters by removing the character just before the
        /// caret, which is usually the one just typed. For example, with nine characters, typing
        /// "X" at position 5 gives a length of 10 and SelectionStart 6. Index 5 ("X") is then
        /// removed and the caret is put back at 5. If the caret is at 0, the first character is
        /// removed instead.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox text = sender as TextBox;
            if (text.Text.Length > 9)
            {
                var selectindex = text.SelectionStart - 1;
                if (selectindex < 0)
                {
                    selectindex = 0;
                }
                text.Text = text.Text.Remove(selectindex, 1);
                text.SelectionStart = selectindex;
            }
        }

        /// <summary>
        /// Selecting all text when the box becomes visible lets typing replace the old value at
        /// once.
        /// </summary>
        private void TextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TextBox text = sender as TextBox;
            if (text.IsVisible)
            {
                text.SelectAll();
            }
        }
    }
}
