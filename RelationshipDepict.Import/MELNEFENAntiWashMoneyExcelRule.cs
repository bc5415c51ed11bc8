/*
 * Detects and splits a sheet holding several transaction lists. Each list starts with a header row
 * that contains every FlowRule title and must be preceded by a row whose first cell names it. The
 * constructor may replace the titles with a list read from a JSON settings file, before Check and
 * GetSplitFlowDataTables use them. Check only confirms that a named header exists. Splitting
 * returns one table per header, with the source's columns.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace RelationshipDepict.Import
{
    public class MELNEFENAntiWashMoneyExcelRule : BaseExcelRule, IExcelRule
    {
        /// <summary>
        /// Static, so a list loaded by any constructor call replaces the titles for every instance.
        /// </summary>
        private static List<string> FlowRule = new List<string>
        {
            "交易时间",
            "交易方式",
            "付款方账号",
            "付款方名称",
            "付款方证件号码",
            "收款方账号",
            "收款方名称",
            "收款方证件号码",
            "货币名称",
            "原币金额",
            "报告机构",
            "交易发生地",
            "用途"
        };

        public MELNEFENAntiWashMoneyExcelRule()
        {
            var file = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "UserSetting/FxqRuleTitle.json");
            // Without the settings file the built-in titles stay; only a non-empty list replaces
            // them.
            var rule = File.Exists(file) ? ReadJson(file) : null;
            if (rule != null && rule.Any())
            {
                FlowRule = rule;
            }
        }

        public bool Check(DataTable dataTable)
        {
            bool result = false;
            DataRow lastRow = null;

            for (int i = 0; i < 100; i++)
            {
                if (i >= dataTable.Rows.Count)
                {
                    return false;
                }

                if (!result)
                {
                    // A header on the very first row never passes, since no row precedes it;
                    // GetSplitFlowDataTables makes no such demand.
                    result = FlowRule.All(T => dataTable.Rows[i].ItemArray.Contains(T)) && lastRow != null &&
                        !string.IsNullOrEmpty(lastRow[0]?.ToString() ?? "");
                }

                if (result)
                {
                    return true;
                }
                lastRow = dataTable.Rows[i];
            }

            return result;
        }

        /// <summary>
        ///根据账户拆分流水
        /// </summary>
        /// <param name="originalDt"></param>
        /// <returns></returns>
        public List<DataTable> GetSplitFlowDataTables(DataTable originalDt)
        {
            #region 根据表头行拆分
            List<DataTable> tables = new List<DataTable>();    //所有拆分后的结果表
            DataRow lastDataRow = null;
            DataTable currentTable = null;
            foreach (DataRow dr in originalDt.Rows)
            {
                if (FlowRule.All(T => dr.ItemArray.Contains(T)))
                {
                    // Clone copies the source's columns and table name but no rows; the header row
                    // itself becomes the first row of each part.
                    currentTable = originalDt.Clone();
                    currentTable.Rows.Add(dr.ItemArray);
                    if (lastDataRow != null)
                    {
                        if (!string.IsNullOrEmpty(lastDataRow[0]?.ToString() ?? ""))
                        {
                            // A source table named "Sheet1" with "A" in the previous row's first
                            // cell gives "Sheet1_A".
                            currentTable.TableName += "_" + lastDataRow[0]?.ToString();
                        }
                    }

                    #region 判断表名是否存在，如果存在则修改
                    if (tables.Any(a => a.TableName == currentTable.TableName))
                    {
                        // A clash is resolved once by appending "_1"; the new name is not checked
                        // again.
                        currentTable.TableName = currentTable.TableName + "_1";
                    }
                    #endregion
                    tables.Add(currentTable);
                }
                else
                {
                    if (currentTable != null)
                    {
                        // Rows with at most one filled cell are dropped, as are all rows before
                        // the first header.
                        if (dr.ItemArray.Count(T => T.ToString() != "") > 1)
                        {
                            currentTable.Rows.Add(dr.ItemArray);
                        }
                    }
                }
                lastDataRow = dr;
            }
            #endregion
            return tables;
        }

        private List<string> ReadJson(string path)
        {
            using (StreamReader file = File.OpenText(path))
            {
                // JSON text that is the literal null yields null, which the constructor ignores.
                return JsonConvert.DeserializeObject<List<string>>(file.ReadToEnd());
            }
        }
    }
}
