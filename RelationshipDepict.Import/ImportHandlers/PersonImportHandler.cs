/*
 * Reads the mapped sheet into a DataTable, records its row count on the file, runs AddNewColums,
 * then builds one PersonDataDto per row from template-mapped cells. Each record gets a new Guid
 * id, the handler's TaskId and the import number, and the text labels for state, gender and person
 * type are turned into numeric codes or id strings. An exception in one row is written to strLog
 * and only that row is skipped. Unlike OpenAccountHandler, there is no fallback to file.DataTable,
 * so a FileReader must be present.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Import.View;

namespace RelationshipDepict.Import.ImportHandlers
{
    /// <summary>
    /// Turns person rows into PersonDataDto records. Rows are handled one at a time, so strLog is
    /// written directly and the output keeps the sheet order.
    /// </summary>
    public class PersonImportHandler : BaseImportHandler
    {
        /// <summary>
        /// Convert reads every cell through file.Template, not through this value.
        /// </summary>
        public override TemplateTypes Template => TemplateTypes.人员模板;

        public override List<ImportBase> Convert(ImportFileViewModel file, string importNo, ref StringBuilder strLog)
        {
            // HeaderIndex.RowIndex tells the reader which row holds the headers. A null FileReader
            // throws here, outside the per-row try, so the whole call fails rather than one row.
            var dt = file.FileReader.GetDataTable(file.Sheet, file.HeaderIndex.RowIndex);
           
            // TotalCount counts every data row read, including rows dropped later for having no
            // name, so it can exceed the length of the returned list.
            file.TotalCount = dt.Rows.Count;
            // AddNewColums runs once before the loop, so any columns it adds are already on the
            // table when each row is read.
            AddNewColums(dt, file.Id);
            var people = new List<ImportBase>();
            foreach (DataRow row in dt.Rows)
            {
                try
                {
                    // Every field is looked up by its key in the template map, so a key with no
                    // mapped column yields whatever the getter returns for an absent mapping.
                    var person = new PersonDataDto();
                   person.Id = Guid.NewGuid().ToString();
                   person.TaskId = TaskId;
                   person.Name = GetCellStringValueByTemplate(file.Template,row, "Name");
                   person.Address = GetCellStringValueByTemplate(file.Template, row, "Address");
                   person.CarNO = GetCellStringValueByTemplate(file.Template, row, "CarNO");
                   person.Duty = GetCellStringValueByTemplate(file.Template, row, "Duty");
                   person.IDCard = GetCellStringValueByTemplate(file.Template, row, "IDCard");
                   person.Nationality = GetCellStringValueByTemplate(file.Template, row, "Nationality");
                   person.Nickname = GetCellStringValueByTemplate(file.Template, row, "Nickname");
                   person.Passport = GetCellStringValueByTemplate(file.Template, row, "Passport");
                   person.PersonType = GetCellStringValueByTemplate(file.Template, row, "PersonType");
                   person.Position = GetCellStringValueByTemplate(file.Template, row, "Position");
                   person.Remark = GetCellStringValueByTemplate(file.Template, row, "Remark");
                   person.Extend1 = GetCellStringValueByTemplate(file.Template, row, "Extend1");
                   person.Extend2 = GetCellStringValueByTemplate(file.Template, row, "Extend2");
                 // State and Gender are read as text and mapped to codes below. Phone is stored in
                 // Extend3.
                 string state = GetCellStringValueByTemplate(file.Template, row, "State");
                 string gender = GetCellStringValueByTemplate(file.Template, row, "Gender");
                 person.Extend3 = GetCellStringValueByTemplate(file.Template, row, "Phone");
                    // Photo is read with the picture getter rather than as text, and the result is
                    // stored in DisplayIconList.
                    person.DisplayIconList= GetCellPicValueByTemplate(file.Template, row, "Photo");
                    person.ImportNo = importNo;
                   // Every imported person starts with FollowTime set to the import moment and
                   // IsFollow set to 0.
                   person.FollowTime = DateTime.Now;
                   person.IsFollow = 0;
                    // State codes are 归案 → 1 and 在逃 → 2. Empty or any other text becomes 0.
                    if (!string.IsNullOrEmpty(state))
                    {
                        // Matching is exact and case-sensitive, so any difference from the two
                        // labels, such as extra characters the reader keeps, falls to the default.
                        switch(state)
                        {
                            case "归案":
                                person.State = 1;
                                break;
                            case "在逃":
                                person.State = 2;
                                break;
                            default:
                                person.State = 0;
                                break;
                                
                        }
                    }
                    else
                    {
                        person.State = 0;
                    }
                    // Gender codes are 女 → 1 and 男 → 2. Empty or any other text becomes 0.
                    if (!string.IsNullOrEmpty(gender))
                    {
                        switch(gender)
                        {
                            case "女":
                                person.Gender = 1;
                                break;
                            case "男":
                                person.Gender = 2;
                                break;
                            default:
                                person.Gender = 0;
                                break;
                        }
                    }
                    else
                    {
                        person.Gender = 0;
                    }
                    // The person-type label is replaced by a fixed id. An unknown label gets the
                    // same id as 嫌疑人, and an empty label is left empty.
                    if (!string.IsNullOrEmpty(person.PersonType))
                    {
                        // PersonType is overwritten in place. For example, the label 证人 read from
                        // the sheet leaves the record holding
                        // "91CED76F-3E41-4C38-9A21-CC197E7EE6AE".
                        switch (person.PersonType)
                        {
                            case "受害人":
                                {
                                    person.PersonType = "DDAC966F-09AC-495E-909E-0434C0E89857";
                                    break;
                                }
                            case "可疑人员":
                                {
                                    person.PersonType = "d84eff3b-c71a-4de4-9af8-f243af9f6772";
                                    break;
                                }
                            case "嫌疑人":
                                {
                                    person.PersonType = "7C010C43-935A-464E-A633-C11B7935077B";
                                    break;
                                }
                            case "证人":
                                {
                                    person.PersonType = "91CED76F-3E41-4C38-9A21-CC197E7EE6AE";
                                    break;
                                }
                            default:
                                {
                                    // No log line is written for an unknown label, so a misspelt
                                    // type is stored as the 嫌疑人 id without any trace in strLog.
                                    person.PersonType = "7C010C43-935A-464E-A633-C11B7935077B";
                                    break;
                                }
                        }
                    }

                    // A row is kept when it has either a name or a nickname. Otherwise it is
                    // dropped without a log entry.
                    if (!string.IsNullOrEmpty(person.Name)||!string.IsNullOrEmpty(person.Nickname))
                    people.Add(person);
                }
                catch (System.Exception ex)
                {
                    // Only the exception message is logged, without the row's first cell, so the
                    // failing row is not identified. The partly filled person is discarded.
                    strLog.AppendLine(ex.Message);
                }
            }
            // The list holds PersonDataDto items typed as ImportBase, in sheet order, minus any
            // rows dropped or failed.
            return people;
        }
    }
}
