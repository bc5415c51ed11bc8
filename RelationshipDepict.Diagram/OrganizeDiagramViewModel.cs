/*
 * Drives an organization-chart diagram in which company, department and person objects become
 * RelationshipNode shapes through converters registered on an OrgDaigramSource, and links between
 * the shapes express the hierarchy. Init either builds the tree from saved JSON or fetches the
 * chart from the relationship service, and CreateNode then walks the saved links outward from the
 * root. Drag and drop, the Tab key and context menus add or re-parent nodes, and every drop is
 * checked so that no node can end up under itself. Serialize and Deserialize round-trip the layout
 * through DiagramInfo, using the shared converter list that InitSerialize fills in the
 * constructor.
 */
using System;
using Telerik.Windows.Controls;
using System.Windows;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using Telerik.Windows.Controls.Diagrams.Extensions;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Dto;
using System.Collections.Generic;
using System.Windows.Input;
using Miverio.IA.Client.Navigation;
using System.Linq.Expressions;
using Miverio.IA.Client.Windows.Proxy;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Interface;
using RelationshipDepict.Diagram.Object;
using Newtonsoft.Json;
using System.Linq;
using System.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using InputBindingModel = RelationshipDepict.ThinkingMap.InputBindingModel;
using ObjectJsonConverter = RelationshipDepict.ThinkingMap.ObjectJsonConverter;
using Miverio.IA.Client.Controls;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// The view model holds the diagram source, the person list shown beside it and the DiagramInfo
    /// snapshot that Serialize and Deserialize exchange. The constructor runs InitConverters, so
    /// every content type has a converter before any object is added to the diagram.
    /// </summary>
    [RegisterViewModelUrl(typeof(OrganizeDiagramView), "RelationshipDepict/OrganizeDiagramViewModel")]
    public class OrganizeDiagramViewModel : HViewModelBase
    {
        /// <summary>
        /// This is the action name under which person nodes register their double-click handler.
        /// </summary>
        const string DoubleClickedEvent = "DoubleClicked";
        OrgDaigramSource _diagramSource;
        
        /// <summary>
        /// InitConverters assigns this near its end and binds it to the Tab key. Context-menu items
        /// reach it through ?. when they are clicked, so they see the value assigned later.
        /// </summary>
        public ICommand AddDepartmentCommand { get; set; }

        /// <summary>
        /// Registers one converter for each content type on DiagramSource. The DTO converters map
        /// to a model first and pass it back to DiagramSource.GetConverter, so the node-building
        /// rules live in the model converters. The NodeModel and link converters restore saved
        /// state. Every node converter wires the same pair of drop commands, so any node can act as
        /// a drop target.
        /// </summary>
        void InitConverters()
        {
            var companyConvert = new NodeConverter<CompanyDto>()
            {
                ConverterDelegate = dto =>
                {
                    CompanyInfoModel model = new CompanyInfoModel();
                    model.MapToModel(dto);
                    // The mapped model, not the DTO, becomes the node's content.
                    return DiagramSource.GetConverter(model).Converter(model);
                }
            };
            DiagramSource.NodeConverters.Add(companyConvert);

            var companyModelConver = new NodeConverter<CompanyInfoModel>()
            {
                ConverterDelegate = data =>
                {
                    // Company nodes are not editable and get no delete entry in their menu.
                    RelationshipNode node = new RelationshipNode()
                    {
                        Id = data.Id,
                        Name = data.Name,
                        Content = data,
                        IsEdited = false
                    };
                    node.IsContextMenuEnabled = true;
                    // Passes the node content to AddDepartmentCommand. Its handler ignores that
                    // argument and adds the new department under the single selected item instead.
                    node.ContextMenu.Add(new ContextMenuItem { Header = "新增下级", InputGestureText = "Tab", ClickedCommand = new DelegateCommand(obj => { AddDepartmentCommand?.Execute(node.Content); }) });
                    // A drop goes ahead only when CheckedCanDropExecute passes, and DropExecute
                    // receives this node as the target.
                    node.DropCompletedCommand = new DelegateCommand(obj =>
                    {
                        DropExecute(obj, node);
                    }, obj =>
                    {
                        return CheckedCanDropExecute(obj);
                    });
                    return node;
                }
            };
            DiagramSource.NodeConverters.Add(companyModelConver);
            var departmentModelConver = new NodeConverter<DepartmentInfoModel>()
            {
                ConverterDelegate = data =>
                {
                    RelationshipNode node = new RelationshipNode()
                    {
                        Id = data.Id,
                        Name = data.Name,
                        Content = data,
                        IsEdited = true,
                    };
                    node.IsContextMenuEnabled = true;
                    node.ContextMenu.Add(new ContextMenuItem { Header = "新增下级", InputGestureText = "Tab", ClickedCommand = new DelegateCommand(obj => { AddDepartmentCommand?.Execute(node.Content); }) });
                    // The delete entry appears only when the department model allows deletion.
                    if (data.CanDelete)
                    {
                        // KeyboardDeleteItemCommandExecute ignores the content passed here and
                        // removes whatever is currently selected.
                        node.ContextMenu.Add(new ContextMenuItem { Header = "删除", InputGestureText = "Delete", ClickedCommand = new DelegateCommand(obj => { KeyboardDeleteItemCommandExecute(node.Content); }) });
                    }
                    node.DropCompletedCommand = new DelegateCommand(obj =>
                    {
                        DropExecute(obj, node);
                    }, obj =>
                    {
                        return CheckedCanDropExecute(obj);
                    });
                    return node;
                }
            };
            DiagramSource.NodeConverters.Add(departmentModelConver);

            var personModelConver = new NodeConverter<PersonInfoModel>()
            {
                ConverterDelegate = data =>
                {
                    // Person nodes get a fresh GUID on every conversion. When the node is built
                    // from a saved NodeModel, the NodeModel converter overwrites it with the saved
                    // Id, so saved links still match.
                    RelationshipNode node = new RelationshipNode()
                    {
                        Id = Guid.NewGuid().ToString(),
                        Content = data,
                        IsEdited = true
                    };
                    node.IsContextMenuEnabled = true;
                    node.ContextMenu.Add(new ContextMenuItem { Header = "新增下级", InputGestureText = "Tab", ClickedCommand = new DelegateCommand(obj => { AddDepartmentCommand?.Execute(node.Content); }) });
                    node.ContextMenu.Add(new ContextMenuItem { Header = "删除", InputGestureText = "Delete", ClickedCommand = new DelegateCommand(obj => { KeyboardDeleteItemCommandExecute(node.Content); }) });
                    // Double-clicking switches the node into edit mode.
                    node.RegisterAction(DoubleClickedEvent
                , () =>
                {
                    node.IsInEditModel = true;
                }
                );
                    node.DropCompletedCommand = new DelegateCommand(obj =>
                    {
                        DropExecute(obj, node);
                    }, obj =>
                    {
                        return CheckedCanDropExecute(obj);
                    });
                    return node;
                }
            };
            DiagramSource.NodeConverters.Add(personModelConver);
            var PersonConvert = new NodeConverter<PersonDto>()
            {
                ConverterDelegate = dto =>
                {
                    PersonInfoModel model = new PersonInfoModel();
                    model.MapToModel(dto);
                    return DiagramSource.GetConverter(model).Converter(model);
                }
            };
            DiagramSource.NodeConverters.Add(PersonConvert);
            var nodeConver = new NodeConverter<NodeModel>()
            {
                ConverterDelegate = model =>
                {
                    if (model == null)
                        return null;
                    // Converts the saved content according to its own type, then restores the
                    // saved Id, position and visibility. Restoring the Id keeps CreateNode's
                    // SourceId and TargetId lookups consistent.
                    RelationshipNode node = DiagramSource.GetConverter(model.Content).Converter(model.Content);
                    if (node != null)
                    {
                        node.Position = model.Position;
                        node.Visibility = model.Visibility;
                        node.Id = model.Id;
                    }
                    return node;
                }

            };
            DiagramSource.NodeConverters.Add(nodeConver);
            // Saved links carry only content and visibility; no styles are restored here.
            var linConver = new LinkConverter<LinkModel>()
            {
                ConverterDelegate = model =>
                {
                    return new RelationshipLink()
                    {
                        Content = model.Content,
                        Visibility = model.Visibility
                    };
                }
            };
            DiagramSource.LinkConverters.Add(linConver);

            var manualRelationlinkConver = new LinkConverter<ManualRelationLink>()
            {
                ConverterDelegate = model =>
                {
                    // Stamps the current TaskId onto the link model before it becomes the link's
                    // content, so TaskId needs to be set before manual links are converted.
                    model.TaskId = TaskId;
                    // The arrow cap, thickness and colour come from the model, while the font uses
                    // a default Font.
                    return new RelationshipLink()
                    {
                        Content = model,
                        Visibility = System.Windows.Visibility.Visible,
                        Styles =
                    {
                        {"Font",new Font() },
                        {
                            "LineStyle",new LineStyles()
                            {
                                HadCap = true,CapType=model.CapDirection,
                                StrokeThickness=model.StrokeThickness,
                                Stroke=model.StrokeColor
                            }
                        }
                    }
                    };
                }
            };
            DiagramSource.LinkConverters.Add(manualRelationlinkConver);
            // Tab triggers AddDepartmentCommand, which is resolved from this view model by its
            // property path.
            List<InputBindingModel> inputs = new List<InputBindingModel>();
            AddDepartmentCommand = new DelegateCommand(AddDepartmentExecute);
            var addDepartmentInput = new InputBindingModel() { Source = this, CommandPropertyPath = "AddDepartmentCommand", Key = System.Windows.Input.Key.Tab };
            inputs.Add(addDepartmentInput);
            DiagramSource.InputBindingModels = inputs;
        }

        /// <summary>
        /// Hit-tests the drop point for RelationshipNode shapes. The target is the first hit node
        /// whose content Id differs from the dragged model's Id, which skips the dragged item
        /// itself. The source is another hit node or, failing that, the shape the drag started
        /// from. Any drag that is not a DragEventArgs carrying an IModelSerialize returns false.
        /// </summary>
        private bool CheckedCanDropExecute(object obj)
        {
            var args = obj as DragEventArgs;
            if (args != null)
            {
                var dropData = DropData.GetData(args.Data);
                object dropValue = dropData.Value;
                IModelSerialize model = dropValue as IModelSerialize;
                if (model != null)
                {
                    var info = args.GetPosition(DiagramSource.Diagram);
                    var nodes = HitTestHelper.HitTestItem<FrameworkElement>(DiagramSource.Diagram, info).Where(T => T.DataContext is RelationshipNode).Select(T => T.DataContext as RelationshipNode).Distinct();
                    // Every hit node's content is expected to implement IModelSerialize.
                    var target = nodes.FirstOrDefault(T => ((T.Content as IModelSerialize).Id != model.Id));
                    if (target == null)
                        return false;
                    RelationshipNode source = nodes.FirstOrDefault(T => T.Id != target.Id); ;
                    if (source == null)
                    {
                        // When the drag started outside any diagram shape, this stays null.
                        source = dropData.SourceElement.GetVisualParent<RadDiagramShape>()?.DataContext as RelationshipNode;
                    }
                    return CheckedDorpTargetValid(source, target);
                }
            }
            return false;
        }

        /// <summary>
        /// Rejects a drop that would make a node its own descendant. It climbs from target through
        /// each incoming link's Source up to the root and fails if it meets source. With A→B→C,
        /// dragging A onto C checks C's parent B, then B's parent A, and returns false. Dragging C
        /// onto A finds no link into A and returns true. Only the first incoming link of each node
        /// is followed.
        /// </summary>
        private bool CheckedDorpTargetValid(RelationshipNode source, RelationshipNode target)
        {
            if (source == target)
                return false;
            var link = DiagramSource.InternalLinks.FirstOrDefault(T => T.Target == target);
            if (link != null)
            {
                if (link.Source == source)
                    return false;
                return CheckedDorpTargetValid(source, link.Source);
            }
            return true;
        }

        /// <summary>
        /// Takes one of two paths. A drag that began on a diagram shape re-parents that shape's
        /// node under target through RestParent, using the link that currently points at it.
        /// Anything else is converted through GetConverter and added as a new child. A shape with
        /// no incoming link, such as the root, is not moved, and drags tagged orgPersonList are not
        /// re-parented.
        /// </summary>
        private void DropExecute(object obj, RelationshipNode target)
        {
            var args = obj as DragEventArgs;
            if (args != null)
            {
                var dropData = DropData.GetData(args.Data);
                object dropValue = dropData.Value;
                IModelSerialize model = dropValue as IModelSerialize;
                if (model != null)
                {
                    var startShape = dropData.SourceElement.GetVisualParent<RadDiagramShape>();
                    if (startShape != null)
                    {
                        var link = DiagramSource.InternalLinks.FirstOrDefault(T => T.Target == (startShape.DataContext as RelationshipNode));
                        if (link != null && dropData.Source != "orgPersonList")
                        {
                            //移动
                            DiagramSource.RestParent(link, target, link.Target);
                        }
                    }
                    else
                    {
                        RelationshipNode node = DiagramSource.GetConverter(dropValue).Converter(dropValue);
                        DiagramSource.AddChildNodeItem(target, node);
                    }
                }

            }
            // After either path, the drag is marked handled and the selection is cleared.
            args.Handled = true;
            DiagramSource.Diagram.SelectedItem = null;
        }

        /// <summary>
        /// Acts only when exactly one item is selected and ignores its argument. The new department
        /// gets a fresh GUID and a default name.
        /// </summary>
        private void AddDepartmentExecute(object obj)
        {
            if (DiagramSource.SelectedItems.Count() == 1)
            {
                var target = DiagramSource.SelectedItems.First();

                DepartmentInfoModel model = new DepartmentInfoModel { Id = Guid.NewGuid().ToString(), Name = "部门" };
                RelationshipNode node = DiagramSource.GetConverter(model).Converter(model);
                DiagramSource.AddChildNodeItem(target, node);
            }
        }

        public OrgDaigramSource DiagramSource { get { return _diagramSource; } set { _diagramSource = value; OnPropertyChanged(() => DiagramSource); } }

        object _PersonList;
        /// <summary>
        /// Any INotifyCollectionChanged value is subscribed, so that removals from the list delete
        /// the matching diagram items. CreateNode also reads this as
        /// IEnumerable&lt;PersonInfoModel&gt; to resolve saved persons.
        /// </summary>
        public object PersonList { get { return _PersonList; } set { _PersonList = value; OnPropertyChanged(() => PersonList); var coll = value as System.Collections.Specialized.INotifyCollectionChanged; if (coll != null) coll.CollectionChanged += Coll_CollectionChanged; } }

        /// <summary>
        /// On Remove, deletes every diagram item whose Content is the same object reference as the
        /// first removed item. Other actions and any further removed items are ignored.
        /// </summary>
        private void Coll_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                var node = DiagramSource.InternalItems.Where(T => T.Content == e.OldItems[0]);
                if (node != null)
                {
                    DiagramSource.Delete(node.ToArray());
                }
            }
        }
        /// <summary>
        /// SelectionChangedCommandExecute raises this with the diagram's selection argument.
        /// </summary>
        private event Action<object> DiagramSelectionChanged;
        /// <summary>
        /// These converters are passed to every JsonConvert call; InitSerialize collects them into
        /// JsonConverters.
        /// </summary>
        Newtonsoft.Json.JsonConverter DepartmentModelConverter = new ContentJsonConverter<DepartmentInfoModel>();
        Newtonsoft.Json.JsonConverter PersonInfoModelConverter = new ContentJsonConverter<PersonInfoModel>();
        Newtonsoft.Json.JsonConverter CompanyInfoModelConverter = new ContentJsonConverter<CompanyInfoModel>();
        Newtonsoft.Json.JsonConverter ManualRelationLinkConverter = new ContentJsonConverter<ManualRelationLink>();
        ObjectJsonConverter jsonConverter = new ObjectJsonConverter();
        List<Newtonsoft.Json.JsonConverter> JsonConverters = new List<Newtonsoft.Json.JsonConverter>();

        /// <summary>
        /// DiagramSource is created first because InitConverters registers on it. Any exception is
        /// logged and swallowed, which can leave the view model partly initialized.
        /// </summary>
        public OrganizeDiagramViewModel()
        {
            try
            {
                DiagramSource = new OrgDaigramSource();
                DiagramSource.AutoLayout = true;
                DiagramSource.DeleteCommand = new DelegateCommand(KeyboardDeleteItemCommandExecute);
                DiagramSource.SelectionChangedCommand = new DelegateCommand(SelectionChangedCommandExecute);
                DiagramSource.LoadedCompleted += OnDiagramLoadedExecute;
                Info = new DiagramInfo();
                InitConverters();
                InitSerialize();
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }

        /// <summary>
        /// Runs after the diagram loads. With AutoLayout on, it lays the diagram out asynchronously
        /// with the argument 8, then fits the content to the view.
        /// </summary>
        private void OnDiagramLoadedExecute(RelationshipDiagram obj)
        {
            var diagram = DiagramSource.Diagram;
            if (DiagramSource.AutoLayout)
            {
                diagram.AutoLayoutAsync(8);
                DiagramSource.Diagram.AutoFit();
            }
        }

        private void SelectionChangedCommandExecute(object obj)
        {
            // Calls each subscribed handler in turn through DynamicInvoke with the same argument;
            // with no subscribers, nothing happens.
            DiagramSelectionChanged?.GetInvocationList().ToList().ForEach(T => T.DynamicInvoke(obj));
        }

        /// <summary>
        /// Removes every selected item and ignores its argument. ToList copies the selection first,
        /// so removals made during the loop do not change the sequence being enumerated.
        /// </summary>
        private void KeyboardDeleteItemCommandExecute(object obj)
        {
            foreach (var item in DiagramSource.SelectedItems.ToList())
            {
                DiagramSource.RemoveItem(item);
            }
        }

        public override void Initialized()
        {
            base.Initialized();
        }

        string Id { get; set; } //机构ID

        public string TaskId { get; set; } //关系任务ID

        CompanyInfoModel Company { get; set; }

        /// <summary>
        /// No parameters are read here; setup happens in Init.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
        }

        /// <summary>
        /// Without saved DiagramData, fetches the chart from the relationship service in a
        /// background call. A null result puts org alone on the diagram as the layout root. Saved
        /// data is deserialized and the tree is built on the UI thread. A result with empty data
        /// adds nothing. When saved data is present, it deserializes and builds synchronously on
        /// the calling thread.
        /// </summary>
        public void Init(object org, OrganizationChartDto data)
        {
            if (string.IsNullOrEmpty(data.DiagramData))
            {
                IsBusy = true;
                ProxyFactory.CreateAsyncProxy<OrganizationChartDto>().BeginInvoke(() =>
               {
                   return RelationshipServiceProxy.Instance.GetOrgChartDiagram(data.Id);
               }, (ar, fun) =>
  {
      try
      {
          var result = fun.EndInvoke(ar);
          // Closes the wait handle once the result has been taken.
          ar.AsyncWaitHandle.Close();
          if (result == null)
          {
              ViewModelBase.InvokeOnUIThread(() =>
              {
                  var root = DiagramSource.AddNodeItem(org);
                  root.IsLayoutRoot = true;
              });
          }
          else if (!string.IsNullOrEmpty(result.DiagramData))
          {
              var json = result.DiagramData;
              // Deserialize runs on the callback thread; only node creation is marshalled to the
              // UI thread.
              this.Deserialize(json);
              ViewModelBase.InvokeOnUIThread(() =>
              {
                  CreateNode(null, org);
              });
          }
      }
      catch (Exception ex)
      {
          ExceptionHelper.Show(ex, "获取画布详细信息失败。");
      }
      finally
      {
          // IsBusy is cleared whether the fetch succeeds or fails.
          IsBusy = false;
      }
  }, null);
                return;
            }
            try
            {
                var json = data.DiagramData;
                this.Deserialize(json);
                CreateNode(null, org);
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, "初始化组织架构失败。");
            }


        }
        /// <summary>
        /// Builds the tree depth-first from Info. With no parent, item becomes the layout root;
        /// otherwise it is converted and attached under parent. The method then follows every saved
        /// link whose SourceId equals this node's Id and recurses into the target NodeModel. Info
        /// must already hold the deserialized nodes and links.
        /// </summary>
        private RelationshipNode CreateNode(RelationshipNode parent, object item)
        {
            RelationshipNode node = null;
            if (parent == null)
            {
                parent = DiagramSource.AddNodeItem(item);
                parent.IsLayoutRoot = true;
                node = parent;
            }
            else
            {
                node = DiagramSource.GetConverter(item).Converter(item);
                DiagramSource.AddChildNodeItem(parent, node);
            }
            var links = Info.Links.Where(T => T.SourceId == node.Id).ToList();
            foreach (var link in links)
            {
                var childNode = Info.Nodes.FirstOrDefault(T => T.Id == link.TargetId);
                // Departments recurse directly. Other content is added only when it is a PersonDto
                // whose Id matches a PersonInfoModel in PersonList, so persons missing from the
                // list, and any other kind of content, are left out of the rebuilt chart.
                if (childNode.Content is DepartmentInfoModel)
                {
                    if (childNode != null)
                    {
                        CreateNode(node, childNode);
                    }

                }
                else
                {
                    object content = childNode.Content;
                    {
                        PersonDto p;
                        if ((p = content as PersonDto).IsNotNull())
                        {
                            var person = (PersonList as IEnumerable<PersonInfoModel>)?.FirstOrDefault(T => T.Id == p.Id);
                            if (person != null)
                            {
                                // Replaces the saved DTO with the live list entry, so a later
                                // removal from PersonList finds this node by reference.
                                childNode.Content = person;
                                CreateNode(node, childNode);
                            }
                        }
                    }
                }
            }
            return node;
        }

        public DiagramInfo Info { get { return _Info; } set { _Info = value; OnPropertyChanged(() => Info); } }
        DiagramInfo _Info;
        /// <summary>
        /// Fills JsonConverters once; every Serialize and Deserialize overload passes the whole
        /// list.
        /// </summary>
        void InitSerialize()
        {
            JsonConverters.Add(DepartmentModelConverter);
            JsonConverters.Add(PersonInfoModelConverter);
            JsonConverters.Add(CompanyInfoModelConverter);
            JsonConverters.Add(ManualRelationLinkConverter);
            JsonConverters.Add(jsonConverter);
        }
        /// <summary>
        /// Snapshots the current diagram into Info through the implicit NodeModel and LinkModel
        /// conversions, skipping null items, then serializes Info with the converters.
        /// </summary>
        public string Serialize()
        {
            Info.Nodes = DiagramSource.InternalItems.Where(T => T != null).Select(T => (NodeModel)T).ToList();
            Info.Links = DiagramSource.InternalLinks.Select(T => (LinkModel)T).ToList();
            Info.Zoom = DiagramSource.Zoom;
            Info.Viewport = DiagramSource.Viewport;
            return JsonConvert.SerializeObject(Info, JsonConverters.ToArray());
        }

        /// <summary>
        /// When the JSON yields null, the viewport and zoom come from the current Info, but Info is
        /// still replaced by the parsed result.
        /// </summary>
        public void Deserialize(string json)
        {
            var conver = this.JsonConverters.ToList();
            var diagram = JsonConvert.DeserializeObject<DiagramInfo>(json, conver.ToArray());
            var view = diagram ?? Info;
            DiagramSource.Viewport = view.Viewport;
            DiagramSource.LocaltionZoom = view.Zoom;
            Info = diagram;
        }


        /// <summary>
        /// These generic helpers use the same converter list for arbitrary objects.
        /// </summary>
        public string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj, JsonConverters.ToArray());
        }
        private T Deserialize<T>(string json)
        {
            var conver = this.JsonConverters.ToList();
            return JsonConvert.DeserializeObject<T>(json, conver.ToArray());
        }
        /// <summary>
        /// The serialized form of a whole diagram: the view state plus flat node and link lists
        /// joined by Id. Zoom defaults to 1 when the JSON omits it.
        /// </summary>
        public class DiagramInfo
        {
            public Nullable<Rect> Viewport { get; set; }

            public double Zoom { get; set; } = 1;

            public int SnapX { get; set; }

            public int SnapY { get; set; }

            public List<NodeModel> Nodes { get; set; }

            public List<LinkModel> Links { get; set; }

        }

        public class NodeModel
        {
            public string Id { get; set; }
            public Visibility Visibility { get; set; }
            public Point Position { get; set; }
            public object Content { get; set; }
            /// <summary>
            /// Company and person content is reduced to a new object holding only Id and Name. Any
            /// other content, such as a department model, is kept by reference.
            /// </summary>
            public static implicit operator NodeModel(RelationshipNode dto)
            {
                var model = new NodeModel()
                {
                    Id = dto.Id,
                    Position = dto.Position,
                    Visibility = dto.Visibility
                };
                CompanyInfoModel company;
                if ((company = dto.Content as CompanyInfoModel).IsNotNull())
                {
                    model.Content = new CompanyInfoModel()
                    {
                        Id = company.Id,
                        Name = company.Name
                    };
                }
                else
                {
                    PersonInfoModel person;
                    if ((person = dto.Content as PersonInfoModel).IsNotNull())
                    {
                        model.Content = new PersonInfoModel()
                        {
                            Id = person.Id,
                            Name = person.Name
                        };
                    }
                    else
                        model.Content = dto.Content;
                }
                return model;
            }
        }

        public class LinkModel
        {
            public string SourceId { get; set; }
            public string TargetId { get; set; }
            public object Content { get; set; }
            public Font FontStyle { get; set; }
            public LineStyles LineStyle { get; set; }
            public Visibility Visibility { get; set; }
            /// <summary>
            /// Keeps only the endpoint Ids and the visibility, and leaves Content, FontStyle and
            /// LineStyle null, so Serialize writes no link content or styles. Source and Target
            /// must both be set.
            /// </summary>
            public static implicit operator LinkModel(RelationshipLink dto)
            {
                return new LinkModel()
                {
                    SourceId = dto.Source.Id,
                    TargetId = dto.Target.Id,
                    Visibility = dto.Visibility
                };
            }
        }
    }
}
