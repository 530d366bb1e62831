using System;
using System.Collections.Generic;
using TwinCAT.SupportInfoReport.Definition;
using Xunit;

namespace Tests.SupportInfoReportDefinition
{
    public class ReportDataTests
    {
        private static List<string> Watch(ReportData report)
        {
            var events = new List<string>();
            report.BehaviourChanged += (s, e) => events.Add("behaviour " + e.Value);
            report.RouteListChanged += (s, e) => events.Add("routes " + e.Value);
            report.InternListChanged += (s, e) => events.Add("files " + report.InternList.Count);
            report.AttachmentListChanged += (s, e) => events.Add("attachments " + report.AttachmentList.Count);
            report.PropertyChanged += (s, e) => events.Add("property " + e.PropertyName);
            return events;
        }

        [Fact]
        public void ReportContentIsCollectedWithItsChangeNotifications()
        {
            var report = new ReportData();
            var events = Watch(report);

            report.Behaviour = "The scope stops";
            // Setting the same text again raises no event.
            report.Behaviour = "The scope stops";
            report.AddRoute("PLC1", "1.2.3.4.1.1", true);
            report.AddAttItem(new AttachedFile(@"C:\Projects\a.tcscopex"));
            // With two arguments, the first is the shown name and the second is the local copy.
            // This form counts as remote.
            report.AddAttItem(new AttachedFile(@"PLC1: C:\Boot\CurrentConfig.xml", @"C:\Temp\CurrentConfig.xml"));
            report.AddInternList(new AttachedFile(@"C:\Temp\server.log"));
            report.RemoveAttItem(0);

            // Each attachment change raises AttachmentListChanged and then PropertyChanged. An
            // intern file raises only InternListChanged.
            Assert.Equal(new[] { "behaviour The scope stops", "routes Add Route", "attachments 1", "property AttachmentList",
                "attachments 2", "property AttachmentList", "files 1", "attachments 1", "property AttachmentList" }, events);
            // A route is shown as "name - netid".
            Assert.Equal("PLC1 - 1.2.3.4.1.1", report.RouteList[0].ToString());
            Assert.True(report.RouteList[0].IsReachable);
            AttachedFile remote = Assert.Single(report.AttachmentList);
            Assert.True(remote.IsRemote);
            Assert.Equal(@"PLC1: C:\Boot\CurrentConfig.xml", remote.ToString());
            Assert.Equal(@"C:\Temp\CurrentConfig.xml", remote.InternFile);
            Assert.Equal(@"C:\Temp\server.log", Assert.Single(report.InternList).InternFile);
        }

        [Fact]
        public void FailedRemovalNotifiesNobodyWhileClearingAlwaysNotifies()
        {
            var report = new ReportData();
            report.AddAttItem(new AttachedFile("a.txt"));
            var events = Watch(report);

            // An out-of-range index throws before any event is raised.
            Assert.Throws<ArgumentOutOfRangeException>(() => report.RemoveAttItem(1));
            Assert.Empty(events);
            // Clearing raises an event even when the list was already empty.
            report.ClearInternList();
            Assert.Equal(new[] { "files 0" }, events);
            // A file given with one argument is not remote.
            Assert.False(report.AttachmentList[0].IsRemote);
        }
    }
}
