/*
 * Overridable user prompts for navigation, shown through MessageBox, plus an in-memory registry of
 * issued tokens. CreateToken stores a new Guid with an optional object and returns it as text.
 * ContainerToken accepts a string only if it parses as an issued Guid. Nothing in this class
 * removes a token.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// 导航行为
    /// </summary>
    public class NavigationBehavior
    {
        /// <summary>
        /// 用于跳转的行为提示
        /// </summary>
        /// <param name="msg">LogService信息</param>
        public virtual void Alert(string msg)
        {
            System.Windows.MessageBox.Show(msg);
        }

        /// <summary>
        /// 用于跳转的确认提示
        /// </summary>
        /// <param name="title">掩饰Caption</param>
        /// <param name="msg">LogService信息</param>
        /// <returns>bool值</returns>
        public virtual bool Confirm(string title, string msg)
        {
            var result = System.Windows.MessageBox.Show(msg, title, MessageBoxButton.OKCancel);
            // Any result other than OK gives false.
            return result == MessageBoxResult.OK;
        }

        Dictionary<Guid, object> Tokens = new Dictionary<Guid, object>();

        /// <summary>
        /// 生成令牌
        /// </summary>
        internal string CreateToken(object obj = null)
        {
            Guid guid = Guid.NewGuid();
            this.Tokens.Add(guid, obj);
            return guid.ToString();
        }

        /// <summary>
        /// 判断令牌是否合法
        /// </summary>
        internal bool ContainerToken(string token)
        {
            Guid guid;
            // Guid.TryParse accepts the standard formats, so an upper-case or braced form of an
            // issued token also passes.
            return Guid.TryParse(token, out guid)
                && this.Tokens.ContainsKey(guid);
        }
    }
}
