using System;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.CommentWindow;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.API.Model.Reporting;
using TwinCAT.Reporting.Wizards.Base.Model;

namespace Examples.Scope
{
    /// <summary>
    /// The reporting configuration of a scope project and its comment table, as the reporting host
    /// reads them: sets a manual report configuration (replacing the one before), reads it back, puts
    /// the comments (<c>title=text@ms</c>) on the chart and prints the comment table the reporting
    /// side builds from the project's comments.
    /// </summary>
    public class ApiReportVerb : IVerb
    {
        public string Name => "apireport";
        public string Usage => "<report name>... -- <title=text@ms>...  (manual report configuration, comment table)";

        /// <summary>The reporting host's part: a comment table of the project's comments.</summary>
        private class CommentTables : RptCommentCreator
        {
            public TwinCAT.Reporting.Communications.Payloads.Table Of(ScopeProject project) => GetCommentTable(GetCommentGroups(project.SubMember.OfType<ScopeMemberContainerBase>()));
        }

        public int Run(string[] args)
        {
            using (var host = new ApiHost("10.1.1.4.1.1", new[] { "MAIN.fLevel:REAL64" }))
            {
                // the licence stand-in refuses reporting; it gates a record with reporting trigger actions, not these calls
                Console.WriteLine("reporting feature: " + (ScopeProjectBase.TryValidateFeature(Features.Reporting) ? "allowed" : "refused"));
                foreach (var name in args.TakeWhile(a => a != "--"))
                    host.Project.SetManualReportConfiguration(new ScopeReportingConfiguration { Name = name });
                Console.WriteLine("report configuration: " + host.Project.GetManualReportConfiguration()?.Name + ", configurations: " + host.Project.SubMember.OfType<ManualReportConfiguration>().Count());
                foreach (var c in args.SkipWhile(a => a != "--").Skip(1))
                    host.Chart.AddMember(new Comment { Title = c.Split('=')[0], CommentValueHtml = c.Split('=')[1].Split('@')[0], Position = long.Parse(c.Split('@')[1]) * 10000 });
                var table = new CommentTables().Of(host.Project);
                if (table == null)
                {
                    Console.WriteLine("no comments");
                    return 0;
                }
                Console.WriteLine(table.Name + " (" + table.Title + "): " + string.Join(", ", table.Value.Header));
                foreach (var column in table.Value.Values)
                    Console.WriteLine("  " + string.Join(" | ", column));
            }
            return 0;
        }
    }
}
