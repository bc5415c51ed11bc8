/*
 * Tests the local log file, DES encryption and the two client caches, with test parallelization
 * switched off for the whole assembly. The log test writes an info line and an error carrying a
 * nested exception chain. It then finds the newest log file and counts how often the innermost
 * message appears in that entry. The DES test round-trips text and shows that a different key and
 * IV do not give it back. The cache test checks that storing null keeps an existing value and that
 * lists are read by value or by key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using lib2;
using Miverio.IA.Client.Cache;
using Miverio.IA.LogService.LogLocal;
using Xunit;

// The tests share one container and one database: one test class at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RelationshipDepict.Tests
{
    public class FoundationTests
    {
        /// <summary>
        /// The search covers every "*_Log.txt" under the base directory and takes the most recently
        /// written one. First throws if no log file exists yet.
        /// </summary>
        private static string ReadLocalLog()
        {
            // The appender writes under Log\yyyy\yyyyMM\yyyyMMdd_Log.txt beside the program.
            var file = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*_Log.txt", SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTimeUtc).First();
            // ReadWrite sharing lets the test read the file while the log appender may still hold
            // it open.
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd();
        }

        [Fact]
        public void LocalLogWritesTheMessageAndTheExceptionChainOnce()
        {
            // A fresh marker picks out this run's entries among older ones in the same file.
            var marker = Guid.NewGuid().ToString("N");
            LogLocalFactory.LogInfo("info " + marker);
            var chain = new AggregateException(new Exception("mid", new InvalidOperationException("inner-" + marker)));
            LogLocalFactory.LogError("error " + marker, chain);

            var log = ReadLocalLog();
            Assert.Contains("info " + marker, log);
            Assert.Contains("error " + marker, log);
            // The slice runs from this run's error message to the next 日志描述 label, so only this
            // entry's exception text is counted.
            var summary = log.Substring(log.IndexOf("error " + marker));
            summary = summary.Substring(0, summary.IndexOf("日志描述"));
            // Splitting on the inner marker gives one more piece than there are occurrences. Three
            // pieces therefore mean the inner message appears exactly twice.
            Assert.Equal(2, summary.Split(new[] { "inner-" + marker }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void DesTurnsTextBackOnlyWithItsKey()
        {
            var bytes = DESHelper.Instance.EncryptDES("案件 case 42", "12345678key", "87654321iv");
            Assert.Equal("案件 case 42", DESHelper.Instance.DecryptDES(bytes, "12345678key", "87654321iv"));
            // Decrypting with another key and IV must not yield the original text.
            Assert.NotEqual("案件 case 42", DESHelper.Instance.DecryptDES(bytes, "abcdefgh", "87654321"));
        }

        [Fact]
        public void CachesKeepEntriesAndLists()
        {
            DataCache.Set("test/value", "v1");
            // Setting null leaves the earlier "v1" in place, as the next assertion shows.
            DataCache.Set<string>("test/value", null);
            Assert.Equal("v1", DataCache.Get<string>("test/value"));
            Assert.True(DataCache.ContainsKey("test/value"));
            DataCache.Remove("test/value");
            Assert.Null(DataCache.Get<string>("test/value"));

            Assert.Null(ListCache.GetValueList<string>("test/list"));
            ListCache.SetList("test/list", new Dictionary<string, string> { { "a", "A" }, { "b", "B" } });
            // The values are sorted first, so the assertion does not depend on the order the cache
            // returns them.
            Assert.Equal(new[] { "A", "B" }, ListCache.GetValueList<string>("test/list").OrderBy(v => v));
            Assert.Equal("B", ListCache.Get<string>("test/list", "b"));
        }
    }
}
