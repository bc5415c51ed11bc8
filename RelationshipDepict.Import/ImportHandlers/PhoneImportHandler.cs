/*
 * Reads a call-record sheet, settles once per call whether LAC and CID are hex or decimal, then
 * builds MobileDataDto records from the rows in parallel. Each row must have both numbers and a
 * call date, a date from 1900 on, numeric numbers and a talk time given in seconds or in 分/秒 form.
 * A failing row adds one line to a local log buffer under a lock and is skipped. The buffer goes
 * into strLog once, after Parallel.ForEach returns. The AUTO detection must finish before the
 * loop, because every row reads the same extension object to decide whether to convert.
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
    using System.Globalization;

    /// <summary>
    /// Turns call-log rows into MobileDataDto records. Before the rows are processed, it settles
    /// whether LAC and CID are hex or decimal.
    /// </summary>
    public class PhoneImportHandler : BaseImportHandler
    {
        public override TemplateTypes Template => TemplateTypes.话单清单模板;

        public override List<ImportBase> Convert(ImportFileViewModel file, string importNo, ref StringBuilder strLog)
        {
           // A null FileReader throws here, before any row is processed, so the whole import of
           // this file fails.
           var dt = file.FileReader.GetDataTable(file.Sheet, file.HeaderIndex.RowIndex);
            file.TotalCount = dt.Rows.Count;
            AddNewColums(dt, file.Id);
            // Only an AutoIdentificationLAC extension affects this handler. Other extension types
            // turn off both detection and conversion.
            var mapExtend = file.Template.Extend;
            // When the template has no extension, a default AutoIdentificationLAC is used, so the
            // AUTO check below can still run.
            if (mapExtend==null)
            {
                mapExtend= new AutoIdentificationLAC();
            }
            // When the extension is some other type, the as cast gives null, so LAC and CID are
            // kept exactly as read.
            var lacExtend = mapExtend as AutoIdentificationLAC;
            // AUTO mode inspects the whole table once. When hex is detected, the template's
            // setting is switched to HEX, and that change stays on the shared template object.
            if (lacExtend != null && lacExtend.NumericType == NumericType.AUTO)
            {
                var vm = new AutoIdentificationLACViewModel(file);
                vm.AutoIdentification(dt);
                // If detection does not report hex, NumericType stays AUTO. The per-row conversion
                // checks only for HEX, so in that case the values are kept as decimal text.
                if (vm.IsHex)
                {
                    lacExtend.NumericType = NumericType.HEX;
                }
            }
            // Workers add to this bag concurrently, so the returned list has no fixed order.
            ConcurrentBag<ImportBase> importDtos = new ConcurrentBag<ImportBase>();
            ParallelQuery<DataRow> rows = (from DataRow row in dt.Rows select row).AsParallel();
            // Lambdas cannot capture the ref parameter strLog, so failures are collected here
            // under a lock instead.
            StringBuilder log = new StringBuilder();
            // The rows run concurrently, and the lambda only writes to its own dto, to the bag
            // and, under a lock, to the log.
            Parallel.ForEach(
                rows, row =>
                {
                    try
                    {
                        var importDto = new MobileDataDto();
                        importDto.Id = Guid.NewGuid().ToString();
                        importDto.TaskId = TaskId;
                        importDto.ImportNo = importNo;
                        // The checks below treat DateTime.MinValue as a missing or unreadable call
                        // date.
                        importDto.CallDate = GetCellDateTimeValueByTemplate(file.Template, row, "CallDate");
                        importDto.CallDirection = GetCellStringValueByTemplate(file.Template, row, "CallDirection");
                        importDto.CallLocation = GetCellStringValueByTemplate(file.Template, row, "CallLocation");
                        importDto.CID = GetCellStringValueByTemplate(file.Template, row, "CID");
                        importDto.IMEI = GetCellStringValueByTemplate(file.Template, row, "IMEI");
                        importDto.IMSI = GetCellStringValueByTemplate(file.Template, row, "IMSI");
                        importDto.InformationType = GetCellStringValueByTemplate(file.Template, row, "INFORMATIONTYPE");
                        // LAC and CID are read as text and change only in the HEX branch below.
                        importDto.LAC = GetCellStringValueByTemplate(file.Template, row, "LAC");
                        importDto.Operator = GetCellStringValueByTemplate(file.Template, row, "OPERATOR");
                        importDto.OtherPhoneNO = GetCellStringValueByTemplate(file.Template, row, "OtherPhoneNO");
                        importDto.OtherPhoneNOLocation = GetCellStringValueByTemplate(file.Template, row, "OtherPhoneNOLocation");
                        importDto.PhoneNO = GetCellStringValueByTemplate(file.Template, row, "PhoneNO");
                        importDto.PhoneNOLocation = GetCellStringValueByTemplate(file.Template, row, "PhoneNOLocation");
                        importDto.Position = GetCellStringValueByTemplate(file.Template, row, "Position");
                        importDto.LNG = GetCellStringValueByTemplate(file.Template, row, "LNG");
                        importDto.LAT = GetCellStringValueByTemplate(file.Template, row, "LAT");
                        // Only rows with both numbers and a parsed call date go on to the checks.
                        // Any other row is logged as empty.
                        if (!string.IsNullOrEmpty(importDto.PhoneNO) && !string.IsNullOrEmpty(importDto.OtherPhoneNO) &&
                            importDto.CallDate != DateTime.MinValue)
                        {
                            // TalkTime is read only for rows that have passed the presence check.
                            var talkTime = GetCellStringValueByTemplate(file.Template, row, "TalkTime");
                            if (importDto.CallDate == DateTime.MinValue)
                            {
                                lock (log) log.AppendLine($"数据行{row[0]}通话日期格式不正确，校验不通过！");
                                return;
                            }
                            // Dates before 1900-01-01 are rejected.
                            if (importDto.CallDate < new DateTime(1900, 1, 1))
                            {
                                lock (log) log.AppendLine($"数据行{row[0]}通话日期格式不正确，校验不通过！");
                                return;
                            }



                            // The user number is checked before the other number, so a row where
                            // both are bad gets only the 用户号码 message.
                            if (!StringHelper.IsMunberic(importDto.PhoneNO))
                            {
                                lock (log) log.AppendLine($"数据行{row[0]}用户号码格式不正确，校验不通过！");
                                return;
                            }
                            if (!StringHelper.IsMunberic(importDto.OtherPhoneNO))
                            {
                                lock (log) log.AppendLine($"数据行{row[0]}对方号码格式不正确，校验不通过！");
                                return;
                            }
                            // This is the same object as lacExtend, so a switch to HEX made by
                            // AUTO detection is seen here by every row.
                            var lac = mapExtend as AutoIdentificationLAC;
                            // In HEX mode, LAC and CID are rewritten as decimal strings. For
                            // example, "1A2B" becomes "6699". If parsing fails, the later values
                            // stay as they were, and LAC may already have been converted.
                            if (lac!=null&&lac.NumericType == NumericType.HEX)
                            {
                                try
                                {
                                    if (!string.IsNullOrEmpty(importDto.LAC))
                                    {
                                        // HexNumber does not accept a 0x prefix, and such text
                                        // throws. Eight-digit values from 80000000 upward parse as
                                        // negative ints, and longer values throw.
                                        importDto.LAC = System.Convert.ToString(int.Parse(importDto.LAC, System.Globalization.NumberStyles.HexNumber), 10);
                                    }

                                    if (!string.IsNullOrEmpty(importDto.CID))
                                    {
                                        importDto.CID = System.Convert.ToString(int.Parse(importDto.CID, System.Globalization.NumberStyles.HexNumber), 10);
                                    }
                                }
                                catch
                                {


                                }
                            }
                            // The talk-time branches below only ever set this flag to false, and
                            // every talk-time failure produces the same single message.
                            bool succsess = true;
                            // Talk time is accepted as plain seconds, or as text with 分 and/or 秒.
                            // For example, "2分30秒" becomes 150. Anything else rejects the row.
                            if(StringHelper.IsMunberic(talkTime))
                            {
                                // Plain digits are taken as seconds. For example, "95" gives 95.
                                importDto.TalkTime = int.Parse(talkTime);
                            }
                            else if(talkTime.Contains("分")||talkTime.Contains("秒"))
                            {
                                if (talkTime.Contains("分"))
                                {
                                    // "2分30秒" splits into "2" and "30秒". Text containing a second
                                    // 分 splits into three parts and fails.
                                    var info = talkTime.Split(new[] { "分" }, StringSplitOptions.None);
                                    if (info.Length == 2)
                                    {
                                        if (StringHelper.IsMunberic(info[0]))
                                        {
                                            // Minutes are assigned here. For text with only 秒, the
                                            // later += adds to the value the new dto already
                                            // holds.
                                            importDto.TalkTime = int.Parse(info[0]) * 60;
                                        }
                                        else
                                        {
                                            succsess = false;
                                        }
                                        // After the minutes are taken, only the text that follows
                                        // 分 is checked for seconds. So "2分" is valid, because the
                                        // empty remainder skips the seconds check.
                                        talkTime = info[1];
                                    }
                                    else
                                    {
                                        succsess = false;
                                    }
                                }
                                // The split is done before the empty check. "30秒" yields "30" and
                                // an empty tail, which is two parts.
                                var second = talkTime.Split(new[] { "秒" }, StringSplitOptions.None);
                                if (!talkTime.IsNullOrEmpty())
                                {
                                    if (second.Length == 2)
                                    {
                                        if (StringHelper.IsMunberic(second[0]))
                                        {
                                            importDto.TalkTime += int.Parse(second[0]);
                                        }
                                        else
                                        {
                                            succsess = false;
                                        }
                                    }
                                    else
                                    {
                                        succsess = false;
                                    }
                                }
                            }
                            else
                            {
                                // Text that fails IsMunberic and contains neither 分 nor 秒 lands
                                // here.
                                succsess = false;
                            }
                            if (!succsess)
                            {
                                lock (log) log.AppendLine($"数据行{row[0]}通话时长格式不正确，校验不通过！");
                                return;
                            }
                            // The equality key combines the hashes of both numbers with the call
                            // date. String.GetHashCode is only stable within one process.
                            importDto.EqualHash = string.Format($"{ (importDto.PhoneNO.GetHashCode().ToString() + importDto.OtherPhoneNO.GetHashCode().ToString())}&{importDto.CallDate}").GetHashCode();
                            importDtos.Add(importDto);
                        }
                        else
                        {
                            // This single message covers three cases: an empty user number, an
                            // empty other number, or an unreadable call date.
                            lock (log) log.AppendLine($"数据行{row[0]}通话对象或时间为空，校验不通过！");
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Only the message is logged, without the row's first cell.
                        lock (log) log.AppendLine(ex.Message);
                    }
                });
            // Lines are appended in the order the workers finished, not in sheet order.
            strLog.AppendLine(log.ToString());
            return importDtos.ToList();
        }
    }
}
