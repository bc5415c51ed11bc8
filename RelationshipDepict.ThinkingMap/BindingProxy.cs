using System.Windows;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    ///  绑定代理(用于解决无DataContext的绑定问题)
    /// </summary>
    public class BindingProxy : Freezable
    {

        /// <summary>
        /// Freezable requires this override; the proxy can hold a DataContext even outside the
        /// visual tree.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        public object Data
        {
            get { return (object)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

    // Using a DependencyProperty as the backing store for Data.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty DataProperty =
        DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));

    }
}
