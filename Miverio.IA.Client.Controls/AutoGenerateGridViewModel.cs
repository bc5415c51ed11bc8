/*
 * Builds a Telerik grid at run time from a DataTable. InitGridView creates one ColumnModel rule
 * per table column, then turns each rule into a bound data column whose header and cell styles
 * come from application resources. It publishes the finished grid through GridView, whose setter
 * raises a change notification. ItemSource must be set before InitGridView runs, and ColumnRule is
 * rebuilt on every call. Failures are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using Miverio.IA.Client.Navigation;
using Telerik.Windows.Controls;
using System.Data;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;
using Miverio.IA.Infrastructure.Core;
using Telerik.Windows.Controls.GridView;
using System.IO;
using System.Windows.Media;

namespace Miverio.IA.Client.Controls
{
    [RegisterViewModelUrl(typeof(AutoGenerateGridView))]
    public class AutoGenerateGridViewModel:HViewModelBase
    {
        private DataTable _itemSource;
        /// <summary>
        /// ItemSource and ColumnRule raise no change notification; only GridView does, so replacing
        /// the table has no visible effect until InitGridView runs again.
        /// </summary>
        public DataTable ItemSource
        {
            get { return _itemSource; }
            set
            {
                this._itemSource = value;
            }
        }

        private List<ColumnModel> _columnRule;//列规则
        public List<ColumnModel> ColumnRule
        {
            get { return _columnRule; }
            set
            {
                this._columnRule = value;
            }
        }

        private RadGridView _gridView;
        public RadGridView GridView
        {
            get { return _gridView; }
            set
            {
                this._gridView = value;
                OnPropertyChanged("GridView");
            }
        }

        public AutoGenerateGridViewModel()
        {
        }

        /// <summary>
        /// 初始化Gridview
        /// </summary>
        public void InitGridView()
        {
            try
            {
                // A new HGridView is created on each call, so calling again publishes a fresh grid
                // instead of changing the previous one.
                HGridView gv = new HGridView();
                gv.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                gv.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                gv.Style = Application.Current.Resources["DefaultRadGridViewStyle"] as Style;
                gv.ItemsSource = ItemSource;
                ColumnRule = new List<ColumnModel>();
                // A null ItemSource throws on the Columns access; the catch below logs it and
                // GridView keeps its earlier value. An empty table yields no rules and a grid with
                // no columns.
                for (int i = 0; i < ItemSource.Columns.Count; i++)
                {
                    ColumnModel cm = new ColumnModel();
                    cm.ColumnName = ItemSource.Columns[i].ColumnName;
                    cm.ColumnDataSource = ItemSource.Columns[i].ColumnName;
                    // The first column keeps ColumnModel's default Center alignment and every
                    // later one becomes Left; for columns Id, Name, Age this gives Center, Left,
                    // Left.
                    if (i != 0)
                        cm.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    ColumnRule.Add(cm);
                }
                
                // Column names are numbered from 1, so three rules produce col1, col2 and col3.
                int columnNum = 1;//列名数

                ColumnRule.ForEach(T =>
                {
                    GridViewDataColumn gvdc = new GridViewDataColumn();
                    gvdc.Header = T.ColumnName;
                    // Binding paths are the DataTable column names, which resolve against each
                    // row's DataRowView when the table is the items source.
                    gvdc.DataMemberBinding = new Binding(T.ColumnDataSource);
                    //Center对齐在控件资源字典里设置
                    gvdc.HeaderCellStyle = Application.Current.Resources["GridViewHeaderCell_Center"] as Style;
                    // Only Center maps to the centered cell style; Left and every other alignment
                    // get the left style.
                    gvdc.CellStyle = T.HorizontalAlignment == System.Windows.HorizontalAlignment.Center ? Application.Current.Resources["GridViewCell_Center"] as Style : Application.Current.Resources["GridViewCell_Left"] as Style;
                    gvdc.Name = "col" + columnNum.ToString();
                    // Each column's Width is bound by ElementName to the ActualWidth of the
                    // element carrying that same column name.
                    Binding binding = new Binding();
                    binding.ElementName = gvdc.Name;
                    binding.Path = new PropertyPath("ActualWidth");

                    BindingOperations.SetBinding(gvdc, Telerik.Windows.Controls.GridViewColumn.WidthProperty, binding);

                    gv.Columns.Add(gvdc);
                    columnNum++;
                });
                GridView = gv;
            }
            catch (Exception ex)
            {
                // Any exception is logged with an empty message and not rethrown.
                LoggerHelper.ShowLocalError(ex, "");
            }
        }
    }

    /// <summary>
    /// Holds a header text, a binding path and an alignment; alignment starts as Center, which
    /// InitGridView changes to Left for every column after the first.
    /// </summary>
    public class ColumnModel
    {
        private string _columnName;
        public string ColumnName
        {
            get { return _columnName; }
            set
            {
                _columnName = value;
            }
        }

        private string _columnDataSource;

        public string ColumnDataSource
        {
            get { return _columnDataSource; }
            set
            {
                _columnDataSource = value;
            }
        }


        System.Windows.HorizontalAlignment _horizontalAlignment = System.Windows.HorizontalAlignment.Center;
        public System.Windows.HorizontalAlignment HorizontalAlignment
        {
            get { return _horizontalAlignment; }
            set
            {
                _horizontalAlignment = value;
            }
        }
    }
}
