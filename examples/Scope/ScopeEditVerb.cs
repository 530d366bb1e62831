using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Ads;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;

namespace Examples.Scope
{
    /// <summary>
    /// Edits of a scope project as the scope view's tree makes them: a project with two YT charts,
    /// the acquisitions dropped on the first one; a channel renamed and the record time changed,
    /// both undone and redone; a channel copied to the second chart, another moved there and the
    /// copy linked to a third acquisition; the move undone. Prints the charts after each step.
    /// </summary>
    public class ScopeEditVerb : IVerb
    {
        public string Name => "scopeedit";
        public string Usage => "<symbol> <symbol> <symbol>  (undo and redo of edits; copy, move and link of members)";

        public int Run(string[] args)
        {
            var project = new ScopeProject { HandleExceptions = false };
            project.AddMember(new DataPool());
            foreach (var s in args)
                project.DataPool.AddMember(new AdsAcquisition { AmsNetId = AmsNetId.Parse("10.1.2.3.1.1"), SymbolName = s, DataType = Scope2DataType.REAL64 });
            var groups = new List<AxisGroup>();
            foreach (var name in new[] { "First", "Second" })
            {
                var chart = new YTChart { Name = name };
                project.AddMember(chart);
                groups.Add(new AxisGroup());
                chart.AddMember(groups.Last());
            }
            var acquisitions = project.DataPool.SubMember.OfType<Acquisition>().ToList();
            groups[0].Copy(acquisitions.Take(2).Cast<object>().ToList());
            var stack = UndoRedoManager.Instance[project.Namespace];
            stack.Clear();
            Print("dropped", project);

            var a = groups[0].SubMember.OfType<Channel>().First();
            a.Name = "Renamed";
            project.RecordTime = 20000000;
            Console.WriteLine("undo: " + string.Join(" | ", stack.UndoDescriptions));
            project.Undo(2);
            Console.WriteLine("undone: channel " + a.Name + ", record time " + project.RecordTime);
            project.Redo(2);
            Console.WriteLine("redone: channel " + a.Name + ", record time " + project.RecordTime);

            groups[1].Copy(new List<object> { a });
            Print("copied " + a.Name, project);
            var b = groups[0].SubMember.OfType<Channel>().Last();
            groups[1].Move(groups[0], b);
            Print("moved " + b.Name, project);
            var copy = groups[1].SubMember.OfType<Channel>().First();
            copy.Link(new List<object> { acquisitions[2] });
            Print("linked " + acquisitions[2].Name + " to " + copy.Name, project);
            project.Undo(2);
            Print("undone link and move", project);
            return 0;
        }

        private static void Print(string step, ScopeProject project)
        {
            Console.WriteLine(step + ":");
            foreach (var chart in project.SubMember.OfType<Chart>())
                Console.WriteLine("  " + chart.Name + ": " + string.Join(", ", chart.SubMember.OfType<AxisGroup>().SelectMany(g => g.SubMember.OfType<Channel>())
                    .Select(c => c.Name + " (" + string.Join(" ", c.SubMember.OfType<AcquisitionInterpreter>().Select(i => i.Acquisition?.Name)) + ")")));
        }
    }
}
