using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.ProjectBase.QuestionManager;
using Xunit;

namespace Tests.MeasurementFramework
{
    public class ProjectBaseTests
    {
        /// <summary>
        /// After this, A and B sit under the project and S1 sits under A.
        /// </summary>
        private static (TestProject project, TestGroup a, TestGroup b, TestSignal s) Tree()
        {
            var project = new TestProject();
            var a = new TestGroup { Name = "A" };
            var b = new TestGroup { Name = "B" };
            var s = new TestSignal { Name = "S1" };
            project.AddMemberRange(a, b);
            a.AddMember(s);
            return (project, a, b, s);
        }

        // A member tree; changes below reach the project, validation refuses values.
        [Fact]
        public void MembersJoinTheProjectAndTheirChangesReachIt()
        {
            var (project, a, b, s) = Tree();
            var seen = new List<SubContentChangedEventArgs<MeasurementMemberContainerBase, MeasurementMemberBase>>();
            // A move raises exactly two events: removal from A first, then addition to B.
            project.SubMemberContentChanged += (o, e) => seen.Add(e);

            // A member takes the project's namespace once it joins the tree.
            Assert.Equal(project.Namespace, s.Namespace);
            b.Move(a, s);

            Assert.Same(b, project.FindParent(s));
            Assert.Equal(2, seen.Count);
            Assert.Same(a, seen[0].Container);
            Assert.Equal(new MeasurementMemberBase[] { s }, seen[0].Removed);
            Assert.Same(b, seen[1].Container);
            Assert.Equal(new MeasurementMemberBase[] { s }, seen[1].Added);

            // Negative gains are refused, so gain stays at 1; a blank name is refused as well.
            s.GainValidating += (o, e) => e.Cancel = (double)e.Value < 0;
            s.Gain = -1;
            s.Name = " ";
            Assert.Equal(1.0, s.Gain);
            Assert.Equal("S1", s.Name);
            s.Gain = 3;
            Assert.Equal(3.0, s.Gain);
            // Any accepted change marks the project unsaved.
            Assert.True(project.UnsavedChanges);
        }

        [Fact]
        public void AContainerCannotGoIntoItselfOrBelowItself()
        {
            var (project, a, _, _) = Tree();
            var inner = new TestGroup();
            a.AddMember(inner);
            // A container may not hold itself, any container above it, or a project.
            Assert.Throws<InvalidMemberException>(() => inner.AddMember(a));
            Assert.Throws<InvalidMemberException>(() => a.AddMember(a));
            Assert.Throws<InvalidMemberException>(() => a.AddMember(new TestProject()));
            // Two projects created one after the other get different names.
            Assert.NotEqual(project.Name, new TestProject().Name);
        }

        // A project saved to XML and read back gives the same tree.
        [Fact]
        public void SavedProjectLoadsIntoAnEqualTree()
        {
            var (project, a, b, s) = Tree();
            s.Gain = 2.5;
            s.SetUnit("mV");
            s.Runtime = 7;
            s.DisplayColor = Color.FromArgb(10, 20, 30);
            a.Scratch = "not saved";
            a.Partner = b.Guid;
            var note = project.AddComment("Peak", "over range", 1234, false);
            string file = Path.Combine(Path.GetTempPath(), "pb-" + Guid.NewGuid().ToString("N") + ".tctest");
            project.SaveToFile(file);

            var loaded = new TestProject();
            loaded.SetFromFile(file);

            Assert.Equal(file, loaded.FilePath);
            // Loading a file leaves no unsaved changes and, below, no undo steps.
            Assert.False(loaded.UnsavedChanges);
            // The comment is added as a project member after A and B, and it keeps that order.
            Assert.Equal(new[] { "A", "B", note.Name }, loaded.SubMember.Select(x => x.Name));
            var la = (TestGroup)loaded.SubMember[0];
            var ls = (TestSignal)la.SubMember.Single();
            Assert.Equal(s.Guid, ls.Guid);
            Assert.Equal(2.5, ls.Gain);
            Assert.Equal("mV", ls.Unit);
            // Runtime is XmlIgnore, so it comes back as its default.
            Assert.Equal(0, ls.Runtime);
            Assert.Equal(s.DisplayColor.ToArgb(), ls.DisplayColor.ToArgb());
            Assert.Null(la.Scratch);
            Assert.Equal(b.Guid, la.Partner);
            var lc = loaded.GetSubMember<Comment>().Single();
            // IsLinked reads back true even though the comment was added with false.
            Assert.Equal(("Peak", "over range", 1234L, true), (lc.Title, lc.CommentStartValue, lc.Position, lc.IsLinked));
            Assert.Equal(loaded.Namespace, ls.Namespace);
            Assert.Equal(0, UndoRedoManager.Instance[loaded.Namespace].UndoCount);
            Assert.DoesNotContain("not saved", File.ReadAllText(file));
            string data = Path.Combine(Path.GetDirectoryName(file), "data", "rec.tas");
            // The relative path is taken from the project file's directory, so a file in the same
            // folder under data/rec.tas gives data/rec.tas with the platform separator.
            string relative = MeasurementMemberBase.GetRelativePath(file, data);
            Assert.Equal(Path.Combine("data", "rec.tas"), relative);
            Assert.Equal(data, MeasurementMemberBase.GetAbsolutePath(file, relative));
        }

        [Fact]
        public void PropertyViewFollowsVisibleBeforeSetBrowsable()
        {
            var s = new TestSignal();
            var shown = s.GetVisibleProperties();
            Assert.NotNull(shown["Source"]);
            Assert.Null(shown["Comment"]);
            Assert.Null(new TestGroup().GetVisibleProperties()["Scratch"]);
            Assert.Equal("Amplification", shown["Gain"].DisplayName);
            Assert.False(shown["Gain"].IsReadOnly);
            s.Runtime = 1;
            s.RuntimeChanged();
            Assert.True(s.GetVisibleProperties()["Gain"].IsReadOnly);
        }

        [Fact]
        public void UnknownMembersAreSkippedWithAWarningAndOldFilesAreConverted()
        {
            var project = new TestProject(new Version(2, 0));
            var messages = new List<MessageEventArgs>();
            project.ProjectMessage += (o, e) => messages.Add(e);
            project.SetFromString("<TestProject Version=\"1.0\"><Name>P</Name><SubMember><NoSuchMember><Name>x</Name></NoSuchMember>"
                + "<TestSignal><Name>Y</Name><Gain>abc</Gain></TestSignal></SubMember></TestProject>");

            // The unknown element and the unparsable Gain each give one warning, and neither stops
            // the load. Gain keeps its default of 1.
            Assert.Equal("P", project.Name);
            Assert.Equal("Y", project.SubMember.Single().Name);
            Assert.Equal(1.0, ((TestSignal)project.SubMember.Single()).Gain);
            Assert.Equal(2, messages.Count(m => m.Type == MessageEventArgs.MessageType.Warning));
            // FileVersion reports the file's 1.0, not the project's 2.0. The converted project
            // counts as unsaved.
            Assert.Equal(new Version(1, 0), project.FileVersion);
            Assert.True(project.UnsavedChanges);
        }

        // Undo and redo of value changes and of adding, removing and moving members.
        [Fact]
        public void UndoAndRedoRestoreValuesAndTheTree()
        {
            var (project, a, b, s) = Tree();
            // Tree() has already recorded the adds, so the stack is cleared to count only the
            // steps below.
            UndoRedoManager.Instance[project.Namespace].Clear();
            s.Gain = 5;
            b.Move(a, s);
            var extra = new TestSignal { Name = "S2" };
            a.AddMember(extra);

            // Undo runs newest first: the add, the move, then the gain change.
            project.Undo(3);
            Assert.Equal(1.0, s.Gain);
            Assert.Same(a, project.FindParent(s));
            Assert.False(a.Contains(extra));
            Assert.Equal(3, UndoRedoManager.Instance[project.Namespace].RedoCount);

            // Redo replays the gain change and the move but leaves the add undone. A fresh change
            // then empties the redo list.
            project.Redo(2);
            Assert.Equal(5.0, s.Gain);
            Assert.Same(b, project.FindParent(s));
            Assert.False(a.Contains(extra));
            s.Gain = 6;
            Assert.Equal(0, UndoRedoManager.Instance[project.Namespace].RedoCount);
        }

        [Fact]
        public void GroupsUndoAsOneStepAndFailedGroupsAreDropped()
        {
            var (project, _, _, s) = Tree();
            var stack = UndoRedoManager.Instance[project.Namespace];
            stack.Clear();
            // Both gain changes inside the group make up a single undo step.
            var group = UndoRedoManager.Instance.StartMultiCommand(new MeasurementCommand("two", project.Namespace));
            s.Gain = 2;
            s.Gain = 3;
            UndoRedoManager.Instance.EndMultiCommand(group);
            var failed = UndoRedoManager.Instance.StartMultiCommand(new MeasurementCommand("failed", project.Namespace));
            s.Gain = 4;
            // Passing true drops the group, so only "two" stays and one undo returns to the gain
            // from before it.
            UndoRedoManager.Instance.EndMultiCommand(failed, true);

            Assert.Equal(1, stack.UndoCount);
            stack.Undo(1);
            Assert.Equal(1.0, s.Gain);
            // With a limit of 2, five changes keep only the two newest.
            stack.MaxCommandCount = 2;
            for (int i = 0; i < 5; i++)
                s.Gain = 10 + i;
            Assert.Equal(2, stack.UndoCount);
        }

        [Fact]
        public void NoHistoryStatesRecordNothing()
        {
            var (project, _, _, s) = Tree();
            var stack = UndoRedoManager.Instance[project.Namespace];
            stack.Clear();
            project.SetState((int)UndoRedoStackEntryType.Runtime_NoHistory);
            s.Gain = 9;
            // Members report the project's state. In the no-history state nothing is recorded
            // until the state is set back.
            Assert.Equal((int)UndoRedoStackEntryType.Runtime_NoHistory, s.ProjectState);
            Assert.Equal(0, stack.UndoCount);
            project.SetState(1);
            s.Gain = 8;
            Assert.Equal(1, stack.UndoCount);
        }

        // Drag and drop answers, copy, move and link; comments and questions.
        [Fact]
        public void DroppedMembersAreMovedCopiedOrLinkedByKeyState()
        {
            var (project, a, b, s) = Tree();
            a.Partner = s.Guid;
            // A dropped item can be a member's Guid.
            var drop = new List<object> { s.Guid };

            // No key moves, Ctrl copies and Alt links. A project cannot be dropped onto a member.
            Assert.Equal(InteractionType.Move, b.PrepaireInteraction(drop, 0));
            Assert.Equal(InteractionType.Copy, b.PrepaireInteraction(drop, MeasurementMemberBase.CtrlKey));
            Assert.Equal(InteractionType.Link, b.PrepaireInteraction(drop, MeasurementMemberBase.AltKey));
            Assert.Equal(InteractionType.None, a.PrepaireInteraction(new List<object> { project }, 0));

            b.Copy(new List<object> { a });
            var copy = (TestGroup)b.SubMember.Single();
            var copied = (TestSignal)copy.SubMember.Single();
            // A copy gets new Guids, and the expected Partner is the copied signal's Guid, not the
            // original's.
            Assert.NotEqual(s.Guid, copied.Guid);
            Assert.Equal(copied.Guid, copy.Partner);
            Assert.Equal("A", copy.Name);

            b.Link(new List<object> { s });
            // A linked member sits in both containers, and undoing the link removes it only from
            // B.
            Assert.True(a.Contains(s) && b.Contains(s));
            UndoRedoManager.Instance[project.Namespace].Undo(1);
            Assert.False(b.Contains(s));
        }

        [Fact]
        public void CommentsComeFromTemplatesAndQuestionsGetAnswers()
        {
            var (project, a, _, _) = Tree();
            var template = new CommentTemplate { Name = "Check", CommentStartValue = "line 1\nline <2>" };
            string file = Path.Combine(Path.GetTempPath(), "tpl-" + Guid.NewGuid().ToString("N") + template.Suffix);
            template.SaveToFile(file);

            var comment = a.AddTemplateComment(file);
            Assert.Equal("Check", comment.Name);
            // Each line becomes a paragraph and angle brackets are HTML-escaped.
            Assert.Equal("<p>line 1</p><p>line &lt;2&gt;</p>", comment.CommentValueHtml);
            // A missing template file gives null, not an exception.
            Assert.Null(a.AddTemplateComment(file + ".missing"));
            // A name that is already taken gets " (1)" appended.
            Assert.Equal("Check (1)", a.AddTemplateComment(file).Name);

            var questioner = QuestionerManager.Instance[typeof(TestProject)];
            // Without AskUser, the question's default answer is returned.
            Assert.Equal(StandardAnswers.No, questioner.AskQuestion(new YesNoQuestion("t", "x", "q1", StandardAnswers.No)).Result);
            questioner.AskUser = q => StandardAnswers.Yes;
            IAnswer answer = questioner.AskQuestion(new YesNoQuestion("t", "x", "q1", StandardAnswers.No));
            Assert.True(answer is StandardAnswer sa && sa.Result == StandardAnswers.Yes);
            questioner.RememberAnswer("q1", StandardAnswers.No);
            // The remembered answer overrides both the question's default and AskUser; the check
            // compares its integer value.
            Assert.Equal(1 << 1, (int)questioner.AskQuestion(new YesNoQuestion("t", "x", "q1", StandardAnswers.Yes)).Result);
            // The questioner is shared per project type, so it is reset here for other tests.
            QuestionerManager.Instance[typeof(TestProject)] = null;
        }
    }
}
