/*
 * Handles the diagram editor's canvas commands: turning dropped person and company records into
 * new models, deciding whether a drag may drop, and the hide, show-all, border, collapse,
 * undo/redo, layout and align actions. Most edits are built as an UndoableDelegateCommand whose
 * redo and undo lambdas share captured locals, and are then passed to ExcuteCommand. Static
 * handlers serve routed commands. Their CanExecute handlers read the RelationshipDiagramSource
 * from the sender's DataContext, while their Execute handlers take the view model from the command
 * parameter and call its instance methods. The layout helpers place nodes in rows below or above a
 * point; for nodes that already had a position they record the old and new points, so the move can
 * be undone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Dto;
using RelationshipDepict.Diagram.Object;
using System.Windows.Input;
using System.Windows;
using Telerik.Windows.Diagrams.Core;
using Telerik.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using RelationshipDepict.Diagram.Tool;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using RelationshipDepict.Interface;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Controls.Attachment;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Cache;
using Newtonsoft.Json;
using System.Windows.Controls;
using SharpVectors.Converters;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls.Diagrams;
using Miverio.IA.Infrastructure.Core;
using Telerik.Windows.Controls.Diagrams.Extensions;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;

using System.Windows.Input;
using System.Windows;
using Telerik.Windows.Diagrams.Core;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using System.Security.Cryptography;

namespace RelationshipDepict.Diagram
{
    public partial class RelationDiagramViewModel : HViewModelBase
    {
        #region 拖拽相关
        /// <summary>
        /// Turns a dropped DTO into a new model for the canvas. It returns null when the user
        /// cancels a duplicate warning, when the company name is taken, or when the data is neither
        /// a PersonDto nor a CompanyDto. Both paths give the copy a fresh Guid and mark it New, so
        /// the copy has its own identity.
        /// </summary>
        private object CreateDragObject(object data)
        {
            #region 原数据进行拖拽处理
            object obj = null;
            if (data is RelationshipDepict.Dto.PersonDto)
            {
                PersonInfoModel person = new PersonInfoModel();
                person.MapToModel(data as PersonDto);
                person.Id = Guid.NewGuid().ToString();
                person.OperationType = OperationType.New;
                // Clearing each icon file Id leaves the copied icons without the file ids of the
                // dropped record.
                if (person.DisplayIconList != null)
                {
                    foreach (FileInfoModel fi in person.DisplayIconList)
                    {
                        fi.Id = null;
                    }
                }
                // The name is first checked against the models held by ModelContainer, and only if
                // none match there is it checked through PersonIsRepeat by name.
                bool flag = ModelContainer.Current.CheckName<PersonInfoModel>(person.DisplayName);
                if (!flag)
                {
                    flag = this.PersonIsRepeat(person.Id, person.DisplayName, null);
                }
                // bDw decides whether the ID card check runs. When the user accepts a duplicate
                // name, bDw becomes false and the ID card check is skipped, so one confirmation
                // covers both checks.
                bool bDw = true;
                if (flag)
                {
                    // Declining aborts the drop with null; accepting clears flag so the person is
                    // still returned.
                    if (ToolDialog.ShowConfirm("姓名或代号在该任务中已存在，是否继续进行操作？"))
                    {
                        flag = false;
                        bDw = false;
                    }
                    else
                    {
                        return null;
                    }
                }
                if (bDw)
                {
                    // Collects the non-empty IDCard values of person nodes already on the diagram
                    // and tests whether the new person's IDCard is among them. Blanks are filtered
                    // out, so an empty IDCard never matches here and is passed on to
                    // PersonIsRepeat instead.
                    flag = this.DiagramSource.InternalItems
                        .Where<RelationshipNode>(T => T.Content is PersonInfoModel)
                        .Select<RelationshipNode, string>(T => ((PersonInfoModel)T.Content).IDCard)
                        .ToList()
                        .Where<string>(s => !s.IsNullOrEmpty())
                        .ToList()
                        .Contains(person.IDCard);
                    if (!flag)
                    {
                        flag = this.PersonIsRepeat(person.Id, null, person.IDCard);
                    }
                    if (flag)
                    {
                        if (ToolDialog.ShowConfirm("身份证在该任务中已存在，是否继续进行操作？"))
                        {
                            flag = false;
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
                // flag is false on every path that reaches here, because each duplicate either
                // returned null or was confirmed and reset.
                if (!flag)
                {
                    obj = person;
                }
            }
            else if (data is RelationshipDepict.Dto.CompanyDto)
            {
                CompanyInfoModel company = new CompanyInfoModel();
                // Each member person is reloaded from the service by its Id and given a new Guid
                // and this view's TaskId. Members for which the service returns null are dropped.
                List<PersonDto> newPersonList = new List<PersonDto>();
                if ((data as CompanyDto).PersonList != null)
                {
                    foreach (PersonDto cp in ((data as CompanyDto).PersonList))
                    {
                        PersonDto newCp = new PersonDto();
                        newCp = RelationshipServiceProxy.Instance.GetPerson(cp.Id);
                        if (newCp != null)
                        {
                            newCp.Id = Guid.NewGuid().ToString();
                            newCp.TaskId = this.TaskId;
                            newPersonList.Add(newCp);
                        }
                    }
                }
                (data as CompanyDto).PersonList = newPersonList;
                company.MapToModel(data as CompanyDto);
                company.Id = Guid.NewGuid().ToString();
                company.OperationType = OperationType.New;
                company.TaskId = this.TaskId;
                // Unlike persons, a duplicate company name is refused outright, with no option to
                // continue.
                bool flag = ModelContainer.Current.CheckName<CompanyInfoModel>(company.DisplayName);
                if (flag)
                {
                    ToolDialog.ShowInfo("企业名称【" + company.DisplayName + "】已存在，无法创建！");
                    return null;
                }
                else
                {
                    // Every member person of an accepted company is marked New, queued in
                    // UpdateCacheItems and passed to ModelContainer.Current.GetObject before the
                    // company is returned.
                    foreach (PersonInfoModel pim in company.PersonList)
                    {
                        pim.OperationType = OperationType.New;

                        UpdateCacheItems.Add(pim);
                        ModelContainer.Current.GetObject(pim);
                    }
                    obj = company;
                }
            }
            #endregion
            return obj;
        }
        /// <summary>
        /// Sets DiagramSource.AllowDrop for the drag in progress. Drops with no format are allowed,
        /// and formats other than targetObj, searched and icoObj are refused. An accepted-format
        /// ISynModel whose Id already names a node on the canvas is refused; if that node was
        /// hidden, it is shown again instead of being added twice.
        /// </summary>
        private void DragEnterCommandExecute(object obj)
        {
            if (obj is DragEventArgs)
            {
                DragEventArgs args = obj as DragEventArgs;
                // The ?. operator leaves format null when DropData returns nothing, and a null
                // format counts as allowed below.
                string format = DropData.GetData(args.Data)?.Format;
                var data = DropData.GetValue(args.Data);
                // Allowed by default, so any path that does not refuse the drop leaves it enabled.
                DiagramSource.AllowDrop = true;
                if (string.IsNullOrEmpty(format))
                {
                    DiagramSource.AllowDrop = true;
                }
                else
                {
                    if (format != "targetObj" && format != "searched" && format != "icoObj")
                    {
                        DiagramSource.AllowDrop = false;
                    }
                    else
                    {
                        if (data is ISynModel)
                        {
                            if (DiagramSource.InternalItems.FirstOrDefault(T => T.Id == (data as ISynModel).Id) != null)
                            {
                                DiagramSource.AllowDrop = false;

                                var tempItem = DiagramSource.InternalItems.FirstOrDefault(T => T.Id == (data as ISynModel).Id);

                                if (tempItem.Visibility != Visibility.Visible || tempItem.IsHide)
                                {
                                    tempItem.Visibility = Visibility.Visible;
                                    tempItem.IsHide = false;
                                    // After the node is shown again, the relations of the object
                                    // are refreshed by its key: the account number for bank cards,
                                    // the phone number for phones, a mapped PersonDto for persons
                                    // and the DTO itself for companies.
                                    if (data is BankCardInfoModel)
                                    {
                                        RefreshBankRelations(new List<string>() { (data as BankCardInfoModel).AccountNumber });
                                    }
                                    else if (data is PhoneInfoModel)
                                    {
                                        RefreshPhoneRelations(new List<string>() { (data as PhoneInfoModel).PhoneNO });
                                    }
                                    else if (data is PersonInfoModel)
                                    {
                                        RefreshPersonRelations(new PersonDto[] { (data as PersonInfoModel).MapToDto() });
                                    }
                                    else if (data is CompanyDto)
                                    {
                                        RefreshCompanyRelation(data as CompanyDto);
                                    }
                                }

                                if (tempItem.IsHide)
                                {
                                    tempItem.IsHide = false;
                                }
                                return;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region 断点

        /// <summary>
        /// Activates the tool registered as "ConnectionManipulation Tool", treats it as an
        /// HConnectionManipulationTool to turn on IsManipulationConnector, and shows a cross
        /// cursor.
        /// </summary>
        private static void AddBreakPointCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            RelationshipDiagram diagram = sender as RelationshipDiagram;

            ITool tool = diagram.ServiceLocator.GetService<IToolService>().ActivateTool("ConnectionManipulation Tool");
            if (tool != null)
            {
                (tool as HConnectionManipulationTool).IsManipulationConnector = true;
                diagram.Cursor = Cursors.Cross;
            }
        }

        /// <summary>
        /// Always enabled; the tool is looked up only when the command runs.
        /// </summary>
        private static void CanAddBreakPointExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion

        #region  隐藏相关
        /// <summary>
        /// Hides the current selection as one undoable command. The selection and the full link
        /// list are captured before the command is built, so a later redo acts on the same nodes
        /// even if the selection has changed. undoItems is shared by both lambdas: each redo
        /// rebuilds it with the ids it actually changed, and undo shows only those ids again.
        /// </summary>
        public void Hide()
        {
            var selectItems = DiagramSource.SelectedItems.ToList();

            var links = DiagramSource.InternalLinks.ToList<RelationshipLink>();
            List<string> undoItems = null;

            UndoableDelegateCommand command = new UndoableDelegateCommand(HideItems,
                (object redo) =>
                {
                    undoItems = new List<string>();
                    using (this.GetUndoRedoService().Ignore())
                    {
                        foreach (var item in selectItems)
                        {
                            // A node is processed if it is not flagged hidden or is still visible,
                            // so a node that is already fully hidden is not recorded and undo does
                            // not reveal it.
                            if (item.IsHide == false || item.Visibility == Visibility.Visible)
                            {
                                undoItems.Add(item.Id);
                                item.IsHide = true;
                                item.Visibility = Visibility.Collapsed;
                                // Every link touching the node is collapsed and flagged. Its id is
                                // recorded only when the link was visible and not flagged hidden,
                                // or when its TempIsHide was still false.
                                var tempLinks = links.Where(t => t.SourceId == item.Id || t.TargetId == item.Id);
                                foreach (var l in tempLinks)
                                {
                                    if ((l.Visibility == Visibility.Visible && l.IsHide == false) || l.TempIsHide == false)
                                    {
                                        undoItems.Add(l.Id);
                                    }
                                    l.TempIsHide = true;
                                    l.Visibility = Visibility.Collapsed;
                                    l.IsHide = true;
                                    // Both endpoints are deselected; undo selects them again when
                                    // it restores the link.
                                    l.Source.IsSelected = false;
                                    l.Target.IsSelected = false;
                                }
                                item.IsSelected = false;
                            }
                        }
                    }
                    redo = undoItems;
                    return;
                }, (object undo) =>
                {
                    using (this.GetUndoRedoService().Ignore())
                    {
                        // The recorded ids mix nodes and links, so each id is looked up among the
                        // nodes first and then among the links.
                        foreach (var item in undoItems)
                        {
                            var p = DiagramSource.InternalItems.FirstOrDefault(t => t.Id == item);
                            if (p != null)
                            {
                                p.IsHide = false;
                                p.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                var l = DiagramSource.InternalLinks.FirstOrDefault(t => t.Id == item);
                                if (l != null)
                                {
                                    l.TempIsHide = false;
                                    l.Visibility = Visibility.Visible;
                                    l.IsHide = false;
                                    l.Source.IsSelected = true;
                                    l.Target.IsSelected = true;
                                }
                            }
                        }
                    }
                    return;
                });
            ExcuteCommand(command);
            DiagramSource.Diagram.Focus();
        }

        /// <summary>
        /// Shows every hidden node and link as one undoable command, mirroring Hide. The hidden
        /// nodes and links are captured up front, undoItems records what redo revealed, and undo
        /// collapses exactly those again.
        /// </summary>
        public void ShowAll()
        {
            var selectItems = DiagramSource.InternalItems.Where(t => t.IsHide == true).ToList<RelationshipNode>();
            var links = DiagramSource.InternalLinks.Where(t => t.IsHide == true).ToList<RelationshipLink>();
            List<string> undoItems = null;

            UndoableDelegateCommand command = new UndoableDelegateCommand(HideItems,
                (object redo) =>
                {
                    undoItems = new List<string>();
                    using (this.GetUndoRedoService().Ignore())
                    {
                        foreach (var item in selectItems)
                        {
                            if (item.IsHide == true)
                            {
                                undoItems.Add(item.Id);
                                item.IsHide = false;
                                item.Visibility = Visibility.Visible;
                            }
                        }
                        // Only links that are both collapsed and flagged hidden are shown; their
                        // endpoints are selected as they come back.
                        var tempLinks = links.Where(t => t.Visibility == Visibility.Collapsed && t.IsHide == true);
                        foreach (var l in tempLinks)
                        {
                            undoItems.Add(l.Id);
                            l.TempIsHide = false;
                            l.Visibility = Visibility.Visible;
                            l.IsHide = false;
                            l.Source.IsSelected = true;
                            l.Target.IsSelected = true;
                        }
                    }
                    redo = undoItems;
                    return;
                }, (object undo) =>
                {
                    using (this.GetUndoRedoService().Ignore())
                    {
                        foreach (var item in undoItems)
                        {
                            var p = DiagramSource.InternalItems.FirstOrDefault(t => t.Id == item);
                            if (p != null)
                            {
                                p.IsHide = true;
                                p.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                var l = DiagramSource.InternalLinks.FirstOrDefault(t => t.Id == item);
                                if (l != null)
                                {
                                    l.TempIsHide = true;
                                    l.Visibility = Visibility.Collapsed;
                                    l.IsHide = true;
                                }
                            }
                        }
                    }
                    return;
                });
            ExcuteCommand(command);
            DiagramSource.Diagram.Focus();
        }

        /// <summary>
        /// The view model arrives as the command parameter; without one, the hide command is
        /// disabled.
        /// </summary>
        private static void CanGHideCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var model = e.Parameter as RelationDiagramViewModel;

            if (model != null)
            {
                model.CanHideCommandExecute(sender, e);
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private static void GHideCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            var model = e.Parameter as RelationDiagramViewModel;

            if (model != null)
            {
                model.HideCommandExecute(sender, e);
            }
        }

        /// <summary>
        /// Enabled only while at least one node has IsHide set; hidden links alone do not enable
        /// Show All.
        /// </summary>
        private static void CanShowAllCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var diagram = (sender as RelationshipDiagram).DataContext as RelationshipDiagramSource;

            if (diagram != null)
            {
                if (diagram.InternalItems.Where<RelationshipNode>(T => T.IsHide == true).Count() == 0)
                {
                    e.CanExecute = false;
                }
                else
                {
                    e.CanExecute = true;
                }
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private static void ShowAllCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            var model = e.Parameter as RelationDiagramViewModel;

            if (model != null)
            {
                model.ShowAll();
            }
        }
        #endregion

        #region 拖拽外框
        /// <summary>
        /// Requires a non-empty selection, which AddBorderCommandExecute depends on because it
        /// reads items.First().
        /// </summary>
        private static void CanAddBorderCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var diagram = (sender as RelationshipDiagram).DataContext as RelationshipDiagramSource;

            if (diagram != null)
            {
                if (diagram.SelectedItems.Count() > 0)
                {
                    e.CanExecute = true;
                }
                else
                {
                    e.CanExecute = false;
                }
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Wraps the selected nodes in a new BorderBase inside one undo transaction. The title,
        /// style objects, NaN size, first selected node's position and Id are fixed outside the
        /// redo lambda. Each redo therefore builds a new border with the same Id, reusing the same
        /// style instances.
        /// </summary>
        private static void AddBorderCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            var model = e.Parameter as RelationDiagramViewModel;

            if (model != null)
            {
                using (model.GetUndoRedoService().BeginTransaction(""))
                {
                    BorderBase group = null;
                    List<RelationshipNode> items = model.DiagramSource.SelectedItems.ToList();
                    string title = "新建外框";
                    Font fontStyle = new Font();
                    LineStyles lineStyle = new LineStyles();
                    Outline outlineStyle = new Outline();
                    Size size = new Size(double.NaN, double.NaN);
                    Point position = items.First().Position;
                    string tempId = Guid.NewGuid().ToString();

                    UndoableDelegateCommand command = new UndoableDelegateCommand(AddShape,
                            (object redo) =>
                            {
                                group = new BorderBase
                                {
                                    Text = title,
                                    Id = tempId
                                };

                                // Connects the border's text editing and collapse toggling back to
                                // this view model, so both become undoable steps.
                                group.IsInEditModeChanged = model.BordeTextEdit;
                                group.IsCollapsedCommand = new DelegateCommand(model.IsCollapsedCommandExecuted);
                                //修改外框Style
                                group.Styles.Add(FontKey, fontStyle);
                                group.Styles.Add(LineStylesKey, lineStyle);
                                group.Styles.Add(OutlineKey, outlineStyle);

                                group.Position = position;
                                group.AllowDrag = true;

                                // A selected node is added only if it is not inside a selected
                                // border and not already inside any border on the diagram, so this
                                // command does not put a node into a second border.
                                IEnumerable<BorderBase> borderList = items.Where(T => T is BorderBase).Cast<BorderBase>();
                                foreach (RelationshipNode item in items)
                                {
                                    if (borderList.FirstOrDefault(T => T.InternalItems.FirstOrDefault(K => K == item) != null) == null)
                                    {
                                        IEnumerable<BorderBase> borders = model.DiagramSource.InternalItems.Where(t => t is BorderBase).Cast<BorderBase>();
                                        if (borders == null || !borders.Any(t => t.InternalItems.Any(p => p == item)))
                                        {
                                            group.AddItem(item);
                                        }
                                    }
                                }
                                model.DiagramSource.AddNode(group);

                                group.Width = size.Width;
                                group.Height = size.Height;
                                return;
                            }, (object undo) =>
                            {
                                // Undo removes the whole border; the next redo builds a new
                                // BorderBase instance rather than reusing this one.
                                using (model.GetUndoRedoService().Ignore())
                                {
                                    model.DiagramSource.RemoveItem(group);
                                }
                                return;
                            });
                    model.ExcuteCommand(command);
                }
            }
        }

        //退出文本编辑
        private void BordeTextEdit(RelationshipNode sender, bool oldv, bool newv)
        {
            // Called when a border's edit mode changes. Entering edit (false to true) stores the
            // current text in Tag. Leaving edit (true to false) turns the change into an undoable
            // command: redo applies the edited text and undo restores the stored text.
            var nodes = sender as BorderBase;

            if (nodes != null)
            {
                if (!oldv && newv)
                {
                    sender.Tag = nodes.Text;
                }
                if (oldv && !newv)
                {
                    string value = nodes.Text;
                    // If Tag was never set, oldValue is null and undo sets the text to null.
                    string oldValue = sender.Tag?.ToString();

                    UndoableDelegateCommand command = new UndoableDelegateCommand(UpdateItem,
                    (object redo) =>
                    {
                        nodes.Text = value;
                        return;
                    }, (object undo) =>
                    {
                        nodes.Text = oldValue;
                        return;
                    });
                    ExcuteCommand(command);
                }
            }
        }
        #endregion


    #region 折叠相关
    /// <summary>
    /// Toggles a border's IsCollapsed as an undoable step. Redo and undo both flip the flag, so
    /// they cancel each other as long as they alternate: false, redo gives true, undo gives false.
    /// </summary>
    private void IsCollapsedCommandExecuted(object obj)
    {
        BorderBase containerNode = obj as BorderBase;
        UndoableDelegateCommand command = new UndoableDelegateCommand(ContainerCollapsed,
            (object redo) =>
            {
                containerNode.IsCollapsed = !containerNode.IsCollapsed;
                return;
            }, (object undo) =>
            {
                containerNode.IsCollapsed = !containerNode.IsCollapsed;
                return;
            });
        ExcuteCommand(command);
    }

    /// <summary>
    /// 判断属性是否可见
    /// </summary>
    /// <param name="visibility"></param>
    /// <returns></returns>
    private bool IsVisible(Visibility visibility)
    {
        return visibility == Visibility.Visible ? true : false;
    }

    /// <summary>
    /// Makes a container link between two borders visible. It reuses an existing link in either
    /// direction (border to targetBorder in border's dictionary, or targetBorder to border in
    /// targetBorder's) and creates a new one only when neither exists.
    /// </summary>
    private void CreateBorderLink(BorderBase border, RelationshipNode item, BorderBase targetBorder)
    {
        var sourceLink = border.TempContainerRelationLinkDic.Values.FirstOrDefault(T => T.Source == border && T.Target == targetBorder);
        var targetLink = targetBorder.TempContainerRelationLinkDic.Values.FirstOrDefault(T => T.Source == targetBorder && T.Target == border);

        if (sourceLink != null)
        {
            sourceLink.Visibility = Visibility.Visible;
            return;
        }
        if (targetLink != null)
        {
            targetLink.Visibility = Visibility.Visible;
            return;
        }
        // A new link is owned by border, with border as both owner and source; item's Id serves
        // only as the key under which the link key is recorded.
        CreateContainerRelationLink(border, border, targetBorder, item.Id);
    }

    /// <summary>
    /// Builds the link from a ContainerRelationLink through the diagram's converter, then sets the
    /// actual endpoint nodes; SourceId always comes from border, whatever source is passed. The
    /// link is stored in border.TempContainerRelationLinkDic by its key. That key is also appended
    /// to item's list in ItemContainerRelationKeyDic, which is created on first use, so one item
    /// can map to several link keys.
    /// </summary>
    private void CreateContainerRelationLink(BorderBase border, RelationshipNode source, RelationshipNode target, string item)
    {
        // FindResource throws if the application has no resource named Tortavio_Color_Gray.
        ContainerRelationLink containerLink = new ContainerRelationLink()
        {
            SourceId = border.Id,
            TargetId = target.Id,
            StrokeThickness = 2,
            StrokeColor = (Color)Application.Current.FindResource("Tortavio_Color_Gray")
        };
        RelationshipLink link = DiagramSource.GetLinkConverter(containerLink).Converter(containerLink);
        link.Source = source;
        link.Target = target;
        border.TempContainerRelationLinkDic.Add(link.GetKey, link);

        if (!border.ItemContainerRelationKeyDic.ContainsKey(item))
        {
            border.ItemContainerRelationKeyDic.Add(item, new List<string>() { link.GetKey });
        }
        else
        {
            border.ItemContainerRelationKeyDic[item].Add(link.GetKey);
        }
    }
    #endregion

    #region 撤销
    /// <summary>
    /// Enabled only when the diagram source has an UndoRedoService and that service reports
    /// something to redo; a missing service counts as false.
    /// </summary>
    private static void CanRedoCommandExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        var diagram = (sender as RelationshipDiagram).DataContext as RelationshipDiagramSource;

        if (diagram != null)
        {
            if (diagram.UndoRedoService?.CanRedo() ?? false)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }
        else
        {
            e.CanExecute = false;
        }
    }

    /// <summary>
    /// Redo and Undo take the view model from the command parameter and do nothing without one.
    /// </summary>
    private static void RedoCommandExecute(object sender, ExecutedRoutedEventArgs e)
    {
        var model = e.Parameter as RelationDiagramViewModel;

        if (model != null)
        {
            model.DiagramSource.UndoRedoService.Redo();
        }
    }
    /// <summary>
    /// Same rule as the redo check: requires a service that reports something to undo.
    /// </summary>
    private static void CanUndoCommandExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        var diagram = (sender as RelationshipDiagram).DataContext as RelationshipDiagramSource;

        if (diagram != null)
        {
            if (diagram.UndoRedoService?.CanUndo() ?? false)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }
        else
        {
            e.CanExecute = false;
        }
    }

    private static void UndoCommandExecute(object sender, ExecutedRoutedEventArgs e)
    {
        var model = e.Parameter as RelationDiagramViewModel;

        if (model != null)
        {
            model.DiagramSource.UndoRedoService.Undo(null);
        }
    }
    #endregion

    #region 布局
    /// <summary>
    /// Starts the diagram's automatic layout of the given type and then fits the view; type 6 is
    /// used when no type is given.
    /// </summary>
    public void Layout(int type = 6)
    {
        DiagramSource.Diagram.AutoLayoutAsync(type);
        DiagramSource.Diagram.AutoFit();
    }

    /// <summary>
    /// The alignment name is parsed into Alignment, and the match is case-sensitive. An
    /// unrecognized name skips the alignment, but focus returns to the diagram either way.
    /// </summary>
    public void Align(string alignment, bool isJustify = false)
    {
        var selectItems = DiagramSource.SelectedItems;

        Alignment aligntype;

        if (Enum.TryParse<Alignment>(alignment, out aligntype))
        {
            DiagramSource.Diagram.Align(selectItems, aligntype, isJustify);
        }

        DiagramSource.Diagram.Focus();
    }

    /// <summary>
    /// Places items in rows below currentPoint, spaced 90 apart and starting 200 below it. The
    /// first x offset is the integer -min(n,7)*90/2, so for 3 items the positions are (-135, +200),
    /// (-45, +200) and (45, +200). A new row 100 lower starts at i = 9, 17, 25 and so on, so the
    /// first row takes nine items and later rows take eight.
    /// </summary>
    private void Layout(Point currentPoint, params RelationshipNode[] items)
    {
        Vector vector = new Vector(-Math.Min(items.Length, 7) * 90 / 2, 200);
        double num = 0;

        for (int i = 0; i < items.Length; i++)
        {
            if (i % 8 == 1 && i > 1)
            {
                num = 0;
                vector.Y += 100;
            }

            Point position = currentPoint;
            position.Offset(vector.X + num, vector.Y);

            RelationshipNode obj = DiagramSource.InternalItems
                .Where(t => t.Position == position)
                .FirstOrDefault();
            // If a node already sits at exactly this position, the spot moves 100 down, keeping
            // its x, until a free spot is found. vector.Y and num are updated as it moves, so
            // later items continue on that lower row, starting from vector.X + 90.
            do
            {
                if (obj != null)
                {
                    num = 0;
                    vector.Y = vector.Y + 100;
                    position.Offset(num, 100);
                    obj = DiagramSource.InternalItems.Where(t => t.Position == position).FirstOrDefault();
                }
            }
            while (obj != null);

            items[i].Position = position;
            num = num + 90;
        }
    }

    /// <summary>
    /// Each tuple holds the node, its new position and its old position. Redo moves every node to
    /// its new point, and undo restores the old points, except that a node whose old point is (0,
    /// 0) keeps its new position. An empty list creates no command.
    /// </summary>
    private void LayoutRedoAndUndo(List<Tuple<RelationshipNode, Point, Point>> nodePointsTuples)
    {
        if (nodePointsTuples.Count > 0)
        {
            UndoableDelegateCommand command = new UndoableDelegateCommand(MoveItems,
                (object redo) =>
                {
                    foreach (var tuple in nodePointsTuples)
                    {
                        tuple.Item1.Position = tuple.Item2;
                    }
                    return;
                }, (object undo) =>
                {
                    foreach (var tuple in nodePointsTuples)
                    {
                        if (tuple.Item3.X == 0 && tuple.Item3.Y == 0)
                        {
                            continue;
                        }
                        tuple.Item1.Position = tuple.Item3;
                    }
                    return;
                });

            ExcuteCommand(command);
        }
    }

    /// <summary>
    /// Places items in rows above currentPoint. x starts at -min(n,6)*90/2 and steps by 90, the
    /// first row is 200 above, and each later row is 70 higher. New rows start at i = 6, 11, 16, so
    /// the first row takes six items and later rows five. For 2 items the positions are (-90, -200)
    /// and (0, -200).
    /// </summary>
    private void LayoutTop(Point currentPoint, params RelationshipNode[] items)
    {
        Vector vector = new Vector(-Math.Min(items.Length, 6) * 90 / 2, -200);
        double num = 0;
        List<Tuple<RelationshipNode, Point, Point>> noClamp = new List<Tuple<RelationshipNode, Point, Point>>();
        for (int i = 0; i < items.Length; i++)
        {
            if (i % 5 == 1 && i > 1)
            {
                num = 0;
                vector.Y += -70;
            }

            Point position = currentPoint;
            position.Offset(vector.X + num, vector.Y);

            // A node still at (0, 0) is treated as unplaced and moved directly, outside undo. Any
            // other node is moved through LayoutRedoAndUndo, so that move can be undone.
            if (items[i].Position.X == 0 && items[i].Position.Y == 0)
            {
                items[i].Position = position;
            }
            else
            {
                Point tempPoint = items[i].Position;
                Tuple<RelationshipNode, Point, Point> tuple = new Tuple<RelationshipNode,  Point, Point>(items[i], position, tempPoint);
                noClamp.Add(tuple);
            }

            num = num + 90;
        }
        LayoutRedoAndUndo(noClamp);
    }
    #endregion
}
}
