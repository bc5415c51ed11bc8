/*
 * Values are implicit from 0 in declaration order, so reordering renumbers them.
 */
namespace RelationshipDepict.Import
{
    public enum SummaryIndicatorTypes
    {
        按银行卡分析,
        按微信账号分析,
        按支付宝账号分析,
        按对手户名分析,
        按对手账号分析
    }
}
