/*
 * A WPF user control that lets the user pick one or several entries from a drop-down list and type
 * extra free text. The result is shown as one semicolon-joined string in DataValueShow. The
 * control's five dependency properties are copied onto its ComboxboxDataList view model when the
 * DataContext is set and again whenever a property changes. Multiple is also pushed onto each
 * ComboboxDataModel so MyComboxTemplateSelector can choose a per-item template. Check, uncheck and
 * radio events call ChangeDeal to rebuild the display text, and the view model's OtherText setter
 * and InitData merge the same data the other way. A shared flag field records whether the
 * drop-down is taken to be open, so that clicks on the editable text box toggle it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Controls
{
    public partial class HCombobox : UserControl
    {
        /// <summary>
        /// Each property's change callback forwards the new value to the view model, but only when
        /// the DataContext is already a ComboxboxDataList.
        /// </summary>
        public static readonly DependencyProperty DefineNameProperty =
            DependencyProperty.Register("DefineName", typeof(string), typeof(HCombobox),
                      new PropertyMetadata("自定义", DefineNameChanged));
        public static readonly DependencyProperty CanSearchProperty =
          DependencyProperty.Register("CanSearch", typeof(bool), typeof(HCombobox),
                    new PropertyMetadata(false, CanSearchChanged));
        public static readonly DependencyProperty HasAddInputProperty =
       DependencyProperty.Register("HasAddInput", typeof(bool), typeof(HCombobox),
                 new PropertyMetadata(true, HasAddInputChanged));

        public static readonly DependencyProperty IsTextHiddenProperty =
     DependencyProperty.Register("IsTextHidden", typeof(bool), typeof(HCombobox),
               new PropertyMetadata(false, IsTextHiddenChanged));
        public static readonly DependencyProperty MultipleProperty =
DependencyProperty.Register("Multiple", typeof(bool), typeof(HCombobox),
          new PropertyMetadata(true, MultipleChanged));
        /// <summary>
        /// The control's record of whether the drop-down is open. Text-box clicks and the got-focus
        /// handlers toggle it, as does PART_DropDownToggle_Checked. A single-select pick in
        /// ChangeDeal resets it to false when it closes the drop-down.
        /// </summary>
        bool flag;
        /// <summary>
        /// Set on the first focus of the editable text box. While it is non-null the got-focus
        /// handlers do nothing, so the mouse handler is attached only once.
        /// </summary>
        TextBox textbox;
        public HCombobox()
        {
            InitializeComponent();
            // The change callbacks reach only a model that is already the DataContext. Property
            // values set before that are copied over here, at the moment the model arrives.
            DataContextChanged += HCombobox_DataContextChanged;
        }


        private void HCombobox_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any DataContext that is not a ComboxboxDataList, including null, is ignored.
            var model = e.NewValue as ComboxboxDataList;
            if (model != null)
            {
                model.HasAddInput = HasAddInput;
                model.Multiple = Multiple;
                model.IsTextHidden = IsTextHidden;
                model.CanSearch = CanSearch;
                model.DefineName = DefineName;
                // Only items already in the list get Multiple here. Items added later are updated
                // only when MultipleChanged runs.
                if (model.DownListData != null)
                {
                    foreach (var item in model.DownListData)
                    {
                        item.Multiple = Multiple;
                    }
                }
            }
        }

        /// <summary>
        /// The view model bound as the control's DataContext. It holds the items, the free text and
        /// the combined display string that the control's handlers rebuild.
        /// </summary>
        public class ComboxboxDataList : ViewModelBase
        {
            

            /// <summary>
            /// Invoked from the DataValueShow setter with null event args on every assignment, even
            /// when the value is unchanged.
            /// </summary>
            public EventHandler ShowTextChanged;
            private bool _isTextHidden;
            private string _defineName = "自定义";

            public string DefineName
            {
                get { return _defineName; }
                set
                {
                    _defineName = value;

                }
            }
            /// <summary>
            /// These model defaults differ from some control defaults, for example CanSearch. The
            /// control overwrites them all when the model becomes its DataContext.
            /// </summary>
            private bool _canSearch = true;

            public bool CanSearch
            {
                get { return _canSearch; }
                set
                {
                    _canSearch = value;
                    OnPropertyChanged(() => CanSearch);
                }
            }
            private bool _HasAddInput = true;

            public bool HasAddInput
            {
                get { return _HasAddInput; }
                set
                {
                    _HasAddInput = value;
                    OnPropertyChanged(() => HasAddInput);
                }
            }
            private bool _Multiple = true;

            public bool Multiple
            {
                get { return _Multiple; }
                set
                {
                    _Multiple = value;
                    OnPropertyChanged(() => Multiple);
                }
            }

            public bool IsTextHidden
            {
                get { return _isTextHidden; }
                set
                {
                    _isTextHidden = value;
                    OnPropertyChanged(() => IsTextHidden);
                }
            }
            private List<string> _ListId = new List<string>();

            /// <summary>
            /// Recomputed on every read from the Ids of the checked items, in list order. The
            /// stored list is returned unchanged only when DownListData is null.
            /// </summary>
            public List<string> ListId
            {
                get
                {
                    if (DownListData != null)
                    {
                        _ListId = DownListData.Where(p => p.IsChecked).Select(p => p.Id).ToList();
                    }
                    return _ListId;
                }

            }
            public string _otherText;
            /// <summary>
            /// Free text typed by the user, with entries split on ';'. Setting it also recomputes
            /// DataValueShow, differently for multi and single mode.
            /// </summary>
            public string OtherText
            {
                get { return _otherText; }
                set
                {
                    _otherText = value;
                    // Multi mode merges checked names with the typed entries, then walks backwards
                    // removing empties and extra copies. Example: checked A,B and value "B;;C"
                    // give [A,B,B,"",C]; "" is removed, then one B, leaving "A;B;C".
                    if (Multiple)
                    {
                        // The field is already stored, but a null value in multi mode returns
                        // before DataValueShow or the OtherText notification is raised.
                        if (value == null) return;

                        var ss = DownListData.Where(p => p.IsChecked).Select(p => p.Name).ToList();
                        var cs = value.Split(';').ToList();

                        var temList = new List<string>();
                        temList.AddRange(ss);
                        temList.AddRange(cs);
                        for (int i = temList.Count - 1; i >= 0; i--)
                        {
                            if (string.IsNullOrEmpty(temList[i]))
                            {
                                temList.Remove(temList[i]);
                            }
                            else
                            {
                                // Remove drops the first copy, which may sit before i. The later
                                // items shift left and one is checked twice, but none is skipped.
                                if (temList.Count(p => p == temList[i]) > 1) temList.Remove(temList[i]);
                            }
                        }
                        DataValueShow = string.Join(";", temList);
                    };
                    if (!Multiple)
                    {
                        // In single mode, empty text falls back to the first checked name, or null
                        // if nothing is checked. Any other text replaces the display outright.
                        if (string.IsNullOrEmpty(value))
                        {
                            var ss = DownListData.Where(p => p.IsChecked).Select(p => p.Name).FirstOrDefault();
                            DataValueShow = ss;
                        }
                        else
                        {
                            DataValueShow = value;
                        }
                    }
                    OnPropertyChanged(() => OtherText);
                }
            }
            private ObservableCollection<ComboboxDataModel> _downListData = new ObservableCollection<ComboboxDataModel>();

            public ObservableCollection<ComboboxDataModel> DownListData
            {
                get { return _downListData; }
                set
                {
                    _downListData = value;
                    OnPropertyChanged(() => DownListData);
                }
            }
            private string _dataValueShow;
            public string DataValueShow
            {
                get { return _dataValueShow; }
                set
                {
                    _dataValueShow = value;
                    OnPropertyChanged(() => DataValueShow);
                    if (ShowTextChanged != null)
                        ShowTextChanged(this, null);
                }
            }
            public object Parent;
            public string Key = "";

            /// <summary>
            /// Restores selection from a saved display string. Segments that match an item Name
            /// check that item, and the rest become OtherText. Items already checked stay checked.
            /// Example: items A,B and "A;X" check A and set OtherText "X", which in multi mode
            /// shows "A;X".
            /// </summary>
            public void InitData(string showdata)
            {
                // showdata must not be null, because Split is called on it directly.
                var datalist = showdata.Split(';');
                var list = new List<string>();
                foreach (var item in datalist)
                {
                    if (DownListData != null)
                    {
                        var data = DownListData.Where(a => a.Name == item).FirstOrDefault();
                        if (data != null)
                        {
                            data.IsChecked = true;
                        }
                        else
                        {
                            list.Add(item);
                        }
                    }
                }
                if (list.Count > 0)
                {
                    OtherText = string.Join(";", list);
                }
                else
                {
                    var ss = DownListData.Where(p => p.IsChecked).Select(p => p.Name).ToList();
                    var temList = new List<string>();
                    temList.AddRange(ss);
                    for (int i = temList.Count - 1; i >= 0; i--)
                    {
                        if (string.IsNullOrEmpty(temList[i]))
                        {
                            temList.Remove(temList[i]);
                        }
                        else
                        {
                            if (temList.Count(p => p == temList[i]) > 1) temList.Remove(temList[i]);
                        }
                    }
                    DataValueShow = string.Join(";", temList);
                }
            }

        }
        /// <summary>
        /// One entry in the list. Only Multiple and IsChecked raise change notifications; Id and
        /// Name just store their values.
        /// </summary>
        public class ComboboxDataModel : ViewModelBase
        {
            private bool _Multiple;

            /// <summary>
            /// Copied from the control by HCombobox_DataContextChanged and MultipleChanged. It is
            /// read by MyComboxTemplateSelector.
            /// </summary>
            public bool Multiple
            {
                get { return _Multiple; }
                set
                {
                    _Multiple = value;
                    OnPropertyChanged(() => Multiple);
                }
            }
            private string _id;
            private string _name;
            private bool _isChecked;


            public string Id
            {
                get { return _id; }
                set { _id = value; }
            }
            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }
            public bool IsChecked
            {
                get { return _isChecked; }
                set
                {
                    _isChecked = value;
                    OnPropertyChanged(() => IsChecked);
                }
            }
        }
        public string DefineName
        {
            get { return (string)GetValue(DefineNameProperty); }
            set { SetValue(DefineNameProperty, value); }
        }

        public bool CanSearch
        {
            get { return (bool)GetValue(CanSearchProperty); }
            set { SetValue(CanSearchProperty, value); }
        }

        public bool HasAddInput
        {
            get { return (bool)GetValue(HasAddInputProperty); }
            set { SetValue(HasAddInputProperty, value); }
        }

        public bool IsTextHidden
        {
            get { return (bool)GetValue(IsTextHiddenProperty); }
            set { SetValue(IsTextHiddenProperty, value); }
        }
        public bool Multiple
        {
            get { return (bool)GetValue(MultipleProperty); }
            set { SetValue(MultipleProperty, value); }
        }

        private static void CanSearchChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var model = (d as HCombobox).DataContext as ComboxboxDataList;
            if (model != null) model.CanSearch = (bool)e.NewValue;
        }
        private static void DefineNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var model = (d as HCombobox).DataContext as ComboxboxDataList;
            if (model != null) model.DefineName = (string)e.NewValue;
        }
        private static void IsTextHiddenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var model = (d as HCombobox).DataContext as ComboxboxDataList;
            if (model != null) model.IsTextHidden = (bool)e.NewValue;
        }
        private static void HasAddInputChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var model = (d as HCombobox).DataContext as ComboxboxDataList;
            if (model != null) model.HasAddInput = (bool)e.NewValue;
        }
        /// <summary>
        /// Besides the model, every existing item gets the new value, so items whose template is
        /// chosen afterwards match the new mode.
        /// </summary>
        private static void MultipleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var model = (d as HCombobox).DataContext as ComboxboxDataList;
            if (model != null)
            {
                model.Multiple = (bool)e.NewValue;
                if (model.DownListData != null)
                {
                    foreach (var item in model.DownListData)
                    {
                        item.Multiple = (bool)e.NewValue;
                    }
                }
            }
        }
        private void radcombox_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void CheckBox_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Single-select behaviour: every other item is unchecked, compared by reference with the
        /// radio button's own item. ChangeDeal then rebuilds the text and closes the drop-down.
        /// </summary>
        void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var item in (DataContext as ComboxboxDataList).DownListData)
            {
                if (item != ((sender as RadioButton).DataContext as ComboboxDataModel))
                {
                    if (item.IsChecked) item.IsChecked = false;
                }
            }
            ChangeDeal();
        }
        void RadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Checking and unchecking both rebuild the display text, so it always follows the current
        /// checked set.
        /// </summary>
        void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            ChangeDeal();
        }
        void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            ChangeDeal();
        }
        /// <summary>
        /// 选择改变时
        /// </summary>
        public void ChangeDeal()
        {
            // Multi mode adds names with a Contains check, so repeats are already gone. The
            // backward loop then mainly removes empty entries. Example: checked A and OtherText
            // "A;;B" give [A,"",B], shown as "A;B".
            if (Multiple)
            {
                var ss = (DataContext as ComboxboxDataList).DownListData.Where(p => p.IsChecked).Select(p => p.Name).ToList();
                var cs = string.IsNullOrEmpty((DataContext as ComboxboxDataList).OtherText) ? new List<string>() : (DataContext as ComboxboxDataList).OtherText.Split(';').ToList();

                var temList = new List<string>();
                ss.ForEach(p => { if (!(temList.Contains(p))) { temList.Add(p); } });
                cs.ForEach(p => { if (!(temList.Contains(p))) { temList.Add(p); } });
                for (int i = temList.Count - 1; i >= 0; i--)
                {
                    if (string.IsNullOrEmpty(temList[i]))
                    {
                        temList.Remove(temList[i]);
                    }
                    else
                    {
                        if (temList.Count(p => p == temList[i]) > 1) temList.Remove(temList[i]);
                    }
                }
                if (temList.Count > 0)
                {
                    (DataContext as ComboxboxDataList).DataValueShow = string.Join(";", temList);
                }
                else
                {
                    (DataContext as ComboxboxDataList).DataValueShow = "";
                }
            }
            else
            {
                // Single mode shows the first checked name and discards typed text. Clearing
                // OtherText runs its setter, which in single mode sets DataValueShow to the same
                // first checked name again.
                var ss = (DataContext as ComboxboxDataList).DownListData.Where(p => p.IsChecked).Select(p => p.Name).FirstOrDefault();
                (DataContext as ComboxboxDataList).DataValueShow = ss;
                (DataContext as ComboxboxDataList).OtherText = "";
                // The drop-down is closed after a pick. Resetting flag means the next text-box
                // click opens it again instead of trying to close it.
                this.radcombox.IsDropDownOpen = false;
                flag = false;
            }



        }

        /// <summary>
        /// On the first focus only, the text box is captured, the drop-down is toggled according to
        /// flag, and the click handler is attached.
        /// </summary>
        private void PART_EditableTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (textbox == null)
            {
                textbox = sender as TextBox;
                if (!flag)
                {
                    this.radcombox.IsDropDownOpen = true;
                    flag = true;
                }
                else
                {
                    this.radcombox.IsDropDownOpen = false;
                    flag = false;
                }
                textbox.PreviewMouseLeftButtonDown += textbox_PreviewMouseLeftButtonDown;
            }
        }
        /// <summary>
        /// Same steps as PART_EditableTextBox_GotFocus and the same shared textbox field, so
        /// whichever runs first captures the box and the other then does nothing.
        /// </summary>
        private void PART_EditableTextBox_GotFocus1(object sender, RoutedEventArgs e)
        {
            if (textbox == null)
            {
                textbox = sender as TextBox;
                if (!flag)
                {
                    this.radcombox.IsDropDownOpen = true;
                    flag = true;
                }
                else
                {
                    this.radcombox.IsDropDownOpen = false;
                    flag = false;
                }
                textbox.PreviewMouseLeftButtonDown += textbox_PreviewMouseLeftButtonDown;
            }
        }
        /// <summary>
        /// Each left click on the text box flips the drop-down between open and closed, using flag
        /// rather than reading IsDropDownOpen.
        /// </summary>
        private void textbox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!flag)
            {
                this.radcombox.IsDropDownOpen = true;
                flag = true;
            }
            else
            {
                this.radcombox.IsDropDownOpen = false;
                flag = false;
            }
        }

        /// <summary>
        /// Flips flag without touching IsDropDownOpen, so the next text-box click acts on the
        /// flipped state.
        /// </summary>
        private void PART_DropDownToggle_Checked(object sender, RoutedEventArgs e)
        {
            if (!flag)
            {

                flag = true;
            }
            else
            {

                flag = false;
            }
        }

        private void RadAutoCompleteBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var temp = sender as RadAutoCompleteBox;
            // Setting SearchText to "" below raises this event again. This return stops that
            // second call before it unchecks anything, so the item just picked stays checked.
            // A cleared selection (text edited after a pick) adds no item and picks nothing.
            if ((temp != null && temp.SearchText == "") || e.AddedItems.Count == 0) return;
            (DataContext as ComboxboxDataList).DownListData.ToList().ForEach(T => {
                T.IsChecked = false;
            });
            // Only the first added item is used. The list's own item is found by Name, not by
            // reference, so the matching entry in DownListData is the one checked.
            ComboboxDataModel modelnew = e.AddedItems[0] as ComboboxDataModel;
            if (modelnew != null)
            {
                var endmodel = (DataContext as ComboxboxDataList).DownListData.Where(p => p.Name == modelnew.Name).FirstOrDefault();
                if (endmodel != null)
                {
                    endmodel.IsChecked = true;
                    if (temp != null)
                    {
                        temp.SearchText = "";
                        (DataContext as ComboxboxDataList).OtherText = "";
                    }
                }
            }
        }
    }

    /// <summary>
    /// Chooses a template per list item. Each item is expected to be a ComboboxDataModel, and its
    /// Multiple value, pushed down from the control, selects MultipleItemTemplate or
    /// SingleItemTemplate.
    /// </summary>
    public class MyComboxTemplateSelector : DataTemplateSelector
    {
        public DataTemplate MultipleItemTemplate { get; set; }
        public DataTemplate SingleItemTemplate { get; set; }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if ((item as HCombobox.ComboboxDataModel).Multiple)
            {
                return MultipleItemTemplate;
            }
            else
            {
                return SingleItemTemplate;
            }

        }
    }




}
