/*
 * Builds PhoneUserInfoDataDto records from a phone-subscriber sheet, processing rows in parallel
 * and keeping only rows that have both a phone and a name. Fields are copied as text from the
 * template map, and Sj is read as a date. Creator and modifier come from the current user, and
 * both timestamps come from the local clock. Failures are collected in a local buffer under a lock
 * and added to strLog after the loop, and the returned list is not in sheet order.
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
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Client.Common;

namespace RelationshipDepict.Import.ImportHandlers
{
    /// <summary>
    /// Turns phone-subscriber rows into PhoneUserInfoDataDto records. PhoneType is always 1.
    /// </summary>
    public class PhoneUserInfoImportHandler : BaseImportHandler
    {
        public override TemplateTypes Template => TemplateTypes.手机资料模板;

        public override List<ImportBase> Convert(ImportFileViewModel file, string importNo, ref StringBuilder strLog)
        {
           // A null FileReader throws here, outside the per-row try, which fails the whole file.
           var dt = file.FileReader.GetDataTable(file.Sheet, file.HeaderIndex.RowIndex);
           // The count includes rows rejected later, so it can be larger than the returned list.
           file.TotalCount= dt.Rows.Count;
            AddNewColums(dt, file.Id);
            ConcurrentBag<ImportBase> importPhoneUserinfos = new ConcurrentBag<ImportBase>();
            // Rows run concurrently, and the lambda writes only to its own dto, the bag, and the
            // lock-guarded log.
            ParallelQuery<DataRow> rows = (from DataRow row in dt.Rows select row).AsParallel();
            // Lambdas cannot capture the ref parameter strLog, so per-row messages gather here
            // first.
            StringBuilder log = new StringBuilder();
            Parallel.ForEach(
                rows, row =>
                {
                    try
                    {
                        var importPhoneUserinfoDto = new PhoneUserInfoDataDto();
                        importPhoneUserinfoDto.Id = Guid.NewGuid().ToString();
                        importPhoneUserinfoDto.TaskId= TaskId;
                        importPhoneUserinfoDto.ImportNo = importNo;

                        importPhoneUserinfoDto.Phone = GetCellStringValueByTemplate(file.Template,row, "Phone");
                        importPhoneUserinfoDto.Name  = GetCellStringValueByTemplate(file.Template, row, "Name");
                        importPhoneUserinfoDto.PhoneType = 1;
                        importPhoneUserinfoDto.Attribution = GetCellStringValueByTemplate(file.Template, row, "Attribution");
                        importPhoneUserinfoDto.CardType = GetCellStringValueByTemplate(file.Template, row, "CardType");
                        importPhoneUserinfoDto.CardNo = GetCellStringValueByTemplate(file.Template, row, "CardNo");
                        importPhoneUserinfoDto.Lxdh = GetCellStringValueByTemplate(file.Template, row, "Lxdh");
                        importPhoneUserinfoDto.Lxr = GetCellStringValueByTemplate(file.Template, row, "Lxr");
                        importPhoneUserinfoDto.Lx = GetCellStringValueByTemplate(file.Template, row, "Lx");
                        importPhoneUserinfoDto.IMEI = GetCellStringValueByTemplate(file.Template, row, "IMEI");
                        importPhoneUserinfoDto.MISI = GetCellStringValueByTemplate(file.Template, row, "MISI");
                        // Sj is the only field read through the date getter. Every other field is
                        // read as text.
                        importPhoneUserinfoDto.Sj = GetCellDateTimeValueByTemplate(file.Template, row, "Sj");
                        importPhoneUserinfoDto.Remark = GetCellStringValueByTemplate(file.Template, row, "Remark");
                        importPhoneUserinfoDto.LxrDz= GetCellStringValueByTemplate(file.Template, row, "LxrDz");
                        // CreateTime and ModifyTime come from two separate DateTime.Now calls, so
                        // they can differ slightly.
                        importPhoneUserinfoDto.CreateTime = DateTime.Now;
                        importPhoneUserinfoDto.ModifyTime = DateTime.Now;
                        importPhoneUserinfoDto.Source= 0;
                        // When no user is set, the ?. operator leaves both Creator and Modifier
                        // null instead of throwing.
                        importPhoneUserinfoDto.Creator = SystemContext.User?.UserID;
                        importPhoneUserinfoDto.Modifier = SystemContext.User?.UserID;
                        // This is the concatenation hash of phone and name, so a different split
                        // of the same characters gives the same key. It is computed before
                        // validation but only kept for rows that pass.
                        importPhoneUserinfoDto.EqualHash = (importPhoneUserinfoDto.Phone + importPhoneUserinfoDto.Name).GetHashCode();
                        // Both the phone and the name are required, and the phone is checked
                        // first, so a row missing both is logged only as missing the number.
                        if (string.IsNullOrEmpty(importPhoneUserinfoDto.Phone))
                        {
                            lock (log) log.AppendLine($"数据行{row[0]}号码为空，校验不通过！");
                            return;
                        }
                        if (string.IsNullOrEmpty(importPhoneUserinfoDto.Name))
                        {
                            lock (log) log.AppendLine($"数据行{row[0]}名称为空，校验不通过！");
                            return;
                        }
                        // Only rows that pass both checks reach the bag.
                        importPhoneUserinfos.Add(importPhoneUserinfoDto);
                    }
                    catch (Exception ex)
                    {
                        // Only the exception message is logged, so the failing row is not
                        // identified.
                        lock (log) log.AppendLine(ex.Message);
                    }
                });
            // The buffer is appended once, after every worker has finished, with lines in
            // completion order.
            strLog.AppendLine(log.ToString());
            // The list is copied out of the bag, so its order does not follow the sheet.
            return importPhoneUserinfos.ToList();
        }
    }
}
