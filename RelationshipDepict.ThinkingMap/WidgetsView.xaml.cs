/*
 * A user control that lists templates and passes template actions to commands supplied from
 * outside through dependency properties. When loaded, it reads system and custom template files
 * from disk into TemplateList and subscribes to RefreshTemplateListEvent, so each publication of
 * that event reloads the list; unloading drops the subscription. Context-menu clicks take the
 * TemplateModel from the menu item's Tag and run the bound delete or rename command with it. A
 * wheel handler re-raises wheel input on the list box.
 */
using RelationshipDepict.ThinkingMap.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Miverio.IA.Client.Common;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Infrastructure.Core.Security;
using Microsoft.Win32;
using Newtonsoft.Json;
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Dto;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Import;
using TemplateModel = RelationshipDepict.Dto.TemplateModel;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// Widgets.xaml 的交互逻辑
    /// </summary>
    public partial class WidgetsView : UserControl
    {

        public WidgetsView()
        {
            InitializeComponent();
            // Because the subscription follows Loaded and Unloaded, it is active only while the
            // control is in a visual tree.
            Loaded += WidgetsView_Loaded;
            Unloaded += WidgetsView_Unloaded;
        }

        private void WidgetsView_Loaded(object sender, RoutedEventArgs e)
        {
            // 重载模板
            LoadTemplate();
            // Loads first and subscribes after, so the list is filled before any refresh can
            // arrive.
            MessageEventBus.Instance.Subscribe(MessageTokens.RefreshTemplateListEvent, RefreshTemplateList);
        }
        private void WidgetsView_Unloaded(object sender, RoutedEventArgs e)
        {
            MessageEventBus.Instance.UnSubscribe(MessageTokens.RefreshTemplateListEvent, RefreshTemplateList);
        }
        /// <summary>
        /// Matches the bus handler signature. The sender and args are ignored, and every refresh
        /// reloads everything from disk.
        /// </summary>
        private void RefreshTemplateList(object sender, MessageEventArgs args)
        {
            LoadTemplate();
        }

        #region 控件部件

        #region 微件资源部件

        #region 微件资源部件属性访问器
        /// <summary>
        /// Defaults to null, so this command does nothing useful until a caller binds one.
        /// </summary>
        public static readonly DependencyProperty FlagIconCheckCommandProperty = DependencyProperty.Register(
         "FlagIconCheckCommand", typeof(ICommand), typeof(WidgetsView), new PropertyMetadata(null));

        /// <summary>
        /// 标签图标选择指令
        /// </summary>
        public ICommand FlagIconCheckCommand
        {
            get { return (ICommand)GetValue(FlagIconCheckCommandProperty); }
            set { SetValue(FlagIconCheckCommandProperty, value); }
        }
        #endregion

        #endregion

        #region 模板中心
        // 模板应用指令
        public static readonly DependencyProperty TemplateApplyCommandProperty = DependencyProperty.Register(
         "TemplateApplyCommand", typeof(ICommand), typeof(WidgetsView), new PropertyMetadata(null));
        /// <summary>
        /// Only stores the command for the markup. Nothing in this class executes it.
        /// </summary>
        public ICommand TemplateApplyCommand
        {
            get { return (ICommand)GetValue(TemplateApplyCommandProperty); }
            set { SetValue(TemplateApplyCommandProperty, value); }
        }
        // 删除模板指令
        public static readonly DependencyProperty TemplateDeleteCommandProperty = DependencyProperty.Register(
         "TemplateDeleteCommand", typeof(ICommand), typeof(WidgetsView), new PropertyMetadata(null));
        public ICommand TemplateDeleteCommand
        {
            get { return (ICommand)GetValue(TemplateDeleteCommandProperty); }
            set { SetValue(TemplateDeleteCommandProperty, value); }
        }
        // 重命名模板指令
        public static readonly DependencyProperty TemplateRenameCommandProperty = DependencyProperty.Register(
         "TemplateRenameCommand", typeof(ICommand), typeof(WidgetsView), new PropertyMetadata(null));
        public ICommand TemplateRenameCommand
        {
            get { return (ICommand)GetValue(TemplateRenameCommandProperty); }
            set { SetValue(TemplateRenameCommandProperty, value); }
        }
        // 模板集合
        public static readonly DependencyProperty TemplateListProperty = DependencyProperty.Register(
     "TemplateList", typeof(ObservableCollection<TemplateModel>), typeof(WidgetsView), new PropertyMetadata(new ObservableCollection<TemplateModel>()));
        /// <summary>
        /// Until LoadTemplate assigns a new collection, the value is the metadata default: one
        /// collection instance shared by every WidgetsView.
        /// </summary>
        public ObservableCollection<TemplateModel> TemplateList
        {
            get { return (ObservableCollection<TemplateModel>)GetValue(TemplateListProperty); }
            set { SetValue(TemplateListProperty, value); }
        }

        /// <summary>
        /// 加载模板
        /// </summary>
        public void LoadTemplate()
        {
            // Builds a single combined list: system templates first, then custom ones, each group
            // newest first.
            List<TemplateModel> allList = new List<TemplateModel>();
            try
            {
                allList.AddRange(LoadTemplate(FileAndFolderConstants.LocalApplicationSystemTemplatePath, true));
                allList.AddRange(LoadTemplate(FileAndFolderConstants.LocalApplicationCustomTemplatePath, false));
                // Runs the assignment synchronously on the UI thread. If an exception occurs, the
                // catch leaves the previous TemplateList in place.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    TemplateList = new System.Collections.ObjectModel.ObservableCollection<TemplateModel>(allList);
                });
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Reads each "*" plus TemplateFileSuffix file, decrypts it, deserializes it and keeps
        /// models whose IsSystem matches the flag. A missing folder gives an empty list.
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
                        // A file that fails to decrypt or parse, or that yields a null model,
                        // throws here and is skipped.
                        TemplateModel model = JsonConvert.DeserializeObject<TemplateModel>(DESCode.DecryptDES(File.ReadAllText(item.FullName)));
                        if (model.IsSystem == IsSystem)
                        {
                            list.Add(model);
                        }
                    }
                    catch (Exception ex)
                    { }
                }
                // A stable sort, so templates with equal CreateTime keep their file order.
                list = list.OrderByDescending(x => x.CreateTime).ToList();
            }
            return list;
        }

        /// <summary>
        /// 删除模板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TemplateDelete_Click(object sender, RoutedEventArgs e)
        {
            // Acts only when the sender is a MenuItem whose Tag holds a TemplateModel; anything
            // else is ignored.
            if (sender is MenuItem m)
            {
                if (m?.Tag is TemplateModel t)
                {
                    // TemplateDeleteCommand must be bound, because with its default null this call
                    // throws.
                    TemplateDeleteCommand.Execute(t);
                }
            }
        }

        /// <summary>
        /// 模板重命名
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TemplateRename_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem m)
            {
                if (m?.Tag is TemplateModel t)
                {
                    // TemplateRenameCommand must be bound for the same reason.
                    TemplateRenameCommand.Execute(t);
                }
            }
        }

        /// <summary>
        /// Copies the device, timestamp and delta into a new MouseWheel event and raises it on
        /// lboTemplate, with the sender as source. The original preview event is not marked
        /// handled.
        /// </summary>
        private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var eventArg =
                new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventArg.RoutedEvent = MouseWheelEvent;
            eventArg.Source = sender;
            lboTemplate.RaiseEvent(eventArg);
        }
        #endregion


        #endregion
    }
}
