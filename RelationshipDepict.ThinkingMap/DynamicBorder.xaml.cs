/*
 * Shows one property of a bound model as styled text inside a border, and lets the user edit that
 * text in place. Three dependency properties drive the display: CustomSource holds the model,
 * CustomStyle picks the property and a style key, and Styles maps keys to style entries. Once
 * source and style are both set, the inner text block is bound to the chosen property, and its
 * font, colours, alignment and visibility are bound to the matching Styles entry. Setting EditMode
 * swaps the text block for a text box filled by reflection. Leaving edit mode publishes any
 * changed text on MessageEventBus and asks the enclosing OrgChartDiagram to lay out again.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using RelationshipDepict.ThinkingMap.Converters;
using Telerik.Windows.Controls;
using ElementModel = RelationshipDepict.Diagram.Object.ElementModel;
using PersonInfoModel = RelationshipDepict.Diagram.Object.PersonInfoModel;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 动态仿VISIO自动换行标签
    /// </summary>
    public partial class DynamicBorder : Border
    {

        /// <summary>
        /// 个性化展示字段 依赖属性
        /// </summary>
        public static readonly DependencyProperty CustomStyleProperty =
           DependencyProperty.Register("CustomStyle", typeof(Object), typeof(DynamicBorder), new PropertyMetadata(null, CustomStyleChangedCallback));
        /// <summary>
        /// Expected to hold a CustomDisplayItem; any other value is ignored by ListBoxSetBinding
        /// and StartEditFunc.
        /// </summary>
        public object CustomStyle
        {
            get => GetValue(CustomStyleProperty);
            set => SetValue(CustomStyleProperty, value);
        }

        /// <summary>
        /// 字典数据集 依赖属性
        /// </summary>
        public static readonly DependencyProperty StylesProperty =
           DependencyProperty.Register("Styles", typeof(ObservableDictionary<string, Object>), typeof(DynamicBorder), new PropertyMetadata(null, StylesChangedCallback));
        /// <summary>
        /// Entries are addressed by CustomDisplayItem.Key through indexer binding paths, so an
        /// entry added under that key later is picked up by the existing bindings.
        /// </summary>
        public ObservableDictionary<string, Object> Styles
        {
            get => (ObservableDictionary<string, Object>)GetValue(StylesProperty);
            set => SetValue(StylesProperty, value);
        }

        /// <summary>
        /// 属性列表 依赖属性
        /// </summary>
        public static readonly DependencyProperty CustomSourceProperty =
           DependencyProperty.Register("CustomSource", typeof(object), typeof(DynamicBorder), new PropertyMetadata(null, CustomSourceChangedCallback));
        /// <summary>
        /// Read both through the text block's binding and by reflection when editing starts; only a
        /// PersonInfoModel gets a display binding.
        /// </summary>
        public object CustomSource
        {
            get => GetValue(CustomSourceProperty);
            set => SetValue(CustomSourceProperty, value);
        }


        public DynamicBorder()
        {
            // The commands are plain properties with no change notification, so they are created
            // before InitializeComponent and are not replaced afterwards.
            EnterCommand = new DelegateCommand(EnterCommandExecute);
            ShiftEnterCommand = new DelegateCommand(ShiftenterCommandExecute);

            InitializeComponent();

        }
        private static void CustomStyleChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Setting any of the three properties to null returns early, so bindings made earlier
            // stay in place.
            if (e.NewValue == null) return;
            if (d is DynamicBorder dynamic)
            {
                // Whichever of CustomSource and CustomStyle is set last, and non-null, creates the
                // bindings; setting them in either order gives the same result.
                if (dynamic.CustomSource != null)
                {
                    dynamic.ListBoxSetBinding(dynamic.CustomSource, dynamic.CustomStyle);
                }
            }
        }
        private static void StylesChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null) return;
            if (d is DynamicBorder dynamic)
            {
                // Only CustomSource is checked here; ListBoxSetBinding itself returns when
                // CustomStyle is still null.
                if (dynamic.CustomSource != null)
                {
                    dynamic.ListBoxSetBinding(dynamic.CustomSource, dynamic.CustomStyle);
                }
            }
        }
        private static void CustomSourceChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null) return;
            if (d is DynamicBorder dynamic)
            {
                if (dynamic.CustomStyle != null)
                {
                    dynamic.ListBoxSetBinding(dynamic.CustomSource, dynamic.CustomStyle);
                }
            }
        }

        #region Method
        /// <summary>
        /// 文本赋值绑定个性化display数据
        /// </summary>
        /// <param name="source"></param>
        /// <param name="style"></param>
        private void ListBoxSetBinding(object source, object style)
        {
            // Reads CustomStyle directly rather than the style argument, so the current property
            // value always decides the binding.
            if (source == null) return;
            if (CustomStyle == null) return;

            var customDisplayItem = CustomStyle;

            if (customDisplayItem is CustomDisplayItem DisplayItem)
            {
                if (source is PersonInfoModel)
                {
                    // Matches DisplayItem.PropertyName against the reflected properties of
                    // PersonInfoModel; an unknown name leaves the text block unbound and unstyled.
                    var item = ModelPropertyUtil.GetModelPropertyInfo(typeof(PersonInfoModel)).FirstOrDefault(t => t.Name == DisplayItem.PropertyName);
                    if (item != null)
                    {
                        // The path goes through the nearest DynamicBorder ancestor's CustomSource
                        // instead of a fixed source, so assigning a new model of the same type
                        // updates the text. For example, PropertyName "Name" gives the path
                        // "CustomSource.Name".
                        Binding binding = new Binding($"CustomSource.{item.Name}")
                        {
                            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DynamicBorder), 1)
                        };
                        dynamicTB.SetBinding(TextBlock.TextProperty, binding);

                        // 设置自定义样式
                        SetTextBlockStyle(dynamicTB, DisplayItem);
                    }
                   
                }
            }
        }

        /// <summary>
        /// 个性化样式绑定
        /// </summary>
        /// <param name="tb"></param>
        private void SetTextBlockStyle(TextBlock tb, CustomDisplayItem displayItemControl)
        {
            // 绑定是否下划线
            Binding bindingdecoration = new Binding($"Styles[{displayItemControl.Key}].CustomTextDecoration")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DynamicBorder), 1),
                Converter = new BoolToUnderlineConverter(),
            };
            // Each style path indexes Styles by the item's Key; for a key "Name" the underline
            // binding reads Styles[Name].CustomTextDecoration, and the converter turns that value
            // into TextDecorations.
            tb.SetBinding(TextBlock.TextDecorationsProperty, bindingdecoration);
            // 绑定字体是否斜体
            Binding bindingFontStyle = new Binding($"Styles[{displayItemControl.Key}].CustomFontStyle")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DynamicBorder), 1),
            };
            tb.SetBinding(TextBlock.FontStyleProperty, bindingFontStyle);
            //绑定单行左中右
            Binding bindingTextHorizontalAlignment = new Binding($"Styles[{displayItemControl.Key}].CustomTextHorizontalAlignment")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DynamicBorder), 1),
            };
            tb.SetBinding(TextBlock.HorizontalAlignmentProperty, bindingTextHorizontalAlignment);

            Binding bindingIsChecked = new Binding($"Styles[{displayItemControl.Key}].IsChecked")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DynamicBorder), 1),
                Converter = new Miverio.IA.Client.Controls.Converter.BoolToVisibilityConverter(),
            };
            // When the entry's IsChecked value is converted to a collapsed or hidden visibility,
            // the field disappears while its binding remains.
            tb.SetBinding(TextBlock.VisibilityProperty, bindingIsChecked);

            // 绑定字体背景
            Binding bindingBackground = new Binding($"Styles[{displayItemControl.Key}].CustomBackground")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DynamicBorder), 1),
                Converter = new ColorToBrushConverter()
            };
            // The background and the foreground both store a colour in the entry, and
            // ColorToBrushConverter turns it into a brush.
            tb.SetBinding(TextBlock.BackgroundProperty, bindingBackground);
            // 绑定字体颜色
            Binding bindingForeground = new Binding($"Styles[{displayItemControl.Key}].CustomForeground")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DynamicBorder), 1),
                Converter = new ColorToBrushConverter()
            };
            tb.SetBinding(TextBlock.ForegroundProperty, bindingForeground);
            // 绑定字体
            Binding bindingFontFamily = new Binding($"Styles[{displayItemControl.Key}].CustomFontFamily")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DynamicBorder), 1),
            };
            tb.SetBinding(TextBlock.FontFamilyProperty, bindingFontFamily);
            // 绑定字体大小
            Binding bindingFontSize = new Binding($"Styles[{displayItemControl.Key}].CustomFontSize")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DynamicBorder), 1),
            };
            tb.SetBinding(TextBlock.FontSizeProperty, bindingFontSize);
            // 绑定字体粗细
            if (!string.IsNullOrEmpty(displayItemControl.CustomFontWeight))
            {
                Binding bindingFontWeight = new Binding($"Styles[{displayItemControl.Key}].CustomFontWeight")
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DynamicBorder), 1)
                };
                tb.SetBinding(TextBlock.FontWeightProperty, bindingFontWeight);
            }
        }
        #endregion

        #region Edit Mode
        private bool _EditMode;
        /// <summary>
        /// Edit state for the border; the setter drives the whole start and end of editing.
        /// </summary>
        public bool EditMode
        {
            get { return _EditMode; }
            set
            {
                // EndEditFunc runs only on a true to false transition, and before the field
                // changes. Setting true again while already editing reruns StartEditFunc and
                // reloads the text from the model.
                if (_EditMode != value && value == false)
                {
                    EndEditFunc();
                }

                _EditMode = value;
                var diagramView = VisualTreeHelperEx.FindVisualParent<OrgChartDiagram>(this);
                if (diagramView != null)
                {
                    // The enclosing diagram, when there is one, is told the edit state and which
                    // text box is active.
                    diagramView.IsEdit = _EditMode;
                    diagramView.CurrentTextBox = dynamicTBox;

                }
                if (_EditMode)
                {
                    StartEditFunc();
                    BorderEdit();
                }
                else
                {
                    BorderLostFocus();

                    // SetLayout is dispatched at SystemIdle, the lowest active dispatcher
                    // priority, so pending higher-priority work is processed before the diagram
                    // lays out again.
                    Dispatcher.Invoke(() =>
                    {
                        diagramView?.SetLayout(null, false);
                    }, System.Windows.Threading.DispatcherPriority.SystemIdle);

                }
            }
        }

        /// <summary>
        /// Set by StartEditFunc and read by EndEditFunc and UpdateValue, so editing has to start
        /// before it can end with a saved value.
        /// </summary>
        public ModelDynanmic ModelDynamic { get; set; }
        /// <summary>
        /// 开始编辑模式
        /// </summary>
        public void StartEditFunc()
        {
            dynamicTB.Visibility = Visibility.Collapsed;
            dynamicTBox.Visibility = Visibility.Visible;
            var customDisplayItem = this.CustomStyle;

            if (customDisplayItem is CustomDisplayItem DisplayItem)
            {
                try
                {
                    // Finds the model description whose ModelPropertyKey equals the display item's
                    // Key. Any exception from this lookup, the reflection or ToString below goes
                    // to ExceptionHelper.CatchAndLog, and the text box stays visible.
                    ModelDynamic = ModelDynamicUtil.GetModelDynanmicList().FirstOrDefault(t => t.ModelPropertyKey == DisplayItem.Key);

                    // The reflected property list is kept in a field because UpdateValue later
                    // searches it for the property to set.
                    propertyInfos = ModelPropertyUtil.GetModelPropertyInfo(ModelDynamic.ModelType);
                    var item = propertyInfos.FirstOrDefault(t => t.Name == ModelDynamic.GetModelProperty);
                    if (item != null)
                    {
                        // The current value is kept in _OldEditText so that ending the edit can
                        // tell whether anything changed.
                        dynamicTBox.Text = item.GetValue(this.CustomSource).ToString();
                        _OldEditText = dynamicTBox.Text;
                        // Maps the display item's horizontal alignment onto the text box so the
                        // edited text lines up like the displayed text. Stretch falls to the
                        // default branch and leaves the alignment unchanged.
                        switch (DisplayItem.CustomTextHorizontalAlignment)
                        {
                            case HorizontalAlignment.Center:
                                dynamicTBox.TextAlignment = TextAlignment.Center;
                                break;
                            case HorizontalAlignment.Left:
                                dynamicTBox.TextAlignment = TextAlignment.Left;
                                break;
                            case HorizontalAlignment.Right:
                                dynamicTBox.TextAlignment = TextAlignment.Right;
                                break;
                            default:
                                break;
                        }
                        // Selecting everything lets typing replace the old value at once.
                        dynamicTBox.SelectAll();
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex);
                }

            }
        }

        private List<PropertyInfo> propertyInfos;

        private string _OldEditText = "";
        /// <summary>
        /// 结束编辑模式
        /// </summary>
        public void EndEditFunc()
        {
            // Nothing is published when the text is unchanged or no model description was found.
            // Either way, the display is restored.
            if (_OldEditText != dynamicTBox.Text && ModelDynamic != null)
            {
                UpdateValue(dynamicTBox.Text);
            }
            dynamicTB.Visibility = Visibility.Visible;
            dynamicTBox.Visibility = Visibility.Collapsed;
            // Clearing the text leaves nothing behind for the next StartEditFunc.
            dynamicTBox.Text = string.Empty;
        }
        private void UpdateValue(string newValue)
        {
            // Searches the list built in StartEditFunc for the property named by SetModelProperty;
            // if none matches, item is null and is still sent.
            var item = propertyInfos.FirstOrDefault(t => t.Name == ModelDynamic.SetModelProperty);

            MessageEventArgs message = new MessageEventArgs();
            // Subscribers to ModelDataChangeEvent get the model description, the target property
            // and the new text in this order, and CustomSource as the sender.
            object[] tokens = new object[] { ModelDynamic, item, newValue };
            message.Argument = tokens;
            MessageEventBus.Instance.Publish(MessageTokens.ModelDataChangeEvent, this.CustomSource, message);
        }
        private List<ElementModel> GetNewElement(string editValue)
        {
            var result = new List<ElementModel>();
            if (!ModelDynamic.IsMultiple)
            {
                return result;
            }
            var eTypeModel = ElementTypeUtil.GetPersonElementTypeList().First(t => t.Meaning == ModelDynamic.ModelElementTypeEnum.ToString());
            if (string.IsNullOrEmpty(editValue) && ModelDynamic.IsMust)
            {
                result.Add(new ElementModel()
                {
                    ETypeID = eTypeModel.Id,
                    EType = eTypeModel.Meaning,
                    EName = eTypeModel.Name,
                    EValue = ModelDynamic.DefaultValue,
                    IsArchives = eTypeModel.IsArchives

                });
                return result;
            }
            var eValues = editValue.Split(new char[] { ';', '；' });
            foreach (var item in eValues)
            {
                result.Add(new ElementModel()
                {
                    ETypeID = eTypeModel.Id,
                    EType = eTypeModel.Meaning,
                    EName = eTypeModel.Name,
                    EValue = item,
                    IsArchives = eTypeModel.IsArchives
                });
            }
            return result;

        }

        private double _TestWidth;
        public double TestWidth
        {
            get { return _TestWidth; }
            set { _TestWidth = value; }
        }

        public void BorderEdit()
        {
            // Editing shows a light grey background; BorderLostFocus resets it to transparent when
            // editing ends.
            Color originalColor = (Color)ColorConverter.ConvertFromString("#dedede");
            Background = new SolidColorBrush(originalColor);

        }
        public void BorderFocus()
        {
            Color originalColor = (Color)ColorConverter.ConvertFromString("#dedede");
            Background = new SolidColorBrush(originalColor);
        }

        public void BorderLostFocus()
        {
            // Both brushes become transparent, so nothing of the edit styling remains.
            this.Background = Brushes.Transparent;
            this.BorderBrush = Brushes.Transparent;
        }

        private DrawingBrush GetBrush()
        {
            DrawingBrush drawingBrush = new DrawingBrush();
            GeometryDrawing geometryDrawing = new GeometryDrawing();

            Pen pen = new Pen(new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0078d7")), 1);
            pen.DashStyle = new DashStyle(new List<double>() { 2d, 2d }, 0);
            geometryDrawing.Pen = pen;

            RectangleGeometry rectGeometry = new RectangleGeometry(new Rect(0, 0, this.ActualWidth, this.ActualHeight), 3, 3);
            geometryDrawing.Geometry = rectGeometry;
            drawingBrush.Drawing = geometryDrawing;
            return drawingBrush;
        }
        #endregion

        #region Eidt Properties
        public ICommand EnterCommand { get; set; }

        public ICommand ShiftEnterCommand { get; set; }

        private void EnterCommandExecute(object obj)
        {
            // Enter ends editing through the EditMode setter, which saves changes and triggers the
            // relayout.
            EditMode = false;
        }
        /// <summary>
        /// Inserts a line break instead of ending the edit. The caret is set again because
        /// assigning Text moves it.
        /// </summary>
        private void ShiftenterCommandExecute(object obj)
        {
            if (dynamicTBox.IsVisible)
            {
                var currentIndex = dynamicTBox.SelectionStart;
                // With text "abc" and the caret at 2, the result is "ab\nc" with the caret at 3.
                // Any selected text is kept, not replaced.
                if (dynamicTBox.SelectionStart > 0)
                {
                    dynamicTBox.Text = dynamicTBox.Text.Insert(dynamicTBox.SelectionStart, "\n");
                    dynamicTBox.SelectionStart = currentIndex + 1;
                }
                else
                {
                    // With the caret at 0, the break is appended at the end rather than at the
                    // start: "abc" becomes "abc\n" with the caret at 4.
                    dynamicTBox.Text = dynamicTBox.Text + "\n";
                    dynamicTBox.SelectionStart = dynamicTBox.Text.Length;
                }
            }
        }

        #endregion

        private void dynamicTBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        private void dynamicTBox_KeyUp(object sender, KeyEventArgs e)
        {
            // KeyUp bubbles, so marking Space as handled stops enclosing elements from reacting to
            // its release while typing. The key press itself is not affected.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }
    }
}
