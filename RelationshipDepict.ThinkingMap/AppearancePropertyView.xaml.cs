/*
 * Backs a WPF property panel that shows and edits the font, appearance (maximum width, icon size,
 * icon scale), line, outline and diagram-style settings of the current selection. Callers bind
 * source objects (FontSource, AppearanceSource, LineStylesSource, DiagramStyleSource,
 * CustomDisplayItems) and listen on the edited-command properties. The panel mirrors source values
 * into its own toggle and number properties, and the change callbacks of those properties write
 * user edits back into the source object, then execute the matching edited command with a property
 * name. Loading flags keep the two directions apart: while a source is being pushed into the
 * panel, a flag makes the callbacks skip writing back. For the font, line and diagram-style paths,
 * that flag is cleared by a Dispatcher call queued at Background priority, after pending binding
 * updates have run. When CustomDisplayItems holds a list, each font edit is also copied into every
 * item of that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Miverio.IA.Client.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Layout;
using System.Windows.Threading;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// AppearancePropertyView.xaml 的交互逻辑
    /// </summary>
    public partial class AppearancePropertyGrid : UserControl
    {
        /// <summary>
        /// True while CustomDisplayItems holds a list; FontPropertyChangedCommandExecute then
        /// copies each font edit into all of its items. Only CustomDisplayItemsChangedCallback sets
        /// it.
        /// </summary>
        public bool IsDynamicStyle = false;
        /// <summary>
        /// Font-path guard, true while values are being pushed into the toggles. While it is up,
        /// IsBlodChanged and the other font toggle callbacks, FontPropertyChangedCommandExecute and
        /// AppearanceChangedCommandExecute do nothing. A Background-priority dispatcher call clears
        /// it after pending bindings have settled.
        /// </summary>
        public bool LoadFontComplated = false;
        /// <summary>
        /// Works the opposite way to the font guard: appearance callbacks write back only while
        /// this is true. AppearanceSourceChanged turns it off while copying values in, and
        /// MaxWidthTypeChanged turns it off briefly while refreshing AppMaxWidth.
        /// </summary>
        public bool LoadAppearanceComplated = false;
        /// <summary>
        /// Starts true, so LinePropertyChangedCommandExecute forwards nothing until
        /// LineStylesSource_DataContextChanged has run and its queued reset has set it to false.
        /// </summary>
        public bool LoadLineStylesComplated = true;

        /// <summary>
        /// 字体属性改变命令
        /// </summary>
        public ICommand FontPropertyChangedCommand { get; set; }
        /// <summary>
        /// 外观属性改变命令
        /// </summary>
        public ICommand AppearanceChangedCommand { get; set; }
        /// <summary>
        /// 线条属性改变命令
        /// </summary>
        public ICommand LinePropertyChangedCommand { get; set; }
        /// <summary>
        /// 轮廓属性(文字笔触)改变命令
        /// </summary>
        public ICommand OutlineChangedCommand { get; set; }
        /// <summary>
        /// 导图风格改变命令
        /// </summary>
        public ICommand DiagramStyleChangedCommand { get; set; }
        /// <summary>
        /// 布局类型改变之后
        /// </summary>
        public ICommand LayoutTransformChangeCommand { get; set; }

        /// <summary>
        /// 放大图标
        /// </summary>
        public DelegateCommand IconMagnifyCommand { get; set; }
        /// <summary>
        /// 缩小图标
        /// </summary>
        public DelegateCommand IconNarrowCommand { get; set; }
        /// <summary>
        /// 允许缩小
        /// </summary>
        public bool AllowZoomOut
        {
            get { return (bool)GetValue(AllowZoomOutProperty); }
            set { SetValue(AllowZoomOutProperty, value); }
        }
        public static readonly DependencyProperty AllowZoomOutProperty =
            DependencyProperty.Register("AllowZoomOut", typeof(bool), typeof(AppearancePropertyGrid), new PropertyMetadata(true));

        /// <summary>
        /// 允许放大
        /// </summary>
        public bool AllowZoomIn
        {
            get { return (bool)GetValue(AllowZoomInProperty); }
            set { SetValue(AllowZoomInProperty, value); }
        }
        /// <summary>
        /// Default true; IconMagnifyCommandExecute sets it to false when the icon reaches the 112
        /// px top step and back to true below that.
        /// </summary>
        public static readonly DependencyProperty AllowZoomInProperty =
            DependencyProperty.Register("AllowZoomIn", typeof(bool), typeof(AppearancePropertyGrid), new PropertyMetadata(true));

        /// <summary>
        /// 一致性检查，当前选中元素的属性集合
        /// </summary>
        public List<CustomDisplayItem> CustomDisplayItems
        {
            get { return (List<CustomDisplayItem>)GetValue(CustomDisplayItemsProperty); }
            set { SetValue(CustomDisplayItemsProperty, value); }
        }
        /// <summary>
        /// Assigning a list rebuilds FontSource from the values its items share; assigning null
        /// only leaves dynamic mode.
        /// </summary>
        public static readonly DependencyProperty CustomDisplayItemsProperty =
            DependencyProperty.Register("CustomDisplayItems", typeof(List<CustomDisplayItem>), typeof(AppearancePropertyGrid), new PropertyMetadata(null, CustomDisplayItemsChangedCallback));
        /// <summary>
        /// 同步动态风格改变
        /// </summary>
        public ICommand ShapeDynamicStyleChangeCommand
        {
            get { return (ICommand)GetValue(ShapeDynamicStyleChangeCommandProperty); }
            set { SetValue(ShapeDynamicStyleChangeCommandProperty, value); }
        }
        /// <summary>
        /// Receives the whole CustomDisplayItems list after a font edit has been copied into every
        /// item.
        /// </summary>
        public static readonly DependencyProperty ShapeDynamicStyleChangeCommandProperty =
            DependencyProperty.Register("ShapeDynamicStyleChangeCommand", typeof(ICommand), typeof(AppearancePropertyGrid), new PropertyMetadata(null));
        /// <summary>
        /// 字一致性改变回调事件
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void CustomDisplayItemsChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Merges the font settings of all items into one new Font. A field is filled only when
            // every item agrees; otherwise it keeps the Font default, so a mixed selection shows
            // as unset. For example, sizes 12 and 14 leave FontSize unset, while 12 and 12 set it
            // to 12.
            AppearancePropertyGrid panel = d as AppearancePropertyGrid;
            if (panel != null)
            {
                // Raised before FontSource is replaced, so the toggle callbacks that
                // FontSourceChanged triggers do not write into the new Font.
                panel.LoadFontComplated = true;
                Font font = null;
                List<CustomDisplayItem> values = e.NewValue as List<CustomDisplayItem>;
                // A null list leaves FontSource as it was and only switches IsDynamicStyle off.
                if (values != null)
                {
                    panel.IsDynamicStyle = true;
                    // With an empty list, All returns true, so bold and italic are set, while
                    // every Distinct().Count() == 1 test sees zero values and the other fields
                    // stay at their defaults.
                    font = new Font();
                    //font加粗
                    if (values.All(T => T.CustomFontWeight == FontWeights.Bold.ToString()))
                    {
                        font.FontWeight = FontWeights.Bold;
                    }
                    //font字体名称
                    if (values.Select(T => T.CustomFontFamily).Distinct().Count() == 1 && values.First().CustomFontFamily != null)
                    {
                        // Because of the null check, items that all share a null family leave
                        // FontFamily unset.
                        font.FontFamily = values.First().CustomFontFamily;
                    }
                    //font字号
                    if (values.Select(T => T.CustomFontSize).Distinct().Count() == 1)
                    {
                        font.FontSize = values.First().CustomFontSize;
                    }
                    //font斜体
                    if (values.All(T => T.CustomFontStyle == FontStyles.Italic.ToString()))
                    {
                        font.FontStyle = FontStyles.Italic;
                    }
                    //划线
                    if (values.Select(T => T.CustomTextDecoration).Distinct().Count() == 1)
                    {
                        font.TextDecoration = values.First().CustomTextDecoration;
                    }
                    //字体对齐方式
                    if (values.Select(T => T.CustomTextHorizontalAlignment).Distinct().Count() == 1)
                    {
                        font.TextHorizontalAlignment = values.First().CustomTextHorizontalAlignment;
                    }
                    //字体颜色
                    if (values.Select(T => T.SetCustomForeground).Distinct().Count() == 1)
                    {
                        // Foreground and background are compared through Distinct, which uses each
                        // value's Equals, so items agree only when those values compare equal.
                        font.Foreground = values.First().SetCustomForeground;
                    }
                    //字体背景色
                    if (values.Select(T => T.SetCustomBackground).Distinct().Count() == 1)
                    {
                        font.Background = values.First().SetCustomBackground;
                    }
                    // This assignment runs FontSourceChanged, which refreshes the bold, italic,
                    // underline and alignment toggles from the merged Font.
                    panel.FontSource = font;
                }
                else
                {
                    panel.IsDynamicStyle = false;
                }
                // Queued at Background priority, so the flag stays up until the bindings triggered
                // by the assignment above have been processed; FontSourceChanged also queues its
                // own reset.
                panel.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    panel.LoadFontComplated = false;
                }));
            }

        }

        /// <summary>
        /// The Font being edited. Outside loading, the toggle callbacks write into this same
        /// instance rather than assigning a new one.
        /// </summary>
        public Font FontSource
        {
            get { return (Font)GetValue(FontSourceProperty); }
            set { SetValue(FontSourceProperty, value); }
        }
        public static readonly DependencyProperty FontSourceProperty =
            DependencyProperty.Register("FontSource", typeof(Font), typeof(AppearancePropertyGrid), new PropertyMetadata(null, FontSourceChanged));
        /// <summary>
        /// Pushes the new Font into the toggle properties under the loading guard.
        /// </summary>
        private static void FontSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AppearancePropertyGrid panel = d as AppearancePropertyGrid;
            // Same guard as in CustomDisplayItemsChangedCallback, so setting the toggles below
            // does not write back into the Font they were read from. A null FontSource turns every
            // toggle off, because each comparison is false and Underline falls back to false.
            panel.LoadFontComplated = true;
            //加粗
            panel.IsBlod = panel.FontSource?.FontWeight == FontWeights.Bold;
            //斜体
            panel.IsItalic = panel.FontSource?.FontStyle == FontStyles.Italic;

            //划线
            panel.Underline = panel.FontSource?.TextDecoration ?? false;

            //左对齐
            panel.AlignLeft = panel.FontSource?.TextHorizontalAlignment == HorizontalAlignment.Left;

            //右对齐
            panel.AlignRight = panel.FontSource?.TextHorizontalAlignment == HorizontalAlignment.Right;

            //居中对齐
            panel.AlignCenter = panel.FontSource?.TextHorizontalAlignment == HorizontalAlignment.Center;
            panel.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                panel.LoadFontComplated = false;
            }));
        }

        /// <summary>
        /// 加粗
        /// </summary>
        public bool IsBlod
        {
            get { return (bool)GetValue(IsBlodProperty); }
            set { SetValue(IsBlodProperty, value); }
        }
        public static readonly DependencyProperty IsBlodProperty =
            DependencyProperty.Register("IsBlod", typeof(bool), typeof(AppearancePropertyGrid), new PropertyMetadata(false, IsBlodChanged));
        /// <summary>
        /// Runs both for user clicks and during loading. Only when the font guard is down does it
        /// map true or false to Bold or Normal in FontSource. It executes no command itself;
        /// forwarding the edit is left to FontPropertyChangedCommand.
        /// </summary>
        private static void IsBlodChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AppearancePropertyGrid panel = d as AppearancePropertyGrid;
            if (!panel.LoadFontComplated)
            {
                if (panel.FontSource != null)
                {
                    panel.FontSource.FontWeight = (bool)e.NewValue ? FontWeights.Bold : FontWeights.Normal;
                }
            }
        }

        /// <summary>
        /// 斜体
        /// </summary>
        public bool IsItalic
        {
            get { return (bool)GetValue(IsItalicProperty); }
            set { SetValue(IsItalicProperty, value); }
        }
        public static readonly DependencyProperty IsItalicProperty =
            DependencyProperty.Register("IsItalic", typeof(bool), typeof(AppearancePropertyGrid), new PropertyMetadata(false, IsItalicChanged));
        private static void IsItalicChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AppearancePropertyGrid panel = d as AppearancePropertyGrid;
            if (!panel.LoadFontComplated)
            {
                if (panel.FontSource != null)
                {
                    panel.FontSource.FontStyle = (bool)e.NewValue ? FontStyles.Italic : FontStyles.Normal;
                }
            }

        }

        /// <summary>
        /// 划线
        /// </summary>
        public bool Underline
        {
            get { return (bool)GetValue(UnderlineProperty); }
            set { SetValue(UnderlineProperty, value); }
        }
        public static readonly DependencyProperty UnderlineProperty =
            DependencyProperty.Register("Underline", typeof(bool), typeof(AppearancePropertyGrid), new PropertyMetadata(false, UnderlineChanged));
        private static void UnderlineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AppearancePropertyGrid panel = d as AppearancePropertyGrid;
            if (!panel.LoadFontComplated)
            {
                if (panel.FontSource != null)
                {
                    // TextDecoration on Font is a plain bool, so the toggle value is stored as is.
                    panel.FontSource.TextDecoration = (bool)e.NewValue;
                }
            }

        }
        /// <summary>
        /// 左对齐
        /// </summary>
        public bool AlignLeft
        {
            get { return (bool)GetValue(AlignLeftProperty); }
            set { SetValue(AlignLeftProperty, value); }
        }
        public static readonly DependencyProperty AlignLeftProperty =
            DependencyProperty.Register("AlignLeft", typeof(bool), typeof(AppearancePropertyGrid), new PropertyMetadata(false, AlignLeftChanged));
        private static void AlignLeftChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AppearancePropertyGrid panel = d as AppearancePropertyGrid;
            if (!panel.LoadFontComplated)
            {
                // The three alignment toggles act as one radio group. Only a change to true does
                // anything: it sets the alignment and clears the other two. Their callbacks then
                // see false and do nothing, so the toggles do not bounce back and forth. Turning a
                // toggle off by itself leaves the alignment in FontSource unchanged.
                if (panel.FontSource != null && (bool)e.NewValue)
                {
                    panel.FontSource.TextHorizontalAlignment = HorizontalAlignment.Left;
                    panel.AlignRight = false;
                    panel.AlignCenter = false;
                }
            }
        }

        /// <summary>
        /// 右对齐
        /// </summary>
        public bool AlignRight
        {
            get { return (bool)GetValue(AlignRightProperty); }
            set { SetValue(AlignRightProperty, value); }
        }
        public static readonly DependencyProperty AlignRightProperty =
            DependencyProperty.Register("AlignRight", typeof(bool), typeof(AppearancePropertyGrid), new PropertyMetadata(false, AlignRightChanged));
        private static void AlignRightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AppearancePropertyGrid panel = d as AppearancePropertyGrid;
            if (!panel.LoadFontComplated)
            {
                if (panel.FontSource != null && (bool)e.NewValue)
                {
                    panel.FontSource.TextHorizontalAlignment = HorizontalAlignment.Right;
                    panel.AlignLeft = false;
                    panel.AlignCenter = false;
                }
            }
        }
        /// <summary>
        /// 居中对齐
        /// </summary>
        public bool AlignCenter
        {
            get { return (bool)GetValue(AlignCenterProperty); }
            set { SetValue(AlignCenterProperty, value); }
        }
        public static readonly DependencyProperty AlignCenterProperty =
            DependencyProperty.Register("AlignCenter", typeof(bool), typeof(AppearancePropertyGrid), new PropertyMetadata(false, AlignCenterChanged));
        private static void AlignCenterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AppearancePropertyGrid panel = d as AppearancePropertyGrid;
            if (!panel.LoadFontComplated)
            {
                if (panel.FontSource != null && (bool)e.NewValue)
                {
                    panel.FontSource.TextHorizontalAlignment = HorizontalAlignment.Center;
                    panel.AlignRight = false;
                    panel.AlignLeft = false;
                }
            }
        }

        /// <summary>
        /// 字体样式属性
        /// </summary>
        public Appearance AppearanceSource
        {
            get { return (Appearance)GetValue(AppearanceSourceProperty); }
            set { SetValue(AppearanceSourceProperty, value); }
        }
        /// <summary>
        /// Setting this copies its values into MaxWidthType, IconWidth, Rate, IsDefaultIcon and
        /// AppMaxWidth. After that, edits to those properties flow back into this object.
        /// </summary>
        public static readonly DependencyProperty AppearanceSourceProperty =
            DependencyProperty.Register("AppearanceSource", typeof(Appearance), typeof(AppearancePropertyGrid), new PropertyMetadata(null, AppearanceSourceChanged));
        private static void AppearanceSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AppearancePropertyGrid panel = d as AppearancePropertyGrid;
            // Null is ignored, so the panel keeps showing the values of the last appearance.
            if (panel.AppearanceSource == null)
            {
                return;
            }
            // Lowered so the callbacks of the properties set below treat the changes as a load,
            // not an edit: they neither write back nor execute AppraranceEditedCommand.
            panel.LoadAppearanceComplated = false;
            // MaxWidthType is copied first so the AppMaxWidth branch below reads the new type.
            panel.MaxWidthType = panel.AppearanceSource.MaxWidthType;
            panel.IconWidth = panel.AppearanceSource.IconWidth;
            // IconWidth may have changed, so the zoom buttons re-query CanIconMagnifyCommand and
            // CanIconNarrowCommand.
            panel.IconMagnifyCommand.InvalidateCanExecute();
            panel.IconNarrowCommand.InvalidateCanExecute();
            panel.Rate = panel.AppearanceSource.Rate;
            panel.IsDefaultIcon = panel.AppearanceSource.IsDefaultIcon;
            if (panel.MaxWidthType == 0)//不限制
            {
                panel.AppMaxWidth = 0;
            }
            else
            {
                if (panel.AppearanceSource.MaxWidth == double.PositiveInfinity)//自定义中是不限制
                {
                    if (panel.AppMaxWidth == 0)
                    {
                        //still 0 by default,
                        panel.AppMaxWidth = -1;
                    }
                    panel.AppMaxWidth = 0;
                }
                else
                {
                    // Pixels are shown as a whole number through PxConverterToCm, which truncates;
                    // for example, 100 px becomes 2.
                    panel.AppMaxWidth = panel.PxConverterToCm(panel.AppearanceSource.MaxWidth);
                }
            }


            // Raised only at the end, so from this point the appearance callbacks treat changes as
            // user edits.
            panel.LoadAppearanceComplated = true;
        }

        /// <summary>
        /// 宽度类型
        /// </summary>
        public int MaxWidthType
        {
            get { return (int)GetValue(MaxWidthTypeProperty); }
            set { SetValue(MaxWidthTypeProperty, value); }
        }
        public static readonly DependencyProperty MaxWidthTypeProperty =
            DependencyProperty.Register("MaxWidthType", typeof(int), typeof(AppearancePropertyGrid), new PropertyMetadata(0, MaxWidthTypeChanged));
        private static void MaxWidthTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AppearancePropertyGrid panel = d as AppearancePropertyGrid;
            if (!panel.LoadAppearanceComplated)
            {
                return;
            }

            if (panel.AppearanceSource == null)
            {
                return;
            }

            // The type is written first so the switch below reads the new value.
            panel.AppearanceSource.MaxWidthType = (int)e.NewValue;

            // Maps the chosen type onto AppearanceSource.MaxWidth. Type 0 means no limit
            // (infinity), types 1 and 2 are fixed widths of 3 and 5 units, and type 3 keeps the
            // current MaxWidth and only refreshes the custom box.
            switch (panel.AppearanceSource.MaxWidthType)
            {
                case 0:
                    //不限制
                    panel.AppearanceSource.MaxWidth = double.PositiveInfinity;
                    break;
                // Through CmConverterToPx, 3 units becomes 3 × 96 / 2.42, about 119.0 px, and 5
                // units about 198.3 px.
                case 1:
                    //3CM
                    panel.AppearanceSource.MaxWidth = panel.CmConverterToPx(3);
                    break;
                case 2:
                    //5CM
                    panel.AppearanceSource.MaxWidth = panel.CmConverterToPx(5);
                    break;
                case 3:
                    //自定义
                    panel.LoadAppearanceComplated = false;
                    panel.AppMaxWidth = panel.PxConverterToCm(panel.AppearanceSource.MaxWidth == double.PositiveInfinity ? 0 : panel.AppearanceSource.MaxWidth);
                    panel.LoadAppearanceComplated = true;
                    break;
            }
            // Both names are sent for every type, including any value outside 0 to 3, which
            // changes no width.
            panel.AppraranceEditedCommand?.Execute("MaxWidthType");
            panel.AppraranceEditedCommand?.Execute("MaxWidth");
        }

        /// <summary>
        /// 最大宽度
        /// </summary>
        public int AppMaxWidth
        {
            get { return (int)GetValue(AppMaxWidthProperty); }
            set { SetValue(AppMaxWidthProperty, value); }
        }
        /// <summary>
        /// Custom maximum width as the whole number shown in the text box; 0 means no limit.
        /// </summary>
        public static readonly DependencyProperty AppMaxWidthProperty =
            DependencyProperty.Register("AppMaxWidth", typeof(int), typeof(AppearancePropertyGrid), new PropertyMetadata(0, AppMaxWidthChanged));
        private static void AppMaxWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AppearancePropertyGrid panel = d as AppearancePropertyGrid;
            // Ignored during loads and when no source is bound, so AppearanceSourceChanged can
            // fill the box without writing back.
            if (!panel.LoadAppearanceComplated || panel.AppearanceSource == null)
            {
                return;
            }
            //只能自定义有效，不允许超过规定的宽度
            if (panel.MaxWidthType != 3)
            {
                return;
            }
            // For example, 4 gives 4 × 96 / 2.42, about 158.7 px. A 0 converts to 0 and is stored
            // as infinity, meaning no limit.
            int width = (int)e.NewValue;
            double pxLength = panel.CmConverterToPx(width);
            if (pxLength == 0)
            {
                pxLength = double.PositiveInfinity;
            }
            panel.AppearanceSource.MaxWidth = pxLength;
            panel.AppraranceEditedCommand?.Execute("MaxWidth");
        }
        /// <summary>
        /// Multiplies by 96 / 2.42, about 39.67 px per unit. Zero is returned directly, so callers
        /// can test the result against 0.
        /// </summary>
        private double CmConverterToPx(int value)
        {
            if (value == 0)
            {
                return 0;
            }
            return value * (96d / 2.42);
        }

        /// <summary>
        /// Inverse of CmConverterToPx, truncated toward zero by the int cast, so a round trip can
        /// lose the fraction: 150 px gives 3.78 and becomes 3. Callers replace infinity before
        /// calling.
        /// </summary>
        private int PxConverterToCm(double value)
        {
            return (int)(value * 2.42 / 96d);
        }

        /// <summary>
        /// 图标宽度(px)
        /// </summary>
        public double IconWidth
        {
            get { return (double)GetValue(IconWidthProperty); }
            set { SetValue(IconWidthProperty, value); }
        }
        /// <summary>
        /// The 56 px default is the base width of the zoom steps, where 56 px corresponds to a Rate
        /// of 100.
        /// </summary>
        public static readonly DependencyProperty IconWidthProperty =
            DependencyProperty.Register("IconWidth", typeof(double), typeof(AppearancePropertyGrid), new PropertyMetadata(56d, IconWidthChanged));
        private static void IconWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AppearancePropertyGrid panel = d as AppearancePropertyGrid;
            if (!panel.LoadAppearanceComplated || panel.AppearanceSource == null)
            {
                return;
            }
            // A zero width is not written to AppearanceSource.
            if (panel.IconWidth == 0)
            {
                return;
            }
            // The new value is taken as pixels. A result of 0 falls back to
            // the 56 px default.
            double value = (double)e.NewValue;
            if (value == 0)
            {
                value = 56;
            }
            panel.AppearanceSource.IconWidth = value;
            panel.AppraranceEditedCommand?.Execute("IconWidth");
        }
        /// <summary>
        /// 比率
        /// </summary>
        public double Rate
        {
            get { return (double)GetValue(RateProperty); }
            set { SetValue(RateProperty, value); }
        }
        /// <summary>
        /// Rate is a percentage of the 56 px base width: 28 px gives 50, 84 px gives 150 and 112 px
        /// gives 200.
        /// </summary>
        public static readonly DependencyProperty RateProperty =
            DependencyProperty.Register("Rate", typeof(double), typeof(AppearancePropertyGrid), new PropertyMetadata(100d, RatePropertyChanged));
        private static void RatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AppearancePropertyGrid panel = d as AppearancePropertyGrid;
            if (!panel.LoadAppearanceComplated || panel.AppearanceSource == null)
            {
                return;
            }
            // A zero rate is not stored.
            if (panel.Rate == 0)
            {
                return;
            }
            panel.AppearanceSource.Rate = panel.Rate;
            panel.AppraranceEditedCommand?.Execute("Rate");
        }

        /// <summary>
        /// 默认图标
        /// </summary>
        public bool IsDefaultIcon
        {
            get { return (bool)GetValue(IsDefaultIconProperty); }
            set { SetValue(IsDefaultIconProperty, value); }
        }
        public static readonly DependencyProperty IsDefaultIconProperty =
            DependencyProperty.Register("IsDefaultIcon", typeof(bool), typeof(AppearancePropertyGrid), new PropertyMetadata(true, IsDefaultIconChanged));
        private static void IsDefaultIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AppearancePropertyGrid panel = d as AppearancePropertyGrid;
            if (!panel.LoadAppearanceComplated || panel.AppearanceSource == null)
            {
                return;
            }
            panel.AppearanceSource.IsDefaultIcon = panel.IsDefaultIcon;
            panel.AppraranceEditedCommand?.Execute("IsDefaultIcon");
        }

        /// <summary>
        /// 线条样式
        /// </summary>
        public LineStyles LineStylesSource
        {
            get { return (LineStyles)GetValue(LineStylesSourceProperty); }
            set { SetValue(LineStylesSourceProperty, value); }
        }
        public static readonly DependencyProperty LineStylesSourceProperty =
            DependencyProperty.Register("LineStylesSource", typeof(LineStyles), typeof(AppearancePropertyGrid), new PropertyMetadata(null, LineStylesSourceChanged));
        private static void LineStylesSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AppearancePropertyGrid panel = d as AppearancePropertyGrid;
            LineStyles LineStylesSource = panel.LineStylesSource;
            if (LineStylesSource == null)
            {
                return;
            }
        }

        /// <summary>
        /// 轮廓属性
        /// </summary>
        public Outline OutlineSource
        {
            get { return (Outline)GetValue(OutlineSourceProperty); }
            set { SetValue(OutlineSourceProperty, value); }
        }
        /// <summary>
        /// Registered with no change callback; outline edits reach the caller only through
        /// OutlineChangedCommand.
        /// </summary>
        public static readonly DependencyProperty OutlineSourceProperty =
    DependencyProperty.Register("OutlineSource", typeof(Outline), typeof(AppearancePropertyGrid), new PropertyMetadata(null, null));


        /// <summary>
        /// 导图风格整体样式
        /// </summary>
        public DiagramStyle DiagramStyleSource
        {
            get { return (DiagramStyle)GetValue(DiagramStyleSourceProperty); }
            set { SetValue(DiagramStyleSourceProperty, value); }
        }
        public static readonly DependencyProperty DiagramStyleSourceProperty =
            DependencyProperty.Register("DiagramStyleSource", typeof(DiagramStyle), typeof(AppearancePropertyGrid), new PropertyMetadata(null, DiagramStyleSourceChanged));
        private static void DiagramStyleSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Raises LoadDiagramStyleSource until a Background-priority dispatcher pass, so layout
            // selections pushed by bindings of the new style do not execute
            // LayoutTransformEditCommand. A null style leaves the flag untouched.
            AppearancePropertyGrid panel = d as AppearancePropertyGrid;
            if (panel != null && panel.DiagramStyleSource != null)
            {
                panel.LoadDiagramStyleSource = true;

                panel.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    panel.LoadDiagramStyleSource = false;
                }));
            }
        }

        /// <summary>
        /// True only between a DiagramStyleSource change and its queued reset; read by
        /// LayoutTransformChangeCommandExecute.
        /// </summary>
        private bool LoadDiagramStyleSource = false;

        /// <summary>
        /// 导图风格改变命令
        /// </summary>
        public ICommand DiagramStyleEditedCommand
        {
            get { return (ICommand)GetValue(DiagramStyleEditedCommandProperty); }
            set { SetValue(DiagramStyleEditedCommandProperty, value); }
        }
        public static readonly DependencyProperty DiagramStyleEditedCommandProperty =
            DependencyProperty.Register("DiagramStyleEditedCommand", typeof(ICommand), typeof(AppearancePropertyGrid), new PropertyMetadata(null));


        /// <summary>
        /// 导图布局方式改变命令
        /// </summary>
        public ICommand LayoutTransformEditCommand
        {
            get { return (ICommand)GetValue(LayoutTransformEditCommandProperty); }
            set { SetValue(LayoutTransformEditCommandProperty, value); }
        }
        public static readonly DependencyProperty LayoutTransformEditCommandProperty =
            DependencyProperty.Register("LayoutTransformEditCommand", typeof(ICommand), typeof(AppearancePropertyGrid), new PropertyMetadata(null));

        /// <summary>
        /// 属性名称(附加属性)
        /// </summary>
        public static string GetPropertyName(DependencyObject obj)
        {
            return (string)obj.GetValue(PropertyNameProperty);
        }
        public static void SetPropertyName(DependencyObject obj, string value)
        {
            obj.SetValue(PropertyNameProperty, value);
        }
        /// <summary>
        /// Attached string property with an empty default, which can be set on any element through
        /// GetPropertyName and SetPropertyName.
        /// </summary>
        public static readonly DependencyProperty PropertyNameProperty =
            DependencyProperty.RegisterAttached("PropertyName", typeof(string), typeof(AppearancePropertyGrid), new PropertyMetadata(string.Empty));

        /// <summary>
        /// 属性值(附加属性)
        /// </summary>
        public static object GetPropertyValue(DependencyObject obj)
        {
            return obj.GetValue(PropertyValueProperty);
        }
        public static void SetPropertyValue(DependencyObject obj, object value)
        {
            obj.SetValue(PropertyValueProperty, value);
        }
        /// <summary>
        /// Attached value of any type with a null default, read and written through
        /// GetPropertyValue and SetPropertyValue.
        /// </summary>
        public static readonly DependencyProperty PropertyValueProperty =
            DependencyProperty.RegisterAttached("PropertyValue", typeof(object), typeof(AppearancePropertyGrid), new PropertyMetadata(null));

        /// <summary>
        /// 设置导图布局方式命令
        /// </summary>
        /// <param name="obj"></param>
        private void LayoutTransformChangeCommandExecute(object obj)
        {
            // The command argument is ignored, and the selected layout is read from
            // DiagramStyleSource instead. Nothing is sent while a new style is still loading.
            if (DiagramStyleSource != null && !LoadDiagramStyleSource)
            {
                LayoutTransformEditCommand?.Execute(DiagramStyleSource.LayoutTransformSelected);
            }
        }
        /// <summary>
        /// 设置导图风格命令
        /// </summary>
        /// <param name="obj"></param>
        private void DiagramStyleChangedCommandExecute(object obj)
        {
            // Forwarded with no loading guard.
            DiagramStyleEditedCommand?.Execute(obj);
        }

        /// <summary>
        /// 修改笔触命令方法
        /// </summary>
        /// <param name="obj"></param>
        private void OutlineChangedCommandExecute(object obj)
        {
            OutlineEditedCommand?.Execute(obj);
        }

        /// <summary>
        /// 统一修改命令方法
        /// </summary>
        /// <param name="obj"></param>
        private void AppearanceChangedCommandExecute(object obj)
        {
            // Gated by LoadFontComplated and by a bound AppearanceSource. The argument is passed
            // on unchanged; the zoom commands pass property names such as "IconWidth" and "Rate".
            if (!LoadFontComplated)
            {
                if (AppearanceSource != null)
                {
                    AppraranceEditedCommand?.Execute(obj);
                }
            }
        }

        /// <summary>
        /// 统一修改命令方法
        /// </summary>
        /// <param name="obj"></param>
        private void LinePropertyChangedCommandExecute(object obj)
        {
            // Forwards only after LoadLineStylesComplated has been cleared and while a
            // LineStylesSource is bound.
            if (!LoadLineStylesComplated)
            {
                if (LineStylesSource != null)
                {
                    LineStyleEditedCommand?.Execute(obj);
                }
            }
        }

        /// <summary>
        /// 统一修改命令方法
        /// </summary>
        /// <param name="obj"></param>
        private void FontPropertyChangedCommandExecute(object obj)
        {
            // The argument names the edited font property; the new value itself is read from
            // FontSource.
            if (!LoadFontComplated)
            {
                if (FontSource != null)
                {
                    // Dynamic mode is on whenever CustomDisplayItems was last set to a list. In
                    // that mode the items are updated first, and then the ordinary font command
                    // runs.
                    if (IsDynamicStyle && FontSource != null)
                    {
                        //动态样式中修改字体颜色
                        string type = obj.ToString();
                        // Only the field named by obj is copied into each item, so other
                        // differences between items survive. obj must not be null, because
                        // ToString is called on it.
                        CustomDisplayItems.ForEach(T =>
                        {
                            switch (type)
                            {
                                case "FontWeight":
                                    T.CustomFontWeight = FontSource.FontWeight.ToString();
                                    break;
                                case "FontFamily":
                                    T.CustomFontFamily = FontSource.FontFamily;
                                    break;
                                case "FontSize":
                                    // The size is truncated to int; for example, 10.5 becomes 10.
                                    T.CustomFontSize = (int)FontSource.FontSize;
                                    break;
                                case "FontStyle":
                                    T.CustomFontStyle = FontSource.FontStyle.ToString();
                                    break;
                                case "TextDecoration":
                                    T.CustomTextDecoration = FontSource.TextDecoration;
                                    break;
                                case "TextHorizontalAlignment":
                                    // Alignment comes from the toggles, not from FontSource. If no
                                    // toggle is on, the items keep their alignment; if several are
                                    // on, the last test wins.
                                    if (AlignLeft) { T.CustomTextHorizontalAlignment = HorizontalAlignment.Left; }
                                    if (AlignCenter) { T.CustomTextHorizontalAlignment = HorizontalAlignment.Center; }
                                    if (AlignRight) { T.CustomTextHorizontalAlignment = HorizontalAlignment.Right; }
                                    break;
                                case "Background":
                                    T.SetCustomBackground = FontSource.Background;
                                    break;
                                case "Foreground":
                                    T.SetCustomForeground = FontSource.Foreground;
                                    break;
                                default:
                                    break;
                            }
                        });
                        // Sent once after all items are updated, with the same list instance.
                        ShapeDynamicStyleChangeCommand?.Execute(CustomDisplayItems);
                    }
                    if (FontSource != null)
                    {
                        // Runs in both modes, so a dynamic-style edit produces both commands, in
                        // this order.
                        FontEditedCommand?.Execute(obj);
                    }
                }
            }
        }
        /// <summary>
        /// 字体属性改变之后
        /// </summary>
        public ICommand FontEditedCommand
        {
            get { return (ICommand)GetValue(FontEditedCommandProperty); }
            set { SetValue(FontEditedCommandProperty, value); }
        }
        public static readonly DependencyProperty FontEditedCommandProperty =
            DependencyProperty.Register("FontEditedCommand", typeof(ICommand), typeof(AppearancePropertyGrid), new PropertyMetadata(null));

        /// <summary>
        /// 外观属性改变之后命令
        /// </summary>
        public ICommand AppraranceEditedCommand
        {
            get { return (ICommand)GetValue(AppraranceEditedCommandProperty); }
            set { SetValue(AppraranceEditedCommandProperty, value); }
        }
        /// <summary>
        /// Receives a property name such as "MaxWidth", "Rate" or "IconWidth" from the appearance
        /// callbacks, after the value is already stored in AppearanceSource.
        /// </summary>
        public static readonly DependencyProperty AppraranceEditedCommandProperty =
            DependencyProperty.Register("AppraranceEditedCommand", typeof(ICommand), typeof(AppearancePropertyGrid), new PropertyMetadata(null));

        /// <summary>
        /// 线条属性改变之后命令
        /// </summary>
        public ICommand LineStyleEditedCommand
        {
            get { return (ICommand)GetValue(LineStyleEditedCommandProperty); }
            set { SetValue(LineStyleEditedCommandProperty, value); }
        }
        public static readonly DependencyProperty LineStyleEditedCommandProperty =
            DependencyProperty.Register("LineStyleEditedCommand", typeof(ICommand), typeof(AppearancePropertyGrid), new PropertyMetadata(null));

        /// <summary>
        /// 轮廓属性(文字笔触)改变
        /// </summary>
        public ICommand OutlineEditedCommand
        {
            get { return (ICommand)GetValue(OutlineEditedCommandProperty); }
            set { SetValue(OutlineEditedCommandProperty, value); }
        }
        public static readonly DependencyProperty OutlineEditedCommandProperty =
            DependencyProperty.Register("OutlineEditedCommand", typeof(ICommand), typeof(AppearancePropertyGrid), new PropertyMetadata(null));

        /// <summary>
        /// 初始化
        /// </summary>
        public AppearancePropertyGrid()
        {
            //设置回调命令
            FontPropertyChangedCommand = new DelegateCommand(FontPropertyChangedCommandExecute);
            LinePropertyChangedCommand = new DelegateCommand(LinePropertyChangedCommandExecute);
            AppearanceChangedCommand = new DelegateCommand(AppearanceChangedCommandExecute);
            OutlineChangedCommand = new DelegateCommand(OutlineChangedCommandExecute);
            DiagramStyleChangedCommand = new DelegateCommand(DiagramStyleChangedCommandExecute);
            LayoutTransformChangeCommand = new DelegateCommand(LayoutTransformChangeCommandExecute);
            //放大命令
            IconMagnifyCommand = new DelegateCommand(IconMagnifyCommandExecute, CanIconMagnifyCommand);
            //缩小命令
            IconNarrowCommand = new DelegateCommand(IconNarrowCommandExecute, CanIconNarrowCommand);
            //标记
            this.Tag = this;
            // Runs last, so XAML bindings to the command properties, which raise no change
            // notification, find them already created.
            InitializeComponent();
        }
        private void SetColorViewModels()
        {

        }

        private void IconMagnifyCommandExecute(object obj)
        {
            if (AppearanceSource == null)
            {
                return;
            }
            // Steps up to the next size: below 56 goes to 56, below 84 goes to 84, and anything
            // else goes to 112. For example, 28 becomes 56, 56 becomes 84, 60 becomes 84, and both
            // 84 and 112 become 112.
            double currentValue = AppearanceSource.IconWidth;
            double targetValue = currentValue < 56.0 ? 56.0
                           : currentValue < 84.0 ? 84.0
                           : 112.0;

            AppearanceSource.IconWidth = targetValue;
            // Rate follows the width as a percentage of 56; for example, 84 gives 150.
            AppearanceSource.Rate = targetValue / 56 * 100;
            // Setting the panel's Rate also runs RatePropertyChanged. When the appearance guard is
            // up, that callback stores the rate again and executes AppraranceEditedCommand with
            // "Rate".
            Rate = AppearanceSource.Rate;
            // Zoom-in is disabled at the top step of 112 and enabled below it.
            AllowZoomIn = targetValue == 112 ? false : true;
            // Sent only when not loading; these calls must also pass the LoadFontComplated gate in
            // AppearanceChangedCommandExecute.
            if (LoadAppearanceComplated)
                AppearanceChangedCommand?.Execute("IconWidth");
            if (LoadAppearanceComplated) AppearanceChangedCommand?.Execute("Rate");

            //incase iterate invoke plz check locattion of the code 
            if (!(this.Tag is AppearancePropertyGrid))
            {
                return;
            }
            // Re-evaluates both buttons, since the new width may have reached 112 or left 28.
            IconMagnifyCommand.InvalidateCanExecute();
            IconNarrowCommand.InvalidateCanExecute();
        }

        private bool CanIconMagnifyCommand(object obj)
        {
            // Enabled unless the width is exactly 112. With no AppearanceSource the button stays
            // enabled, and Execute simply returns.
            Appearance v_Appearance = AppearanceSource;
            if (v_Appearance == null)
            {
                return true;
            }

            //return value should be boolean and it represents whether the button associated with the DelegateCommand is enabled or not.
            return !(v_Appearance.IconWidth == 112.0d);
        }


        private void IconNarrowCommandExecute(object obj)
        {
            if (AppearanceSource == null)
            {
                return;
            }
            // Steps down: above 84 goes to 84, above 56 goes to 56, and anything else goes to 28.
            // For example, 112 becomes 84, 70 becomes 56, and both 56 and 28 become 28.
            double currentValue = AppearanceSource.IconWidth;
            double targetValue = currentValue > 84.0 ? 84.0
                               : currentValue > 56.0 ? 56.0
                               : 28.0;
            AppearanceSource.IconWidth = targetValue;
            // The lowest step, 28, gives a Rate of 50.
            AppearanceSource.Rate = targetValue / 56 * 100;
            Rate = AppearanceSource.Rate;
            if (LoadAppearanceComplated)
                AppearanceChangedCommand?.Execute("IconWidth");
            if (LoadAppearanceComplated) AppearanceChangedCommand?.Execute("Rate");

            //incase iterate invoke plz check locattion of the code 
            if (!(this.Tag is AppearancePropertyGrid))
            {
                return;
            }
            IconMagnifyCommand.InvalidateCanExecute();
            IconNarrowCommand.InvalidateCanExecute();
        }

        private bool CanIconNarrowCommand(object obj)
        {
            // Disabled only at exactly 28, the lowest step.
            Appearance v_Appearance = AppearanceSource;
            if (v_Appearance == null)
            {
                return true;
            }

            //return value should be boolean and it represents whether the button associated with the DelegateCommand is enabled or not.
            return !(v_Appearance.IconWidth == 28.0d);
        }

        /// <summary>
        /// Lets through only digit keys from the top row or keypad, and Backspace, and those only
        /// without modifiers. Every other key, including Tab, Delete, the arrows and Shift plus a
        /// digit, is marked handled and never reaches the text box, so typed input is limited to
        /// non-negative whole numbers.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) ||
                                    (e.Key >= Key.D0 && e.Key <= Key.D9) ||
                                    e.Key == Key.Back)
            {
                if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
                {
                    e.Handled = true;
                }
            }
            else e.Handled = true;
        }

        public ICommand SaveStyleCommand
        {
            get { return (ICommand)GetValue(SaveStyleCommandProperty); }
            set { SetValue(SaveStyleCommandProperty, value); }
        }
        public static readonly DependencyProperty SaveStyleCommandProperty =
            DependencyProperty.Register("SaveStyleCommand", typeof(ICommand), typeof(AppearancePropertyGrid), new PropertyMetadata(null));

        public ICommand ResetStyleCommand
        {
            get { return (ICommand)GetValue(ResetStyleCommandProperty); }
            set { SetValue(ResetStyleCommandProperty, value); }
        }
        public static readonly DependencyProperty ResetStyleCommandProperty =
            DependencyProperty.Register("ResetStyleCommand", typeof(ICommand), typeof(AppearancePropertyGrid), new PropertyMetadata(null));



        /// <summary>
        /// Each data-context change raises LoadLineStylesComplated until a Background dispatcher
        /// pass, so line values pushed by the new context are not forwarded as edits.
        /// </summary>
        private void LineStylesSource_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            LoadLineStylesComplated = true;
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                LoadLineStylesComplated = false;
            }));
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Both style buttons pass the current LineStylesSource, which can be null.
            SaveStyleCommand?.Execute(LineStylesSource);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            ResetStyleCommand?.Execute(LineStylesSource);
        }

        public bool OnlySelectOne
        {
            get { return (bool)GetValue(OnlySelectOneProperty); }
            set { SetValue(OnlySelectOneProperty, value); }
        }

        public static readonly DependencyProperty OnlySelectOneProperty =
            DependencyProperty.Register("OnlySelectOne", typeof(bool), typeof(AppearancePropertyGrid), new PropertyMetadata(false));
    }
}
