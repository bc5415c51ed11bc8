namespace Miverio.IA.Client.Windows
{
    /// <summary>
    /// Values are set explicitly, so reordering members does not change them.
    /// </summary>
    public enum EnumSyetemState
    {
        未登录 = 0,
        在线 = 1,
        离线 = 2,//连接中心服务无响应，离线状态（此时可以进行仿真等功能操作）
        注销 = 3//自己注销退出（此时相当于登录前的状态）
    }

    /// <summary>
    /// 用户状态变更后的状态执行（这里都已登录成功为前提假设）
    /// </summary>
    public enum UserStatueExecuteEnum
    {
        /// <summary>
        /// Other is first and so 0, the value of an unset field.
        /// </summary>
        Other,
        Login,//登录
        LoginOut,//（注销）用户退出登录
        LoginExpiration,//（注销），会话失效
        PhotoChange,//用户头像修改
        Bundle,//绑定用户
        UnBundle,//解绑用户
        NeedReLogin,
        ChangeUserInfo,//用户信息（头像、昵称）变更
        AccessTokenChanged,//访问令牌变更
        UserNameChanged,//用户名变更
        ProductChanged,//产品信息变更
        LimitsChanged,//权限变更
        LimitTypeChange,//权限类型变更
        VmValidity,//授权有效
        VmStop//授权失效
    }
}
