/*
 * Sets up an ExtractExcelFileName rule. MinMatch and ContentRule come from the 话单清单模板 default map,
 * and the column is "提取号码".
 */
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Import.View;

namespace RelationshipDepict.Import
{
    public class NoNumberMobileFlowExcelRule : ExtractExcelFileName
    {
        public override string AccountColName => "提取号码";

        public NoNumberMobileFlowExcelRule()
        {
            MapTemplate template = ImportHelper.GetDefaultMap(TemplateTypes.话单清单模板);

            MinMatch = template.MinMatch;
            // Unanchored, so any run of 7 to 11 digits anywhere in the name matches.
            FileNameRule = "\\d{7,11}";
            ContentRule = template.ContentRule;
        }
    }
}
