/*
 * Manages saved import templates of the selected type in a grid: it loads them through the
 * template service proxy, filters them by owner, name and remark, deletes them, and exports or
 * imports them as binary .map files. Adding reads a chosen data file into an ImportFileViewModel;
 * viewing or editing rebuilds one from the stored mapping via a temp file. Both set
 * DefaultMapTemplate and the shared ImportViewModel.MapTemplates and TableHeaders, which
 * NavigateToFilePreview then reads, so CreateFile or GetViewTemplate must run first. File work
 * runs on background tasks with IsBusy set meanwhile.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Serializer;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Import.Models.Import;
using RelationshipDepict.Import.ServiceProxy;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    [RegisterViewModelUrl(typeof(TemplateManageView), "import/TemplateManageViewModel")]
    public class TemplateManageViewModel : BaseManageViewModel<TemplateModel, TemplateSearchModel>
    {
        /// <summary>
        /// 默认映射模版
        /// </summary>
        public MapTemplate DefaultMapTemplate { get; private set; }

        /// <summary>
        /// 类别切换command
        /// </summary>
        public DelegateCommand TemplateTypeChangedCommand { get; private set; }

        public TemplateManageViewModel()
        {
            // SelectTemplate holds the template type as its enum name; every later Enum.Parse of
            // it needs it to stay a valid TemplateTypes name.
            SearchModel = new TemplateSearchModel()
            {
                SelectTemplate = CurrentTemplateType.ToString()
            };
            ItemSource = new ObservableCollection<TemplateModel>();
            TemplateTypeChangedCommand = new DelegateCommand(TemplateTypeChangedCommandExecuted);
            // Loads the grid once at construction through the base refresh.
            RefreshByCondition();
        }

        private void TemplateTypeChangedCommandExecuted(object obj)
        {
            RestSearchCondition();
            // After the filters are reset, no search runs while no template type is selected.
            if (SearchModel.SelectTemplate == null) return;
            SearchCommand.Execute(null);
        }

        /// <summary>
        /// 查看画布
        /// </summary>
        /// <param name="model"></param>
        protected override void ViewModel(TemplateModel model)
        {
            try
            {
                ImportFileViewModel fileVm = GetViewTemplate(model);
                fileVm.IsReadOnly = true;
                NavigateToFilePreview(fileVm);
            }
            catch (Exception e)
            {
                LoggerHelper.ShowLocalError(e, "文件打开失败");
            }
            finally
            {
                // The list is refreshed whether opening the preview succeeded or failed.
                RefreshByCondition();
            }
        }

        /// <summary>
        /// Gives the starting type the constructor writes into the search model.
        /// </summary>
        public override TemplateTypes CurrentTemplateType => TemplateTypes.银行流水模板;

        protected override void AddModel()
        {
            var fileDialog = new OpenFileDialog
            {
                Filter = ImportViewModel.FileFilter,
                Multiselect = false
            };
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                IsBusy = true;
                // The file is read on a background task; the header check and the navigation go
                // back to the UI thread because they show a dialog or open a popup.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        var fileVm = CreateFile(fileDialog.FileName);
                        ViewModelBase.InvokeOnUIThread((Action)(() =>
                        {
                            // A file whose header does not meet the type's extraction rule is
                            // refused and no preview opens.
                            if (!fileVm.HeaderIndex.IsRule)
                            {
                                IsBusy = false;
                                ToolDialog.ShowInfo("数据不匹配,无法处理", null);
                                return;
                            }
                            NavigateToFilePreview(fileVm);
                            IsBusy = false;
                            RefreshByCondition();
                        }));
                    }
                    catch (Exception e)
                    {
                        IsBusy = false;
                        LoggerHelper.ShowLocalError(e, "文件打开失败");
                    }
                });
            }
        }

        /// <summary>
        /// 创建ImportFileViewModel
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        internal ImportFileViewModel CreateFile(string file)
        {
            ImportFileViewModel fileVm = new ImportFileViewModel();
            // Enum.Parse throws when SelectTemplate is not a TemplateTypes name; the enum's
            // numeric value also keys the extraction rule dictionary below.
            TemplateTypes templateType = (TemplateTypes)Enum.Parse(typeof(TemplateTypes), SearchModel.SelectTemplate);
            DefaultMapTemplate = ImportHelper.GetDefaultMap(templateType);
            TableHeaderExtractRule tableHeaderExtractRule = SystemConfig.TableHeaderExtractRuleDic[(int)templateType];
            // These shared lists are replaced on each call, so a new file is offered only the
            // default mapping.
            ImportViewModel.MapTemplates = new List<MapTemplate>() { DefaultMapTemplate };
            // The placeholder entry with key 0 comes first, then one entry per mapping of the
            // default template.
            List<TableHeader> tableHeaders = new List<TableHeader>() { new TableHeader() { key = "0", DisplayName = "请选择映射", IsMust = false } };
            foreach (var map in DefaultMapTemplate.Maps)
            {
                tableHeaders.Add(map.Header);
            }

            ImportViewModel.TableHeaders = tableHeaders;

            fileVm.FilePath = file;
            fileVm.FileName = Path.GetFileName(file);
            // Only the first header match found by the extraction rule is used, and its sheet name
            // also drives the row count and the selected sheet.
            fileVm.HeaderIndex = fileVm.FileReader.GetTableHeader(tableHeaderExtractRule).FirstOrDefault();
            fileVm.DataRows = fileVm.FileReader.LinesCount(fileVm.HeaderIndex.SheetName);
            fileVm.Sheets = new ObservableCollection<ExcelSheet>(fileVm.FileReader.GetSheets());
            fileVm.Sheet = fileVm.HeaderIndex.SheetName;
            // The default template name is built from the current date and time.
            fileVm.TemplateName = string.Format("{0}清单导入", DateTime.Now);
            return fileVm;
        }

        /// <summary>
        /// 删除模板
        /// </summary>
        /// <param name="model"></param>
        protected override void DeleteModel(TemplateModel model)
        {
            // Deletes only after confirmation, and refreshes only when a delete happened.
            if (ToolDialog.ShowConfirm("确定要删除？"))
            {
                ImportTemplateServiceProxy.Instance.DeleteTemplates(new List<string> { model.Id });
                RefreshByCondition();
            }
        }

        protected override void EditModel(TemplateModel model)
        {
            try
            {
                // Unlike ViewModel, the preview is not set read-only, so the template can be
                // changed there.
                ImportFileViewModel fileVm = GetViewTemplate(model);
                NavigateToFilePreview(fileVm);
            }
            catch (Exception e)
            {
                LoggerHelper.ShowLocalError(e, "文件打开失败");
            }
            finally
            {
                RefreshByCondition();
            }
        }

        /// <summary>
        /// 跳转至数据映射
        /// </summary>
        /// <param name="fileVm"></param>
        private void NavigateToFilePreview(ImportFileViewModel fileVm)
        {
            // Going through ToString lets Enum.Parse accept TemplateType whether it yields a name
            // or a numeric string; DefaultMapTemplate must already be set by CreateFile or
            // GetViewTemplate.
            TemplateTypes type = (TemplateTypes)Enum.Parse(typeof(TemplateTypes), DefaultMapTemplate.TemplateType.ToString());
            MapTemplate mapTemplate = DefaultMapTemplate;
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("TemplateType", type);
            dic.Add("DefaultMapTemplate", mapTemplate);
            dic.Add("File", fileVm);
            // The dictionary keys are the parameter names handed to the FilePreviewViewModel
            // popup.
            PopupWindow("FilePreviewViewModel", "调整模板", null, null, null, dic);
        }

        /// <summary>
        /// 获取导入文件ViewModel
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private ImportFileViewModel GetViewTemplate(TemplateModel model)
        {
            // Always the same temp file, overwritten on each call; it becomes FilePath so the file
            // reader has something to read.
            string tmpFilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "tmp.txt");
            var mapTemplate = ImportHelper.MapTemplateConverter(model.Model);
            // The raw cell names are written tab-separated on one line before they are cleaned
            // below.
            System.IO.File.WriteAllText(tmpFilePath, string.Join("\t", mapTemplate.Maps.Select(T => T.MapCellName)), Encoding.UTF8);
            DataTable dt = new DataTable();
            mapTemplate.Maps.ForEach(T => T.MapCellName = T.MapCellName?.RemoveExtraKeyString());
            List<string> header = mapTemplate.Maps.Select(T => T.MapCellName)?.ToList();
            // A column named 1 goes first; e.g. mapped cells A and B give columns 1, A, B. Names
            // equal after cleaning make Columns.Add throw.
            header.Insert(0, "1");

            foreach (var mapCellName in header)
            {
                dt.Columns.Add(new DataColumn(mapCellName));
            }

            TemplateTypes type = (TemplateTypes)Enum.Parse(typeof(TemplateTypes), SearchModel.SelectTemplate);
            ImportFileViewModel fileVm = new ImportFileViewModel();
            DefaultMapTemplate = ImportHelper.GetDefaultMap(type);
            TableHeaderExtractRule tableHeaderExtractRule = SystemConfig.TableHeaderExtractRuleDic[(int)type];
            // Offers both the default mapping and the stored template, whereas CreateFile offers
            // the default only.
            ImportViewModel.MapTemplates = new List<MapTemplate>() { DefaultMapTemplate, mapTemplate };
            List<TableHeader> tableHeaders = new List<TableHeader>() { new TableHeader() { key = "0", DisplayName = "请选择映射", IsMust = false } };
            foreach (var map in DefaultMapTemplate.Maps)
            {
                tableHeaders.Add(map.Header);
            }

            ImportViewModel.TableHeaders = tableHeaders;

            fileVm.DataTable = dt;
            fileVm.FilePath = tmpFilePath;
            // A header index built by hand: stored header at row 1, one data row, IsRule false;
            // SheetName is not set here, so Sheet takes its default.
            fileVm.HeaderIndex = new TableHeaderIndex()
            {
                Header = header,
                RowIndex = 1,
                IsRule = false
            };
            fileVm.DataRows = 1;
            fileVm.Sheets = new ObservableCollection<ExcelSheet>(fileVm.FileReader.GetSheets());
            fileVm.Sheet = fileVm.HeaderIndex.SheetName;
            fileVm.TemplateName = mapTemplate.Name;
            fileVm.TemplateRemark = mapTemplate.Remark;
            fileVm.Template = mapTemplate;
            fileVm.TemplateOrigin = mapTemplate.Origin;
            fileVm.TemplateArea = mapTemplate.Area;    
            return fileVm;
        }

        /// <summary>
        /// 根据条件查询数据源
        /// </summary>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        protected override List<TemplateModel> GetItemSourceByCondition(out int totalCount)
        {
            // Fetches every template of the selected type and filters in memory; each filter is
            // skipped while its field is empty.
            TemplateTypes templateType = (TemplateTypes)Enum.Parse(typeof(TemplateTypes), SearchModel.SelectTemplate);
            List<DataTemplateDto> list = ImportTemplateServiceProxy.Instance.GetAllTemplates(templateType);

            // 全部 keeps all, 本人 keeps templates created by the current user, any other value keeps
            // the rest; with no signed-in user UserID is null, so 本人 keeps only templates without
            // a creator.
            if (SearchModel.SelectOwn != "全部")
            {
                if (SearchModel.SelectOwn == TemplateOwnTypes.本人.ToString())
                    list = list.Where(T => T.Creator == SystemContext.User?.UserID).ToList();
                else
                    list = list.Where(T => T.Creator != SystemContext.User?.UserID).ToList();
            }
         
            if (!string.IsNullOrEmpty(SearchModel.TemplateName))
            {
                // Name matching is a case-sensitive substring test.
                list = list.Where(T => T.Name.Contains(SearchModel.TemplateName)).ToList();
            }
            
            if (!SearchModel.Remarks.IsNullOrEmpty())
            {
                // Templates without a remark never pass a remark filter.
                list = list.Where(T => !T.Remark.IsNullOrEmpty() && T.Remark.Contains(SearchModel.Remarks)).ToList();
            }
            // totalCount is the count after filtering.
            totalCount = list.Count;
            return list.Select(a => new TemplateModel(a)).ToList();
        }

        protected override void MutilDeleteModels(List<string> ids)
        {
            // Deletes through the service with no confirmation or refresh in this method.
            ImportTemplateServiceProxy.Instance.DeleteTemplates(ids);
        }

        public override void ExportGridViewDataExecute(object obj)
        {
            var gridView = obj as RadGridView;
            // Nothing is exported unless a row is selected; then every selected row is written,
            // not only the current one.
            if (gridView == null || gridView.SelectedItem == null)
            {
                ToolDialog.ShowInfo("请选择要导出的数据", null);
                return;
            }
            var fileDialog = new FolderBrowserDialog();
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                IsBusy = true;
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        foreach (TemplateModel item in gridView.SelectedItems)
                        {
                            var template = new TemplateModel(item.Model);
                            // Id, creator and time fields are cleared on the written template;
                            // OpenImportView later assigns a new id and creation time.
                            template.Id = "";
                            template.CreateTime = DateTime.MinValue;
                            template.Creator = "";
                            template.Model.Id = "";
                            template.Model.CreateTime = DateTime.MinValue;
                            template.Model.CloudVersionTime = DateTime.MinValue;
                            var fileName = new StringBuilder(template.Name);
                            // Characters not allowed in file names are removed, e.g. a/b becomes
                            // ab.map; File.Create overwrites, so templates whose cleaned names
                            // match leave only the last file.
                            foreach (char e in Path.GetInvalidFileNameChars())
                            {
                                fileName.Replace(e.ToString(), string.Empty);
                            }
                            using (var fileStream =
                                File.Create(Path.Combine(fileDialog.SelectedPath, fileName + ".map")))
                            {
                                // Uses the same binder OpenImportView passes when reading the
                                // files back.
                                var bytes = SerializeHelp.BinarySerializer(template, new TmplateSerializationBinder());
                                fileStream.Write(bytes, 0, bytes.Length);
                            }
                        }
                        // The completion message appears only when every selected template was
                        // written.
                        ViewModelBase.InvokeOnUIThread(() =>
                        {
                            ToolDialog.ShowInfo("导出完成", null);
                        });
                    }
                    catch (Exception e)
                    {
                        LoggerHelper.ShowLocalError(e, "导出模板失败");
                    }
                    finally
                    {
                        // Busy state is cleared on the UI thread whether the export succeeded or
                        // failed.
                        ViewModelBase.InvokeOnUIThread(() =>
                        {
                            IsBusy = false;
                        });
                    }
                });
            }
        }

        protected override void OpenImportView()
        {
            var fileDialog = new OpenFileDialog
            {
                Filter = "示例数据模板|*.map",
                Multiselect = true
            };
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                bool IsFlag = true;
                IsBusy = true;
                Task.Factory.StartNew(() =>
                {
                    TemplateModel template;
                    try
                    {
                        foreach (var item in fileDialog.FileNames)
                        {
                            using (var fileStream = File.OpenRead(item))
                            {
                                using (var stream = new MemoryStream())
                                {

                                    fileStream.CopyTo(stream);
                                    template = SerializeHelp.BinaryDeserialize<TemplateModel>(
                                        stream.ToArray(), new TmplateSerializationBinder())
                                        ;
                                    // Each imported template gets a fresh Guid shared by the
                                    // template and its model, so ids stored in the file are not
                                    // reused.
                                    template.Id = Guid.NewGuid().ToString();
                                    template.Model.Id = template.Id;
                                }
                            }
                            if (ItemSource == null)
                            {
                                Thread.Sleep(100);
                            }
                            else
                            {
                                // A template of another type stops the whole import: earlier files
                                // stay added, later ones are skipped, and the finally block still
                                // clears busy state and refreshes.
                                if (SearchModel.SelectTemplate != template.TemplateType)
                                {
                                    IsFlag = false;
                                    ToolDialog.ShowInfo("格式不正确，请检查！", null);
                                    return;
                                }
                            }
                            if (ItemSource != null)
                            {
                                // A name already present in the grid skips only this file and
                                // suppresses the final completion message; names are compared with
                                // the grid as currently loaded.
                                if (ItemSource.FirstOrDefault(T => T.Name == template.Name) != null)
                                {
                                    IsFlag = false;
                                    ToolDialog.ShowInfo("该模板名称已存在，请重新选择！", null);
                                    continue;
                                }
                            }
                            // Creation time is set to the moment of import before the model is
                            // sent to the service.
                            template.Model.CreateTime = DateTime.Now;
                            ImportTemplateServiceProxy.Instance.AddTemplate(template.Model);
                        }
                        if (IsFlag)
                        {
                            ToolDialog.ShowInfo("导入完成", null);
                        }
                    }
                    catch (Exception e)
                    {
                        LoggerHelper.ShowLocalError(e, "导入模板失败");
                    }
                    finally
                    {
                        ViewModelBase.InvokeOnUIThread(() =>
                        {
                            IsBusy = false;
                            RefreshByCondition();
                        });
                    }
                });
            }
        }
        /// <summary>
        /// 重置查询条件
        /// </summary>
        protected override void RestSearchCondition()
        {
            // Clears the text filters and resets ownership to its first option; the selected
            // template type is kept.
            SearchModel.TemplateName = string.Empty;
            SearchModel.SelectOwn = SearchModel.TemplateOwns.FirstOrDefault();
            SearchModel.Remarks = string.Empty;
        }
    }
}
