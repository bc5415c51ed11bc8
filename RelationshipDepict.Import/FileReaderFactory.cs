/*
 * Chooses an import reader by the file's extension, which is lower-cased so that matching ignores
 * case.
 */
using System;
using System.IO;

namespace RelationshipDepict.Import
{
    /// <summary>
    /// Excel读取实现类，有来自csv的Excel，有来自.NET2007+的Excel，和来自WPS的Excel
    /// </summary>
    public class FileReaderFactory
    {
        /// <summary>
        /// 创建读取实现类
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="isContainPic"></param>
        /// <returns></returns>
        public static IFileReader CreatFileReader(string fileName, bool isContainPic)
        {
            string extension = Path.GetExtension(fileName).ToLower();

            switch (extension)
            {
                case @".html":
                case @".htm":
                case @".dat":
                case @".csv":
                    // HTML, .dat and .csv files all go through the CSV reader with its CSV
                    // separator, while .txt files use its text separator.
                    return new CSVReader(fileName, CSVReader.CSVSeparator);

                case @".txt":
                    return new CSVReader(fileName, CSVReader.TXTSeparator);

                case @".xls":
                case @".xlsx":
                    // The caller's isContainPic flag picks the NPOI-based reader for Excel files;
                    // .et files always use ExcelReader whatever the flag.
                    if (isContainPic)
                    {
                        return new NPOIExcelReader(fileName);
                    }
                    else
                    {
                        return new ExcelReader(fileName);
                    }

                case @".et":
                    return new ExcelReader(fileName);

                case @".pdf":
                    return new PDFReader(fileName);
            }
            // Any other extension, including none, gives null, so callers have to check the
            // result.
            return null;
        }
    }
}
