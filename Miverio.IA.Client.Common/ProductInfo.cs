using System;
using System.Collections.Generic;

namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// Licence and product state; an instance lives in SystemContext.Product.
    /// </summary>
    public class ProductInfo
    {
        /// <summary>
        /// 版本号
        /// </summary>
        public string Version { get; set; }
        /// <summary>
        /// 产品ID
        /// </summary>
        public string ProductId { get; set; } = "PRODUCT_ID_PLACEHOLDER";
        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProductName { get; set; } = "探踪";

        /// <summary>
        /// 已经安装的版本
        /// </summary>
        public System.Version InstalledVersion { get; set; } = typeof(ProductInfo).Assembly.GetName().Version;

        /// <summary>
        /// 是否已经安装
        /// </summary>
        public bool IsAlreadyInstalled { get; set; }

        /// <summary>
        /// 最后访问时间
        /// </summary>
        public DateTime LastTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 产品类别
        /// </summary>
        public string ProductType { get; set; } = "基础版";

        /// <summary>
        /// 授权所在的数据库
        /// </summary>
        public string DataLocation { get; set; }

        /// <summary>
        /// 授权来源
        /// </summary>
        public string GrantSource { get; set; }

        /// <summary>
        /// 本期唯一标识
        /// </summary>
        public string PeriodIdentification { get; set; } = Guid.NewGuid().ToString("N");

        /// <summary>
        /// 有效期
        /// </summary>
        public DateTime? ValidityTime { get; set; }

        /// <summary>
        /// 有效期距离现在的天数
        /// </summary>
        public int ValidityDate
        {
            get
            {
                // No expiry, or an expiry already past, gives 0.
                if (ValidityTime == null || ValidityTime < DateTime.Now)
                {
                    return 0;
                }
                DateTime now = DateTime.Now;
                // Counts from today's midnight and drops partial days: an expiry 2 days 18 hours
                // after midnight gives 2.
                return (ValidityTime - new DateTime(now.Year, now.Month, now.Day)).Value.Days;
            }
        }



        /// <summary>
        ///     授权版本类型
        /// </summary>
        public string VersionType { get; set; }

        /// <summary>
        /// 额外的状态数据
        /// </summary>
        public Dictionary<string, object> Data = new Dictionary<string, object>();
    }
}
