/*
 * Reads a WeChat payment registration sheet row by row, in sheet order, into WXRegisterInfoDto
 * entries for the current task. Reading stops at the first row whose second column holds one of
 * three marker texts. Rows without an account are logged and skipped. Messages collect in a local
 * builder that is appended to the caller's log at the end.
 */
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Import.View;
using Miverio.IA.LogService;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace RelationshipDepict.Import.ImportHandlers
{
    public class WXRegisterInfoImportHandler : BaseImportHandler
    {
        public override TemplateTypes Template => TemplateTypes.微信财付通注册模板;

        public override List<ImportBase> Convert(ImportFileViewModel file, string importNo, ref StringBuilder strLog)
        {
            DataTable dataTable = file.FileReader.GetDataTable(file.Sheet, file.HeaderIndex.RowIndex, 0, -1);
            file.TotalCount = dataTable.Rows.Count;
            AddNewColums(dataTable, file.Id);

            List<ImportBase> importWXs = new List<ImportBase>();

            WXRegisterInfoDto entity = null;
            var rows = dataTable.Rows.Cast<DataRow>();

            StringBuilder log = new StringBuilder();
            foreach (DataRow row in rows)
            {
                try
                {
                    // This is break, not continue: the first marker row ends the whole loop, so
                    // rows below it are never read.
                    if (row[1].ToString() == "注销信息" || row[1].ToString() == "未注册" || row[1].ToString() == "已注销")
                    {
                        break;
                    }
                    entity = new WXRegisterInfoDto();
                    entity.Id = Guid.NewGuid().ToString();
                    entity.TaskId = TaskId;
                    entity.ImportNo = importNo;
                    entity.Account = GetCellStringValueByTemplate(file.Template, row, "Account"); //账号
                    entity.BankCard = GetCellStringValueByTemplate(file.Template, row, "BankCard"); //绑定银行卡号               
                    // Hyphens, spaces and underscores are trimmed from the ends only, then the
                    // card is kept only if what remains is all digits. So "_6222_" becomes "6222",
                    // while "6222 0000" or "62a2" becomes an empty string.
                    entity.BankCard = Regex.Match(entity.BankCard.Trim("- _".ToArray()), @"^[0-9]+$").Value;
                    entity.BindPhone = GetCellStringValueByTemplate(file.Template, row, "BindPhone"); //手机绑定
                    entity.BindState = GetCellStringValueByTemplate(file.Template, row, "BindState"); //手机绑定状态
                    entity.Openbank = GetCellStringValueByTemplate(file.Template, row, "Openbank");  //开户行
                    entity.ReCard = GetCellStringValueByTemplate(file.Template, row, "ReCard");  //身份证号
                    entity.Redate = GetCellDateTimeValueByTemplate(file.Template, row, "Redate");  //开户日期
                    entity.State = GetCellStringValueByTemplate(file.Template, row, "State");  //状态
                    entity.UserName = GetCellStringValueByTemplate(file.Template, row, "UserName");  //姓名
                    entity.Remark = GetCellStringValueByTemplate(file.Template, row, "Remark");  //备注
                    entity.UpdateDate = DateTime.Now;

                    // Account is checked after the entity is filled. An empty account logs the
                    // row's first-column value and skips the row.
                    if (string.IsNullOrEmpty(entity.Account))
                    {
                        log.AppendLine(string.Format("数据行{0}账号为空，校验不通过！", row[0]));
                        continue;
                    }

                    // The duplicate hash joins account, name and ID number with &, but appends the
                    // bank card directly after the ID number with no separator.
                    entity.EqualHash = (entity.Account + "&" + entity.UserName + "&" + entity.ReCard + entity.BankCard).GetHashCode();

                    importWXs.Add(entity);
                }
                catch (Exception ex)
                {
                    // Only the message is kept; the row is dropped and the loop continues with the
                    // next one.
                    log.AppendLine(ex.Message);
                }
            }
            strLog.AppendLine(log.ToString());

            return importWXs;
        }
    }
}
