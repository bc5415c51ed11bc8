using System;
using System.Collections.Generic;
using System.Linq;
using ICommand = System.Windows.Input.ICommand;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using EvroNix.Schedules;
using RelationshipDepict.Dto;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// The style panel's edits on the selected topics, the panel refresh from the selection, the
    /// schedule state button, the tab's close entry and the quote (reference) handlers.
    /// </summary>
    public partial class OrgDiagramViewModel
    {
        public ICommand ScheduleStateChangeCommand { get; set; }

        #region 样式编辑

        private void FontEditedCommandExecute(object obj)
        {
            EditSelectedNodeStyle("Font", FontSource, obj as string);
        }

        private void AppearanceEditCommandExecute(object obj)
        {
            EditSelectedNodeStyle("Appearance", AppearanceSource, obj as string);
        }

        private void OutlineChangedCommandExecute(object obj)
        {
            EditSelectedNodeStyle("Outline", OutlineSource, obj as string);
        }

        /// <summary>
        /// The panel passes the shape type as a number; it becomes the border type of the selected
        /// topics.
        /// </summary>
        private void ShapeChangeCommandExecute(object obj)
        {
            if (AppearanceSource == null || obj == null || !int.TryParse(obj.ToString(), out int shapeType))
            {
                return;
            }
            AppearanceSource.IconBorderType = (ShapeTypes)shapeType;
            EditSelectedNodeStyle("Appearance", AppearanceSource, nameof(Appearance.IconBorderType));
        }

        /// <summary>
        /// A theme picked in the theme list is applied like any other style.
        /// </summary>
        private void ThemeStyleChangedCommandExecute(object obj)
        {
            StyleApplyCommandExecute(obj);
        }

        /// <summary>
        /// The line style goes to the selected links and to the links that start at a selected
        /// topic.
        /// </summary>
        private void LineStylesEditCommandExecute(object obj)
        {
            var selected = DiagramSource?.SelectedItems.ToList();
            if (selected == null)
            {
                return;
            }
            var links = DiagramSource.InternalLinks.Where(l => l.IsSelected || selected.Contains(l.Source)).ToList();
            EditStyle(links.Select(l => l.Styles), "LineStyle", LineStylesSource, obj as string, () => { });
        }

        /// <summary>
        /// Copies one property (named by the panel) from the panel's style object to the style of
        /// that key on every selected topic, as one undo step.
        /// </summary>
        private void EditSelectedNodeStyle(string key, object source, string propertyName)
        {
            var nodes = DiagramSource?.SelectedItems.Where(n => n.Styles != null).ToList();
            if (nodes == null || nodes.Count == 0)
            {
                return;
            }
            EditStyle(nodes.Select(n => n.Styles), key, source, propertyName, () => nodes.ForEach(n => n.RefurbishStyle()));
        }

        private void EditStyle(IEnumerable<ObservableDictionary<string, object>> styles, string key, object source, string propertyName, Action refresh)
        {
            // Edits made while the panel is being filled from the selection are not applied back.
            if (!CanUpdateProperty || source == null || string.IsNullOrEmpty(propertyName))
            {
                return;
            }
            var property = source.GetType().GetProperty(propertyName);
            if (property == null || !property.CanWrite)
            {
                return;
            }
            var newValue = property.GetValue(source);
            var targets = styles.Where(s => s.ContainsKey(key) && s[key] != null && s[key].GetType() == source.GetType()).Select(s => s[key]).ToList();
            if (targets.Count == 0)
            {
                return;
            }
            var oldValues = targets.Select(t => property.GetValue(t)).ToList();
            var command = new UndoableDelegateCommand(UpdateItem, redo =>
            {
                targets.ForEach(t => property.SetValue(t, newValue));
                refresh();
            }, undo =>
            {
                for (int i = 0; i < targets.Count; i++)
                {
                    property.SetValue(targets[i], oldValues[i]);
                }
                refresh();
            });
            GetUndoRedoService.ExecuteCommand(command);
        }

        /// <summary>
        /// Fills the style panel with copies of the first selected topic's styles and of the line
        /// style of the link that leads to it.
        /// </summary>
        private void ApplyStyel()
        {
            var node = DiagramSource?.SelectedItems.FirstOrDefault();
            if (node?.Styles == null)
            {
                return;
            }
            var canUpdate = CanUpdateProperty;
            CanUpdateProperty = false;
            try
            {
                if (node.Styles.TryGetValue("Font", out object font) && font is Font f)
                {
                    FontSource = (Font)f.GetDeepCopyData();
                }
                if (node.Styles.TryGetValue("Appearance", out object appearance) && appearance is Appearance a)
                {
                    AppearanceSource = (Appearance)a.GetDeepCopyData();
                }
                if (node.Styles.TryGetValue("Outline", out object outline) && outline is Outline o)
                {
                    OutlineSource = (Outline)o.GetDeepCopyData();
                }
                var link = DiagramSource.InternalLinks.FirstOrDefault(l => l.Target == node);
                if (link != null && link.Styles.TryGetValue("LineStyle", out object line) && line is LineStyles ls)
                {
                    LineStylesSource = (LineStyles)ls.GetDeepCopyData();
                }
            }
            finally
            {
                CanUpdateProperty = canUpdate;
            }
        }

        /// <summary>
        /// Fills the panel's diagram style (grid and background) from the diagram.
        /// </summary>
        private void SetDiagramStyle()
        {
            if (DiagramSource == null)
            {
                return;
            }
            if (DiagramStyleSource == null)
            {
                DiagramStyleSource = new DiagramStyle();
            }
            DiagramStyleSource.IsUndoSetting = true;
            DiagramStyleSource.IsGridding = DiagramSource.IsBackgroundSurfaceVisible;
            DiagramStyleSource.HBackground = DiagramSource.HBackground;
            DiagramStyleSource.IsUndoSetting = false;
        }

        /// <summary>
        /// Brings the selected topics above all others.
        /// </summary>
        private void SetSelectedNodeZIndex()
        {
            if (DiagramSource == null)
            {
                return;
            }
            int top = DiagramSource.InternalItems.Select(GetZIndex).DefaultIfEmpty(0).Max();
            foreach (var node in DiagramSource.SelectedItems.Where(n => n.Styles != null))
            {
                node.Styles["ZIndex"] = ++top;
                var shape = DiagramSource.Diagram?.GetShape(node.Id);
                if (shape != null)
                {
                    shape.ZIndex = top;
                }
            }
        }

        private static int GetZIndex(OrgTeamViewModel node)
        {
            return node.Styles != null && node.Styles.TryGetValue("ZIndex", out object z) && z != null && int.TryParse(z.ToString(), out int value) ? value : 0;
        }

        /// <summary>
        /// Refreshes the property panel from the selection.
        /// </summary>
        private void UpdateProperty()
        {
            SetDiagramStyle();
            ApplyStyel();
        }

        #endregion

        #region 事项

        private void InitSchedule()
        {
            // Schedule sync messages name the shared map they belong to: the map last loaded.
            DiagramLoaded += obj => SystemContext.CurrentShareFile = MasterId;
        }

        /// <summary>
        /// The schedule detail of a topic changed its state: the change is applied to the topic.
        /// </summary>
        private void ScheduleStateClickCommandExecute(object obj)
        {
            if (obj is Controls.ScheduleDetail detail && detail.DataContext is TextInfoModel text)
            {
                UpdateScheduleByUser(text, detail.State);
            }
        }

        #endregion

        #region 标签与引用

        private void CloseTabCommandExecute(object obj)
        {
            MessageEventBus.Instance.Publish(MessageTokens.CloseTabItem, this, new MessageEventArgs { Argument = Id });
        }

        /// <summary>
        /// Opens the referenced map in a new tab.
        /// </summary>
        private void OpenQuoteCommandExecuted(object obj)
        {
            var text = obj as TextInfoModel ?? DiagramSource?.SelectedItems.FirstOrDefault()?.Content as TextInfoModel;
            if (text == null || string.IsNullOrEmpty(text.ReferenceDiagramId))
            {
                return;
            }
            MessageEventBus.Instance.Publish(MessageTokens.NewTabItem, null, new MessageEventArgs
            {
                Argument = new NewTabItemArg { Header = text.QuoteName, Id = text.ReferenceDiagramId }
            });
        }

        /// <summary>
        /// A map was picked as the reference of the selected topic; undoable like its removal.
        /// </summary>
        private void AddQuoteCompleteHanlder(object sender, MessageEventArgs args)
        {
            var chart = args?.Argument as ThinkingChartDto;
            if (chart == null || DiagramSource == null || DiagramSource.SelectedItems.Count() != 1)
            {
                return;
            }
            var node = DiagramSource.SelectedItems.First().Content as TextInfoModel;
            if (node == null)
            {
                return;
            }
            var oldId = node.ReferenceDiagramId;
            var oldName = node.QuoteName;
            var command = new UndoableDelegateCommand(UpdateItem, r =>
            {
                node.ReferenceDiagramId = chart.Id;
                node.QuoteName = chart.Name;
                PushScheduleChanged(node, ScheduleOperateEnum.EditReferenceDiagramId);
            }, u =>
            {
                node.ReferenceDiagramId = oldId;
                node.QuoteName = oldName;
                PushScheduleChanged(node, ScheduleOperateEnum.EditReferenceDiagramId);
            });
            GetUndoRedoService.ExecuteCommand(command);
        }

        #endregion
    }
}
