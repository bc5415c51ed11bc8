/*
 * Shows a list of DynamicBorder items for a PersonInfoModel source, one for each display item in
 * Styles["DisplayItem"] whose PropertyName matches a PersonInfoModel property. Setting
 * CustomSource or Styles rebuilds the list once both are non-null. Each border binds back to this
 * control's Styles entry by its Key. A left click reports the chosen item through
 * DynamicSelectCommand. A static handler on the message bus keeps a single ClickBorder that all
 * instances share, and setting IsSortChanged to true reorders the existing borders by Sort.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using System.Windows.Threading;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Windows;
using PersonInfoModel = RelationshipDepict.Diagram.Object.PersonInfoModel;

namespace RelationshipDepict.ThinkingMap
{
    public partial class CustomDisplayList : UserControl
    {
        /// <summary>
        /// Static flag shared by every instance; together with the lock on obj it registers the
        /// static handler with the bus once, however many lists are built.
        /// </summary>
        private static bool IsSubcribe = false;
        static object obj = new object();
        public CustomDisplayList()
        {
            this.InitializeComponent();
            // Subscribes after InitializeComponent; only the first constructed instance registers,
            // until UnSubscribe clears the flag.
            MessageSubcribe();
        }
        void MessageSubcribe()
        {
            if (!IsSubcribe)
            {
                lock (obj)
                {
                    // Second check inside the lock: two threads can both pass the outer check, and
                    // only the first to enter the lock registers the handler.
                    if (!IsSubcribe)
                    {
                        MessageEventBus.Instance.Subscribe(MessageTokens.DynamicSelectedEvent, new MessageEventHandler(DynamicSelectChangedAction));
                        IsSubcribe = true;
                    }
                }
            }
           
        }
        /// <summary>
        /// Clears the flag before unsubscribing, so the next constructed list registers the handler
        /// again.
        /// </summary>
        public static void UnSubscribe()
        {
            IsSubcribe = false;
            MessageEventBus.Instance.UnSubscribe(MessageTokens.DynamicSelectedEvent, new MessageEventHandler(DynamicSelectChangedAction));
        }

        /// <summary>
        /// Backing field for the one focused border across all CustomDisplayList instances, not one
        /// per list.
        /// </summary>
        static DynamicBorder _ClickBorder = null;
        public static DynamicBorder ClickBorder
        {
            get { return _ClickBorder; }
            set
            {
                // Switching to another border, or to null, turns off edit mode on the previous
                // one; assigning the same border again leaves its edit mode as it is.
                if (_ClickBorder != null && _ClickBorder != value)
                {
                    _ClickBorder.EditMode = false;
                }
                _ClickBorder = value;
            }
        }
        public ICommand DynamicSelectCommand
        {
            get { return (ICommand)GetValue(DynamicSelectCommandProperty); }
            set { SetValue(DynamicSelectCommandProperty, value); }
        }
        // Using a DependencyProperty as the backing store for DynamicSelectCommand.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DynamicSelectCommandProperty =
            DependencyProperty.Register("DynamicSelectCommand", typeof(ICommand), typeof(CustomDisplayList), new PropertyMetadata(null));
        /// <summary>
        /// Only the first border in the list is used; it becomes ClickBorder and gets focus only if
        /// its enclosing CustomDisplayList has IsNodeSelected true. In every other case ClickBorder
        /// is cleared.
        /// </summary>
        public static void DynamicSelectChangedAction(object sender, MessageEventArgs args)
        {
            var obs = sender as List<DynamicBorder>;
            if(obs!=null)
            {
                var bd = obs.First();
                var obj_this = bd.GetVisualParent<CustomDisplayList>();
                if(obj_this!=null&&obj_this.IsNodeSelected)
                {
                    ClickBorder = bd;
                    ClickBorder.BorderFocus();
                    return;
                }
            }
            ClickBorder = null;
        }

        public bool IsNodeSelected
        {
            get { return (bool)GetValue(IsNodeSelectedProperty); }
            set { SetValue(IsNodeSelectedProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsNodeSelected.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsNodeSelectedProperty =
            DependencyProperty.Register("IsNodeSelected", typeof(bool), typeof(CustomDisplayList), new PropertyMetadata(false, IsNodeSelectedChangedCallback));

        /// <summary>
        /// Runs on every change of IsNodeSelected; for a bool property NewValue is never null, so
        /// the outer check always passes.
        /// </summary>
        private static void IsNodeSelectedChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                var obj = d as CustomDisplayList;
                if (obj != null)
                {
                    // Only deselection does work: the command runs with null to clear the
                    // selection, and ClickBorder is dropped. Selecting does nothing here.
                    if (!obj.IsNodeSelected)
                    {
                        if (obj.DynamicSelectCommand != null)
                        {
                            obj.DynamicSelectCommand.Execute(null);
                        }
                        ClickBorder = null;
                    }
                  
                }
            }
        }


        #region 是否排序

        public bool IsSortChanged
        {
            get { return (bool)GetValue(IsSortChangedProperty); }
            set { SetValue(IsSortChangedProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsSortChanged.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsSortChangedProperty =
            DependencyProperty.Register("IsSortChanged", typeof(bool), typeof(CustomDisplayList), new PropertyMetadata(false, IsSortChangedCallback));
        /// <summary>
        /// Works as a one-shot trigger. Setting true reorders the borders already in lBox and then
        /// resets the flag to false, so the next true raises this callback again. No new borders
        /// are created.
        /// </summary>
        private static void IsSortChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as CustomDisplayList;
            if (obj != null)
            {
                if (obj.IsSortChanged)
                {
                    object owner;
                  
                    if (obj.Styles.TryGetValue("DisplayItem", out owner))
                    {
                        var displayItems = owner as List<CustomDisplayItem>;
                        if (displayItems != null)
                        {
                            if (obj.CustomSource is PersonInfoModel)
                            {
                                var items = displayItems.OrderBy(t => t.Sort);
                                var query = ModelPropertyUtil.GetModelPropertyInfo(typeof(PersonInfoModel));
                                // Takes a snapshot of the current borders before clearing, so they
                                // can be re-added in the new order.
                                List<DynamicBorder> lst_old = new List<DynamicBorder>();
                                foreach (var todo in obj.lBox.Items)
                                {
                                    lst_old.Add(todo as DynamicBorder);
                                }
                                obj.lBox.Items.Clear();
                                // Example: items A with Sort 2 and B with Sort 1 come back as B
                                // then A. A border whose Tag matches no item is left out, and an
                                // item with no border is skipped.
                                foreach (var sortItem in items)
                                {
                                    // Tag holds the item Key that ListBoxSetBinding assigned, so
                                    // the match is by exact string.
                                    var sortitem = lst_old.FirstOrDefault(t => t.Tag.ToString() == sortItem.Key);
                                    if (sortitem != null)
                                    {
                                        obj.lBox.Items.Add(sortitem);
                                    }
                                }
                            }
                        }
                    }
                    // Reset runs even when nothing was reordered, for example when DisplayItem is
                    // missing or the source is not a PersonInfoModel.
                    obj.IsSortChanged = false;
                }
            }
        }
        #endregion



        public ObservableDictionary<string, object> Styles
        {
            get { return (ObservableDictionary<string, object>)GetValue(StylesProperty); }
            set { SetValue(StylesProperty, value); }
        }

        public object CustomSource
        {
            get { return (object)GetValue(CustomSourceProperty); }
            set { SetValue(CustomSourceProperty, value); }
        }

        // Using a DependencyProperty as the backing store for CustomSource.  This enables animation, styling, binding, etc...
       
        public static readonly DependencyProperty CustomSourceProperty =
          DependencyProperty.Register("CustomSource", typeof(object), typeof(CustomDisplayList), new PropertyMetadata(null, CustomSourceChangedCallback));

        /// <summary>
        /// Paired with StylesChangedCallback: whichever of CustomSource and Styles is set second
        /// triggers the build. Setting either one to null is ignored, so the old items stay.
        /// </summary>
        private static void CustomSourceChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                var obj = d as CustomDisplayList;
                if (obj != null  && obj.Styles != null)
                {
                    obj.ListBoxSetBinding(obj.CustomSource, obj.Styles);
                }
            }
        }
 
       
        // Using a DependencyProperty as the backing store for Styles.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty StylesProperty =
            DependencyProperty.Register("Styles", typeof(ObservableDictionary<string, object>), typeof(CustomDisplayList),
                new PropertyMetadata(null, StylesChangedCallback));

        private static void StylesChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                var obj = d as CustomDisplayList;
                if (obj != null && obj.CustomSource != null)
                {
                    obj.ListBoxSetBinding(obj.CustomSource, obj.Styles);
                }
            }
        }
        /// <summary>
        /// Rebuilds lBox from scratch, ordered by Sort. It does nothing when the source or Styles
        /// is null, or when Styles has no List&lt;CustomDisplayItem&gt; under "DisplayItem".
        /// </summary>
        void ListBoxSetBinding(object source, ObservableDictionary<string, object> Styles)
        {
            List<CustomDisplayItem> DisplayItems;
            if (source == null)
            {
                return;
            }
            if (Styles == null)
            {
                return;
            }
            object owner;
            
            if (Styles.TryGetValue("DisplayItem", out owner))
            {
                DisplayItems = owner as List<CustomDisplayItem>;
                if (DisplayItems != null)
                {
                    // The closure captures this call's source and DisplayItems, so a deferred run
                    // uses the values from the time of the call, not the ones present when it
                    // runs.
                    Action setAction = () =>
                    {
                        // Checked when the action runs, not when it is queued, so a rebuild queued
                        // just before disposal is skipped.
                        if (DiagramMainViewModel.IsDisposing)
                        {
                            return;
                        }
                        // OrderBy is stable: items with equal Sort keep their order from the list.
                        var items = DisplayItems.OrderBy(t => t.Sort);
                        // Cleared before the type check, so a source that is not a PersonInfoModel
                        // leaves the list empty.
                        this.lBox.Items.Clear();
                        if (source is PersonInfoModel)
                        {
                            var query = ModelPropertyUtil.GetModelPropertyInfo(typeof(PersonInfoModel));
                            foreach (var todo in items)
                            {
                                var item = todo;
                                DynamicBorder bd = new DynamicBorder();
                                // Bindings are set before the property check; a border whose
                                // PropertyName matches nothing is simply never added.
                                SetBorderStyle(bd, item);
                                // Example: an item with PropertyName "Name" is shown only if
                                // PersonInfoModel has a property named exactly "Name".
                                var pro = query.FirstOrDefault(t=>t.Name==item.PropertyName);
                                if(pro!=null)
                                {
                                    // Tag keeps the item Key; IsSortChangedCallback and
                                    // Bd_MouseLeftButtonDown find the item again through it.
                                    bd.Tag = item.Key;
                                    bd.MouseLeftButtonDown += Bd_MouseLeftButtonDown;
                                    this.lBox.Items.Add(bd);
                                }
                                
                            }
                        }
                    };
                    // Queued at Input priority instead of run at once. Several quick changes each
                    // queue a rebuild, and because every rebuild clears first, the last one
                    // decides the final content.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Input, setAction);
                }
            }
        }

        /// <summary>
        /// Clicks are ignored unless IsNodeSelected is true. The command gets a one-item list
        /// holding the item whose Key equals the border's Tag. That item is null if no Key matches,
        /// and the command gets null itself when Styles or its DisplayItem list is missing.
        /// </summary>
        private void Bd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.IsNodeSelected)
            {
            
                var bd = sender as DynamicBorder;
                object owner;
                
                if (Styles != null && Styles.TryGetValue("DisplayItem", out owner))
                {
                    var items = owner as List<CustomDisplayItem>;
                    if (items != null)
                    {
                        // Tag was set to item.Key in ListBoxSetBinding.
                        var key = bd.Tag.ToString();
                       
                        var cur = items.FirstOrDefault(t => t.Key == key);
                        if (DynamicSelectCommand != null)
                        {
                            DynamicSelectCommand.Execute(new List<CustomDisplayItem>() { cur });
                        }

                    }
                    else
                    {
                        if (DynamicSelectCommand != null)
                        {
                            DynamicSelectCommand.Execute(null);
                        }
                    }
                 
                }
                else
                {
                    if (DynamicSelectCommand != null)
                    {
                        DynamicSelectCommand.Execute(null);
                    }
                }
                // On a double click the command has already run for this second click before the
                // border enters edit mode.
                if (e.ClickCount == 2)
                {
                    bd.EditMode = true;
                }
            }
        }

        /// <summary>
        /// Binds the border to the nearest ancestor CustomDisplayList (AncestorLevel 1). Its
        /// Visibility follows Styles[Key].IsChecked, and it also gets the whole Styles, its own
        /// Styles[Key] entry and CustomSource. Example: Key "Age" gives the path
        /// Styles[Age].IsChecked. The bindings resolve only once the border sits inside the list's
        /// visual tree.
        /// </summary>
        void SetBorderStyle(DynamicBorder bd,CustomDisplayItem displayItemControl)
        {
            var binding = new Binding("Styles[" + displayItemControl.Key + "].IsChecked")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(CustomDisplayList), 1),
                Converter = new Miverio.IA.Client.Controls.Converter.BoolToVisibilityConverter()
            };
            bd.SetBinding(UserControl.VisibilityProperty, binding);
            binding = new Binding("Styles")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(CustomDisplayList), 1),
            };
            bd.SetBinding(DynamicBorder.StylesProperty, binding);
            binding = new Binding("Styles[" + displayItemControl.Key + "]")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(CustomDisplayList), 1),
            };
            bd.SetBinding(DynamicBorder.CustomStyleProperty, binding);
            binding = new Binding("CustomSource")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(CustomDisplayList), 1),
            };
            bd.SetBinding(DynamicBorder.CustomSourceProperty, binding);
           
        }
        /// <summary>
        /// Sets a fixed margin, no wrapping and ellipsis trimming, then binds each text property to
        /// the matching Custom* field of Styles[Key] on the nearest ancestor CustomDisplayList.
        /// </summary>
        void SetTextBlockStyle(TextBlock tb, CustomDisplayItem displayItemControl)
        {
         
            tb.Margin = new Thickness(0, 5, 0, 5);
            tb.VerticalAlignment = VerticalAlignment.Center;
            tb.TextWrapping = TextWrapping.NoWrap;
            tb.TextTrimming = TextTrimming.CharacterEllipsis;

            #region 下划线
            var binding = new Binding("Styles[" + displayItemControl.Key + "].CustomTextDecoration")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(CustomDisplayList), 1),
                Converter = new BoolToUnderlineConverter()
            };
            tb.SetBinding(TextBlock.TextDecorationsProperty, binding);
            #endregion

            #region 字体样式
            binding = new Binding("Styles[" + displayItemControl.Key + "].CustomFontStyle")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(CustomDisplayList), 1)
            };
            tb.SetBinding(TextBlock.FontStyleProperty, binding);
            #endregion

            #region 文本对齐
            binding = new Binding("Styles[" + displayItemControl.Key + "].CustomTextHorizontalAlignment")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(CustomDisplayList), 1)
            };
            tb.SetBinding(TextBlock.HorizontalAlignmentProperty, binding);
            #endregion

            // Visibility follows IsChecked, the same as on the border, so an unchecked item's text
            // is hidden as well.
            binding = new Binding("Styles[" + displayItemControl.Key + "].IsChecked")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(CustomDisplayList), 1),
                Converter = new Miverio.IA.Client.Controls.Converter.BoolToVisibilityConverter()
            };
            tb.SetBinding(TextBlock.VisibilityProperty, binding);
            #region 背景
            binding = new Binding("Styles[" + displayItemControl.Key + "].CustomBackground")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(CustomDisplayList), 1)
            };
            tb.SetBinding(TextBlock.BackgroundProperty, binding);
            #endregion

            #region 字体颜色
            binding = new Binding("Styles[" + displayItemControl.Key + "].CustomForeground")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(CustomDisplayList), 1)
            };
            tb.SetBinding(TextBlock.ForegroundProperty, binding);
            #endregion

            #region 字体家族
            binding = new Binding("Styles[" + displayItemControl.Key + "].CustomFontFamily")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(CustomDisplayList), 1)

            };
            tb.SetBinding(TextBlock.FontFamilyProperty, binding);
            #endregion

            #region 字体大小
            // Font size comes from Styles[Key].CustomFontSize with no converter, so that value
            // must already convert to a double through the binding's default conversion.
            var fontSize = new Binding("Styles[" + displayItemControl.Key + "].CustomFontSize")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(CustomDisplayList), 1)
            };
            tb.SetBinding(TextBlock.FontSizeProperty, fontSize);
            #endregion

            #region 字体粗细
            // Font weight is bound only when the item passed in has a non-empty CustomFontWeight;
            // otherwise the TextBlock keeps its inherited weight.
            if (!string.IsNullOrEmpty(displayItemControl.CustomFontWeight))
            {
                binding = new Binding("Styles[" + displayItemControl.Key + "].CustomFontWeight")
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(CustomDisplayList), 1)
                };
                tb.SetBinding(TextBlock.FontWeightProperty, binding);
            }
            #endregion

        }

        /// <summary>
        /// Marks DragLeave as handled without calling the base method, so handlers further along
        /// the route that skip handled events do not see it.
        /// </summary>
        protected override void OnDragLeave(DragEventArgs e)
        {
            e.Handled = true;
        }

    }
}
