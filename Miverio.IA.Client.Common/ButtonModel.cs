/*
 * Describes a button for WPF binding: its text, its visibility and the command it runs. Each
 * setter uses Telerik's ViewModelBase to raise PropertyChanged, but only when the new value
 * differs from the stored one.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// Button公共模板
    /// Text显示文字
    /// Visibility 是否显示
    /// Command 触发事件
    /// </summary>
    public class ButtonModel : ViewModelBase
    {
        private string _text = string.Empty;
        /// <summary>
        /// 显示文字
        /// </summary>
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                // Skipping equal values means that re-assigning the same text does not refresh
                // bindings.
                if (value != _text)
                {
                    _text = value;
                    // The expression overload takes the property name from the lambda, so the name
                    // stays correct if the property is renamed.
                    OnPropertyChanged(() => Text);
                }
            }
        }
        /// <summary>
        /// Defaults to Visibility.Visible, because that is the enum's zero value.
        /// </summary>
        private Visibility _visibility;
        /// <summary>
        /// 是否显示
        /// </summary>
        public Visibility Visibility
        {
            get
            {
                return _visibility;
            }
            set
            {
                if (value != _visibility)
                {
                    _visibility = value;
                    OnPropertyChanged(() => Visibility);
                }
            }
        }
        private ICommand _command;
        /// <summary>
        /// 命令
        /// </summary>
        public ICommand Command
        {
            get
            {
                return _command;
            }
            set
            {
                // Commands are compared by reference, so assigning an equal but distinct command
                // instance still raises a notification.
                if (value != _command)
                {
                    _command = value;
                    OnPropertyChanged(() => Command);
                }
            }
        }
    }
}
