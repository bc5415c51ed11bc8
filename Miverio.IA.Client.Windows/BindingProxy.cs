/*
 * Holds any object in the Data dependency property of a Freezable, so XAML can reach a value
 * through a resource from places outside the normal data-context chain.
 */
using System.Windows;

namespace Miverio.IA.Client.Windows
{
    /// <summary>
    /// 绑定代理类，用于非DependencyObject的对象绑定（如DataGrid.Columns）
    /// </summary>
    public class BindingProxy : Freezable
    {
        /// <summary>
        /// Freezable requires this override so that cloning and freezing can create instances of
        /// the derived type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));
    }
}
