/*
 * Turns each row of an uploaded person sheet into a PersonForThinkDataDto for the current task,
 * reading each cell by field name through the base handler's template lookups. Text labels for
 * state, gender and person type are mapped to stored codes, and every entity gets the same follow
 * flags. Rows with neither a name nor a nickname are dropped. A row that throws is logged into the
 * caller's StringBuilder, and the loop moves on to the next row.
 */
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Import.View;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace RelationshipDepict.Import.ImportHandlers
{
    public class PersonForThinkImportHandler : BaseImportHandler
    {
        public override TemplateTypes Template => TemplateTypes.PersonForThink;

        public override List<ImportBase> Convert(ImportFileViewModel file, string importNo, ref StringBuilder strLog)
        {
            // Rows are read from the header row index onward. TotalCount is set from the raw row
            // count before any filtering, so it can exceed the number of entities returned.
            DataTable dataTable = file.FileReader.GetDataTable(file.Sheet, file.HeaderIndex.RowIndex, 0, -1);
            file.TotalCount = dataTable.Rows.Count;
            AddNewColums(dataTable, file.Id);

            List<ImportBase> importPersons = new List<ImportBase>();
            foreach (DataRow row in dataTable.Rows)
            {
                try
                {
                    PersonForThinkDataDto entity = new PersonForThinkDataDto();
                    // Each row gets a fresh GUID, so importing the same sheet twice yields new ids
                    // rather than reusing earlier ones.
                    entity.Id = Guid.NewGuid().ToString();
                    entity.TaskId = TaskId;

                    entity.Name = GetCellStringValueByTemplate(file.Template, row, "Name");
                    entity.Address = GetCellStringValueByTemplate(file.Template, row, "Address");
                    entity.CarNO = GetCellStringValueByTemplate(file.Template, row, "CarNO");
                    entity.Duty = GetCellStringValueByTemplate(file.Template, row, "Duty");
                    entity.IDCard = GetCellStringValueByTemplate(file.Template, row, "IDCard");
                    entity.Nationality = GetCellStringValueByTemplate(file.Template, row, "Nationality");
                    entity.Nickname = GetCellStringValueByTemplate(file.Template, row, "Nickname");
                    entity.Passport = GetCellStringValueByTemplate(file.Template, row, "Passport");
                    entity.PersonType = GetCellStringValueByTemplate(file.Template, row, "PersonType");
                    entity.Position = GetCellStringValueByTemplate(file.Template, row, "Position");
                    entity.Remark = GetCellStringValueByTemplate(file.Template, row, "Remark");
                    entity.Extend1 = GetCellStringValueByTemplate(file.Template, row, "Extend1");
                    entity.Extend2 = GetCellStringValueByTemplate(file.Template, row, "Extend2");

                    // State and Gender are read into locals because the entity stores numeric
                    // codes. The switches below translate the text into those codes.
                    var state = GetCellStringValueByTemplate(file.Template, row, "State");
                    var gender = GetCellStringValueByTemplate(file.Template, row, "Gender");

                    // The Phone column is stored in Extend3. The Photo column is read through the
                    // picture helper into DisplayIconList instead of as text.
                    entity.Extend3 = GetCellStringValueByTemplate(file.Template, row, "Phone");
                    entity.DisplayIconList = GetCellPicValueByTemplate(file.Template, row, "Photo");

                    entity.ImportNo = importNo;

                    //置入默认特殊字段
                    entity.FollowTime = DateTime.Now;
                    entity.IsFollow = 1;
                    entity.Extend5 = "导入";

                    // The text 归案 gives State 1 and 在逃 gives 2. Any other text, or an empty cell,
                    // leaves State at 0.
                    if (!string.IsNullOrEmpty(state))
                    {
                        switch (state)
                        {
                            case "归案":
                                entity.State = 1;
                                break;

                            case "在逃":
                                entity.State = 2;
                                break;

                            default:
                                entity.State = 0;
                                break;
                        }
                    }
                    else
                    {
                        entity.State = 0;
                    }
                    // The text 女 gives Gender 1 and 男 gives 2. Blank or unrecognised text gives 0.
                    if (!string.IsNullOrEmpty(gender))
                    {
                        switch (gender)
                        {
                            case "女":
                                entity.Gender = 1;
                                break;

                            case "男":
                                entity.Gender = 2;
                                break;

                            default:
                                entity.Gender = 0;
                                break;
                        }
                    }
                    else
                    {
                        entity.Gender = 0;
                    }

                    // PersonType is replaced by a fixed GUID string for each recognised label.
                    // Unrecognised text falls to the same GUID as 嫌疑人. An empty value is left as
                    // read and is not defaulted.
                    if (!string.IsNullOrEmpty(entity.PersonType))
                    {
                        switch (entity.PersonType)
                        {
                            case "受害人":
                                entity.PersonType = "DDAC966F-09AC-495E-909E-0434C0E89857";
                                break;

                            case "可疑人员":
                                entity.PersonType = "d84eff3b-c71a-4de4-9af8-f243af9f6772";
                                break;

                            case "嫌疑人":
                                entity.PersonType = "7C010C43-935A-464E-A633-C11B7935077B";
                                break;

                            case "证人":
                                entity.PersonType = "91CED76F-3E41-4C38-9A21-CC197E7EE6AE";
                                break;

                            default:
                                entity.PersonType = "7C010C43-935A-464E-A633-C11B7935077B";
                                break;
                        }
                    }
                    // A row is kept when either Name or Nickname has text. A row with neither is
                    // discarded without a log entry, so it is never reported.
                    if (!string.IsNullOrEmpty(entity.Name) || !string.IsNullOrEmpty(entity.Nickname))
                    {
                        importPersons.Add(entity);
                    }
                }
                catch (Exception ex)
                {
                    // Only the exception message is logged, with no row number, and the loop
                    // continues with the next row.
                    strLog.AppendLine(ex.Message);
                }
            }

            return importPersons;
        }
    }
}
