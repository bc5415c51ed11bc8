/*
 * Configures the text file-name rule from its template type's default map, with the file-name
 * pattern taken from BankCardRule; ContentRule is set last, and its setter splits the rules.
 */
using RelationshipDepict.Import.View;
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Dto;

namespace RelationshipDepict.Import
{
    public class NoAccountFlowTextRule : ExtractTextFileName
    {
        public override string AccountColName
        {
            get;
        } = "提取账号";

        public NoAccountFlowTextRule() {
            var dataTemplateDto = ImportHelper.GetDefaultMap(TemplateTypes.银行流水模板);
            MinMatch = dataTemplateDto.MinMatch;
            FileNameRule = new FundSettingsViewModel().BankCardRule;
            ContentRule = dataTemplateDto.ContentRule;
        }
    }

}
