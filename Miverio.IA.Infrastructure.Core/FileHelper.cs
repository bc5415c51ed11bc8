/*
 * Moves records between typed lists and a delimited text file, and handles file chores: content
 * hashing, reading text lines in a guessed encoding, collecting files by dialog-style filters, and
 * zipping or unzipping directory trees. The CSV pair is symmetric. EntitySaveToCsv turns each
 * property value into text through FormatValue, and CsvToEntity splits the text with ParseCsv and
 * converts each field back through ParseValue, so a format change on one side needs the matching
 * change on the other. Both sides use CsvLineTerminator as the row end and treat an unquoted NULL
 * as null. No state is kept between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;

namespace Miverio.IA.Infrastructure.Core
{
    public static class FileHelper
    {
        /// <summary>CSV 的行结束符（字段值中的换行不会断行）</summary>
        public const string CsvLineTerminator = "&miverio&miverio";

        /// <summary>
        /// 把记录写成 CSV（UTF-8）：首行为列名（不加引号，MySQL 以双引号为转义符跳过首行时不会误读），
        /// 列为 T 的公共属性（按反射给出的顺序），逗号分隔，值用双引号括起、值中的双引号写两遍，
        /// null 写作不加引号的 NULL，每行以 CsvLineTerminator 结束。
        /// 日期写作 yyyy-MM-dd HH:mm:ss，布尔写作 1/0，枚举写作数值，字节数组写作 Base64。
        /// </summary>
        public static void EntitySaveToCsv<T>(this IEnumerable<T> entities, string path)
        {
            // Column order is whatever reflection returns. CsvToEntity matches columns by header
            // name, not by position, so the order only has to agree between the header and the
            // data rows, which both use this one array.
            var props = typeof(T).GetProperties();
            var builder = new StringBuilder();
            builder.Append(string.Join(",", props.Select(p => p.Name))).Append(CsvLineTerminator);
            foreach (var entity in entities)
            {
                builder.Append(string.Join(",", props.Select(p => FormatValue(p.GetValue(entity, null))))).Append(CsvLineTerminator);
            }
            // The whole file is built in memory first and written in one step. UTF8Encoding(false)
            // leaves out the byte order mark.
            File.WriteAllText(path, builder.ToString(), new UTF8Encoding(false));
        }

        /// <summary>
        /// 读出 EntitySaveToCsv 写的 CSV：按首行的列名对应 T 的属性。
        /// </summary>
        public static List<T> CsvToEntity<T>(string path) where T : new()
        {
            // File.ReadAllText still honors a byte order mark if one is present. An empty file
            // gives no rows and so an empty list, and a header-only file also gives an empty list.
            var rows = ParseCsv(File.ReadAllText(path, Encoding.UTF8));
            var list = new List<T>();
            if (rows.Count == 0)
            {
                return list;
            }
            // Header names map to public properties by exact, case-sensitive name. A column with
            // no such property leaves a null slot that the loop skips, so extra columns are
            // ignored.
            var props = rows[0].Select(name => typeof(T).GetProperty(name ?? string.Empty)).ToArray();
            foreach (var row in rows.Skip(1))
            {
                var entity = new T();
                // Rows shorter than the header leave the remaining properties at the values new
                // T() gave them. Fields past the header's length are dropped.
                for (int i = 0; i < row.Count && i < props.Length; i++)
                {
                    // Properties without a setter are skipped rather than failing the whole read.
                    if (props[i] != null && props[i].CanWrite)
                    {
                        props[i].SetValue(entity, ParseValue(row[i], props[i].PropertyType), null);
                    }
                }
                list.Add(entity);
            }
            return list;
        }

        /// <summary>把全部字节写入流</summary>
        public static void writeAll(this Stream stream, byte[] data)
        {
            stream.Write(data, 0, data.Length);
        }

        /// <summary>文件内容的 MD5（32 位小写十六进制）</summary>
        public static string GetFileMd5(string path)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(path))
            {
                return HashCodeHelper.ByteArrayToHexString(md5.ComputeHash(stream));
            }
        }

        /// <summary>
        /// 逐行读文本文件。有 BOM 时按 BOM，否则是合法 UTF-8 时按 UTF-8，不是时按 GB18030。
        /// </summary>
        public static IEnumerable<string> GetFileLineText(string fileName)
        {
            // GetFileLineText is not an iterator, so the encoding is detected when it is called.
            // The lines themselves are read lazily as the result is enumerated.
            return File.ReadLines(fileName, DetectEncoding(fileName));
        }

        /// <summary>
        /// 目录（含子目录）中符合文件对话框筛选串（如 "数据文件|*.csv;*.xls"）的文件。
        /// </summary>
        public static List<string> GetDirectoryFiles(IEnumerable<string> dirs, string filter)
        {
            // Example: "Data|*.csv;*.xls" splits into ["Data", "*.csv;*.xls"], and the odd-indexed
            // parts hold the patterns, giving *.csv and *.xls. A filter without a bar, including
            // null or empty, has no odd part and falls back to *.*, so every file is returned.
            var parts = (filter ?? string.Empty).Split('|');
            var patterns = parts.Length > 1
                ? parts.Where((t, i) => i % 2 == 1).SelectMany(t => t.Split(';')).Select(t => t.Trim()).Where(t => t.Length > 0).ToList()
                : new List<string> { "*.*" };
            // Directories that do not exist are skipped without error. Distinct ignoring case
            // drops a path found by two patterns or by two overlapping roots.
            return dirs.Where(Directory.Exists)
                .SelectMany(dir => patterns.SelectMany(p => Directory.GetFiles(dir, p, SearchOption.AllDirectories)))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// 把目录（含子目录）中的文件写入压缩流，条目名为 parentPath 加相对路径。
        /// </summary>
        public static void ZipMultiFiles(string dir, ZipOutputStream zipStream, string parentPath)
        {
            // Files of a directory go in before its subdirectories. A directory with no files adds
            // no entry, so empty folders do not appear in the archive.
            foreach (var file in Directory.GetFiles(dir))
            {
                // parentPath is used as a plain prefix, so the caller passes an empty string or a
                // value ending in "/". The recursion keeps that form by appending the subdirectory
                // name and "/".
                var entry = new ZipEntry(parentPath + Path.GetFileName(file)) { DateTime = File.GetLastWriteTime(file) };
                zipStream.PutNextEntry(entry);
                using (var stream = File.OpenRead(file))
                {
                    stream.CopyTo(zipStream);
                }
                // The caller owns zipStream and must finish or close it after the top-level call
                // returns.
                zipStream.CloseEntry();
            }
            foreach (var sub in Directory.GetDirectories(dir))
            {
                ZipMultiFiles(sub, zipStream, parentPath + Path.GetFileName(sub) + "/");
            }
        }

        /// <summary>
        /// 把压缩流中的全部条目解压到 targetDir（zipPath 只用于出错信息）。
        /// </summary>
        public static void UnZipMultiFiles(string zipPath, ZipInputStream zipStream, string targetDir)
        {
            // Normalizing the root once lets each entry's resolved path be compared against it as
            // a prefix.
            var root = Path.GetFullPath(targetDir);
            Directory.CreateDirectory(root);
            ZipEntry entry;
            while ((entry = zipStream.GetNextEntry()) != null)
            {
                // GetFullPath resolves ".." segments, and Path.Combine returns the entry name
                // itself when that name is rooted. Either case resolves outside root and is caught
                // by the check below.
                var target = Path.GetFullPath(Path.Combine(root, entry.Name));
                if (!target.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                {
                    // Entries written before the failing one stay on disk.
                    throw new IOException(string.Format("压缩文件{0}中的条目{1}不在解压目录内。", zipPath, entry.Name));
                }
                if (entry.IsDirectory)
                {
                    Directory.CreateDirectory(target);
                    continue;
                }
                // Parent folders are created here as well, since an archive may list files without
                // separate directory entries.
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                // File.Create overwrites an existing file of the same name.
                using (var stream = File.Create(target))
                {
                    // CopyTo on the input stream stops at the end of the current entry's data, not
                    // at the end of the archive.
                    zipStream.CopyTo(stream);
                }
            }
        }

        private static Encoding DetectEncoding(string fileName)
        {
            // Only the first read of up to 64 KB is examined, so the rest of the file does not
            // affect the choice.
            var buffer = new byte[64 * 1024];
            int count;
            using (var stream = File.OpenRead(fileName))
            {
                count = stream.Read(buffer, 0, buffer.Length);
            }
            if (count >= 3 && buffer[0] == 0xEF && buffer[1] == 0xBB && buffer[2] == 0xBF)
            {
                return Encoding.UTF8;
            }
            // FF FE selects little-endian UTF-16 (Encoding.Unicode), and FE FF selects big-endian.
            if (count >= 2 && ((buffer[0] == 0xFF && buffer[1] == 0xFE) || (buffer[0] == 0xFE && buffer[1] == 0xFF)))
            {
                return buffer[0] == 0xFF ? Encoding.Unicode : Encoding.BigEndianUnicode;
            }
            try
            {
                // The strict decoder throws on invalid bytes. Because flush is false, a multibyte
                // character cut off at the end of the sample is held back rather than reported as
                // invalid. An empty file or pure ASCII decodes cleanly and selects UTF-8.
                new UTF8Encoding(false, true).GetDecoder().GetCharCount(buffer, 0, count, false);
                return Encoding.UTF8;
            }
            catch (DecoderFallbackException)
            {
                // Any sample that is not valid UTF-8 is taken as GB18030, with no further check.
                return Encoding.GetEncoding("GB18030");
            }
        }

        private static string Quote(string value)
        {
            // Example: He said "hi" becomes "He said ""hi""", and ParseCsv reads each doubled
            // quote back as one.
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        private static string FormatValue(object value)
        {
            // Every non-null value is quoted, so only a real null produces the bare NULL. A string
            // whose text is NULL is written "NULL" and read back as that string.
            if (value == null)
            {
                return "NULL";
            }
            if (value is DateTime time)
            {
                // Sub-second parts and DateTime.Kind are not written, so they are lost on the
                // round trip.
                return Quote(time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            }
            if (value is bool flag)
            {
                return Quote(flag ? "1" : "0");
            }
            if (value is Enum)
            {
                // Example: an enum member whose underlying value is 3 is written "3". On read,
                // Enum.Parse accepts this numeric text.
                return Quote(Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), CultureInfo.InvariantCulture).ToString());
            }
            if (value is byte[] bytes)
            {
                return Quote(Convert.ToBase64String(bytes));
            }
            // The invariant culture writes a number like 1.5 with a dot whatever the current
            // culture, which matches the invariant parse in ParseValue.
            return Quote(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        private static object ParseValue(string text, Type type)
        {
            // underlying differs from type only for Nullable<T>, and the checks below use this to
            // tell int? from int.
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (text == null)
            {
                // An unquoted NULL becomes the default for a non-nullable value type (0 for int,
                // false for bool) and null for reference and nullable types.
                return type.IsValueType && underlying == type ? Activator.CreateInstance(type) : null;
            }
            if (underlying == typeof(string))
            {
                return text;
            }
            // An empty quoted field reads as null only for nullable types. For a plain int it
            // reaches Convert.ChangeType and throws FormatException.
            if (text.Length == 0 && underlying != type)
            {
                return null;
            }
            if (underlying == typeof(byte[]))
            {
                return Convert.FromBase64String(text);
            }
            if (underlying == typeof(bool))
            {
                // Anything other than 1 or true (in any letter case) reads as false, with no
                // error.
                return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
            }
            if (underlying.IsEnum)
            {
                // Enum.Parse accepts both the numeric text FormatValue writes and a member name.
                return Enum.Parse(underlying, text);
            }
            if (underlying == typeof(DateTime))
            {
                return DateTime.Parse(text, CultureInfo.InvariantCulture);
            }
            if (underlying == typeof(Guid))
            {
                return Guid.Parse(text);
            }
            // Covers the remaining IConvertible types, such as numbers and decimal; other types
            // throw.
            return Convert.ChangeType(text, underlying, CultureInfo.InvariantCulture);
        }

        /// <summary>拆出 CSV 的行与字段；不加引号的 NULL 为 null</summary>
        private static List<List<string>> ParseCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            // quoted records whether the current field had any quotes, so an empty quoted field
            // and a bare NULL can be told apart. inQuotes is true only between an opening quote
            // and its closing quote.
            bool quoted = false, inQuotes = false;
            int i = 0;
            // The lambda captures the variable row, not its value. After row is replaced at the
            // end of a record, it appends to the new list.
            Action endField = () =>
            {
                var value = field.ToString();
                row.Add(!quoted && value == "NULL" ? null : value);
                field.Clear();
                quoted = false;
            };
            while (i < text.Length)
            {
                char c = text[i];
                if (inQuotes)
                {
                    if (c == '"')
                    {
                        // A doubled quote inside quotes stands for one literal quote and does not
                        // close the field.
                        if (i + 1 < text.Length && text[i + 1] == '"')
                        {
                            field.Append('"');
                            i += 2;
                            continue;
                        }
                        inQuotes = false;
                    }
                    else
                    {
                        field.Append(c);
                    }
                    i++;
                    continue;
                }
                if (c == '"')
                {
                    inQuotes = true;
                    quoted = true;
                    i++;
                }
                else if (c == ',')
                {
                    endField();
                    i++;
                }
                else if (string.CompareOrdinal(text, i, CsvLineTerminator, 0, CsvLineTerminator.Length) == 0)
                {
                    endField();
                    rows.Add(row);
                    row = new List<string>();
                    i += CsvLineTerminator.Length;
                }
                else
                {
                    // Characters outside quotes, including any after a closing quote, are appended
                    // as they are, so "ab"c reads as abc.
                    field.Append(c);
                    i++;
                }
            }
            // A file ending with the terminator leaves nothing pending, so no empty row is added.
            // A last record without the terminator is still kept.
            if (field.Length > 0 || quoted || row.Count > 0)
            {
                endField();
                rows.Add(row);
            }
            return rows;
        }
    }
}
