using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// The view model's own members that the other parts call: the diagram's serialised form,
    /// saving, the thumbnail, and the context-menu handlers that act on this view model.
    /// </summary>
    public partial class OrgDiagramViewModel
    {
        /// <summary>
        /// Raised once a map has been loaded into the diagram source.
        /// </summary>
        public event Action<object> DiagramLoaded;

        /// <summary>
        /// The whole map (view settings, topics and links) as JSON, in the form Deserialize reads.
        /// </summary>
        public string Serialize()
        {
            var info = new DiagramInfo
            {
                Zoom = DiagramSource.Zoom,
                Viewport = DiagramSource.Viewport,
                IsGridding = DiagramSource.IsBackgroundSurfaceVisible,
                HBackground = DiagramSource.HBackground,
                LayoutType = DiagramSource.LayoutType,
                ThemeId = ThemeId,
                Nodes = DiagramSource.InternalItems.Where(T => !(T is VirtualModelNode)).Select(T => (NodeModel)T).ToList(),
                Links = DiagramSource.InternalLinks.Where(T => !(T.Target is VirtualModelNode)).Select(T => (LinkModel)T).ToList()
            };
            return Serialize(info);
        }

        /// <summary>
        /// Reads a serialised map into Info.
        /// </summary>
        public void Deserialize(string json)
        {
            Info = Deserialize<DiagramInfo>(json);
        }

        /// <summary>
        /// Writes the map into the chart record and saves it through the service; an automatic
        /// save keeps the thumbnail as it is.
        /// </summary>
        public Task Save(bool isAuto = false)
        {
            if (chartDto == null || DiagramSource == null)
            {
                return Task.CompletedTask;
            }
            IsSaveComplated = false;
            chartDto.DiagramData = Serialize();
            chartDto.Modifytime = DateTime.Now;
            chartDto.Modifyerid = SystemContext.User?.UserID;
            byte[] thumbnail = isAuto ? null : GetDiagramThumbnail();
            return Task.Run(() =>
            {
                try
                {
                    // UpdateChart writes the thumbnail with the data, so an automatic save keeps
                    // the one the chart already holds.
                    if (thumbnail != null)
                    {
                        chartDto.Thumbnail = thumbnail;
                    }
                    ThinkingMapServiceProxy.Instance.UpdateChart(chartDto);
                    if (thumbnail != null)
                    {
                        HasUpdateThumbnail = true;
                    }
                    IsChanged = false;
                    MessageEventBus.Instance.Publish(MessageTokens.SaveDiagramComplete, this, new MessageEventArgs() { Argument = chartDto.Id });
                }
                catch (Exception ex)
                {
                    ExceptionHelper.Show(ex, "保存失败");
                }
                finally
                {
                    IsSaveComplated = true;
                }
            });
        }

        /// <summary>
        /// A PNG of the diagram as shown, or null when there is no diagram on screen.
        /// </summary>
        public byte[] GetDiagramThumbnail()
        {
            var diagram = DiagramSource?.Diagram;
            if (diagram == null || diagram.ActualWidth <= 0 || diagram.ActualHeight <= 0)
            {
                return null;
            }
            var bitmap = new RenderTargetBitmap((int)diagram.ActualWidth, (int)diagram.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(diagram);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Reads the chart's tab title from the service into TabHead.
        /// </summary>
        public void GetTabName()
        {
            if (chartDto == null)
            {
                return;
            }
            TabHead = ThinkingMapServiceProxy.Instance.GetChartTabName(chartDto.Id);
        }

        /// <summary>
        /// Sets one property of an item: the argument is { item, property name, value }.
        /// </summary>
        private void UpdateItemProperty(object parameter)
        {
            if (!(parameter is object[] args) || args.Length < 3 || args[0] == null)
            {
                return;
            }
            var property = args[0].GetType().GetProperty(args[1] as string);
            property?.SetValue(args[0], args[2]);
        }

        private void AddSameLevelCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            AddSameNode(DiagramSource.SelectedItems.FirstOrDefault());
        }

        private void CanAddSameLevelCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var selected = DiagramSource?.SelectedItems.ToList();
            e.CanExecute = selected != null && selected.Count == 1 && !(selected[0] is OutlineViewModel) && selected[0].Level != NodeLevelEnum.Root;
        }

        private void AddChildLevelCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            AddChildNode(DiagramSource.SelectedItems.FirstOrDefault());
        }

        private void CanAddChildLevelCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var selected = DiagramSource?.SelectedItems.ToList();
            e.CanExecute = selected != null && selected.Count == 1 && !(selected[0] is OutlineViewModel);
        }

        private void SaveAllCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            Save();
        }

        private void CanSaveAllCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsSaveComplated;
        }

        private void SaveStyleExecute(object sender, ExecutedRoutedEventArgs e)
        {
            SaveDiagramStyle();
        }

        private void CanSaveStyleCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DiagramSource != null;
        }

        /// <summary>
        /// Gives the selected text topic a description and opens its editor.
        /// </summary>
        private void AddDescriptionCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            var text = DiagramSource.SelectedItems.FirstOrDefault()?.Content as TextInfoModel;
            if (text == null)
            {
                return;
            }
            var command = new UndoableDelegateCommand(UpdateItem, r => { text.HasDescription = true; }, u => { text.HasDescription = !string.IsNullOrEmpty(text.Description); });
            GetUndoRedoService.ExecuteCommand(command);
            DiagramSource.Diagram?.Dispatcher.BeginInvoke(new Action(() => { text.IsDescriptionChecked = true; }), DispatcherPriority.Loaded);
        }

        private void CanAddDescriptionCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var selected = DiagramSource?.SelectedItems.ToList();
            e.CanExecute = selected != null && selected.Count == 1 && selected[0].Content is TextInfoModel text && !text.HasDescription;
        }

        private void CanCopyCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DiagramSource != null && DiagramSource.SelectedItems.Any(T => T.Level != NodeLevelEnum.Root);
        }

        private void PasteCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            Paste(HClipboard.GetData(NODETEXT_DATAFORMAT) as string);
        }

        private void CanPasteCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DiagramSource != null && DiagramSource.SelectedItems.Any() && HClipboard.GetData(NODETEXT_DATAFORMAT) is string;
        }

        /// <summary>
        /// Deletes the selected topics with everything under them; the root stays.
        /// </summary>
        private void DeleteCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            var roots = DiagramSource.GetListNodeToTreeRoot(DiagramSource.SelectedItems.Where(T => T.Level != NodeLevelEnum.Root).ToList());
            var items = roots.SelectMany(T => DiagramSource.GetFullTreeNodes(T)).Distinct().ToArray();
            if (items.Length == 0)
            {
                return;
            }
            DiagramSource.DeleteItems(items);
            DiagramSource.DataStatistics();
            IsChanged = true;
        }

        private void CanDeletelCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DiagramSource != null && DiagramSource.SelectedItems.Any(T => T.Level != NodeLevelEnum.Root);
        }

        /// <summary>
        /// Deletes only the selected topics: their children move up to the deleted topic's parent.
        /// </summary>
        private void DeleteOnlySeletedCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            var items = DiagramSource.SelectedItems.Where(T => T.Level != NodeLevelEnum.Root && !(T is OutlineViewModel)).ToList();
            if (items.Count == 0)
            {
                return;
            }
            using (GetUndoRedoService.BeginTransaction(DeleteItems))
            {
                foreach (var item in items)
                {
                    var parent = item.ParentNode;
                    var children = item.Children.OfType<OrgTeamViewModel>().ToList();
                    if (parent != null && children.Count > 0)
                    {
                        MoveNode(parent, children, item.Sort);
                    }
                    DiagramSource.DeleteItems(item);
                }
            }
            DiagramSource.DataStatistics();
            IsChanged = true;
        }

        private void CanDeletelOnlySeletedCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DiagramSource != null && DiagramSource.SelectedItems.Any(T => T.Level != NodeLevelEnum.Root && !(T is OutlineViewModel));
        }
    }
}
