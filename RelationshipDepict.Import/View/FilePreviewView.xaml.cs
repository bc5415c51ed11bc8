/*
 * Code-behind for a file preview grid that shapes generated columns, marks mapped header cells and
 * tidies cell display. Columns whose unique name contains "rownumber" are dropped, and all others
 * trim with an ellipsis. When a header border loads, its single link icon is shown over a hover
 * brush if the header maps stored for the view model's file id hold a mapped entry with the same
 * key; otherwise the icon is hidden over a white brush. As cells load, string values lose
 * placeholder date text and keep their shown text in Tag, and picture values go to Tag with blank
 * text.
 */
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// FilePreviewView.xaml 的交互逻辑
    /// </summary>
    public partial class FilePreviewView : UserControl
    {
        /// <summary>
        /// Checked in this order as plain substrings, and only the first one found in a cell's text
        /// is removed.
        /// </summary>
        private List<string> datetime = new List<string>() { "1899-12-31", "1899/12/31", "1900-01-01", "1900/01/01" };

        public FilePreviewView()
        {
            this.InitializeComponent();
        }

        private void RadGridView_AutoGeneratingColumn(object sender, GridViewAutoGeneratingColumnEventArgs e)
        {
            // Contains is case-sensitive, so a name such as "RowNumber" is not cancelled.
            if (e.Column.UniqueName.Contains("rownumber"))
            {
                e.Cancel = true;
            }
            e.Column.TextTrimming = System.Windows.TextTrimming.CharacterEllipsis;
        }

        private void Valid_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var border = sender as Border;
                // Acts only when exactly one VSvgLink is found; a sender that is not a Border, or
                // zero or several links, leaves the border unchanged.
                if (border?.ChildrenOfType<VSvgLink>() is var vSvgLinks && vSvgLinks != null && vSvgLinks.Count() == 1)
                {
                    var header = border.DataContext as TableHeader;
                    if (header == null)
                    {
                        return;
                    }
                    // A matching entry needs a non-null Header, a non-empty MapCellName and the
                    // same key; any exception here is logged by the catch below before anything is
                    // changed.
                    if (TableMapComboBoxBehavior.GetHeaderMaps((this.DataContext as FilePreviewViewModel).File.Id).Exists(t => t.Header != null && !string.IsNullOrEmpty(t.MapCellName) && t.Header.key == header.key))
                    {
                        vSvgLinks.ElementAt(0).Visibility = Visibility.Visible;

                        border.Background = Application.Current.Resources["Tortavio_Brush_OpacityHover"] as System.Windows.Media.Brush;
                    }
                    else
                    {
                        vSvgLinks.ElementAt(0).Visibility = Visibility.Hidden;

                        border.Background = Application.Current.Resources["Tortavio_Brush_White"] as System.Windows.Media.Brush;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }

        private void gridData_CellLoaded(object sender, CellEventArgs e)
        {
            var cell = e.Cell as GridViewCell;
            if (cell != null)
            {
                if (cell.Value is string)
                {
                    var txt = cell.Content as TextBlock;
                    if (txt != null)
                    {
                        // For "1899-12-31 08:30" the first pattern matches and the text becomes "
                        // 08:30", keeping the leading space.
                        var remove = datetime.FirstOrDefault(T => txt.Text.Contains(T));
                        if (remove != null)
                        {
                            txt.Text = Regex.Replace(txt.Text, remove, "");
                        }
                    }
                    // Tag keeps the cleaned text, or the raw value when the content is not a
                    // TextBlock.
                    cell.Tag = txt?.Text ?? cell.Value;
                }

                // The model itself is kept in Tag, and the grid shows no text for it.
                if (cell.Value is PictureInfoModel)
                {
                    cell.Tag = cell.Value as PictureInfoModel;
                    var tb = cell.Content as TextBlock;
                    if (tb != null)
                        tb.Text = "";
                }
            }
        }
    }
}
