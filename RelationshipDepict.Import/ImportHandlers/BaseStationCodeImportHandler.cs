/*
 * Turns rows of a base station code sheet into BaseStationCodeDataDto records in parallel, reading
 * each field through the base class's template lookups. A row is kept unless both its code and its
 * name are empty. Per-row problems go to a locked local log, which is appended to strLog once all
 * rows are done.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core;
using NPOI.POIFS.FileSystem;
using NPOI.SS.UserModel;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Interface;
using RelationshipDepict.Import.ServiceProxy;
using RelationshipDepict.Import.View;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO.Packaging;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Runtime.InteropServices;

namespace RelationshipDepict.Import.ImportHandlers
{
    public class BaseStationCodeImportHandler : BaseImportHandler
    {
        #region 导入模板类型

        public override TemplateTypes Template
        {
            get { return TemplateTypes.基站码模板; }
        }

        #endregion

        #region 将DataRow转换为BaseStationCodeDataDto实体

        public override List<ImportBase> Convert(ImportFileViewModel file, string importNo, ref StringBuilder strLog)
        {
            // Reads through FileReader only, with no fallback to a DataTable already set on the
            // file.
            DataTable dt = file.FileReader.GetDataTable(file.Sheet, file.HeaderIndex.RowIndex, 0);
            // TotalCount counts every data row, including ones rejected below.
            file.TotalCount = dt.Rows.Count;
            //新增列
            AddNewColums(dt, file.Id);
            ConcurrentBag<ImportBase> imports = new ConcurrentBag<ImportBase>();

            var partitioner = dt.Rows.Cast<DataRow>().AsParallel();
            StringBuilder log = new StringBuilder();
            // Rows run in parallel, so returned records and log lines do not follow sheet order.
            // The bag and the locked StringBuilder take concurrent adds.
            Parallel.ForEach(partitioner, (row) =>
            {
                try
                {
                    BaseStationCodeDataDto importData = new BaseStationCodeDataDto();
                    importData.Id = Guid.NewGuid().ToString();
                    importData.ImportNo = importNo;
                    importData.Code = GetCellStringValueByTemplate(file.Template, row, "Code");
                    importData.Name = GetCellStringValueByTemplate(file.Template, row, "Name");
                    importData.BaseType = GetCellStringValueByTemplate(file.Template, row, "BaseType");
                    importData.AreaName = GetCellStringValueByTemplate(file.Template, row, "AreaName");
                    importData.EffectTime = GetCellDateTimeValueByTemplate(file.Template, row, "EffectTime");
                    importData.Type = GetCellStringValueByTemplate(file.Template, row, "Type");
                    importData.Longitude = GetCellStringValueByTemplate(file.Template, row, "Longitude");
                    importData.Latitude = GetCellStringValueByTemplate(file.Template, row, "Latitude");
                    importData.Power = GetCellStringValueByTemplate(file.Template, row, "Power");
                    importData.AntennaHeight = GetCellStringValueByTemplate(file.Template, row, "AntennaHeight");
                    importData.AntennaDirection = GetCellStringValueByTemplate(file.Template, row, "AntennaDirection");
                    importData.Site = GetCellStringValueByTemplate(file.Template, row, "Site");
                    importData.AreaCode = GetCellStringValueByTemplate(file.Template, row, "AreaCode");
                    importData.Remark = GetCellStringValueByTemplate(file.Template, row, "Remark");

                    // A row with only one of code or name passes, and no other field is checked.
                    // The message prints the first column's value unchanged, not plus one.
                    if (string.IsNullOrEmpty(importData.Code) && string.IsNullOrEmpty(importData.Name))
                    {
                        lock (log) log.AppendLine(string.Format("数据行{0}基站码和名称为空，校验不通过！", row[0]));
                        return;
                    }
                    imports.Add(importData);
                }
                catch (Exception ex)
                {
                    // An exception while mapping logs only its message, and that row is not
                    // returned.
                    lock (log) log.AppendLine(ex.Message);
                }
            });

            strLog.AppendLine(log.ToString());
            return imports.ToList();
        }

        #endregion 将DataRow转换为BaseStationCodeDataDto实体
    }
}
