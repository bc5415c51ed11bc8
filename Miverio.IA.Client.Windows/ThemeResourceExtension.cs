/*
 * Resolves a resource once, when the XAML is evaluated: first ResourceKey through
 * Application.Current.TryFindResource, then, if that gives null, DefaultValueKey looked up from
 * the target element. The value is returned directly rather than as a binding, so resources
 * changed later do not reach the target property.
 */
using System.Windows;
using System.Windows.Markup;
using System;
using System.Diagnostics;

namespace Miverio.IA.Client.Windows
{
    /// <summary>
    /// 用于引用主题资源，帮助实现程序内换肤。
    /// 默认会从当前的Application.Current.Resources中寻找资源，也可指定寻找某个FrameworkElement的
    /// </summary>
    [MarkupExtensionReturnType(typeof(object))]
    [Localizability(LocalizationCategory.NeverLocalize)]
    public class ThemeResourceExtension : MarkupExtension
    {
        public ThemeResourceExtension(object resourceKey)
        {
            ResourceKey = resourceKey;
        }

        public ThemeResourceExtension(object resourceKey, object defaultValuekey = null)
        {
            ResourceKey = resourceKey;
            DefaultValueKey = defaultValuekey;
        }

        [ConstructorArgument("resourceKey")]
        public object ResourceKey { get; set; }

        [ConstructorArgument("DefaultValueKey")]
        public object DefaultValueKey { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            IProvideValueTarget target = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;

            var resource = Application.Current.TryFindResource(ResourceKey);
            sw.Stop();
            sw.Restart();
            if (resource == null)
            {
                if (DefaultValueKey == null) return null;
                // The fallback needs a FrameworkElement target; for any other target GetResource
                // returns null.
                resource = GetResource(DefaultValueKey, target.TargetObject as FrameworkElement);
                sw.Stop();
                return resource;
            }

            sw.Stop();

            return resource;
        }

        private object GetResource(object key, FrameworkElement ui)
        {
            if (ui == null) return null;

            return ui.TryFindResource(key);
        }
    }
 
}
