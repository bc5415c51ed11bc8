/*
 * Tests client helpers that run without a UI: the reported internal IPv4 address, a command run
 * again after its action threw, an upload of a missing file, the delay queue while its timer fires
 * and after it stops, and keyword highlighting. Each test builds its own objects, so none depends
 * on another.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Controls.Attachment;
using Xunit;

namespace RelationshipDepict.Tests
{
    /// <summary>
    /// Client-side helpers (Miverio.IA.Client.Common, .Windows, .Navigation, .Controls, .Controls.Attachment, .Themes, .Auth, and RelationshipDepict) whose paths run without WPF.
    /// </summary>
    public class ClientFaultTests
    {
        [Fact]
        public void InternalIpIsTheFirstIpv4AddressInAdapterOrder()
        {
            // The expected address comes from the same adapter enumeration: unicast addresses are
            // flattened in adapter order and the first IPv4 one is taken. FirstOrDefault gives
            // null when there is none, so on such a machine GetInternalIP must return null too.
            var first = NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(a => a.GetIPProperties().UnicastAddresses)
                .Select(u => u.Address)
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);

            Assert.Equal(first, new ComputerInfo().GetInternalIP());
        }

        [Fact]
        public void CommandRunsAgainAfterItsActionThrewOnce()
        {
            var runs = 0;
            // The action throws only on its first run, so a second Execute reaching it proves the
            // command was not left blocked by the fault.
            var command = new HCommand(p =>
            {
                runs++;
                if (runs == 1) throw new InvalidOperationException("once");
            });

            Assert.Throws<InvalidOperationException>(() => command.Execute(null));
            command.Execute(null);

            Assert.Equal(2, runs);
        }

        [Fact]
        public void UploadOfAMissingFileReportsAFailureThroughItsCallback()
        {
            // A fresh random name in the temp folder makes sure the file does not exist.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
            var failed = new System.Threading.ManualResetEventSlim();
            var task = NewAttachHelper.BeginUploadFileRetrunFullName(path, (dto, exist, isFaulted, isUsed) =>
            {
                if (isFaulted) failed.Set();
            });

            // A missing file must yield Guid.Empty, and the faulted callback is awaited with a
            // 10-second limit because it may be raised on another thread.
            Assert.Equal(Guid.Empty, task.Result);
            Assert.True(failed.Wait(TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void DelayHelperRunsActionsAddedWhileItsTimerFiresOrAfterStop()
        {
            var helper = new UIDelayHelper(1);
            // With a 1 ms interval, adding for two seconds keeps new actions arriving while the
            // timer fires, and the last one must still run within 5 seconds.
            var end = DateTime.Now.AddSeconds(2);
            while (DateTime.Now < end) helper.AddExecute(() => { });
            var done = new System.Threading.ManualResetEventSlim();
            helper.AddExecute(done.Set);
            Assert.True(done.Wait(TimeSpan.FromSeconds(5)));

            // Second case: an action added after Stop must still be run.
            var stopped = new UIDelayHelper(200);
            stopped.AddExecute(() => { });
            stopped.Stop();
            var after = new System.Threading.ManualResetEventSlim();
            stopped.AddExecute(after.Set);
            Assert.True(after.Wait(TimeSpan.FromSeconds(5)));
        }

        [Fact]
        public void HighlightMarksOnlyTheKeywordsWhenTheKeywordListHoldsAnEmptyEntry()
        {
            // The second keyword is empty, and it must not mark any text.
            var runs = "a[b]c".HightLight2(new System.Collections.Generic.List<string> { "[b]", "" });

            Assert.Equal("a[b]c", string.Concat(runs.Select(r => r.Item1)));
            // There is one flag per character: "a" false, "[", "b" and "]" true, "c" false. Only
            // "[b]" is marked.
            Assert.Equal(new[] { false, true, true, true, false }, runs.Select(r => r.Item2).ToArray());
        }
    }
}
