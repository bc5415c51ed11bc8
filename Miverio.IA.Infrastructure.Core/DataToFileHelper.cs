/*
 * Stores per-task lists of records under the program directory as JSON lines, and reads or removes
 * them again. Every file operation runs under one lock for the process, so writers, readers and
 * deleters in this process don't interleave. Write appends, so repeated calls accumulate records
 * until DeleteCacheFile or DeleteDir removes them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Miverio.IA.Infrastructure.Core
{
    /// <summary>
    /// 程序目录下按任务保存的缓存文件：{程序目录}\{dir}\{taskId}\{name}，每条记录一行 JSON。
    /// </summary>
    public static class DataToFileHelper
    {
        private static readonly object lockObj = new object();

        /// <summary>缓存文件（name 为空时为任务目录）的完整路径</summary>
        public static string GetCacheFilePath(string dir, string name, string taskId)
        {
            // For dir "Cache", taskId "t1" and name "a.json" the result is {program
            // dir}\Cache\t1\a.json; a null taskId or name drops that segment.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dir, taskId ?? string.Empty, name ?? string.Empty);
        }

        /// <summary>把记录追加到任务的缓存文件</summary>
        public static void Write<T>(List<T> data, string dir, string name, string taskId)
        {
            var path = GetCacheFilePath(dir, name, taskId);
            lock (lockObj)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // Default JSON serialization puts each record on one line, and ReadFiles relies on
                // that to split records.
                File.AppendAllLines(path, data.Select(t => JsonConvert.SerializeObject(t)));
            }
        }

        /// <summary>读出任务缓存文件中的全部记录；文件不存在时为空列表</summary>
        public static List<T> ReadFiles<T>(string dir, string name, string taskId)
        {
            var path = GetCacheFilePath(dir, name, taskId);
            lock (lockObj)
            {
                if (!File.Exists(path))
                {
                    return new List<T>();
                }
                // Blank lines are skipped; every other line must hold a complete JSON record of T.
                return File.ReadAllLines(path).Where(t => !string.IsNullOrWhiteSpace(t))
                    .Select(t => JsonConvert.DeserializeObject<T>(t)).ToList();
            }
        }

        /// <summary>删除任务目录下名称以 name 开头的缓存文件</summary>
        public static void DeleteCacheFile(string dir, string name, string taskId)
        {
            var folder = GetCacheFilePath(dir, string.Empty, taskId);
            lock (lockObj)
            {
                if (!Directory.Exists(folder))
                {
                    return;
                }
                // Matching is a case-insensitive prefix test on file names in the task folder
                // only, so name "log" removes both log.json and Log_old.json.
                foreach (var file in Directory.GetFiles(folder).Where(t => Path.GetFileName(t).StartsWith(name, StringComparison.OrdinalIgnoreCase)))
                {
                    File.Delete(file);
                }
            }
        }

        /// <summary>删除目录及其全部内容；不存在时不做任何事</summary>
        public static void DeleteDir(string path)
        {
            lock (lockObj)
            {
                if (Directory.Exists(path))
                {
                    // The path is used as given, not joined with the program directory.
                    Directory.Delete(path, true);
                }
            }
        }
    }
}
