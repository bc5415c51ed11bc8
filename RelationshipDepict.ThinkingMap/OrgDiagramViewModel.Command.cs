/*
 * Wires up routed commands for an org chart diagram and implements the work behind some of them:
 * saving a style snapshot, exporting the diagram as an image, undo and redo, and adding outline,
 * quote, attachment and to-do items. RegisterUICommand creates each command object and registers a
 * class-level binding on OrgChartDiagram, so every diagram instance shares one set of handlers.
 * Because the handlers are static, they find their target either through the command parameter,
 * cast to OrgDiagramViewModel, or through the sending diagram's DataContext, cast to
 * DiagramGraphSource. Most execute handlers only unwrap that target and call an instance method on
 * the view model.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Microsoft.Win32;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Miverio.IA.Client.Windows;
using EvroNix.Windows;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// Command
    /// </summary>
    public partial class OrgDiagramViewModel
    {
        /// <summary>
        /// The command properties are static and shared by every view model; they stay null until
        /// RegisterUICommand assigns them, so anything that references them must run after that
        /// call.
        /// </summary>
        public static System.Windows.Input.RoutedUICommand ExportCommand { get; set; }

        public static System.Windows.Input.RoutedUICommand ExportPDFCommand { get; set; }

        public static System.Windows.Input.RoutedUICommand UndoCommand { get; set; }

        public static System.Windows.Input.RoutedUICommand RedoCommand { get; set; }

        public static System.Windows.Input.RoutedCommand AddMainSubjectCommand { get; set; }

        public static System.Windows.Input.RoutedCommand AddChildSubjectCommand { get; set; }

        public static System.Windows.Input.RoutedCommand AddQuoteCommand { get; set; }

        public static System.Windows.Input.RoutedCommand AddOutlineCommand { get; set; }

        public static System.Windows.Input.RoutedCommand InsertAttachFileCommand { get; set; }

        public static System.Windows.Input.RoutedCommand DuplicateCommand { get; set; }

        public static System.Windows.Input.RoutedCommand HighlightCommand { get; set; }

        public static System.Windows.Input.RoutedCommand SaveDiagramStyleCommand { get; set; }

        public static System.Windows.Input.RoutedCommand AddToDoCommand { get; set; }

        /// <summary>
        /// Class command bindings apply to all OrgChartDiagram instances, which is why each handler
        /// is static and must get its view model from the event arguments. Each block creates the
        /// command first, attaches any key gesture, and then binds the command to its execute and
        /// can-execute handlers.
        /// </summary>
        private static void RegisterUICommand()
        {
            SaveCommand = new System.Windows.Input.RoutedUICommand();
            System.Windows.Input.CommandBinding binding = new System.Windows.Input.CommandBinding(SaveCommand, SaveCommandExecute, CanSaveCommandExecute);
            System.Windows.Input.CommandManager.RegisterClassCommandBinding(typeof(OrgChartDiagram), binding);

            // Export and ExportPDF share CanExportCommandExecute, so both are enabled under the
            // same condition.
            ExportCommand = new System.Windows.Input.RoutedUICommand();
            binding = new System.Windows.Input.CommandBinding(ExportCommand, ExportCommandExecute, CanExportCommandExecute);
            System.Windows.Input.CommandManager.RegisterClassCommandBinding(typeof(OrgChartDiagram), binding);

            ExportPDFCommand = new System.Windows.Input.RoutedUICommand();
            binding = new System.Windows.Input.CommandBinding(ExportPDFCommand, ExportPDFCommandExecute, CanExportCommandExecute);
            System.Windows.Input.CommandManager.RegisterClassCommandBinding(typeof(OrgChartDiagram), binding);

            UndoCommand = new System.Windows.Input.RoutedUICommand();
            // Ctrl+Z is attached to the command itself, so the keystroke raises Undo through the
            // same binding and can-execute check as any button.
            UndoCommand.InputGestures.Add(new System.Windows.Input.KeyGesture(System.Windows.Input.Key.Z, System.Windows.Input.ModifierKeys.Control));
            binding = new System.Windows.Input.CommandBinding(UndoCommand, UndoCommandExecute, CanUndoCommandExecute);
            System.Windows.Input.CommandManager.RegisterClassCommandBinding(typeof(OrgChartDiagram), binding);

            RedoCommand = new System.Windows.Input.RoutedUICommand();
            RedoCommand.InputGestures.Add(new System.Windows.Input.KeyGesture(System.Windows.Input.Key.Y, System.Windows.Input.ModifierKeys.Control));
            binding = new System.Windows.Input.CommandBinding(RedoCommand, RedoCommandExecute, CanRedoCommandExecute);
            System.Windows.Input.CommandManager.RegisterClassCommandBinding(typeof(OrgChartDiagram), binding);

            AddMainSubjectCommand = new System.Windows.Input.RoutedCommand();
            binding = new System.Windows.Input.CommandBinding(AddMainSubjectCommand, AddMainSubjectCommandExecute, CanAddMainSubjectCommandExecute);
            System.Windows.Input.CommandManager.RegisterClassCommandBinding(typeof(OrgChartDiagram), binding);

            AddChildSubjectCommand = new System.Windows.Input.RoutedCommand();
            binding = new System.Windows.Input.CommandBinding(AddChildSubjectCommand, AddChildSubjectCommandExecute, CanAddChildSubjectCommandExecute);
            System.Windows.Input.CommandManager.RegisterClassCommandBinding(typeof(OrgChartDiagram), binding);

            AddOutlineCommand = new System.Windows.Input.RoutedCommand();
            binding = new System.Windows.Input.CommandBinding(AddOutlineCommand, AddOutlineCommandExecute, CanAddOutlineCommandExecute);
            System.Windows.Input.CommandManager.RegisterClassCommandBinding(typeof(OrgChartDiagram), binding);

            InsertAttachFileCommand = new System.Windows.Input.RoutedCommand();
            binding = new System.Windows.Input.CommandBinding(InsertAttachFileCommand, InsertAttachFileCommandExecute, CanInsertAttachFileCommandExecute);
            System.Windows.Input.CommandManager.RegisterClassCommandBinding(typeof(OrgChartDiagram), binding);

            AddQuoteCommand = new System.Windows.Input.RoutedCommand();
            binding = new System.Windows.Input.CommandBinding(AddQuoteCommand, AddQuoteCommandExecute, CanAddQuoteCommandExecute);
            System.Windows.Input.CommandManager.RegisterClassCommandBinding(typeof(OrgChartDiagram), binding);

            HighlightCommand = new System.Windows.Input.RoutedCommand();
            binding = new System.Windows.Input.CommandBinding(HighlightCommand, HighlightCommandExecute, CanHighlightCommandExecute);
            System.Windows.Input.CommandManager.RegisterClassCommandBinding(typeof(OrgChartDiagram), binding);

            SaveDiagramStyleCommand = new System.Windows.Input.RoutedCommand();
            binding = new System.Windows.Input.CommandBinding(SaveDiagramStyleCommand, SaveDiagramStyleCommandExecute, CanSaveDiagramStyleCommandExecute);
            System.Windows.Input.CommandManager.RegisterClassCommandBinding(typeof(OrgChartDiagram), binding);

            DuplicateCommand = new System.Windows.Input.RoutedUICommand();
            DuplicateCommand.InputGestures.Add(new System.Windows.Input.KeyGesture(System.Windows.Input.Key.D, System.Windows.Input.ModifierKeys.Control));
            binding = new System.Windows.Input.CommandBinding(DuplicateCommand, DuplicateCommandExecute, CanDuplicateCommandExecute);
            System.Windows.Input.CommandManager.RegisterClassCommandBinding(typeof(OrgChartDiagram), binding);

            AddToDoCommand = new System.Windows.Input.RoutedCommand();
            binding = new System.Windows.Input.CommandBinding(AddToDoCommand, AddToDoCommandExecute, CanAddToDoCommandExecute);
            System.Windows.Input.CommandManager.RegisterClassCommandBinding(typeof(OrgChartDiagram), binding);
        }

        /// <summary>
        /// Saving the current style is allowed at any time, whatever the diagram holds.
        /// </summary>
        private static void CanSaveDiagramStyleCommandExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private static void SaveDiagramStyleCommandExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The command parameter is expected to be the view model that owns the diagram.
            var viewModel = e.Parameter as OrgDiagramViewModel;
            viewModel.SaveDiagramStyle();

        }
        /// <summary>
        /// Collects one style entry per level into a numbered dictionary and puts the diagram-wide
        /// settings under the "DiagramStyles" key. StyleRuleManager then turns both into a
        /// ThinkingMapStyleDto, the user may pick an image file for its icon, and the result is
        /// added to ThinkingMapStyleCache. Any exception along the way, including a failure to read
        /// the chosen file, skips the cache update and shows the failure message instead.
        /// </summary>
        private void SaveDiagramStyle()
        {

            try
            {
                // Keys 0, 1, 2, 3 and 5 are filled below; key 4 is never added.
                Dictionary<int, ObjectStyleModel> objDit = new Dictionary<int, ObjectStyleModel>();//样式类号
                // Each level's style pairs the first node at that level with the first link whose
                // source is at that level. A missing node or link takes the level's styles from
                // the diagram's default theme, so every level is saved.
                AddLevelStyle(objDit, 0, NodeLevelEnum.Root, NodeLevelEnum.Root, NodeLevelEnum.Root);
                AddLevelStyle(objDit, 1, NodeLevelEnum.First, NodeLevelEnum.First, NodeLevelEnum.First);
                AddLevelStyle(objDit, 2, NodeLevelEnum.Normal, NodeLevelEnum.Normal, NodeLevelEnum.Normal);
                // Key 3 reuses the first-level node and link styles but labels the entry with the
                // Freedom level. Key 5 combines outline node styles with normal-level link styles.
                AddLevelStyle(objDit, 3, NodeLevelEnum.First, NodeLevelEnum.First, NodeLevelEnum.Freedom);

                //概要节点
                AddLevelStyle(objDit, 5, NodeLevelEnum.Outline, NodeLevelEnum.Normal, NodeLevelEnum.Outline);

                // Diagram-wide settings: whether the background surface is shown, the layout type
                // stored as its integer value, and the background colour.
                ObservableDictionary<string, object> diagram = new ObservableDictionary<string, object>();
                StyleDiagramModel diagramInfo = new StyleDiagramModel();
                diagramInfo.IsBackgroundSurfaceVisible = DiagramSource.IsBackgroundSurfaceVisible;
                diagramInfo.TreeLayoutTypeEnum = (int)DiagramSource.LayoutType;
                diagramInfo.HBackgroundColor = DiagramSource.HBackground;
                diagram.Add("DiagramStyles", diagramInfo);

                // The level styles and diagram settings are combined here. This happens before the
                // file dialog, so cancelling the dialog still saves the style.
                ThinkingMapStyleDto style = StyleRuleManager.Instance.CreateDefaultStyleData(objDit, diagram, DataEnum.主题);
                //下面是图片的
                OpenFileDialog fileDialog = new OpenFileDialog();
                // If the dialog is cancelled, Ico keeps whatever CreateDefaultStyleData set.
                if (fileDialog.ShowDialog().Value)
                {
                    // FileMode.Open requires the file to exist. The whole file is read into an
                    // array sized to the file's length.
                    using (System.IO.FileStream fs = new System.IO.FileStream(fileDialog.FileName, System.IO.FileMode.Open))
                    {
                        style.Ico = new byte[fs.Length];
                        fs.Read(style.Ico, 0, style.Ico.Count());
                    }
                }
                // The style is added only after the icon is loaded, so the cached entry already
                // carries the image.
                ThinkingMapStyleCache.Instance.AddStyle(style);
                EvroNix.Windows.TORTAVIOMessageBox.ShowInfo("保存风格成功");
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "保存风格失败");
            }
        }

        /// <summary>
        /// Looks up the first item at nodeLevel and the first link whose source node is at
        /// linkLevel, then stores their styles under key. Dictionary.Add throws if key is already
        /// present, so each key may be used only once per dictionary. SaveDiagramStyle's catch
        /// turns that exception into its failure message.
        /// </summary>
        private void AddLevelStyle(Dictionary<int, ObjectStyleModel> objDit, int key, NodeLevelEnum nodeLevel, NodeLevelEnum linkLevel, NodeLevelEnum styleLevel)
        {
            var node = this.DiagramSource.InternalItems.FirstOrDefault(t => t.Level == nodeLevel);
            var link = this.DiagramSource.InternalLinks.FirstOrDefault(t => t.Source.Level == linkLevel);
            objDit.Add(key, GetObjectStyleModel(node?.Styles ?? GetDefaultLevelStyles(nodeLevel, false), link?.Styles ?? GetDefaultLevelStyles(linkLevel, true), styleLevel));
        }

        /// <summary>
        /// Builds a fresh style dictionary for one level from the diagram's default theme style.
        /// That style is found in ThinkingMapStyleCache by DiagramId and parsed by
        /// StyleRuleManager. If no style data or no style node exists for the level, the result is
        /// empty, except that a link always gets a LineStyle entry. For example, asking for link
        /// styles at a level with no style node returns a dictionary holding only a new LineStyles.
        /// </summary>
        private ObservableDictionary<string, object> GetDefaultLevelStyles(NodeLevelEnum level, bool isLink)
        {
            var styles = new ObservableDictionary<string, object>();
            StyleContentModel styleModel = StyleRuleManager.Instance.GetStyleData(ThinkingMapStyleCache.Instance.GetDiagramDefaultStyle(DiagramSource.DiagramId, DataEnum.主题));
            var styleNode = styleModel?.StyleNodes.FirstOrDefault(t => t.Level == level);
            if (styleNode != null)
            {
                // The entries are copied into a new dictionary, so later adds or removals on it
                // leave the style node's own collections untouched. The values themselves are the
                // same objects.
                foreach (var item in isLink ? styleNode.LinkStyles : styleNode.NodeStyles)
                {
                    styles.Add(item);
                }
            }
            //兜底容错处理
            if (isLink && !styles.ContainsKey("LineStyle"))
            {
                styles.Add("LineStyle", new LineStyles());
            }
            return styles;
        }

        /// <summary>
        /// The decision is left to the view model's CanAddQuote.
        /// </summary>
        private static void CanAddQuoteCommandExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            var viewModel = e.Parameter as OrgDiagramViewModel;
            e.CanExecute = viewModel.CanAddQuote();
        }

        private static void CanHighlightCommandExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            var viewModel = e.Parameter as OrgDiagramViewModel;
            if (viewModel.DiagramSource.SelectedItems != null && viewModel.DiagramSource.SelectedItems.Count() >= 1)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
           
        }


        private static void AddQuoteCommandExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            var viewModel = e.Parameter as OrgDiagramViewModel;
            viewModel.AddQuote();
        }

        private static void HighlightCommandExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
        }

        private static void DuplicateCommandExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
        }
        private static void CanDuplicateCommandExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
          
                e.CanExecute = false;
            
        }
        #region 添加概要节点
        /// <summary>
        /// An outline can be added only when at least one item is selected and none of the selected
        /// items is the root or already an outline. For example, selecting a first-level node
        /// together with an outline disables the command.
        /// </summary>
        private static void CanAddOutlineCommandExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            var viewModel = e.Parameter as OrgDiagramViewModel;
            if (viewModel.DiagramSource.SelectedItems != null && viewModel.DiagramSource.SelectedItems.Count() >= 1)
            {
                if (!viewModel.DiagramSource.SelectedItems.Any(T => T.Level == NodeLevelEnum.Root || T is OutlineViewModel))
                {
                    e.CanExecute = true;
                    return;
                }
            }
            e.CanExecute = false;
        }

        private static void AddOutlineCommandExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            var viewModel = e.Parameter as OrgDiagramViewModel;
            var selectOrgs = viewModel.DiagramSource.SelectedItems;
            viewModel.AddOutlineNodeExecute(selectOrgs);
            // After the outline is added, a tracking event is published through MessageEventBus on
            // the ByryingPoint token, with labels for the module, the event and the operation.
            MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new HCommandTracking { ModuleType = "目标愿景", EventOpera = "概要", OperaType = "使用概要" } });
        }
        #endregion
        /// <summary>
        /// Returning early leaves CanExecute at its default of false, so the command is disabled
        /// when there is no view model or diagram.
        /// </summary>
        private static void CanInsertAttachFileCommandExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            var viewModel = e.Parameter as OrgDiagramViewModel;
            if (viewModel == null || viewModel?.DiagramSource?.Diagram == null)
            {
                return;
            }
            // The check is delegated to the view model, which receives the diagram and the same
            // event arguments, so that method sets CanExecute.
            viewModel.CanAddAttachFileCommandExecute(viewModel.DiagramSource.Diagram, e);
        }
        private static void InsertAttachFileCommandExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            var viewModel = e.Parameter as OrgDiagramViewModel;
            if (viewModel == null || viewModel?.DiagramSource?.Diagram == null)
            {
                return;
            }
            // The attach-file action is called with the diagram and a null second argument.
            viewModel.AddAttachFileCommandExecute(viewModel.DiagramSource.Diagram, null);
        }

        /// <summary>
        /// The selection is read from the diagram's DataContext rather than from
        /// viewModel.DiagramSource. The command is enabled only when at least one item is selected,
        /// every selected item has TextInfoModel content, and not all of them already have a
        /// schedule. Examples: two text nodes with one scheduled enables it; both scheduled
        /// disables it; any non-text item disables it.
        /// </summary>
        private static void CanAddToDoCommandExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            var viewModel = e.Parameter as OrgDiagramViewModel;
            if (viewModel == null || viewModel?.DiagramSource?.Diagram == null)
            {
                return;
            }
            var graphSource = viewModel?.DiagramSource?.Diagram.DataContext as DiagramGraphSource;
            if (graphSource != null && graphSource.SelectedItems.Count() > 0)
            {
                if (graphSource.SelectedItems.All(a => a.Content is TextInfoModel))
                {
                    e.CanExecute = !graphSource.SelectedItems.All(a => (a.Content as TextInfoModel) != null && (a.Content as TextInfoModel).HasSchedule);
                    return;
                }
            }
            e.CanExecute = false;
        }

        private static void AddToDoCommandExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            var viewModel = e.Parameter as OrgDiagramViewModel;
            var graphSource = viewModel?.DiagramSource?.Diagram.DataContext as DiagramGraphSource;
            if (viewModel == null || viewModel?.DiagramSource?.Diagram == null || graphSource == null)
            {
                return;
            }
            // The selection is copied into a new list, so AddCardToNodes works on a snapshot that
            // later selection changes cannot alter.
            viewModel.AddCardToNodes(new CardWidget { Classify = "添加待办" }, new List<OrgTeamViewModel>(graphSource.SelectedItems));
        }

        /// <summary>
        /// Enabled only when the sender's DataContext is a DiagramGraphSource holding at least one
        /// item.
        /// </summary>
        private static void CanLayoutCommandExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            DiagramGraphSource ds = (sender as OrgChartDiagram).DataContext as DiagramGraphSource;
            if (ds != null && ds.InternalItems.Count > 0)
            {

                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }
        /// <summary>
        /// Does nothing while CanUpdateProperty is false. Otherwise each subscriber of
        /// DiagramSelectionChanged is invoked in turn with obj through DynamicInvoke, which wraps
        /// any exception from a subscriber in TargetInvocationException. The diagram's statistics
        /// are recomputed afterwards.
        /// </summary>
        private void SelectionChangedCommandExecute(object obj)
        {
            if (CanUpdateProperty)
            {
                DiagramSelectionChanged?.GetInvocationList().ToList().ForEach(T => T.DynamicInvoke(obj));
                DiagramSource?.DataStatistics();
            }
        }

        /// <summary>
        /// Enabled only when the sender's DataContext is a DiagramGraphSource whose undo/redo
        /// service exists and reports that a redo is possible. A missing service counts as false
        /// through the null-coalescing operator.
        /// </summary>
        private static void CanRedoCommandExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            DiagramGraphSource ds = (sender as OrgChartDiagram).DataContext as DiagramGraphSource;
            if (ds != null)
            {
                if (ds.UndoRedoService?.CanRedo() ?? false)
                {
                    e.CanExecute = true;
                    return;
                }
                e.CanExecute = false;
                return;
            }
            e.CanExecute = false;
        }

        /// <summary>
        /// The redo runs on the parameter view model's DiagramSource, while enablement was decided
        /// from the sender's DataContext.
        /// </summary>
        private static void RedoCommandExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            OrgDiagramViewModel viewModel = e.Parameter as OrgDiagramViewModel;
            if (viewModel != null)
            {
                viewModel.DiagramSource.UndoRedoService.Redo();
            }
        }

        /// <summary>
        /// Mirrors the redo check, using CanUndo on the same service.
        /// </summary>
        private static void CanUndoCommandExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            DiagramGraphSource ds = (sender as OrgChartDiagram).DataContext as DiagramGraphSource;
            if (ds != null)
            {
                if (ds.UndoRedoService?.CanUndo() ?? false)
                {
                    e.CanExecute = true;
                    return;
                }
                e.CanExecute = false;
                return;
            }
            e.CanExecute = false;
        }

        private static void UndoCommandExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            OrgDiagramViewModel viewModel = e.Parameter as OrgDiagramViewModel;
            if (viewModel != null)
            {
                // Undo is called with a null argument.
                viewModel.DiagramSource.UndoRedoService.Undo(null);
            }
        }

        private static void ExportPDFCommandExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            OrgDiagramViewModel viewModel = e.Parameter as OrgDiagramViewModel;
            if (viewModel != null)
            {
                viewModel.ExportPDF();
            }
        }

        private static void ExportCommandExecute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            OrgDiagramViewModel viewModel = e.Parameter as OrgDiagramViewModel;
            if (viewModel != null)
            {
                viewModel.ExportImage();
            }
        }

        /// <summary>
        /// Both image and PDF export require a DiagramGraphSource with at least one item, so an
        /// empty diagram cannot be exported.
        /// </summary>
        private static void CanExportCommandExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            DiagramGraphSource ds = (sender as OrgChartDiagram).DataContext as DiagramGraphSource;
            if (ds != null)
            {
                if (ds.InternalItems.Count == 0)
                {
                    e.CanExecute = false;
                    return;
                }
                e.CanExecute = true;
                return;

            }
            e.CanExecute = false;
        }

        /// <summary>
        /// Asks for a target file, defaulting to SubjectName, and returns at once on cancel.
        /// Otherwise it shows a busy indicator, builds the title, publisher and time captions,
        /// clears the selection, and passes everything to ExportFileExtension.ExportImage. The busy
        /// indicator is closed on both success and failure, and the tracking event is published
        /// after either outcome whenever the dialog was confirmed.
        /// </summary>
        public void ExportImage()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // Three filter entries: PNG, BMP and JPEG.
            saveFileDialog.Filter = "PNG|*.png|BMP|*.bmp|JPEG|*.jpg";
            saveFileDialog.FileName = SubjectName;
            var dialogResult = saveFileDialog.ShowDialog();
            if (dialogResult == true)
            {
                EvroNix.Controls.BusyLoading.ShowBusy();
                try
                {
                    string showName = SubjectName;
                    string showUserName = "";
                    // The time caption uses year-month-day and 24-hour hours and minutes.
                    string showTime = "发布时间：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                    bool isRelease = false;
                    if (SystemContext.User != null && !string.IsNullOrEmpty(SystemContext.User.UserName))
                    {
                        // The publisher caption ends in a separator so it can sit in front of the
                        // time caption. It stays empty when no user or user name is available.
                        showUserName = "发布人：" + SystemContext.User.UserName + " | ";
                    }
                    // Names longer than 15 characters are cut to 15 and get "..." appended. For
                    // example, a 20-character name becomes 18 characters; a name of exactly 15
                    // characters is left unchanged.
                    if (showName.Length > 15)
                    {
                        showName = showName.Substring(0, 15) + "...";
                    }

                    // The tab heading is appended only for a synergy chart, and only when it is
                    // non-empty, differs from the possibly shortened name, and contains neither of
                    // the two marker words. The comparison uses the shortened name, so a long
                    // subject whose tab heading equals the full name still has the heading
                    // appended.
                    if (this.chartDto.HasSynergy && !string.IsNullOrEmpty(this.TabHead) && this.TabHead != showName && !this.TabHead.Contains("副本") && !this.TabHead.Contains("修订"))
                    {
                        showName = showName + " • " + this.TabHead;
                    }
                    if (HasChangedToRelease)
                    {
                        isRelease = true;
                    }
                    //导出前，清除选择状态
                    foreach (var item in DiagramSource.Diagram.Items)
                    {
                        var node = item as OrgTeamViewModel;
                        if (node != null && node.IsSelected)
                        {
                            node.IsSelected = false;
                        }
                    }
                    OrgChartDiagram diagram = DiagramSource.Diagram;
                    if (diagram != null)
                    {
                        // isRelease comes from HasChangedToRelease and is passed to the exporter
                        // together with the file name and the three captions.
                        ExportFileExtension.ExportImage(diagram, isRelease, saveFileDialog.FileName, showName, showUserName, showTime);
                    }
                    EvroNix.Controls.BusyLoading.CloseBusy();
                    MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent, new LightMessageArgs() { Message = "导出成功" }, new MessageEventArgs());
                }
                catch (Exception ex)
                {
                    EvroNix.Controls.BusyLoading.CloseBusy();
                    ExceptionHelper.Show(ex, "导出图片失败。");
                }
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new HCommandTracking { ModuleType = "目标愿景", EventOpera = "导出", OperaType = "导出PNG" } });

            }
        }

        /// <summary>
        /// Makes sure a CacheFiles folder exists under the application base directory. It then
        /// deletes any existing subfolder named hashCode recursively and creates it again empty.
        /// Each call therefore returns an empty folder, and anything written there by an earlier
        /// call for the same hashCode is lost.
        /// </summary>
        private string GetDirPath(string hashCode)
        {
            string mainStr = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CacheFiles");
            if (!System.IO.Directory.Exists(mainStr))
            {
                System.IO.Directory.CreateDirectory(mainStr);
            }
            var tempPath = System.IO.Path.Combine(mainStr, hashCode);
            if (System.IO.Directory.Exists(tempPath))
            {
                System.IO.Directory.Delete(tempPath, true);
            }
            System.IO.Directory.CreateDirectory(tempPath);
            return tempPath;
        }
    }
}
