/*
 * Two enumerations with explicit integers: result codes 0 to 5 plus 通过 at 9, and analysis modes 0
 * to 4.
 */
using System.Xml.Serialization;
namespace RelationshipDepict
{
    /// <summary>
    /// 验证结果
    /// </summary>
    public enum VerifyResultEnum
    {
        未授权 = 0,
        已过期 = 1,
        机器码不符 = 2,
        虚拟机环境 = 3,
        系统时间有误 = 4,
        授权文件损坏=5,
        通过 = 9,
    }
    /// <summary>
    /// 汇总分析方式
    /// </summary>
    public enum SummaryIndicatorTypes
    {
        按银行卡分析 = 0,
        按微信账号分析 = 1,
        按支付宝账号分析 = 2,
        按对手户名分析 = 3,
        按对手账号分析 = 4
    }
}
