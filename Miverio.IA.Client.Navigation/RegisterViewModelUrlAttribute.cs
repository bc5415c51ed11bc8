/*
 * Attributes read by RegisterNavigation.RegisterPage. RegisterViewModelUrlAttribute ties a
 * view-model to its view, its navigation name and its static flag. RedirectViewAttribute, placed
 * on a view, swaps that view in for an already registered view-model.
 */
using System;

namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// 界面注册Attribute
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterViewModelUrlAttribute : Attribute
    {
        public const string DynamicScheme = "dynamicmodel.view";
        public const string StaticScheme = "stationarymodel.view";


        private string _relativeUrl;
        private Type _ViewType;
        private bool _isStatic;
        /// <summary>
        /// Every argument is optional. With isStatic set but no view, the static map holds null,
        /// yet GetModelHost still returns the stationary host.
        /// </summary>
        public RegisterViewModelUrlAttribute(Type view = null, string relativeUrl = null, bool isStatic=false)
        {
            if (view != null)
            {
                _ViewType = view;
            }
            if (relativeUrl != null)
            {
                _relativeUrl = relativeUrl;
            }
            _isStatic = isStatic;
        }

        public Type ViewType { get { return this._ViewType; } }

        public string RelativeUrl
        {
            get 
            {
                // Null, empty or whitespace all become "", which RegisterPage treats as an
                // instruction to use the class name.
                if (string.IsNullOrWhiteSpace(this._relativeUrl))
                    return string.Empty;
                else
                    return string.Format("{0}", this._relativeUrl);
            }
        }

        public bool IsStatic{
            get{ 
                return _isStatic;
            }
        }

    }

    /// <summary>
    /// 窗体注册attribute
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public class RegisterWindowAttribute : Attribute
    {
        private string _relativeUrl;
        public RegisterWindowAttribute(string relativeUrl = null)
        {
            if (relativeUrl != null)
            {
                _relativeUrl = relativeUrl;
            }
        }
        public string RelativeUrl
        {
            get
            {
                if (string.IsNullOrWhiteSpace(this._relativeUrl))
                    return string.Empty;
                else
                    return string.Format("{0}", this._relativeUrl);
            }
        }
    }
    /// <summary>
    /// 替换视图注册
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RedirectViewAttribute : Attribute
    {
        private Type _ViewModelType;
        /// <summary>
        /// The named view-model becomes the DataType of the replacement template.
        /// </summary>
        public RedirectViewAttribute(Type viewModel = null)
        {
            if (viewModel != null)
            {
                _ViewModelType = viewModel;
            }
        }

        public Type ViewModelType { get { return this._ViewModelType; } }
    }

}
