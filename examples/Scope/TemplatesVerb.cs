using System;
using System.IO;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control.CommentWindow.ViewModel;

namespace Examples.Scope
{
    /// <summary>
    /// The comment template window (<c>TemplateWindow</c>, over
    /// <see cref="TemplateWindowVM"/>): in a user settings folder, a template added per text and the
    /// window closed (it saves); the window opened again lists them; then a chart's
    /// "AddTemplateComment" menu command applied with the first template's file. Prints the
    /// templates and the comment made.
    /// </summary>
    public class TemplatesVerb : IVerb
    {
        public string Name => "templates";
        public string Usage => "<user settings folder> <text>...  (comment templates saved and applied to a chart)";

        public int Run(string[] args)
        {
            ScopeProjectBase.ScopeUserSettingsFolder = Path.GetFullPath(args[0]);
            var window = new TemplateWindowVM();
            foreach (string text in args.Skip(1))
            {
                window.AddTemplateCommand.Execute(null);
                window.Templates.Last().CommentTextValue = text;
            }
            window.Save();
            var again = new TemplateWindowVM();
            foreach (var template in again.Templates)
                Console.WriteLine("template {0}: {1}", Path.GetFileName(template.ReferencedModel.FilePath), template.CommentTextValue);

            var project = new ScopeProject { Name = "Project" };
            var chart = new YTChart { Name = "Chart 1" };
            project.AddMember(chart);
            chart.GetCommands().Single(c => c.Name == "AddTemplateComment").Execute(again.Templates.First().ReferencedModel.FilePath);
            foreach (var comment in chart.SubMember.OfType<Comment>())
                Console.WriteLine("comment of {0}: {1}: {2}", chart.Name, comment.Name, comment.CommentStartValue);
            return 0;
        }
    }
}
