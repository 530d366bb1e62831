using System;
using System.IO;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.ProjectBase.QuestionManager;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control.CommentWindow;
using TwinCAT.Measurement.Scope.Control.CommentWindow.ViewModel;
using Xunit;

namespace Tests.ScopeControl
{
    /// <summary>
    /// The comment window's view models on a scope project: comments added from the
    /// toolbar, a group with a comment in the hierarchy layout, deleting after the question, and
    /// the comments kept in the saved project.
    /// </summary>
    public class CommentWindowTests
    {
        [Fact]
        public void CommentsAreAddedGroupedDeletedAndSavedWithTheProject()
        {
            var project = new ScopeProject { Name = "Project" };
            project.AddMember(new YTChart());
            // Setting ScopeProject builds the presenter from the project's comments.
            var window = new CommentWindowVM { ScopeProject = project };
            foreach (string text in new[] { "first", "second" })
            {
                // Each click appends a CommentVM at the end of the presenter, so the text is set
                // on the last one.
                window.ToolBarVM.AddClicked.Execute(null);
                ((CommentVM)window.Presenter.SubMember.Last()).CommentTextValue = text;
            }
            Assert.Equal(new[] { "first", "second" }, window.Presenter.SubMember.Cast<CommentVM>().Select(c => c.CommentTextValue));
            // Text typed into a CommentVM writes through to the model's CommentStartValue.
            Assert.Equal(new[] { "first", "second" }, project.GetSubMember<Comment>().Select(c => c.CommentStartValue));

            // Switching to the hierarchy form rebuilds the presenter as a single group for the
            // project.
            window.ToolBarVM.Form = CommentWindowForm.HierachyForm;
            var projectGroup = (CommentGroupVM)Assert.Single(window.Presenter.SubMember);
            projectGroup.AddNewCommentGroup.Execute(null);
            var group = projectGroup.SubMember.OfType<CommentGroupVM>().Single();
            // The new comment goes into the new group, not the project: the project has one group
            // holding one comment.
            group.AddNewComment.Execute(null);
            Assert.Single(Assert.Single(project.GetSubMember<CommentGroup>()).GetSubMember<Comment>());
            Assert.Single(group.SubMember.OfType<CommentVM>()).CommentTextValue = "grouped";

            // The free form lists all three comments again, including the grouped one.
            window.ToolBarVM.Form = CommentWindowForm.FreeForm;
            Assert.Equal(3, window.Presenter.SubMember.Count);
            // The questioner is shared by type, so the finally block resets AskUser. Otherwise the
            // stubbed answer would reach other tests.
            var questioner = QuestionerManager.Instance[typeof(ScopeProject)];
            try
            {
                questioner.AskUser = q => StandardAnswers.Cancel;
                window.Presenter.SubMember.First().DeleteClicked.Execute(null);
                // A Cancel answer keeps the comment. The count of 2 covers only the project's own
                // comments, not the grouped one.
                Assert.Equal(2, project.GetSubMember<Comment>().Count());
                questioner.AskUser = q => StandardAnswers.OK;
                window.Presenter.SubMember.First().DeleteClicked.Execute(null);
            }
            finally
            {
                questioner.AskUser = null;
            }
            Assert.Equal(new[] { "second" }, project.GetSubMember<Comment>().Select(c => c.CommentStartValue));
            // The presenter now shows "second" and "grouped".
            Assert.Equal(2, window.Presenter.SubMember.Count);

            // A unique name keeps runs from sharing or overwriting a file.
            string file = Path.Combine(Path.GetTempPath(), "comments-" + Guid.NewGuid().ToString("N") + ".tcscopex");
            try
            {
                project.SaveToFile(file);
                var loaded = new CommentWindowVM { ScopeProject = ScopeProject.LoadScopeProject(file) };
                // After loading, the project's own comments come before the group's comment.
                Assert.Equal(new[] { "second", "grouped" }, loaded.Presenter.SubMember.Cast<CommentVM>().Select(c => c.CommentTextValue));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void HierarchyListsEveryEmptyCommentGroupOfTheProject()
        {
            var project = new ScopeProject { Name = "Project" };
            project.AddMember(new YTChart());
            var first = new CommentGroup();
            var second = new CommentGroup();
            project.AddMember(first);
            project.AddMember(second);
            var window = new CommentWindowVM { ScopeProject = project };
            window.ToolBarVM.Form = CommentWindowForm.HierachyForm;
            var projectGroup = (CommentGroupVM)Assert.Single(window.Presenter.SubMember);
            // With only empty groups, the bar holds the project alone.
            Assert.Same(project, Assert.Single(projectGroup.CommentGroupBar).ReferencedModel);
            // Both empty groups are listed, in the order they were added.
            Assert.Equal(new[] { first, second }, projectGroup.SubMember.Cast<CommentGroupVM>().Select(g => g.ReferencedModel));
        }

        [Fact]
        public void ClosedGroupCanBeClosedAgainDownToTheComment()
        {
            var project = new ScopeProject { Name = "Project" };
            project.AddMember(new YTChart());
            var outer = new CommentGroup();
            var inner = new CommentGroup();
            project.AddMember(outer);
            outer.AddMember(inner);
            inner.AddComment();
            var window = new CommentWindowVM { ScopeProject = project };
            window.ToolBarVM.Form = CommentWindowForm.HierachyForm;
            var projectGroup = (CommentGroupVM)Assert.Single(window.Presenter.SubMember);
            // A chain of single groups down to the comment shows as one bar: project, outer,
            // inner.
            Assert.Equal(new MeasurementMemberContainerBase[] { project, outer, inner }, projectGroup.CommentGroupBar.Select(b => b.ReferencedModel));

            // Open the project, then the outer group below it, then close the project's group again.
            projectGroup.CommentGroupBar[0].Arrow_Click.Execute(null);
            var outerGroup = (CommentGroupVM)Assert.Single(projectGroup.SubMember);
            outerGroup.CommentGroupBar[0].Arrow_Click.Execute(null);
            // Closing the project's group after opening outer leaves outer in the bar and inner
            // listed below it, with outer's arrow pointing down.
            projectGroup.CommentGroupBar[0].Arrow_Click.Execute(null);
            Assert.Equal(new MeasurementMemberContainerBase[] { project, outer }, projectGroup.CommentGroupBar.Select(b => b.ReferencedModel));
            Assert.IsType<CommentGroupVM>(Assert.Single(projectGroup.SubMember));
            Assert.True(projectGroup.CommentGroupBar[1].ArrowToBottom);

            // The outer group's arrow closes the inner group as well.
            projectGroup.CommentGroupBar[1].Arrow_Click.Execute(null);
            // Outer's arrow closes inner as well, bringing back the full bar and the lone comment.
            Assert.Equal(new MeasurementMemberContainerBase[] { project, outer, inner }, projectGroup.CommentGroupBar.Select(b => b.ReferencedModel));
            Assert.IsType<CommentVM>(Assert.Single(projectGroup.SubMember));
        }
    }
}
