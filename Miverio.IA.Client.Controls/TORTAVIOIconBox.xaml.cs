/*
 * A user control that lists icons keyed by arbitrary objects and lets the user pick one. It
 * reports the pick through the IconChanged callback and then clears its drop-down flag. It sets
 * itself as its own DataContext, so its XAML binds directly to IsOpenDownList, IocnList and
 * ActiveIcon.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;

namespace Miverio.IA.Client.Controls
{
    /// <summary>
    /// TortavioIconBox.xaml 的交互逻辑
    /// </summary>
    public partial class TortavioIconBox : UserControl
    {
        /// <summary>
        /// A public delegate field, not an event: assigning it replaces any earlier handler. It
        /// receives the first newly selected pair.
        /// </summary>
        public Action<KeyValuePair<object, ImageSource>> IconChanged;

        public static readonly DependencyProperty IsOpenDownListProperty =
            DependencyProperty.Register("IsOpenDownList", typeof(bool), typeof(TortavioIconBox), new PropertyMetadata(false));

        public bool IsOpenDownList
        {
           get { return (bool)GetValue(IsOpenDownListProperty); }
            set { SetValue(IsOpenDownListProperty, value); }
        }

        /// <summary>
        /// 图标列表
        /// </summary>
        public static readonly DependencyProperty IocnListProperty =
            DependencyProperty.Register(
                "IocnList", typeof(Dictionary<object, ImageSource>),
                typeof(TortavioIconBox),
                new PropertyMetadata(null));

        public Dictionary<object, ImageSource> IocnList
        {
            get { return (Dictionary<object, ImageSource>)GetValue(IocnListProperty); }
            set { SetValue(IocnListProperty, value); }
        }

        /// <summary>
        /// 激活的Icon值
        /// </summary>
        public static readonly DependencyProperty ActiveIconProperty = DependencyProperty.Register(
                "ActiveIcon", typeof(KeyValuePair<object, ImageSource>),
                typeof(TortavioIconBox),
                new PropertyMetadata(default(KeyValuePair<object, ImageSource>)));

        public KeyValuePair<object, ImageSource> ActiveIcon
        {
            get { return (KeyValuePair<object, ImageSource>)GetValue(ActiveIconProperty); }
            set
            {
                SetValue(ActiveIconProperty, value);

            }
        }

        public TortavioIconBox()
        {
            InitializeComponent();

            // Each instance gets its own empty dictionary, because the registered default is null.
            IocnList = new Dictionary<object, ImageSource>();

            // Because of this, any binding a parent places on this control's properties resolves
            // against the control itself unless it names a source.
            DataContext = this;
        }

        /// <summary>
        /// The selector's items must be KeyValuePair&lt;object, ImageSource&gt;, or Cast throws.
        /// When no item was added, for example when the selection is cleared, FirstOrDefault passes
        /// a pair whose key and image are both null.
        /// </summary>
        private void Icon_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IconChanged!=null)
            {
                var data = e.AddedItems.Cast<KeyValuePair<object, ImageSource>>().FirstOrDefault();
                IconChanged(data);
            }

            // Closes the list after every selection change, whether or not a handler is set.
            IsOpenDownList = false;
        }
    }
}
