using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Xml.Serialization;

namespace TwinCAT.Measurement.ProjectBase
{
    /// <summary>
    /// Text of a comment: the rich content (CommentValue), its plain start text and its HTML form
    /// (made from the plain text where no HTML was stored).
    /// </summary>
    [Serializable]
    public abstract class CommentBase : MeasurementMemberBase
    {
        private byte[] commentValue;
        private string commentStartValue = string.Empty;
        private string commentValueHtml;

        protected CommentBase()
        {
        }

        protected CommentBase(CommentBase org)
            : base(org)
        {
        }

        public virtual byte[] CommentValue
        {
            get { return commentValue; }
            set
            {
                // Arrays compare by reference here, so a new array with the same bytes still
                // counts as a change.
                if (commentValue == value)
                    return;
                Change(nameof(CommentValue), commentValue, value, v =>
                {
                    // Changing is raised before the field is set, so its listeners still read the
                    // old value.
                    RaisePropertyChanging(nameof(CommentValue));
                    commentValue = v;
                    RaisePropertyChanged(nameof(CommentValue), true);
                });
            }
        }

        public string CommentStartValue
        {
            get { return commentStartValue; }
            set
            {
                if (commentStartValue == value)
                    return;
                Change(nameof(CommentStartValue), commentStartValue, value ?? string.Empty, v =>
                {
                    RaisePropertyChanging(nameof(CommentStartValue));
                    commentStartValue = v;
                    RaisePropertyChanged(nameof(CommentStartValue), true);
                });
            }
        }

        public string CommentValueHtml
        {
            get
            {
                // Stored HTML wins. A null or empty value falls back to HTML built from the plain
                // start text.
                if (!string.IsNullOrEmpty(commentValueHtml))
                    return commentValueHtml;
                // CRLF is turned into LF first, so both line ends split the same way. A lone CR
                // stays inside its line.
                var lines = (CommentStartValue ?? string.Empty).Replace("\r\n", "\n").Split('\n');
                // For example, "a\r\nb<c" gives "<p>a</p><p>b&lt;c</p>". An empty start text gives
                // "<p></p>".
                return string.Concat(lines.Select(l => "<p>" + WebUtility.HtmlEncode(l) + "</p>"));
            }
            set
            {
                if (commentValueHtml == value)
                    return;
                Change(nameof(CommentValueHtml), commentValueHtml, value, v =>
                {
                    RaisePropertyChanging(nameof(CommentValueHtml));
                    commentValueHtml = v;
                    RaisePropertyChanged(nameof(CommentValueHtml), true);
                });
            }
        }

        /// <summary>
        /// Fields are set directly, not through the properties, so copying raises no change events
        /// and goes through no Change.
        /// </summary>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            if (org is CommentBase c)
            {
                // The array is cloned so the copy and the original never share the same bytes.
                commentValue = (byte[])c.commentValue?.Clone();
                commentStartValue = c.commentStartValue;
                commentValueHtml = c.commentValueHtml;
            }
        }
    }

    /// <summary>
    /// A comment of a member; a linked comment marks a time Position in the data.
    /// </summary>
    [Serializable]
    public class Comment : CommentBase
    {
        private long position;
        private bool isLinked;

        public Comment()
        {
            Name = "Comment";
        }

        public Comment(Comment org)
            : base(org)
        {
        }

        public long Position
        {
            get { return position; }
            set
            {
                if (position == value)
                    return;
                Change(nameof(Position), position, value, v =>
                {
                    RaisePropertyChanging(nameof(Position));
                    position = v;
                    RaisePropertyChanged(nameof(Position), true);
                });
            }
        }

        public bool IsLinked
        {
            get { return isLinked; }
            set
            {
                if (isLinked == value)
                    return;
                Change(nameof(IsLinked), isLinked, value, v =>
                {
                    RaisePropertyChanging(nameof(IsLinked));
                    isLinked = v;
                    RaisePropertyChanged(nameof(IsLinked), true);
                });
            }
        }

        /// <summary>
        /// Whether a view shows the comment opened; not undoable.
        /// </summary>
        public bool IsExpanded { get; set; }

        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            if (org is Comment c)
            {
                position = c.position;
                isLinked = c.isLinked;
                // IsExpanded is copied too, although it is no undoable property.
                IsExpanded = c.IsExpanded;
            }
        }
    }

    /// <summary>
    /// A comment kept in a file of its own, from which new comments are made.
    /// </summary>
    [Serializable]
    public class CommentTemplate : CommentBase
    {
        public const string TemplateSuffix = ".tccommenttemplate";

        public CommentTemplate()
        {
            Name = "Template";
            Suffix = TemplateSuffix;
            IsFileBased = true;
        }

        public CommentTemplate(CommentTemplate org)
            : base(org)
        {
            // These are set again after base(org), so a copy is always a file-based template with
            // the template suffix.
            Suffix = TemplateSuffix;
            IsFileBased = true;
        }

        /// <summary>
        /// A new comment with the title and text of the template.
        /// </summary>
        public Comment CreateComment()
        {
            // The new comment keeps the defaults Position 0 and not linked.
            var comment = new Comment();
            comment.Name = Name;
            comment.Title = Title;
            comment.CommentStartValue = CommentStartValue;
            // The bytes are cloned, so editing the comment leaves the template unchanged.
            comment.CommentValue = (byte[])CommentValue?.Clone();
            comment.DisplayColor = DisplayColor;
            return comment;
        }
    }

    /// <summary>
    /// A group of comments and groups.
    /// </summary>
    [Serializable]
    public class CommentGroup : MeasurementMemberContainerBase
    {
        public CommentGroup()
        {
            Name = "Comments";
        }

        public CommentGroup(CommentGroup org)
            : base(org)
        {
        }

        [Browsable(false), XmlIgnore]
        public bool IsExpanded { get; set; }

        /// <summary>
        /// A CommentTemplate is a CommentBase but not a Comment, so templates are refused here.
        /// </summary>
        protected override bool IsAllowedMember(MeasurementMemberBase add)
        {
            return add is Comment || add is CommentGroup;
        }

        protected override void _AddMember(MeasurementMemberBase add)
        {
            // A refused member throws before the base adds anything.
            if (!IsAllowedMember(add))
                throw new InvalidMemberException(this, add);
            base._AddMember(add);
        }
    }
}
