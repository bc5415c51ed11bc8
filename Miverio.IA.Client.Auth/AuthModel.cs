namespace Miverio.IA.Client.Auth
{
    /// <summary>
    /// One permission entry: which element property to set and the value to give it. Message is not
    /// read by Auth.
    /// </summary>
    public class AuthModel
    {
        /// <summary>
        /// 绑定项目属性
        /// </summary>
        public string TargetProperty { get; set; }

        /// <summary>
        /// 绑定值
        /// </summary>
        public object PropertyValue { get; set; }

        /// <summary>
        /// 权限描述
        /// </summary>

        public string Message { get; set; }
    }
}
