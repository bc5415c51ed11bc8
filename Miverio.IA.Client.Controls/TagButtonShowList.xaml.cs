/*
 * User control that shows a row of tag chips from a bound TagsModel and asks its view model to
 * load those tags. Once both TagValue and InitCommand are set, in either order, InitCommand runs
 * with the tag value. A view model that answers by assigning a new TagsModel to TagsObject
 * triggers TagsChanged, which fills the Items element. ShowCount caps the chips and adds one
 * overflow chip when tags remain; 0 shows the whole collection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// TagButtonShowList.xaml 的交互逻辑
    /// </summary>
    public partial class TagButtonShowList : UserControl
    {
        public TagButtonShowList()
        {
            InitializeComponent();
        }

        public HorizontalAlignment TagHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(TagHorizontalAlignmentProperty); }
            set { SetValue(TagHorizontalAlignmentProperty, value); }
        }

        /// <summary>
        /// 初始化Tag 依赖属性
        /// 必须先执行该命令 然后通过数据模型中标签初始化属性 设置Tag内容
        /// Tag数据改变不会随着命令执行改变
        /// </summary>
        public ICommand InitCommand
        {
            get { return (ICommand)GetValue(InitCommandProperty); }
            set { SetValue(InitCommandProperty, value); }
        }

        /// <summary>
        /// Tag绑定属性
        /// 使用该属性设置 必须初始化为空对象
        /// </summary>
        public object TagsObject
        {
            get { return GetValue(TagsObjectProperty); }
            set { SetValue(TagsObjectProperty, value); }
        }

        /// <summary>
        /// 执行InitCommand 传递的唯一值
        /// </summary>
        public string TagValue
        {
            get { return (string)GetValue(TagValueProperty); }
            set { SetValue(TagValueProperty, value); }
        }

        /// <summary>
        /// 展示标签个数
        /// </summary>
        public int ShowCount
        {
            get { return (int)GetValue(ShowCountProperty); }
            set { SetValue(ShowCountProperty, value); }
        }

        public static readonly DependencyProperty TagHorizontalAlignmentProperty =
           DependencyProperty.Register("TagHorizontalAlignment", typeof(HorizontalAlignment), typeof(TagButtonShowList), new PropertyMetadata(HorizontalAlignment.Center));

        public static readonly DependencyProperty InitCommandProperty =
           DependencyProperty.Register("InitCommand", typeof(ICommand), typeof(TagButtonShowList), new PropertyMetadata(null, InitCommandChanged));

        /// <summary>
        /// The default is a single plain object shared by every instance. Because it is not a
        /// TagsModel, nothing renders until a TagsModel is bound, and only a new TagsModel instance
        /// refreshes the display.
        /// </summary>
        public static readonly DependencyProperty TagsObjectProperty =
            DependencyProperty.Register("TagsObject", typeof(object), typeof(TagButtonShowList), new PropertyMetadata(new object(), TagsChanged));

        public static readonly DependencyProperty TagValueProperty =
           DependencyProperty.Register("TagValue", typeof(string), typeof(TagButtonShowList), new PropertyMetadata(null, TagValueChanged));

        /// <summary>
        /// A value of 0 means no limit; a positive value caps the visible chips.
        /// </summary>
        public static readonly DependencyProperty ShowCountProperty =
           DependencyProperty.Register("ShowCount", typeof(int), typeof(TagButtonShowList), new PropertyMetadata(0, ShowCountChanged));

        private static void InitCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TagButtonShowList commandArea = d as TagButtonShowList;
            // The command runs here only when TagValue is already non-empty; if the command
            // arrives first, TagValueChanged runs it later instead.
            if (e.NewValue != null && commandArea != null && !string.IsNullOrEmpty(commandArea.TagValue) && commandArea.InitCommand != null)
            {
                commandArea.InitCommand.Execute(commandArea.TagValue);
            }
        }

        private static void TagValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Unlike InitCommandChanged, this passes the new value with no empty check, so a null
            // or empty value is also sent to the command.
            if (e.NewValue != e.OldValue)
            {
                TagButtonShowList commandArea = d as TagButtonShowList;
                if (commandArea.InitCommand != null)
                {
                    commandArea.InitCommand.Execute(e.NewValue);
                }
            }
        }

        private static void ShowCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != e.OldValue)
            {
                TagButtonShowList commandArea = d as TagButtonShowList;
                // Recomputes the visible chips from the current TagsObject when the limit changes;
                // a value that is not a TagsModel, such as the default object, leaves the list
                // untouched.
                if (commandArea.TagsObject == null)
                {
                    return;
                }
                TagsModel customTags = commandArea.TagsObject as TagsModel;
                if (customTags != null)
                {
                    if (commandArea.ShowCount != 0)
                    {
                        // Take copies at most ShowCount tags into a new collection, so later edits
                        // to the source Tags do not show until the list is rebuilt.
                        ObservableCollection<CustomTagModel> datas = new ObservableCollection<CustomTagModel>(customTags.Tags.Take(commandArea.ShowCount));
                        if (customTags.Tags.Count > datas.Count)
                        {
                            // Here the overflow chip is always titled "...": 5 tags with ShowCount
                            // 3 show three chips plus "...". TagsChanged instead lists the hidden
                            // titles.
                            datas.Add(new CustomTagModel() { Id = "", Color = CustomTagCommon.BackgroundColor, Foreground = CustomTagCommon.ForegroundColor, Title = "..." });
                        }
                        commandArea.Items.ItemsSource = datas;
                    }
                    else
                    {
                        // With no limit the source collection itself is bound, so adds and removes
                        // in it appear directly.
                        commandArea.Items.ItemsSource = customTags.Tags;
                    }
                }
            }
        }

        private static void TagsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != e.OldValue)
            {
                TagsModel customTags = e.NewValue as TagsModel;
                if (customTags != null)
                {
                    TagButtonShowList commandArea = d as TagButtonShowList;
                    // A TagsModel with null Tags is ignored, leaving the previous chips on screen.
                    if (customTags.Tags == null)
                    {
                        return;
                    }

                    if (commandArea.ShowCount != 0)
                    {
                        ObservableCollection<CustomTagModel> customTagModels = customTags.Tags;
                        ObservableCollection<CustomTagModel> datas = new ObservableCollection<CustomTagModel>(customTags.Tags.Take(commandArea.ShowCount));
                        string extraTag = "...";
                        if (customTagModels.Count > datas.Count)
                        {
                            // Collects the titles beyond the limit, joined with a full-width
                            // comma: tags A, B, C, D with ShowCount 2 show A, B and a chip reading
                            // "C，D".
                            extraTag = string.Join("，", customTagModels.Where((t, i) => i >= datas.Count).Select(t => t.Title));
                            // The overflow chip has an empty Id and the CustomTagCommon default
                            // colors.
                            datas.Add(new CustomTagModel() { Id = "", Color = CustomTagCommon.BackgroundColor, Foreground = CustomTagCommon.ForegroundColor, Title = extraTag });
                        }
                        commandArea.Items.ItemsSource = datas;
                    }
                    else
                    {
                        commandArea.Items.ItemsSource = customTags.Tags;
                    }
                }
            }
        }
    }
}
