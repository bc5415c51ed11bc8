/*
 * Turns clipboard text copied from a spreadsheet into rows of cells. The text is split on '\n',
 * each row is cleaned by mergesame_t, and the result is split on '\t'. It returns null when the
 * clipboard has no text or when a SystemException occurs, which is logged.
 */
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.LogService.LogLocal;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// 系统粘贴板
    /// </summary>
    public class SystemPaste
    {        
        /// <summary>
        /// 获得Excel内存储的内容
        /// </summary>
        public static List<string[]> GetExcelPaste()
        {
            try
            {
                string paste = Clipboard.GetText();  //将粘贴板的内容读取为字符串
                if (string.IsNullOrEmpty(paste))
                {
                    return null;
                }
                // Trim drops the final newline, so no empty last row appears. For example,
                // "a\tb\r\nc\td\r\n" becomes two rows, "a\tb\r" and "c\td\r".
                String[] strs = paste.Trim().Split('\n');  //以换行符分割字符串，获得行数组
                string[] str1 = mergesame_t(strs[0]).Split('\t'); //以制表符分割行数组，获得列数组
                int rows = strs.Length;  //获得行数
                int cols = str1.Length;  //获得列数
                List<string[]> datas = new List<string[]>();
                for (int i = 0; i < rows; i++)
                {
                    // Rows are not padded to a common width, so rows may contain different numbers
                    // of cells.
                    string ss = mergesame_t(strs[i]);
                    if (ss != null)
                    {
                        string[] res = ss.Split('\t');
                        if (res != null)
                        {
                            datas.Add(res);
                        }
                    }
                }
                return datas;
            }
            catch (SystemException ex)
            {
                LogLocalFactory.LogError("SystemPaste的GetExcelPaste异常：", ex);
                return null;
            }
        }

        /// <summary>
        /// 替换粘贴板中内容的“\r”及连续的“\t”
        /// </summary>
        private static string mergesame_t(string str)
        {
            // ishaschar is true just after a kept tab, so any following tabs are dropped. This
            // removes empty cells: "a\t\tb\r" becomes "a\tb", giving two cells instead of three.
            bool ishaschar = false;
            string newstr = "";
            // A blank row or a lone "\r" returns "", which splits into a single empty cell.
            if (str.IsNullOrEmpty() || str == "\r")
            {
                return "";
            }
            foreach (char s in str)
            {
                if (s == '\r')
                {
                    continue;
                }
                else if (s == '\t')
                {
                    if (ishaschar)
                    {
                        continue;
                    }
                    else
                    {
                        ishaschar = true;
                    }
                }
                else
                {
                    ishaschar = false;
                }
                newstr = newstr + s;
            }
            // Drops one trailing tab, so "a\t" yields one cell instead of two.
            if (newstr[newstr.Length - 1] == '\t')
            {
                newstr = newstr.Substring(0, newstr.Length - 1);
            }
            return newstr;
        }
    }

}
