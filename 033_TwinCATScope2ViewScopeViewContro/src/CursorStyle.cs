namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    using System;
    using System.Xml.Serialization;
    using System.Drawing.Design;
    using TwinCAT.Scope2.Communications;
    using System.Drawing;
    using TwinCAT.Scope2.Charting.ChartingBase;

    [Serializable()]
    public class CursorStyle : ICloneable, IScopeCursorStyle
    {
        /// <summary>
        /// Counts every instance ever built, including copies and clones, and is never decremented.
        /// It picks the default palette color when a cursor is attached.
        /// </summary>
        private static uint Count = 0;

        #region Constructors
        /// <summary>
        /// Creates a CursorStyle instance.
        /// </summary>
        public CursorStyle()
        {
            // Sixteen slots: the first eight take the scope's cursor palette and slots 8 to 15
            // take the colors of the first eight cursors. Gray stays in any slot that is never
            // filled.
            this.colorTable = new int[16];
            for(int i=0; i<this.colorTable.Length; i++) this.colorTable[i] = TwinCAT.Scope2.Tools.ColorConversion.ColorToRGB(Color.Gray);
            CursorStyle.Count++;
        }

        /// <summary>
        /// Creates a CursorStyle instance.
        /// </summary>
        /// <param name="ics">Cursor style whose settings are copied.</param>
        public CursorStyle(TwinCAT.Scope2.Communications.IScopeCursorStyle ics) : this()
        {
            // No parent is attached yet, so these setters raise events but leave UnsavedChanges
            // untouched and update no chart cursors.
            this.ColorValue =  ics.ColorValue; 
            this.Name = ics.Name;
            // The interface stores orientation as a bool: true means horizontal.
            this.Orientation = ics.Orientation ? CursorDirection.Horizontal : CursorDirection.Vertical;
            this.Width = ics.Width;
            this.Comment = ics.Comment;
        }

        /// <summary>
        /// Creates a CursorStyle instance. Internal To The Assembly.
        /// </summary>
        /// <param name="parent">CursorStyle's parent ScopeViewControlCursor instance.</param>
        internal CursorStyle(ScopeViewControlCursor parent) : this()
        {
            this.ParentCursor = parent;
        }
        #endregion

        #region Subscription
        /// <summary>
        /// Parent ScopeViewControlCursor instance.
        /// </summary>
        [XmlIgnoreAttribute()]
        public ScopeViewControlCursor ParentCursor
        {
            get
            {
                return this.parentCursor;
            }
            
            // Only a different reference runs OnParentCursorChanged. Setting null skips the pen
            // update but still raises ParentCursorChanged.
            internal set
            {
                if(this.parentCursor != value)
                {
                    this.parentCursor = value;
                    this.OnParentCursorChanged();
                }
            }
        }
        private ScopeViewControlCursor parentCursor = null;

        /// <summary>
        /// Fires when ParentCursor changes.
        /// </summary>
        public event EventHandler ParentCursorChanged;

        /// <summary>
        /// Performs additional work for settings modifications.
        /// This function is called from off the ParentCursor property set accessor.
        /// </summary>
        protected internal virtual void OnParentCursorChanged()
        {
            // Plum marks a color that was never set. The palette index is Count modulo the palette
            // length, so Count 10 with 8 colors gives index 2. Assigning Color here also marks the
            // parent as unsaved.
            if(this.parentCursor != null)
            {
                // set cursor color (if not set yet)
                if(this.color == Color.Plum)
                    this.Color = parentCursor.ParentCursorModule.ParentChart.ParentScope.CursorColorTable[CursorStyle.Count % parentCursor.ParentCursorModule.ParentChart.ParentScope.CursorColorTable.Length] ;

                // update attached cursors
                foreach(TwinCAT.Scope2.Charting.ChartingBase.Cursor pen in parentCursor.ChartCursor)
                {
                    pen.Color     = this.color;
                    pen.Direction = this.orientation;
                    pen.LineWidth = this.width;
                    // Spreads cursors across the chart: Index 0 gives 0.11, Index 8 gives 0.99,
                    // Index 9 gives 110 % 100 = 10, so 0.10.
                    pen.Position  = 0.01f * ((11 * (this.parentCursor.Index+1)) % 100);
                    // The label is the name alone when the comment is null or empty, otherwise
                    // "name: comment".
                    pen.Text      = string.IsNullOrEmpty(this.comment) ? this.name : string.Format("{0}: {1}", this.name, this.comment);
                }
            }
            // Raised whether or not a parent is attached.
            if(this.ParentCursorChanged != null) this.ParentCursorChanged.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region Color
        /// <summary>
        /// CursorStyle's pen color.
        /// </summary>
        [XmlIgnoreAttribute()]
        public Color Color
        {
            get
            {
                return this.color;
            }
            set
            {
                // Color equality also compares whether a color is named, so a color rebuilt from
                // Plum's ARGB value is not equal to Color.Plum.
                if(this.color != value)
                {
                    this.color = value;
                    this.OnColorChanged();
                }
            }
        }
        /// <summary>
        /// Plum means not set yet; OnParentCursorChanged replaces it with a palette color.
        /// </summary>
        private Color color = Color.Plum;

        /// <summary>
        /// Fires when Color changes.
        /// </summary>
        public event EventHandler ColorChanged;

        /// <summary>
        /// Performs additional work for settings modifications.
        /// This function is called from off the Color property set accessor.
        /// </summary>
        protected internal virtual void OnColorChanged()
        {
            // Without a parent, only the event is raised and nothing is marked unsaved.
            if(this.parentCursor != null) 
            {
                // mark settings as modified
                parentCursor.UnsavedChanges = true;

                // update attached cursors
                foreach(TwinCAT.Scope2.Charting.ChartingBase.Cursor pen in parentCursor.ChartCursor)
                    pen.Color = this.color;
            }
            if(this.ColorChanged != null)
                this.ColorChanged(this, EventArgs.Empty);
        }
        #endregion

        #region ColorValue

        /// <summary>
        /// The Color converted to an ARGB value.
        /// </summary>
        public int ColorValue
        {
            // Color is excluded from XML, so this ARGB integer carries the color when serialized
            // and copied.
            get { return this.Color.ToArgb(); }
            // FromArgb yields an unnamed color, so it never equals Color.Plum and is kept when the
            // style is attached.
            set { this.Color = Color.FromArgb(value); }
        }
        #endregion

        #region Width
        /// <summary>
        /// CursorStyle's pen width.
        /// </summary>
        public int Width
        {
            get
            {
                return this.width;
            }
            set
            {
                // Widths below 1, including 0 and negatives, are stored as 1.
                if(value < 1) value = 1;
                
                if(this.width != value)
                {
                    this.width = value;
                    this.OnWidthChanged();
                }
            }
        }
        private int width = 1;

        /// <summary>
        /// Fires when Width changes.
        /// </summary>
        public event EventHandler WidthChanged;

        /// <summary>
        /// Performs additional work for settings modifications.
        /// This function is called from off the Width property set accessor.
        /// </summary>
        protected internal virtual void OnWidthChanged()
        {
            if(this.parentCursor != null) 
            {
                // mark settings as modified
                parentCursor.UnsavedChanges = true;

                // update attached cursors
                foreach(TwinCAT.Scope2.Charting.ChartingBase.Cursor pen in parentCursor.ChartCursor)
                    pen.LineWidth = this.width;
            }
            if(this.WidthChanged != null)
                this.WidthChanged(this, EventArgs.Empty);
        }
        #endregion

        #region ColorTable
        /// <summary>
        /// Standard Color Array
        /// </summary>
        [XmlIgnore()]
        public int[] ColorTable
        {
            get
            {
                if(this.parentCursor != null)
                {
                    for(int i=0; i<this.parentCursor.ParentCursorModule.ParentChart.ParentScope.CursorColorTable.Length; i++)
                        this.colorTable[i] = this.parentCursor.ParentCursorModule.ParentChart.ParentScope.CursorColorTable[i].ToArgb(); 
                    // Only the first eight cursors fit, filling slots 8 to 15.
                    for(int i=0; i<this.parentCursor.ParentCursorModule.Cursors.Count; i++)
                    {
                        if(i == 8) break;
                        this.colorTable[i+8] = this.parentCursor.ParentCursorModule.Cursors[i].Style.Color.ToArgb();
                    }
                }
                return this.colorTable;
            }
        }
        private int[] colorTable;
        #endregion

        #region Name
        /// <summary>
        /// CursorStyle's name.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                if(this.name != value)
                {
                    this.name = value;
                    this.OnNameChanged();
                }
            }
        }
        string name;

        /// <summary>
        /// Fires when Name changes.
        /// </summary>
        public event EventHandler NameChanged;

        /// <summary>
        /// Performs additional work for settings modifications.
        /// This function is called from off the Name property set accessor.
        /// </summary>
        protected internal virtual void OnNameChanged()
        {
            if(this.parentCursor != null) 
            {
                // update attached cursors
                foreach(TwinCAT.Scope2.Charting.ChartingBase.Cursor pen in parentCursor.ChartCursor)
                    pen.Text = string.IsNullOrEmpty(this.comment) ? this.name : string.Format("{0}: {1}", this.name, this.comment);

                // mark settings as modified
                parentCursor.UnsavedChanges = true;
            }
            if(this.NameChanged != null)
                this.NameChanged(this, EventArgs.Empty);
        }
        #endregion

        #region Orientation
        /// <summary>
        /// CursorStyle's pen orientation.
        /// </summary>
        public CursorDirection Orientation
        {
            get
            {
                return this.orientation;
            }
            set
            {
                if(this.orientation != value)
                {
                    this.orientation = value;
                    this.OnOrientationChanged();
                }
            }
        }
        private CursorDirection orientation;

        /// <summary>
        /// Fires when Orientation changes.
        /// </summary>
        public event EventHandler OrientationChanged;

        /// <summary>
        /// Performs additional work for settings modifications.
        /// This function is called from off the Orientation property set accessor.
        /// </summary>
        protected internal virtual void OnOrientationChanged()
        {
            if(this.parentCursor != null) 
            {
                // update attached cursors
                foreach(TwinCAT.Scope2.Charting.ChartingBase.Cursor pen in parentCursor.ChartCursor)
                    pen.Direction = this.orientation;

                // mark settings as modified
                parentCursor.UnsavedChanges = true;
            }
            if(this.OrientationChanged != null)
                this.OrientationChanged(this, EventArgs.Empty);
        }
        #endregion

        #region Comment
        /// <summary>
        /// CursorStyle's pen comment.
        /// </summary>
        public string Comment
        {
            get
            {
                return this.comment;
            }
            set
            {
                if(this.comment != value)
                {
                    this.comment = value;
                    this.OnCommentChanged();
                }
            }
        }
        private string comment;

        /// <summary>
        /// Fires when Comment changes.
        /// </summary>
        public event EventHandler CommentChanged;

        /// <summary>
        /// Performs additional work for settings modifications.
        /// This function is called from off the Comment property set accessor.
        /// </summary>
        protected internal virtual void OnCommentChanged()
        {
            if(this.parentCursor != null) 
            {
                // update attached cursors
                foreach(TwinCAT.Scope2.Charting.ChartingBase.Cursor pen in parentCursor.ChartCursor)
                    pen.Text = string.IsNullOrEmpty(this.comment) ? this.name : string.Format("{0}: {1}", this.name, this.comment);

                // mark settings as modified
                parentCursor.UnsavedChanges = true;
            }
            if(this.CommentChanged != null)
                this.CommentChanged(this, EventArgs.Empty);
        }
        #endregion

        #region IScopeCursorStyle members
        public long[] GetTimes()
        {
            return null;
        }

        public object[] GetPickValues()
        {
            return null;
        }

        /// <summary>
        /// The copy goes through the interface, so the clone has no parent cursor. It also
        /// increments Count.
        /// </summary>
        public Object Clone()
        {
            return new CursorStyle(this);
        }

        /// <summary>
        /// Explicit interface form: true maps to Horizontal and false to Vertical, through the
        /// public setter so change handling runs.
        /// </summary>
        bool IScopeCursorStyle.Orientation
        {
            get
            {
                return this.orientation == CursorDirection.Horizontal;
            }
            set
            {
                if(value)
                    this.Orientation = CursorDirection.Horizontal;
                else
                    this.Orientation = CursorDirection.Vertical;
            }
        }
        #endregion
    }
}
