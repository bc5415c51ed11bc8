/*
 * Holds the state of one relationship diagram: the diagram source with its own undo service, the
 * case and diagram Ids, the saved content, a relation filter, and the lists of objects waiting to
 * be saved or deleted. Opening goes through InitParm, which reads the Ids and loads the chart,
 * while Deserialize turns stored JSON into Info. Converters registered in the constructor turn
 * model objects, DTOs and saved node and link records into diagram nodes and links, so one source
 * can both rebuild a saved diagram and add fresh query results. Save serializes the current items,
 * snapshots the pending lists, submits them on a background task and then clears only what was
 * sent. Query helpers look up persons, phones and bank cards first among the diagram's items and
 * then through the service proxy.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 关系图的状态：图源、撤销、待保存的对象，以及图表的打开与保存
    /// </summary>
    public partial class RelationDiagramViewModel : HViewModelBase
    {
        /// <summary>
        /// Runs once for the type before its first use, so command bindings and the undoable
        /// operation names are registered once and shared by every diagram instance.
        /// </summary>
        static RelationDiagramViewModel()
        {
            RegisterUICommand();
            RegisterOperater();
        }

        public RelationDiagramViewModel()
        {
            // Each diagram gets its own HUndoRedoService, so undo history is kept per diagram
            // while the allowed operation names stay static and shared.
            DiagramSource = new RelationshipDiagramSource { UndoRedoService = new HUndoRedoService() };
            DiagramSource.SelectionChangedCommand = new DelegateCommand(SelectionChangedCommandExecute);
            // BegionDropExectue is the can-execute check, so a drop is refused whenever it returns
            // false.
            DiagramSource.DropCommand = new DelegateCommand(DropCommandExecute, BegionDropExectue);
            DiagramSource.ConnectionDoubleClickCommand = new DelegateCommand(ConnectionDoubleClickExecute);
            DiagramSource.ContainerDoubleClickCommand = new DelegateCommand(ContainerDoubleClickCommandExecute);
            // Both calls run after DiagramSource is assigned because both read it; the converters
            // are added to this source object, so a source assigned later through the
            // DiagramSource setter starts without them.
            RegisteCommand();
            InitDiagramConverters();
        }

        #region 状态
        /// <summary>
        /// 图源
        /// </summary>
        public RelationshipDiagramSource DiagramSource
        {
            get { return _diagramSource; }
            // The change notification lets a bound diagram control rebind when a new source is
            // assigned.
            set { _diagramSource = value; OnPropertyChanged(() => DiagramSource); }
        }

        /// <summary>
        /// 图表 Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 案件 Id
        /// </summary>
        public string TaskId { get; set; }

        /// <summary>
        /// 打开图表时读出、保存时写入的内容
        /// </summary>
        public DiagramInfo Info
        {
            get { return _Info; }
            set { _Info = value; OnPropertyChanged(() => Info); }
        }

        /// <summary>
        /// 关系筛选条件
        /// </summary>
        public FilterModel FilterModelEntiry { get; set; } = new FilterModel();

        /// <summary>
        /// 新增或修改、待保存的对象
        /// </summary>
        public List<ISynModel> UpdateCacheItems { get; } = new List<ISynModel>();

        /// <summary>
        /// 删除、待保存的对象
        /// </summary>
        public List<ISynModel> DeleteCacheItems { get; } = new List<ISynModel>();

        /// <summary>
        /// 案件人员（Id 对应人员）
        /// </summary>
        private Dictionary<string, PersonDto> personsDic = new Dictionary<string, PersonDto>();

        /// <summary>
        /// 人员的银行账号要素（人员 Id 对应要素）
        /// </summary>
        private Dictionary<string, List<ElementModel>> personBanks = new Dictionary<string, List<ElementModel>>();

        /// <summary>
        /// 人员的电话要素（人员 Id 对应要素）
        /// </summary>
        private Dictionary<string, List<ElementModel>> personPhones = new Dictionary<string, List<ElementModel>>();

        /// <summary>
        /// 选中对象变化
        /// </summary>
        public event Action<object> DiagramSelectionChanged;

        /// <summary>
        /// 是否当前活动的图表
        /// </summary>
        public bool IsActive
        {
            // Compares references with the static ActiveObject, so across all instances at most
            // one diagram is active; the static align commands and ModelUtils act on that one.
            get { return ActiveObject == this; }
        }

        /// <summary>
        /// 设为当前活动的图表
        /// </summary>
        public void Active()
        {
            ActiveObject = this;
        }
        #endregion

        #region 撤销
        /// <summary>
        /// 登记可撤销的操作名：撤销服务只记录 AllowOperater 中的命令
        /// </summary>
        static void RegisterOperater()
        {
            foreach (var name in new[]
            {
                HideItems, ShowItems, UpdateItem, DeleteObject, UpdateLink, PasteItems, ExpandMembers,
                UpdateLineStyle, AddTargets, RemoveTargets, UpdateDisplayItem, UpdateFonts, UpdateAppearance,
                UpdateLineStyles, MergeElements, MergePersons, MiddfiyObject, ContainerCollapsed, MergeCompanies,
                MergePlaces, MergeEvents, MergeCustoms, MergeGoods, MergeNetWorks, MergeTransports,
                MergeVirtualAccounts, AddShape, DiagramLayout, MoveItems, AddNode, AddLink, DeleteItems,
                TransactionScope, MergeMergeEvents, removelink,
                // 连线编辑工具（Tool/HConnectionManipulationTool）的操作名
                "Modify Connection Points",
            })
            {
                // Fills the shared static collection once from the static constructor, before any
                // instance can execute a command.
                HUndoRedoService.AllowOperater.Add(name);
            }
        }

        public HUndoRedoService GetUndoRedoService()
        {
            // Yields null when DiagramSource is null or its undo service is of another type;
            // callers treat null as no undo recording.
            return DiagramSource?.UndoRedoService as HUndoRedoService;
        }

        /// <summary>
        /// 执行并记录可撤销的命令
        /// </summary>
        public void ExcuteCommand(Telerik.Windows.Diagrams.Core.ICommand command)
        {
            var service = GetUndoRedoService();
            // Without an undo service the command still runs through Execute(null), but nothing is
            // recorded and it cannot be undone.
            if (service != null)
            {
                service.ExecuteCommand(command);
            }
            else
            {
                command.Execute(null);
            }
        }

        /// <summary>
        /// 从撤销记录中移去指定名称的命令
        /// </summary>
        void RemoveCommands(string name)
        {
            var service = GetUndoRedoService();
            if (service == null)
                return;
            // ToList snapshots the matching commands first, so RemoveCommand does not change
            // UndoStack while it is being enumerated; only UndoStack entries are searched.
            foreach (var command in service.UndoStack.Where(T => T.Name == name).ToList())
            {
                service.RemoveCommand(command);
            }
        }
        #endregion

        #region 打开
        /// <summary>
        /// 参数 id 为图表 Id，taskid 为案件 Id；有图表 Id 时读出图表
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            // The base class handles the parameters first; a null dictionary leaves TaskId and Id
            // unchanged.
            base.InitParm(param);
            if (param == null)
                return;
            // The "as string" casts turn values of any other type into null instead of throwing.
            if (param.ContainsKey("taskid"))
                TaskId = param["taskid"] as string;
            if (param.ContainsKey("id"))
                Id = param["id"] as string;
            // When param has no "id" key, an Id set earlier is kept and the chart is loaded again
            // with it.
            if (!string.IsNullOrEmpty(Id))
            {
                GetRSChart(Id);
            }
        }

        /// <summary>
        /// 读出保存的图表内容
        /// </summary>
        public void Deserialize(string json)
        {
            // JSON that yields null still produces an empty DiagramInfo, and missing lists are
            // replaced so later code can enumerate Nodes, Groups and Links without null checks;
            // for example "{}" gives three empty lists. Info is assigned last so its change
            // notification carries the complete object.
            var info = JsonConvert.DeserializeObject<DiagramInfo>(json) ?? new DiagramInfo();
            info.Nodes = info.Nodes ?? new List<NodeModel>();
            info.Groups = info.Groups ?? new List<GroupModel>();
            info.Links = info.Links ?? new List<LinkModel>();
            Info = info;
        }
        #endregion

        #region 保存
        /// <summary>
        /// 保存是否已结束
        /// </summary>
        public bool IsSaveComplated { get; private set; } = true;

        /// <summary>
        /// 上次保存是否出错
        /// </summary>
        public bool IsSaveError { get; private set; }

        /// <summary>
        /// 有未保存的改动
        /// </summary>
        public bool IsNeedSave()
        {
            // Any of three signs counts as unsaved work: the undo service's changed flag, pending
            // updates or pending deletes; with no undo service only the two lists decide.
            return GetUndoRedoService()?.IsUndoRedoChanged == true || UpdateCacheItems.Count > 0 || DeleteCacheItems.Count > 0;
        }

        /// <summary>
        /// 把图中的节点、分组、连线写成保存的内容
        /// </summary>
        public string Serialize()
        {
            // The filter is stored in its DTO form, or as null when there is none.
            var info = new DiagramInfo
            {
                Viewport = DiagramSource.Viewport,
                Zoom = DiagramSource.Zoom,
                FilterModelEntiry = FilterModelEntiry == null ? null : FilterModel.ToDto(FilterModelEntiry),
            };
            // Items of type BorderBase are saved as groups and every other item as a node.
            foreach (var node in DiagramSource.InternalItems)
            {
                if (node is BorderBase border)
                {
                    info.Groups.Add(GroupModel.FromBorder(border));
                }
                else
                {
                    info.Nodes.Add(NodeModel.FromNode(node));
                }
            }
            // Links missing either end are left out of the saved content.
            foreach (var link in DiagramSource.InternalLinks.Where(T => T.Source != null && T.Target != null))
            {
                info.Links.Add((LinkModel)link);
            }
            return JsonConvert.SerializeObject(info);
        }

        /// <summary>
        /// 一条连线保存的内容
        /// </summary>
        public string Serialize(LinkModel link)
        {
            return JsonConvert.SerializeObject(link);
        }

        /// <summary>
        /// 保存图表：图的内容、修改与删除的对象一并提交
        /// </summary>
        public IAsyncResult Save()
        {
            // Both flags are reset before any work, so the save command turns disabled at once and
            // IsSaveError reflects only this attempt.
            IsSaveComplated = false;
            IsSaveError = false;
            string diagramData;
            List<ISynModel> updates;
            List<ISynModel> deletes;
            List<string> objectIds;
            // Preparing the data runs on the calling thread; a failure here is shown and answered
            // with an already completed task, so callers get an IAsyncResult on both paths.
            try
            {
                diagramData = Serialize();
                // Copies are taken so the background task works on fixed lists, and items added to
                // the caches during the save are neither sent nor cleared.
                updates = UpdateCacheItems.ToList();
                // Next the Id list joins updated object Ids with the Ids of all non-group items,
                // drops nulls and duplicates; for example updates a, b and diagram nodes b, c plus
                // one border give a, b, c.
                deletes = DeleteCacheItems.ToList();
                // 服务按 ObjectIds 重建图表与对象的关联，打开时只留有关联的节点：图中每个节点都要在内
                objectIds = updates.Select(T => T.Id)
                    .Concat(DiagramSource.InternalItems.Where(T => !(T is BorderBase)).Select(T => T.Id))
                    .Where(T => T != null).Distinct().ToList();
            }
            catch (Exception ex)
            {
                // Both flags are set before the message is shown, so the save command is available
                // again.
                IsSaveError = true;
                IsSaveComplated = true;
                ex.Show("保存关系图失败。");
                return Task.FromResult(false);
            }
            return Task.Run(() =>
            {
                try
                {
                    // Only updates that implement IModelSerialize and whose GetData(false) yields
                    // a RelationshipDtoBase go into UpdateObject; deletes are sent by Id only.
                    var dto = new UpdateDiagramDto
                    {
                        TaskId = TaskId,
                        DiagramId = Id,
                        DiagramData = diagramData,
                        UpdateObject = updates.OfType<IModelSerialize>().Select(T => T.GetData(false)).OfType<RelationshipDtoBase>().ToList(),
                        ObjectIds = objectIds,
                        DeleteObjectIds = deletes.Select(T => T.Id).ToList(),
                    };
                    // The service call runs synchronously on the background task; any exception
                    // goes to the catch below and leaves the caches as they were, so the next save
                    // resends them.
                    RelationshipServiceProxy.Instance.UpdateRSChartDiagram(dto);
                    // Cache and undo changes go through InvokeOnUIThread because the same lists
                    // and service are read by the UI.
                    InvokeOnUIThread(() =>
                    {
                        // Removes only the snapshotted items, so objects queued while the save ran
                        // stay pending.
                        UpdateCacheItems.RemoveAll(T => updates.Contains(T));
                        DeleteCacheItems.RemoveAll(T => deletes.Contains(T));
                        var service = GetUndoRedoService();
                        if (service != null)
                        {
                            // With the caches emptied and this flag cleared, IsNeedSave returns
                            // false until the next change.
                            service.IsUndoRedoChanged = false;
                        }
                    });
                }
                catch (Exception ex)
                {
                    IsSaveError = true;
                    ex.Show("保存关系图失败。");
                }
                finally
                {
                    // Runs on success and on failure, so the save command always becomes available
                    // again.
                    IsSaveComplated = true;
                }
            });
        }

        private static void CanSaveCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command parameter must be the view model itself; any other parameter disables
            // saving.
            var model = e.Parameter as RelationDiagramViewModel;
            e.CanExecute = model != null && model.IsSaveComplated;
        }

        private static void SaveCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            var model = e.Parameter as RelationDiagramViewModel;
            model?.Save();
        }
        #endregion

        #region 节点与连线转换
        /// <summary>
        /// 由对象、DTO、保存的节点与连线建图中的节点与连线
        /// </summary>
        private void InitDiagramConverters()
        {
            // Each content type gets a node converter that wraps the object in a RelationshipNode
            // with default font and outline styles.
            AddContentConverter<PersonInfoModel>();
            AddContentConverter<CompanyInfoModel>();
            AddContentConverter<PhoneInfoModel>();
            AddContentConverter<BankCardInfoModel>();
            AddContentConverter<PlaceInfoModel>();
            AddContentConverter<GoodsInfoModel>();
            AddContentConverter<EventInfoModel>();
            AddContentConverter<NetworkInfoModel>();
            AddContentConverter<TransportInfoModel>();
            AddContentConverter<NationalFlagInfoModel>();
            AddContentConverter<VirtualAccountInfoModel>();
            AddContentConverter<CustomInfoModel>();
            AddContentConverter<DescribeInfoModel>();

            // DTO converters map the DTO to its model and then find the model's converter at
            // conversion time through GetConverter, so the matching content type must be
            // registered as well; a PersonDto becomes a PersonInfoModel, then a node.
            AddDtoConverter<PersonDto>(dto => { var m = new PersonInfoModel(); m.MapToModel(dto); return m; });
            AddDtoConverter<PhoneDto>(dto => { var m = new PhoneInfoModel(); m.MapToModel(dto); return m; });
            // Bank cards are mapped through a static factory rather than an instance MapToModel
            // call.
            AddDtoConverter<BankCardDto>(dto => BankCardInfoModel.MapToModel(dto));
            AddDtoConverter<CompanyDto>(dto => { var m = new CompanyInfoModel(); m.MapToModel(dto); return m; });

            // Rebuilds a saved node: the saved content goes through its content converter, then
            // the saved Id, position, visibility and styles replace the defaults that converter
            // set; saved content that yields null gives no node.
            DiagramSource.NodeConverters.Add(new NodeConverter<NodeModel>
            {
                ConverterDelegate = saved =>
                {
                    var content = saved.GetContent();
                    if (content == null)
                        return null;
                    var node = DiagramSource.GetConverter(content).Converter(content);
                    if (node != null)
                    {
                        // Overwrites the Id the content converter chose, so the node keeps the Id
                        // it was saved with.
                        node.Id = saved.Id;
                        node.Position = saved.Position;
                        node.Visibility = saved.Visibility;
                        // Any visibility other than Visible, Hidden or Collapsed, marks the node
                        // as hidden.
                        node.IsHide = saved.Visibility != System.Windows.Visibility.Visible;
                        // Styles are replaced only when they were saved; otherwise the defaults
                        // from the content converter remain.
                        if (saved.FontStyle != null)
                            node.Styles[FontKey] = saved.FontStyle;
                        if (saved.OutlineStyle != null)
                            node.Styles[OutlineKey] = saved.OutlineStyle;
                    }
                    return node;
                }
            });

            // Each relation link type becomes a RelationshipLink whose line style comes from the
            // relation's own arrow, thickness and color.
            AddLinkConverter<PersonRelationLink>();
            AddLinkConverter<PhoneRelationLink>();
            AddLinkConverter<BankRelationLink>();
            AddLinkConverter<ManualRelationLink>();
            AddLinkConverter<ContainerRelationLink>();
            AddLinkConverter<RelationLinkBase>();

            DiagramSource.LinkConverters.Add(new LinkConverter<LinkModel>
            {
                ConverterDelegate = saved =>
                {
                    // Saved links restore content and visibility in the same way as saved nodes.
                    var link = new RelationshipLink
                    {
                        Content = saved.GetContent(),
                        Visibility = saved.Visibility,
                        IsHide = saved.Visibility != System.Windows.Visibility.Visible,
                    };
                    // A missing saved line style becomes a default LineStyles, so every rebuilt
                    // link has an entry under LineStylesKey.
                    link.Styles[LineStylesKey] = saved.LineStyle ?? new LineStyles();
                    return link;
                }
            });
        }

        /// <summary>
        /// 对象节点：Id 取对象的 Id，同步对象取 ModelContainer 中的一份；双击打开对象的窗口；银行卡节点的右键菜单有快进快出分析
        /// </summary>
        private void AddContentConverter<T>() where T : class
        {
            DiagramSource.NodeConverters.Add(new NodeConverter<T>
            {
                ConverterDelegate = model =>
                {
                    object content = model;
                    var syn = model as ISynModel;
                    // An object that has an Id is replaced by the instance ModelContainer returns
                    // for it, so nodes built from the same object share that instance.
                    if (syn != null && syn.Id != null)
                    {
                        content = ModelContainer.Current.GetObject(syn);
                    }
                    // The node Id falls back from the ISynModel Id to the IContentProperty Id, and
                    // a content with neither gets a new Guid on every conversion.
                    var node = new RelationshipNode
                    {
                        Id = (content as ISynModel)?.Id ?? (content as IContentProperty)?.Id ?? Guid.NewGuid().ToString(),
                        Content = content,
                    };
                    node.Styles[FontKey] = new Font();
                    node.Styles[OutlineKey] = new Outline();
                    // The double-click handler captures this node and passes it to
                    // NodeDoubleClickExecute.
                    node.RegisterAction(DiagramEventKeys.DoubleClickedEvent, () => NodeDoubleClickExecute(node));
                    if (content is BankCardInfoModel card)
                    {
                        // The account-number list is built inside the lambda, so the analysis
                        // window gets the card's account number at the time of the click.
                        card.BankBillFastInOutAnalysisCommand = new DelegateCommand(obj => NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://AccountFastInOutFilterViewModel"), CreateFastInOutFilterInitializer(new List<string> { card.AccountNumber }), null, false, true));
                        // Only bank card nodes get the context menu and its fast-in/fast-out
                        // analysis entry.
                        node.IsContextMenuEnabled = true;
                        node.ContextMenu.Add(new Miverio.IA.Client.Controls.ContextMenuItem { Header = "快进快出分析", ClickedCommand = card.BankBillFastInOutAnalysisCommand });
                    }
                    return node;
                }
            });
        }

        /// <summary>
        /// DTO 节点：先转成对象，再按对象建节点
        /// </summary>
        private void AddDtoConverter<TDto>(Func<TDto, object> toModel) where TDto : class
        {
            DiagramSource.NodeConverters.Add(new NodeConverter<TDto>
            {
                ConverterDelegate = dto =>
                {
                    // The model goes through the converter registered for its own type.
                    var model = toModel(dto);
                    return DiagramSource.GetConverter(model).Converter(model);
                }
            });
        }

        /// <summary>
        /// 关系连线：线型取关系上的颜色、粗细与箭头
        /// </summary>
        private void AddLinkConverter<T>() where T : RelationLinkBase
        {
            DiagramSource.LinkConverters.Add(new LinkConverter<T>
            {
                ConverterDelegate = model =>
                {
                    var link = new RelationshipLink { Content = model };
                    // HadCap is always true, and the cap direction, thickness and color are copied
                    // from the relation when the link is built.
                    link.Styles[LineStylesKey] = new LineStyles
                    {
                        HadCap = true,
                        CapType = model.CapDirection,
                        StrokeThickness = model.StrokeThickness,
                        Stroke = model.StrokeColor,
                    };
                    return link;
                }
            });
        }
        #endregion

        #region 界面命令
        /// <summary>
        /// 筛选面板是否显示
        /// </summary>
        public bool IsShowFilterPanel => _IsShowFilterPanel;

        /// <summary>
        /// 显示或收起筛选面板
        /// </summary>
        void FilterCommandExecute(object obj)
        {
            // The property has only a getter over this field, so the change is announced by name.
            _IsShowFilterPanel = !_IsShowFilterPanel;
            OnPropertyChanged("IsShowFilterPanel");
        }

        /// <summary>
        /// 只显示同时有通联与资金关系的对象
        /// </summary>
        void FilterRelationCommandExecute(object obj)
        {
            UpdateDiagram(false);
        }

        /// <summary>
        /// 取消关系筛选，全部显示
        /// </summary>
        void ClearFilterRelationCommandExecute(object obj)
        {
            UpdateDiagram(true);
        }

        void CanHideCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Hiding needs at least one selected item.
            e.CanExecute = DiagramSource != null && DiagramSource.SelectedItems.Any();
        }

        void HideCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            Hide();
        }

        private static void CanLayoutCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var model = e.Parameter as RelationDiagramViewModel;
            // Layout needs a view model parameter whose diagram has at least one item.
            e.CanExecute = model?.DiagramSource != null && model.DiagramSource.InternalItems.Any();
        }

        private static void LayoutCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            (e.Parameter as RelationDiagramViewModel)?.Layout();
        }

        /// <summary>
        /// 参数为对齐方式（Alignment 的名称），作用于当前活动图表的选中对象
        /// </summary>
        private static void CanAlignCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Aligning needs at least two selected items and justify-aligning (below) at least
            // three; both read the active diagram rather than the command parameter.
            e.CanExecute = ActiveObject?.DiagramSource != null && ActiveObject.DiagramSource.SelectedItems.Count() > 1;
        }

        private static void AlignCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            ActiveObject?.Align(e.Parameter as string);
        }

        private static void CanJustifyAlignCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ActiveObject?.DiagramSource != null && ActiveObject.DiagramSource.SelectedItems.Count() > 2;
        }

        private static void JustifyAlignCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            ActiveObject?.Align(e.Parameter as string, true);
        }

        private static void CanExportCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var model = e.Parameter as RelationDiagramViewModel;
            // Exporting needs the diagram control itself, since it is rendered to an image.
            e.CanExecute = model?.DiagramSource?.Diagram != null;
        }

        /// <summary>
        /// 把关系图导出为 png 图片
        /// </summary>
        private static void ExportCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            var model = e.Parameter as RelationDiagramViewModel;
            var diagram = model?.DiagramSource?.Diagram;
            if (diagram == null)
                return;
            // The model's Name is offered as the default file name; cancelling the dialog ends the
            // export.
            var dialog = new Microsoft.Win32.SaveFileDialog { Filter = "PNG|*.png", FileName = model.Name };
            if (dialog.ShowDialog() != true)
                return;
            try
            {
                // The bitmap size is the control's actual size rounded up, so 800.4 by 600 gives
                // 801 by 600; a zero size is raised to 1 because RenderTargetBitmap needs positive
                // dimensions, and 96 DPI maps one pixel to one device-independent unit.
                var width = (int)Math.Ceiling(diagram.ActualWidth);
                var height = (int)Math.Ceiling(diagram.ActualHeight);
                var bitmap = new System.Windows.Media.Imaging.RenderTargetBitmap(Math.Max(width, 1), Math.Max(height, 1), 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
                bitmap.Render(diagram);
                var encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
                encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmap));
                // File.Create overwrites an existing file; any error while rendering or writing is
                // shown and nothing more is done.
                using (var stream = System.IO.File.Create(dialog.FileName))
                {
                    encoder.Save(stream);
                }
            }
            catch (Exception ex)
            {
                ex.Show("导出关系图失败。");
            }
        }
        #endregion

        #region 查询
        /// <summary>
        /// 读出案件人员及其电话、银行账户要素；imported 为导入而尚未保存的人员，替代案件中的同一人员
        /// </summary>
        void GetCurrentTaskElements(List<PersonDto> imported = null)
        {
            // Imported persons are appended after the case persons, so grouping by Id and taking
            // Last lets an imported person replace the case person with the same Id; for example
            // case P1 named A and imported P1 named B leave B under P1. Persons without an Id are
            // dropped.
            var persons = (RelationshipServiceProxy.Instance.GetPersonList(TaskId) ?? new List<PersonDto>()).Concat(imported ?? new List<PersonDto>());
            personsDic = persons.Where(p => p.Id != null).GroupBy(p => p.Id).ToDictionary(g => g.Key, g => g.Last());
            // The dictionaries are replaced, not cleared, so no entries remain from an earlier
            // load.
            personPhones = new Dictionary<string, List<ElementModel>>();
            personBanks = new Dictionary<string, List<ElementModel>>();
            foreach (var person in personsDic.Values)
            {
                var elements = (person.ElementList ?? new List<ElementDto>()).Select(e => e.MapTo<ElementDto, ElementModel>()).ToList();
                // An element counts as a phone or an account when either its type Id or its type
                // name matches; every person gets an entry, even an empty one.
                personPhones[person.Id] = elements.Where(e => e.ETypeID == Constant.PHONE_ELEMENT_ETypeID || e.EType == Constant.PHONE_ELEMENT_EType).ToList();
                personBanks[person.Id] = elements.Where(e => e.ETypeID == Constant.ACCOUNT_ELEMENT_ETypeID || e.EType == Constant.ACCOUNT_ELEMENT_EType).ToList();
            }
        }

        /// <summary>
        /// 案件中是否已有同名或同身份证号的其他人员
        /// </summary>
        public bool PersonIsRepeat(string personId, string name, string idCard)
        {
            var existId = RelationshipServiceProxy.Instance.GetPersonExist(personId, TaskId, name, idCard);
            // The service returns the Id of an existing person; any non-empty Id means a repeat.
            return !string.IsNullOrEmpty(existId);
        }

        /// <summary>
        /// 待删除对象中的人员
        /// </summary>
        IEnumerable<PersonInfoModel> GetDelete(List<ISynModel> items)
        {
            return items.Select(T => T as PersonInfoModel);
        }

        /// <summary>
        /// 图中的银行卡节点（账号对应节点）
        /// </summary>
        Dictionary<string, List<RelationshipNode>> GetDiagramAllBankCards()
        {
            // Nodes without an account number are left out, and one account can map to several
            // nodes.
            return DiagramSource.InternalItems.Where(T => T.Content is BankCardInfoModel card && !string.IsNullOrEmpty(card.AccountNumber))
                .GroupBy(T => ((BankCardInfoModel)T.Content).AccountNumber)
                .ToDictionary(g => g.Key, g => g.ToList());
        }

        /// <summary>
        /// 图中的电话节点（号码对应节点）
        /// </summary>
        Dictionary<string, List<RelationshipNode>> GetDiagramAllPhones()
        {
            return DiagramSource.InternalItems.Where(T => T.Content is PhoneInfoModel phone && !string.IsNullOrEmpty(phone.PhoneNO))
                .GroupBy(T => ((PhoneInfoModel)T.Content).PhoneNO)
                .ToDictionary(g => g.Key, g => g.ToList());
        }

        /// <summary>
        /// 图中人员名下的号码或账号（elements 为 personPhones 或 personBanks）
        /// </summary>
        List<string> GetDiagramPersonElements(Dictionary<string, List<ElementModel>> elements)
        {
            // Collects values only from persons whose node is in the diagram; empty values are
            // dropped, duplicates are kept.
            var ids = DiagramSource.InternalItems.Select(T => (T.Content as PersonInfoModel)?.Id).Where(T => T != null).ToList();
            return elements.Where(T => ids.Contains(T.Key)).SelectMany(T => T.Value).Select(T => T.EValue).Where(T => !string.IsNullOrEmpty(T)).ToList();
        }

        /// <summary>
        /// 关系中出现的全部节点（节点 Id 对应节点）
        /// </summary>
        Dictionary<string, RelationshipNode> GetRelationNodeDic(Dictionary<string, Dictionary<RelationshipNode, bool>> idNodeRelations)
        {
            var result = new Dictionary<string, RelationshipNode>();
            // Takes nodes from every relation map; the first node seen for an Id is kept, and null
            // nodes or nodes without an Id are skipped.
            foreach (var node in idNodeRelations.Values.SelectMany(T => T.Keys))
            {
                if (node?.Id != null && !result.ContainsKey(node.Id))
                {
                    result.Add(node.Id, node);
                }
            }
            return result;
        }

        /// <summary>
        /// 通话关系分析结果转成通联连线（起止为号码）
        /// </summary>
        List<PhoneRelationLink> GetPhoneRelation(PhoneRelationSearchDto search)
        {
            // A null service result counts as no relations; the phone numbers serve both as the
            // link's end Ids and as its numbers.
            var result = RelationshipServiceProxy.Instance.GetPhoneBillRelationAnalysis(search) ?? new List<PhoneRelationshipDto>();
            return result.Select(T => new PhoneRelationLink
            {
                TaskId = TaskId,
                SourceId = T.Source,
                TargetId = T.Target,
                SourceNumber = T.Source,
                TargetNumber = T.Target,
                Content = T.Content,
                Number = T.Number,
                LinkType = LinkTypeEnum.通联,
                Model = T,
            }).ToList();
        }

        /// <summary>
        /// 资金关系分析结果转成资金连线（起止为账号）
        /// </summary>
        List<BankRelationLink> GetBankRelation(BankRelationSearchDto search)
        {
            // Links without a service Id get a new Guid, so every bank link has an Id.
            var result = RelationshipServiceProxy.Instance.GetBankBillRelationAnalysis(search) ?? new List<BankRelationshipDto>();
            return result.Select(T => new BankRelationLink
            {
                Id = T.Id ?? Guid.NewGuid().ToString(),
                TaskId = TaskId,
                SourceId = T.Source,
                TargetId = T.Target,
                SourceNumber = T.Source,
                TargetNumber = T.Target,
                Content = T.Content,
                Number = T.Number,
                Money = T.Money,
                TradeDirection = T.TradeDirection,
                LinkType = LinkTypeEnum.资金,
                Model = T,
            }).ToList();
        }

        /// <summary>
        /// 案件中的人工连线
        /// </summary>
        List<ManualRelationLink> GetManualRelation()
        {
            var result = RelationshipServiceProxy.Instance.GetTaskManualRelationAnalysis(TaskId) ?? new List<ManualRelationshipDto>();
            return result.Select(T => new ManualRelationLink
            {
                Id = T.Id,
                TaskId = T.TaskId,
                SourceId = T.ObjecTOne,
                TargetId = T.ObjectTwo,
                Content = T.Value,
                OperationType = T.OperationType,
                LinkType = LinkTypeEnum.手工,
                LineType = Enum.TryParse<ManualRelationshipTypeEnum>(T.Type, out var type) ? type : ManualRelationshipTypeEnum.Person_Person,
                Model = T,
            }).ToList();
        }

        /// <summary>
        /// 图中或案件中号码为 phone 的电话
        /// </summary>
        PhoneInfoModel GetPhoneModel(string phone)
        {
            // Searching the diagram first returns the instance already shown and avoids a service
            // call; only the first number from the service result is used.
            var model = DiagramSource.InternalItems.Select(T => T.Content as PhoneInfoModel).FirstOrDefault(T => T != null && T.PhoneNO == phone);
            if (model != null)
                return model;
            var dto = RelationshipServiceProxy.Instance.GetPhoneListByPhons(TaskId, new List<string> { phone })?.FirstOrDefault();
            if (dto == null)
                return null;
            model = new PhoneInfoModel();
            model.MapToModel(dto);
            // Prefers the shared instance from ModelContainer and falls back to the newly mapped
            // model when the container gives none of this type.
            return ModelContainer.Current.GetObject(model) as PhoneInfoModel ?? model;
        }

        /// <summary>
        /// 图中或案件中拥有号码 phone 的人员
        /// </summary>
        PersonInfoModel GetPhoneToPerson(string phone)
        {
            var model = DiagramSource.InternalItems.Select(T => T.Content as PersonInfoModel).FirstOrDefault(T => T != null && T.HasPhone(phone));
            if (model != null)
                return model;
            // FirstOrDefault on the dictionary yields a default pair with a null Key when nothing
            // matches, which the check below handles; when several persons share a number, the
            // first in dictionary order wins.
            var personId = personPhones.FirstOrDefault(T => T.Value.Exists(K => K.EValue == phone)).Key;
            if (personId == null || !personsDic.ContainsKey(personId))
                return null;
            model = new PersonInfoModel();
            model.MapToModel(personsDic[personId]);
            return ModelContainer.Current.GetObject(model) as PersonInfoModel ?? model;
        }

        /// <summary>
        /// 图中或案件中账号为 account 的银行卡
        /// </summary>
        BankCardInfoModel GetBankModel(string account)
        {
            var model = DiagramSource.InternalItems.Select(T => T.Content as BankCardInfoModel).FirstOrDefault(T => T != null && T.AccountNumber == account);
            if (model != null)
                return model;
            var dto = RelationshipServiceProxy.Instance.GetBankCardListByCardNos(TaskId, new List<string> { account })?.FirstOrDefault();
            if (dto == null)
                return null;
            model = BankCardInfoModel.MapToModel(dto);
            return ModelContainer.Current.GetObject(model) as BankCardInfoModel ?? model;
        }

        /// <summary>
        /// 图中或案件中拥有账号 account 的人员
        /// </summary>
        public PersonInfoModel GetBankToPerson(string account)
        {
            // Persons in the diagram are matched by their BankAccountList; otherwise the case
            // persons loaded by GetCurrentTaskElements are searched.
            var model = DiagramSource.InternalItems.Select(T => T.Content as PersonInfoModel).FirstOrDefault(T => T != null && T.BankAccountList.Contains(account));
            if (model != null)
                return model;
            var personId = personBanks.FirstOrDefault(T => T.Value.Exists(K => K.EValue == account)).Key;
            if (personId == null || !personsDic.ContainsKey(personId))
                return null;
            model = new PersonInfoModel();
            model.MapToModel(personsDic[personId]);
            return ModelContainer.Current.GetObject(model) as PersonInfoModel ?? model;
        }

        /// <summary>
        /// 节点内容的 Id
        /// </summary>
        static string ContentId(object content)
        {
            // Prefers the ISynModel Id, then the IModelSerialize Id, and yields null when the
            // content is neither or has no Id.
            return (content as ISynModel)?.Id ?? (content as IModelSerialize)?.Id;
        }
        #endregion

        #region 撤销帮助
        /// <summary>
        /// 把一组改动记为当前活动图表中的一步可撤销操作
        /// </summary>
        private static class ModelUtils
        {
            /// <summary>
            /// Wraps the redo and undo actions in one command run through the active diagram's undo
            /// service; with no active diagram the change is applied once without a record. Every
            /// step recorded here carries the HideItems name, so RemoveCommands(HideItems) also
            /// removes them.
            /// </summary>
            public static void HandleDiagramUndoRedo(Action<object> redo, Action<object> undo)
            {
                var command = new UndoableDelegateCommand(HideItems, redo, undo);
                if (ActiveObject != null)
                {
                    ActiveObject.ExcuteCommand(command);
                }
                else
                {
                    command.Execute(null);
                }
            }
        }
        #endregion
    }
}
