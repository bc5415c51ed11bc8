/*
 * Converts the rows of an account-opening sheet into OpenAccountDataDto records for one import
 * batch. InitParams builds the fund settings that GetCard reads, so it must run before Convert.
 * Convert gets a table and maps each row's template cells to DTO fields in parallel. It fills in a
 * missing account and account type, rejects rows that have neither an account nor a card number,
 * and returns the accepted records while appending per-row messages to the caller's log. GetCard
 * pulls an account or card number out of the mapped cell text by matching it against the
 * configured bank-card pattern.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Miverio.IA.Client.Common;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Import.View;

namespace RelationshipDepict.Import.ImportHandlers
{
    public class OpenAccountHandler : BaseImportHandler
    {
        public override TemplateTypes Template => TemplateTypes.开户信息模板;
        /// <summary>
        /// Supplies BankCardRule and IsFirstUseCardNo to GetCard; it stays null until InitParams
        /// runs.
        /// </summary>
        FundSettingsViewModel FundSetting;

        public override void InitParams()
        {
            FundSetting =new FundSettingsViewModel();
        }

        /// <summary>
        /// Rows are processed concurrently, so the returned list has no fixed order relative to the
        /// sheet; rows that fail validation or throw are left out and only described in strLog.
        /// </summary>
        public override List<ImportBase> Convert(ImportFileViewModel file, string importNo, ref StringBuilder strLog)
        {
            DataTable dt;
            // A table already attached to the file is used only when there is no reader; otherwise
            // the sheet is read through the reader, starting from the header row index.
            if (file.FileReader == null&&file.DataTable!=null)
            {
                dt = file.DataTable;
            }
            else
            {
                dt = file.FileReader.GetDataTable(file.Sheet, file.HeaderIndex.RowIndex);
            }
          
            // TotalCount is the raw row count, taken before any row is rejected.
            file.TotalCount = dt.Rows.Count;
            AddNewColums(dt, file.Id);
            // ConcurrentBag lets the parallel iterations add results without an explicit lock.
            ConcurrentBag<ImportBase> imports = new ConcurrentBag<ImportBase>();
            ParallelQuery<DataRow> rows = (from DataRow row in dt.Rows select row).AsParallel();
           // Messages are gathered in a local builder under lock, because StringBuilder is not
           // thread-safe, and copied to strLog once after all rows finish.
           StringBuilder log = new StringBuilder();
            Parallel.ForEach(
                rows, row =>
                {
                    // Any exception while reading a cell records only its message and drops that
                    // row, leaving the other rows unaffected.
                    try
                    {
                        var import = new OpenAccountDataDto();
                        import.Id = Guid.NewGuid().ToString();
                        import.TaskId = TaskId;
                        import.ImportNo = importNo;
                        import.Account = GetCard(file.Template, row, "Account");
                        import.Balance = GetCellDecimalValueByTemplate(file.Template, row, "Balance");
                        import.AccountName = GetCellStringValueByTemplate(file.Template, row, "AccountName");
                        import.AccountStatus = GetCellStringValueByTemplate(file.Template, row, "AccountStatus");
                        import.AccountType = GetCellStringValueByTemplate(file.Template, row, "AccountType");
                        import.AgencyCardNo = GetCellStringValueByTemplate(file.Template, row, "AgencyCardNo");
                        import.Agentidentificationtype = GetCellStringValueByTemplate(file.Template, row, "AgencyCardType");
                        import.AgentName = GetCellStringValueByTemplate(file.Template, row, "AgencyName");
                        import.AgentPhone = GetCellStringValueByTemplate(file.Template, row, "AgencyPhone");
                        import.BankName = GetCellStringValueByTemplate(file.Template, row, "BankName");
                        import.CardNo = GetText(GetCellStringValueByTemplate(file.Template, row, "CardNo"));
                        import.CardType = GetCellStringValueByTemplate(file.Template, row, "CardType");
                        import.ClientNo = GetCellStringValueByTemplate(file.Template, row, "ClientNo");
                        import.CloseAccountDate = GetCellDateTimeValueByTemplate(file.Template, row, "CloseAccountDate");
                        import.CreateDate = DateTime.Now;
                        import.Creator = SystemContext.User?.UserID;
                        import.Currency = GetCellStringValueByTemplate(file.Template, row, "Currency");
                        import.Phonenumber = GetCellStringValueByTemplate(file.Template, row, "MobileBankNo");
                        import.OpenAccountDate = GetCellDateTimeValueByTemplate(file.Template, row, "OpenAccountDate");
                        import.OpenAccountType = GetCellStringValueByTemplate(file.Template, row, "OpenAccountType");
                        import.ProductType = GetCellStringValueByTemplate(file.Template, row, "ProductType");
                        import.Attribution = GetCellStringValueByTemplate(file.Template, row, "Attribution");
                        import.BankCardType = GetCellStringValueByTemplate(file.Template, row, "BankCardType");
                        import.Source = 0;
                        import.UsableBalance = GetCellDecimalValueByTemplate(file.Template, row, "UsableBalance");
                        import.Remark = GetCellStringValueByTemplate(file.Template, row, "Remark");
                        import.BankCardNumber = GetCard(file.Template, row, "Number");
                        // When the Account mapping yields nothing, the card number from the Number
                        // mapping stands in for it, so a row with only a card column still gets an
                        // account.
                        if (import.Account.IsNullOrEmpty() && !StringHelper.IsNullOrEmptyOrWhiteSpace(import.BankCardNumber))
                        {
                            import.Account = import.BankCardNumber;
                        }
                        // With no explicit opening type, one is inferred from the name: a name
                        // containing 公司 becomes 单位, and any other non-empty name becomes 个人.
                        if (string.IsNullOrEmpty(import.OpenAccountType) && !string.IsNullOrEmpty(import.AccountName))
                        {
                            if (import.AccountName.Contains("公司"))
                                import.OpenAccountType = "单位";
                            
                            else
                            {
                                import.OpenAccountType = "个人";
                                // Only names classified as 个人 here are cut down; a 25-character
                                // name keeps its first 20 characters.
                                if (import.AccountName.Length > 20)
                                    import.AccountName = import.AccountName.Substring(0, 20);
                            }
                        }
                        // This check runs after the fallback, so a row is rejected only when both
                        // the Account and Number lookups produced empty strings.
                        if (string.IsNullOrEmpty(import.Account) && string.IsNullOrEmpty(import.BankCardNumber))
                        {
                            // row[0] identifies the rejected row by the value in its first column.
                            lock (log) log.AppendLine($"数据行{row[0]}账号和卡号为空，校验不通过！");

                            return;
                        }
                        import.EqualHash = (import.Account + import.BankCardNumber).GetHashCode();
                        imports.Add(import);
                    }
                    catch (Exception ex)
                    {
                        lock (log) log.AppendLine(ex.Message);
                    }
                });
            strLog.AppendLine(log.ToString());

            return imports.ToList();
        }
        /// <summary>
        /// Returns the part of the mapped cell text that matches FundSetting.BankCardRule, or an
        /// empty string when nothing matches.
        /// </summary>
        string GetCard(MapTemplate template,DataRow row,string dbKey)
        {
            var maps = template.Maps.Where(k => k.Header.key == dbKey);
            if (maps == null)
                return string.Empty;
            // Only the keys Account and BankCardNumber get two-column handling; Convert's card
            // lookup passes Number, so it goes straight to the final match.
            if (dbKey.Equals("Account")|| dbKey.Equals("BankCardNumber"))
            {
                // Exactly two mapped columns are read separately so that one can be preferred; any
                // other count uses the final match over GetStringValues.
                if (maps.Count()==2)
                {
                    var para1 = row[maps.ElementAt(0).MapCellName].ToString();
                    var para2 = row[maps.ElementAt(1).MapCellName].ToString();
                    if (string.IsNullOrEmpty(para1) && string.IsNullOrEmpty(para2))
                        return string.Empty;
                    if (string.IsNullOrEmpty(para1) || string.IsNullOrEmpty(para2))
                    {
                        // When one column is empty the other is used, with dashes, spaces and
                        // underscores trimmed from its ends before matching, e.g. "_1234-" is
                        // matched as "1234".
                        return Regex.Match((string.IsNullOrEmpty(para2) ? para1 : para2).Trim("- _".ToArray()), FundSetting.BankCardRule).Value;
                    }
                    else
                    {
                         var para1r= Regex.Match(para1.Trim("- _".ToArray()), FundSetting.BankCardRule);
                         var para2r= Regex.Match(para2.Trim("- _".ToArray()), FundSetting.BankCardRule);

                        // With both columns filled, the column whose mapped name contains 卡 is
                        // preferred when IsFirstUseCardNo is set. The fallback column's match is
                        // returned even if it failed, and a failed match yields an empty string.
                        if (FundSetting.IsFirstUseCardNo)
                        {
                            if (maps.ElementAt(0).MapCellName.Contains("卡"))
                            {
                                if (para1r.Success)
                                    return para1r.Value;
                                else
                                    return para2r.Value;
                            }
                            else
                            {
                                if (para2r.Success)
                                    return para2r.Value;
                                else
                                    return para1r.Value;
                            }
                        }
                        else
                        {
                            // Here the preference flips. Example: the first column is named 银行卡号
                            // and the flag is off, so the second column's match wins whenever it
                            // succeeds.
                            if (maps.ElementAt(0).MapCellName.Contains("卡"))
                            {
                                if (para2r.Success)
                                    return para2r.Value;
                                else
                                    return para1r.Value;
                            }
                            else
                            {
                                if (para1r.Success)
                                    return para1r.Value;
                                else
                                    return para2r.Value;
                            }
                        }
                     
                   }
                }
            }
         
            // Covers other keys and mapping counts other than two, matching the rule against the
            // text GetStringValues builds from the mapped cells.
            return Regex.Match(GetStringValues( maps, row), FundSetting.BankCardRule).Value;
        }
    }
}
