/*
 * Applies a saved template to the current diagram, and deletes and renames template files in the
 * local custom-template folder. It also edits or deletes a node's description, removes a node's
 * diagram reference, and manages focus when the description popup opens and closes. Applying a
 * template clears the canvas and rebuilds it from the template's stored data in a fixed order.
 * First non-outline root nodes and their children are added, then links, then outline roots, and
 * finally layout and style. Edits to descriptions and references go through undoable commands, and
 * scheduled nodes push their changes through PushScheduleChanged.
 */
#region UsingDirectives

using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using Telerik.Windows.Diagrams.Core;

using EvroNix.DataSynchronization;
using EvroNix.Schedules;
using EvroNix.Schedules.Model;
using EvroNix.Windows;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Import;
using TemplateModel = RelationshipDepict.Dto.TemplateModel;

#endregion

namespace RelationshipDepict.ThinkingMap
{
    partial class OrgDiagramViewModel
    {
        #region 模板操作（应用/保存/删除/重命名）
        /// <summary>
        /// 应用模板
        /// </summary>
        private void TemplateApplyCommandexecute(object obj)
        {
            // Nothing can be applied without a canvas, and the command parameter must be the
            // clicked card, whose DataContext carries the template.
            if (DiagramSource == null) return;
            if (obj is not RelationshipDepict.ThinkingMap.CardWidget cardWidget) return;
            if (cardWidget.DataContext is TemplateModel dto)
            {
                try
                {

                    // The prompt warns that applying overwrites the canvas and cannot be undone; a
                    // null or false result (dialog dismissed or cancelled) leaves the diagram
                    // untouched.
                    bool? dialogResult = TORTAVIOMessageBox.ShowConfirm("应用模板，将覆盖当前画布并不能撤销\r\n确认应用？");

                    if (dialogResult is not true) return;
                    // The whole rebuild runs inside one undo/redo transaction; the history is
                    // cleared afterwards, so the overwrite really cannot be undone.
                    using (var tran = GetUndoRedoService.BeginTransaction(""))
                    {
                        try
                        {
                            // Info is replaced before Deserialize so the template's nodes and
                            // links fill a fresh DiagramInfo, and all existing shapes and links
                            // are deleted so nothing from the old diagram survives.
                            Info = new DiagramInfo();
                            DiagramSource.DeleteItems(DiagramSource.InternalItems.ToArray());
                            DiagramSource.DeleteLinks(DiagramSource.InternalLinks.ToArray());
                            string templateData = DiagramJsonExt.GetTemplateDateStr(dto.DiagramData);
                            Deserialize(templateData);
                            foreach (var node in Info.Nodes)
                            {
                                // Only text nodes that carried a schedule in the template are
                                // reset. Each gets a new ScheduleId and this diagram's ids, the
                                // current user as creator, an empty participant list and no cloud
                                // id or reference. It is then pushed as a schedule change, so the
                                // copy never points at the template author's schedule.
                                if (node.Content is TextInfoModel textModel && textModel.HasSchedule)
                                {
                                    textModel.HasSchedule = true;
                                    textModel.IsSendByMe = true;
                                    textModel.ScheduleId = System.Guid.NewGuid().ToString();
                                    textModel.MasterDiagramId = MasterId;
                                    textModel.DiagramId = chartDto.DiagramId;
                                    textModel.CloudScheduleId = string.Empty;
                                    textModel.CreateTime = DateTime.Now;
                                    textModel.CreatorId = SystemContext.User.UserID;
                                    textModel.Operator = SynchManage.Instance.FindBySyncId(textModel.CreatorId);
                                    textModel.ScheduleState = ScheduleStates.None;
                                    textModel.Participants = new System.Collections.ObjectModel.ObservableCollection<SyncScheduleParticipant>();

                                    textModel.ModifierId = SystemContext.User?.UserID;
                                    textModel.CreatorId = SystemContext.User?.UserID;

                                    textModel.HasDiagaramReference = false;
                                    textModel.QuoteName = string.Empty;
                                    PushScheduleChanged(textModel, ScheduleOperateEnum.ReferenceitsOwnchart);
                                }
                                // A colour whose alpha is not 128 is copied into the matching
                                // H-prefixed property and replaced by ARGB(128,0,0,0). A colour
                                // already at alpha 128 is skipped, so its saved H value is not
                                // overwritten. The same rule applies to icon stroke, font
                                // background, font foreground and the optional outline stroke.
                                if (node.AppearanceStyle.IconBackground.A != 128)
                                {
                                    node.AppearanceStyle.HIconBackground = new StyleColorModel(node.AppearanceStyle.IconBackground);
                                    node.AppearanceStyle.IconBackground = Color.FromArgb(128, 0, 0, 0);
                                }
                                if (node.AppearanceStyle.IconStroke.A != 128)
                                {
                                    node.AppearanceStyle.HIconStroke = new StyleColorModel(node.AppearanceStyle.IconStroke);
                                    node.AppearanceStyle.IconStroke = Color.FromArgb(128, 0, 0, 0);
                                }
                                if (node.FontStyle.Background.A != 128)
                                {
                                    node.FontStyle.HBackground = new StyleColorModel(node.FontStyle.Background);
                                    node.FontStyle.Background = Color.FromArgb(128, 0, 0, 0);
                                }
                                if (node.FontStyle.Foreground.A != 128)
                                {
                                    node.FontStyle.HForeground = new StyleColorModel(node.FontStyle.Foreground);
                                    node.FontStyle.Foreground = Color.FromArgb(128, 0, 0, 0);
                                }
                                if (node.OutlineStyles != null && node.OutlineStyles.Stroke.A != 128)
                                {
                                    node.OutlineStyles.HStroke = new StyleColorModel(node.OutlineStyles.Stroke);
                                    node.OutlineStyles.Stroke = Color.FromArgb(128, 0, 0, 0);
                                }
                            }

                            // Roots are nodes with no parent id, taken in Sort order. For example,
                            // roots A(Sort 2), B(Sort 1, outline) and C(Sort 0) give C, B, A; C
                            // and A are added now and B only after the links.
                            var roots = Info.Nodes.Where(T => string.IsNullOrEmpty(T.ParentNodeId)).OrderBy(T => T.Sort).ToList();
                            // This query is deferred and is only enumerated after the links are
                            // built; it reads the finished roots list, which is not changed in
                            // between.
                            var outlineRoots = roots.Where(T => T.Content is OutlineNodeInfoModel);
                            List<OrgTeamViewModel> rootItems = new List<OrgTeamViewModel>();
                            OrgTeamViewModel orgRoot = null;

                            foreach (var node in roots)
                            {
                                // Outline roots are skipped here and added after LinkSort, so
                                // links are created only between the organisation nodes already on
                                // the canvas.
                                if (node.Content is OutlineNodeInfoModel) continue;
                                orgRoot = DiagramSource.AddNodeItem(null, node, false);
                                rootItems.Add(orgRoot);
                            }
                            foreach (var orgRootVM in rootItems)
                            {
                                // Each root's subtree is built from the full node list ordered by
                                // ZIndex, so children are added in stacking order.
                                InitChildNode(orgRootVM, Info.Nodes.OrderBy(T => T.ZIndex).ToList());
                            }

                            //链接
                            foreach (var link in Info.Links)
                            {
                                // Link ends are found by id among the shapes already added; an id
                                // with no matching shape yields null, which is passed to
                                // AddLinkItem as is.
                                OrgTeamViewModel source = DiagramSource.InternalItems.FirstOrDefault(t => t.Id == link.SourceId);
                                OrgTeamViewModel target = DiagramSource.InternalItems.FirstOrDefault(t => t.Id == link.TargetId);

                                if (link.Content is ManualRelationLink contentManual)
                                {
                                    // Manual relation links get the lowest possible index and take
                                    // their cap, thickness and highlight stroke from the stored
                                    // LineStyle, because they were saved with the priority and
                                    // index of temporary links.
                                    link.Index = Int32.MinValue; //存储的链接的优先级包括index都是按照临时链接的进行存储，这里统一处理。
                                    contentManual.CapDirection = link.LineStyle.CapType;
                                    contentManual.StrokeThickness = link.LineStyle.StrokeThickness;
                                    contentManual.HStrokeColor = link.LineStyle.HStroke;
                                }

                                // The created link's LineStyle entry is set to the stored style so
                                // it draws as it did in the template.
                                DiagramSource.AddLinkItem(link, source, target, true).Styles["LineStyle"] = link.LineStyle;
                            }
                            DiagramSource.LinkSort();
                            foreach (var node in outlineRoots)
                            {
                                orgRoot = DiagramSource.AddNodeItem(null, node, false);
                            }

                            // Once every item exists, line indexes, node sort order and statistics
                            // are recomputed, and the saved layout type is applied before styling.
                            DiagramSource.ResetLinesIndex();
                            DiagramSource.ResetNodeSort();
                            DiagramSource.DataStatistics();
                            SetDiagramSourceInfo();
                            LayoutSet(this.Info.LayoutType);

                            RelationshipDepict.Dto.ThinkingMapStyleDto styleDto = ThinkingMapStyleCache.Instance.GetStyleById(dto.ThemeId);
                            // Only a system-preinstalled theme becomes the diagram's default
                            // style; other theme ids, or ids with no cached style, leave the
                            // default unchanged.
                            if (styleDto != null && styleDto.IsSystemPreinstall)
                            {
                                ThinkingMapStyleCache.Instance.SetDiagramDefaultStyle(DiagramSource.DiagramId, styleDto.Id);
                            }
                            StyleDefaultFresh(null, null);
                            AutoLayout();
                            // AutoFit is queued at Background priority so it runs after the work
                            // already queued at higher priority, once the new shapes are in place.
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                DiagramSource.Diagram.AutoFit(default(Thickness), true);
                            }), System.Windows.Threading.DispatcherPriority.Background);

                            // Listeners learn the diagram was reloaded only after a successful
                            // rebuild.
                            DiagramLoaded?.Invoke(this);
                        }
                        catch (Exception)
                        {
                            // On failure the method returns before the history is cleared and
                            // before the tracking event is published.
                            TORTAVIOMessageBox.ShowInfo("应用模板失败");
                            return;
                        }
                    }
                    // Clearing here, after the transaction has been disposed, drops everything on
                    // the undo stack, including the rebuild itself.
                    DiagramSource.UndoRedoService.Clear();
                    MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                    {
                        Argument = new HCommandTracking()
                        {
                            ModuleType = "组件面板",
                            EventOpera = "模板",
                            OperaType = "应用模板"
                        },
                    });
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 删除模板
        /// </summary>
        private void TemplateDeleteCommandExecute(object obj)
        {
            // The parameter is the template itself rather than a card; a cancelled confirmation
            // returns before any file is touched.
            if (obj is TemplateModel dto)
            {
                try
                {
                    bool? dialogResult = TORTAVIOMessageBox.ShowConfirm("确认删除模板？");
                    if (dialogResult is not true) return;

                    // The template file is named by its Id plus the template suffix inside the
                    // custom-template folder. A missing file is not an error: the list is still
                    // refreshed and the tracking event is still sent.
                    string path = Path.Combine(FileAndFolderConstants.LocalApplicationCustomTemplatePath, dto.Id + FileAndFolderConstants.TemplateFileSuffix);
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    MessageEventBus.Instance.Publish(MessageTokens.RefreshTemplateListEvent, this);
                    MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                    {
                        Argument = new HCommandTracking()
                        {
                            ModuleType = "组件面板",
                            EventOpera = "模板",
                            OperaType = "模板删除"
                        },
                    });
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Renaming opens the save-template dialog with the title set to rename and the current
        /// name filled in; nothing changes unless the dialog confirms.
        /// </summary>
        private void TemplateRenameCommandExecute(object obj)
        {
            if (obj is RelationshipDepict.Dto.TemplateModel template)
            {
                this.NavigationService.OpenWindow<DialogWindow>(new Uri("tortavio://SaveTemplateViewModel"), (para) =>
                {
                    if (para is SaveTemplateViewModel windowVm)
                    {
                        windowVm.Name = "重命名";
                        windowVm.TemplateName = template.Name;
                        // On confirm, the new name is written to the template and the template is
                        // saved again to the custom folder. The tracking event is sent only on
                        // this path.
                        windowVm.ConfirmComplated = (ConfirmArgs args) =>
                        {
                            template.Name = args.Name;
                            SaveToTemplate(template, FileAndFolderConstants.LocalApplicationCustomTemplatePath);
                            MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                            {
                                Argument = new HCommandTracking()
                                {
                                    ModuleType = "组件面板",
                                    EventOpera = "模板",
                                    OperaType = "模板重命名"
                                },
                            });
                        };
                    }
                });
            }
        }
        /// <summary>
        /// 应用模板
        /// </summary>
        public void TemplateApplyCommandexecute(RelationshipDepict.Dto.TemplateModel dto)
        {
            // This overload applies a template given directly, with no confirmation, no undo
            // transaction, no clearing of undo history and no tracking event. Otherwise it
            // rebuilds the canvas in the same order as the card-driven version above.
            if (DiagramSource == null) return;
            try
            {
                try
                {
                    Info = new DiagramInfo();
                    DiagramSource.DeleteItems(DiagramSource.InternalItems.ToArray());
                    DiagramSource.DeleteLinks(DiagramSource.InternalLinks.ToArray());
                    string templateData = DiagramJsonExt.GetTemplateDateStr(dto.DiagramData);
                    Deserialize(templateData);
                    foreach (var node in Info.Nodes)
                    { 
                        // Besides the ids and ownership reset, this version also clears reminders,
                        // begin and end dates and times, files, description and position on
                        // scheduled text nodes, so the copied schedule starts empty.
                        if (node.Content is TextInfoModel textModel && textModel.HasSchedule)
                        {
                            textModel.HasSchedule = true;
                            textModel.IsSendByMe = true;
                            textModel.ScheduleId = System.Guid.NewGuid().ToString();
                            textModel.MasterDiagramId = MasterId;
                            textModel.DiagramId = chartDto.DiagramId;
                            textModel.CloudScheduleId = string.Empty;
                            textModel.CreateTime = DateTime.Now;
                            textModel.CreatorId = SystemContext.User.UserID;
                            textModel.Operator = SynchManage.Instance.FindBySyncId(textModel.CreatorId);
                            textModel.ScheduleState = ScheduleStates.None;
                            textModel.Participants = new System.Collections.ObjectModel.ObservableCollection<SyncScheduleParticipant>();
                           
                            textModel.ModifierId = SystemContext.User?.UserID;
                            textModel.CreatorId = SystemContext.User?.UserID;
                           
                            textModel.HasDiagaramReference = false;
                            textModel.QuoteName = string.Empty;
                            textModel.RemindTimeModels = new List<RemindTimeModel>();

                            textModel.BeginDate = null;
                            textModel.EndDate = null;
                            textModel.BeginTimes = null;
                            textModel.EndTimes = null;
                            textModel.Files = null;
                            textModel.Description = null;
                            textModel.Position = null;
                            PushScheduleChanged(textModel, ScheduleOperateEnum.ReferenceitsOwnchart);
                        }
                        // Same alpha-128 rule as in the card-driven overload: a colour not yet at
                        // alpha 128 is saved into its H property and replaced, and one already at
                        // 128 keeps its saved H value.
                        if (node.AppearanceStyle.IconBackground.A != 128)
                        {
                            node.AppearanceStyle.HIconBackground = new StyleColorModel(node.AppearanceStyle.IconBackground);
                            node.AppearanceStyle.IconBackground = Color.FromArgb(128, 0, 0, 0);
                        }
                        if (node.AppearanceStyle.IconStroke.A != 128)
                        {
                            node.AppearanceStyle.HIconStroke = new StyleColorModel(node.AppearanceStyle.IconStroke);
                            node.AppearanceStyle.IconStroke = Color.FromArgb(128, 0, 0, 0);
                        }
                        if (node.FontStyle.Background.A != 128)
                        {
                            node.FontStyle.HBackground = new StyleColorModel(node.FontStyle.Background);
                            node.FontStyle.Background = Color.FromArgb(128, 0, 0, 0);
                        }
                        if (node.FontStyle.Foreground.A != 128)
                        {
                            node.FontStyle.HForeground = new StyleColorModel(node.FontStyle.Foreground);
                            node.FontStyle.Foreground = Color.FromArgb(128, 0, 0, 0);
                        }
                        if (node.OutlineStyles != null && node.OutlineStyles.Stroke.A != 128)
                        {
                            node.OutlineStyles.HStroke = new StyleColorModel(node.OutlineStyles.Stroke);
                            node.OutlineStyles.Stroke = Color.FromArgb(128, 0, 0, 0);
                        }
                    }

                    // Non-outline roots and their ZIndex-ordered children are added first; outline
                    // roots wait until after the links are sorted.
                    var roots = Info.Nodes.Where(T => string.IsNullOrEmpty(T.ParentNodeId)).OrderBy(T => T.Sort).ToList();
                    var outlineRoots = roots.Where(T => T.Content is OutlineNodeInfoModel);
                    List<OrgTeamViewModel> rootItems = new List<OrgTeamViewModel>();
                    OrgTeamViewModel orgRoot = null;

                    foreach (var node in roots)
                    {
                        if (node.Content is OutlineNodeInfoModel) continue;
                        orgRoot = DiagramSource.AddNodeItem(null, node, false);
                        rootItems.Add(orgRoot);
                    }
                    foreach (var orgRootVM in rootItems)
                    {
                        InitChildNode(orgRootVM, Info.Nodes.OrderBy(T => T.ZIndex).ToList());
                    }

                    //链接
                    foreach (var link in Info.Links)
                    {
                        // Ends are looked up among the shapes already added, so links that touch
                        // outline roots find no shape at this point.
                        OrgTeamViewModel source = DiagramSource.InternalItems.FirstOrDefault(t => t.Id == link.SourceId);
                        OrgTeamViewModel target = DiagramSource.InternalItems.FirstOrDefault(t => t.Id == link.TargetId);

                        if (link.Content is ManualRelationLink contentManual)
                        {
                            // Manual relation links are reset to the minimum index and take their
                            // styling from LineStyle, as in the card-driven overload.
                            link.Index = Int32.MinValue; //存储的链接的优先级包括index都是按照临时链接的进行存储，这里统一处理。
                            contentManual.CapDirection = link.LineStyle.CapType;
                            contentManual.StrokeThickness = link.LineStyle.StrokeThickness;
                            contentManual.HStrokeColor = link.LineStyle.HStroke;
                        }
                        DiagramSource.AddLinkItem(link, source, target, true).Styles["LineStyle"] = link.LineStyle;
                    }
                    DiagramSource.LinkSort();
                    foreach (var node in outlineRoots)
                    {
                        orgRoot = DiagramSource.AddNodeItem(null, node, false);
                    }

                    // After all items exist, indexes, sort order, statistics, diagram info and
                    // layout type are refreshed, then the theme default, styles, auto layout and a
                    // deferred AutoFit follow.
                    DiagramSource.ResetLinesIndex();
                    DiagramSource.ResetNodeSort();
                    DiagramSource.DataStatistics();
                    SetDiagramSourceInfo();
                    LayoutSet(this.Info.LayoutType);
                    RelationshipDepict.Dto.ThinkingMapStyleDto styleDto = ThinkingMapStyleCache.Instance.GetStyleById(dto.ThemeId);
                    if (styleDto != null && styleDto.IsSystemPreinstall)
                    {
                        ThinkingMapStyleCache.Instance.SetDiagramDefaultStyle(DiagramSource.DiagramId, styleDto.Id);
                    }
                    StyleDefaultFresh(null, null);
                    AutoLayout();
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        DiagramSource.Diagram.AutoFit(default(Thickness), true);
                    }), System.Windows.Threading.DispatcherPriority.Background);

                    DiagramLoaded?.Invoke(this);
                }
                catch (Exception)
                {
                    // Any exception during the rebuild shows a failure message; the canvas may
                    // then hold a partly built diagram.
                    TORTAVIOMessageBox.ShowInfo("应用模板失败");
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region 节点描述的操作（刪除）
        /// <summary>
        /// Deleting a description is one undoable command. Execute clears the text and the
        /// HasDescription flag; undo restores the description captured before the command and sets
        /// the flag back to true.
        /// </summary>
        private void DeleteDescriptionCommandExecuted(object obj)
        {
            TextInfoModel text = obj as TextInfoModel;
            if (text != null)
            {
                using (var tran = GetUndoRedoService.BeginTransaction(""))
                {
                    string oldDes = text.Description;
                    var updateCommand = new UndoableDelegateCommand(UpdateItem, r =>
                    {//执行
                        text.Description = "";
                        text.HasDescription = false;
                        // Only scheduled text nodes push a content change, both on execute and on
                        // undo, so the schedule follows the description.
                        if (text.HasSchedule)
                        {
                            PushScheduleChanged(text, ScheduleOperateEnum.ContentChanged);
                        }
                    }, u =>
                    {//撤消
                        text.Description = oldDes;
                        text.HasDescription = true;
                        if (text.HasSchedule)
                        {
                            PushScheduleChanged(text, ScheduleOperateEnum.ContentChanged);
                        }
                    });
                    GetUndoRedoService.ExecuteCommand(updateCommand);
                    // After the command runs, the node's shape is looked up by the text's id and
                    // focused again.
                    var node = this.DiagramSource.Diagram.GetShapeVm(text.Id);
                    FocusOneNode(node);
                }

                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                {
                    Argument = new HCommandTracking()
                    {
                        ModuleType = "组件面板",
                        EventOpera = "描述",
                        OperaType = "删除描述"
                    },
                });
            }
        }

        /// <summary>
        /// The command receives a two-element array: the node shape, then the edited description
        /// text. Any other shape of argument is ignored.
        /// </summary>
        private void DescriptionClosedCommandExecuted(object obj)
        {
            //窗体关闭时，判断文本是否改变了，如果改变了就应用修改。
            Array args = obj as Array;
            if (args == null || args.Length != 2) { return; }
            NodeShapeBase nodeShape = args.GetValue(0) as NodeShapeBase;

            OrgTeamViewModel vm = nodeShape.Content as OrgTeamViewModel;


            if (vm == null)
            {
                // When the shape's content is not an organisation node, an outline view model is
                // tried in the same variable.
                vm = nodeShape.Content as OutlineViewModel;
            }
            TextInfoModel text = vm?.Content as TextInfoModel;
            string newDescription = args.GetValue(1)?.ToString();
            // A null description from the editor counts as empty, and the stored value is compared
            // through ?? "". For example, stored null against typed "" counts as no change, so no
            // undo step is added.
            if (newDescription == null) newDescription = "";
            if (text == null) { return; }
            // The checked flag is reset whenever the popup closes on a text node, even if the
            // description did not change.
            text.IsDescriptionChecked = false;
            if (newDescription != (text.Description ?? ""))
            {
                // The old description is captured before the command is created so undo can
                // restore it; scheduled nodes push a content change on both execute and undo.
                string oldDes = text.Description;
                //压入堆栈
                var updateCommand = new UndoableDelegateCommand(UpdateItem, r =>
                {//执行
                    text.Description = newDescription;
                    if (text.HasSchedule)
                    {
                        PushScheduleChanged(text, ScheduleOperateEnum.ContentChanged);
                    }
                }, u =>
                {//撤消
                    text.Description = oldDes;
                    if (text.HasSchedule)
                    {
                        PushScheduleChanged(text, ScheduleOperateEnum.ContentChanged);
                    }
                });
                GetUndoRedoService.ExecuteCommand(updateCommand);
            }
        }
        #endregion

        #region 解除节点引用
        /// <summary>
        /// Removing a reference is undoable. Execute empties ReferenceDiagramId; undo restores the
        /// id captured beforehand.
        /// </summary>
        private void RemoveQuoteCommandExecuted(object obj)
        {
            if (obj is TextInfoModel node)
            {
                string old = node.ReferenceDiagramId;
                // 执行命令
                var pointCommand = new UndoableDelegateCommand(UpdateItem, r =>
                {
                    node.ReferenceDiagramId = String.Empty;
                    // Unlike description edits, the reference change is pushed to the schedule for
                    // every node, whether or not HasSchedule is set.
                    PushScheduleChanged(node, ScheduleOperateEnum.Quote);

                }, u =>
                {
                    node.ReferenceDiagramId = old;
                    PushScheduleChanged(node, ScheduleOperateEnum.Quote);
                });

                GetUndoRedoService.ExecuteCommand(pointCommand);

                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                {
                    Argument = new HCommandTracking()
                    {
                        ModuleType = "目标愿景",
                        EventOpera = "引用",
                        OperaType = "解除引用"
                    },
                });
            }
        }
        #endregion

        #region 备注批注弹框控制
        /// <summary>
        /// The argument array holds the node shape first and the popup second. Any exception while
        /// moving focus is swallowed, so a missing shape or popup does nothing.
        /// </summary>
        private void PopupOpenedCommandExecuted(object obj)
        {
            try
            {
                Array args = obj as Array;
                if (args == null || args.Length != 2) { return; }
                System.Windows.Controls.Primitives.Popup popup = args.GetValue(1) as System.Windows.Controls.Primitives.Popup;
                NodeShapeBase nodeShape = args.GetValue(0) as NodeShapeBase;

                OrgTeamViewModel vm = nodeShape.Content as OrgTeamViewModel;

                if (vm == null)
                {
                    vm = nodeShape.Content as OutlineViewModel;
                }
                if (vm != null)
                {
                    // The node leaves in-place edit mode before keyboard focus moves into the
                    // popup.
                    vm.IsInEditMode = false;
                }
                Keyboard.Focus(popup);
                popup.Focus();
                // Focus ends in the popup's description box, and Select(length, 0) puts the caret
                // after the last character with nothing selected.
                TextBox box = popup.FindName("txtbDescription") as TextBox;
                if (box != null)
                {
                    box.Focus();
                    box.Select(box.Text.Length, 0);//设置光标位置
                }

            }
            catch
            {

            }
        }

        private void PopupClosedCommandExecuted(object obj)
        {
            try
            {
                // The tool service's mouse-down flag is cleared first, so it is reset even when
                // the arguments are not a two-element array.
                this.DiagramSource.Diagram.ToolService.IsMouseDown = false;
                Array args = obj as Array;
                if (args == null || args.Length != 2) { return; }
                NodeShapeBase nodeShape = args.GetValue(0) as NodeShapeBase;

                // The shape's content is cast to an organisation node or an outline node; neither
                // result is used further here.
                OrgTeamViewModel vmOrg = nodeShape?.Content as OrgTeamViewModel;
                if (vmOrg == null)
                {
                    OutlineViewModel vmOutline = nodeShape?.Content as OutlineViewModel;
                }
            }
            catch
            {

            }
        }
        #endregion
    }
}
