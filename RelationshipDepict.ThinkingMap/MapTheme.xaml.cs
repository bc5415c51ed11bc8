/*
 * Backs a style panel for a mind-map diagram. Theme styles are read from a cache on a background
 * thread and published to ThemeStyleList on the UI thread, and the list is rebuilt on each
 * StyleListFreshEvent message. The constructor creates three internal commands for layout, diagram
 * style and shape changes. Each forwards to an outward edit command only when DiagramStyleSource
 * is set, CanUpdateProperty is true, the source is not in undo setting and the control is loaded.
 * Setting DiagramStyleSource copies its selected layout type into LayoutType, and picking a theme
 * forwards the item through ThemeStyleChangedCommand.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using System.Windows.Threading;
using RelationshipDepict.Dto;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;
using static RelationshipDepict.ThinkingMap.StyleRuleManager;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 主题
    /// </summary>
    public partial class MapTheme : UserControl
    {
        public MapTheme()
        {
            InitializeComponent();
            // The three change commands are created here, before InitializeComponent's bindings
            // can run against them, so the XAML sees non-null commands as soon as the control is
            // built.
            LayoutTransformChangeCommand = new DelegateCommand(LayoutTransformChangeCommandExecute);
            DiagramStyleChangedCommand = new DelegateCommand(DiagramStyleChangedCommandExecute);
            ShapeChangedCommand = new DelegateCommand(ShapeChangedCommandExecute);
            // Each StyleListFreshEvent reruns the whole load, and each run replaces ThemeStyleList
            // with a new collection.
            Miverio.IA.Client.Navigation.MessageEventBus.Instance.Subscribe(Miverio.IA.Client.Windows.MessageTokens.StyleListFreshEvent, ThemeStyleLoad);
            // The first load runs at construction so the list fills without waiting for the first
            // refresh message; ThemeStyleLoad never reads its arguments, so passing nulls is
            // harmless.
            ThemeStyleLoad(null,null);
        }

        #region 属性
        /// <summary>
        /// 布局方式改变
        /// </summary>
        public ICommand LayoutTransformChangeCommand
        {
            get { return (ICommand)GetValue(LayoutTransformChangeCommandCommandProperty); }
            set { SetValue(LayoutTransformChangeCommandCommandProperty, value); }
        }

        // Using a DependencyProperty as the backing store for LayoutTransformChangeCommand.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty LayoutTransformChangeCommandCommandProperty =
            DependencyProperty.Register("LayoutTransformChangeCommand", typeof(ICommand), typeof(MapTheme), new PropertyMetadata(null));

        /// <summary>
        /// 样式项改变
        /// </summary>
        public ICommand DiagramStyleChangedCommand
        {
            get { return (ICommand)GetValue(DiagramStyleChangedCommandProperty); }
            set { SetValue(DiagramStyleChangedCommandProperty, value); }
        }

        // Using a DependencyProperty as the backing store for DiagramStyleChangedCommand.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DiagramStyleChangedCommandProperty =
            DependencyProperty.Register("DiagramStyleChangedCommand", typeof(ICommand), typeof(MapTheme), new PropertyMetadata(null));

        /// <summary>
        /// 形状项改变
        /// </summary>
        public ICommand ShapeChangedCommand
        {
            get { return (ICommand)GetValue(ShapeChangedCommandProperty); }
            set { SetValue(ShapeChangedCommandProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ShapeChangedCommand.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ShapeChangedCommandProperty =
            DependencyProperty.Register("ShapeChangedCommand", typeof(ICommand), typeof(MapTheme), new PropertyMetadata(null));

        /// <summary>
        /// 主题项改变
        /// </summary>
        public ICommand ThemeStyleChangedCommand
        {
            get { return (ICommand)GetValue(ThemeStyleChangedCommandProperty); }
            set { SetValue(ThemeStyleChangedCommandProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ThemeStyleChangedCommand.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ThemeStyleChangedCommandProperty =
            DependencyProperty.Register("ThemeStyleChangedCommand", typeof(ICommand), typeof(MapTheme), new PropertyMetadata(null));

        /// <summary>
        /// 是否可以更新属性
        /// </summary>
        public bool CanUpdateProperty
        {
            get { return (bool)GetValue(CanUpdatePropertyProperty); }
            set { SetValue(CanUpdatePropertyProperty, value); }
        }

        // Using a DependencyProperty as the backing store for CanUpdateProperty.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CanUpdatePropertyProperty =
            DependencyProperty.Register("CanUpdateProperty", typeof(bool), typeof(MapTheme), new PropertyMetadata(true));
        /// <summary>
        /// Supplied by the host; it receives DiagramStyleSource.LayoutTransformSelected after its
        /// type has been updated. When it is null, the layout change is applied locally but no edit
        /// is forwarded.
        /// </summary>
        public ICommand LayoutTransformEditCommand
        {
            get { return (ICommand)GetValue(LayoutTransformEditCommandProperty); }
            set { SetValue(LayoutTransformEditCommandProperty, value); }
        }

        // Using a DependencyProperty as the backing store for LayoutTransformEditCommand.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty LayoutTransformEditCommandProperty =
            DependencyProperty.Register("LayoutTransformEditCommand", typeof(ICommand), typeof(MapTheme), new PropertyMetadata(null));

        /// <summary>
        /// 布局类型
        /// </summary>
        public int LayoutType
        {
            // Defaults to 2 from the property metadata until a DiagramStyleSource is assigned or a
            // layout change command succeeds.
            get { return (int)GetValue(LayoutTypeProperty); }
            set { SetValue(LayoutTypeProperty, value); }
        }

        // Using a DependencyProperty as the backing store for LayoutType.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty LayoutTypeProperty =
            DependencyProperty.Register("LayoutType", typeof(int), typeof(MapTheme), new PropertyMetadata(2, new PropertyChangedCallback(LayoutTypeChanged)));

        /// <summary>
        /// The callback has an empty body, so assigning LayoutType triggers no further work in this
        /// control.
        /// </summary>
        private static void LayoutTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Receives the diagram style command parameter unchanged; the control does no parsing or
        /// conversion of it.
        /// </summary>
        public ICommand DiagramStyleEditedCommand
        {
            get { return (ICommand)GetValue(DiagramStyleEditedCommandProperty); }
            set { SetValue(DiagramStyleEditedCommandProperty, value); }
        }

        // Using a DependencyProperty as the backing store for DiagramStyleEditedCommand.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DiagramStyleEditedCommandProperty =
            DependencyProperty.Register("DiagramStyleEditedCommand", typeof(ICommand), typeof(MapTheme), new PropertyMetadata(null));

        /// <summary>
        /// The style being edited. While it is null, all three change commands ignore their input.
        /// </summary>
        public DiagramStyle DiagramStyleSource
        {
            get { return (DiagramStyle)GetValue(DiagramStyleSourceProperty); }
            set { SetValue(DiagramStyleSourceProperty, value); }
        }

        // Using a DependencyProperty as the backing store for DiagramStyleSource.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DiagramStyleSourceProperty =
            DependencyProperty.Register("DiagramStyleSource", typeof(DiagramStyle), typeof(MapTheme), new PropertyMetadata(null, new PropertyChangedCallback(DiagramStyleSourceChanged)));

        private static void DiagramStyleSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A non-MapTheme sender yields null, and the callback does nothing.
            var control = d as MapTheme;
            if (control != null)
            {
                // Clearing the source leaves LayoutType at its last value rather than resetting it
                // to the default.
                if (control.DiagramStyleSource == null) return;
                // The enum is stored as its integer value; for example, a layout type whose
                // underlying value is 3 sets LayoutType to 3.
                control.LayoutType = (int)control.DiagramStyleSource.LayoutTransformSelected.type;
            }
        }

        /// <summary>
        /// 主题样式列表
        /// </summary>
        public ObservableCollection<ThinkingMapStyleModel> ThemeStyleList
        {
            // The metadata default is one collection instance shared by every MapTheme, until
            // ThemeStyleLoad assigns each control its own collection.
            get { return (ObservableCollection<ThinkingMapStyleModel>)GetValue(ThemeStyleListProperty); }
            set { SetValue(ThemeStyleListProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ThemeStyleList.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ThemeStyleListProperty =
            DependencyProperty.Register("ThemeStyleList", typeof(ObservableCollection<ThinkingMapStyleModel>), typeof(MapTheme), new PropertyMetadata(new ObservableCollection<ThinkingMapStyleModel>()));

        /// <summary>
        /// 加载主题样式
        /// </summary>
        private void ThemeStyleLoad(object sender, Miverio.IA.Client.Navigation.MessageEventArgs args)
        {
            // The cache read and every dto-to-model conversion, including CreateImage, run on a
            // thread-pool thread, keeping that work off the UI thread.
            Task.Run(() =>
            {
                var styledtolist = ThinkingMapStyleCache.Instance.GetDefaultStyles(DataEnum.主题);
                var models = new List<ThinkingMapStyleModel>();
                foreach (var dto in styledtolist)
                {
                    // Hidden styles are skipped, so the list holds only the visible entries, in
                    // the order the cache returns them.
                    if (dto.IsHide)
                        continue;
                    var model = ThinkingMapStyleDtoToModel(dto);
                    models.Add(model);
                }
                // Dependency properties must be set on the UI thread, so the finished models are
                // handed over through the dispatcher at Background priority.
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    // A new collection is assigned rather than the existing one being cleared, so
                    // anything bound to ThemeStyleList receives the full replacement in a single
                    // property change.
                    ThemeStyleList = new ObservableCollection<ThinkingMapStyleModel>();
                    foreach (var style in models)
                    {
                        ThemeStyleList.Add(style);
                    }
                }));
            });
        }

        /// <summary>
        /// 主题dto转model
        /// </summary>
        private ThinkingMapStyleModel ThinkingMapStyleDtoToModel(ThinkingMapStyleDto dto)
        {
            // Scalar fields are copied one-to-one; StyleType is converted from the dto's value by
            // a direct cast to DataEnum.
            var model = new ThinkingMapStyleModel()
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
            //解析样式规则
            var styleContent = StyleRuleManager.Instance.GetStyleData(dto);
            // When no style data is parsed, the model keeps an empty Styles collection but still
            // gets an image.
            if (styleContent != null)
            {
                // Only the NodeStyles of the first-level node are used. First throws when no node
                // has level First; that exception ends the load inside the task, and
                // ThemeStyleList is then not replaced.
                foreach (var item in styleContent.StyleNodes.First(t => t.Level == NodeLevelEnum.First).NodeStyles)
                {
                    model.Styles.Add(item);
                }
            }
            // The image is built after Styles is filled, so the preview reflects the copied node
            // styles.
            model.CreateImage();
            return model;
        }

        /// <summary>
        /// 形状编辑后的命令
        /// </summary>
        public ICommand ShapeEditCommand
        {
            // Receives the original command parameter, not the parsed integer.
            get { return (ICommand)GetValue(ShapeEditCommandProperty); }
            set { SetValue(ShapeEditCommandProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ShapeEditCommand.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ShapeEditCommandProperty =
            DependencyProperty.Register("ShapeEditCommand", typeof(ICommand), typeof(MapTheme), new PropertyMetadata(null));

        /// <summary>
        /// 形状类型
        /// </summary>
        public int ShapeType
        {
            // Defaults to 0 and changes only when a shape change command succeeds.
            get { return (int)GetValue(ShapeTypeProperty); }
            set { SetValue(ShapeTypeProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ShapeType.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ShapeTypeProperty =
            DependencyProperty.Register("ShapeType", typeof(int), typeof(MapTheme), new PropertyMetadata(0));
        #endregion
        #region 布局结构

        /// <summary>
        /// 改变布局方式命令
        /// </summary>
        private void LayoutTransformChangeCommandExecute(object obj)
        {
            int layoutType;
            // The parameter is turned into text and parsed, so both "3" and a boxed 3 give 3;
            // non-numeric text is ignored, and a null parameter throws at ToString.
            if (DiagramStyleSource != null && CanUpdateProperty && !DiagramStyleSource.IsUndoSetting && IsLoaded && int.TryParse(obj.ToString(), out layoutType))
            {
                // Order matters: LayoutType is set first, then cast back into
                // LayoutTransformSelected.type, so the edit command receives an object that
                // already carries the new layout.
                LayoutType = layoutType;
                DiagramStyleSource.LayoutTransformSelected.type = (TreeLayoutType)LayoutType;
                LayoutTransformEditCommand?.Execute(DiagramStyleSource.LayoutTransformSelected);
                // The tracking message is published only after a successful layout change, with
                // fixed module, event and operation labels.
                Miverio.IA.Client.Navigation.MessageEventBus.Instance.Publish(Miverio.IA.Client.Windows.MessageTokens.ByryingPoint, null, new Miverio.IA.Client.Navigation.MessageEventArgs() { Argument = new Miverio.IA.Client.Common.HCommandTracking() { ModuleType = "样式面板", EventOpera = "布局结构", OperaType = "修改布局结构" } });
            }
        }
        #endregion

        #region 思维导图样式
        /// <summary>
        /// 改变样式项命令
        /// </summary>
        private void DiagramStyleChangedCommandExecute(object obj)
        {
            // Same gate as the layout command, but with no parsing: any parameter, including null,
            // is passed through unchanged.
            if (DiagramStyleSource != null && CanUpdateProperty && !DiagramStyleSource.IsUndoSetting && IsLoaded)
            {
                DiagramStyleEditedCommand?.Execute(obj);
            }
        }
        #endregion

        #region 形状命令
        /// <summary>
        /// 改变形状命令
        /// </summary>
        private void ShapeChangedCommandExecute(object obj)
        {
            int shaptType;
            // A parameter that does not parse as an integer is ignored, and ShapeType stays
            // unchanged.
            if (DiagramStyleSource != null && CanUpdateProperty && !DiagramStyleSource.IsUndoSetting && IsLoaded && int.TryParse(obj.ToString(), out shaptType))
            {
                // ShapeType is updated before the edit command runs, so a binding on ShapeType
                // reflects the new value while the edit is processed.
                ShapeType = shaptType;
                ShapeEditCommand?.Execute(obj);
            }
        }

        #endregion

        /// <summary>
        /// 选中主题
        /// </summary>
        private void ThemeStyleList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The handler assumes it is attached to a ListBox; any other sender makes listbox
            // null, and the next line throws.
            var listbox = sender as ListBox;
            if (listbox.SelectedItem != null)
            {
                ThemeStyleChangedCommand?.Execute(listbox.SelectedItem);
                // Clearing the selection raises SelectionChanged again with no selected item,
                // which the null check ignores; this also lets the same theme be picked again,
                // since each click then counts as a new selection.
                listbox.SelectedItem = null;
            }
        }
    }
}
