/*
 * Configures the text file-name rule from its template type's default map; the first run of 7 to
 * 11 digits in the file name becomes the value of the added number column.
 */
using RelationshipDepict.Import.View;
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Dto;

namespace RelationshipDepict.Import
{
    public class NoNumberMobileFlowTextRule: ExtractTextFileName
    {
        public override string AccountColName
        {
            get; 
        } = "提取号码";

        public NoNumberMobileFlowTextRule()
        {
            MapTemplate dataTemplateDto = ImportHelper.GetDefaultMap(TemplateTypes.话单清单模板);
            MinMatch = dataTemplateDto.MinMatch;
            FileNameRule = @"\d{7,11}";
            ContentRule = dataTemplateDto.ContentRule;
        }
    }
}
