using System;

namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// 外部程序注册attribute
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterOutAppModelUrlAttribute : Attribute
    {
        private string _relativeUrl;
        public RegisterOutAppModelUrlAttribute(string relativeUrl = null)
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
                // Null, empty or whitespace URLs come back as empty, which makes registration fall
                // back to the class name.
                if (string.IsNullOrWhiteSpace(this._relativeUrl))
                    return string.Empty;
                else
                    return string.Format("{0}", this._relativeUrl);
            }
        }
    }
}
