/*
 * Backs the dialog for saving or renaming a template. The view binds the template name, preview
 * name, theme id, a HasPriview flag and the dialog height. Confirm packs these into a ConfirmArgs,
 * passes it to the ConfirmComplated callback and then closes the window. Cancel only closes it.
 * The caller must set ConfirmComplated before confirming, or the typed values are lost when the
 * window closes.
 */
using System;
using System.Windows.Input;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// 保存模板对话框返回的内容：模板名称、预览名称和主题Id。
    /// </summary>
    public class ConfirmArgs
    {
        public string Name { get; set; }

        public string PrivewName { get; set; }

        public string ThemeId { get; set; }
    }

    /// <summary>
    /// 保存（或重命名）模板对话框：确认时把填写的内容交给 ConfirmComplated 并关闭窗口。
    /// </summary>
    [RegisterViewModelUrl(typeof(SaveTemplateView))]
    public class SaveTemplateViewModel : HViewModelBase
    {
        public SaveTemplateViewModel()
        {
            ConfirmCommand = new HCommand(ConfirmCommandExecute);
            // Cancel never calls the callback. If Windowbase is null, nothing happens.
            CancelCommand = new HCommand(obj => Windowbase?.Close());
        }

        private string _templateName;
        /// <summary>
        /// 模板名称
        /// </summary>
        public string TemplateName
        {
            get { return _templateName; }
            set { _templateName = value; OnPropertyChanged("TemplateName"); }
        }

        private string _privewName;
        /// <summary>
        /// 预览名称
        /// </summary>
        public string PrivewName
        {
            get { return _privewName; }
            set { _privewName = value; OnPropertyChanged("PrivewName"); }
        }

        private string _themeId;
        /// <summary>
        /// 系统模板的主题Id
        /// </summary>
        public string ThemeId
        {
            get { return _themeId; }
            set { _themeId = value; OnPropertyChanged("ThemeId"); }
        }

        private bool _hasPriview;
        /// <summary>
        /// 是否填写预览名称和主题（系统模板）
        /// </summary>
        public bool HasPriview
        {
            get { return _hasPriview; }
            set { _hasPriview = value; OnPropertyChanged("HasPriview"); }
        }

        /// <summary>
        /// The dialog opens 240 units high unless the caller sets another height.
        /// </summary>
        private double _height = 240;
        /// <summary>
        /// 对话框高度
        /// </summary>
        public double Height
        {
            get { return _height; }
            set { _height = value; OnPropertyChanged("Height"); }
        }

        /// <summary>
        /// 确认后的回调
        /// </summary>
        public Action<ConfirmArgs> ConfirmComplated { get; set; }

        public ICommand ConfirmCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        private void ConfirmCommandExecute(object obj)
        {
            // An empty name is not accepted; the dialog stays open.
            if (string.IsNullOrWhiteSpace(TemplateName))
            {
                return;
            }
            // Only the name is trimmed, so "  Plan " becomes "Plan". PrivewName and ThemeId pass
            // as typed and may be null. The callback runs before the window closes.
            ConfirmComplated?.Invoke(new ConfirmArgs { Name = TemplateName.Trim(), PrivewName = PrivewName, ThemeId = ThemeId });
            Windowbase?.Close();
        }
    }
}
