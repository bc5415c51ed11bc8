/*
 * Turns a text file whose fields are separated by "|!" into a DataTable of twenty string columns,
 * one row per line. Each line is trimmed, stripped of spaces and split. The pieces fill the
 * columns in the order they are added here, so field position alone decides which column a value
 * lands in.
 */
using System;
using System.IO;

namespace RelationshipDepict.Import
{
    public class ABCbatTocsvHelper
    {

        public static System.Data.DataTable GetFlowDataTable(string filepath)
        {
            System.Data.DataTable dt = new System.Data.DataTable();

            dt.Columns.Add("产品号", System.Type.GetType("System.String"));
            dt.Columns.Add("交易日期", System.Type.GetType("System.String"));
            dt.Columns.Add("交易时间", System.Type.GetType("System.String"));
            dt.Columns.Add("日志号", System.Type.GetType("System.String"));
            dt.Columns.Add("传票号", System.Type.GetType("System.String"));
            dt.Columns.Add("客户代码", System.Type.GetType("System.String"));
            dt.Columns.Add("客户名称", System.Type.GetType("System.String"));
            dt.Columns.Add("交易金额", System.Type.GetType("System.String"));
            dt.Columns.Add("交易后余额", System.Type.GetType("System.String"));
            dt.Columns.Add("交易渠道", System.Type.GetType("System.String"));
            dt.Columns.Add("摘要", System.Type.GetType("System.String"));
            dt.Columns.Add("商户名称", System.Type.GetType("System.String"));
            dt.Columns.Add("交易地点", System.Type.GetType("System.String"));
            dt.Columns.Add("APSH地点线索", System.Type.GetType("System.String"));
            dt.Columns.Add("交易对手账号", System.Type.GetType("System.String"));
            dt.Columns.Add("交易对手客户代码", System.Type.GetType("System.String"));
            dt.Columns.Add("交易对手户名", System.Type.GetType("System.String"));
            dt.Columns.Add("对手交易后余额", System.Type.GetType("System.String"));
            dt.Columns.Add("交易行号", System.Type.GetType("System.String"));
            dt.Columns.Add("交易行名称", System.Type.GetType("System.String"));
            // Every line becomes a row, including a header line or a blank one; nothing is
            // skipped.
            string[] lines = File.ReadAllLines(filepath);
            foreach (var item in lines)
            {
                // A trailing "|!|!|!" is cut first so it adds no empty fields: "A|!B|!|!|!"
                // becomes "A|!B" and splits into two values. All spaces are removed, including
                // those inside values.
                var datains = (item.EndsWith("|!|!|!", StringComparison.Ordinal) ? item.Substring(0, item.Length - 6) : item).Replace(" ", "").Split(new string[] { "|!" }, StringSplitOptions.None);
                // More than twenty pieces make Rows.Add throw; fewer leave the remaining columns
                // unset.
                dt.Rows.Add(datains);
            }
            return dt;
        }
    }
}
