/*
 * Converts the rows of a special-service-number sheet into TeFuHaoDataDto records, reading the
 * sheet through the file's reader from the header row. Rows are mapped in parallel into a
 * ConcurrentBag. A row with neither Number nor CompanyName is logged and skipped, and a row that
 * throws is dropped with its message logged. The collected messages are appended to strLog once,
 * and the accepted records are returned in no fixed order.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Import.View;

namespace RelationshipDepict.Import.ImportHandlers
{
    public class TeFuHaoImportHandler : BaseImportHandler
    {
        public override TemplateTypes Template => TemplateTypes.特服号模板;

        public override List<ImportBase> Convert(ImportFileViewModel file, string importNo, ref StringBuilder strLog)
        {
            // Unlike OpenAccountHandler, this has no fallback to a preloaded DataTable, so
            // FileReader must be set.
            var dt = file.FileReader.GetDataTable(file.Sheet, file.HeaderIndex.RowIndex);
            file.TotalCount = dt.Rows.Count;
            AddNewColums(dt, file.Id);
            ConcurrentBag<ImportBase> importOpenAccounts = new ConcurrentBag<ImportBase>();
            ParallelQuery<DataRow> rows = (from DataRow row in dt.Rows select row).AsParallel();
            // All iterations share this builder, so every append is made under lock.
            StringBuilder log = new StringBuilder();
            Parallel.ForEach(
                rows, row =>
                {
                    try
                    {
                        var importOpenAccount = new TeFuHaoDataDto();
                      importOpenAccount.Id = Guid.NewGuid().ToString();
                      importOpenAccount.ImportNo = importNo;
                     importOpenAccount.Number = GetCellStringValueByTemplate(file.Template, row, "Number");
                      importOpenAccount.CompanyName = GetCellStringValueByTemplate(file.Template, row, "CompanyName");
                      importOpenAccount.SourceNumber = GetCellStringValueByTemplate(file.Template, row, "SourceNumber");
                      importOpenAccount.Type= GetCellStringValueByTemplate(file.Template, row, "Type");
                      importOpenAccount.Remark= GetCellStringValueByTemplate(file.Template, row, "Remark");
                     
                         // A row passes when at least one of Number or CompanyName is non-empty;
                         // the other fields may be blank.
                         if (string.IsNullOrEmpty(importOpenAccount.Number) && string.IsNullOrEmpty(importOpenAccount.CompanyName))
                        {
                            lock (log) log.AppendLine($"数据行{row[0]}特服号和公司名称为空，校验不通过！");
                            return;
                           
                        }
                        importOpenAccounts.Add(importOpenAccount);
                    }
                    catch (Exception ex)
                    {
                        lock (log) log.AppendLine(ex.Message);
                    }
                });
            strLog.AppendLine(log.ToString());
            return importOpenAccounts.ToList();
        }
    }
}
