/*
 * A context submenu item that carries a permission key and an enabled flag. Each setter raises a
 * property-change notification so bound views update, and the item starts enabled.
 */
using RelationshipDepict.Diagram;

namespace Miverio.IA.Client.Auth.Control
{
    /// <summary>
    /// 带权限标记的子菜单项：AuthKey 取自 Const，IsEnabled 决定能否点击。
    /// </summary>
    public class AuthSubMenuItem : SubItemContextMenu
    {
        private string _authKey;
        public string AuthKey
        {
            get { return _authKey; }
            set
            {
                _authKey = value;
                OnPropertyChanged(() => AuthKey);
            }
        }

        private bool _isEnabled = true;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged(() => IsEnabled);
            }
        }
    }
}
