/*
 * Turns rows of a bank statement sheet into BankBillDataDto records. InitParams must run first
 * (the factory calls it), because it loads the fund settings, the US dollar rate and the
 * fill-forward switch that Convert and its helpers read. Convert maps each row in parallel. It
 * reads account and card columns through GetCard, derives the direction with GetTradeDirection and
 * fills amounts with SetMoney. A second pass, in row order, fills missing card numbers, picks the
 * master account, rejects rows without own accounts and computes two hash values. Rows failing a
 * check are left out of the result and reported through the log.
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
using Telerik.Windows.Controls;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO.Packaging;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;

namespace RelationshipDepict.Import.ImportHandlers
{
    /// <summary>
    /// Registered by ImportHandlerFactory under the bank statement template. One instance serves
    /// every import, so the fields below are overwritten by each InitParams and Convert call.
    /// </summary>
    public class BankImportHandler : BaseImportHandler
    {
        /// <summary>
        /// Rate entry whose currency name is 美元; SetMoney divides the CNY amount by its
        /// ExchangeRate to fill MoneyUSA.
        /// </summary>
        CurrencyExchangeModel USARate;
        /// <summary>
        /// When true, an empty own card number takes the card number of the previous row in
        /// row-number order. It comes from a server setting and stays false if that setting is
        /// missing or is not boolean text.
        /// </summary>
        private bool IsAutoCardNullToFill;
        /// <summary>
        /// Template of the file being converted, kept so the ordered pass can check whether Balance
        /// or TradeDescribe columns are mapped.
        /// </summary>
        private MapTemplate currentTemplate;
        #region 导入模板类型

        public override TemplateTypes Template
        {
            get { return TemplateTypes.银行流水模板; }
        }

        #endregion

        /// <summary>
        /// Fund settings supplying the exchange rates, the bank card regex and the
        /// card-versus-account preferences read by GetCard, GetMasterAccount and SetMoney.
        /// </summary>
        FundSettingsViewModel FundSetting;
        public override void InitParams()
        {
            FundSetting = new FundSettingsViewModel();
            // First throws if no rate is named 美元, so InitParams fails instead of leaving USARate
            // null.
            USARate = FundSetting.Rates.First(T => T.CurrencyName == "美元");
            // TryParse leaves the flag false when the setting or its Value is null, or when its
            // text is not a boolean.
            bool.TryParse(ImportDataServiceProxy.Instance.GetSetting("ISAUTOCARDNULLTOFILL")?.Value, out IsAutoCardNullToFill);
        }

        #region 将DataRow转换为BankBillDataDto实体

        /// <summary>
        /// Returns only rows that pass every check, while TotalCount counts all data rows, rejected
        /// ones included. Validation messages are appended to strLog.
        /// </summary>
        public override List<ImportBase> Convert(ImportFileViewModel file, string importNo, ref StringBuilder strLog)
        {
            currentTemplate = file.Template;
            DataTable dt;
            // A DataTable already set on the file is used when there is no reader; otherwise the
            // sheet is read starting at the header row.
            if (file.FileReader == null && file.DataTable != null)
            {
                dt = file.DataTable;
            }
            else
            {
                dt = file.FileReader.GetDataTable(file.Sheet, file.HeaderIndex.RowIndex, 0);
            }
            file.TotalCount = dt.Rows.Count;
            //新增列
            AddNewColums(dt, file.Id);
            ConcurrentBag<ImportBase> imports = new ConcurrentBag<ImportBase>();
            System.Collections.Concurrent.ConcurrentDictionary<int, BankBillDataDto> rowDic = new System.Collections.Concurrent.ConcurrentDictionary<int, BankBillDataDto>();
            var partitioner = dt.Rows.Cast<DataRow>().AsParallel();
            StringBuilder log = new StringBuilder();

            // Rows are processed in parallel, so the order of log lines and of returned records
            // does not follow the sheet. Appends to the shared StringBuilder are locked.
            Parallel.ForEach(partitioner, (row) =>
            {
                try
                {
                    BankBillDataDto importData = new BankBillDataDto();

                    // Each record gets a new Guid id, so importing the same rows again yields
                    // different ids.
                    importData.Id = Guid.NewGuid().ToString();
                    importData.TaskId = this.TaskId;
                    importData.ImportNo = importNo;

                    // Names and card numbers pass through GetText, while account numbers go
                    // through GetCard, which keeps only the text matching the bank card rule.
                    importData.AccountName = GetText(GetAccountName(file.Template, row, "AccountName"));
                    importData.AccountNumber = GetCard(file.Template, row, "AccountNumber");
                    importData.AgencyCardNo = GetCellStringValueByTemplate(file.Template, row, "AgencyCardNo");
                    importData.AgencyCardType = GetCellStringValueByTemplate(file.Template, row, "AgencyCardType");
                    importData.AgencyIdentifying = GetCellStringValueByTemplate(file.Template, row, "AgencyIdentifying");
                    importData.AgencyName = GetCellStringValueByTemplate(file.Template, row, "AgencyName");
                    importData.AgencyPhone = GetCellStringValueByTemplate(file.Template, row, "AgencyPhone");
                    importData.ATMBank = GetCellStringValueByTemplate(file.Template, row, "ATMBank");
                    importData.ATMNo = GetCellStringValueByTemplate(file.Template, row, "ATMNo");
                    importData.Balance = GetCellDoubleValueByTemplate(file.Template, row, "Balance");
                    importData.OtherBalance = GetCellDoubleValueByTemplate(file.Template, row, "OtherBalance");
                    importData.BusName = GetCellStringValueByTemplate(file.Template, row, "BusName");
                    importData.CashIdentifying = GetCellStringValueByTemplate(file.Template, row, "CashIdentifying");
                    importData.ClientNo = GetCellStringValueByTemplate(file.Template, row, "ClientNo");
                    importData.CrossIdentifying = GetCellStringValueByTemplate(file.Template, row, "CrossIdentifying");
                    importData.Currency = GetCellStringValueByTemplate(file.Template, row, "Currency");
                    importData.CardNo = GetText(GetCellStringValueByTemplate(file.Template, row, "CardNo"));
                    importData.CardType = GetCellStringValueByTemplate(file.Template, row, "CardType");
                    importData.InIdentifying = GetCellStringValueByTemplate(file.Template, row, "InIdentifying");
                    importData.MoneyCNY = GetCellDoubleValueByTemplate(file.Template, row, "MoneyCNY");
                    importData.MoneyUSA = GetCellDoubleValueByTemplate(file.Template, row, "MoneyUSA");
                    importData.OtherAccountName = GetText(GetAccountName(file.Template, row, "OtherAccountName"));
                    importData.OtherAccountNumber = GetCard(file.Template, row, "OtherAccountNumber");
                    importData.OtherBankName = GetCellStringValueByTemplate(file.Template, row, "OtherBankName");
                    importData.OtherBankNo = GetCellStringValueByTemplate(file.Template, row, "OtherBankNo");
                    importData.OtherCardNo = GetText(GetCellStringValueByTemplate(file.Template, row, "OtherCardNo"));
                    importData.OtherCardType = GetCellStringValueByTemplate(file.Template, row, "OtherCardType");
                    importData.TradeAddress = GetCellStringValueByTemplate(file.Template, row, "TradeAddress");
                    importData.TradeBankName = GetCellStringValueByTemplate(file.Template, row, "TradeBankName");
                    importData.TradeBankNo = GetCellStringValueByTemplate(file.Template, row, "TradeBankNo");
                    importData.TradeDate = GetCellDateTimeValueByTemplate(file.Template, row, "TradeDate");
                    importData.TradeDescribe = GetCellStringValueByTemplate(file.Template, row, "TradeDescribe");
                    importData.TradeIp = GetCellStringValueByTemplate(file.Template, row, "TradeIp");
                    importData.TradeMac = GetCellStringValueByTemplate(file.Template, row, "TradeMac");
                    importData.TradeMoney = GetCellDoubleValueByTemplate(file.Template, row, "TradeMoney");
                    importData.TradeNo = GetCellStringValueByTemplate(file.Template, row, "TradeNo");
                    importData.TradeWay = GetCellStringValueByTemplate(file.Template, row, "TradeWay");
                    importData.OpenAccountBank = GetCellStringValueByTemplate(file.Template, row, "OpenAccountBank");
                    importData.Remark = GetCellStringValueByTemplate(file.Template, row, "Remark");
                    importData.BankCardNumber = GetCard(file.Template, row, "BankCardNumber");
                    // The first column is parsed as the row number and keys the record for the
                    // ordered pass; messages print it plus one. The record is keyed before the
                    // date and amount checks, so rows rejected below still take part in card
                    // fill-forward and hashing, though they are never added to imports. A
                    // non-integer first column throws, and the row is only logged.
                    rowDic.TryAdd(int.Parse(row[0].ToString()), importData);

                    //判断日期和金额
                    if (importData.TradeDate.Equals(DateTime.MinValue))
                    {
                        lock (log) log.AppendLine(string.Format("数据行{0}交易时间不能为空，校验不通过！", int.Parse(row[0].ToString()) + 1));
                        return;
                    }
                    // A row is rejected only when all three amounts are zero; for example,
                    // TradeMoney 0 with MoneyCNY 200 passes.
                    if (importData.TradeMoney == 0 && importData.MoneyCNY == 0 && importData.MoneyUSA == 0)
                    {
                        lock (log) log.AppendLine(string.Format("数据行{0}交易金额不能为0，校验不通过！", int.Parse(row[0].ToString()) + 1));
                        return;
                    }
                    //给人民币和美元赋值，不用多个线程单独处理了，所以加上线程锁
                    lock (importData)
                    {
                        /*根据word附件 最新修改的交易方向规则 */
                        bool ch = true;
                        // True when only the out-column rule matched and false when only the
                        // in-column rule matched; ch reports whether exactly one matched.
                        importData.TradeDirection = GetTradeDirection(file.Template, row, out ch);
                        if (importData.TradeDirection)
                        {
                            // A reversal (冲正) in the description or remark turns an out-direction
                            // row into an in-direction one, and in-direction rows are never
                            // flipped. The flip happens before ch is tested, so a mismatched row
                            // is still rejected.
                            if (importData.TradeDescribe.Contains("冲正") || importData.Remark.Contains("冲正"))
                            {
                                importData.TradeDirection = !importData.TradeDirection;
                            }
                        }
                        if (!ch)
                        {
                            lock (log) log.AppendLine(string.Format("数据行{0}交易方向不匹配，校验不通过！", int.Parse(row[0].ToString()) + 1));
                            return;
                        }

                        //交易金额取绝对值
                        importData.TradeMoney = Math.Abs(importData.TradeMoney);
                        // TradeMoney is made non-negative before conversion, so the CNY and USD
                        // amounts derived from it are non-negative too and the sign is carried
                        // only by TradeDirection.
                        SetMoney(importData);
                    }
                    importData.CreateTime = DateTime.Now;
                    importData.ModifyTime = DateTime.Now;
                    imports.Add(importData);
                }
                catch (Exception ex)
                {
                    // An exception while mapping logs only its message, without a row number, and
                    // the row is not returned.
                    lock (log) log.AppendLine(ex.Message);
                }

            });

            // Messages from the parallel pass come first in strLog, followed by those of the
            // ordered pass.
            strLog.AppendLine(log.ToString());
            string tempLastCardNo = string.Empty;
            HashSet<ImportBase> rejected = new HashSet<ImportBase>();
            // Records are walked in row-number order, so fill-forward copies from the row just
            // above in the sheet.
            foreach (var m in rowDic.OrderBy(K => K.Key))
            {
                // Example: rows 3, 4 and 5 with cards A, empty and empty all end with A. A leading
                // empty card stays empty, because tempLastCardNo starts empty.
                if (IsAutoCardNullToFill && string.IsNullOrEmpty(m.Value.BankCardNumber))
                {
                    m.Value.BankCardNumber = tempLastCardNo;
                }
                // Updated on every row, filled or not, so a later non-empty card starts a new
                // chain.
                tempLastCardNo = m.Value.BankCardNumber;
                m.Value.MasterAccount = GetMasterAccount(m.Value.AccountNumber, m.Value.BankCardNumber);

                //交易账号、卡号生成哈希值
                if (string.IsNullOrEmpty(m.Value.AccountNumber) && string.IsNullOrEmpty(m.Value.BankCardNumber) && string.IsNullOrEmpty(m.Value.OtherAccountNumber))
                {
                    strLog.AppendLine(string.Format("数据行{0}不存在本方和对方账号，校验不通过！", m.Key + 1));
                    // Rejected records get no hash values and are removed from the returned list
                    // at the end.
                    rejected.Add(m.Value);
                    continue;
                }
                else if (string.IsNullOrEmpty(m.Value.AccountNumber) && string.IsNullOrEmpty(m.Value.BankCardNumber))
                {
                    strLog.AppendLine(string.Format("数据行{0}交易账、卡号长度不符合规则，校验不通过！", m.Key + 1));
                    rejected.Add(m.Value);
                    continue;
                }

                #region 生成哈希值
                int equalHash = 0;
                int noTimeEqualHash = 0;
                string EqulHashStr = string.Empty;
                // Looked up for each record. A mapped Balance column takes precedence over
                // TradeDescribe as the extra part of the hash string.
                var b = currentTemplate?.Maps?.FirstOrDefault(a => a.Header?.key == "Balance");
                var t = currentTemplate?.Maps?.FirstOrDefault(a => a.Header?.key == "TradeDescribe");
                var oldTradeTime = DateTime.MinValue;
                // Compares the time-of-day text of DateTime.MinValue, which is midnight, with the
                // trade's, so this branch runs for trades whose time is midnight. Both branches
                // build the same string.
                if (oldTradeTime.ToLongTimeString().Equals(m.Value.TradeDate.ToLongTimeString()))
                {
                    // Example: master and counterpart hash codes 12 and -34 with money 500 give
                    // "12-34&<date>&500". "&<balance>" is appended when Balance is mapped, or
                    // "&<description>" when only TradeDescribe is.
                    EqulHashStr = $"{(m.Value.MasterAccount.GetHashCode().ToString() + m.Value.OtherAccountNumber.GetHashCode().ToString())}&{m.Value.TradeDate}&{m.Value.TradeMoney}";
                    if (b != null)
                    {
                        EqulHashStr += $"&{m.Value.Balance}";
                    }
                    else if (t != null)
                    {
                        EqulHashStr += $"&{m.Value.TradeDescribe}";
                    }
                }
                else
                {
                    EqulHashStr = $"{(m.Value.MasterAccount.GetHashCode().ToString() + m.Value.OtherAccountNumber.GetHashCode().ToString())}&{m.Value.TradeDate}&{m.Value.TradeMoney}";
                    if (b != null)
                    {
                        EqulHashStr += $"&{m.Value.Balance}";
                    }
                    else if (t != null)
                    {
                        EqulHashStr += $"&{m.Value.TradeDescribe}";
                    }
                }
                // EqualHash covers the trade date and the balance or description, while
                // NoTimeEqualHash below covers only the two accounts and the amount.
                equalHash = EqulHashStr.GetHashCode();

                //不带时间
                noTimeEqualHash = $"{ m.Value.MasterAccount.GetHashCode() + m.Value.OtherAccountNumber.GetHashCode()}&{m.Value.TradeMoney}".GetHashCode();
                m.Value.NoTimeEqualHash = noTimeEqualHash;

                m.Value.EqualHash = equalHash;
                #endregion 生成哈希值
            }

            // Drops the records rejected in the ordered pass; rows rejected in the parallel pass
            // were never added to imports.
            return imports.Where(i => !rejected.Contains(i)).ToList();
        }

        #region 计算交易账卡号
        /// <summary>
        /// 获取交易账卡号
        /// </summary>
        /// <param name="accountNumber">交易账号</param>
        /// <param name="bankCardNumber">卡号</param>
        /// <returns></returns>
        private string GetMasterAccount(string accountNumber, string bankCardNumber)
        {
            string masterAccount = string.Empty;
            // Example: with account 1001 and a card number, the card is returned if
            // IsFirstUseCardNo is set, else 1001. With only one present, that one is returned
            // whatever the setting, and with both empty the result is empty.
            if (string.IsNullOrEmpty(bankCardNumber))
            {
                masterAccount = accountNumber;
            }
            else if (string.IsNullOrEmpty(accountNumber))
            {
                masterAccount = bankCardNumber;
            }
            else
            {
                if (FundSetting.IsFirstUseCardNo)
                {
                    masterAccount = bankCardNumber;
                }
                else
                {
                    masterAccount = accountNumber;
                }
            }
            return masterAccount;
        }
        #endregion 计算交易账卡号

        #region 根据原币金额跟币种计算人民币，美元金额
        /// <summary>
        /// 根据原币金额跟币种计算人民币，美元金额
        /// </summary>
        /// <param name="itemBankBill"></param>
        private void SetMoney(BankBillDataDto itemBankBill)
        {
            if (!string.IsNullOrEmpty(itemBankBill.Currency))
            {
                // CNY or RMB in any case, or a currency containing 人民, copies TradeMoney into
                // MoneyCNY and replaces any value read from the sheet.
                if (itemBankBill.Currency.ToUpper().Equals("CNY") || itemBankBill.Currency.ToUpper().Equals("RMB") || itemBankBill.Currency.Contains("人民"))
                {
                    itemBankBill.MoneyCNY = itemBankBill.TradeMoney;
                }
                else
                {
                    // The first rate whose 、-separated MatchingRule lists the currency (compared
                    // in upper case) converts TradeMoney, but only when the sheet gave no
                    // MoneyCNY. Example: currency usd, rule "USD、美元", rate 7 and TradeMoney 100
                    // give MoneyCNY 700. With no matching rate, MoneyCNY stays as read, possibly
                    // 0.
                    foreach (var item in FundSetting.Rates)
                    {
                        string[] MatchingRule = (item.MatchingRule ?? "").ToUpper().Split("、".ToArray());
                        if (MatchingRule.Contains(itemBankBill.Currency.ToUpper())) //转化币种
                        {
                            if (itemBankBill.MoneyCNY == 0)
                            {
                                itemBankBill.MoneyCNY = itemBankBill.TradeMoney * item.ExchangeRate;
                                break;
                            }
                        }
                    }
                }
            }
            else if (string.IsNullOrEmpty(itemBankBill.Currency))
            {
                // An empty currency is treated as CNY.
                itemBankBill.MoneyCNY = itemBankBill.TradeMoney;
            }

            // A MoneyUSA read from the sheet is kept; otherwise it is MoneyCNY divided by the
            // dollar rate, for example 700 / 7 = 100.
            if (itemBankBill.MoneyUSA == 0)
            {
                itemBankBill.MoneyUSA = itemBankBill.MoneyCNY / USARate.ExchangeRate;
            }
        }
        #endregion 根据原币金额跟币种计算人民币，美元金额
        /// <summary>
        /// Without an extension it returns false with isOk true. With an extension missing either
        /// header it returns true with isOk true, so the row counts as out-direction. Otherwise
        /// isOk turns false when both rules match, neither matches, or reading or parsing throws.
        /// </summary>
        private bool GetTradeDirection(MapTemplate template, DataRow row, out bool isOk)
        {
            isOk = true;
            var direction = false;
            try
            {
                if (template.Extend != null)
                {
                    var extend = (template.Extend as BankFlowMapExtend);
                    //如果没有收入列和支出列规则信息则直接外部提供的交易方向
                    if (string.IsNullOrEmpty(extend.InMap.Header) || string.IsNullOrEmpty(extend.OutMap.Header))
                        return true;
                    // The cleaned header names are written back onto the template's maps, so later
                    // rows and imports using this template see them already cleaned.
                    extend.InMap.Header = extend.InMap.Header?.RemoveExtraKeyString();
                    extend.OutMap.Header = extend.OutMap.Header?.RemoveExtraKeyString();
                    string inHeaderValue = row[extend.InMap.Header].ToString().Trim();
                    string outHeaderValue = row[extend.OutMap.Header].ToString().Trim();
                    string _temp = "";
                    // A negative amount in one column, with the other column empty or "0", is
                    // moved without its sign to the other column. Example: in "-500" and out ""
                    // become in "" and out "500", so a negative income is read as an outflow.
                    if ((inHeaderValue.StartsWith("-") && (outHeaderValue == "0" || string.IsNullOrEmpty(outHeaderValue))) ||
                        (outHeaderValue.StartsWith("-") && (inHeaderValue == "0" || string.IsNullOrEmpty(inHeaderValue))))
                    {
                        _temp = inHeaderValue.TrimStart('-');
                        inHeaderValue = outHeaderValue.TrimStart('-');
                        outHeaderValue = _temp;
                    }
                    bool isIn = GetBankTradeDirection(extend.InMap.Operate, inHeaderValue, extend.InMap.Rule);
                    bool isOut = GetBankTradeDirection(extend.OutMap.Operate, outHeaderValue, extend.OutMap.Rule);
                    if (isIn && !isOut)
                        direction = false;
                    else if (isOut && !isIn)
                        direction = true;
                    else //都不匹配 
                    {
                        isOk = false;
                    }
                }
                return direction;
            }
            catch (Exception)
            {
                isOk = false;
            }
            return direction;
        }
        /// <summary>
        /// Evaluates one column rule by comparing operate with the OperatorTypes names; an
        /// unrecognised operate gives false. Parse failures throw to GetTradeDirection, which marks
        /// the row as mismatched.
        /// </summary>
        private bool GetBankTradeDirection(string operate, string cellValue, string rule)
        {
            if (OperatorTypes.等于空.ToString() == operate)
                return string.IsNullOrEmpty(cellValue);
            else if (OperatorTypes.不等于空.ToString() == operate)
                return !string.IsNullOrEmpty(cellValue);
            else if (OperatorTypes.不包含.ToString() == operate)
                return !cellValue.Contains(rule);
            else if (OperatorTypes.包含.ToString() == operate)
                return cellValue.Contains(rule);
            else if (OperatorTypes.不等于.ToString() == operate)
            {
                decimal temp;
                // When the cell parses as a decimal the rule must parse too, and the values are
                // compared numerically, so "100.0" equals "100". Otherwise a culture-sensitive
                // string comparison is used.
                if (decimal.TryParse(cellValue, out temp))
                    return decimal.Parse(cellValue).CompareTo(decimal.Parse(rule)) != 0;
                else
                    return cellValue.CompareTo(rule) != 0;
            }
            else if (OperatorTypes.等于.ToString() == operate)
                return CompareMoreRule(cellValue, rule);
            else if (OperatorTypes.大于.ToString() == operate)
            {
                // ASCII and full-width commas are stripped and an empty cell counts as 0. For
                // example, "1,200.50" against rule "0" is greater. The rule itself is parsed
                // unchanged.
                string val = Regex.Replace(cellValue, @",|，", "", RegexOptions.IgnorePatternWhitespace);
                if (string.IsNullOrEmpty(val)) val = "0";
                return decimal.Parse(val).CompareTo(decimal.Parse(rule)) > 0;
            }
            else if (OperatorTypes.小于.ToString() == operate)
            {
                string val = Regex.Replace(cellValue, @",|，", "", RegexOptions.IgnorePatternWhitespace);
                if (string.IsNullOrEmpty(val)) val = "0";
                return decimal.Parse(val).CompareTo(decimal.Parse(rule)) < 0;
            }
            return false;
        }
        /// <summary>
        /// Matches the cell against a list: the rule is split on ASCII or full-width commas with
        /// empty parts dropped, and any part that compares equal (culture-sensitive CompareTo)
        /// matches. Example: rule "借，D" matches cell "D". Parts keep any surrounding spaces.
        /// </summary>
        private bool CompareMoreRule(string cellValue, string rule)
        {
            foreach (string v in rule.Replace('，', ',').Split(",".ToArray(), StringSplitOptions.RemoveEmptyEntries))
            {
                if (v.CompareTo(cellValue) == 0)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Extracts the text matching FundSetting.BankCardRule from the mapped column or columns,
        /// returning the matched text, or empty when nothing matches.
        /// </summary>
        private string GetCard(MapTemplate template, DataRow row, string dbKey)
        {
            var maps = template.Maps.Where(k => k.Header.key == dbKey);
            if (maps == null)
            {
                return string.Empty;
            }
            // Own and counterpart account numbers mapped to exactly two columns get the rules
            // below, where a column whose name contains 卡 is treated as the card column. Other
            // keys and other column counts use the combined text from GetStringValues.
            if (dbKey.Equals("AccountNumber") || dbKey.Equals("OtherAccountNumber"))//处理具有优先级的选项
            {
                if (maps.Count() == 2)
                {
                    var card1 = row[maps.ElementAt(0).MapCellName].ToString();
                    var card2 = row[maps.ElementAt(1).MapCellName].ToString();
                    if (string.IsNullOrEmpty(card1) && string.IsNullOrEmpty(card2))
                    {
                        return string.Empty;
                    }
                    if (string.IsNullOrEmpty(card1) || string.IsNullOrEmpty(card2))
                    {
                        // With one column empty, the other is trimmed of '-', ' ' and '_' at both
                        // ends and then matched.
                        Match match_one = Regex.Match((string.IsNullOrEmpty(card2) ? card1 : card2).Trim("- _".ToArray()), FundSetting.BankCardRule);
                        return match_one.Value;
                    }

                    Match match1, match2;
                    match1 = Regex.Match(card1.Trim("- _".ToArray()), FundSetting.BankCardRule);
                    match2 = Regex.Match(card2.Trim("- _".ToArray()), FundSetting.BankCardRule);
                    // With IsFirstUseBankCoce set, the card column's match is preferred; without
                    // it, the other column's is. Either way the fallback is the remaining column's
                    // match value, which may be empty. Example: first column 卡号 holding a card and
                    // second holding 1001 returns the card match when set, and the match in 1001
                    // if any when not set.
                    if (FundSetting.IsFirstUseBankCoce)
                    {
                        string isMatch = string.Empty;
                        if (maps.ElementAt(0).MapCellName.Contains("卡"))
                        {
                            if (!match1.Success)
                            {
                                isMatch = match2.Value;
                            }
                            else
                            {
                                isMatch = match1.Value;
                            }
                        }
                        else
                        {
                            if (!match2.Success)
                            {
                                isMatch = match1.Value;
                            }
                            else
                            {
                                isMatch = match2.Value;
                            }
                        }

                        return isMatch;
                    }
                    else
                    {
                        if (maps.ElementAt(0).MapCellName.Contains("卡"))
                        {
                            if (!match2.Success)
                            {
                                return match1.Value;
                            }
                            else
                            {
                                return match2.Value;
                            }
                        }
                        else
                        {
                            if (!match1.Success)
                            {
                                return match2.Value;
                            }
                            else
                            {
                                return match1.Value;
                            }
                        }
                    }
                }
            }
            // On this path no trimming happens before matching, unlike the two-column case.
            string strValue = GetStringValues(maps, row);
            Match match = Regex.Match(strValue, FundSetting.BankCardRule);
            return match.Value;
        }
        #endregion 将DataRow转换为BankBillDataDto实体
    }
}
