/*
 * Describes one role action attached to a partner: its display name, the owning ParnerModel and
 * the command that runs it. The name and parent raise change notifications for bound views.
 */
using Miverio.IA.Client.Common;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace RelationshipDepict.ThinkingMap.Model
{
    public class RoleFunction : ViewModelBase
    {
        private string functionName;
        /// <summary>
        /// 角色功能名称
        /// </summary>
        public string FunctionName
        {
            get => functionName;
            set
            {
                functionName = value;
                this.OnPropertyChanged("FunctionName");
            }
        }

        /// <summary>
        /// This field is public, so assigning it directly skips the Parent setter and raises no
        /// change notification.
        /// </summary>
        public ParnerModel parent;
        /// <summary>
        /// 父级
        /// </summary>
        public ParnerModel Parent
        {
            get => parent;
            set
            {
                parent = value;
                this.OnPropertyChanged("Parent");
            }
        }

        /// <summary>
        /// 角色功能执行命令
        /// </summary>
        public ICommand RoleFunctionCommandExecute { get; set; }
    }
}
