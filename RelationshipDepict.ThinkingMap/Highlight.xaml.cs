/*
 * Code-behind for a highlight panel that applies a colour pair to a node's icon and text and shows
 * a short list of theme styles. The control binds to its own dependency properties, through which
 * the host passes in the font and appearance objects being edited and the commands that commit
 * edits. A colour button writes both objects inside an undo transaction and then runs the edit
 * commands. The style list is rebuilt from ThinkingMapStyleCache at construction and on every
 * StyleListFreshEvent from the message bus, until Dispose unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using wpfim = System.Windows.Media.Imaging;
using System.Windows.Input;
using Telerik.Windows.Controls;
using System.Collections.ObjectModel;
using RelationshipDepict.Dto;
using Miverio.IA.Client.Common;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// Highlight.xaml 的交互逻辑
    /// </summary>
    public partial class Highlight : UserControl
    {
        public Highlight()
        {
            // Set before InitializeComponent so that bindings in the XAML resolve against this
            // control's own properties.
            this.DataContext = this;

            InitializeComponent();
            MessageEventBus.Instance.Subscribe(MessageTokens.StyleListFreshEvent, StyleListFresh);
            // The metadata default for TextStyleList is one collection shared by every instance;
            // this call replaces it with a collection owned by this instance.
            TextStyleListLoadMore();
        }

        private void StyleListFresh(object sender, MessageEventArgs args)
        {
            TextStyleListLoadMore();
        }

        /// <summary>
        /// Raised from ExpHighlight_Click; with no handler attached the click does nothing.
        /// </summary>
        public event Action MoreClick;
        private void ExpHighlight_Click(object sender, RoutedEventArgs e)
        {
            MoreClick?.Invoke();
        }

        public static readonly DependencyProperty FontEditedCommandProperty = DependencyProperty.Register("FontEditedCommand", typeof(ICommand), typeof(Highlight),new PropertyMetadata(null));
        /// <summary>
        /// 字号样式编辑命令
        /// </summary>
        public ICommand FontEditedCommand
        {
            // Bound by the host; the colour handler invokes it with "HForeground" after a colour
            // change.
            get { return (ICommand)GetValue(FontEditedCommandProperty); }
            set { SetValue(FontEditedCommandProperty, value); }
        }

        public static readonly DependencyProperty AppraranceEditedCommandProperty = DependencyProperty.Register("AppraranceEditedCommand", typeof(ICommand), typeof(Highlight),new PropertyMetadata(null));
        /// <summary>
        /// 外观样式编辑命令
        /// </summary>
        public ICommand AppraranceEditedCommand
        {
            get { return (ICommand)GetValue(AppraranceEditedCommandProperty); }
            set { SetValue(AppraranceEditedCommandProperty, value); }
        }

        public static readonly DependencyProperty FontSourceProperty = DependencyProperty.Register("FontSource", typeof(Font), typeof(Highlight),new PropertyMetadata(null));
        /// <summary>
        /// 字体样式
        /// </summary>
        public Font FontSource
        {
            get { return (Font)GetValue(FontSourceProperty); }
            set { SetValue(FontSourceProperty, value); }
        }
        public static readonly DependencyProperty AppearanceSourceProperty = DependencyProperty.Register("AppearanceSource", typeof(Appearance), typeof(Highlight), new PropertyMetadata(null));
        /// <summary>
        /// 外观样式
        /// </summary>
        public Appearance AppearanceSource
        {
            get { return (Appearance)GetValue(AppearanceSourceProperty); }
            set { SetValue(AppearanceSourceProperty, value); }
        }

        /// <summary>
        /// 颜色点击事件
        /// 以按钮的背景色设置图标背景，以按钮的前景色设置文字颜色
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnBackground_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                //颜色设置操作
                var ownerVM = this.DataContext as OrgDiagramViewModel;
                // Nothing is changed or tracked unless DataContext is an OrgDiagramViewModel,
                // whose undo service scopes the edits below.
                if (ownerVM != null)
                {
                    using (ownerVM.GetUndoRedoService.BeginTransaction(string.Empty))
                    {
                        // The button's brushes must be SolidColorBrush or the casts throw, and
                        // AppearanceSource and FontSource must be set. The background goes to the
                        // icon, the foreground goes to the text, and the icon border thickness is
                        // zeroed.
                        AppearanceSource.HIconBackground = new StyleColorModel(((SolidColorBrush)btn.Background).Color);
                        AppearanceSource.IconThickness = 0;
                        FontSource.HForeground = new StyleColorModel(((SolidColorBrush)btn.Foreground).Color);
                        // Each command receives the name of the property just changed, and the
                        // null-conditional calls skip commands that are unset.
                        AppraranceEditedCommand?.Execute("HIconBackground");
                        FontEditedCommand?.Execute("HForeground");

                    }
                    //埋点
                    MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                    {
                        Argument = new HCommandTracking()
                        {
                            ModuleType = "目标愿景",
                            EventOpera = "高亮",
                            OperaType = "设置高亮"
                        }
                    });
                }
            }
        }

        public static readonly DependencyProperty StyleApplyCommandProperty = DependencyProperty.Register("StyleApplyCommand", typeof(ICommand), typeof(Highlight), new PropertyMetadata(null));
        /// <summary>
        /// 样式引用执行命令
        /// </summary>
        public ICommand StyleApplyCommand
        {
            get { return (ICommand)GetValue(StyleApplyCommandProperty); }
            set
            {
                SetValue(StyleApplyCommandProperty, value);
            }
        }

        public static readonly DependencyProperty TextStyleListProperty = DependencyProperty.Register("TextStyleList", typeof(ObservableCollection<ThinkingMapStyleModel>), typeof(Highlight), new PropertyMetadata(new ObservableCollection<ThinkingMapStyleModel>()));
        /// <summary>
        /// 显示列表
        /// </summary>
        public ObservableCollection<ThinkingMapStyleModel> TextStyleList
        {
            get { return (ObservableCollection<ThinkingMapStyleModel>)GetValue(TextStyleListProperty); }
            set { SetValue(TextStyleListProperty, value); }
        }

        /// <summary>
        /// Comes from GetCustomCount rather than from the list length, so it can differ from the
        /// number of items shown.
        /// </summary>
        public static readonly DependencyProperty StyleAllCountProperty = DependencyProperty.Register("StyleAllCount", typeof(int), typeof(Highlight), new PropertyMetadata(0));
        /// <summary>
        /// 样式总数量
        /// </summary>
        public int StyleAllCount
        {
            get { return (int)GetValue(StyleAllCountProperty); }
            set { SetValue(StyleAllCountProperty, value); }
        }

        /// <summary>
        /// 设置默认样式ID
        /// </summary>
        public string TextDefaultStyleId { get; set; }

        /// <summary>
        /// 文本边框样式加载更多
        /// </summary>
        public void TextStyleListLoadMore() {
            // Each call rebuilds the list instead of appending to it: the count is refreshed,
            // GetStyleByIndex(0, 5, 主题) supplies the DTOs, and each DTO is converted.
            this.StyleAllCount = ThinkingMapStyleCache.Instance.GetCustomCount(DataEnum.主题, false);
            var textStyleDto = ThinkingMapStyleCache.Instance.GetStyleByIndex(0, 5, DataEnum.主题);
            List<ThinkingMapStyleModel> modelList = new List<ThinkingMapStyleModel>();
            foreach (var item in textStyleDto)
            {
                modelList.Add(ThinkingMapStyleDtoToModel(item));
            }
            // A new collection is assigned, so bindings see a property change rather than
            // item-level notifications.
            TextStyleList = new ObservableCollection<ThinkingMapStyleModel>(modelList);
        }
        ThinkingMapStyleModel ThinkingMapStyleDtoToModel(ThinkingMapStyleDto dto)
        {
            // Copies the DTO's metadata field by field, casting StyleType from the DTO value to
            // DataEnum.
            ThinkingMapStyleModel thinkingMapStyleFontModel = new ThinkingMapStyleModel()
            {
                Id = dto.Id,
                ApplyTime = dto.ApplyTime,
                CreateTime = dto.CreateTime,
                Sort = dto.Sort,
                Ico = dto.Ico,
                IsSystemPreinstall = dto.IsSystemPreinstall,
                Name = dto.Name,
                ModifyTime = dto.ModifyTime,
                StyleType = (DataEnum)dto.StyleType
            };
            // Only the node styles of the first-level entry are added. First throws if StyleNodes
            // has no such entry, and a null style content leaves Styles untouched.
            StyleContentModel styleContent = StyleRuleManager.Instance.GetStyleData(dto);
            if (styleContent != null)
            {
                var list = styleContent.StyleNodes.First(t => t.Level == NodeLevelEnum.First).NodeStyles;
                foreach (var style in list)
                {
                    thinkingMapStyleFontModel.Styles.Add(style);
                }
            }
            return thinkingMapStyleFontModel;
        }
        public static readonly DependencyProperty ResetStyleCommandProperty =
            DependencyProperty.Register("ResetStyleCommand", typeof(ICommand), typeof(Highlight),new PropertyMetadata(null));

        /// <summary>
        /// 清空样式命令
        /// </summary>
        public ICommand ResetStyleCommand
        {
            get { return (ICommand)GetValue(ResetStyleCommandProperty); }
            set { SetValue(ResetStyleCommandProperty, value); }
        }

        public void Dispose()
        {
            // Removes the bus subscription made in the constructor; until then, every
            // StyleListFreshEvent reloads the list.
            MessageEventBus.Instance.UnSubscribe(MessageTokens.StyleListFreshEvent, StyleListFresh);
        }
    }
}
