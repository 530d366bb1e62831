using System;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.ProjectBase.QuestionManager;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control.CommentWindow;
using TwinCAT.Measurement.Scope.Control.CommentWindow.ViewModel;

namespace Examples.Scope
{
    /// <summary>
    /// Comments: the comment window's view models on a scope project with a
    /// chart. A comment per text is added from the toolbar and written as the comment view writes
    /// it; the hierarchy layout adds a comment group with a comment to the chart; the first comment
    /// is deleted (the question answered OK, as the host's dialog would); the project is saved and
    /// loaded into a new window. Prints the comment list after each step.
    /// </summary>
    public class CommentsVerb : IVerb
    {
        public string Name => "comments";
        public string Usage => "<out.tcscopex> <text>...  (comment window: add, group, delete, save and load)";

        public int Run(string[] args)
        {
            var project = new ScopeProject { Name = "Project" };
            var chart = new YTChart { Name = "Chart 1" };
            project.AddMember(chart);
            var window = new CommentWindowVM { ScopeProject = project };
            foreach (string text in args.Skip(1))
            {
                window.ToolBarVM.AddClicked.Execute(null);
                ((CommentVM)window.Presenter.SubMember.Last()).CommentTextValue = text;
            }
            Print("added", window);

            window.ToolBarVM.Form = CommentWindowForm.HierachyForm;
            var projectGroup = (CommentGroupVM)window.Presenter.SubMember.Single();
            projectGroup.AddNewCommentGroup.Execute(null);
            var group = (CommentGroupVM)projectGroup.SubMember.OfType<CommentGroupVM>().Single(g => g.ReferencedModel is CommentGroup);
            group.AddNewComment.Execute(null);
            ((CommentVM)group.SubMember.Last()).CommentTextValue = "in the group";
            Print("hierarchy, group added", window);

            window.ToolBarVM.Form = CommentWindowForm.FreeForm;
            QuestionerManager.Instance[typeof(ScopeProject)].AskUser = q =>
            {
                Console.WriteLine("asked: " + q.Title + ": " + q.Text + " -> OK");
                return StandardAnswers.OK;
            };
            window.Presenter.SubMember.First().DeleteClicked.Execute(null);
            QuestionerManager.Instance[typeof(ScopeProject)].AskUser = null;
            Print("first deleted", window);

            project.SaveToFile(args[0]);
            var loaded = new CommentWindowVM { ScopeProject = ScopeProject.LoadScopeProject(args[0]) };
            Print("loaded", loaded);
            return 0;
        }

        private static void Print(string step, CommentWindowVM window)
        {
            Console.WriteLine(step + " (" + window.Presenter.GetType().Name + "):");
            Print(window.Presenter.SubMember, "  ");
        }

        private static void Print(System.Collections.Generic.IEnumerable<CommentBaseVM> members, string indent)
        {
            foreach (CommentBaseVM member in members)
            {
                if (member is CommentVM comment)
                    Console.WriteLine(indent + comment.ReferencedModel.Name + ": " + comment.CommentTextValue);
                else if (member is CommentGroupVM group)
                {
                    Console.WriteLine(indent + string.Join(" > ", group.CommentGroupBar.Select(b => b.ReferencedModel.Name)));
                    Print(group.SubMember, indent + "  ");
                }
            }
        }
    }
}
