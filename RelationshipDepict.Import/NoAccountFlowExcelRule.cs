/*
 * Sets up an ExtractExcelFileName rule. MinMatch and ContentRule come from the 银行流水模板 default map,
 * FileNameRule from a new FundSettingsViewModel's BankCardRule, and the column is "提取账号".
 */
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Import.View;

namespace RelationshipDepict.Import
{
    public class NoAccountFlowExcelRule : ExtractExcelFileName
    {
        public override string AccountColName => "提取账号";

        public NoAccountFlowExcelRule()
        {
            MapTemplate template = ImportHelper.GetDefaultMap(TemplateTypes.银行流水模板);

            MinMatch = template.MinMatch;
            FileNameRule = new FundSettingsViewModel().BankCardRule;
            ContentRule = template.ContentRule;
        }
    }
}
