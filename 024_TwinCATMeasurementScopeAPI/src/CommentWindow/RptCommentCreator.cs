/*
 * Builds report Table payloads from scope comments. The GetCommentTable overloads take a comment
 * group, a single comment or a list of comments. Each creates an empty table named after the group
 * or the first comment, then appends each comment's timestamp, title and HTML text. The layout is
 * chosen by a likeCommentWindow flag, which both CreateTableStructure and AddCommentToTable
 * dispatch on; pass the same value to both so the column counts match. GetCommentGroups gathers
 * comments from a member tree to feed the list overload.
 */
namespace TwinCAT.Measurement.Scope.API.CommentWindow
{
    using System.Collections.Generic;
    using System.Linq;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Reporting.Communications.Payloads;
    using TwinCAT.Scope2.Tools;

    public abstract class RptCommentCreator
    {
        protected Table GetCommentTable(CommentGroup commentGroup)
        {
            // A group without Comment sub-members yields null rather than an empty table, so
            // callers must check for null.
            if (commentGroup.SubMember.OfType<Comment>().Count() == 0)
            {
                return null;
            }

            // All three overloads hard-code the comment-window layout; the three-column default
            // layout is reached only by passing false to CreateTableStructure and
            // AddCommentToTable directly.
            bool likeCommentWindow = true;
            Table dataTable = this.CreateTableStructure(commentGroup.Name, commentGroup.Title, likeCommentWindow);

            foreach (Comment comment in commentGroup.SubMember.OfType<Comment>())
            {
                AddCommentToTable(dataTable, comment, likeCommentWindow);
            }

            return dataTable;
        }

        protected Table GetCommentTable(Comment comment)
        {
            // A null comment gives null, like an empty group, so callers handle every overload's
            // result the same way.
            if (comment == null)
            {
                return null;
            }

            bool likeCommentWindow = true;
            Table dataTable = this.CreateTableStructure(comment.Name, comment.Title, likeCommentWindow);

            AddCommentToTable(dataTable, comment, likeCommentWindow);
            return dataTable;
        }

        protected Table GetCommentTable(IEnumerable<Comment> comments)
        {
            if (comments == null)
            {
                return null;
            }

            // Count() walks the sequence, and First() and the foreach walk it again, so a lazy
            // sequence is enumerated several times.
            if (comments.Count() == 0)
            {
                return null;
            }

            bool likeCommentWindow = true;
            // The table takes the name and title of the first comment, even when the list holds
            // comments from several groups.
            Table dataTable = this.CreateTableStructure(comments.First().Name, comments.First().Title, likeCommentWindow);

            foreach (Comment comment in comments)
            {
                AddCommentToTable(dataTable, comment, likeCommentWindow);
            }

            return dataTable;
        }

        protected Table CreateTableStructure(string commentName, string commentTitle, bool likeCommentWindow)
        {
            if (likeCommentWindow)
            {
                return CreateTableStructureCommentW(commentName, commentTitle);
            }
            else
            {
                return CreateTableStructureDefault(commentName, commentTitle);
            }
        }

        protected static Table CreateTableStructureDefault(string commentName, string commentTitle)
        {
            Table dataTable = new Table("Comment - " + commentName);
            dataTable.Title = "Comment - " + commentTitle;
            dataTable.Value.Header = new List<string>() { "Timestamp", "Title", "Comment" };
            dataTable.Value.DataTypes = new List<string>() { "Timestamp", "string", "string" };
            // Values holds one list per column, so the cell at column i and row n is Values[i][n];
            // all three lists must exist before AddCommentToTableDefault indexes 0 to 2.
            dataTable.Value.Values.Add(new List<object>());
            dataTable.Value.Values.Add(new List<object>());
            dataTable.Value.Values.Add(new List<object>());
            dataTable.IsAsc = true;
            return dataTable;
        }

        protected static Table CreateTableStructureCommentW(string commentName, string commentTitle)
        {
            Table dataTable = new Table("Comment - " + commentName);
            dataTable.Title = "Comment - " + commentTitle;
            dataTable.Value.Header = new List<string>() { "CommentWindow" };
            dataTable.Value.DataTypes = new List<string>() { "Timestamp", "string" };
            // Only two column lists are created, matching the two indices
            // AddCommentToTableCommentW writes to.
            dataTable.Value.Values.Add(new List<object>());
            dataTable.Value.Values.Add(new List<object>());
            dataTable.IsAsc = true;
            return dataTable;
        }

        protected void AddCommentToTable(Table dataTable, Comment comment, bool likeCommentWindow)
        {
            if (likeCommentWindow)
            {
                AddCommentToTableCommentW(dataTable, comment);
            }
            else
            {
                AddCommentToTableDefault(dataTable, comment);
            }
        }

        protected void AddCommentToTableDefault(Table dataTable, Comment comment)
        {
            // The three Add calls keep the columns equal in length, one row per comment.
            dataTable.Value.Values[0].Add(TimeNDateConversions.TcTimeToDc(comment.Position));
            dataTable.Value.Values[1].Add(comment.Title);
            dataTable.Value.Values[2].Add(comment.CommentValueHtml);
        }

        /// <summary>
        /// Each comment fills two rows of the two column lists: first its timestamp and title, then
        /// its HTML text with an empty second cell. For example, two comments leave four entries in
        /// each list, with list 0 holding timestamp, HTML, timestamp, HTML.
        /// </summary>
        protected void AddCommentToTableCommentW(Table dataTable, Comment comment)
        {
            dataTable.Value.Values[0].Add(TimeNDateConversions.TcTimeToDc(comment.Position));
            dataTable.Value.Values[1].Add(comment.Title);
            dataTable.Value.Values[0].Add(comment.CommentValueHtml);
            dataTable.Value.Values[1].Add(string.Empty);
        }

        protected IEnumerable<Comment> GetCommentGroups(IEnumerable<ScopeMemberContainerBase> members, bool recursive = true)
        {
            List<Comment> comments = new List<Comment>();
            // Null input gives an empty list, never null, so results can be concatenated without
            // checks.
            if (members == null)
            {
                return comments;
            }

            foreach (ScopeMemberContainerBase member in members)
            {
                // If the same container appears twice in members, its comments are added twice.
                comments.AddRange(GetCommentGroups(member, recursive));
            }

            return comments;
        }

        protected IEnumerable<Comment> GetCommentGroups(ScopeMemberContainerBase member, bool recursive = true)
        {
            List<Comment> comments = new List<Comment>();
            if (member == null)
            {
                return comments;
            }

            // A member's own comments come before those of its nested containers, giving
            // depth-first order; nested calls always recurse fully.
            comments.AddRange(member.SubMember.OfType<Comment>());
            if (recursive)
            {
                foreach (ScopeMemberContainerBase subMember in member.SubMember.OfType<ScopeMemberContainerBase>())
                {
                    comments.AddRange(this.GetCommentGroups(subMember, true));
                }
            }

            return comments;
        }
    }
}
