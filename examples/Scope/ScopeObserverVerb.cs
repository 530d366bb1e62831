using System;
using System.IO;
using System.Linq;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;

namespace Examples.Scope
{
    /// <summary>
    /// An extension editing a scope project through the project observer (ScopeProjectObserver):
    /// creates the project from its XML, watches a chart's title, renames the chart, adds a chart
    /// given as XML, prints the project's elements and removes the added chart.
    /// </summary>
    public class ScopeObserverVerb : IVerb
    {
        public string Name => "scopeobserver";
        public string Usage => "<project.tcscopex> <new chart title>  (edit a project by XML through the project observer)";

        public int Run(string[] args)
        {
            var observer = ScopeProjectObserver.Instance;
            observer.CreateProject(File.ReadAllText(args[0]));
            var project = (ScopeProject)observer._ScopeProjects.Last();
            Console.WriteLine("projects observed: " + observer._ScopeProjects.Count + ", the new one " + project.Guid);
            var chart = project.SubMember.OfType<Chart>().First();
            observer.AddNotification(chart.Guid, "Title", (Guid id, object value) => Console.WriteLine("notified: " + id + " Title = " + value));
            observer.UpdateProperty(chart.Guid, "Title", args[1]);
            Console.WriteLine("chart title " + chart.Title);
            observer.AddElement(project.Guid, typeof(YTChart), "<YTChart><Name>Added chart</Name></YTChart>");
            var added = project.SubMember.OfType<Chart>().Last();
            Console.WriteLine("added " + added.GetType().Name + " " + added.Name + ": " + observer.GetElementConfiguration(added.Guid).Length + " characters of XML");
            observer.RemoveElement(added.Guid);
            Console.WriteLine("charts now: " + string.Join(", ", project.SubMember.OfType<Chart>().Select(c => c.Title)));
            return 0;
        }
    }
}
