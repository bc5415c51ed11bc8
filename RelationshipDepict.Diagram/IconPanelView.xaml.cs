/*
 * Shows a selectable grid of SVG icons that are loaded once from the data cache. The static
 * constructor deserializes the cached classification list and icon list into a dictionary keyed by
 * icon key, and every instance shares that dictionary. Each instance filters it into IconModellist
 * in one of two ways: setting Classify picks the icons named in that classification's sequence,
 * and setting ObjectType picks the icons of that type. Each rebuild replaces IconModellist and
 * fetches its default collection view into cv, where grouping and sorting are added for the "全部"
 * classification. Clicking an icon runs SelectedIconChanged and records the icon's key in
 * SelectedItem.
 */
using Miverio.IA.Client.Cache;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Dto;
using RelationshipDepict.Diagram.Object;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Collections.ObjectModel;
using SharpVectors.Converters;
using Miverio.IA.Client.Controls;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// IconPanelView.xaml 的交互逻辑
    /// </summary>
    public partial class IconPanelView : UserControl
    {
        /// <summary>
        /// Choosing PanelModel makes IcoViewModelChanged preselect the "通用" classification; no
        /// other value triggers any action in this file.
        /// </summary>
        public enum IcoViewModels
        {
            None = 0,
            PanelModel,
            EditModel
        }

        #region 图标分类
        /// <summary>
        /// Shared by every instance and filled once by the static constructor. Because it is keyed
        /// by icon key, a later icon with the same key replaces the earlier entry.
        /// </summary>
        static Dictionary<string, IconModel> IconDic = new Dictionary<string, IconModel>();

        static List<Classify> IconClassifys { get; set; }

        static List<Icon> Icons { get; set; }

        /// <summary>
        /// Runs once, before the type is first used. Any failure while reading or deserializing
        /// goes to ExceptionHelper.Show instead of escaping, since an exception thrown from a
        /// static constructor would make the type unusable.
        /// </summary>
        static IconPanelView()
        {
            try
            {
                string jsonIconClassifyString = DataCache.Get<string>("IconClassify");
                if (!string.IsNullOrEmpty(jsonIconClassifyString))
                {
                    IconClassifys = JsonConvert.DeserializeObject<List<Classify>>(jsonIconClassifyString);
                }
                string jsonIconString = DataCache.Get<string>("Icons");
                if (!string.IsNullOrEmpty(jsonIconString))
                {
                    Icons = JsonConvert.DeserializeObject<List<Icon>>(jsonIconString);
                }
                foreach (var item in Icons)
                {
                    var icon = new IconModel();
                    icon.Key = item.Key;
                    icon.Type = item.Type;
                    icon.Name = item.Name;
                    icon.Classify = item.Classify;
                    icon.Group = item.Group;
                    icon.Source = item.Source;
                    icon.Sort = item.Sort;
                    // Every icon starts visible; UpdateCustomSelectionPanel may later collapse
                    // individual entries.
                    icon.Visibility = Visibility.Visible;
                    // The SVG presenter's TargetSource is the icon's key.
                    icon.Icon = new SvgContentPresenter() { TargetSource = icon.Key };
                    IconDic[icon.Key] = icon;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex);
            }
        }
        #endregion

        /// <summary>
        /// Reads the classification list from the cache again and overwrites the shared static
        /// copy, so later ClassifyChanged lookups use the newest cached data. ClassifyList keeps
        /// the names in cache order and stays null when no list is available.
        /// </summary>
        public IconPanelView()
        {
            this.InitializeComponent();
            //设置分类数据源
            string jsonIconClassifyString = DataCache.Get<string>("IconClassify");
            if (!string.IsNullOrEmpty(jsonIconClassifyString))
            {
                IconClassifys = JsonConvert.DeserializeObject<List<Classify>>(jsonIconClassifyString);
            }
            if (IconClassifys != null)
            {
                ClassifyList = new ObservableCollection<string>();
                foreach (var item in IconClassifys)
                {
                    var value = item.Name;
                    ClassifyList.Add(value);
                }
            }
        }

        #region 显示类型 IcoType
        public IcoViewModels IcoViewModel
        {
            get { return (IcoViewModels)GetValue(IcoViewModelProperty); }
            set { SetValue(IcoViewModelProperty, value); }
        }

        public static readonly DependencyProperty IcoViewModelProperty =
            DependencyProperty.Register("IcoViewModel", typeof(IcoViewModels), typeof(IconPanelView), new PropertyMetadata(IcoViewModels.None, IcoViewModelChanged));

        private static void IcoViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dep = d as IconPanelView;
            // Entering PanelModel selects "通用". If ClassifyList lacks that name, Classify becomes
            // null and ClassifyChanged produces an empty list.
            if (dep.IcoViewModel == IcoViewModels.PanelModel)
            {
                dep.Classify = dep.ClassifyList?.FirstOrDefault(T => T == "通用");
            }
        }
        #endregion

        #region 显示类型 IcoStyle
        public string IcoStyle
        {
            get { return (string)GetValue(IcoStyleProperty); }
            set { SetValue(IcoStyleProperty, value); }
        }

        /// <summary>
        /// Defaults to "Small"; the BigIco and SmallIco click handlers switch it between "Big" and
        /// "Small".
        /// </summary>
        public static readonly DependencyProperty IcoStyleProperty =
            DependencyProperty.Register("IcoStyle", typeof(string), typeof(IconPanelView), new PropertyMetadata("Small"));
        #endregion

        #region ClassifyList
        public ObservableCollection<string> ClassifyList
        {
            get { return (ObservableCollection<string>)GetValue(ClassifyListProperty); }
            set { SetValue(ClassifyListProperty, value); }
        }

        public static readonly DependencyProperty ClassifyListProperty =
            DependencyProperty.Register("ClassifyList", typeof(ObservableCollection<string>), typeof(IconPanelView), new PropertyMetadata(null));
        #endregion

        #region 选中客体的图标
        public ObservableCollection<IconModel> IconModellist
        {
            get { return (ObservableCollection<IconModel>)GetValue(IconModellistProperty); }
            set { SetValue(IconModellistProperty, value); }
        }

        public static readonly DependencyProperty IconModellistProperty =
            DependencyProperty.Register("IconModellist", typeof(ObservableCollection<IconModel>), typeof(IconPanelView), new PropertyMetadata(null));
        #endregion

        #region 选中的图标分类
        public string Classify
        {
            get { return (string)GetValue(ClassifyProperty); }
            set { SetValue(ClassifyProperty, value); }
        }

        public static readonly DependencyProperty ClassifyProperty =
            DependencyProperty.Register("Classify", typeof(string), typeof(IconPanelView), new PropertyMetadata(string.Empty, ClassifyChanged));

        /// <summary>
        /// Rebuilds IconModellist from the icon keys listed by the chosen classification, then
        /// turns grouping and the expand menu on for "全部" and off for any other name.
        /// </summary>
        private static void ClassifyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dep = d as IconPanelView;
            var classify = IconClassifys?.Find(t => t.Name == dep.Classify);
            // Sequence holds icon keys separated by ';', with empty entries dropped. An unknown
            // classification yields an empty sequence and therefore an empty list.
            var seq = classify == null ? new List<string>() : classify.Sequence.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            var res = IconDic.Where(T => seq.Contains(T.Key)).Select(T => T.Value).ToList();
            // Icons without a Classify are dropped, and the rest follow sequence order. For
            // example, Sequence "b;a" puts b before a regardless of dictionary order.
            res = res.Where(t => !string.IsNullOrEmpty(t.Classify)).OrderBy(t => seq.IndexOf(t.Key)).ToList();
            dep.IconModellist = new ObservableCollection<IconModel>(res);
            // A new collection gets a fresh default view, so the group and sort descriptions added
            // below start from empty on each change instead of piling up.
            dep.cv = CollectionViewSource.GetDefaultView(dep.IconModellist);
            if (dep.Classify == "全部")
            {
                dep.cv.GroupDescriptions.Add(new PropertyGroupDescription("Group"));
                // Within each Group, items sort by Source and then by Sort.
                dep.cv.SortDescriptions.Add(new SortDescription("Source", ListSortDirection.Ascending));
                dep.cv.SortDescriptions.Add(new SortDescription("Sort", ListSortDirection.Ascending));
                dep.expandMenu.Visibility = Visibility.Visible;
                var groupItems = VisualHelper.FindVisualChild<GroupItem>(dep.expandMenu.Tag as MenuItem);
                // The menu is checked only if every GroupItem found under the menu's Tag has a
                // true Tag. When no group items are found, All returns true.
                dep.expandMenu.IsChecked = groupItems.All(t => (bool)t.Tag);
                dep.expandMenu.Header = dep.expandMenu.IsChecked == true ? "全部折叠" : "全部展开";
            }
            else
            {
                dep.cv.GroupDescriptions.Clear();
                dep.expandMenu.Visibility = Visibility.Collapsed;
            }
        }
        #endregion

        /// <summary>
        /// Default view of the current IconModellist; ClassifyChanged and ObjectTypeChanged replace
        /// it together with the list.
        /// </summary>
        private ICollectionView cv;

        #region 选中的类型
        public string ObjectType
        {
            get { return (string)GetValue(ObjectTypeProperty); }
            set { SetValue(ObjectTypeProperty, value); }
        }

        public static readonly DependencyProperty ObjectTypeProperty =
            DependencyProperty.Register("ObjectType", typeof(string), typeof(IconPanelView), new PropertyMetadata(string.Empty, ObjectTypeChanged));

        private static void ObjectTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dep = d as IconPanelView;
            //筛选类型对应的图标
            var res = IconDic.Where(T => dep.ObjectType == T.Value.Type).Select(T => T.Value.Clone() as IconModel).ToList();
            // The matching icons are clones, so visibility changes on them leave the shared
            // IconDic entries untouched. For "custom" the list is capped at twelve: the first icon
            // plus the last eleven. For example, twenty icons give items 0 and 9 through 19. With
            // twelve or fewer icons all are kept, and Union drops the repeated first item.
            if (dep.ObjectType == "custom")
            {
                res = res.Where(x => x.Type == dep.ObjectType).ToList();
                if (res.Count() > 0)
                {
                    res = res.Take(1).Union(res.Skip(Math.Max(0, res.Count() - (12 - 1)))).ToList();
                }
                else
                {
                    // Reached only with an empty list, so the list stays empty.
                    res = res.Skip(Math.Max(0, res.Count() - 12)).ToList();
                }
            }
            dep.IconModellist = new ObservableCollection<IconModel>(res);
            dep.cv = CollectionViewSource.GetDefaultView(dep.IconModellist);
        }
        #endregion

        #region 选中图标的Command
        /// <summary>
        /// Receives a two-element list: the clicked cell's DataContext, then Source.
        /// </summary>
        public ICommand SelectedIconChanged
        {
            get { return (ICommand)GetValue(SelectedIconChangedProperty); }
            set { SetValue(SelectedIconChangedProperty, value); }
        }

        public static readonly DependencyProperty SelectedIconChangedProperty =
            DependencyProperty.Register("SelectedIconChanged", typeof(ICommand), typeof(IconPanelView), new PropertyMetadata(null));
        #endregion

        #region SelectedItem
        public string SelectedItem
        {
            get { return (string)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(string), typeof(IconPanelView), new PropertyMetadata(string.Empty));
        #endregion

        #region 选中的编辑客体图标的Command
        /// <summary>
        /// Passed with the clicked icon as the second element of the SelectedIconChanged parameter.
        /// </summary>
        public object Source
        {
            get { return GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(object), typeof(IconPanelView), new PropertyMetadata(null));
        #endregion

        /// <summary>
        /// Runs when the left button is released over an icon cell. The command runs before
        /// SelectedItem is updated, and SelectedItem becomes null when the cell's DataContext is
        /// not an IconModel.
        /// </summary>
        private void Grid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var grid = sender as Grid;
            SelectedIconChanged?.Execute(new List<object>() { grid.DataContext, Source });
            SelectedItem = (grid.DataContext as IconModel)?.Key;
        }

        private void BigIco_Clicked(object sender, RoutedEventArgs e)
        {
            IcoStyle = "Big";
        }

        private void SmallIco_Clicked(object sender, RoutedEventArgs e)
        {
            IcoStyle = "Small";
        }

        /// <summary>
        /// Refreshes the custom icon set each time the edit list box loads.
        /// </summary>
        private void EditModelListBox_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateCustomSelectionPanel(this);
        }

        /// <summary>
        /// Does nothing unless ObjectType is "custom". When icons were loaded, it applies the same
        /// first-plus-last-eleven cap as ObjectTypeChanged but uses the shared IconDic instances
        /// rather than clones. Otherwise it only sets Visibility on the current list, collapsing
        /// every item whose type is not "custom".
        /// </summary>
        private void UpdateCustomSelectionPanel(IconPanelView dep)
        {
            if (dep.ObjectType == "custom")
            {
                if (Icons != null)
                {
                    var res = IconDic.Where(T => dep.ObjectType == T.Value.Type).Select(T => T.Value);
                    if (res.Count() > 0)
                    {
                        res = res.Take(1).Union(res.Skip(Math.Max(0, res.Count() - (12 - 1))));
                    }
                    else
                    {
                        res = res.Skip(Math.Max(0, res.Count() - 12));
                    }
                    dep.IconModellist = new ObservableCollection<IconModel>(res);
                }
                else
                {
                    if (dep.IconModellist != null)
                    {
                        foreach (var item in dep.IconModellist)
                        {
                            if (item.Type == dep.ObjectType)
                            {
                                item.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                item.Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Flips the check state by hand, sets the matching header, and writes the new state into
        /// the Tag of every GroupItem under listBox1. These are the Tag values ClassifyChanged
        /// reads to set the menu's initial state.
        /// </summary>
        private void ExpandCollapseClicked(object sender, RoutedEventArgs e)
        {
            var menu = sender as MenuItem;
            menu.IsChecked = !menu.IsChecked;
            menu.Header = menu.IsChecked == true ? "全部折叠" : "全部展开";
            var groupItems = VisualHelper.FindVisualChild<GroupItem>(listBox1);
            foreach (var groupItem in groupItems)
            {
                groupItem.Tag = menu.IsChecked;
            }
        }
    }

    /// <summary>
    /// Maps an icon style string to a column count: "Small" gives 3, and any other string, null or
    /// non-string value gives 2. Conversion works one way only; ConvertBack throws.
    /// </summary>
    public class StringToColumnCountConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var style = value as string;
            if (style != null)
            {
                switch (style)
                {
                    case "Small":
                        return 3;
                    default:
                        return 2;
                }
            }
            return 2;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
