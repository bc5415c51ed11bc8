/*
 * Code-behind for a template gallery that reads template files from a system folder and a custom
 * folder, decrypts each with DESCode, deserializes it as JSON into a TemplateModel and publishes
 * the combined list through the TemplateList dependency property. The list loads when the control
 * is loaded and again whenever RefreshTemplateListEvent is published, a subscription held between
 * Loaded and Unloaded. Context-menu clicks and double clicks go to the TemplateCenterViewModel in
 * DataContext, and delete and rename are followed by a reload. The two list boxes clear each
 * other's selection.
 */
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
using Newtonsoft.Json;
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Dto;
using Miverio.IA.Client.Windows;
using RelationshipDepict.Import;
using TemplateModel = RelationshipDepict.Dto.TemplateModel;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// TemplateCenterView.xaml 的交互逻辑
    /// </summary>
    public partial class TemplateCenterView : UserControl
    {
        public TemplateCenterView()
        {
            InitializeComponent();
            this.Loaded += WidgetsView_Loaded;
            this.Unloaded += WidgetsView_Unloaded;
        }

        #region DP

        /// <summary>
        /// Bindable commands for the XAML; this code-behind forwards to the view model's commands
        /// instead of calling these.
        /// </summary>
        public static readonly DependencyProperty FlagIconCheckCommandProperty = DependencyProperty.Register("FlagIconCheckCommand", typeof(ICommand), typeof(TemplateCenterView), new PropertyMetadata(null));

        public ICommand FlagIconCheckCommand
        {
            get
            {
                return (ICommand)this.GetValue(FlagIconCheckCommandProperty);
            }
            set
            {
                this.SetValue(FlagIconCheckCommandProperty, value);
            }
        }


        public static readonly DependencyProperty TemplateApplyCommandProperty = DependencyProperty.Register("TemplateApplyCommand", typeof(ICommand), typeof(TemplateCenterView), new PropertyMetadata(null));

        public ICommand TemplateApplyCommand
        {
            get
            {
                return (ICommand)this.GetValue(TemplateApplyCommandProperty);
            }
            set
            {
                this.SetValue(TemplateApplyCommandProperty, value);
            }
        }

        public static readonly DependencyProperty TemplateDeleteCommandProperty = DependencyProperty.Register("TemplateDeleteCommand", typeof(ICommand), typeof(TemplateCenterView), new PropertyMetadata(null));

        public ICommand TemplateDeleteCommand
        {
            get
            {
                return (ICommand)this.GetValue(TemplateDeleteCommandProperty);
            }
            set
            {
                this.SetValue(TemplateDeleteCommandProperty, value);
            }
        }

        public static readonly DependencyProperty TemplateRenameCommandProperty = DependencyProperty.Register("TemplateRenameCommand", typeof(ICommand), typeof(TemplateCenterView), new PropertyMetadata(null));

        public ICommand TemplateRenameCommand
        {
            get
            {
                return (ICommand)this.GetValue(TemplateRenameCommandProperty);
            }
            set
            {
                this.SetValue(TemplateRenameCommandProperty, value);
            }
        }

        /// <summary>
        /// The default is an empty collection from the metadata; LoadTemplate replaces it with a
        /// new instance rather than editing it.
        /// </summary>
        public static readonly DependencyProperty TemplateListProperty = DependencyProperty.Register("TemplateList", typeof(ObservableCollection<TemplateModel>), typeof(TemplateCenterView), new PropertyMetadata(new ObservableCollection<TemplateModel>()));

        public ObservableCollection<TemplateModel> TemplateList
        {
            get
            {
                return (ObservableCollection<TemplateModel>)this.GetValue(TemplateListProperty);
            }
            set
            {
                this.SetValue(TemplateListProperty, value);
            }
        }
        #endregion

        private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            //重新触发外层滚动事件
            ListBox lb = sender as ListBox;
            if (lb != null)
            {
                // A new MouseWheel event raised on the list box bubbles to its ancestors, so
                // enclosing elements such as an outer scroll container receive the wheel delta.
                MouseWheelEventArgs eventArg =
            new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = MouseWheelEvent;
                eventArg.Source = sender;
                lb.RaiseEvent(eventArg);
            }

        }

        private void TemplateDelete_Click(object sender, RoutedEventArgs e)
        {
            var menu = sender as MenuItem;
            if (menu != null)
            {
                // The menu item's Tag carries the TemplateModel it acts on.
                var tempId = menu?.Tag as TemplateModel;
                if (tempId != null)
                {
                    var dataContext = this.DataContext as TemplateCenterViewModel;
                    if (dataContext != null)
                    {
                        dataContext.TemplateDeleteCommand.Execute(tempId);
                        // The reload follows the delete command; if it fails the error is ignored
                        // and the old list stays.
                        try
                        {
                            dataContext.LoadTemplate();
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }
        }

        private void TemplateRename_Click(object sender, RoutedEventArgs e)
        {
            var menu = sender as MenuItem;
            if (menu != null)
            {
                var tempId = menu?.Tag as TemplateModel;
                if (tempId != null)
                {
                    var dataContext = this.DataContext as TemplateCenterViewModel;
                    if (dataContext != null)
                    {
                        // Does nothing when the view model has no rename command, but the reload
                        // still runs.
                        dataContext.TemplateRenameCommand?.Execute(tempId);
                        dataContext.LoadTemplate();
                    }
                }
            }
        }

        private void WidgetsView_Loaded(object sender, RoutedEventArgs e)
        {
            LoadTemplate();
            // Subscribes after the first load; Unloaded removes it, so a control that is loaded
            // again subscribes again.
            MessageEventBus.Instance.Subscribe(MessageTokens.RefreshTemplateListEvent, RefreshTemplateList);
        }

        private void WidgetsView_Unloaded(object sender, RoutedEventArgs e)
        {
            MessageEventBus.Instance.UnSubscribe(MessageTokens.RefreshTemplateListEvent, RefreshTemplateList);
        }

        private void RefreshTemplateList(object sender, MessageEventArgs args)
        {
            LoadTemplate();
        }

        /// <summary>
        /// System templates come first, then custom ones, each block sorted within its own folder.
        /// Any exception leaves TemplateList unchanged. The assignment goes through the application
        /// dispatcher so the dependency property is set on the UI thread.
        /// </summary>
        public void LoadTemplate()
        {
            List<TemplateModel> templates = new List<TemplateModel>();
            try
            {
                templates.AddRange(LoadTemplate(FileAndFolderConstants.LocalApplicationSystemTemplatePath, true));
                templates.AddRange(LoadTemplate(FileAndFolderConstants.LocalApplicationCustomTemplatePath, false));
                Application.Current.Dispatcher.Invoke(() =>
                {
                    TemplateList = new ObservableCollection<TemplateModel>(templates);
                });

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Returns an empty list when the folder does not exist. Only files with the template
        /// suffix are read; a file that cannot be read, decrypted or parsed is skipped, and a
        /// template whose IsSystem flag differs from the folder's is dropped, so a custom template
        /// found in the system folder is not shown. Results are ordered newest CreateTime first.
        /// </summary>
        private List<TemplateModel> LoadTemplate(string Dic, bool IsSystem)
        {
            List<TemplateModel> templates = new List<TemplateModel>();
            DirectoryInfo directories = new DirectoryInfo(Dic);
            if (directories.Exists)
            {
                var thinkFiles = directories.GetFiles("*" + FileAndFolderConstants.TemplateFileSuffix);
                foreach (var file in thinkFiles)
                {
                    try
                    {
                        var model = JsonConvert.DeserializeObject<TemplateModel>(Miverio.IA.Infrastructure.Core.Security.DESCode.DecryptDES(File.ReadAllText(file.FullName)));
                        if (model.IsSystem == IsSystem)
                        {
                            templates.Add(model);
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
                templates = templates.OrderByDescending(x => x.CreateTime).ToList();
            }
            return templates;
        }

        /// <summary>
        /// Pressing in one list clears the other's selection, keeping at most one template selected
        /// across both lists.
        /// </summary>
        private void lboTemplate_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            lboCustomerTemplate.SelectedItem = null;
        }
        private void lboCustomerTemplate_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            lboTemplate.SelectedItem = null;
        }

        /// <summary>
        /// Only left-button double clicks confirm; the selected item, possibly null, goes to
        /// ConfirmCommand when that command is set.
        /// </summary>
        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var dataContext = this.DataContext as TemplateCenterViewModel;
            if (dataContext != null)
            {
                var listBox = sender as ListBox;
                if (listBox != null && e.ChangedButton == MouseButton.Left)
                {
                    var selectedItem = listBox.SelectedItem;
                    dataContext.ConfirmCommand?.Execute(selectedItem);
                }
            }
        }
    }
}
