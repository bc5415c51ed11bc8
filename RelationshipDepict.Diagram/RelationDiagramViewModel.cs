/*
 * Turns user actions on the relationship diagram into edits of DiagramSource, the node and link
 * collection that the other partial files of this view model also read and change. Routed commands
 * such as save, export, layout, undo and redo are registered as class bindings on the diagram
 * type, and the delegate commands bound by the view include one that opens the data manager.
 * Double-clicking a link, node or container opens an editor through NavigationService, and the
 * callbacks set on those windows write their results back to the node, to UpdateCacheItems or to
 * the undo history. A drop first turns an icon, a search hit or a target object into a model, then
 * defers the rest to the dispatcher, where deletions, the new node, its cache entry and relation
 * refreshes share one undo transaction. Each window opened here receives TaskId, and undo steps
 * are recorded under the string constants declared at the top.
 */
using Miverio.IA.Client.Controls.Attachment;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.XSSF.UserModel;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using Telerik.Windows.Diagrams.Core;
using System.Windows.Controls.Primitives;
using RelationshipDepict.Diagram.Object;
using System.Xml.Linq;
using System.Windows.Threading;
using System.Collections.Concurrent;
using SharpVectors.Converters;
using Telerik.Windows.Controls.Diagrams;
using Miverio.IA.Client.Cache;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Analysis;
using RelationshipDepict.Analysis.View;
using RelationshipDepict.Diagram.Archives;
using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;

namespace RelationshipDepict.Diagram
{
    #region 关系图
    [RegisterViewModelUrlAttribute(typeof(RelationDiagramView), "RelationshipDepict/RelationDiagramViewModel", false)]
    public partial class RelationDiagramViewModel : HViewModelBase
    {
        private Miverio.IA.Client.Controls.ContextMenuItem DisplayItemContextMenuItem;
        private const string NODETEXT_DATAFORMAT = "Node";
        private const string PersonDisplayItemKey = "PersonDisplayItemKey";
        private const string PhoneDisplayItemKey = "PhoneDisplayItemKey";
        private const string CompanyDisplayItemKey = "CompanyDisplayItemKey";
        private const string BankCardDisplayItemKey = "BankCardDisplayItemKey";
        private const string PlaceDisplayItemKey = "PlaceDisplayItemKey";
        private const string GangDisplayItemKey = "GangDisplayItemKey";
        private const string GoodsDisplayItemKey = "GoodsDisplayItemKey";
        private const string EventInfoDisplayItemKey = "EventInfoDisplayItemKey";
        private const string NetworkInfoDisplayItemKey = "NetworkInfoDisplayItemKey";
        private const string TransportInfoDisplayItemKey = "TransportInfoDisplayItemKey";
        private const string NationalFlagInfoDisplayItemKey = "NationalFlagInfoDisplayItemKey";
        private const string VirtualAccountInfoDisplayItemKey = "VirtualAccountInfoDisplayItemKey";
        private const string CustomInfoDisplayItemKey = "CustomInfoDisplayItemKey";
        private RelationshipDiagramSource _diagramSource;
        /// <summary>
        /// Static, so one reference is shared by every instance of this view model rather than held
        /// per diagram.
        /// </summary>
        private static RelationDiagramViewModel ActiveObject;
        private bool _IsShowFilterPanel;
        private bool is_use_phone_filter;
        private bool is_use_bank_filter;
        protected const string FontKey = "Font";
        protected const string AppearanceKey = "Appearance";
        /// <summary>
        /// Key of a link's LineStyles entry in its Styles collection.
        /// </summary>
        protected const string LineStylesKey = "LineStyle";
        protected const string OutlineKey = "Outline";
        private bool isShowProperty;
        private RelationshipDepict.Diagram.Object.Font _FontSource;
        private RelationshipDepict.Diagram.Object.Appearance _AppearanceSource;
        private RelationshipDepict.Diagram.Object.LineStyles _LineStylesSource;
        private RelationshipDepict.Diagram.Object.Outline _OutlineSource;
        private RelationshipDepict.Diagram.Object.DiagramStyle _DiagramStyleSource;
        private string searchText;
        private DiagramInfo _Info;

        const string UpdateManualRelation = "UpdateManualRelation";
        const string MergePersonPhone = "MergePersonPhone";
        const string MergePersonBankCard = "MergePersonBankCard";
        const string SynMemberRelation = "SynMemberRelation";
        const string ForceMerge = "ForceMerge";
        #region UndoInnerCommand
        /// <summary>
        /// Names under which undoable commands are recorded; AddNode, for example, names the cache
        /// step for dropped person icons.
        /// </summary>
        const string HideItems = "Hide Items";
        const string ShowItems = "Show Items";
        const string UpdateItem = "Update Item";
        const string DeleteObject = "Delete Object";
        const string UpdateLink = "Update Link";
        const string PasteItems = "Paste Items";
        const string ExpandMembers = "Expand Members";
        const string UpdateLineStyle = "Update LineStyle";
        const string AddTargets = "Add Targets";
        const string RemoveTargets = "Remove Targets";
        const string UpdateDisplayItem = "Update DisplayItem";
        const string UpdateFonts = "Update Fonts";
        const string UpdateAppearance = "Update Appearance";
        const string UpdateLineStyles = "Update LineStyles";
        /// <summary>
        /// MergeElements, MiddfiyObject and PasteItems are also the names ExecuteRelationCommand
        /// clears from the undo history, so renaming one of them changes what that method removes.
        /// </summary>
        const string MergeElements = "Merge Elements";
        const string MergePersons = "Merge Persons";
        const string MiddfiyObject = "Middfiy Object";
        const string ContainerCollapsed = "container collapsed";
        const string MergeCompanies = "Merge Companies";
        const string MergePlaces = "Merge Places";
        const string MergeEvents = "Merge Events";
        const string MergeCustoms = "Merge Customs";
        const string MergeGoods = "Merge Goods";
        const string MergeNetWorks = "Merge NetWorks";
        const string MergeTransports = "Merge Transports";
        const string MergeVirtualAccounts = "Merge VirtualAccounts";
        const string AddShape = "Add Shape";
        const string DiagramLayout = "Diagram Layout";
        const string MoveItems = "Move Items";
        const string AddNode = "Add Node";
        const string AddLink = "Add Link";
        const string DeleteItems = "Delete Items";
        const string TransactionScope = "TransactionScope";
        const string MergeMergeEvents = "Merge MergeEvents";
        //remove link
        const string removelink = "remove link";
        #endregion
        private List<RelationshipDepict.Dto.PersonElementTypeDto> elementTypeList;

        public DelegateCommand ShowObjectPanelCommand
        {
            get;
            set;
        }
        public DelegateCommand FilterCommand
        {
            get;
            set;
        }
        public DelegateCommand FilterRelationCommand
        {
            get;
            set;
        }
        public DelegateCommand ClearFilterRelationCommand
        {
            get;
            set;
        }
        public DelegateCommand DataManagerCommand
        {
            get;
            set;
        }
        /// <summary>
        /// These four commands are plain auto-properties that raise no change notification, so this
        /// has to run before the view binds to them, or the bindings keep the earlier null.
        /// </summary>
        void RegisteCommand()
        {
            FilterCommand = new DelegateCommand(FilterCommandExecute);
            DataManagerCommand = new DelegateCommand(DataManagerCommandExecute);
            FilterRelationCommand = new DelegateCommand(FilterRelationCommandExecute);
            ClearFilterRelationCommand = new DelegateCommand(ClearFilterRelationCommandExecute);
        }
        #region RoutedUICommand
        /// <summary>
        /// The routed commands are static, so all instances share them, and they exist only after
        /// RegisterUICommand has run; their handlers are static methods, because a static method
        /// binds them.
        /// </summary>
        public static RoutedUICommand SaveCommand
        {
            get;
            set;
        }
        public static RoutedUICommand ExportCommand
        {
            get;
            set;
        }
        public static RoutedUICommand LayoutCommand
        {
            get;
            set;
        }


        public static RoutedUICommand HideCommand
        {
            get;
            set;
        }
        public static RoutedUICommand ShowAllCommand
        {
            get;
            set;
        }
        public static RoutedUICommand AlignCommand
        {
            get;
            set;
        }
        public static RoutedUICommand JustifyAlignCommand
        {
            get;
            set;
        }
        public static RoutedUICommand UndoCommand
        {
            get;
            set;
        }
        public static RoutedUICommand RedoCommand
        {
            get;
            set;
        }
        public static RoutedCommand AddBorderCommand
        {
            get;
            set;
        }
        public static RoutedCommand AddBreakPointCommand
        {
            get;
            set;
        }
        static void RegisterUICommand()
        {
            // The bindings are registered on the RelationshipDiagram type, so they apply to every
            // diagram instance. A second call would add another binding per command and replace
            // the static command objects.
            SaveCommand = new RoutedUICommand();
            // Each binding pairs an Execute handler with a CanExecute handler, and WPF asks the
            // CanExecute handler whether a control bound to the command is enabled.
            var binding = new CommandBinding(SaveCommand, SaveCommandExecute, CanSaveCommandExecute);
            CommandManager.RegisterClassCommandBinding(typeof(RelationshipDiagram), binding);

            ExportCommand = new RoutedUICommand();
            binding = new CommandBinding(ExportCommand, ExportCommandExecute, CanExportCommandExecute);
            CommandManager.RegisterClassCommandBinding(typeof(RelationshipDiagram), binding);

            LayoutCommand = new RoutedUICommand();
            binding = new CommandBinding(LayoutCommand, LayoutCommandExecute, CanLayoutCommandExecute);
            CommandManager.RegisterClassCommandBinding(typeof(RelationshipDiagram), binding);

            HideCommand = new RoutedUICommand();
            binding = new CommandBinding(HideCommand, GHideCommandExecute, CanGHideCommandExecute);
            CommandManager.RegisterClassCommandBinding(typeof(RelationshipDiagram), binding);

            ShowAllCommand = new RoutedUICommand();
            binding = new CommandBinding(ShowAllCommand, ShowAllCommandExecute, CanShowAllCommandExecute);
            CommandManager.RegisterClassCommandBinding(typeof(RelationshipDiagram), binding);

            AlignCommand = new RoutedUICommand();
            binding = new CommandBinding(AlignCommand, AlignCommandExecute, CanAlignCommandExecute);
            CommandManager.RegisterClassCommandBinding(typeof(RelationshipDiagram), binding);

            JustifyAlignCommand = new RoutedUICommand();
            binding = new CommandBinding(JustifyAlignCommand, JustifyAlignCommandExecute, CanJustifyAlignCommandExecute);
            CommandManager.RegisterClassCommandBinding(typeof(RelationshipDiagram), binding);

            UndoCommand = new RoutedUICommand();
            // Ctrl+Z and Ctrl+Y belong to the commands themselves and take effect where these
            // class bindings apply.
            UndoCommand.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.Z, ModifierKeys.Control));
            // A key gesture only runs its command when CanUndoCommandExecute or
            // CanRedoCommandExecute allows it, so those handlers also decide whether Ctrl+Z and
            // Ctrl+Y do anything.
            binding = new CommandBinding(UndoCommand, UndoCommandExecute, CanUndoCommandExecute);
            CommandManager.RegisterClassCommandBinding(typeof(RelationshipDiagram), binding);

            RedoCommand = new RoutedUICommand();
            RedoCommand.InputGestures.Add(new KeyGesture(System.Windows.Input.Key.Y, ModifierKeys.Control));
            binding = new CommandBinding(RedoCommand, RedoCommandExecute, CanRedoCommandExecute);
            CommandManager.RegisterClassCommandBinding(typeof(RelationshipDiagram), binding);

            AddBorderCommand = new RoutedUICommand();
            binding = new CommandBinding(AddBorderCommand, AddBorderCommandExecute, CanAddBorderCommandExecute);
            CommandManager.RegisterClassCommandBinding(typeof(RelationshipDiagram), binding);

            // AddBreakPointCommand is a plain RoutedCommand, which matches its property type,
            // while the others are RoutedUICommand; none of them is given text or a name here.
            AddBreakPointCommand = new RoutedCommand();
            binding = new CommandBinding(AddBreakPointCommand, AddBreakPointCommandExecute, CanAddBreakPointExecute);
            CommandManager.RegisterClassCommandBinding(typeof(RelationshipDiagram), binding);
        }
        /// <summary>
        /// 选中对象时发生
        /// </summary>
        /// <param name="obj"></param>
        void SelectionChangedCommandExecute(object obj)
        {
            // Each subscriber is invoked on its own through DynamicInvoke. An exception from one
            // is wrapped in a TargetInvocationException and stops the remaining subscribers and
            // the statistics refresh.
            Action<object> handler = DiagramSelectionChanged;
            if(handler != null)
            {
                handler.GetInvocationList().ToList().ForEach(T => {
                    T.DynamicInvoke(obj);
                });
            }
            // Statistics are recomputed after every selection change, and skipped while
            // DiagramSource is null.
            DiagramSource?.DataStatistics();
        }

        void KeyboardDeleteItemCommandExecute(object obj)
        {
        }

        private void ExecuteRelationCommand()
        {
            // Removes the undo entries recorded under these three names.
            RemoveCommands(MergeElements);
            RemoveCommands(MiddfiyObject);
            RemoveCommands(PasteItems);
        }
        void DataManagerCommandExecute(object obj)
        {
            // The current TaskId is passed as a query parameter, so the data manager opens on this
            // task.
            NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://DataManagerViewModel?" + $"taskId={TaskId}"), (Action<HViewModelBase>)null, null, false, true);
        }
        void ContainerDoubleClickCommandExecute(object obj)
        {
            // Only BorderBase containers enter edit mode; other objects are ignored.
            if (obj is BorderBase)
            {
                (obj as BorderBase).IsInEditModel = true;
            }
        }
        void ConnectionDoubleClickExecute(object obj)
        {
            // obj must be a RelationshipLink whose Styles hold a LineStyles under LineStylesKey,
            // and both ends must be ItemViewModelBase, or this throws. Edit mode is toggled rather
            // than set, so double-clicking a link already in edit mode takes it out again.
            var relation = (RelationshipLink)obj;
            relation.IsInEditMode = !relation.IsInEditMode;
            // The style entry supplies the line settings for the editor: the dash array becomes
            // Strength, the cap type becomes ArrowDirection, and thickness and stroke are copied
            // under their own meaning.
            var style = relation.Styles[LineStylesKey] as LineStyles;
            // The link is serialized before its values are copied into the editor model.
            Serialize((LinkModel)relation);

            // A new editor model is built on each double-click. It carries the models at both ends
            // rather than the nodes, the link's current style and the diagram's filter settings,
            // and the branches below add fields that depend on the link's type.
            LineRelationInfoModel modelInfo = new LineRelationInfoModel();
            modelInfo.TaskId = this.TaskId;
            modelInfo.Source = relation.Source.Content;
            modelInfo.Target = relation.Target.Content;
            modelInfo.Strength = style.StrokeDashArray;
            modelInfo.LineWidth = style.StrokeThickness;
            modelInfo.ArrowDirection = style.CapType;
            modelInfo.LineColor = style.Stroke;
            modelInfo.FilterModelEntiry = this.FilterModelEntiry;
            // Each content type opens the same mapping editor. Person links also pass their
            // Content and bank links their TradeDirection. Content of any other type toggles edit
            // mode and opens no window.
            if (relation.Content is PersonRelationLink)
            {
                var person = relation.Content as PersonRelationLink;
                modelInfo.RelationLinkBaseList = person.Relation;
                modelInfo.Content = person.Content;
                // The show flag is copied only when there is statistic content. With null or empty
                // content, IsShowStatisticContent keeps its default.
                if (!string.IsNullOrEmpty(modelInfo.Content)) {
                    modelInfo.IsShowStatisticContent = person.IsShow;
                }
                // A link without an Id gets a new GUID here. The GUID is set only on modelInfo,
                // not on the link.
                modelInfo.Id = person.Id ?? Guid.NewGuid().ToString();
                // The callback passed to OpenWindow is empty, so no completion handler is attached
                // to the editor's view model, unlike the windows opened by NodeDoubleClickExecute.
                NavigationService.OpenWindow<RsToolWindow>(new Uri($"tortavio://AddPersonCompanyMappingViewModel"), (Action<HViewModelBase>)((para) => { }), modelInfo, false, true);
            }
            if (relation.Content is BankRelationLink)
            {
                var bankLink = relation.Content as BankRelationLink;
                modelInfo.RelationLinkBaseList = bankLink.Relation;
                // Only bank links pass a trade direction to the editor.
                modelInfo.Direction = bankLink.TradeDirection;
                if (!string.IsNullOrEmpty(bankLink.Content)) {
                    modelInfo.IsShowStatisticContent = bankLink.IsShow;
                }
                modelInfo.Id = bankLink.Id ?? Guid.NewGuid().ToString();
                NavigationService.OpenWindow<RsToolWindow>(new Uri($"tortavio://AddPersonCompanyMappingViewModel"), (Action<HViewModelBase>)((para) => { }), modelInfo, false, true);
            }
            if (relation.Content is PhoneRelationLink)
            {
                var phoneLink = relation.Content as PhoneRelationLink;
                modelInfo.RelationLinkBaseList = phoneLink.Relation;
                if (!string.IsNullOrEmpty(phoneLink.Content)) {
                    modelInfo.IsShowStatisticContent = phoneLink.IsShow;
                }
                modelInfo.Id = phoneLink.Id ?? Guid.NewGuid().ToString();
                NavigationService.OpenWindow<RsToolWindow>(new Uri($"tortavio://AddPersonCompanyMappingViewModel"), (Action<HViewModelBase>)((para) => { }), modelInfo, false, true);
            }
        }

        /// <summary>
        /// 双击节点：银行卡打开账户画像，电话打开手机画像，人员打开人员档案（都带上图中的卡号与电话），
        /// 单位、网络打开其档案；确定后把窗口交回的使用人或对象写回节点，扩展到画布的对象加入图中
        /// </summary>
        void NodeDoubleClickExecute(RelationshipNode node)
        {
            // One context model holds the node content and the keys of every bank card and phone
            // now on the canvas. It goes to the bank card, phone and person windows, while the
            // company and network windows receive their model directly.
            var data = new CurrentRelationDiagramModel { Data = node.Content, BankCardList = GetDiagramAllBankCards().Keys.ToList(), PhoneList = GetDiagramAllPhones().Keys.ToList() };
            if (node.Content is BankCardInfoModel card)
            {
                // The account portrait opens for this task in edit mode, keyed by the card's
                // AccountNumber.
                NavigationService.OpenWindow<RsToolWindow>(new Uri($"tortavio://AccountPortraitViewModel?taskid={TaskId}&canedit=true&type=0&accountnumber={card.AccountNumber}"), para =>
                {
                    if (para is AccountPortraitViewModel portrait)
                    {
                        // On confirm, a model is rebuilt from a DTO of the card and given the
                        // chosen BankCardUser and PersonID. UpdateActualBankCardUser then receives
                        // the node, that model, and a new person when the portrait created one, or
                        // null otherwise.
                        portrait.ConfirmComplated = result =>
                        {
                            var model = BankCardInfoModel.MapToModel(BankCardInfoModel.MapToDto(card));
                            model.BankCardUser = result.BankCardUser;
                            model.PersonID = result.PersonID;
                            UpdateActualBankCardUser(node, model, NewPerson(result.AddPerson));
                        };
                        // Each extended item is mapped through a bank card DTO into a
                        // BankCardInfoModel, and the list goes to AddToDiagram together with an
                        // empty layout list and this card's AccountNumber.
                        portrait.ExtendToDiagrimComplated = list => AddToDiagram(list.Select(T => BankCardInfoModel.MapToModel(BankCardStaticModel.MapToDto(T))).ToList(), new List<AccountanalysisLayoutModel>(), new List<string> { card.AccountNumber }, "扩展到画布");
                    }
                }, data, false, true);
            }
            else if (node.Content is PhoneInfoModel phone)
            {
                // The phone portrait follows the same pattern as the bank card, keyed by PhoneNO.
                NavigationService.OpenWindow<RsToolWindow>(new Uri($"tortavio://PhonePortraitViewModel?taskid={TaskId}&canedit=true&type=0&phoneno={phone.PhoneNO}"), para =>
                {
                    if (para is PhonePortraitViewModel portrait)
                    {
                        portrait.ConfirmComplated = result =>
                        {
                            // The confirmed model is filled from a DTO of the current phone and
                            // given the chosen PhoneUser and PersonID before
                            // UpdateActualPhoneInfoUser applies it to the node.
                            var model = new PhoneInfoModel();
                            model.MapToModel(phone.MapToDto());
                            model.PhoneUser = result.PhoneUser;
                            model.PersonID = result.PersonID;
                            UpdateActualPhoneInfoUser(node, model, NewPerson(result.AddPerson));
                        };
                        portrait.ExtendToDiagrimComplated = list =>
                        {
                            // The added phone nodes and the relation refresh share this
                            // transaction, so one undo takes back both.
                            using (GetUndoRedoService().BeginTransaction("扩展到画布"))
                            {
                                // The canvas phone lookup is taken once, before any node is added.
                                // Only phones missing from it become new nodes, and null results
                                // from AddNodeItem are dropped.
                                var phones = GetDiagramAllPhones();
                                var index = 0;
                                foreach (var added in list.Where(T => !phones.ContainsKey(T.PhoneNO)).Select(T => DiagramSource.AddNodeItem(PhonePortraitInfoModel.MapToDto(T))).Where(T => T != null).ToList())
                                {
                                    // New phones are laid out in a row 250 units above the
                                    // double-clicked node, 150 apart, and index counts only the
                                    // nodes that were added. With the node at (100, 400), the
                                    // first lands at (100, 150) and the second at (250, 150).
                                    added.Position = new Point(node.Position.X + index++ * 150, node.Position.Y - 250);
                                }
                                // Relations are refreshed for every phone in the extended list,
                                // including phones that were already on the canvas, plus the
                                // node's own number.
                                RefreshPhoneRelations(list.Select(T => T.PhoneNO).Concat(new[] { phone.PhoneNO }).ToList());
                            }
                        };
                    }
                }, data, false, true);
            }
            else if (node.Content is PersonInfoModel person)
            {
                NavigationService.OpenWindow<RsToolWindow>(new Uri($"tortavio://AddPersonArchivesViewModel?taskid={TaskId}"), para =>
                {
                    if (para is AddPersonArchivesViewModel archives)
                    {
                        // Confirming merges the edited person into the node's object as one
                        // undoable step.
                        archives.ConfirmComplated = result => UpdateNodeObject(person, result);
                    }
                }, data, false, true);
            }
            else if (node.Content is CompanyInfoModel company)
            {
                // The company window is given the company model itself instead of the shared
                // context model.
                NavigationService.OpenWindow<RsToolWindow>(new Uri($"tortavio://AddCompanyArchivesViewModel?taskid={TaskId}"), para =>
                {
                    if (para is AddCompanyArchivesViewModel archives)
                    {
                        archives.ConfirmComplated = result => UpdateNodeObject(company, result);
                    }
                }, company, false, true);
            }
            else if (node.Content is NetworkInfoModel network)
            {
                // 网络窗口直接改节点上的对象：确定后图表待保存
                NavigationService.OpenWindow<RsToolWindow>(new Uri($"tortavio://AddNetworkArchivesViewModel?taskid={TaskId}"), para =>
                {
                    if (para is AddNetworkArchivesViewModel archives)
                    {
                        // Confirming only raises the unsaved-change flag; no undo step is recorded
                        // for the network edit.
                        archives.ConfirmComplated = result => GetUndoRedoService().IsUndoRedoChanged = true;
                    }
                }, network, false, true);
            }
        }

        /// <summary>
        /// 档案窗口改后的对象并入节点上的对象（可撤销），保存图表时一并保存
        /// </summary>
        void UpdateNodeObject<T>(T current, T result) where T : class, ISynModel
        {
            // The object's state before the edit is kept as JSON, so undo can rebuild it as a
            // fresh T.
            var old = JsonConvert.SerializeObject(current);
            // Redo passes the edited result to ModelContainer.Current.UpdateObject and adds
            // whatever that returns to UpdateCacheItems. Undo passes the deserialized snapshot to
            // the same call and removes what that returns.
            ExcuteCommand(new UndoableDelegateCommand(UpdateItem,
                redo => UpdateCacheItems.Add(ModelContainer.Current.UpdateObject(result)),
                undo => UpdateCacheItems.Remove(ModelContainer.Current.UpdateObject(JsonConvert.DeserializeObject<T>(old)))));
        }

        /// <summary>
        /// 画像中新建的使用人（未保存）转成图中新增的人员
        /// </summary>
        static PersonInfoModel NewPerson(UserPersonModel add)
        {
            // Null means the portrait created no new user, and the callers pass that null on to
            // the update methods unchanged.
            if (add == null)
                return null;
            var person = add.MapTo<PersonInfoModel>();
            person.Initial();
            person.OperationType = OperationType.New;
            return person;
        }

        private bool BegionDropExectue(object arg)
        {
            // Always returns true, so no drop is refused here.
            bool bRet = true;
            if (arg is DragEventArgs args)
            {
                var data = DropData.GetValue(args.Data);
            }
            return bRet;
        }

        void DropCommandExecute(object obj)
        {
            if (obj is DragEventArgs args)
            {
                // data is the dropped payload, and dataObject supplies the format that decides how
                // the payload is converted.
                var data = DropData.GetValue(args.Data);
                var dataObject = DropData.GetData(args.Data);
                // format is null when no data object is found.
                var format = dataObject?.Format;
                // Only the three known formats go on. A drop whose format is null or empty also
                // passes this check, matches none of the branches below, and is added with its
                // data as it is.
                if (!string.IsNullOrEmpty(format) && format != "targetObj" && format != "searched" && format != "icoObj")
                    return;
                // The rest of the drop runs later at Background priority, after this handler has
                // returned; data, format and args are captured by the closure and read at that
                // later time.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        if (format == "searched")
                        {
                            // A searched drop that CreateDragObject cannot turn into an object is
                            // ignored.
                            data = CreateDragObject(data);
                            if (data == null)
                                return;
                        }
                        // An icon drop becomes a new model through CreateDragIcoObject, which
                        // gives null for an icon type it does not know.
                        if (format == "icoObj")
                        {
                            data = CreateDragIcoObject(data);
                        }
                        else if (format == "targetObj")
                        {
                            // A targetObj payload that does not implement IModelSerialize is added
                            // just as it was dropped.
                            IModelSerialize serializable = data as IModelSerialize;
                            if (serializable != null)
                            {
                                ObjectViewModelBase objectModel = data as ObjectViewModelBase;
                                // A targetObj item whose OperationType is 1 keeps it. Any other
                                // value is set to 3 before the item is turned into its data with
                                // GetData(false).
                                if (objectModel != null && objectModel.OperationType != OperationType.New)
                                    objectModel.OperationType = OperationType.Update;
                                data = serializable.GetData(false);
                            }

                        }
                        // The deletions, the new node, the cache entry and the relation refreshes
                        // are all made inside this one transaction, which is disposed when the
                        // block ends, including on the early return below.
                        using (var unitOfWork = GetUndoRedoService().BeginTransaction(""))
                        {
                            RelationshipDepict.Dto.PersonDto person = data as RelationshipDepict.Dto.PersonDto;
                            if (person != null)
                            {
                                // For a person, diagram items whose Id equals one of the person's
                                // element EIds are deleted before the person node is added. A null
                                // or empty ElementList deletes nothing.
                                var eids = person.ElementList?.Select(a => a.EId);
                                if (eids != null && eids.Count() > 0)
                                {
                                    var nodes = DiagramSource.InternalItems.Where(T => eids.Contains(T.Id)).ToList();
                                    if (nodes != null && nodes.Count() > 0)
                                    {
                                        this.DiagramSource.Delete(nodes.ToArray());
                                    }

                                }



                            }
                            // The converted payload goes to AddNodeItem. For a person this happens
                            // after the matching items were deleted, so the new node does not sit
                            // beside the element items it absorbs.
                            var newNode = DiagramSource.AddNodeItem(data);
                            // If AddNodeItem does not give a RelationshipNode the drop stops here,
                            // and any deletions made above stay in the transaction.
                            if (newNode == null)
                                return;
                            var pt = args.GetPosition(DiagramSource.Diagram);
                            // The drop point is relative to the diagram control.
                            // GetTransformedPointFrom maps it into diagram coordinates, so the
                            // node lands under the cursor at any pan or zoom.
                            newNode.Position = DiagramSource.Diagram.GetTransformedPointFrom(pt);
                            if (format == "icoObj")
                            {
                                var personInfoModel = data as PersonInfoModel;
                                if (personInfoModel != null)
                                {
                                    // Only dropped person icons get a cache entry. Redo adds the
                                    // model to UpdateCacheItems and undo removes it again, so the
                                    // cache follows undo and redo of this step.
                                    UndoableDelegateCommand cmd = new UndoableDelegateCommand((AddNode), redo => { UpdateCacheItems.Add(personInfoModel); }, undo => { UpdateCacheItems.Remove(personInfoModel); }, null);
                                    ExcuteCommand(cmd);
                                }
                            }
                            // For a targetObj drop, the dropped object's relations are refreshed
                            // according to its type, tested in the order bank card, phone, person,
                            // company; a payload of any other type refreshes nothing.
                            if (format == "targetObj")
                            {
                                var bankCardDto = data as RelationshipDepict.Dto.BankCardDto;
                                if (bankCardDto != null)
                                {
                                    // Bank relations are looked up by AccountNumber alone.
                                    RefreshBankRelations(new List<string> { bankCardDto.AccountNumber });
                                }
                                else
                                {
                                    var phoneDto = data as RelationshipDepict.Dto.PhoneDto;
                                    if (phoneDto != null)
                                    {
                                        RefreshPhoneRelations(new List<string> { phoneDto.PhoneNo });
                                    }
                                    else
                                    {
                                        var personDto = data as RelationshipDepict.Dto.PersonDto;
                                        if (personDto != null)
                                        {
                                            // The person is passed as a one-element array.
                                            RefreshPersonRelations(new RelationshipDepict.Dto.PersonDto[] { personDto });
                                        }
                                        else
                                        {
                                            var companyDto = data as RelationshipDepict.Dto.CompanyDto;
                                            if (companyDto != null)
                                            {
                                                // Company relations are refreshed from the single
                                                // dropped DTO.
                                                RefreshCompanyRelation(companyDto);
                                            }
                                        }
                                    }

                                }
                            }

                            // Hit-tests a circle of radius 4 around the drop point, an 8 by 8
                            // area, and takes the first diagram item found. When that item is a
                            // container shape, the new node is added to the container behind it.
                            var hitArea = new EllipseGeometry(pt, 4, 4);
                            var hitItem = HitTestHelper.HitTestFirstItem<RadDiagramItem>(DiagramSource.Diagram, hitArea);
                            if (hitItem != null && hitItem is RelationshipContainerShape)
                            {
                                ((hitItem as FrameworkElement).DataContext as BorderBase).AddItem(newNode);
                            }
                        }
                    }));
            }
        }

        /// <summary>
        /// 根据icon生成对象
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private object CreateDragIcoObject(object data)
        {
            // Maps the icon's Type to a new model. The match is exact and case-sensitive. An
            // unknown Type, or data that is not an IconModel, gives null.
            object newOBJ = null;
            var im = data as IconModel;
            if (im != null)
            {
                switch (im.Type)
                {
                    case "person":
                        newOBJ = AddPersonFromIco(im);
                        break;
                    case "company":
                        newOBJ = AddCompanyFromIco(im);
                        break;
                    case "place":
                        newOBJ = AddPlaceFromIco(im);
                        break;
                    case "goods":
                        newOBJ = AddGoodsFromIco(im);
                        break;
                    case "nationalflag":
                        newOBJ = AddNationalFlagFromIco(im);
                        break;
                    case "event":
                        newOBJ = AddEventFromIco(im);
                        break;
                    case "network":
                        newOBJ = AddNetworkFromIco(im);
                        break;
                    case "transport":
                        newOBJ = AddTransportFromIco(im);
                        break;
                    case "virtualaccount":
                        newOBJ = AddVirtualAccountFromIco(im);
                        break;
                    case "text":
                        newOBJ = AddTextFromIco(im);
                        break;
                    case "custom":
                        newOBJ = AddCustomFromIco(im);
                        break;
                }
            }
            return newOBJ;
        }

        private object AddCustomFromIco(IconModel im)
        {
            // Every icon model gets a fresh GUID Id. Its name is the icon name plus a sequence
            // number requested for that name, e.g. icon name "Car" with sequence 3 gives "Car3".
            var newPersonInfoModel = new CustomInfoModel()
            {
                Id = Guid.NewGuid().ToString(),
                Name = im.Name + MainViewModel.IndexSequence.GetIndexSequence(im.Name).ToString(),
                Icon = im.Key,
            };
            return newPersonInfoModel;
        }
        private object AddTextFromIco(IconModel im)
        {
            // Text items take no Icon, unlike the other icon models.
            var newPersonInfoModel = new DescribeInfoModel()
            {
                Id = Guid.NewGuid().ToString(),
                Name = im.Name + MainViewModel.IndexSequence.GetIndexSequence(im.Name).ToString(),
            };
            return newPersonInfoModel;
        }
        /// <summary>
        /// Virtual account, transport, network, event and national flag models follow the same
        /// pattern as custom ones: a GUID Id, a sequence-numbered name and Icon taken from the icon
        /// key.
        /// </summary>
        private object AddVirtualAccountFromIco(IconModel im)
        {
            var newPersonInfoModel = new VirtualAccountInfoModel()
            {
                Id = Guid.NewGuid().ToString(),
                Name = im.Name + MainViewModel.IndexSequence.GetIndexSequence(im.Name).ToString(),
                Icon = im.Key,
            };
            return newPersonInfoModel;
        }
        private object AddTransportFromIco(IconModel im)
        {
            var newPersonInfoModel = new TransportInfoModel()
            {
                Id = Guid.NewGuid().ToString(),
                Name = im.Name + MainViewModel.IndexSequence.GetIndexSequence(im.Name).ToString(),
                Icon = im.Key,
            };
            return newPersonInfoModel;
        }
        private object AddNetworkFromIco(IconModel im)
        {
            var newPersonInfoModel = new NetworkInfoModel()
            {
                Id = Guid.NewGuid().ToString(),
                Name = im.Name + MainViewModel.IndexSequence.GetIndexSequence(im.Name).ToString(),
                Icon = im.Key,
            };
            return newPersonInfoModel;
        }
        private object AddEventFromIco(IconModel im)
        {
            var newPersonInfoModel = new EventInfoModel()
            {
                Id = Guid.NewGuid().ToString(),
                Name = im.Name + MainViewModel.IndexSequence.GetIndexSequence(im.Name).ToString(),
                Icon = im.Key,
            };
            return newPersonInfoModel;
        }
        private object AddNationalFlagFromIco(IconModel im)
        {
            var newPersonInfoModel = new NationalFlagInfoModel()
            {
                Id = Guid.NewGuid().ToString(),
                Name = im.Name + MainViewModel.IndexSequence.GetIndexSequence(im.Name).ToString(),
                Icon = im.Key,
            };
            return newPersonInfoModel;
        }

        private PersonInfoModel AddPersonFromIco(IconModel im)
        {
            // Gender code from the icon key: "man" gives 2, "lady" gives 1, any other key gives 0.
            int gender = 0;
            if (im.Key == "man")
            {
                gender = 2;
            }
            else if (im.Key == "lady")
            {
                gender = 1;
            }
            var newPersonInfoModel = new PersonInfoModel()
            {
                Id = Guid.NewGuid().ToString(),
            };
            newPersonInfoModel.Name = im.Name + MainViewModel.IndexSequence.GetIndexSequence(im.Name).ToString();
            newPersonInfoModel.Icon= im.Key;
            newPersonInfoModel.Gender = gender;
            // Initial is called last, after Name, Icon and Gender are set.
            newPersonInfoModel.Initial();
            return newPersonInfoModel;
        }
        private CompanyInfoModel AddCompanyFromIco(IconModel im)
        {
            var newPersonInfoModel = new CompanyInfoModel()
            {
                Id = Guid.NewGuid().ToString()
            };
            newPersonInfoModel.Name = im.Name + MainViewModel.IndexSequence.GetIndexSequence(im.Name).ToString();
            newPersonInfoModel.Icon = im.Key;
            // Initial is called after Name and Icon are set.
            newPersonInfoModel.Initial();
            return newPersonInfoModel;
        }
        /// <summary>
        /// Place and goods models are returned without calling Initial; among the icon models only
        /// the person and company builders call it.
        /// </summary>
        private PlaceInfoModel AddPlaceFromIco(IconModel im)
        {
            var newPersonInfoModel = new PlaceInfoModel()
            {
                Id = Guid.NewGuid().ToString(),
                Name = im.Name + MainViewModel.IndexSequence.GetIndexSequence(im.Name).ToString(),
                Icon = im.Key
            };
            return newPersonInfoModel;
        }
        private GoodsInfoModel AddGoodsFromIco(IconModel im)
        {
            var newPersonInfoModel = new GoodsInfoModel()
            {
                Id = Guid.NewGuid().ToString(),
                Name = im.Name + MainViewModel.IndexSequence.GetIndexSequence(im.Name).ToString(),
                Icon = im.Key
            };
            return newPersonInfoModel;
        }
        #endregion 

    }
        #endregion
}
