using System;
using System.Collections.Generic;

namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// 存储登录用户的相关信息
    /// </summary>
    [Serializable]
    public class AppUserInfo
    {
        /// <summary>
        /// 用户ID(唯一标识)
        /// </summary>
        public string UserID { get; set; }

        /// <summary>
        /// 用户姓名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 用户账号
        /// </summary>
        public string UserAccount { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 身份验证标示
        /// </summary>
        public string AccessToken { get;set; }

        /// <summary>
        /// token刷新标示
        /// </summary>
        public string RefreshToken { get; set; }

        /// <summary>
        /// token过期时间
        /// </summary>
        public DateTime? AccessTokenExpiration { get; set;}

        /// <summary>
        /// 头像路径
        /// </summary>
        public string Photo { get; set; }

        /// <summary>
        /// 头像刷新标记
        /// </summary>
        public string PhotoTag { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        public string Phone { get; set; } = "";

        /// <summary>
        /// 额外的状态数据
        /// </summary>
        public Dictionary<string, object> Data = new Dictionary<string, object>();
    }
}
