/*
 * Lets a diagram's property panel edit a shared Font, an Appearance and line, outline and
 * diagram-style objects through its own dependency properties, and reports each edit by executing
 * a command the host supplies, usually with the edited property's name. When a Font or Appearance
 * source is assigned, its callback copies the object's values into the panel while a flag is set,
 * so the per-property callbacks neither write back nor fire commands. The font flag is cleared
 * later, at Background dispatcher priority; the appearance flag is cleared at the end of the
 * callback. After that, changing a panel property writes straight into the source object and then
 * executes AppraranceEditedCommand, or FontEditedCommand via FontPropertyChangedCommand. The two
 * zoom commands step the icon width among 28, 56, 84 and 112 px and derive Rate from it. A
 * message-bus subscription lets other views switch the appearance between default and custom
 * icons.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Diagram.Object;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 外观属性面板UserContro
    /// </summary>
    public partial class AppearancePropertyGrid : UserControl
    {
        #region private variable  
        /// <summary>
        /// True while FontSourceChanged copies a Font into the toggles. While it is set, the toggle
        /// callbacks leave FontSource untouched and FontPropertyChangedCommandExecute forwards
        /// nothing. It is public, so outside code can also suppress font edits.
        /// </summary>
        public bool LoadFontComplated = false;
        /// <summary>
        /// False while a source is being copied into the panel: during AppearanceSourceChanged and
        /// during the custom branch of MaxWidthTypeChanged. While it is false, every appearance
        /// callback returns early, and IconTypeChanged and the zoom commands send no notifications.
        /// It starts false, so nothing is written back until an AppearanceSource has been loaded.
        /// </summary>
        public bool LoadAppearanceComplated = false;
        #endregion

        #region 属性

        /// <summary>
        /// 放大
        /// </summary>
        public static readonly DependencyProperty AllowZoomOutProperty = DependencyProperty.Register("AllowZoomOut", typeof(bool), typeof(AppearancePropertyGrid), new PropertyMetadata(true));
        public bool AllowZoomOut
        {
            get { return (bool)GetValue(AllowZoomOutProperty); }
            set { SetValue(AllowZoomOutProperty, value); }
        }

        /// <summary>
        /// 缩小
        /// </summary>
        public static readonly DependencyProperty AllowZoomInProperty = DependencyProperty.Register("AllowZoomIn", typeof(bool), typeof(AppearancePropertyGrid), new PropertyMetadata(true));
        /// <summary>
        /// IconMagnifyCommandExecute sets this to false when the icon width reaches 112 px.
        /// </summary>
        public bool AllowZoomIn
        {
            get { return (bool)GetValue(AllowZoomInProperty); }
            set { SetValue(AllowZoomInProperty, value); }
        }

        /// <summary>
        /// 字体设置
        /// </summary>
        public static readonly DependencyProperty FontSourceProperty = DependencyProperty.Register("FontSource", typeof(Font), typeof(AppearancePropertyGrid), new PropertyMetadata(null, new PropertyChangedCallback(FontSourceChanged)));
        public Font FontSource
        {
            get { return (Font)GetValue(FontSourceProperty); }
            set { SetValue(FontSourceProperty, value); }
        }
        /// <summary>
        /// Mirrors the new Font into the six toggle properties. The flag is set first, so the
        /// toggle callbacks treat these assignments as loading rather than as user edits.
        /// </summary>
        static void FontSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var appearance = d as AppearancePropertyGrid;
            appearance.LoadFontComplated = true;
            // With a null FontSource each comparison yields false and the ?? yields false, so all
            // six toggles are cleared.
            appearance.IsBlod = appearance.FontSource?.FontWeight == FontWeights.Bold;
            appearance.IsItalic = appearance.FontSource?.FontStyle == FontStyles.Italic;
            appearance.Underline = appearance.FontSource?.TextDecoration ?? false;
            appearance.AlignLeft = appearance.FontSource?.TextAlignment == HorizontalAlignment.Left;
            appearance.AlignRight = appearance.FontSource?.TextAlignment == HorizontalAlignment.Right;
            appearance.AlignCenter = appearance.FontSource?.TextAlignment == HorizontalAlignment.Center;

            // The flag is lowered at Background priority, which runs after pending binding and
            // render work. Font-control changes triggered by this load still see the flag set and
            // are not forwarded as edits.
            appearance.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                appearance.LoadFontComplated = false;
            }));
        }

        /// <summary>
        /// 粗体
        /// </summary>
        public static readonly DependencyProperty IsBlodProperty = DependencyProperty.Register("IsBlod", typeof(bool), typeof(AppearancePropertyGrid), new PropertyMetadata(false, new PropertyChangedCallback(IsBlodChanged)));
        public bool IsBlod
        {
            get { return (bool)GetValue(IsBlodProperty); }
            set { SetValue(IsBlodProperty, value); }
        }
        static void IsBlodChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var appearance = d as AppearancePropertyGrid;
            // The same guard appears in every font toggle callback: changes are ignored during a
            // font load and when there is no Font to write to.
            if (!appearance.LoadFontComplated && appearance.FontSource != null)
            {
                // The change goes straight into the Font object held by FontSource. This callback
                // executes no command itself.
                appearance.FontSource.FontWeight = (bool)e.NewValue ? FontWeights.Bold : FontWeights.Normal;
            }
        }

        /// <summary>
        /// 斜体
        /// </summary>
        public static readonly DependencyProperty IsItalicProperty = DependencyProperty.Register("IsItalic", typeof(bool), typeof(AppearancePropertyGrid), new PropertyMetadata(false, new PropertyChangedCallback(IsItalicChanged)));
        public bool IsItalic
        {
            get { return (bool)GetValue(IsItalicProperty); }
            set { SetValue(IsItalicProperty, value); }
        }
        static void IsItalicChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var appearance = d as AppearancePropertyGrid;
            if (!appearance.LoadFontComplated && appearance.FontSource != null)
            {
                appearance.FontSource.FontStyle = (bool)e.NewValue ? FontStyles.Italic : FontStyles.Normal;
            }
        }

        /// <summary>
        /// 下划线
        /// </summary>
        public static readonly DependencyProperty UnderlineProperty = DependencyProperty.Register("Underline", typeof(bool), typeof(AppearancePropertyGrid), new PropertyMetadata(false, new PropertyChangedCallback(UnderlineChanged)));
        public bool Underline
        {
            get { return (bool)GetValue(UnderlineProperty); }
            set { SetValue(UnderlineProperty, value); }
        }
        static void UnderlineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var appearance = d as AppearancePropertyGrid;
            if (!appearance.LoadFontComplated && appearance.FontSource != null)
            {
                appearance.FontSource.TextDecoration = (bool)e.NewValue;
            }
        }

        /// <summary>
        /// 左对齐
        /// </summary>
        public static readonly DependencyProperty AlignLeftProperty = DependencyProperty.Register("AlignLeft", typeof(bool), typeof(AppearancePropertyGrid), new PropertyMetadata(false, new PropertyChangedCallback(AlignLeftChanged)));
        public bool AlignLeft
        {
            get { return (bool)GetValue(AlignLeftProperty); }
            set { SetValue(AlignLeftProperty, value); }
        }
        static void AlignLeftChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var appearance = d as AppearancePropertyGrid;
            if (!appearance.LoadFontComplated && appearance.FontSource != null)
            {
                // Only switching a toggle on has an effect. The alignment is written and the other
                // two toggles are cleared, so one alignment stays checked. Their callbacks then
                // receive false and do nothing. Unchecking a toggle leaves TextAlignment
                // unchanged.
                if ((bool)e.NewValue)
                {
                    appearance.FontSource.TextAlignment = HorizontalAlignment.Left;
                    appearance.AlignRight = false;
                    appearance.AlignCenter = false;
                }
            }
        }

        /// <summary>
        /// 右对齐
        /// </summary>
        public static readonly DependencyProperty AlignRightProperty = DependencyProperty.Register("AlignRight", typeof(bool), typeof(AppearancePropertyGrid), new PropertyMetadata(false, new PropertyChangedCallback(AlignRightChanged)));
        public bool AlignRight
        {
            get { return (bool)GetValue(AlignRightProperty); }
            set { SetValue(AlignRightProperty, value); }
        }
        static void AlignRightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var appearance = d as AppearancePropertyGrid;
            if (!appearance.LoadFontComplated && appearance.FontSource != null)
            {
                // Same rule as AlignLeftChanged: setting this to true writes Right and clears the
                // Left and Center toggles.
                if ((bool)e.NewValue)
                {
                    appearance.FontSource.TextAlignment = HorizontalAlignment.Right;
                    appearance.AlignLeft = false;
                    appearance.AlignCenter = false;
                }
            }
        }

        /// <summary>
        /// 居中
        /// </summary>
        public static readonly DependencyProperty AlignCenterProperty = DependencyProperty.Register("AlignCenter", typeof(bool), typeof(AppearancePropertyGrid), new PropertyMetadata(false, new PropertyChangedCallback(AlignCenterChanged)));
        public bool AlignCenter
        {
            get { return (bool)GetValue(AlignCenterProperty); }
            set { SetValue(AlignCenterProperty, value); }
        }
        static void AlignCenterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var appearance = d as AppearancePropertyGrid;
            if (!appearance.LoadFontComplated && appearance.FontSource != null)
            {
                // Same rule again: setting this to true writes Center and clears the other two
                // toggles.
                if ((bool)e.NewValue)
                {
                    appearance.FontSource.TextAlignment = HorizontalAlignment.Center;
                    appearance.AlignRight = false;
                    appearance.AlignLeft = false;
                }
            }
        }

        /// <summary>
        /// 节点外观设置
        /// </summary>
        public static readonly DependencyProperty AppearanceSourceProperty = DependencyProperty.Register("AppearanceSource", typeof(Appearance), typeof(AppearancePropertyGrid), new PropertyMetadata(null, new PropertyChangedCallback(AppearanceSourceChanged)));
        public Appearance AppearanceSource
        {
            get { return (Appearance)GetValue(AppearanceSourceProperty); }
            set { SetValue(AppearanceSourceProperty, value); }
        }
        /// <summary>
        /// Loads a new Appearance into the panel. The flag is lowered for the whole copy, so the
        /// MaxWidthType, IconWidth, Rate, IsDefaultIcon and AppMaxWidth callbacks neither write
        /// back nor execute AppraranceEditedCommand.
        /// </summary>
        static void AppearanceSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var app = d as AppearancePropertyGrid;
            // Assigning null leaves every panel value and both flags as they were.
            if (app.AppearanceSource == null)
                return;
            app.LoadAppearanceComplated = false;
            app.MaxWidthType = app.AppearanceSource.MaxWidthType;
            app.IconWidth = app.AppearanceSource.IconWidth;

            // Re-evaluated after IconWidth is copied, so the zoom buttons are disabled at 112 or
            // 28 px for the new source.
            app.IconMagnifyCommand.InvalidateCanExecute();
            app.IconNarrowCommand.InvalidateCanExecute();

            app.Rate = app.AppearanceSource.Rate;
            app.IsDefaultIcon = app.AppearanceSource.IsDefaultIcon;
            // Type 0 means no width limit, and the custom-width box shows 0.
            if (app.MaxWidthType == 0)
            {
                app.AppMaxWidth = 0;
            }
            else if (app.AppearanceSource.MaxWidth == double.PositiveInfinity)
            {
                // A dependency property raises change notification only when its value differs.
                // Passing through -1 makes bindings refresh even when AppMaxWidth was already 0.
                if (app.AppMaxWidth == 0)
                    app.AppMaxWidth = -1;
                app.AppMaxWidth = 0;
            }
            else
            {
                // Converts the stored pixel width into whole centimetres for the custom-width box.
                // For example, 119.0 px gives 119.0 * 2.42 / 96 = 3.0, which becomes 3.
                app.AppMaxWidth = app.PxConverterToCm(app.AppearanceSource.MaxWidth);
            }
            app.LoadAppearanceComplated = true;
        }

        /// <summary>
        /// 节点最大宽度类型
        /// </summary>
        public static readonly DependencyProperty MaxWidthTypeProperty = DependencyProperty.Register("MaxWidthType", typeof(int), typeof(AppearancePropertyGrid), new PropertyMetadata(0, new PropertyChangedCallback(MaxWidthTypeChanged)));
        public int MaxWidthType
        {
            get { return (int)GetValue(MaxWidthTypeProperty); }
            set { SetValue(MaxWidthTypeProperty, value); }
        }
        /// <summary>
        /// Applies a new width type to the source, then executes AppraranceEditedCommand twice,
        /// once with "MaxWidthType" and once with "MaxWidth". Values outside 0 to 3 match no case:
        /// MaxWidth is left unchanged, but both notifications are still sent.
        /// </summary>
        static void MaxWidthTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var app = d as AppearancePropertyGrid;
            if (!app.LoadAppearanceComplated || app.AppearanceSource == null)
                return;
            app.AppearanceSource.MaxWidthType = (int)e.NewValue;
            switch (app.AppearanceSource.MaxWidthType)
            {
                case 0: app.AppearanceSource.MaxWidth = double.PositiveInfinity; break;
                // 3 * 39.669... is about 119.01 px.
                case 1: app.AppearanceSource.MaxWidth = app.CmConverterToPx(3); break;
                // 5 * 39.669... is about 198.35 px.
                case 2: app.AppearanceSource.MaxWidth = app.CmConverterToPx(5); break;
                // Custom width keeps the current MaxWidth and only shows it in centimetres. An
                // unlimited width is shown as 0. The flag is lowered so that AppMaxWidthChanged
                // does not write the rounded value back.
                case 3:
                    app.LoadAppearanceComplated = false;
                    app.AppMaxWidth = app.PxConverterToCm(app.AppearanceSource.MaxWidth == double.PositiveInfinity ? 0 : app.AppearanceSource.MaxWidth);
                    app.LoadAppearanceComplated = true;
                    break;
            }
            app.AppraranceEditedCommand?.Execute("MaxWidthType");
            app.AppraranceEditedCommand?.Execute("MaxWidth");
        }

        /// <summary>
        /// 节点最大宽度
        /// </summary>
        public static readonly DependencyProperty AppMaxWidthProperty = DependencyProperty.Register("AppMaxWidth", typeof(int), typeof(AppearancePropertyGrid), new PropertyMetadata(0, new PropertyChangedCallback(AppMaxWidthChanged)));
        public int AppMaxWidth
        {
            get { return (int)GetValue(AppMaxWidthProperty); }
            set { SetValue(AppMaxWidthProperty, value); }
        }
        /// <summary>
        /// Takes user input in the custom-width box, in whole centimetres, and applies it only when
        /// the width type is 3. For example, 4 becomes 4 * 39.669... ≈ 158.68 px and is stored in
        /// MaxWidth.
        /// </summary>
        static void AppMaxWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var app = d as AppearancePropertyGrid;
            if (!app.LoadAppearanceComplated || app.AppearanceSource == null)
                return;
            if (app.MaxWidthType != 3)
                return;
            var value = (int)e.NewValue;
            var px = app.CmConverterToPx(value);
            // 0 cm means no limit. CmConverterToPx returns exactly 0 for 0, so MaxWidth becomes
            // PositiveInfinity.
            if (px == 0) px = double.PositiveInfinity;
            app.AppearanceSource.MaxWidth = px;
            app.AppraranceEditedCommand?.Execute("MaxWidth");
        }
        /// <summary>
        /// The factor equals 96 / 2.42, which makes this the inverse of PxConverterToCm apart from
        /// truncation. An input of 0 returns 0, which callers read as unlimited.
        /// </summary>
        private double CmConverterToPx(int value)
        {
            if (value == 0)
                return 0;
            return value * 39.66942148760331d;
        }
        /// <summary>
        /// Truncates toward zero. 198.35 px gives 5.0 and then 5; 150 px gives 3.78 and then 3.
        /// Before calling, callers replace PositiveInfinity with 0 or take another branch.
        /// </summary>
        private int PxConverterToCm(double value)
        {
            return (int)(value * 2.42 / 96);
        }

        /// <summary>
        /// 节点图标宽度
        /// </summary>
        public static readonly DependencyProperty IconWidthProperty = DependencyProperty.Register("IconWidth", typeof(double), typeof(AppearancePropertyGrid), new PropertyMetadata(56d, new PropertyChangedCallback(IconWidthChanged)));
        public double IconWidth
        {
            get { return (double)GetValue(IconWidthProperty); }
            set { SetValue(IconWidthProperty, value); }
        }
        /// <summary>
        /// Copies a user-changed icon width into the source and executes AppraranceEditedCommand
        /// with "IconWidth".
        /// </summary>
        static void IconWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var app = d as AppearancePropertyGrid;
            if (!app.LoadAppearanceComplated || app.AppearanceSource == null)
                return;
            // A width of 0 is never written to the source.
            if (app.IconWidth == 0)
                return;
            var px = (double)e.NewValue;
            // A result of 0 falls back to 56 px, the width the zoom commands treat as
            // 100 %.
            if (px == 0) px = 56;
            app.AppearanceSource.IconWidth = px;
            app.AppraranceEditedCommand?.Execute("IconWidth");
        }

        /// <summary>
        /// 百分比
        /// </summary>
        public static readonly DependencyProperty RateProperty = DependencyProperty.Register("Rate", typeof(double), typeof(AppearancePropertyGrid), new PropertyMetadata(100d, new PropertyChangedCallback(RatePropertyChanged)));
        public double Rate
        {
            get { return (double)GetValue(RateProperty); }
            set { SetValue(RateProperty, value); }
        }
        /// <summary>
        /// Copies a user-changed rate into the source and executes AppraranceEditedCommand with
        /// "Rate". A rate of 0 is ignored.
        /// </summary>
        static void RatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var app = d as AppearancePropertyGrid;
            if (!app.LoadAppearanceComplated || app.AppearanceSource == null)
                return;
            if (app.Rate == 0)
                return;
            app.AppearanceSource.Rate = app.Rate;
            app.AppraranceEditedCommand?.Execute("Rate");
        }

        /// <summary>
        /// 节点是否用默认图标
        /// </summary>
        public static readonly DependencyProperty IsDefaultIconProperty = DependencyProperty.Register("IsDefaultIcon", typeof(bool), typeof(AppearancePropertyGrid), new PropertyMetadata(true, new PropertyChangedCallback(IsDefaultIconChanged)));
        public bool IsDefaultIcon
        {
            get { return (bool)GetValue(IsDefaultIconProperty); }
            set { SetValue(IsDefaultIconProperty, value); }
        }
        /// <summary>
        /// Copies the default-icon choice into the source and executes AppraranceEditedCommand with
        /// "IsDefaultIcon". This also runs when IconTypeChanged sets IsDefaultIcon after a load.
        /// </summary>
        static void IsDefaultIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var app = d as AppearancePropertyGrid;
            if (!app.LoadAppearanceComplated || app.AppearanceSource == null)
                return;
            app.AppearanceSource.IsDefaultIcon = app.IsDefaultIcon;
            app.AppraranceEditedCommand?.Execute("IsDefaultIcon");
        }

        /// <summary>
        /// 连线样式
        /// </summary>
        public static readonly DependencyProperty LineStylesSourceProperty = DependencyProperty.Register("LineStylesSource", typeof(LineStyles), typeof(AppearancePropertyGrid), new PropertyMetadata(null, new PropertyChangedCallback(LineStylesSourceChanged)));
        public LineStyles LineStylesSource
        {
            get { return (LineStyles)GetValue(LineStylesSourceProperty); }
            set { SetValue(LineStylesSourceProperty, value); }
        }
        public ICommand LineStyleEditedCommand
        {
            get { return (ICommand)GetValue(LineStyleEditedCommandProperty); }
            set { SetValue(LineStyleEditedCommandProperty, value); }
        }

        public static readonly DependencyProperty LineStyleEditedCommandProperty = DependencyProperty.Register("LineStyleEditedCommand", typeof(ICommand), typeof(AppearancePropertyGrid), new PropertyMetadata(null));
        static void LineStylesSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var app = d as AppearancePropertyGrid;
            var value = app.LineStylesSource;

        }

        /// <summary>
        /// 轮廓
        /// </summary>
        public static readonly DependencyProperty OutlineSourceProperty = DependencyProperty.Register("OutlineSource", typeof(Outline), typeof(AppearancePropertyGrid), new PropertyMetadata(null));
        public Outline OutlineSource
        {
            get { return (Outline)GetValue(OutlineSourceProperty); }
            set { SetValue(OutlineSourceProperty, value); }
        }
        public ICommand OutlineEditedCommand
        {
            get { return (ICommand)GetValue(OutlineEditedCommandProperty); }
            set { SetValue(OutlineEditedCommandProperty, value); }
        }
        public static readonly DependencyProperty OutlineEditedCommandProperty = DependencyProperty.Register("OutlineEditedCommand", typeof(ICommand), typeof(AppearancePropertyGrid), new PropertyMetadata(null));

        /// <summary>
        /// 视图风格
        /// </summary>
        public static readonly DependencyProperty DiagramStyleSourceProperty = DependencyProperty.Register("DiagramStyleSource", typeof(DiagramStyle), typeof(AppearancePropertyGrid), new PropertyMetadata(null));
        public DiagramStyle DiagramStyleSource
        {
            get { return (DiagramStyle)GetValue(DiagramStyleSourceProperty); }
            set { SetValue(DiagramStyleSourceProperty, value); }
        }
        public ICommand DiagramStyleEditedCommand
        {
            get { return (ICommand)GetValue(DiagramStyleEditedCommandProperty); }
            set { SetValue(DiagramStyleEditedCommandProperty, value); }
        }
        public static readonly DependencyProperty DiagramStyleEditedCommandProperty = DependencyProperty.Register("DiagramStyleEditedCommand", typeof(ICommand), typeof(AppearancePropertyGrid), new PropertyMetadata(null));

        /// <summary>
        /// 属性名称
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
        /// Attached property that can be set on any DependencyObject. It is registered on this
        /// class and defaults to an empty string.
        /// </summary>
        public static readonly DependencyProperty PropertyNameProperty = DependencyProperty.RegisterAttached(
            "PropertyName", typeof(string), typeof(AppearancePropertyGrid), new PropertyMetadata(string.Empty));

        /// <summary>
        /// 属性值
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
        /// Attached property with no metadata, so its default is null.
        /// </summary>
        public static readonly DependencyProperty PropertyValueProperty = DependencyProperty.RegisterAttached(
            "PropertyValue", typeof(object), typeof(AppearancePropertyGrid));

        /// <summary>
        /// 字体属性改变命令
        /// </summary>
        public ICommand FontEditedCommand
        {
            get { return (ICommand)GetValue(FontEditedCommandProperty); }
            set { SetValue(FontEditedCommandProperty, value); }
        }
        public static readonly DependencyProperty FontEditedCommandProperty = DependencyProperty.Register("FontEditedCommand", typeof(ICommand), typeof(AppearancePropertyGrid), new PropertyMetadata(null));

        /// <summary>
        /// 外观属性改变命令
        /// </summary>
        public ICommand AppraranceEditedCommand
        {
            get { return (ICommand)GetValue(AppraranceEditedCommandProperty); }
            set { SetValue(AppraranceEditedCommandProperty, value); }
        }

        public static readonly DependencyProperty AppraranceEditedCommandProperty = DependencyProperty.Register("AppraranceEditedCommand", typeof(ICommand), typeof(AppearancePropertyGrid), new PropertyMetadata(null));

        #endregion

        /// <summary>
        /// 字体属性改变
        /// </summary>
        public ICommand FontPropertyChangedCommand { get; set; }

        /// <summary>
        /// 外观属性改变
        /// </summary>
        public ICommand AppearanceChangedCommand { get; set; }

        /// <summary>
        /// 连线属性改变
        /// </summary>
        public ICommand LinePropertyChangedCommand { get; set; }

        /// <summary>
        /// 轮廓改变
        /// </summary>
        public ICommand OutlineChangedCommand { get; set; }

        /// <summary>
        /// 视图风格改变
        /// </summary>
        public ICommand DiagramStyleChangedCommand { get; set; }

        /// <summary>
        /// The commands are created before InitializeComponent, so they already exist when the XAML
        /// elements built there bind to them. These are plain properties with no change
        /// notification.
        /// </summary>
        public AppearancePropertyGrid()
        {
            FontPropertyChangedCommand = new DelegateCommand(FontPropertyChangedCommandExecute);
            LinePropertyChangedCommand = new DelegateCommand(LinePropertyChangedCommandExecute);
            AppearanceChangedCommand = new DelegateCommand(AppearanceChangedCommandExecute);
            OutlineChangedCommand = new DelegateCommand(OutlineChangedCommandExecute);
            DiagramStyleChangedCommand = new DelegateCommand(DiagramStyleChangedCommandExecute);
            // Both zoom commands have CanExecute checks. Their state is refreshed only by explicit
            // InvalidateCanExecute calls in this class.
            IconMagnifyCommand = new DelegateCommand(IconMagnifyCommandExecute, CanIconMagnifyCommand);
            IconNarrowCommand = new DelegateCommand(IconNarrowCommandExecute, CanIconNarrowCommand);
            // IconMagnifyCommandExecute and IconNarrowCommandExecute test Tag before refreshing
            // the zoom buttons. Pointing Tag at the control itself makes that test pass unless Tag
            // is replaced.
            this.Tag = this;
            this.InitializeComponent();
            // The handler receives an int argument: -1 selects a custom icon, and any other value
            // selects the default icon.
            MessageEventBus.Instance.Subscribe(MessageTokens.RefreshurappearanceData, IconTypeChanged);//修改footer图标类型刷新外观面板事件
        }
        /// <summary>
        /// 修改footer图标类型刷新外观面板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void IconTypeChanged(object sender, MessageEventArgs args)
        {
            // Argument is unboxed to int on the next line. Any other boxed type throws
            // InvalidCastException.
            if (args == null || args.Argument == null) return;
            if ((int)args.Argument == -1)//自定义图标
            {
                // The property is set before the null check, so the panel toggle follows the
                // message even without an AppearanceSource. With a loaded source, the
                // IsDefaultIcon callback has already written the source and sent "IsDefaultIcon"
                // by this point.
                IsDefaultIcon = false;
                if (AppearanceSource == null) return;
                AppearanceSource.IsDefaultIcon = false;
            }
            else
            {
                IsDefaultIcon = true;
                if (AppearanceSource == null) return;
                AppearanceSource.IsDefaultIcon = true;
            }
            // Both notifications are sent only after an AppearanceSource has been loaded. A
            // message arriving during a load changes values but reports nothing.
            if (LoadAppearanceComplated)
                AppraranceEditedCommand?.Execute("IsDefaultIcon");
            if (LoadAppearanceComplated)
                AppraranceEditedCommand?.Execute("AppearanceSource");
        }

        /// <summary>
        /// 视图风格改变
        /// </summary>
        /// <param name="obj"></param>
        private void DiagramStyleChangedCommandExecute(object obj)
        {
            // Forwards the argument unchanged. The host's DiagramStyleEditedCommand receives
            // whatever the XAML passes as the command parameter.
            DiagramStyleEditedCommand?.Execute(obj);
        }

        /// <summary>
        /// 轮廓类型
        /// </summary>
        /// <param name="obj"></param>
        private void OutlineChangedCommandExecute(object obj)
        {
            // Forwards the argument unchanged to the host's OutlineEditedCommand.
            OutlineEditedCommand?.Execute(obj);
        }

        /// <summary>
        /// 外观属性改变
        /// </summary>
        /// <param name="obj"></param>
        private void AppearanceChangedCommandExecute(object obj)
        {
            // Forwards the argument unchanged to AppraranceEditedCommand. The zoom commands also
            // route their "IconWidth" and "Rate" notices through here.
            AppraranceEditedCommand?.Execute(obj);
        }

        /// <summary>
        /// Starts true, so line-style edits are dropped until LineStylesSource_DataContextChanged
        /// has run and its Background callback has cleared the flag.
        /// </summary>
        public bool LoadLineStylesComplated = true;
        /// <summary>
        /// 连线属性改变
        /// </summary>
        /// <param name="obj"></param>
        private void LinePropertyChangedCommandExecute(object obj)
        {
            // Forwards a line-style edit only when no line-style load is in progress.
            if (!LoadLineStylesComplated)
            {
                LineStyleEditedCommand?.Execute(obj);
            }
        }

        /// <summary>
        /// 字体属性改变
        /// </summary>
        /// <param name="obj"></param>
        private void FontPropertyChangedCommandExecute(object obj)
        {
            // Drops font edits raised while FontSourceChanged is copying a new Font into the
            // controls.
            if (!LoadFontComplated)
            {
                FontEditedCommand?.Execute(obj);
            }
        }

        /// <summary>
        /// 放大图标
        /// </summary>
        /// <param name="obj"></param>
        private void IconMagnifyCommandExecute(object obj)
        {
            if (AppearanceSource == null)
                return;

            var iconBeforeWidth = AppearanceSource.IconWidth;
            // Steps up to the next size. For example, 40 gives 56, 56 and 70 give 84, and 84 or
            // more gives 112.
            double iconNowWidth = iconBeforeWidth < 56 ? 56 : (iconBeforeWidth < 84 ? 84 : 112);
            AppearanceSource.IconWidth = iconNowWidth;
            // Rate is the width as a percentage of 56 px. For example, 84 / 56 * 100 = 150.
            AppearanceSource.Rate = iconNowWidth / 56 * 100;//比例
            // Because LoadAppearanceComplated is normally true here, this assignment also runs
            // RatePropertyChanged. That callback rewrites the same value and executes
            // AppraranceEditedCommand with "Rate".
            Rate = AppearanceSource.Rate;
            // Zoom-in is turned off only once the top size of 112 px is reached.
            AllowZoomIn = iconNowWidth == 112 ? false : true;

            // Both notices are skipped while an appearance load has the flag lowered.
            if (LoadAppearanceComplated)
                AppearanceChangedCommand?.Execute("IconWidth");
            if (LoadAppearanceComplated)
                AppearanceChangedCommand?.Execute("Rate");

            // Refreshes both buttons, so Magnify disables at 112 px and Narrow re-enables once the
            // width leaves 28 px.
            if (this.Tag is AppearancePropertyGrid)
            {
                IconMagnifyCommand.InvalidateCanExecute();
                IconNarrowCommand.InvalidateCanExecute();
            }
        }

        /// <summary>
        /// 缩小图标
        /// </summary>
        /// <param name="obj"></param>
        private void IconNarrowCommandExecute(object obj)
        {
            if (AppearanceSource == null)
                return;

            var iconBeforeWidth = AppearanceSource.IconWidth;
            // Steps down to the next size. For example, 112 gives 84, 70 and 84 give 56, and 56 or
            // less gives 28, which is 50 %.
            double iconNowWidth = iconBeforeWidth > 84 ? 84 : (iconBeforeWidth > 56 ? 56 : 28);
            AppearanceSource.IconWidth = iconNowWidth;
            AppearanceSource.Rate = iconNowWidth / 56 * 100;//比例
            Rate = AppearanceSource.Rate;//比例

            if (LoadAppearanceComplated)
                AppearanceChangedCommand?.Execute("IconWidth");
            if (LoadAppearanceComplated)
                AppearanceChangedCommand?.Execute("Rate");
            if (this.Tag is AppearancePropertyGrid)
            {
                IconMagnifyCommand.InvalidateCanExecute();
                IconNarrowCommand.InvalidateCanExecute();
            }
        }

        /// <summary>
        /// 放大快捷按钮
        /// </summary>
        public DelegateCommand IconMagnifyCommand { get; set; }

        /// <summary>
        /// 缩小快捷按钮
        /// </summary>
        public DelegateCommand IconNarrowCommand { get; set; }

        /// <summary>
        /// 图标放大按钮命名状态
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool CanIconMagnifyCommand(object obj)
        {
            // The local variable hides the property of the same name. With no source loaded, the
            // button stays enabled, and executing it simply returns.
            var AppearanceSource = this.AppearanceSource;
            if (null == AppearanceSource)
                return true;
            // Disabled only at exactly 112 px. A width such as 100 still allows one more step up.
            return AppearanceSource.IconWidth == 112 ? false : true;
        }

        /// <summary>
        /// 图标缩小按钮命名状态
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool CanIconNarrowCommand(object obj)
        {
            // Same pattern as CanIconMagnifyCommand: disabled only at exactly 28 px, and enabled
            // when there is no source.
            var AppearanceSource = this.AppearanceSource;
            if (null == AppearanceSource)
                return true;
            return AppearanceSource.IconWidth == 28 ? false : true;
        }

        /// <summary>
        /// 只允许输入数字
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Top-row digits, keypad digits and Backspace pass only without modifiers, so Shift+1
            // is blocked. Every other key is swallowed, including Delete, the arrow keys and Tab.
            if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Back)
            {
                if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
                {
                    e.Handled = true;
                }
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        ///重置label样式是监听加载完成
        /// </summary>
        private void LineStylesSource_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Suppresses line-style edit forwarding while a new data context pushes its values
            // into the controls. The flag is cleared at Background priority, after those binding
            // updates have run.
            LoadLineStylesComplated = true;
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                LoadLineStylesComplated = false;
            }));
        }
    }
}
