/*
 * Drives the import dialog that previews a tabular file and lets the user map its columns into a
 * template. InitParm first takes the template type, file and default template from ExtraData.
 * Initialized then reads the first page on a background worker, re-adds the constant columns
 * stored for this file, exposes the table as Data and builds File.MapExtend from the template.
 * LoadMore pages further rows into the same table, and deleted rows and added columns go into
 * static dictionaries keyed by File.Id, so they outlive this instance. Complete checks the column
 * maps and saves a new or updated template, Cancel reloads the stored one, and grid-dependent
 * methods need RadGridViewLoadedCommand to have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Import.ServiceProxy;
using System.Data;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Windows.Data;
using RelationshipDepict.Dto;
using Telerik.Windows.Data;
using System.ComponentModel;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 文件预览对话框
    /// </summary>
    [RegisterViewModelUrl(typeof(FilePreviewView))]
    public class FilePreviewViewModel : TViewModelBase
    {
        #region 公共属性、方法

        #region 公共属性
        /// <summary>
        /// Constant columns added per file: File.Id maps to column name, then to a pair of the
        /// mapped header key (empty when none) and the type string. DoWork re-adds these columns
        /// when a preview for the same file opens again.
        /// </summary>
        public static Dictionary<string, Dictionary<string, KeyValuePair<string, string>>> AddColums = new Dictionary<string, Dictionary<string, KeyValuePair<string, string>>>();
        /// <summary>
        /// Rows removed per file, keyed by File.Id. Each table has the schema the preview table had
        /// at the first deletion.
        /// </summary>
        public static Dictionary<string, DataTable> DeleteItems = new Dictionary<string, DataTable>();

        private RelationshipDepict.Dto.Enum.TemplateTypes _currentTemplateType;
        public RelationshipDepict.Dto.Enum.TemplateTypes CurrentTemplateType
        {
            get
            {
                return _currentTemplateType;
            }
            set
            {
                _currentTemplateType = value;
                OnPropertyChanged("CurrentTemplateType");
            }
        }
        /// <summary>
        /// 默认模板
        /// </summary>
        public static MapTemplate DefaultTemplate
        {
            get; set;
        }
        /// <summary>
        /// 全部加载完成
        /// </summary>
        private bool _isAllLoaded;
        /// <summary>
        /// 全部加载完成
        /// </summary>
        public bool IsAllLoaded
        {
            get { return _isAllLoaded; }
            set
            {
                _isAllLoaded = value;
                OnPropertyChanged("IsAllLoaded");
            }
        }

        /// <summary>
        /// GridView 是否虚拟化
        /// </summary>
        private bool _gridViewRowIsVirtualization = true;
        /// <summary>
        /// GridView 是否虚拟化
        /// </summary>
        public bool GridViewRowIsVirtualization
        {
            get { return _gridViewRowIsVirtualization; }
            set
            {
                _gridViewRowIsVirtualization = value;
                OnPropertyChanged("GridViewRowIsVirtualization");
            }
        }

        /// <summary>
        /// 预览数据
        /// </summary>
        public DataTable Data
        {
            get { return data; }
            set
            {
                data = value;
                OnPropertyChanged("Data");
            }
        }

        /// <summary>
        /// 导入文件
        /// </summary>
        public ImportFileViewModel File
        {
            get { return file; }
            set
            {
                file = value;
                OnPropertyChanged("File");
            }
        }
        #endregion

        #region 公共命令
        /// <summary>
        /// 完成命令
        /// </summary>
        public DelegateCommand CompleteCommand { get; private set; }
        /// <summary>
        /// 取消命令
        /// </summary>
        public DelegateCommand CancelCommand { get; private set; }
        /// <summary>
        /// 加载更多命令
        /// </summary>
        public DelegateCommand LoadMoreCommand { get; private set; }
        /// <summary>
        /// 添加列映射
        /// </summary>
        public DelegateCommand AddMapCellCommand { get; private set; }
        /// <summary>
        /// Hands the grid control to the view model. LoadMore, row removal, AddColumn and
        /// AddMapHeaderHandler use the captured grid, so they need this command to have run.
        /// </summary>
        public DelegateCommand RadGridViewLoadedCommand { get; private set; }
        /// <summary>
        /// Moves the selected rows out of Data into DeleteItems.
        /// </summary>
        public DelegateCommand RemoveSelectRowCommand { get; private set; }
        /// <summary>
        /// Receives the TableHeader whose mapping changed and keeps the bank-flow direction headers
        /// following the column mapped to 收付标志.
        /// </summary>
        public DelegateCommand SelectHeaderMapChangedCommand { get; private set; }
        #endregion

        #region 其他
        /// <summary>
        /// 初始化
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            try
            {
                base.InitParm(param);
                // Any failure here, including a null ExtraData, is caught below and shown to the
                // user.
                var exdata = ExtraData as Dictionary<string, object>;
                if (exdata.ContainsKey("TemplateType"))
                {
                    CurrentTemplateType = (RelationshipDepict.Dto.Enum.TemplateTypes)(exdata["TemplateType"]);

                    // Sex previews turn row virtualization off. Every other type keeps the default
                    // of true.
                    if (CurrentTemplateType == TemplateTypes.Sex)
                    {
                        GridViewRowIsVirtualization = false;
                    }
                }
                else
                {
                    // Without a template type nothing else is read, so File stays unset.
                    return;
                }

                if (exdata.ContainsKey("File"))
                {
                    File = exdata["File"] as ImportFileViewModel;
                }
                // DefaultTemplate is static, so when this key is absent the template from an
                // earlier preview stays in effect.
                if (exdata.ContainsKey("DefaultMapTemplate"))
                {
                    DefaultTemplate = exdata["DefaultMapTemplate"] as MapTemplate;
                }

                // Prepares the per-file column maps that Complete and SelectHeaderMapChanged later
                // read back through GetHeaderMaps(File.Id).
                TableMapComboBoxBehavior.InitTableMaps(File.Id);
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex);
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialized()
        {
            base.Initialized();
            // IsBusy stays set until RunWorkerCompleted clears it, whether DoWork succeeded or
            // only logged an error.
            IsBusy = true;
            var worker = new System.ComponentModel.BackgroundWorker();
            worker.DoWork += BackgroundWorker_DoWork;
            worker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// crruntIndex already counts one page here. A file whose DataRows fits in that first page
        /// is marked fully loaded at once. Example: 80 rows with a page size of 100 gives 100 &gt;=
        /// 80.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            IsBusy = false;
            if (crruntIndex >= File.DataRows)
            {

                IsAllLoaded = true;
            }
        }

        /// <summary>
        /// Runs off the UI thread. Errors are only logged, not shown, so a failed read leaves Data
        /// and MapExtend as they were.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                // The file is read only once. A DataTable already on the file, from an earlier
                // preview or given whole without a reader, is reused as it is.
                if (File.FileReader != null && File.DataTable == null)
                {
                    File.DataTable = File.FileReader.GetDataTable(File.Sheet, File.HeaderIndex.RowIndex, File.HeaderIndex.RowIndex, crruntIndex);
                }
                //增加计算列
                Dictionary<string, KeyValuePair<string, string>> headerMaps;
                // A reopened preview reuses the cached File.DataTable, which already holds the
                // stored constant columns, so only the ones it lacks are added.
                if (AddColums.TryGetValue(File.Id, out headerMaps))
                {
                    foreach (var item in headerMaps)
                    {
                        if (!File.DataTable.Columns.Contains(item.Key))
                        {
                            File.DataTable.Columns.Add(new DataColumn()
                            {
                                ColumnName = item.Key,
                                DefaultValue = item.Value.Value
                            });
                        }
                    }
                }
                // Trim removes any of the characters of rownumber from both ends, so a column
                // already renamed stays unchanged. Example: "rownumber" trims to "" and becomes
                // "rownumber" again, while "Index" becomes "rownumberIndex".
                File.DataTable.Columns[0].ColumnName = "rownumber" + File.DataTable.Columns[0].ColumnName.Trim("rownumber".ToArray());
                // Data must be set before GetMapExtend, because GetFileTableHeaders reads column
                // names from Data.
                Data = File.DataTable;
                File.MapExtend = GetMapExtend();
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }

        /// <summary>
        /// Picks the settings object by the default template's type. The three flow types share one
        /// bank-flow direction model, the call-list type gets the LAC model, and other types get
        /// null.
        /// </summary>
        private object GetMapExtend()
        {
            MapTemplate template = DefaultTemplate;
            if (template.TemplateType == (int)TemplateTypes.银行流水模板)
            {
                var vm = new BankFlowMapExtendViewModel();
                vm.MapTableheaders = GetFileTableHeaders();

                var ex = template.Extend as BankFlowMapExtend;
                // The file's own template overrides the default's In/Out settings when present.
                if (File.Template != null)
                {
                    ex = File.Template.Extend as BankFlowMapExtend;
                }
                // Headers are cleaned through StringHelper.RemoveExtraKeyString on the way in.
                // GetTemplateExtend later writes them back as they are.
                vm.InHeader = ex.InMap.Header == null ? null : StringHelper.RemoveExtraKeyString(ex.InMap.Header);
                vm.InOperate = ex.InMap.Operate;
                vm.InRule = ex.InMap.Rule;
                vm.OutHeader = ex.OutMap.Header == null ? null : StringHelper.RemoveExtraKeyString(ex.OutMap.Header);
                vm.OutOperate = ex.OutMap.Operate;
                vm.OutRule = ex.OutMap.Rule;

                return vm;
            }
            if (template.TemplateType == (int)TemplateTypes.TxnMsg)
            {
                var vm = new BankFlowMapExtendViewModel();
                vm.MapTableheaders = GetFileTableHeaders();

                var ex = template.Extend as BankFlowMapExtend;
                if (File.Template != null)
                {
                    ex = File.Template.Extend as BankFlowMapExtend;
                }
                vm.InHeader = ex.InMap.Header == null ? null : StringHelper.RemoveExtraKeyString(ex.InMap.Header);
                vm.InOperate = ex.InMap.Operate;
                vm.InRule = ex.InMap.Rule;
                vm.OutHeader = ex.OutMap.Header == null ? null : StringHelper.RemoveExtraKeyString(ex.OutMap.Header);
                vm.OutOperate = ex.OutMap.Operate;
                vm.OutRule = ex.OutMap.Rule;

                return vm;
            }
            if (template.TemplateType == (int)TemplateTypes.支付宝流水模板)
            {
                var vm = new BankFlowMapExtendViewModel();
                vm.MapTableheaders = GetFileTableHeaders();

                var ex = template.Extend as BankFlowMapExtend;
                if (File.Template != null)
                {
                    ex = File.Template.Extend as BankFlowMapExtend;
                }
                vm.InHeader = ex.InMap.Header == null ? null : StringHelper.RemoveExtraKeyString(ex.InMap.Header);
                vm.InOperate = ex.InMap.Operate;
                vm.InRule = ex.InMap.Rule;
                vm.OutHeader = ex.OutMap.Header == null ? null : StringHelper.RemoveExtraKeyString(ex.OutMap.Header);
                vm.OutOperate = ex.OutMap.Operate;
                vm.OutRule = ex.OutMap.Rule;

                return vm;
            }
            if (template.TemplateType == (int)TemplateTypes.话单清单模板)
            {
                var cc = new AutoIdentificationLACViewModel(File);
                var ex = template.Extend as AutoIdentificationLAC;
                if (File.Template != null)
                {
                    ex = File.Template.Extend as AutoIdentificationLAC;
                }
                // A template without an AutoIdentificationLAC extend leaves the new model's
                // NumericType at its own default.
                if (ex != null)
                {
                    cc.NumericType = ex.NumericType;
                }

                return cc;
            }

            return null;
        }
        /// <summary>
        /// 取消命令执行
        /// </summary>
        /// <param name="obj"></param>
        private void CancelCommandExecuted(object obj)
        {
            try
            {
                // Read-only files close without asking for confirmation.
                if (!File.IsReadOnly)
                {
                    if (!ToolDialog.ShowConfirm("确定取消操作？"))
                    {
                        return;
                    }
                }

                // Complete edits File.Template in place before the name check. Reloading the
                // stored copy here throws away such edits when the dialog is cancelled. If the
                // service returns null, the edited object stays.
                if (File.Template != null)
                {
                    //先还原当前的模板数据
                    var DataTemplate = ImportTemplateServiceProxy.Instance.GetTemplate(File.Template.Id);

                    if (DataTemplate != null)
                    {
                        var mapTemplate = ImportHelper.MapTemplateConverter(DataTemplate);
                        // Listeners on UpdateDataTemplate receive the reloaded template as the
                        // argument.
                        File.Template = mapTemplate;
                        //触发更新模板
                        Miverio.IA.Client.Navigation.MessageEventBus.Instance.Publish(Miverio.IA.Client.Windows.MessageTokens.UpdateDataTemplate, this, new MessageEventArgs()
                        {
                            Argument = mapTemplate
                        });
                    }
                    
                }
                Windowbase.Close();

            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex);
            }
        }
        /// <summary>
        /// 完成命令执行
        /// </summary>
        /// <param name="obj"></param>
        private void CompleteCommandExecuted(object obj)
        {
            try
            {
                var headerMaps = TableMapComboBoxBehavior.GetHeaderMaps(File.Id);
                // Every required header must have a map entry with the same key and a non-empty
                // column name. Otherwise a warning is shown and nothing is saved.
                if (!ImportViewModel.TableHeaders.Where(T => T.IsMust).All(T => headerMaps.Exists(H => H.Header != null && T.key == H.Header.key && !string.IsNullOrEmpty(H.MapCellName))))
                {
                    ToolDialog.ShowConfirm($"还有必选字段未映射，请完成操作后再重试！", DialogInfoTypes.Warning);
                    return;
                }
                //判断交易账号与交易对方账号二选一
                if (CurrentTemplateType == TemplateTypes.银行流水模板)
                {
                    IEnumerable<TableHeader> twoHeader = ImportViewModel.TableHeaders.Where(T => T.IsTwoChooseOne);
                    // This rule applies only to bank-flow imports, and only when some headers are
                    // marked IsTwoChooseOne. One of them being mapped is enough.
                    if (twoHeader.Count() > 0 && !twoHeader.Any(T => headerMaps.Exists(H => H.Header != null && T.key == H.Header.key && !string.IsNullOrEmpty(H.MapCellName))))
                    {
                        ToolDialog.ShowConfirm($"交易账号、卡号列至少二选一！", DialogInfoTypes.Warning);
                        return;
                    }
                }
               
                // VerifyTemplateExtend returns false only for a bank-flow MapExtend, so the cast
                // below is not null whenever this branch runs.
                File.VerifyMapExtend = VerifyTemplateExtend();
                if (!File.VerifyMapExtend)
                {
                    if (!ToolDialog.ShowConfirm($"出入账识别未设置，将默认【交易账号】到【交易对方账号】为流出？", DialogInfoTypes.Warning))
                    {
                        return;
                    }
                    // Empty In/Out headers stand for the default direction the user has just
                    // confirmed.
                    BankFlowMapExtendViewModel be = (File.MapExtend as BankFlowMapExtendViewModel);
                    be.InHeader = string.Empty;
                    be.OutHeader = string.Empty;
                }

                // Only entries with both a header and a column name are stored in the template.
                var maps = headerMaps.Where(T => T.Header != null && !string.IsNullOrEmpty(T.MapCellName)).ToList();

                // An existing template is updated in place and keeps its Id. CreateTime is reset
                // to now on every save.
                if (File.Template != null)
                {

                    File.Template.Maps = maps;
                    File.Template.Extend = GetTemplateExtend();
                    File.Template.Name = File.TemplateName;
                    File.Template.Remark = File.TemplateRemark;
                    File.Template.Origin = File.TemplateOrigin;
                    File.Template.Area = File.TemplateArea;
                    File.Template.CreateTime = DateTime.Now;

                    DataTemplateDto dto = ImportHelper.DataTemplateConverter(File.Template);
                    // When the service reports the template as existing, the dialog stays open
                    // with a name warning. File.Template then keeps the edits until Cancel reloads
                    // it.
                    if (!ImportTemplateServiceProxy.Instance.ExistsTemplate(dto))
                    {
                        //触发更新模板
                        Miverio.IA.Client.Navigation.MessageEventBus.Instance.Publish(Miverio.IA.Client.Windows.MessageTokens.UpdateDataTemplate, this, new MessageEventArgs()
                        {
                            Argument = File.Template
                        });

                        // The bus is notified before the service call, so listeners see the
                        // template even if UpdateTemplate throws into the catch below.
                        ImportTemplateServiceProxy.Instance.UpdateTemplate(dto);
                        Windowbase.Close();
                    }
                    else
                    {
                        ToolDialog.ShowConfirm($"该模板名称已存在，请重新命名！", DialogInfoTypes.Warning);
                    }

                }
                else
                {
                    // A new template gets a fresh Guid, is marked IsShard and takes its type from
                    // DefaultTemplate. It is assigned to File.Template only after AddTemplate
                    // returns.
                    MapTemplate template = new MapTemplate();
                    template.Id = Guid.NewGuid().ToString();
                    template.Name = File.TemplateName;
                    template.Remark = File.TemplateRemark;
                    template.Origin = File.TemplateOrigin;
                    template.Area = File.TemplateArea;
                    template.Maps = maps;
                    template.IsShard = true;
                    template.TemplateType = DefaultTemplate.TemplateType;
                    template.CreateTime = DateTime.Now;
                    template.Extend = GetTemplateExtend();

                    DataTemplateDto dto = ImportHelper.DataTemplateConverter(template);

                    if (!ImportTemplateServiceProxy.Instance.ExistsTemplate(dto))
                    {
                        //触发更新模板
                        Miverio.IA.Client.Navigation.MessageEventBus.Instance.Publish(Miverio.IA.Client.Windows.MessageTokens.UpdateDataTemplate, this, new MessageEventArgs()
                        {
                            Argument = template
                        });
                        ImportTemplateServiceProxy.Instance.AddTemplate(dto);
                        File.Template = template;
                        Windowbase.Close();
                    }
                    else
                    {
                        ToolDialog.ShowConfirm($"该模板名称已存在，请重新命名！", DialogInfoTypes.Warning);
                    }
                }

            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex);
            }
        }

        /// <summary>
        /// 校验模板额外的信息
        /// </summary>
        /// <returns></returns>
        private bool VerifyTemplateExtend()
        {
            // Only the bank-flow model is checked. Any other MapExtend, including null, passes.
            if (File.MapExtend is BankFlowMapExtendViewModel)
            {
                BankFlowMapExtendViewModel map = File.MapExtend as BankFlowMapExtendViewModel;

                // All six fields must be non-empty, and both chosen headers must still be among
                // the file's column names in File.HeaderIndex.Header. AddColumn keeps that list
                // current.
                return !string.IsNullOrEmpty(map.InHeader) &&
                    !string.IsNullOrEmpty(map.InOperate) &&
                    !string.IsNullOrEmpty(map.InRule) &&
                    !string.IsNullOrEmpty(map.OutHeader) &&
                    !string.IsNullOrEmpty(map.OutOperate) &&
                    !string.IsNullOrEmpty(map.OutRule) &&
                    File.HeaderIndex.Header != null && File.HeaderIndex.Header.Contains(map.InHeader) &&
                    File.HeaderIndex.Header != null && File.HeaderIndex.Header.Contains(map.OutHeader);
            }
            return true;
        }

        /// <summary>
        /// 获取模板额外的信息
        /// </summary>
        /// <returns></returns>
        private object GetTemplateExtend()
        {
            // Turns the edit model in File.MapExtend back into the DTO stored in the template. A
            // null or other MapExtend gives a null Extend.
            if (File.MapExtend is BankFlowMapExtendViewModel)
            {
                var be = File.MapExtend as BankFlowMapExtendViewModel;
                return new BankFlowMapExtend()
                {
                    InMap = new BankFlowDirectionMap()
                    {
                        Header = be.InHeader,
                        Operate = be.InOperate,
                        Rule = be.InRule
                    },
                    OutMap = new BankFlowDirectionMap()
                    {
                        Header = be.OutHeader,
                        Operate = be.OutOperate,
                        Rule = be.OutRule
                    }
                };
            }
            if (File.MapExtend is AutoIdentificationLACViewModel)
            {
                var vm = File.MapExtend as AutoIdentificationLACViewModel;
                return new AutoIdentificationLAC()
                {
                    NumericType = vm.NumericType
                };
            }
            return null;
        }


        /// <summary>
        /// 加载更多命令执行
        /// </summary>
        /// <param name="obj"></param>
        private void LoadMoreCommandExecuted(object obj)
        {
            try
            {
                // The next page starts where the rows already asked for end (header row plus
                // crruntIndex), and the index moves forward only after it; a table given whole (a
                // web-page file has no reader) has nothing more to read.
                if (crruntIndex >= File.DataRows || File.FileReader == null)
                {
                    IsAllLoaded = true;
                    ToolDialog.ShowConfirm($"已经全部加载完了！", DialogInfoTypes.Warning);
                    return;
                }
                // Reads one page starting at the header row plus the rows already requested.
                var tmptable = File.FileReader.GetDataTable(File.Sheet, File.HeaderIndex.RowIndex, File.HeaderIndex.RowIndex + crruntIndex, SystemConfig.ImportDataLoadSize);
                // IsAllLoaded is not set here. It is set by the next request, once crruntIndex has
                // reached DataRows.
                crruntIndex += SystemConfig.ImportDataLoadSize;
                // Data refers to this same table after DoWork, so merging here is what the grid
                // shows after Rebind.
                File.DataTable.Merge(tmptable);
                gridView.Rebind();
                if (gridView.Items.Count > 0)
                {
                    // Scrolls to the last item so newly loaded rows come into view.
                    gridView.ScrollIndexIntoView(gridView.Items.Count - 1);
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex);
            }
        }
        /// <summary>
        /// 添加列映射命令执行
        /// </summary>
        /// <param name="obj"></param>
        private void AddMapCellCommandExecuted(object obj)
        {
            // Opens the add-column popup. The result comes back through the AddMapHeader message
            // handled in AddMapHeaderHandler.
            PopupWindow("AddMapCellViewModel", "添加列映射");
        }

        #endregion
        #endregion

        #region 内部属性、方法

        #region 私有变量
        private ImportFileViewModel file;
        private DataTable data;
        /// <summary>
        /// Starts at one page so the first read fills one page and LoadMore begins at the second.
        /// Example: with a page size of 100 and the header in row 0, the first read takes the rows
        /// up to 100 and LoadMore asks for rows from 100.
        /// </summary>
        private int crruntIndex = SystemConfig.ImportDataLoadSize;

        #endregion 

        #region 构造方法
        /// <summary>
        /// 构造方法
        /// </summary>
        public FilePreviewViewModel()
        {
            // Every command is created here. The AddMapHeader subscription lasts until Dispose
            // removes it.
            CanMaxBox = true;
            CompleteCommand = new DelegateCommand(CompleteCommandExecuted);
            LoadMoreCommand = new DelegateCommand(LoadMoreCommandExecuted);
            CancelCommand = new DelegateCommand(CancelCommandExecuted);
            AddMapCellCommand = new DelegateCommand(AddMapCellCommandExecuted);
            RadGridViewLoadedCommand = new DelegateCommand(RadGridViewLoadedCommandExecuted);
            RemoveSelectRowCommand = new DelegateCommand(RemoveSelectRowCommandExecuted);
            SelectHeaderMapChangedCommand = new DelegateCommand(SelectHeaderMapChangedCommandExecuted);
            MessageEventBus.Instance.Subscribe(MessageTokens.AddMapHeader, AddMapHeaderHandler);
        }

        private void MapInIdentifyHandler(object sender, MessageEventArgs args)
        {
            var mapEx = File.MapExtend as BankFlowMapExtendViewModel;
            if (mapEx != null)
            {
                mapEx.InHeader = args.Argument.ToString();
                mapEx.OutHeader = args.Argument.ToString();
            }
        }

        private RadGridView gridView;
        private void RadGridViewLoadedCommandExecuted(object obj)
        {
            // Stays null if the argument is not a RadGridView.
            gridView = obj as RadGridView;
        }

        private void RemoveSelectRowCommandExecuted(object obj)
        {
            try
            {
                // Without a selection, nothing is asked or removed.
                if (gridView.SelectedItems == null || gridView.SelectedItems.Count == 0)
                {
                    return;
                }
                if (!ToolDialog.ShowConfirm("删除数据不可恢复，是否继续？"))
                {
                    return;
                }
                // The grid is bound to Data and lists its rows as DataRowView items.
                DataTable dataTable = Data;
                // Items that are not DataRowView are cast directly to DataRow.
                var selectedRows = gridView.SelectedItems.Select(t => (t as DataRowView)?.Row ?? (DataRow)t).ToList();
                DataTable dtNew;
                if (!DeleteItems.TryGetValue(File.Id, out dtNew))
                {
                    // The first deletion for a file clones the current schema into an empty table
                    // and registers it. Later deletions add to that same table.
                    dtNew = dataTable.Clone();
                    foreach (DataRow item in selectedRows)
                    {
                        // Values are copied while the row still belongs to dataTable, before
                        // Remove takes it out.
                        dtNew.Rows.Add(item.ItemArray);
                        dataTable.Rows.Remove(item);
                    }
                    DeleteItems.Add(File.Id, dtNew);
                }
                else
                {
                    foreach (DataRow item in selectedRows)
                    {
                        dtNew.Rows.Add(item.ItemArray);
                        dataTable.Rows.Remove(item);
                    }
                }
                // Rebind refreshes the grid, which is bound to the same table the rows were
                // removed from.
                gridView.Rebind();
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex);
            }
        }

        private void SelectHeaderMapChangedCommandExecuted(object obj)
        {
            TableHeader tableHeader = obj as TableHeader;
            if (tableHeader != null)
            {
                var maps = TableMapComboBoxBehavior.GetHeaderMaps(File.Id);
                var headerMaps = maps.Where(T => T.Header != null && !string.IsNullOrEmpty(T.MapCellName)).ToList();

                // Choosing the 收付标志 header itself points only OutHeader at its mapped column. Its
                // map entry is matched by reference to the header object.
                if (tableHeader.DisplayName == "收付标志")
                {
                    var map = headerMaps.Find(t =>
                    {
                        if (t.Header == tableHeader)
                            return true;
                        return false;
                    });
                    if (map != null)
                    {
                        var mapEx = File.MapExtend as BankFlowMapExtendViewModel;
                        if (mapEx != null)
                        {
                            mapEx.OutHeader = map.MapCellName;
                        }
                    }

                }
                else
                {
                    // Any other header change re-points both InHeader and OutHeader at whichever
                    // column is mapped to 收付标志, if one is mapped.
                    var mapEx = File.MapExtend as BankFlowMapExtendViewModel;
                    if (mapEx != null)
                    {
                        var map = headerMaps.Find(t =>
                        {
                            if (t.Header.DisplayName == "收付标志")
                            {
                                return true;
                            }
                            return false;
                        });

                        if (map != null)
                        {
                            mapEx.OutHeader = map.MapCellName;
                            mapEx.InHeader = map.MapCellName;
                        }
                    }
                }
            }
        }
        private void AddMapHeaderHandler(object sender, MessageEventArgs args)
        {
            try
            {
                // The message argument is expected as an object array of the TableHeaderMap
                // followed by the type string.
                object[] values = args.Argument as object[];
                TableHeaderMap headerMap = values[0] as TableHeaderMap;
                string type = values[1].ToString();
                if (headerMap == null || headerMap.MapCellName == null)
                {
                    return;
                }
                // AddColumn rejects a name already in Data, so a duplicate name stops here before
                // the dictionary Add below could see it.
                if (!AddColumn(headerMap.MapCellName, headerMap.MapRule))
                {
                    return;
                }
                // A map without a header is stored with an empty key.
                string key = headerMap.Header == null ? string.Empty : headerMap.Header.key;
                Dictionary<string, KeyValuePair<string, string>> headerMaps;
                // The second part of the stored pair is the type string. DoWork later uses it as
                // the default value when it re-adds the column.
                if (AddColums.TryGetValue(File.Id, out headerMaps))
                {
                    headerMaps.Add(headerMap.MapCellName, new KeyValuePair<string, string>(key, type));
                }
                else
                {
                    headerMaps = new Dictionary<string, KeyValuePair<string, string>>();
                    headerMaps.Add(headerMap.MapCellName, new KeyValuePair<string, string>(key, type));
                    AddColums.Add(File.Id, headerMaps);
                }
                // Scrolls to row 0 in the newly added last column.
                gridView.ScrollIndexIntoViewAsync(0, gridView.Columns[gridView.Columns.Count - 1]);
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex);
            }

        }

        #endregion
        #endregion
        /// <summary>
        /// Builds a list with an empty entry first, then every column name except column 0, the
        /// rownumber column. Example: columns rownumberX, Name and Amount give "", "Name" and
        /// "Amount".
        /// </summary>
        private List<string> GetFileTableHeaders()
        {
            List<string> str = new List<string>();
            str.Add(string.Empty);
            for (int i = 1; i < Data.Columns.Count; i++)
            {
                str.Add(Data.Columns[i].ColumnName);
            }
            return str;
        }

        /// <summary>
        /// 新增字段并赋值
        /// </summary>        
        public bool AddColumn(string name, object value)
        {
            // Returns false after telling the user. Callers use this to skip recording the column.
            if (Data.Columns.Contains(name))
            {
                ToolDialog.ShowInfo("列名称已存在");
                return false;
            }
            // Adds a constant column whose DefaultValue is the given value.
            Data.Columns.Add(new DataColumn() { ColumnName = name.ToString(), DefaultValue = value });
            // The grid column is added by hand, bound through the row indexer to the new table
            // column by name.
            var col = new GridViewDataColumn
            {
                Header = name.ToString(),
                IsAutoGenerated = true,
                UniqueName = name.ToString(),
                DataMemberBinding = new Binding { Path = new PropertyPath("[" + name.ToString() + "]") }
            };
            gridView.Columns.Add(col);
            if (File.MapExtend is BankFlowMapExtendViewModel)
            {
                (File.MapExtend as BankFlowMapExtendViewModel).MapTableheaders = GetFileTableHeaders();
            }
            // Refreshes the header list used by VerifyTemplateExtend, so the new column can be
            // chosen as a direction header.
            File.HeaderIndex.Header = GetFileTableHeaders();
            return true;
        }
        /// <summary>
        /// Only the message subscription is removed. The static AddColums and DeleteItems entries
        /// for this file remain.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            MessageEventBus.Instance.UnSubscribe(MessageTokens.AddMapHeader, AddMapHeaderHandler);
            base.Dispose(disposing);
        }
    }
}
