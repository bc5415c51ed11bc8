using System;

namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// 事件token
    /// </summary>
    public class MessageToken
    {
        Guid _id;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="id">GUID类型id</param>
        public MessageToken(Guid id)
        {
            this._id = id; 
        }

        /// <summary>
        /// 返回Guid对象值
        /// </summary>
        public Guid Id
        {
            get { return _id; }
        }

        /// <summary>
        ///  重写是否相等方法
        /// </summary>
        /// <param name="obj">object对象</param>
        /// <returns>bool</returns>
        public override bool Equals(object obj)
        {
            var eventToken = obj as MessageToken;
            if(eventToken != null)
            {
                // Compares the string forms of the Guids, matching GetHashCode so equal ids hash
                // alike when used as dictionary keys.
                return this.Id.ToString() == eventToken.Id.ToString();
            }
            return false;
        }

        /// <summary>
        ///  重写GetHashCode方法
        /// </summary>
        /// <returns>int</returns>
        public override int GetHashCode()
        {
            return this.Id.ToString().GetHashCode();
        }
    }
}
