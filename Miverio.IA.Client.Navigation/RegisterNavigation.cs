/*
 * Scans an assembly and turns class attributes into registrations. A RegisterViewModelUrlAttribute
 * class gets an implicit DataTemplate mapping it to its view in Application.Current.Resources,
 * plus entries in NavigationService's type maps. A RegisterOutAppModelUrlAttribute class becomes
 * an external-program entry. A second pass runs after the first loop, so views with
 * RedirectViewAttribute replace templates added there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// 界面注册类
    /// </summary>
    public class RegisterNavigation
    {
        /// <summary>
        /// 必须调用方法（界面/外部程序注册）
        /// </summary>
        /// <param name="ass">界面所在程序集</param>
        public static void RegisterPage(Assembly ass)
        {
            // GetTypes throws ReflectionTypeLoadException if any type in the assembly cannot be
            // loaded.
            foreach (var t in ass.GetTypes())
            {
                var attributes = t.GetCustomAttributes(typeof(RegisterViewModelUrlAttribute), false);
                if (attributes.Length > 0)
                {
                    RegisterViewModelUrlAttribute atti = attributes[0] as RegisterViewModelUrlAttribute;
                    if (atti.ViewType != null)
                    {
                        Type viewtype = atti.ViewType;
                        var dt = new DataTemplate { DataType = t };
                        var ff = new FrameworkElementFactory(viewtype);
                        dt.VisualTree = ff;
                        // Adding an existing key throws, so registering the same assembly twice
                        // fails at the first view-model with a view.
                        Application.Current.Resources.Add(dt.DataTemplateKey, dt);
                    }

                    // Without a RelativeUrl the class name is the key, so class OrderViewModel
                    // navigates as "orderviewmodel".
                    if (!string.IsNullOrEmpty(atti.RelativeUrl))
                    {
                        if (atti.IsStatic)
                        {
                            // Static registration stores the view type and happens alongside the
                            // normal model registration, not instead of it.
                            NavigationService.RegisterStaticModel(atti.RelativeUrl, atti.ViewType);
                        }
                        NavigationService.RegisterModel(atti.RelativeUrl, t);
                    }
                    else
                    {
                        if (atti.IsStatic)
                        {
                            NavigationService.RegisterStaticModel(t.Name, atti.ViewType);
                        }
                        NavigationService.RegisterModel(t.Name, t);
                    }

                    #region OutApp.外部程序
                }
                attributes = t.GetCustomAttributes(typeof(RegisterOutAppModelUrlAttribute), false);
                if (attributes.Length > 0)
                {
                    RegisterOutAppModelUrlAttribute atti = attributes[0] as RegisterOutAppModelUrlAttribute;
                    if (!string.IsNullOrEmpty(atti.RelativeUrl))
                    {
                        NavigationService.RegisterOutAppModel(atti.RelativeUrl, t);
                    }
                    else
                    {
                        NavigationService.RegisterOutAppModel(t.Name, t);
                    }
                    #endregion
                }
            }
            // Remove then Add replaces any template the first loop made for that view-model, and
            // Remove does nothing when none exists.
            var datas = ass.GetTypes().Where(T => T.GetCustomAttributes(typeof(RedirectViewAttribute), false).Length > 0);
            foreach (Type t in datas)
            {
                var attributes = t.GetCustomAttributes(typeof(RedirectViewAttribute), false);
                RedirectViewAttribute atti = attributes[0] as RedirectViewAttribute;
                var dt = new DataTemplate { DataType = atti.ViewModelType };
                var ff = new FrameworkElementFactory(t);
                dt.VisualTree = ff;
                //重写关联关系。
                Application.Current.Resources.Remove(dt.DataTemplateKey);
                Application.Current.Resources.Add(dt.DataTemplateKey, dt);
            }
        }
    }
}
