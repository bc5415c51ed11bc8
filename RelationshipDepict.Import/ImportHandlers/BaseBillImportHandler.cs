/*
 * Reads bank-statement rows through a mapping template to decide whether each transaction is debit
 * or credit, and to pick card or account numbers from one or two mapped columns. InitParams must
 * run before the other methods, because GetCard and GetCardNumber read FundSetting for the
 * card-number pattern and the column preferences. GetTradeDirection checks the inflow and outflow
 * columns separately through GetBankTradeDirection, which uses CompareMoreRule for list matches.
 * It accepts the row only when exactly one side matches.
 */
using Miverio.IA.Infrastructure.Core;
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace RelationshipDepict.Import.ImportHandlers
{
    /// <summary>
    /// 支持账卡分离的处理方法
    /// </summary>
    public abstract class BaseBillImportHandler : BaseImportHandler
    {
        /// <summary>
        /// Holds the card regex and the column-preference switches; it is null until InitParams
        /// assigns it.
        /// </summary>
        protected FundSettingsViewModel FundSetting;

        public override void InitParams()
        {
            FundSetting = new FundSettingsViewModel();
        }
        /// <summary>
        /// 获取交易方向 true借 false贷
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        protected bool GetTradeDirection(View.MapTemplate template, DataRow row, out bool isOk)
        {
            // Any exception below lands in the catch and clears isOk, such as a header missing
            // from the row's table or a non-numeric rule in a numeric comparison.
            isOk = true;
            var debit = false;
            try
            {
                // Without an Extend the method returns false (credit) with isOk still true.
                if (template.Extend != null)
                {
                    var ex = template.Extend as BankFlowMapExtend;
                    // When either header is unset no direction can be read, so the row is treated
                    // as debit and isOk stays true.
                    if (string.IsNullOrEmpty(ex.InMap.Header) || string.IsNullOrEmpty(ex.OutMap.Header))
                    {
                        return true;
                    }
                    else
                    {
                        // The cleaned headers are written back into the shared template, so later
                        // rows use the already cleaned names.
                        ex.InMap.Header = ex.InMap.Header?.RemoveExtraKeyString();
                        ex.OutMap.Header = ex.OutMap.Header?.RemoveExtraKeyString();
                        string inValue = row[ex.InMap.Header].ToString().Trim();
                        string outValue = row[ex.OutMap.Header].ToString().Trim();
                        string tempStr = "";
                        // A negative amount in one column, with the other column empty or "0", is
                        // moved to the opposite column without its sign. For example, in "-100"
                        // and out "" become in "" and out "100", so a negative inflow is judged as
                        // an outflow.
                        if ((inValue.StartsWith("-") && (outValue == "0" || string.IsNullOrEmpty(outValue))) ||
                            (outValue.StartsWith("-") && (inValue == "0" || string.IsNullOrEmpty(inValue))))
                        {
                            tempStr = inValue.TrimStart('-');
                            inValue = outValue.TrimStart('-');
                            outValue = tempStr;
                        }
                        // rs tells whether the inflow column meets its rule, and cs whether the
                        // outflow column meets its rule.
                        var rs = GetBankTradeDirection(ex.InMap.Operate, inValue, ex.InMap.Rule);
                        var cs = GetBankTradeDirection(ex.OutMap.Operate, outValue, ex.OutMap.Rule);
                        // Only one side matching is conclusive: inflow alone gives credit (false)
                        // and outflow alone gives debit (true). When both or neither match, isOk
                        // is cleared and false is returned.
                        if (rs && !cs)
                        {
                            debit = false;
                        }
                        else if (cs && !rs)
                        {
                            debit = true;
                        }
                        else
                        {
                            isOk = false;
                        }
                    }
                }
            }
            catch (Exception)
            {
                isOk = false;
            }
            return debit;
        }


        protected string GetCard(View.MapTemplate template, DataRow row, string dbKey)
        {
            // Collects every template column mapped to dbKey; one key can be mapped to two
            // columns.
            var maps = template.Maps.Where(k => k.Header.key == dbKey);
            if (maps == null)
                return string.Empty;
            // The two-column choice applies only to the own and counterparty account keys. Other
            // keys, or other column counts, fall through to the joined value at the end.
            if (dbKey.Equals("AccountNumber") || dbKey.Equals("OtherAccountNumber"))
            {
                if (maps.Count() == 2)
                {
                    var value1 = row[maps.ElementAt(0).MapCellName].ToString();
                    var value2 = row[maps.ElementAt(1).MapCellName].ToString();
                    // Trimming removes spaces, hyphens and underscores from both ends before the
                    // card pattern is matched.
                    if (string.IsNullOrEmpty(value1) && string.IsNullOrEmpty(value2))
                    {
                        return string.Empty;
                    }
                    else if (string.IsNullOrEmpty(value1) || string.IsNullOrEmpty(value2))
                    {
                        // With one column empty, the other is matched; a failed match yields an
                        // empty string.
                        return Regex.Match((string.IsNullOrEmpty(value2) ? value1 : value2).Trim(" - _".ToArray()), FundSetting.BankCardRule).Value;
                    }
                    else
                    {
                        var m1 = Regex.Match(value1.Trim(" - _".ToArray()), FundSetting.BankCardRule);
                        var m2 = Regex.Match(value2.Trim(" - _".ToArray()), FundSetting.BankCardRule);
                        // With IsFirstUseBankCoce set, the column whose name contains "卡" is
                        // preferred and the other is the fallback. Only the first column's name is
                        // checked, so if it lacks "卡" the second column is taken as preferred.
                        if (FundSetting.IsFirstUseBankCoce)
                        {
                            if (maps.ElementAt(0).MapCellName.Contains("卡"))
                            {
                                if (!m1.Success)
                                {
                                    return m2.Value;
                                }
                                else
                                    return m1.Value;
                            }
                            else
                            {
                                if (!m2.Success)
                                {
                                    return m1.Value;
                                }

                                else
                                    return m2.Value;
                            }
                        }
                        else
                        {
                            // Here the preference flips: the column without "卡" wins, and the "卡"
                            // column is used only when the other's pattern match fails.
                            if (maps.ElementAt(0).MapCellName.Contains("卡"))
                            {
                                if (!m2.Success)
                                {
                                    return m1.Value;
                                }

                                else
                                    return m2.Value;
                            }
                            else
                            {
                                if (!m1.Success)
                                {
                                    return m2.Value;
                                }
                                else
                                    return m1.Value;
                            }
                        }
                    }
                }
            }

            // This covers single columns, other column counts and other keys. GetStringValues
            // combines the mapped cells, and the first card-pattern match is returned, or "" if
            // there is none.
            return Regex.Match(GetStringValues(maps, row), FundSetting.BankCardRule).Value;
        }
        /// <summary>
        /// 第三方账号
        /// </summary>
        /// <param name="template"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        protected string GetCardNumber(View.MapTemplate template, DataRow row, string key)
        {
            // Unlike GetCard, only the preferred card column goes through the pattern; the
            // fallback column is returned raw.
            var maps = template.Maps.Where(k => k.Header.key == key);
            if (maps == null)
                return string.Empty;
            if (maps.Count() == 2)
            {
                var value1 = row[maps.ElementAt(0).MapCellName].ToString();
                var value2 = row[maps.ElementAt(1).MapCellName].ToString();
                // With IsFirstUseCardNo set, whichever column has "卡" in its name is matched
                // first, checking the first column before the second. An empty match falls back to
                // the other column's untrimmed text.
                if (FundSetting.IsFirstUseCardNo)
                {
                    if (maps.ElementAt(0).MapCellName.Contains("卡"))
                    {
                        var value = Regex.Match(value1.Trim(" - _".ToArray()), FundSetting.BankCardRule).Value;
                        if (string.IsNullOrEmpty(value))
                            value = value2;
                        return value;
                    }
                    else if (maps.ElementAt(1).MapCellName.Contains("卡"))
                    {
                        var value = Regex.Match(value2.Trim(" - _".ToArray()), FundSetting.BankCardRule).Value;
                        if (string.IsNullOrEmpty(value))
                            value = value1;
                        return value;
                    }
                }

                // Otherwise, or when neither name has "卡", the second column wins whenever it is
                // non-empty: value1 "A" and value2 "" return "A".
                if (!string.IsNullOrEmpty(value2))
                    return value2;
                return value1;
            }

            // For one column or more than two, the combined mapped text is returned without
            // pattern matching.
            return GetStringValues(maps, row);
        }

        /// <summary>
        /// 获取交易方向 true借 false贷
        /// </summary>
        /// <param name="operate"></param>
        /// <param name="cellValue"></param>
        /// <param name="rule"></param>
        /// <returns></returns>
        private bool GetBankTradeDirection(string operate, string cellValue, string rule)
        {
            // operate holds an OperatorTypes member name and is compared by that name. An
            // unrecognised name returns false, so that side never matches.
            if (OperatorTypes.等于空.ToString() == operate)
            {
                return string.IsNullOrEmpty(cellValue);
            }
            else if (OperatorTypes.不等于空.ToString() == operate)
            {
                return !string.IsNullOrEmpty(cellValue);
            }
            else if (OperatorTypes.不包含.ToString() == operate)
            {
                // The contains rules need a non-null rule, since string.Contains throws on null.
                return !cellValue.Contains(rule);
            }
            else if (OperatorTypes.包含.ToString() == operate)
            {
                return cellValue.Contains(rule);
            }
            else if (OperatorTypes.不等于.ToString() == operate)
            {
                decimal a;
                // If the cell parses as a decimal, both sides are compared as numbers, so "100.00"
                // equals "100"; otherwise they are compared as strings. The rule must then parse
                // too, or the exception reaches GetTradeDirection's catch.
                if (decimal.TryParse(cellValue, out a))
                {
                    return decimal.Parse(cellValue).CompareTo(decimal.Parse(rule)) != 0;
                }
                return cellValue.CompareTo(rule) != 0;
            }
            else if (OperatorTypes.等于.ToString() == operate)
            {
                return CompareMoreRule(cellValue, rule);
            }
            else if (OperatorTypes.大于.ToString() == operate)
            {
                // ASCII and full-width commas are removed and an empty cell counts as 0, so
                // "1,200" against the rule "1000" is greater.
                var cv = Regex.Replace(cellValue, ",|，", "", RegexOptions.IgnorePatternWhitespace);
                if (string.IsNullOrEmpty(cv))
                    cv = "0";
                return decimal.Parse(cv).CompareTo(decimal.Parse(rule)) > 0;
            }
            else if (OperatorTypes.小于.ToString() == operate)
            {
                var cv = Regex.Replace(cellValue, ",|，", "", RegexOptions.IgnorePatternWhitespace);
                if (string.IsNullOrEmpty(cv))
                    cv = "0";
                return decimal.Parse(cv).CompareTo(decimal.Parse(rule)) < 0;
            }
            return false;
        }

        /// <summary>
        /// 对比交易方向
        /// </summary>
        /// <param name="cellValue"></param>
        /// <param name="rule"></param>
        /// <returns></returns>
        private bool CompareMoreRule(string cellValue, string rule)
        {
            // The rule is a comma list, using ASCII or full-width commas, with empty items
            // dropped. The cell must equal one item exactly: "A，B" matches "B" but not "AB" or "
            // B".
            var rulels = rule.Replace('，', ',').Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var r in rulels)
            {
                if (r.CompareTo(cellValue) == 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
