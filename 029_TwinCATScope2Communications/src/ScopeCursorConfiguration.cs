/*
 * Defines the serializable form of a chart cursor and of its visual style. ScopeCursorSerializable
 * owns one ScopeCursorStyleSerializable. The public Style property exposes the concrete type,
 * while the IScopeCursor.Style view is marked XmlIgnore and wraps any assigned style in a new
 * ScopeCursorStyleSerializable.
 */
namespace TwinCAT.Scope2.Communications
{
    using System;
    using System.Drawing;
    using System.Xml.Serialization;
    
    [Serializable]
    public class ScopeCursorSerializable : ScopeSerializableBase, IScopeCursor
    {
        /// <summary>
        /// A new cursor starts with a default style object, so Style is not null, and with a
        /// SortPriority of -1.
        /// </summary>
        public ScopeCursorSerializable()
        {
            this.style = new ScopeCursorStyleSerializable();
            this.sortPriority = -1;
        }
        /// <summary>
        /// Copies through the interface Style setter, so the source style, whatever its type, is
        /// converted into this cursor's own ScopeCursorStyleSerializable. icur and its Style must
        /// be non-null.
        /// </summary>
        public ScopeCursorSerializable(IScopeCursor icur)
            : this()
        {
            ((IScopeCursor)this).Style = icur.Style;
            this.SortPriority = icur.SortPriority;
        }

        private ScopeCursorStyleSerializable style;

        public ScopeCursorStyleSerializable Style
        {
            get { return style; }
            set { style = value; }
        }

        [XmlIgnore]
        IScopeCursorStyle IScopeCursor.Style
        {
            get { return style; }
            // Each assignment builds a new serializable style from the given one, while reading
            // returns the stored object itself.
            set { style = new ScopeCursorStyleSerializable(value); }
        }
        private int sortPriority;

        public int SortPriority
        {
            get { return sortPriority; }
            set { sortPriority = value; }
        }
    }

    [Serializable]
    public class ScopeCursorStyleSerializable : ScopeSerializableBase, IScopeCursorStyle
    {
        /// <summary>
        /// Defaults are opaque Red as an ARGB integer, the name "Cursor", orientation true, width 1
        /// and an empty comment.
        /// </summary>
        public ScopeCursorStyleSerializable()
        {
            this.colorValue = Color.Red.ToArgb();
            this.name = "Cursor";
            this.orientation = true;
            this.width = 1;
            this.comment = "";
        }

        public ScopeCursorStyleSerializable(IScopeCursorStyle istyle)
        {
            this.ColorValue = istyle.ColorValue;
            this.Name = istyle.Name;
            this.Orientation = istyle.Orientation;
            this.Width = istyle.Width;
            this.Comment = istyle.Comment;
        }

        private int colorValue;
        public int ColorValue
        {
            get { return colorValue; }
            set { colorValue = value; }
        }
        private int width;
        public int Width
        {
            get { return width; }
            set { width = value; }
        }
        private bool orientation;
        public bool Orientation
        {
            get { return orientation; }
            set { orientation = value; }
        }
        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        private string comment;
        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }
    }
}
