/*
 * Holds the relative endpoint paths used to call the backend services, grouped into regions for
 * user, product and sample-data calls. Each path has no leading slash, and its first segment names
 * the service module (privilege, Product or Common), followed by the api/services/app route. The
 * product module is written both as "Product" and as "product", and each string is used exactly as
 * written.
 */
namespace Miverio.IA.WebApiClient
{
    /// <summary>
    /// Every member is a const string, so the compiler copies each value into any assembly that
    /// uses it. If a path changes, every assembly that refers to it must be rebuilt to pick up the
    /// new value.
    /// </summary>
    public static class WebApiUrl
    {
        #region 用户/会员

        /// <summary>
        /// 通过登录token获取到当前登录用户信息(PC客户端)
        /// </summary>
        public const string GetUserInfoForPC = "privilege/api/services/app/Account/GetUserInfoForPC";

        /// <summary>
        /// 刷新token
        /// </summary>
        public const string RefreshLoginStatue = "privilege/api/services/app/Account/RefreshLoginStatue";

        /// <summary>
        /// 获取用户头像信息
        /// </summary>
        public const string GetUserPicInfo = "privilege/api/services/app/Account/GetUserPicInfo";
        #endregion

        #region 产品

        /// <summary>
        /// 获取激活码
        /// </summary>
        public const string GetActiveCode = "Product/api/services/app/Product/GetActiveCode";

        /// <summary>
        /// 更新设备最近登录时间
        /// </summary>
        public const string UpdateMachineLoginTime = "Product/api/services/app/Product/UpdateMachineLoginTime";

        /// <summary>
        /// 获取维度列表
        /// </summary>
        public const string GetProductDimensionList = "product/api/services/app/Product/GetProductDimensionList";

        /// <summary>
        /// 使用激活码换取维度
        /// </summary>
        public const string ActiveByExchangeCode = "product/api/services/app/Product/ActiveByExchangeCode";

        /// <summary>
        /// 登出
        /// </summary>
        public const string RemoveBindingMachine = "product/api/services/app/Machine/RemoveBindingMachine";

        /// <summary>
        /// 验证软件升级信息
        /// </summary>
        public const string GetCurrentVersion = "Product/api/services/app/Product/GetCurrentVersion";

        /// <summary>
        /// 记录客户端访问信息
        /// </summary>
        public const string RecordClientInfo = "Common/api/services/app/ClientStatistics/RecordClientInfo";

        #endregion

        #region 样例数据模块

        /// <summary>
        /// 获取样例数据可用数量
        /// </summary>
        public const string WPFDowanloadbaleQuantity = "Common/api/services/app/TemplateData/WPFDowanloadbaleQuantity";

        /// <summary>
        /// 样例数据查询、申请 
        /// </summary>
        public const string WPFDowanloadDataList = "Common/api/services/app/TemplateData/WPFDowanloadDataList";

        /// <summary>
        /// 获取申请进度
        /// </summary>
        public const string MySampleDataProgress = "Common/api/services/app/SampleData/MySampleDataProgress";

        /// <summary>
        /// 32回调结果
        /// </summary>
        public const string CallBackMySampleDataState = "Common/api/services/app/SampleData/CallBackMySampleDataState";

        /// <summary>
        /// 32需求提交后获取oss鉴权信息
        /// </summary>
        public const string QueryOSSInfo = "Common/api/services/app/SampleData/QueryOSSInfo";

        /// <summary>
        /// 模块提交32
        /// </summary>
        public const string SubmitMySampleData = "Common/api/services/app/SampleData/SubmitMySampleData";
        #endregion
    }
}
