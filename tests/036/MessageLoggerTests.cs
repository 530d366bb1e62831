using System;
using System.IO;
using System.Linq;
using System.Threading;
using Examples.Scope;
using TwinCAT.TargetBrowser.Control;
using TwinCAT.TargetBrowser.Definition;
using Xunit;

namespace Tests.TargetBrowserControl
{
    public class MessageLoggerTests
    {
        [Fact]
        public void MessagesGoToNumberedSlotsOfTheLogBelowTheBootDirectory()
        {
            string boot = Path.Combine(Path.GetTempPath(), "tc-" + Guid.NewGuid().ToString("N"), "3.1", "Boot");
            // Prepare returns the path of the log below the boot directory.
            string log = TargetBrowserLogVerb.Prepare(boot);

            MessageLogger.Instance.WriteMessage(new Message(Message.MessageType.Error, "first"));
            MessageLogger.Instance.WriteMessage(new Message(Message.MessageType.Warning, new string('x', 600)));

            string[] lines = TargetBrowserLogVerb.ReadLog(log);
            // The first line holds the message count.
            Assert.Equal("messages: 2", lines[0]);
            Assert.Contains("[Error] first (ProcId: ", lines[1]);
            // The file always has its full 5,000,000 bytes, whatever the message count.
            Assert.Equal(5000000, new FileInfo(log).Length);
            Assert.StartsWith(DateTime.Now.ToString("yyyy-MM-dd"), lines[2]);
            // The 600-character message is cut so that its line is 498 characters.
            Assert.Equal(498, lines[2].Length);

            // Two threads writing at once each get a slot of their own.
            var writers = new[] { "a", "b" }.Select(t => new Thread(() =>
            {
                for (int i = 0; i < 50; i++)
                    MessageLogger.Instance.WriteMessage(new Message(Message.MessageType.Info, t + i));
            })).ToList();
            writers.ForEach(w => w.Start());
            writers.ForEach(w => w.Join());
            // 2 + 2 × 50 = 102, so no concurrent write is lost.
            Assert.Equal("messages: 102", TargetBrowserLogVerb.ReadLog(log)[0]);
        }
    }
}
