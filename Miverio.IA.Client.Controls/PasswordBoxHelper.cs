/*
 * Lets a PasswordBox's password be bound through the attached Password property, with
 * PasswordLength kept in step. Setting Attach to true subscribes to the box's PasswordChanged
 * event, which copies typed text into the attached property. A value coming from the binding is
 * pushed into the box by OnPasswordPropertyChanged. IsUpdating marks a copy in progress, so the
 * two handlers do not feed each other in a loop.
 */
using System.Windows;
using System.Windows.Controls;

namespace Miverio.IA.Client.Controls
{
    public class PasswordBoxHelper
    {
        // 附加属性绑定密码
        public static readonly DependencyProperty PasswordProperty =
        DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordBoxHelper),
            new FrameworkPropertyMetadata(string.Empty, OnPasswordPropertyChanged));

        // 附加属性绑定密码长度
        public static readonly DependencyProperty PasswordLengthProperty =
        DependencyProperty.RegisterAttached("PasswordLength", typeof(int), typeof(PasswordBoxHelper),
            new UIPropertyMetadata(0));

        //附加属性是否生效
        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach", typeof(bool), typeof(PasswordBoxHelper),
                new PropertyMetadata(false, Attach));

        //附加属性是否正在更新，用来防止死循环
        public static readonly DependencyProperty IsUpdatingProperty =
            DependencyProperty.RegisterAttached("IsUpdating", typeof(bool), typeof(PasswordBoxHelper));

        public static string GetPassword(DependencyObject obj)
        {
            return (string)obj.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject obj, string value)
        {
            obj.SetValue(PasswordProperty, value);
        }

        public static int GetPasswordLength(DependencyObject obj)
        {
            return (int)obj.GetValue(PasswordLengthProperty);
        }

        public static void SetPasswordLength(DependencyObject obj, int value)
        {
            obj.SetValue(PasswordLengthProperty, value);
        }

        public static bool GetAttach(DependencyObject obj)
        {
            return (bool)obj.GetValue(AttachProperty);
        }

        public static void SetAttach(DependencyObject obj, bool value)
        {
            obj.SetValue(AttachProperty, value);
        }

        public static bool GetIsUpdating(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsUpdatingProperty);
        }

        public static void SetIsUpdating(DependencyObject obj, bool value)
        {
            obj.SetValue(IsUpdatingProperty, value);
        }

        private static void OnPasswordPropertyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;
            // Unsubscribing while Password is assigned keeps the box's own PasswordChanged from
            // firing back into the attached property.
            passwordBox.PasswordChanged -= PasswordChanged;
            // When the change came from PasswordChanged, the box already holds the text, so
            // writing it again is skipped.
            if (!GetIsUpdating(passwordBox))
            {
                passwordBox.Password = e.NewValue as string;
                // The length is read back from the box after the assignment, not taken from the
                // new value.
                SetPasswordLength(passwordBox, passwordBox.Password.Length);
            }
            // Re-subscribes every time, so after any push from the binding the box reports edits
            // even if Attach was never set.
            passwordBox.PasswordChanged += PasswordChanged;
        }

        //当触发了Attach属性时，执行的方法
        private static void Attach(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;
            if (passwordBox != null)
            {
                // Removing first keeps a single subscription when Attach is set to true more than
                // once, and setting it to false leaves none.
                passwordBox.PasswordChanged -= PasswordChanged;
            }
            if ((bool)e.NewValue)
            {
                passwordBox.PasswordChanged += PasswordChanged;
            }
        }

        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;
            // IsUpdating is true only around SetPassword, so OnPasswordPropertyChanged sees the
            // flag and leaves the box as typed.
            SetIsUpdating(passwordBox, true);
            SetPassword(passwordBox, passwordBox.Password);
            SetIsUpdating(passwordBox, false);
            // The length is updated after the flag is cleared; typing a fourth character, for
            // example, sets PasswordLength to 4.
            SetPasswordLength(passwordBox, passwordBox.Password.Length);
        }
    }
}
