/*
 * Backs a template-picker window. On construction it reads template files from a system folder and
 * a custom folder, decrypts and deserializes each one, and splits the results into two observable
 * lists for binding. Confirm takes the selected template, opens a new diagram tab seeded from it,
 * publishes two tracking messages and closes the window. Delete and rename receive a TemplateModel
 * as the command parameter and change files in the custom folder; delete and a successful save
 * both publish RefreshTemplateListEvent.
 */
using Miverio.IA.Client.Auth;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Security;
using Microsoft.Win32;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using Telerik.Windows.Controls;
using EvroNix.Windows;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Import;
using TemplateModel = RelationshipDepict.Dto.TemplateModel;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// Ties this view model to TemplateCenterView, so it can be opened through navigation by its
    /// registered URL.
    /// </summary>
    [RegisterViewModelUrl(typeof(TemplateCenterView), null, false)]
    public class TemplateCenterViewModel : RsWindowBase
    {

        #region 模板中心

        /// <summary>
        /// Replaced as a whole by LoadTemplate rather than edited in place, so the setter's change
        /// notification is what refreshes the bindings.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<TemplateModel> _systemTemplateList;
        /// <summary>
        /// 系统模板集合
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<TemplateModel> SystemTemplateList
        {
            get
            {
                return _systemTemplateList;
            }
            set
            {
                _systemTemplateList = value;
                OnPropertyChanged("SystemTemplateList");
            }
        }


        private System.Collections.ObjectModel.ObservableCollection<TemplateModel> _customerTemplateList;
        /// <summary>
        /// 自定义模板集合
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<TemplateModel> CustomerTemplateList
        {
            get
            {
                return _customerTemplateList;
            }
            set
            {
                _customerTemplateList = value;
                OnPropertyChanged("CustomerTemplateList");
            }
        }


        /// <summary>
        /// Read by ConfirmCommandExecute. While it is null, Confirm does nothing and the window
        /// stays open.
        /// </summary>
        private TemplateModel _selectedTemplate;
        /// <summary>
        /// 选择的模板
        /// </summary>
        public TemplateModel SelectedTemplate
        {
            get
            {
                return _selectedTemplate;
            }
            set
            {
                _selectedTemplate = value;
                OnPropertyChanged("SelectedTemplate");
            }
        }

        /// <summary>
        /// Set in LoadTemplate: true only when at least one custom template loaded.
        /// </summary>
        private bool _isShowCustomer;
        /// <summary>
        /// 是否显示自定义模板
        /// </summary>
        public bool IsShowCustomer
        {
            get
            {
                return _isShowCustomer;
            }
            set
            {
                _isShowCustomer = value;
                OnPropertyChanged("IsShowCustomer");
            }
        }


        /// <summary>
        /// 取消指令
        /// </summary>
        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// 确定指令
        /// </summary>
        public ICommand ConfirmCommand { get; set; }

        /// <summary>
        /// 删除模板指令
        /// </summary>
        public ICommand TemplateDeleteCommand { get; set; }

        /// <summary>
        /// 重命名模板指令
        /// </summary>
        public ICommand TemplateRenameCommand { get; set; }




        /// <summary>
        /// 构造
        /// </summary>
        public TemplateCenterViewModel()
        {
            // The window starts at 800 by 600. LoadTemplate lowers Height to 420 when there are no
            // custom templates.
            Name = "模板中心";
            Width = 800;
            Height = 600;
            ConfirmCommand = new HCommand((obj) => ConfirmCommandExecute(obj));
            CancelCommand = new HCommand((obj) => CancelCommanddExecute(obj));
            TemplateDeleteCommand = new Telerik.Windows.Controls.DelegateCommand(TemplateDeleteCommandExecute);
            TemplateRenameCommand = new Telerik.Windows.Controls.DelegateCommand(TemplateRenameCommandExecute);
            // Runs in the constructor, so both lists and the window height are settled before the
            // window is shown.
            LoadTemplate();
        }

        /// <summary>
        /// 加载模板
        /// </summary>
        public void LoadTemplate()
        {
            // System templates are added first and custom ones second; each group arrives already
            // sorted newest first.
            List<TemplateModel> allList = new List<TemplateModel>();
            try
            {
                // The flag filters by each file's own IsSystem value. A file in the system folder
                // whose model says IsSystem=false is dropped, and the reverse applies to the
                // custom folder.
                allList.AddRange(LoadTemplate(FileAndFolderConstants.LocalApplicationSystemTemplatePath, true));
                allList.AddRange(LoadTemplate(FileAndFolderConstants.LocalApplicationCustomTemplatePath, false));
                // Invoke runs the assignments synchronously on the UI thread, so the bindings are
                // updated from the thread that owns them.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    // Where keeps the input order, so both lists stay newest first.
                    SystemTemplateList = new System.Collections.ObjectModel.ObservableCollection<TemplateModel>(allList.Where(t => t.IsSystem));
                    CustomerTemplateList = new System.Collections.ObjectModel.ObservableCollection<TemplateModel>(allList.Where(t => !t.IsSystem));
                    // Example: an empty custom folder gives Count 0, so IsShowCustomer is false
                    // and Height drops from 600 to 420.
                    IsShowCustomer = CustomerTemplateList != null && CustomerTemplateList.Count > 0;
                    if (!IsShowCustomer)
                    {
                        Height = 420;
                    }
                });
            }
            catch (Exception ex)
            {
                // Any exception from listing the folders is logged through CatchAndLog, and the
                // lists keep their previous values.
                ex.CatchAndLog();
            }
        }



        /// <summary>
        /// Takes every file matching "*" plus TemplateFileSuffix, passes its text through
        /// DESCode.DecryptDES, then JsonConvert, and keeps models whose IsSystem equals the flag. A
        /// folder that does not exist yields an empty list.
        /// </summary>
        private List<TemplateModel> LoadTemplate(string Dic, bool IsSystem)
        {
            List<TemplateModel> list = new List<TemplateModel>();
            // 获取系统默认模板
            DirectoryInfo info = new DirectoryInfo(Dic);
            if (info.Exists)
            {

                foreach (FileInfo item in info.GetFiles("*" + FileAndFolderConstants.TemplateFileSuffix))
                {
                    try
                    {
                        // If decrypting or parsing throws, or JSON "null" yields a null model so
                        // that reading IsSystem throws, the catch below skips that file and the
                        // loop continues.
                        TemplateModel model = JsonConvert.DeserializeObject<TemplateModel>(DESCode.DecryptDES(File.ReadAllText(item.FullName)));
                        if (model.IsSystem == IsSystem)
                        {
                            list.Add(model);
                        }
                    }
                    catch (Exception ex)
                    { }
                }
                // OrderByDescending is a stable sort, so templates with equal CreateTime keep
                // their file-listing order.
                list = list.OrderByDescending(x => x.CreateTime).ToList();
            }
            return list;
        }



        private void CancelCommanddExecute(object obj)
        {
            // Closes the window without touching any template or publishing any message.
            Windowbase.Close();
        }

        private void ConfirmCommandExecute(object obj)
        {
            if (SelectedTemplate != null)
            {
               
                // 导向弹出目标愿景界面
                NewTabItemArg args = new NewTabItemArg();
                args.Header = "目标愿景";
                // A fresh diagram view model and view are built on each confirm, so each applied
                // template gets its own tab.
                DiagramMainViewModel diagramMainViewVM = new DiagramMainViewModel();
                DiagramMainView diagramMainView = new DiagramMainView() { DataContext = diagramMainViewVM };
                // The returned id becomes the tab id, so the tab and the diagram it hosts share
                // one id.
                string id = diagramMainViewVM.AddDiagramWithTemplate(args.Header, SelectedTemplate);
                args.Id = id;
                args.Content = diagramMainView;
                // Published only after Header, Id and Content are all filled in.
                MessageEventBus.Instance.Publish(MessageTokens.NewTabItem, null, new MessageEventArgs() { Argument = args });
                // 埋点
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                {
                    Argument = new HCommandTracking
                    {
                        ModuleType = "系统首页",
                        EventOpera = "创建",
                        OperaType = "新建目标愿景"
                    }
                });
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                {
                    Argument = new HCommandTracking
                    {
                        ModuleType = "模板中心",
                        EventOpera = "模板",
                        OperaType = "应用模板"
                    }
                });
                // The window closes only after the tab message and both tracking messages have
                // been published.
                Windowbase.Close();
            }
        }




        /// <summary>
        /// 删除模板指令    删除自定义模板(系统模板不删)
        /// </summary>
        /// <param name="obj"></param>
        public void TemplateDeleteCommandExecute(object obj)
        {
            // Any parameter that is not a TemplateModel turns into null here, and the command does
            // nothing.
            TemplateModel template = obj as TemplateModel;
            if (template != null)
            {
                try
                {
                    var isOk = TORTAVIOMessageBox.ShowConfirm("确认删除模板？");
                    // Comparing with true treats both a false and a null dialog result as
                    // "cancel".
                    if (isOk != true)
                    {
                        return;
                    }
                    // The path is built only in the custom folder, from Id plus suffix. For a
                    // template with no such file, Exists is false and nothing is deleted, but the
                    // refresh below is still published.
                    string fullPath = Path.Combine(FileAndFolderConstants.LocalApplicationCustomTemplatePath, template.Id + FileAndFolderConstants.TemplateFileSuffix);
                    if (File.Exists(fullPath))
                    {
                        File.Delete(fullPath);
                    }

                    // This class does not call LoadTemplate here; other listeners reload in
                    // response to this event.
                    MessageEventBus.Instance.Publish(MessageTokens.RefreshTemplateListEvent, this, null);
                    // 埋点
                    MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                    {
                        Argument = new HCommandTracking
                        {
                            ModuleType = "模板中心",
                            EventOpera = "模板",
                            OperaType = "模板删除"
                        }
                    });
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 重命名模板指令
        /// </summary>
        /// <param name="obj"></param>
        private void TemplateRenameCommandExecute(object obj)
        {
            TemplateModel template = obj as TemplateModel;
            if (template != null)
            {
                // The callback gets the view model created for the dialog and configures it only
                // when it is a SaveTemplateViewModel.
                NavigationService.OpenWindow<DialogWindow>(new Uri("tortavio://SaveTemplateViewModel"), viewModel =>
                {
                    var saveTemplateViewModel = viewModel as SaveTemplateViewModel;
                    if (saveTemplateViewModel != null)
                    {
                        saveTemplateViewModel.Name = "重命名";
                        // The dialog opens with the current name already filled in.
                        saveTemplateViewModel.TemplateName = template.Name;
                        // Runs when the dialog confirms. It changes the same TemplateModel
                        // instance that came in as the command parameter, so bound items show the
                        // new name.
                        saveTemplateViewModel.ConfirmComplated = args =>
                        {
                            template.Name = args.Name;
                            // 修改重命名
                            SaveToTemplate(template, FileAndFolderConstants.LocalApplicationCustomTemplatePath);
                            // 埋点
                            MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs()
                            {
                                Argument = new HCommandTracking
                                {
                                    ModuleType = "模板中心",
                                    EventOpera = "模板",
                                    OperaType = "模板重命名"
                                }
                            });
                        };
                    }
                });
            }
        }

        /// <summary>
        /// 将模板保存成模板文件
        /// </summary>
        /// <param name="template"></param>
        public void SaveToTemplate(TemplateModel template, string Dir)
        {
            try
            {
                // Creating the folder first lets the first save succeed on a machine where it does
                // not exist yet.
                if (!Directory.Exists(Dir))
                {
                    Directory.CreateDirectory(Dir);
                }
                string fullPath = Path.Combine(Dir, template.Id + FileAndFolderConstants.TemplateFileSuffix);
                // Serializes, then encrypts: the reverse of the loader's decrypt-then-deserialize,
                // so saved files can be read back.
                string json = DESCode.EncryptDES(JsonConvert.SerializeObject(template));
                // WriteAllText replaces any existing file at the path.
                File.WriteAllText(fullPath, json);
                // Refresh is published only after the write succeeds; a failure jumps to the catch
                // instead.
                MessageEventBus.Instance.Publish(MessageTokens.RefreshTemplateListEvent, this, null);
            }
            catch (Exception ex)
            {
                // Shows the error with the "save template failed" caption. No refresh is
                // published.
                ExceptionHelper.Show(ex, "保存模板失败");
            }
        }


        #endregion


    }
}
