/*
 * Turns style, layout, auto-size and background edits on an organisation diagram into undoable
 * delegate commands run through an undo/redo service. Each handler first records the current
 * values in locals. The redo and undo closures then share those locals, so the record must be made
 * before ExecuteCommand runs. Applying a theme collects nodes from the selection, or from every
 * item when nothing is selected, along with the links whose Source is one of those nodes, and
 * keeps copies of their styles keyed by Id. It then builds new values per NodeLevelEnum from
 * ThinkingMapStyleCache and StyleRuleManager. Saving takes the first selected node's style
 * dictionaries and stores a new style in the same cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Diagrams.Core;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using EvroNix.Web.Contract;
using System.Windows;
using Miverio.IA.Infrastructure.Core.Exceptions;
using System.Threading.Tasks;
using Miverio.IA.Client.Windows;
using EvroNix.Windows;
namespace RelationshipDepict.ThinkingMap
{
    public partial class OrgDiagramViewModel : HViewModelBase
    {
        /// <summary>
        /// 初始化属性
        /// </summary>
        private void InitProperty()
        {
            // Every command property stays unassigned until this runs. OutlineEditedCommand is
            // bound to OutlineChangedCommandExecute, whose name differs from the property's.
            FontEditedCommand = new HCommand(FontEditedCommandExecute);
            AppearanceEditCommand = new HCommand(AppearanceEditCommandExecute);
            IsAutoSizeEditedCommand = new HCommand(IsAutoSizeEditedCommandExecute);
            LineStylesEditCommand = new HCommand(LineStylesEditCommandExecute);
            OutlineEditedCommand = new HCommand(OutlineChangedCommandExecute);
            DiagramStyleChangedCommand = new HCommand(DiagramStyleChangedCommandExecute);
            LayoutChangeCommand = new HCommand(LayoutChangeCommandExecute);
            ShapeChangeCommand = new HCommand(ShapeChangeCommandExecute);
            ThemeStyleChangedCommand = new HCommand(ThemeStyleChangedCommandExecute);
            SaveStyleCommand = new HCommand(SaveStyleCommandExecute);
            ResetStyleCommand = new HCommand(ResetStyleCommandExecute);
            StyleApplyCommand = new HCommand(StyleApplyCommandExecute);
            // These are += subscriptions, so calling InitProperty twice would run each handler
            // twice per event.
            DiagramSelectionChanged += DiagramSelectionChangedHandle;
            DiagramLoaded += OrgDiagramViewModel_DiagramLoaded;
        }
        /// <summary>
        /// 修改图形是否根据图标大小自动调整大小
        /// </summary>
        /// <param name="obj"></param>
        private void IsAutoSizeEditedCommandExecute(object obj)
        {
            // Any exception is passed to ExceptionHelper.CatchAndLog and swallowed, so the command
            // never throws to its caller.
            try
            {
                // Only the true state does work; switching IsAutoSize off records no command and
                // changes nothing.
                if (IsAutoSize)
                {
                    using (GetUndoRedoService.BeginTransaction())
                    {
                        // ToList fixes the shape list when the command is built, so later redo and
                        // undo act on these shapes even after the selection changes.
                        var shapes = DiagramSource.SelectedItems.ToList();
                        // wdic keeps each shape's IconWidth and ddic its IsDrag flag, both keyed
                        // by shape Id, as they were just before the last redo.
                        Dictionary<string, double> wdic = new Dictionary<string, double>();
                        Dictionary<string, bool> ddic = new Dictionary<string, bool>();
                        // The dictionaries are cleared first because Dictionary.Add throws on an
                        // existing key, so a second redo of the same command needs empty maps.
                        void isAutosizecommand(object redo)
                        {
                            wdic.Clear();
                            ddic.Clear();
                            foreach (var shape in shapes)
                            {
                                wdic.Add(shape.Id, (shape.Styles["Appearance"] as Appearance).IconWidth);
                                ddic.Add(shape.Id, shape.IsDrag);
                                // A shape with no visual node still has its values recorded, but
                                // keeps its IsDrag and is not resized.
                                var node = DiagramSource.Diagram.GetShape(shape.Id);
                                if (node != null)
                                {
                                    // IsDrag is cleared before RestAutoSize, and undo puts it back
                                    // from ddic.
                                    shape.IsDrag = false;
                                    node.RestAutoSize();
                                }
                            }
                        }
                        // Undo restores only the Ids recorded by the last redo, but it calls
                        // RefurbishStyle on every shape in the list.
                        void unisAutosizecommand(object undo)
                        {
                            foreach (var shape in shapes)
                            {
                                if (wdic.ContainsKey(shape.Id))
                                {
                                    (shape.Styles["Appearance"] as Appearance).IconWidth = wdic[shape.Id];
                                }
                                if (ddic.ContainsKey(shape.Id))
                                {
                                    shape.IsDrag = ddic[shape.Id];
                                }
                                shape.RefurbishStyle();
                            }
                        }
                        var command = new UndoableDelegateCommand(UpdateItem, isAutosizecommand, unisAutosizecommand);
                        // Telerik's ExecuteCommand runs the redo action now and pushes the command
                        // for later undo, inside the open transaction.
                        GetUndoRedoService.ExecuteCommand(command);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }

        private void OrgDiagramViewModel_DiagramLoaded(object obj)
        {
            // The diagram's own style is applied each time the diagram finishes loading.
            SetDiagramStyle();
        }

        private void DiagramSelectionChangedHandle(object obj)
        {
            // Order: z-index first, then conflict cancelling, then ApplyStyel, so the style
            // refresh sees the final selection state.
            SetSelectedNodeZIndex();
            CancleSelectedNodeConflict();
            ApplyStyel();
        }
        /// <summary>
        /// 样式默认状态刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void StyleDefaultFresh(object sender, MessageEventArgs args)
        {
            // The work runs on a thread-pool task that nobody awaits, so SelectDiagramId and
            // TextDefaultStyleId are set from a background thread some time after this method
            // returns. sender and args are unused.
            Task.Factory.StartNew(() =>
            {
                SelectDiagramId = DiagramSource?.DiagramId;
                // With no diagram Id, TextDefaultStyleId keeps its previous value.
                if (!string.IsNullOrEmpty(SelectDiagramId))
                {
                    DiagramDefaultStyleRelationModel defaultStyle = ThinkingMapStyleCache.Instance.GetDiagramDefaultStyleRelation(SelectDiagramId);
                    // When the cache has no relation for the diagram, TextDefaultStyleId becomes
                    // null.
                    TextDefaultStyleId = defaultStyle?.DefaultTextId;
                }
            });
        }
        private void StyleApplyCommandExecute(object obj)
        {
            // The command path passes IsReset false, so the theme's background and grid settings
            // are applied as well.
            StyleApplyCommandExecute(obj, false);
        }
        private void StyleApplyCommandExecute(object obj, bool IsReset)
        {
            // If obj is neither a ThinkingMapStyleModel nor a ThinkingMapStyleDto, proType stays 无
            // and ThemeId keeps whatever it held before. In that case selectedItems stays null and
            // the method returns at the count check, after publishing the tracking event.
            DataEnum proType = DataEnum.无;
            ThinkingMapStyleModel styleEnum = obj as ThinkingMapStyleModel;
            if (styleEnum != null)
            {
                proType = styleEnum.StyleType;
                ThemeId = styleEnum.Id;
            }
            // When obj is a DTO, its StyleType is cast to DataEnum and its Id replaces ThemeId.
            RelationshipDepict.Dto.ThinkingMapStyleDto styleDto = obj as RelationshipDepict.Dto.ThinkingMapStyleDto;
            if (styleDto != null)
            {
                proType = (DataEnum)styleDto.StyleType;
                ThemeId = styleDto.Id;
            }
            if (string.IsNullOrEmpty(ThemeId))
            {
                return;
            }
            List<OrgTeamViewModel> selectedItems = null;
            List<Link> linkItems = null;
            //选中状态
            if (DiagramSource.SelectedItems.Count() > 0)
            {
                // Only the 主题 style type collects targets. Any other type publishes the tracking
                // event and then returns without a command.
                if (proType == DataEnum.主题)
                {
                    // A target is an item whose Content is a TextInfoModel or an item that is
                    // itself an OutlineViewModel.
                    selectedItems = DiagramSource.SelectedItems.Where(t => t.Content is TextInfoModel || t is OutlineViewModel).ToList();
                    if (selectedItems != null)
                    {
                        // The join keeps each link whose Source equals one of the targets. For
                        // example, with two targets and three links out of the first, linkItems
                        // holds those three links.
                        linkItems = DiagramSource.InternalLinks.Join(selectedItems, a => a.Source, b => b, (a, b) => a).ToList();
                    }
                }
                Miverio.IA.Client.Navigation.MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                {
                    Argument = new Miverio.IA.Client.Common.HCommandTracking()
                    {
                        ModuleType = "目标愿景",
                        EventOpera = "风格",
                        OperaType = "应用风格"
                    }
                });

            }
            else//未选中状态
            {
                if (proType == DataEnum.主题)
                {
                    // With nothing selected, every internal item that passes the same filter is
                    // restyled.
                    selectedItems = DiagramSource.InternalItems.Where(t => t.Content is TextInfoModel || t is OutlineViewModel).ToList();
                    if (selectedItems != null)
                    {
                        linkItems = DiagramSource.InternalLinks.Join(selectedItems, a => a.Source, b => b, (a, b) => a).ToList();
                    }
                }
                Miverio.IA.Client.Navigation.MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                {
                    Argument = new Miverio.IA.Client.Common.HCommandTracking()
                    {
                        ModuleType = "样式面板",
                        EventOpera = "主题样式",
                        OperaType = "修改主题样式"
                    }
                });
            }
            // No matching targets means no transaction and no undo entry.
            if (selectedItems == null || selectedItems.Count == 0)
            {
                return;
            }
            // The transaction groups this apply into one undo step.
            using (GetUndoRedoService.BeginTransaction())
            {
                #region 样式应用记录旧状态集合
                //样式应用记录旧状态集合
                Dictionary<string, List<Tuple<string, object>>> oldValues = new Dictionary<string, List<Tuple<string, object>>>();

                // oldDiagramValue stores the background, grid visibility and layout type in force
                // before the apply. Undo restores only the first two.
                StyleDiagramModel oldDiagramValue = new StyleDiagramModel();
                // Both maps are keyed by node level. The Add calls while loading the theme throw
                // if the theme lists the same level twice.
                Dictionary<NodeLevelEnum, List<Tuple<string, object>>> newNodeValues = new Dictionary<NodeLevelEnum, List<Tuple<string, object>>>();
                Dictionary<NodeLevelEnum, List<Tuple<string, object>>> newLineValues = new Dictionary<NodeLevelEnum, List<Tuple<string, object>>>();
                StyleDiagramModel newDiagramValue = null;
                // An empty or null Id means redo or undo leaves the diagram's default style alone.
                string newDefaultStyleId = "";
                string oldDefaultStyleId = "";

                // Each snapshot entry pairs a style key with a deep copy, so redo writing new
                // objects into Styles cannot alter what undo restores.
                selectedItems.ForEach(t =>
                {
                    List<Tuple<string, object>> keyValueList = new List<Tuple<string, object>>();
                    if (t.Styles.TryGetValue("Appearance", out object val))
                    {
                        Appearance appearance = val as Appearance;
                        keyValueList.Add(new Tuple<string, object>("Appearance", appearance?.GetDeepCopyData()));
                    }
                    if (t.Styles.TryGetValue("Font", out object fontval))
                    {
                        Font font = fontval as Font;
                        keyValueList.Add(new Tuple<string, object>("Font", font?.GetDeepCopyData()));
                    }
                    if (t.Styles.TryGetValue("ImgDynamicLayout", out object imgLayout))
                    {
                        ImgDynamicLayoutModel imgLayoutModel = imgLayout as ImgDynamicLayoutModel;
                        keyValueList.Add(new Tuple<string, object>("ImgDynamicLayout", imgLayoutModel?.GetDeepCopyData()));
                    }
                    if (t.Styles.TryGetValue("ZIndex", out object zIndexVal) && zIndexVal != null)
                    {
                        // int.Parse is applied to the ZIndex value's text and throws
                        // FormatException if that text is not an integer.
                        int zIndex = int.Parse(zIndexVal.ToString());
                        keyValueList.Add(new Tuple<string, object>("ZIndex", zIndex));
                    }
                    if (t.Styles.TryGetValue("DisplayItem", out object customitemsVal))
                    {
                        // DisplayItem is copied element by element; a value that is not a
                        // List<CustomDisplayItem> is not recorded.
                        List<CustomDisplayItem> customItems = customitemsVal as List<CustomDisplayItem>;
                        if (customItems != null)
                        {
                            List<CustomDisplayItem> drowItems = new List<CustomDisplayItem>();
                            foreach (var item in customItems)
                            {
                                drowItems.Add(item.GetDeepCopyData() as CustomDisplayItem);
                            }
                            keyValueList.Add(new Tuple<string, object>("DisplayItem", drowItems));
                        }
                    }
                    // The indexer overwrites rather than throws, so a repeated Id keeps the last
                    // snapshot.
                    oldValues[t.Id] = keyValueList;
                });

                // linkItems is non-null here because a non-empty target list only comes from the
                // 主题 branch, which always sets it. Links record only LineStyle.
                linkItems.ForEach(t =>
                {
                    List<Tuple<string, object>> keyValueList = new List<Tuple<string, object>>();
                    if (t.Styles.TryGetValue("LineStyle", out object val))
                    {
                        LineStyles appearance = val as LineStyles;
                        keyValueList.Add(new Tuple<string, object>("LineStyle", appearance?.GetDeepCopyData()));
                    }
                    oldValues[t.Id] = keyValueList;
                });
                //保存架构图默认样式
                oldDiagramValue.HBackgroundColor = DiagramSource.HBackground;
                oldDiagramValue.IsBackgroundSurfaceVisible = DiagramSource.IsBackgroundSurfaceVisible;
                oldDiagramValue.TreeLayoutTypeEnum = (int)DiagramSource.LayoutType;

                #region 加载主题样式
                // The theme is looked up in the cache by ThemeId and expanded by StyleRuleManager
                // into per-level node and link styles.
                RelationshipDepict.Dto.ThinkingMapStyleDto sysStyle = ThinkingMapStyleCache.Instance.GetStyleById(ThemeId);
                StyleContentModel styleModel = StyleRuleManager.Instance.GetStyleData(sysStyle);

                // Each StyleNode gives one level's node values and that same level's link values,
                // each deep-copied once here.
                foreach (var item in styleModel.StyleNodes)
                {
                    List<Tuple<string, object>> nodeValueList = new List<Tuple<string, object>>();
                    if (item.NodeStyles.TryGetValue("Appearance", out object val))
                    {
                        Appearance appearance = val as Appearance;
                        nodeValueList.Add(new Tuple<string, object>("Appearance", appearance?.GetDeepCopyData()));
                    }
                    if (item.NodeStyles.TryGetValue("Font", out object fontval))
                    {
                        Font font = fontval as Font;
                        nodeValueList.Add(new Tuple<string, object>("Font", font?.GetDeepCopyData()));
                    }
                    if (item.NodeStyles.TryGetValue("ImgDynamicLayout", out object imgLayout))
                    {
                        ImgDynamicLayoutModel imgLayoutModel = imgLayout as ImgDynamicLayoutModel;
                        nodeValueList.Add(new Tuple<string, object>("ImgDynamicLayout", imgLayoutModel?.GetDeepCopyData()));
                    }
                    if (item.NodeStyles.TryGetValue("ZIndex", out object zIndexVal) && zIndexVal != null)
                    {
                        int zIndex = int.Parse(zIndexVal.ToString());
                        nodeValueList.Add(new Tuple<string, object>("ZIndex", zIndex));
                    }
                    if (item.NodeStyles.TryGetValue("DisplayItem", out object customitemsVal))
                    {
                        List<CustomDisplayItem> customItems = customitemsVal as List<CustomDisplayItem>;
                        if (customItems != null)
                        {
                            List<CustomDisplayItem> drowItems = new List<CustomDisplayItem>();
                            foreach (var citem in customItems)
                            {
                                drowItems.Add(citem.GetDeepCopyData() as CustomDisplayItem);
                            }
                            nodeValueList.Add(new Tuple<string, object>("DisplayItem", drowItems));
                        }
                    }
                    newNodeValues.Add(item.Level, nodeValueList);

                    List<Tuple<string, object>> lineValueList = new List<Tuple<string, object>>();
                    if (item.LinkStyles.TryGetValue("LineStyle", out object valLine))
                    {
                        LineStyles linestyle = valLine as LineStyles;
                        lineValueList.Add(new Tuple<string, object>("LineStyle", linestyle?.GetDeepCopyData()));
                    }
                    newLineValues.Add(item.Level, lineValueList);
                }

                // Without a StyleDiagram, newDiagramValue stays null and redo leaves the
                // background and grid untouched.
                if (styleModel.StyleDiagram != null)
                {
                    // A missing HBackgroundColor is built from BackgroundColor and written back
                    // into styleModel itself.
                    if (styleModel.StyleDiagram.HBackgroundColor == null)
                    {
                        styleModel.StyleDiagram.HBackgroundColor = new StyleColorModel(styleModel.StyleDiagram.BackgroundColor);
                    }
                    newDiagramValue = new StyleDiagramModel();
                    newDiagramValue.HBackgroundColor = styleModel.StyleDiagram.HBackgroundColor;
                    newDiagramValue.IsBackgroundSurfaceVisible = styleModel.StyleDiagram.IsBackgroundSurfaceVisible;
                    newDiagramValue.TreeLayoutTypeEnum = styleModel.StyleDiagram.TreeLayoutTypeEnum;
                }
                // Only a system-preinstalled theme becomes the diagram's default after redo.
                if (sysStyle.IsSystemPreinstall)
                {
                    newDefaultStyleId = sysStyle.Id;
                }
                // The current default 主题 style is captured so undo can restore it.
                RelationshipDepict.Dto.ThinkingMapStyleDto oldSys = ThinkingMapStyleCache.Instance.GetDiagramDefaultStyle(DiagramSource.DiagramId, DataEnum.主题);
                oldDefaultStyleId = oldSys?.Id;

                #endregion
                #endregion
                var command = new UndoableDelegateCommand(UpdateDisplayItem, (redo) =>
                {
                    selectedItems.ForEach(t =>
                    {
                        // A target whose level is absent from the theme keeps its styles, but its
                        // display items are still re-spread below.
                        if (newNodeValues.ContainsKey(t.Level))
                        {
                            foreach (var tuple in newNodeValues[t.Level])
                            {
                                // The current IconWidth is read before Appearance is replaced and
                                // written back afterwards. For example, with a width of 48, the
                                // theme's Appearance is copied in and its IconWidth is set back to
                                // 48. A width of 0 or NaN lets the theme's width stand.
                                double newwidth = 0;
                                if (tuple.Item1 == "Appearance")
                                {
                                    newwidth = (t.Styles["Appearance"] as Appearance).IconWidth;
                                }
                                // The display list is deep-copied again on each redo, so repeated
                                // redos never hand the stored list to a node.
                                if (tuple.Item2 is List<CustomDisplayItem> items)
                                {
                                    List<CustomDisplayItem> later = new List<CustomDisplayItem>();
                                    foreach (var item in items)
                                    {
                                        later.Add(item.GetDeepCopyData() as CustomDisplayItem);
                                    }
                                    t.Styles[tuple.Item1] = later;
                                }
                                else
                                {
                                    // ICopyModel values get a fresh deep copy per redo. Other
                                    // values, such as the int ZIndex, are assigned as they are.
                                    if (tuple.Item2 is ICopyModel copyModel)
                                    {
                                        t.Styles[tuple.Item1] = copyModel.GetDeepCopyData();
                                    }
                                    else
                                    {
                                        t.Styles[tuple.Item1] = tuple.Item2;
                                    }
                                }
                                if (newwidth != 0 && !double.IsNaN(newwidth))
                                {
                                    (t.Styles["Appearance"] as Appearance).IconWidth = newwidth;
                                }
                            }
                        }
                        // Each display item is also stored in Styles under its own Key, beside the
                        // DisplayItem list.
                        if (t.Styles.TryGetValue("DisplayItem", out object customitemsVal))
                        {
                            List<CustomDisplayItem> customItems = customitemsVal as List<CustomDisplayItem>;
                            if (customItems != null)
                            {
                                foreach (var item in customItems)
                                {
                                    t.Styles[item.Key] = item;
                                }
                            }
                        }
                    });

                    linkItems.ForEach(t =>
                    {
                        if (newLineValues.ContainsKey(t.Level))
                        {
                            // All links of one level receive the same LineStyles instance taken
                            // from newLineValues, or null if that level has no LineStyle entry.
                            t.Styles["LineStyle"] = newLineValues[t.Level].FirstOrDefault(p => p.Item1 == "LineStyle")?.Item2;
                        }
                    });

                    // A reset keeps the diagram's background and grid. The theme's layout type is
                    // not applied here in either case.
                    if (!IsReset && newDiagramValue != null)
                    {
                        DiagramSource.IsBackgroundSurfaceVisible = newDiagramValue.IsBackgroundSurfaceVisible;
                        DiagramSource.HBackground = newDiagramValue.HBackgroundColor;
                    }
                    // ApplyStyel runs after all style values are written, so the refresh sees the
                    // complete theme.
                    ApplyStyel();
                    //应用最新样式后 ，将样式设置为当前架构图默认样式
                    if (!string.IsNullOrEmpty(newDefaultStyleId))
                    {
                        // The style is looked up again at redo time, so a style no longer in the
                        // cache or no longer preinstalled leaves the default unchanged.
                        var newDefaultStyle = ThinkingMapStyleCache.Instance.GetStyleById(newDefaultStyleId);
                        if (newDefaultStyle != null && newDefaultStyle.IsSystemPreinstall)
                        {
                            ThinkingMapStyleCache.Instance.SetDiagramDefaultStyle(DiagramSource.DiagramId, newDefaultStyle.Id);
                        }
                    }
                }, (undo) =>
                {
                    // Undo puts back the snapshot objects themselves rather than copies. Targets
                    // without a snapshot entry keep their current styles.
                    selectedItems.ForEach(t =>
                    {
                        if (oldValues.ContainsKey(t.Id))
                        {
                            foreach (var tuple in oldValues[t.Id])
                            {
                                t.Styles[tuple.Item1] = tuple.Item2;
                            }
                        }
                        if (t.Styles.TryGetValue("DisplayItem", out object customitemsVal))
                        {
                            List<CustomDisplayItem> customItems = customitemsVal as List<CustomDisplayItem>;
                            if (customItems != null)
                            {
                                foreach (var item in customItems)
                                {
                                    t.Styles[item.Key] = item;
                                }
                            }
                        }
                    });

                    linkItems.ForEach(t =>
                    {
                        if (oldValues.ContainsKey(t.Id))
                        {
                            foreach (var tuple in oldValues[t.Id])
                            {
                                t.Styles[tuple.Item1] = tuple.Item2;
                            }
                        }
                    });
                    // The diagram background is restored only when redo could have changed it,
                    // that is when this was not a reset.
                    if (!IsReset)
                    {
                        DiagramSource.IsBackgroundSurfaceVisible = oldDiagramValue.IsBackgroundSurfaceVisible;
                        DiagramSource.HBackground = oldDiagramValue.HBackgroundColor;
                    }
                    ApplyStyel();
                    // The old default is restored only if it existed and is still preinstalled;
                    // otherwise the default set by redo stays.
                    if (!string.IsNullOrEmpty(oldDefaultStyleId))
                    {
                        var oldDefaultStyle = ThinkingMapStyleCache.Instance.GetStyleById(oldDefaultStyleId);
                        if (oldDefaultStyle != null && oldDefaultStyle.IsSystemPreinstall)
                        {
                            ThinkingMapStyleCache.Instance.SetDiagramDefaultStyle(DiagramSource.DiagramId, oldDefaultStyle.Id);
                        }
                    }
                });
                GetUndoRedoService.ExecuteCommand(command);
            }
        }
        private void ResetStyleCommandExecute(object obj)
        {
            // Only the first selected item is checked. The success message appears for any
            // selection, even when its content is not a TextInfoModel and nothing was reset.
            var selectedItem = DiagramSource.SelectedItems.FirstOrDefault();
            if (selectedItem != null)
            {
                if (selectedItem.Content is TextInfoModel)
                {
                    //获取当前架构图默认样式
                    RelationshipDepict.Dto.ThinkingMapStyleDto defaultStyle = ThinkingMapStyleCache.Instance.GetDiagramDefaultStyle(DiagramSource.DiagramId, DataEnum.主题);
                    // IsReset true keeps the diagram background. A null default style leads to no
                    // change, because neither cast in the apply method matches.
                    StyleApplyCommandExecute(defaultStyle, true);
                }
                Miverio.IA.Client.Navigation.MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent,
                    new LightMessageArgs()
                    {
                        Message = "重置风格成功"
                    }, new MessageEventArgs());
            }
        }
        private void SaveStyleCommandExecute(object obj)
        {
            var selectedItem = DiagramSource.SelectedItems.FirstOrDefault();
            // The first link leaving the selected item that already carries a LineStyle supplies
            // the line styles for the saved style.
            var link = DiagramSource.InternalLinks.FirstOrDefault(T => T.Source == selectedItem && T.Styles.ContainsKey("LineStyle"));
            //获取选择这个样式的数据
            if (selectedItem != null)
            {
                try
                {
                    ObservableDictionary<string, object> lineModel = null;
                    if (link != null)
                    {
                        // The link's own Styles dictionary is used as is, not copied.
                        lineModel = link.Styles;
                    }
                    else
                    {
                        // Without such a link, line styles come from the diagram's default style
                        // for StyleDataEnum, taken from the first style node at the selected
                        // item's level.
                        RelationshipDepict.Dto.ThinkingMapStyleDto style = ThinkingMapStyleCache.Instance.GetDiagramDefaultStyle(DiagramSource.DiagramId, StyleDataEnum);
                        //加载默认连线数据
                        StyleContentModel styleModel = StyleRuleManager.Instance.GetStyleData(style);
                        foreach (var item in styleModel.StyleNodes)
                        {
                            if (selectedItem.Level == item.Level)
                            {
                                lineModel = new ObservableDictionary<string, object>();
                                foreach (var lineVal in item.LinkStyles)
                                {
                                    lineModel.Add(lineVal);
                                }
                                break;
                            }
                        }
                    }
                    //兜底容错处理
                    if (lineModel == null)
                    {
                        //获取默认连线样式
                        lineModel = new ObservableDictionary<string, object>();
                        // A new LineStyles is the last fallback, so lineModel is never null past
                        // this point.
                        lineModel.Add("LineStyle", new LineStyles());
                    }

                    // Keys 0, 1, 2, 3 and 5 map to Root, First, Normal, Freedom and Outline, and
                    // there is no entry for key 4. Every entry shares the same selected item's
                    // Styles and lineModel instances.
                    Dictionary<int, ObjectStyleModel> val = new Dictionary<int, ObjectStyleModel>();

                    val.Add(0, GetObjectStyleModel(selectedItem.Styles, lineModel, NodeLevelEnum.Root));
                    val.Add(1, GetObjectStyleModel(selectedItem.Styles, lineModel, NodeLevelEnum.First));
                    val.Add(2, GetObjectStyleModel(selectedItem.Styles, lineModel, NodeLevelEnum.Normal));
                    val.Add(3, GetObjectStyleModel(selectedItem.Styles, lineModel, NodeLevelEnum.Freedom));
                    val.Add(5, GetObjectStyleModel(selectedItem.Styles, lineModel, NodeLevelEnum.Outline));
                 
                    //创建风格数据
                    var newDtoModel = StyleRuleManager.Instance.CreateStyleData(val, selectedItem);
                    // The created style is added to the cache before the success message is
                    // published.
                    ThinkingMapStyleCache.Instance.AddStyle(newDtoModel);
                    //添加风格保存状态的消息给UI显示
                    Miverio.IA.Client.Navigation.MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent,
                        new LightMessageArgs()
                        {
                            Message = "保存风格成功",
                            MessageImage = MessageImages.True
                        }, new MessageEventArgs());
                    Miverio.IA.Client.Navigation.MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                    {
                        Argument = new Miverio.IA.Client.Common.HCommandTracking()
                        {
                            ModuleType = "目标愿景",
                            EventOpera = "风格",
                            OperaType = "保存风格"
                        }
                    });
                }
                catch (Exception ex)
                {
                    // A MiverioException shows its own message, and any other error shows a
                    // generic text. Both kinds are logged.
                    if (ex is MiverioException)
                    {
                        // Each branch shows a message first and the exception is logged after, so
                        // failures are both displayed and recorded.
                        Miverio.IA.Client.Windows.ExceptionHelper.Show(ex, ex.Message);
                    }
                    else
                    {
                        Miverio.IA.Client.Windows.ExceptionHelper.Show(ex, "保存风格失败");
                    }
                    Miverio.IA.Client.Windows.ExceptionHelper.CatchAndLog(ex);
                }
            }
        }
        private ObjectStyleModel GetObjectStyleModel(ObservableDictionary<string, object> nodeStyles, ObservableDictionary<string, object> lineStyles, NodeLevelEnum levelEnum)
        {
            // The dictionaries are wrapped by reference with no copy, together with the level they
            // will be saved under.
            return new ObjectStyleModel()
            {
                nodeStyles = nodeStyles,
                lineStyles = lineStyles,
                levelEnum = levelEnum
            };
        }
        private void LayoutChangeCommandExecute(object obj)
        {
            // Arguments other than a TreeLayoutSettingsModel are ignored.
            if (obj is TreeLayoutSettingsModel newLayout)
            {
                TreeLayoutType oldValue = CurrentTreeLayoutType;
                TreeLayoutType newValue = newLayout.type;

                using (GetUndoRedoService.BeginTransaction())
                {
                    var command = new UndoableDelegateCommand(DiagramLayout, (redo) =>
                    {
                        CurrentTreeLayoutType = newValue;
                        if (DiagramStyleSource != null)
                        {
                            // IsUndoSetting is true only while the selected transform is set and
                            // is lowered right after. First throws if no transform has the type,
                            // which would leave the flag true.
                            DiagramStyleSource.IsUndoSetting = true;
                            DiagramStyleSource.LayoutTransformSelected = DiagramStyleSource.LayoutTransforms.First(t => t.type == newValue);
                            DiagramStyleSource.IsUndoSetting = false;
                        }
                    }, (undo) =>
                    {
                        CurrentTreeLayoutType = oldValue;
                        if (DiagramStyleSource != null)
                        {
                            DiagramStyleSource.IsUndoSetting = true;
                            DiagramStyleSource.LayoutTransformSelected = DiagramStyleSource.LayoutTransforms.First(t => t.type == oldValue);
                            DiagramStyleSource.IsUndoSetting = false;
                        }
                    });
                    GetUndoRedoService.ExecuteCommand(command);
                    //布局切换后居中根节点
                    FocusOneNode(((System.Windows.Controls.ContentControl)DiagramSource.Diagram.SubjectShape).Content as OrgTeamViewModel);
                }
            }
        }

        private void DiagramStyleChangedCommandExecute(object obj)
        {
            // New values come from DiagramStyleSource, which the panel has already edited, and old
            // values from DiagramSource.
            if (DiagramStyleSource == null) return;

            bool oldIsGridding = DiagramSource.IsBackgroundSurfaceVisible;
            StyleColorModel oldBackground = DiagramSource.HBackground;

            bool newIsGridding = DiagramStyleSource.IsGridding;
            StyleColorModel newBackground = DiagramStyleSource.HBackground;

            // Both redo and undo write to DiagramSource and DiagramStyleSource, so the canvas and
            // the style panel show the same background and grid.
            UndoableDelegateCommand command = new UndoableDelegateCommand(UpdateDiagramStyles, redo =>
            {
                if (DiagramSource != null)
                {
                    DiagramSource.IsBackgroundSurfaceVisible = newIsGridding;
                    DiagramSource.HBackground = newBackground;
                }
                if (DiagramStyleSource != null)
                {
                    DiagramStyleSource.IsGridding = newIsGridding;
                    DiagramStyleSource.HBackground = newBackground;
                }
            }, undo =>
            {
                if (DiagramSource != null)
                {
                    DiagramSource.IsBackgroundSurfaceVisible = oldIsGridding;
                    DiagramSource.HBackground = oldBackground;
                }
                if (DiagramStyleSource != null)
                {
                    DiagramStyleSource.IsGridding = oldIsGridding;
                    DiagramStyleSource.HBackground = oldBackground;
                }
            });
            // This runs through DiagramSource.UndoRedoService without a transaction, unlike the
            // other handlers, which use GetUndoRedoService.
            DiagramSource.UndoRedoService.ExecuteCommand(command);
        }
    }
}
