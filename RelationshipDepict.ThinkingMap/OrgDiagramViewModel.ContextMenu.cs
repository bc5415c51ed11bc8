/*
 * Builds the diagram's right-click menu and keyboard shortcuts, implements the handlers behind
 * several of them, and exports the diagram to PDF. InitContextMenu fills DiagramSource.ContextMenu
 * and DiagramSource.CommandBindingModels side by side. Each visible entry gets a fresh
 * RoutedUICommand as its ClickedCommand, plus a CommandBinding that sends that command to an
 * execute handler and a can-execute handler. Reversible edits such as cut, schedule deletion and
 * quote removal go through GetUndoRedoService as UndoableDelegateCommand closures, which capture
 * the old state before changing nodes. Schedule and reference changes are queued with SynchManage,
 * and usage tracking events are published on MessageEventBus.
 */
#region 命名空间

using Miverio.IA.Client.Auth;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.WebApiClient;
using Microsoft.Win32;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EvroNix.Controls;
using EvroNix.DataSynchronization;
using EvroNix.Schedules;
using EvroNix.Windows;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions;
using Telerik.Windows.Diagrams.Core;
using ContextMenuItem = Miverio.IA.Client.Controls.ContextMenuItem;
using Miverio.IA.Client.Windows;
using SeparateItem = Miverio.IA.Client.Controls.SeparateItem;

#endregion

namespace RelationshipDepict.ThinkingMap
{
    public partial class OrgDiagramViewModel : HViewModelBase
    {
        /// <summary>
        /// Asks for a target path first; cancelling returns before the busy indicator is shown, so
        /// there is nothing to close. Otherwise it builds the title, author and time strings,
        /// deselects team nodes and hands the diagram to ExportFileExtension.ExportPDF, then
        /// reports success or a mapped error.
        /// </summary>
        public void ExportPDF()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // The filter is display text and pattern separated by "|", so the dialog lists only
            // *.pdf files; the suggested name is the subject name.
            saveFileDialog.Filter = "PDF|*.pdf";
            saveFileDialog.FileName = SubjectName;
            // ShowDialog returns a nullable bool; false and null both count as cancel.
            if (saveFileDialog.ShowDialog() != true)
                return;
            BusyLoading.ShowBusy();
            try
            {
                string title = SubjectName;
                // Author stays empty unless a logged-in user with a non-empty name exists, and
                // then it ends with " | " to set it apart from the time string.
                string Author = "";
                // The time part uses a four-digit year, two-digit month and day, and 24-hour hours
                // and minutes from local time at export.
                String CreateDate = "发布时间：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                bool isFinalDoc = false;
                if (SystemContext.User != null && !string.IsNullOrEmpty(SystemContext.User.UserName))
                {
                    Author = "发布人：" + SystemContext.User.UserName + " | ";
                }
                // Long names are cut to 15 characters plus "...": a 20-character subject becomes
                // its first 15 characters followed by three dots, 18 characters in all.
                if (title.Length > 15)
                {
                    title = title.Substring(0, 15) + "...";
                }

                // The tab header is appended only for a synergy chart, when it is non-empty,
                // differs from the title and contains neither "副本" nor "修订". The comparison uses
                // the possibly truncated title, so a header equal to a full name longer than 15
                // characters still counts as different. Example: title "Plan" and header "Q1" give
                // "Plan • Q1".
                if (chartDto.HasSynergy && !string.IsNullOrEmpty(TabHead) && TabHead != title && !TabHead.Contains("副本") && !TabHead.Contains("修订"))
                {
                    title = title + " • " + TabHead;
                }
                // isFinalDoc is passed to the exporter and is true only when HasChangedToRelease
                // is set.
                if (HasChangedToRelease) isFinalDoc = true;

                // Only items that are OrgTeamViewModel and currently selected are changed; every
                // other item keeps its state.
                foreach (var item in DiagramSource.Diagram.Items)
                {
                    var team = item as OrgTeamViewModel;
                    if (team != null && team.IsSelected == true) 
                        team.IsSelected = false;
                }

                // The export is skipped silently when Diagram is null, yet the success message is
                // still shown.
                var diagram = DiagramSource.Diagram;
                if (diagram != null)
                {   
                    ExportFileExtension.ExportPDF(diagram, isFinalDoc, saveFileDialog.FileName, title, Author, CreateDate);
                }

                // CloseBusy is called on this path and again in the catch, so the indicator goes
                // away before either the success notice or the error dialog.
                BusyLoading.CloseBusy();
                MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent, new LightMessageArgs() { Message = $"导出PDF成功" });
                // A second event records the export for usage tracking under the vision module; it
                // carries no sender.
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                {
                    Argument = new HCommandTracking { ModuleType = "目标愿景", EventOpera = "导出", OperaType = "导出PDF" }
                });
            }
            catch (Exception ex)
            {
                BusyLoading.CloseBusy();
                // Both the English and the Chinese text of the file-in-use I/O message are
                // matched, because .NET localizes exception messages to the system language. Any
                // other failure gets the generic export error.
                if (ex.Message.Contains("it is being used by another process") || ex.Message.IndexOf("正由另一进程使用") != -1)
                {
                    ExceptionHelper.Show(ex, "文件已被打开，请关闭后再试！");
                }
                else
                {
                    ExceptionHelper.Show(ex, "导出PDF失败。");
                }
            }
        }

        /// <summary>
        /// 判断是否可以保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void CanSaveCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only when the command parameter is an OrgDiagramViewModel whose
            // IsSaveComplated is true; a null parameter or any other type disables saving.
            OrgDiagramViewModel ctx = e.Parameter as OrgDiagramViewModel;
            if (ctx != null)
            {
                if (ctx.IsSaveComplated == false)
                {
                    e.CanExecute = false;
                    return;
                }

                e.CanExecute = true;
                return;
            }

            e.CanExecute = false;
            return;
        }

        /// <summary>
        /// 保存时的处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void SaveCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // A parameter that isn't an OrgDiagramViewModel is ignored and nothing is saved.
            OrgDiagramViewModel ctx = e.Parameter as OrgDiagramViewModel;
            if (ctx != null)
            {
                ctx.Save();
            }

            return;
        }

        private static void AddMainSubjectCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            OrgDiagramViewModel ctx = e.Parameter as OrgDiagramViewModel;
            // FirstOrDefault yields null for an empty selection. The paired can-execute check
            // enables this only when exactly one node is selected and it is neither an outline
            // node nor the root.
            OrgTeamViewModel selectedItem = ctx.DiagramSource.SelectedItems.FirstOrDefault();
            ctx.AddSameNode(selectedItem);
        }

        private static void CanAddMainSubjectCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            OrgDiagramViewModel ctx = e.Parameter as OrgDiagramViewModel;

            // Requires exactly one selected node that is not an OutlineViewModel and whose Level
            // is not Root; selecting only the root, or two nodes, leaves the command disabled.
            if (ctx.DiagramSource.SelectedItems.Count() == 1 && ctx.DiagramSource.SelectedItems.First() is OutlineViewModel == false)
            {
                OrgTeamViewModel node = ctx.DiagramSource.SelectedItems.First();
                if (node != null && node.Level != NodeLevelEnum.Root)
                {
                    e.CanExecute = true;
                    return;
                }
            }

            e.CanExecute = false;
        }

        private static void AddChildSubjectCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            OrgDiagramViewModel ctx = e.Parameter as OrgDiagramViewModel;

            // Passes the first selected node to AddChildNode; unlike the same-level command, the
            // paired check allows the root here.
            OrgTeamViewModel selectedItem = ctx.DiagramSource.SelectedItems.FirstOrDefault();
            ctx.AddChildNode(selectedItem);
        }

        private static void CanAddChildSubjectCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            OrgDiagramViewModel ctx = e.Parameter as OrgDiagramViewModel;
            // One selected non-outline node of any level, root included, enables the command; a
            // null selection list disables it.
            if (ctx.DiagramSource.SelectedItems != null && ctx.DiagramSource.SelectedItems.Count() == 1 && ctx.DiagramSource.SelectedItems.First() is OutlineViewModel == false)
            {
                e.CanExecute = true;
                return;
            }

            e.CanExecute = false;
        }

        /// <summary>
        /// Holds the menu built by AddContextMenuItem, which is separate from
        /// DiagramSource.ContextMenu. The setter raises change notification so a bound view picks
        /// up a replaced collection.
        /// </summary>
        public ObservableCollection<ContextMenuItem> ContextMenuList
        {
            get => _ContextMenuList;

            set
            {
                _ContextMenuList = value;
                OnPropertyChanged("ContextMenuList");
            }
        }

        private void AddContextMenuItem(string header, object icon, Action<object> execute)
        {
            var menuItem = new ContextMenuItem()
            {
                Header = header,
                Icon = icon,
            };
            // The action is wrapped in a Telerik DelegateCommand and the item is appended to
            // ContextMenuList, which must already exist; InitContextMenu creates the list before
            // adding to it.
            menuItem.ClickedCommand = new Telerik.Windows.Controls.DelegateCommand(execute);
            ContextMenuList.Add(menuItem);
        }

        public void InitContextMenu()
        {
            // Both collections are replaced rather than cleared, so calling this again rebuilds
            // the menu and bindings from scratch instead of appending duplicates.
            DiagramSource.IsContextMenuEnabled = true;
            DiagramSource.CommandBindingModels = new List<CommandBinding>();
            DiagramSource.ContextMenu = new ObservableCollection<ContextMenuItem>();

            //新增一级子分支
            ContextMenuItem s1 = null;
            RoutedUICommand routedUiCommand = null;
            CommandBinding commandBinding = null;

            object icon = null;
            // TryFindResource returns null when the key is missing, so an absent icon leaves the
            // item without an image instead of throwing.
            icon = Application.Current.TryFindResource("img_main_subject_25x25_red");
            s1 = new ContextMenuItem()
            {
                Header = "新增同级主题",
                InputGestureText = "Enter",
                Icon = icon,
            };
            // Each entry gets its own RoutedUICommand instance, so no two bindings share a
            // command.
            routedUiCommand = new RoutedUICommand();
            // InputGestureText is only the label shown in the menu; the key actually handled is
            // the gesture added to the command, here Enter with no modifiers.
            routedUiCommand.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.Enter, ModifierKeys.None));
            s1.ClickedCommand = routedUiCommand;
            // The binding links the command to AddSameLevelCommandExecute and
            // CanAddSameLevelCommandExecute. The item and its binding are added together, so each
            // entry and its handlers stay in step.
            commandBinding = new CommandBinding(routedUiCommand, AddSameLevelCommandExecute, CanAddSameLevelCommandExecute);

            DiagramSource.ContextMenu.Add(s1);
            DiagramSource.CommandBindingModels.Add(commandBinding);

            //新增子分支
            icon = Application.Current.TryFindResource("img_child_subject_25x25_red");
            s1 = new ContextMenuItem()
            {
                Header = "新增子主题",
                InputGestureText = "Tab",
                Icon = icon,
            };
            routedUiCommand = new RoutedUICommand();
            // Tab with no modifiers is registered as the gesture for adding a child.
            routedUiCommand.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.Tab, ModifierKeys.None));
            s1.ClickedCommand = routedUiCommand;
            commandBinding = new CommandBinding(routedUiCommand, AddChildLevelCommandExecute, CanAddChildLevelCommandExecute);

            DiagramSource.ContextMenu.Add(s1);
            DiagramSource.CommandBindingModels.Add(commandBinding);

            //引用目标愿景
            icon = Application.Current.TryFindResource("img_thinkmap_quote");
            s1 = new ContextMenuItem()
            {
                Header = "引用目标愿景",
                Icon = icon
            };
            // Entries without a gesture, like this one, can only be reached through the menu;
            // CanAddQuote decides whether it is enabled.
            routedUiCommand = new RoutedUICommand();
            s1.ClickedCommand = routedUiCommand;
            commandBinding = new CommandBinding(routedUiCommand, AddQuote, CanAddQuote);
            DiagramSource.ContextMenu.Add(s1);
            DiagramSource.CommandBindingModels.Add(commandBinding);

            //添加描述
            icon = Application.Current.TryFindResource("Icon_Description");
            s1 = new ContextMenuItem()
            {
                Header = "添加描述",
                Icon = icon
            };
            routedUiCommand = new RoutedUICommand();
            s1.ClickedCommand = routedUiCommand;
            commandBinding = new CommandBinding(routedUiCommand, AddDescriptionCommandExecute, CanAddDescriptionCommandExecute);
            DiagramSource.ContextMenu.Add(s1);
            DiagramSource.CommandBindingModels.Add(commandBinding);

            //添加附件
            icon = Application.Current.TryFindResource("img_brain_insert_attachfile");
            s1 = new ContextMenuItem()
            {
                Header = "插入附件",
                Icon = icon
            };
            routedUiCommand = new RoutedUICommand();
            s1.ClickedCommand = routedUiCommand;
            commandBinding = new CommandBinding(routedUiCommand, AddAttachFileCommandExecute, CanAddAttachFileCommandExecute);
            DiagramSource.ContextMenu.Add(s1);
            DiagramSource.CommandBindingModels.Add(commandBinding);

            // A SeparateItem gets no command or binding; it only splits groups of entries in the
            // menu.
            s1 = new SeparateItem();
            DiagramSource.ContextMenu.Add(s1);

            // 保存风格
            icon = Application.Current.TryFindResource("rs_img_save_style");
            s1 = new ContextMenuItem()
            {
                Header = "保存风格",
                Icon = icon
            };
            routedUiCommand = new RoutedUICommand();
            s1.ClickedCommand = routedUiCommand;
            commandBinding = new CommandBinding(routedUiCommand, SaveStyleExecute, CanSaveStyleCommandExecute);
            DiagramSource.ContextMenu.Add(s1);
            DiagramSource.CommandBindingModels.Add(commandBinding);


            s1 = new SeparateItem();
            DiagramSource.ContextMenu.Add(s1);


            //保存整个画布
            s1 = new ContextMenuItem()
            {
                Header = "保存",
                InputGestureText = "Ctrl+S"
            };
            routedUiCommand = new RoutedUICommand();
            routedUiCommand.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.S, ModifierKeys.Control));
            s1.ClickedCommand = routedUiCommand;
            // Only this binding goes into CommandBindingModels; the item is not added to
            // DiagramSource.ContextMenu, so save has its Ctrl+S gesture but no entry in this menu.
            commandBinding = new CommandBinding(routedUiCommand, SaveAllCommandExecute, CanSaveAllCommandExecute);
            DiagramSource.CommandBindingModels.Add(commandBinding);

            //全选
            icon = Application.Current.TryFindResource("Menu_Icon_SelectAll");
            s1 = new ContextMenuItem()
            {
                Header = "全选",
                InputGestureText = "Ctrl+A",
                Icon = icon
            };
            routedUiCommand = new RoutedUICommand();
            routedUiCommand.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.A, ModifierKeys.Control));
            s1.ClickedCommand = routedUiCommand;
            commandBinding = new CommandBinding(routedUiCommand, SelectAllCommandExecute, CanSelectAllCommandExecute);
            DiagramSource.ContextMenu.Add(s1);
            DiagramSource.CommandBindingModels.Add(commandBinding);


            //剪切
            icon = Application.Current.TryFindResource("Menu_Icon_Cut");
            // Cut, copy and paste follow the same pattern with Ctrl+X, Ctrl+C and Ctrl+V gestures.
            s1 = new ContextMenuItem()
            {
                Header = "剪切",
                InputGestureText = "Ctrl+X",
                Icon = icon
            };
            routedUiCommand = new RoutedUICommand();
            routedUiCommand.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.X, ModifierKeys.Control));
            s1.ClickedCommand = routedUiCommand;
            commandBinding = new CommandBinding(routedUiCommand, CutCommandExecute, CanCutCommandExecute);
            DiagramSource.ContextMenu.Add(s1);
            DiagramSource.CommandBindingModels.Add(commandBinding);


            //复制
            icon = Application.Current.TryFindResource("Menu_Icon_Copy");
            s1 = new ContextMenuItem()
            {
                Header = "复制",
                InputGestureText = "Ctrl+C",
                Icon = icon
            };
            routedUiCommand = new RoutedUICommand();
            routedUiCommand.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.C, ModifierKeys.Control));
            s1.ClickedCommand = routedUiCommand;
            commandBinding = new CommandBinding(routedUiCommand, CopyCommandExecute, CanCopyCommandExecute);
            DiagramSource.ContextMenu.Add(s1);
            DiagramSource.CommandBindingModels.Add(commandBinding);


            //粘贴
            icon = Application.Current.TryFindResource("Menu_Icon_Paste");
            s1 = new ContextMenuItem()
            {
                Header = "粘贴",
                InputGestureText = "Ctrl+V",
                Icon = icon
            };
            routedUiCommand = new RoutedUICommand();
            routedUiCommand.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.V, ModifierKeys.Control));
            s1.ClickedCommand = routedUiCommand;
            commandBinding = new CommandBinding(routedUiCommand, PasteCommandExecute, CanPasteCommandExecute);
            DiagramSource.ContextMenu.Add(s1);
            DiagramSource.CommandBindingModels.Add(commandBinding);


            //删除事项
            icon = Application.Current.TryFindResource("Menu_Icon_DeleteSchedule");
            s1 = new ContextMenuItem()
            {
                Header = "删除事项",
                InputGestureText = "",
                Icon = icon
            };
            routedUiCommand = new RoutedUICommand();
            s1.ClickedCommand = routedUiCommand;
            // No gesture is registered and the label is empty, so schedule deletion is menu-only.
            commandBinding = new CommandBinding(routedUiCommand, DeleteScheduleCommandExecute, CanDeletelScheduleCommandExecute);
            DiagramSource.ContextMenu.Add(s1);
            DiagramSource.CommandBindingModels.Add(commandBinding);

            //删除
            icon = Application.Current.TryFindResource("Menu_Icon_Delete");
            s1 = new ContextMenuItem()
            {
                Header = "删除",
                InputGestureText = "Delete",
                Icon = icon
            };
            routedUiCommand = new RoutedUICommand();
            // Plain Delete and Ctrl+Delete are separate gestures bound to different handlers:
            // Delete goes to DeleteCommandExecute, and Ctrl+Delete goes to
            // DeleteOnlySeletedCommandExecute.
            routedUiCommand.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.Delete, ModifierKeys.None));
            s1.ClickedCommand = routedUiCommand;
            commandBinding = new CommandBinding(routedUiCommand, DeleteCommandExecute, CanDeletelCommandExecute);
            DiagramSource.ContextMenu.Add(s1);
            DiagramSource.CommandBindingModels.Add(commandBinding);

            // 删除零散主题
            icon = Application.Current.TryFindResource("Menu_Icon_Delete");
            s1 = new ContextMenuItem()
            {
                Header = "删除单个主题",
                InputGestureText = "Ctrl+Del",
                Icon = icon
            };
            routedUiCommand = new RoutedUICommand();
            routedUiCommand.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.Delete, ModifierKeys.Control));
            s1.ClickedCommand = routedUiCommand;
            commandBinding = new CommandBinding(routedUiCommand, DeleteOnlySeletedCommandExecute, CanDeletelOnlySeletedCommandExecute);
            DiagramSource.ContextMenu.Add(s1);
            DiagramSource.CommandBindingModels.Add(commandBinding);

            s1 = new SeparateItem();
            DiagramSource.ContextMenu.Add(s1);

            // 另存为模板
            icon = Application.Current.TryFindResource("img_thinkmap_template");
            s1 = new ContextMenuItem()
            {
                Header = "保存为模板",
                InputGestureText = "",
                Icon = icon

            };
            routedUiCommand = new RoutedUICommand();
            s1.ClickedCommand = routedUiCommand;
            commandBinding = new CommandBinding(routedUiCommand, SaveToTemplateCommandExecute, CanSaveToTemplateCommandExecute);
            DiagramSource.ContextMenu.Add(s1);
            DiagramSource.CommandBindingModels.Add(commandBinding);

            #region 添加菜单指令无界面

            // Registers a command with no menu entry. Key.Divide is the numeric keypad slash, so
            // the gesture is Ctrl plus that key; the command is also kept in DuplicateCommand.
            DuplicateCommand = new RoutedUICommand();
            DuplicateCommand.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.Divide, ModifierKeys.Control));
            commandBinding = new CommandBinding(DuplicateCommand, DuplicateCommandExecute, CanDuplicateCommandExecute);

            DiagramSource.CommandBindingModels.Add(commandBinding);
            #endregion

            // The tab menu is created after the diagram menu and must exist before
            // AddContextMenuItem appends to it.
            ContextMenuList = new ObservableCollection<ContextMenuItem>();
            // The close item is added without an icon.
            icon = null;
            AddContextMenuItem("关闭", icon, CloseTabCommandExecute);
        }

        private void CanCutCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled when at least one node is selected and not all of them are the root: the
            // root plus a child enables cut, but the root alone does not.
            if (DiagramSource.SelectedItems.Count() > 0)
            {
                if (!DiagramSource.SelectedItems.All(T => T.Level == NodeLevelEnum.Root))
                {
                    e.CanExecute = true;
                    return;
                }
            }
            e.CanExecute = false;
        }

        private void CutCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            Cut();
        }

        internal void Cut()
        {
            // Copy and delete run inside one undo transaction that ends when the using block
            // disposes it. Copy goes first so the selection is captured before the nodes are
            // removed. Both handlers are called with a null sender and null arguments.
            using (GetUndoRedoService.BeginTransaction(""))
            {
                this.CopyCommandExecute(null, null);
                this.DeleteCommandExecute(null, null);
            }
        }

        private void CanDeletelScheduleCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var ctx = ((OrgChartDiagram)sender).DataContext as DiagramGraphSource;
            // Enabled when any selected node holds a TextInfoModel whose HasSchedule is true;
            // other selected nodes don't block it.
            e.CanExecute = DiagramSource.SelectedItems.Any(x => ((x.Content as TextInfoModel) != null && (x.Content as TextInfoModel).HasSchedule));
        }

        private void DeleteScheduleCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Deletion needs explicit confirmation. Only a true result continues, so a cancelled
            // or dismissed dialog leaves everything unchanged.
            var result = TORTAVIOMessageBox.ShowConfirm("确认删除事项任务？", DialogInfoTypes.Warning);
            if (result != true)
            {
                return;
            }
            var ctx = ((OrgChartDiagram)sender).DataContext as DiagramGraphSource;
            // The selection is copied to a list once, so later redo and undo act on these same
            // nodes even after the selection changes.
            var oldItems = ctx.SelectedItems.ToList();
            // Holds schedule snapshots keyed by SyncId and is shared by the redo and undo
            // closures; undo restores only the nodes found here.
            Dictionary<string, ScheduleDto> oldSchedulesDic = new Dictionary<string, ScheduleDto>();
            UndoableDelegateCommand deleteCommand = new UndoableDelegateCommand(DeleteItems, redo =>
            {
                List<ScheduleDto> nodeSchedules = new List<ScheduleDto>();
                foreach (var team in oldItems)
                {
                    var item = team.Content as TextInfoModel;
                    if (item != null && item.HasSchedule)
                    {
                        item.HasSchedule = false;
                        item.IsRevertFromDeleted = false;

                        // A snapshot is stored only the first time, so a redo after an undo keeps
                        // the original schedule. If two selected nodes share a SyncId, the first
                        // one's snapshot is kept.
                        if (!oldSchedulesDic.ContainsKey(item.SyncId))
                        {
                            oldSchedulesDic.Add(item.SyncId, item.GetScheduleDto());
                        }
                        // The snapshot and PreHandleScheduleDto are both taken before
                        // RemoveSchedule clears the node's schedule.
                        nodeSchedules.Add(PreHandleScheduleDto(item));
                        item.RemoveSchedule();
                    }
                }
                // The sync queue and the tracking event are touched only when at least one node
                // actually had a schedule; deletions are queued as DeleteWithLinkTo.
                if (nodeSchedules.Count > 0)
                {
                    SynchManage.Instance.PushDeleteScheduleToQueue(nodeSchedules, ScheduleOperateEnum.DeleteWithLinkTo);
                    MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new HCommandTracking { ModuleType = "事项", EventOpera = "事项节点", OperaType = "右键删除事项" } });
                }
            }, undo =>
            {
                List<ScheduleDto> nodeSchedules = new List<ScheduleDto>();
                foreach (var team in oldItems)
                {
                    var item = team.Content as TextInfoModel;
                    if (item != null && oldSchedulesDic.ContainsKey(item.SyncId))
                    {
                        // Only nodes with a stored snapshot get HasSchedule set to true and
                        // are queued, so undo marks only nodes that had a schedule.
                        item.UpdateSchedule(oldSchedulesDic[item.SyncId]);
                        item.HasSchedule = true;
                        item.IsRevertFromDeleted = true;
                        nodeSchedules.Add(PreHandleScheduleDto(item));
                    }
                }
                if (nodeSchedules.Count > 0)
                {
                    // Restored schedules are queued as RevertFromDeleted, and no tracking event is
                    // published on undo.
                    SynchManage.Instance.PushDeleteScheduleToQueue(nodeSchedules, ScheduleOperateEnum.RevertFromDeleted);
                }
            });
            GetUndoRedoService.ExecuteCommand(deleteCommand);
        }

        private void AddQuote(object sender, ExecutedRoutedEventArgs e)
        {
            AddQuote();
        }

        private void AddQuote()
        {
            // Uses the first selected node; CanAddQuote has already required exactly one selected
            // text node without a reference.
            var textModel = DiagramSource.SelectedItems.FirstOrDefault().Content as TextInfoModel;
            // The dialog receives, in this order, the node's Id, its subject text, this diagram's
            // Id and MasterId.
            var quoteViewParam = new List<string> { textModel.Id, textModel.SubjectText, Id, MasterId };
            this.NavigationService.OpenWindow<EvroNix.Windows.DialogWindow>(new Uri("tortavio://AddQuoteViewModel"), null, quoteViewParam, false, true);
        }

        private void CanAddQuote(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanAddQuote();
        }

        private bool CanAddQuote()
        {
            // A null DiagramSource, or a selection count other than one, disables the command. The
            // single selected node must hold a TextInfoModel that has no diagram reference yet.
            if (DiagramSource != null && DiagramSource.SelectedItems.Count() == 1)
            {
                var item = DiagramSource.SelectedItems.FirstOrDefault().Content as TextInfoModel;
                if (item != null && !item.HasDiagaramReference)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reverses the reference test in CanAddQuote, and reads the selection from the sender's
        /// DataContext.
        /// </summary>
        private void CanRemoveQuoteCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var ctx = ((OrgChartDiagram)sender).DataContext as DiagramGraphSource;
            if (ctx != null && ctx.SelectedItems.Count() == 1)
            {
                var item = ctx.SelectedItems.FirstOrDefault().Content as TextInfoModel;
                if (item != null && item.HasDiagaramReference)
                {
                    e.CanExecute = true;
                    return;
                }
            }
            e.CanExecute = false;
        }

        private void RemoveQuoteCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            var ctx = ((OrgChartDiagram)sender).DataContext as DiagramGraphSource;
            if (ctx != null && ctx.SelectedItems.Count() == 1)
            {
                var item = ctx.SelectedItems.FirstOrDefault().Content as TextInfoModel;
                if (item != null && item.HasDiagaramReference)
                {
                    // The checks above use the sender's DataContext, but the node that gets
                    // changed is read again from this.DiagramSource.
                    var node = DiagramSource.SelectedItems.FirstOrDefault().Content as TextInfoModel;
                    if (node != null)
                    {
                        // The old reference id is captured before the command runs so that undo
                        // can put it back.
                        var old = node.ReferenceDiagramId;
                        // Both redo and undo push an EditReferenceDiagramId change, so the sync
                        // queue sees the clearing and the restoring alike.
                        UndoableDelegateCommand command = new UndoableDelegateCommand(UpdateItem, r =>
                        {
                            node.ReferenceDiagramId = string.Empty;
                            this.PushScheduleChanged(node, ScheduleOperateEnum.EditReferenceDiagramId);
                        }, u =>
                        {
                            node.ReferenceDiagramId = old;
                            this.PushScheduleChanged(node, ScheduleOperateEnum.EditReferenceDiagramId);
                        });
                        GetUndoRedoService.ExecuteCommand(command);
                        // Published once after execution; a later undo or redo of this command
                        // publishes no tracking event.
                        MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new HCommandTracking { ModuleType = "目标愿景", EventOpera = "引用", OperaType = "解除引用" } });
                    }
                }
            }
        }


    }
}
