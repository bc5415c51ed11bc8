/*
 * Replaces a grid column's standard Telerik filtering popup with one that adds a search box for
 * string, double and int columns. On Loaded, the bound column's DataType decides whether the box
 * shows and how values are compared. The search command swaps the parent RadGridView's
 * FilterDescriptors for that column's data member. The clear command removes them, and the apply
 * command runs the base filter and closes the popup.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Miverio.IA.LogService.LogLocal;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// 带搜索功能的筛选框
    /// </summary>
    public class HFilteringControl : FilteringControl
    {
        /// <summary>
        /// Defaults to false, so the search box stays hidden until Loaded finds a supported column
        /// type.
        /// </summary>
        public static readonly DependencyProperty IsShowSearchTextProperty = DependencyProperty.Register("IsShowSearchText", typeof(bool), typeof(HFilteringControl), new PropertyMetadata(){DefaultValue=false});//IsShowSearchText属性: 描述搜索框是否显示
        /// <summary>
        /// No default value is given, so SearchText is null until something sets it.
        /// </summary>
        public static readonly DependencyProperty SearchTextProperty = DependencyProperty.Register("SearchText", typeof(string), typeof(HFilteringControl), new PropertyMetadata());//SearchText属性: 描述搜索框的文本输入内容

        public bool IsShowSearchText
        {
            get
            {
                return (bool)this.GetValue(IsShowSearchTextProperty);
            }
            set
            {
                this.SetValue(IsShowSearchTextProperty, value);
            }
        }

        public string SearchText
        {
            get
            {
                return (string)this.GetValue(SearchTextProperty);
            }
            set
            {
                this.SetValue(SearchTextProperty, value);
            }
        }

        public DelegateCommand SearchObjectCommand
        {
            get;
            set;
        }

        public DelegateCommand SearchTextCommand
        {
            get;
            set;
        }

        public DelegateCommand ClearSearchTextCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Set only for string, double and int columns; otherwise it keeps its previous value, null
        /// at first.
        /// </summary>
        public Type DataType
        {
            get;
            set;
        }

        public HFilteringControl(GridViewColumn col)
            : base(col)
        {
            this.SearchObjectCommand = new DelegateCommand(SearchObjectCommandExecuted);
            this.SearchTextCommand = new DelegateCommand(SearchTextCommandExecuted);
            this.ClearSearchTextCommand = new DelegateCommand(ClearSearchTextCommandExecuted);
            this.Loaded += new RoutedEventHandler(HFilteringControl_Loaded);
        }

        private void HFilteringControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                GridViewBoundColumnBase boundColumn = this.Column as GridViewBoundColumnBase;
                // For an unbound column, or one with no DataType, nothing changes and
                // IsShowSearchText keeps its default of false.
                if (boundColumn != null && boundColumn.DataType != null)
                {
                    if (boundColumn.DataType == typeof(string))
                    {
                        this.IsShowSearchText = true;
                        this.DataType = typeof(string);
                    }
                    else if (boundColumn.DataType == typeof(double))
                    {
                        this.IsShowSearchText = true;
                        this.DataType = typeof(double);
                    }
                    else if (boundColumn.DataType == typeof(int))
                    {
                        this.IsShowSearchText = true;
                        this.DataType = typeof(int);
                    }
                    else//isn't sopported data type : DateTime,Enable,Bool and so on
                    {
                        this.IsShowSearchText = false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogLocalFactory.LogError(ex.Message, ex);
            }

        }

        /// <summary>
        /// target object search.
        /// </summary>        
        private void SearchObjectCommandExecuted(object obj)
        {
            try
            {
                var boundColumn = this.Column as GridViewBoundColumnBase;
                // With the box hidden, the search does nothing, so unsupported columns never get a
                // search filter.
                if (!this.IsShowSearchText) { return; }

                var dataMember = boundColumn.DataMemberBinding.Path.Path;
                // Contains is the default comparison. For numeric columns it becomes IsEqualTo
                // when the text parses, with double.TryParse using the current culture. Example:
                // on an int column, "42" filters IsEqualTo 42, while "4x" stays Contains "4x".
                FilterDescriptor fd = new FilterDescriptor(dataMember, FilterOperator.Contains, this.SearchText);

                double doubleValue;
                if (this.DataType == typeof(double) && double.TryParse(this.SearchText, out doubleValue))
                {
                    fd = new FilterDescriptor(dataMember, FilterOperator.IsEqualTo, doubleValue);
                }
                int intValue;
                if (this.DataType == typeof(int) && int.TryParse(this.SearchText, out intValue))
                {
                    fd = new FilterDescriptor(dataMember, FilterOperator.IsEqualTo, intValue);
                }

                var gridview = this.Column.GetVisualParent<RadGridView>();
                // ToList takes a snapshot first, because removing from the collection while
                // enumerating it would throw. Every FilterDescriptor for this member is removed
                // before the new one is added.
                foreach (var descriptor in gridview.FilterDescriptors.Where(T => T is FilterDescriptor && (T as FilterDescriptor).Member == dataMember).ToList())
                {
                    gridview.FilterDescriptors.Remove(descriptor);
                }
                gridview.FilterDescriptors.Add(fd);
                this.Prepare(this.Column);
            }
            catch (Exception ex)
            {
                LogLocalFactory.LogError(ex.Message, ex);
            }

        }

        /// <summary>
        /// clear the searchbox content,and display all result.
        /// </summary>        
        private void ClearSearchTextCommandExecuted(object obj)
        {
            try
            {
                // Empties the box, clears the base control's own filter through OnClearFilter, and
                // then removes the search descriptors for this member.
                this.SearchText = string.Empty;
                this.OnClearFilter();

                var dataMember = (this.Column as GridViewBoundColumnBase).DataMemberBinding.Path.Path;
                var gridview = this.Column.GetVisualParent<RadGridView>();
                foreach (var descriptor in gridview.FilterDescriptors.Where(T => T is FilterDescriptor && (T as FilterDescriptor).Member == dataMember).ToList())
                {
                    gridview.FilterDescriptors.Remove(descriptor);
                }
                this.Prepare(this.Column);

            }
            catch (Exception ex)
            {
                LogLocalFactory.LogError(ex.Message, ex);
            }
        }

        /// <summary>
        /// Applies the base control's filter selection, then closes the enclosing popup if one is
        /// found. Unlike the other two commands, this one does not catch exceptions.
        /// </summary>
        private void SearchTextCommandExecuted(object obj)
        {
            this.OnApplyFilter();
            var popUp = this.ParentOfType<Popup>();
            if (popUp != null)
            {
                popUp.IsOpen = false;
            }
        }
    }
}
