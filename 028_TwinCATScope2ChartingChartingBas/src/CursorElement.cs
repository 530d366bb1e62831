/*
 * Draws a chart cursor line with an optional header made of a picture and a text label, and keeps
 * the line, the header, the mouse handling and the tooltips in step. The element owns a Cursor
 * object that draws the line: setters for color, dash style, line width and orientation push their
 * values into it and raise matching events, while the Cursor's position, click, mouse-down and
 * value events come back through handlers here. HeaderType flags decide which sub-elements are
 * created, shown, sized, laid out and hit-tested, and SetPreferredSize and SetLayout each dispatch
 * on the exact flag combination. Header text is rebuilt from Name, Separator and
 * AdditionalHeaderText whenever one of them changes. Mouse movement drives the hover state, the
 * pressed state, a hand pointer and a name tooltip shown when the header is too small.
 */
namespace TwinCAT.Scope2.Charting.ChartingBase {
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Linq;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    /// <summary>
    /// Several members, such as IsPointInsideHeader and the picture layouts, read Image without a
    /// null check and rely on the viewer added in the constructor. The text label, by contrast,
    /// exists only after HeaderType has been set to a value that includes the Titel flag.
    /// </summary>
    public class CursorElement : ChartElement, IDisposable {

        public CursorElement() {
            // The default separator goes between the name and the additional header text. Example:
            // Name "C1" and AdditionalHeaderText "12.5" give "C1 - 12.5".
            this.Separator = " - ";
            HeaderType = ChartingBase.HeaderType.None;

            this.MinSize = new System.Drawing.Size(1, 1);
            // The field is written directly, not through Orientation. The setter would run
            // OnOrientationChanged, which dereferences Cursor, and Cursor does not exist yet at
            // this point.
            this.orientation = CursorDirection.Vertical;

            // The picture viewer is the first sub-element. Its MissingImage event is forwarded to
            // this element's own MissingImage event, and its clicks are routed through this
            // element's click handling.
            ImageViewer img = new ImageViewer(this);
            this.SubElements.Add(img);
            img.Parent = this;
            img.MissingImage += Image_MissingImage;
            img.MouseClick += this.SubElement_MouseClick;

            this.Margin = new System.Windows.Forms.Padding(0);

            // Assigning through the Cursor property runs OnCursorChanged, which subscribes this
            // element to the new Cursor's click, position, mouse-down and value events.
            this.Cursor = new Cursor(this.orientation) {
                Enabled = false,
                Selectable = true,
            };
            DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;

            Cursor.Enabled = true;
            Cursor.Visible = true;

            this.Location = new System.Drawing.Point(0, 2);

            this.Name = String.Format("CursorElement(id:{0})", elementNumber);
            // Color must be set after Cursor exists, because OnColorChanged copies the brush color
            // straight into Cursor.Color without a null check.
            this.Color = Brushes.Black;

            this.ShowNameInHeader = true;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so Cursor and the picture viewer already
        /// exist when Color and LineWidth push their values into them. The parent must not be null,
        /// because the element's height is taken from Parent.Size.
        /// </summary>
        public CursorElement(Chart parent, string name, Brush color, float lineWidth, System.Drawing.Drawing2D.DashStyle dashStyle = System.Drawing.Drawing2D.DashStyle.Solid): this() {
            this.Name = name;
            this.Color = color;
            this.LineWidth = lineWidth;
            this.DashStyle = dashStyle;

            // Name was set before Parent, so the header-text update it triggered did not move the
            // element; with no parent, _UpdateHeaderText leaves Location alone.
            this.Parent = parent;
            int minSize = 0;

            ImageViewer img = this.Image;
            if(img != null) {
                // The initial width is the larger of the picture size and the line width,
                // truncated to int. Example: PictureSize 16 and LineWidth 2.5 give 16; PictureSize
                // 1 and LineWidth 2.5 give 2.
                minSize = (int) ((img.PictureSize > this.LineWidth) ? img.PictureSize : this.LineWidth);
            }

            // The element spans the full height of the parent chart.
            this.Size = new System.Drawing.Size(minSize, this.Parent.Size.Height);
        }
        
        protected override void Dispose(bool disposing) {
            // The disposed flag makes a second call do nothing, so the sub-elements and the Cursor
            // are released only once.
            if(!this.disposed) {
                TextLabel cursorLabel = this.TextLabel;
                if(cursorLabel != null) {
                    // Each sub-element is removed from SubElements and its handlers are detached
                    // before it is disposed, so no later lookup or click reaches a disposed
                    // object.
                    this.SubElements.Remove(this.TextLabel);
                    cursorLabel.MouseClick -= this.SubElement_MouseClick;
                    cursorLabel.EditableTextChanged -= TextLabel_EditableTextChanged;
                    cursorLabel.Dispose();
                }

                ImageViewer img = this.Image;
                if(img != null) {
                    this.SubElements.Remove(img);
                    img.MouseClick -= this.SubElement_MouseClick;
                    img.Dispose();
                }

                this.Cursor.Dispose();
                // Setting the property to null runs OnBeforeCursorChanged while the old Cursor is
                // still stored, which detaches this element's handlers from it. OnCursorChanged
                // then skips subscription because the new value is null.
                this.Cursor = null;
            }

            this.disposed = true;
        }

        ~CursorElement() {
            this.Dispose(false);
        }

        #region IsMouseClicked

        /// <summary>
        /// True while the left button is held on the cursor line or inside the element. It is set
        /// on mouse-down and cleared on mouse-up, on a click, or on any move without the left
        /// button. A change updates the mouse pointer.
        /// </summary>
        public bool IsMouseClicked {
            get {
                return this.clickedMouse;
            }
            private set {
                if(this.clickedMouse != value) {
                    this.clickedMouse = value;
                    this.OnClickedMouseChanged();
                }
            }
        }

        private void OnClickedMouseChanged() {
            this.refreshMouseCursor();
        }

        #endregion IsMouseClicked

        #region hover rectangle

        /// <summary>
        /// Set from RaiseMouseMove when the pointer is inside a visible header region. A change
        /// re-evaluates the name tooltip and the hand pointer.
        /// </summary>
        public bool IsMouseOver {
            get { return this._IsMouseOver; }
            set {
                if(this._IsMouseOver != value) {
                    this._IsMouseOver = value;
                    this.OnIsMouseOverChanged();
                }
            }
        }

        /// <summary>
        /// Raised before the name tooltip is decided. A handler can set ParentHandled on the
        /// arguments to stop this element from showing its own name tooltip.
        /// </summary>
        internal event EventHandler<HandledMouseOverEventArgs> IsMouseOverChanged;

        private void OnIsMouseOverChanged() {
            this.refreshToolTipVisibility();
            this.refreshMouseCursor();
        }
        #endregion

        #region Mouse - ToolTip

        /// <summary>
        /// True only while the mouse moves with no button pressed. Because of this, dragging never
        /// shows the name tooltip.
        /// </summary>
        private bool CanShowNameToolTip {
            get { return this._CanShowNameToolTip; }
            set {
                if(this._CanShowNameToolTip != value) {
                    this._CanShowNameToolTip = value;
                    this.OnCanShowNameToolTipChanged();
                }
            }
        }

        private void OnCanShowNameToolTipChanged() {
            this.refreshToolTipVisibility();
        }

        #endregion

        #region CanRename

        public bool CanRename {
            get {
                return this._CanRename;
            }
            set {
                if(value != this._CanRename) {
                    this._CanRename = value;
                    this.OnCanRenameChanged();
                }
            }
        }
        public event EventHandler CanRenameChanged;

        /// <summary>
        /// The event is raised first, then the label's editability is synchronized. The header text
        /// is then refreshed so that the label's editable text holds the name only while renaming
        /// is allowed.
        /// </summary>
        private void OnCanRenameChanged() {
            if(this.CanRenameChanged != null) {
                this.CanRenameChanged(this, System.EventArgs.Empty);
            }

            if(TextLabel != null) {
                this.TextLabel.CanEditText = this.CanRename;
            }

            this._UpdateHeaderText();
        }
        #endregion CanRename

        #region HeaderType

        public HeaderType HeaderType {
            get { return this.headerType; }
            set {
                if (this.headerType != value) {
                    this.headerType = value;
                    this.OnHeaderTypeChanged();
                }
            }
        }

        public event EventHandler HeaderTypeChanged;

        protected internal virtual void OnHeaderTypeChanged() {
            // The label is created on demand the first time a header type with the Titel flag is
            // set. Clearing the flag later leaves the label in place and only hides it through
            // RefreshVisibility.
            if ((this.HeaderType & HeaderType.Titel) == HeaderType.Titel) {
                this.CreateTextLabel();
            }

            // Runs after label creation, so a newly created label immediately gets the right
            // visibility.
            this.RefreshVisibility();

            if (this.HeaderTypeChanged != null) {
                this.HeaderTypeChanged(this, System.EventArgs.Empty);
            }

            this.InvalidateLayout();
        }

        #endregion HeaderType

        #region Name

        protected internal override void OnNameChanged() {

            // The header text is rebuilt before the base notification, so listeners of the name
            // change already see the updated label text.
            this._UpdateHeaderText();

            base.OnNameChanged();
        }

        #endregion

        #region Color

        /// <summary>
        ///   Gets the text color of the shape.
        /// </summary>
        public System.Drawing.Color TextColor {
            get {
                // The cast requires a SolidBrush; any other brush type makes this getter throw an
                // InvalidCastException.
                var brushColor = ((System.Drawing.SolidBrush) Color).Color;

                int summedRGB = (brushColor.R + brushColor.G + brushColor.B);
                // Chooses white text on dark brushes and black text on light ones by the sum of
                // the red, green and blue channels against 382. Example: pure red (255, 0, 0) sums
                // to 255, giving white; yellow (255, 255, 0) sums to 510, giving black.
                if(summedRGB < 256 + 126) {
                    return (System.Drawing.Color.White);
                }

                return (System.Drawing.Color.Black);
            }
        }

        /// <summary>
        ///   Gets or sets the color of the shape.
        /// </summary>
        public System.Drawing.Brush Color {
            get {
                return this.color;
            }
            set {
                // Brushes are compared by reference, so a new brush with the same color still
                // counts as a change and raises ColorChanged.
                if(this.color != value) {
                    this.color = value;
                    this.OnColorChanged();
                }
            }
        }

        public event EventHandler ColorChanged;

        protected internal virtual void OnColorChanged() {

            this.UpdateTextLabelColor();

            // The line is drawn with a Color, not a Brush, so the brush's ARGB channels are copied
            // into the Cursor. Like TextColor, this requires a SolidBrush.
            Cursor.Color = System.Drawing.Color.FromArgb((int) ((System.Drawing.SolidBrush) Color).Color.A, (int) ((System.Drawing.SolidBrush) Color).Color.R, (int) ((System.Drawing.SolidBrush) Color).Color.G, (int) ((System.Drawing.SolidBrush) Color).Color.B);

            if(this.ColorChanged != null) {
                this.ColorChanged(this, System.EventArgs.Empty);
            }
        }

        private void UpdateTextLabelColor() {
            if (TextLabel != null) {
                // The label background takes the cursor's brush, and the text uses the contrasting
                // color from TextColor.
                TextLabel.BackgroundBrush = this.Color;
                TextLabel.Color = this.TextColor;
            }
        }

        #endregion

        #region DashStyle

        public DashStyle DashStyle {
            get { return this.dashStyle; }
            set {
                if (this.dashStyle != value) {
                    this.dashStyle = value;
                    this.OnDashStyleChanged();
                }
            }
        }

        public event EventHandler DashStyleChanged;

        protected internal virtual void OnDashStyleChanged() {
            // The null check covers calls made while no Cursor is attached.
            if (Cursor != null) {
                Cursor.DashStyle = this.DashStyle;
            }

            if (this.DashStyleChanged != null) {
                this.DashStyleChanged(this, System.EventArgs.Empty);
            }
        }

        #endregion

        #region LineWidth

        public float LineWidth {
            get {   return this.lineWidth; }
            set {
                if (this.lineWidth != value) {
                    this.lineWidth = value;
                    this.OnLineWidthChanged();
                }
            }
        }

        public event EventHandler LineWidthChanged;

        protected internal virtual void OnLineWidthChanged() {
            Cursor.LineWidth = this.LineWidth;

            // MinSize grows only across the line, by the width truncated to int. Example: a
            // vertical cursor with LineWidth 3.7 gets MinSize (3, 1), and a horizontal one gets
            // (1, 3).
            switch (orientation) {
                case CursorDirection.Vertical:
                this.MinSize = new System.Drawing.Size((int) this.LineWidth, 1);
                break;

                case CursorDirection.Horizontal:
                    this.MinSize = new System.Drawing.Size(1, (int) this.LineWidth);
                    break;

                }

            if (this.LineWidthChanged != null) {
                this.LineWidthChanged(this, System.EventArgs.Empty);
            }
        }

        #endregion

        #region Elements

        public TextLabel TextLabel {
            get {
                // Both lookups search SubElements on every call and return null when no element of
                // that type is present. Code that uses the result several times should store it in
                // a local first, as Dispose does.
                return (SubElements.OfType<TextLabel>().FirstOrDefault());
            }
        }

        public ImageViewer Image {
            get {
                return (SubElements.OfType<ImageViewer>().FirstOrDefault());
            }
        }

        #endregion SubElements

        #region Cursor

        public Cursor Cursor {
            get {   return _Cursor;  }
            set {
           
                // Handlers are moved from the old Cursor to the new one. The old one is
                // unsubscribed before the field changes, because OnBeforeCursorChanged reads the
                // field.
                if (_Cursor != value) {
                    if (_Cursor != null) {
                        OnBeforeCursorChanged();
                    }

                    _Cursor = value;
                    
                    OnCursorChanged();
                }
            }
        }

        protected virtual void OnBeforeCursorChanged() {
            // Runs only when a previous Cursor exists. At this point both _Cursor and Cursor still
            // return the old instance.
            _Cursor.CursorValuesChanged -= this._Cursor_CursorValuesChanged;

            Cursor.MouseClick -= this.Cursor_MouseClick;
            Cursor.PositionChanged -= this.Cursor_PositionChanged;
            Cursor.MouseDown -= this.Cursor_MouseDown;
        }

        protected virtual void OnCursorChanged() {
            if (Cursor != null) {
                // Subscribes only when a non-null Cursor has been assigned. Setting null during
                // Dispose therefore leaves nothing attached.
                _Cursor.CursorValuesChanged += this._Cursor_CursorValuesChanged;

                Cursor.MouseClick += this.Cursor_MouseClick;
                Cursor.PositionChanged += this.Cursor_PositionChanged;
                Cursor.MouseDown += this.Cursor_MouseDown;
            }
        }

        public CursorDirection Orientation {
            get { return orientation; }
            set {
                if (orientation != value) {
                    orientation = value;
                    OnOrientationChanged();
                }
            }
        }

        public event EventHandler OrientationChanged;

        protected internal virtual void OnOrientationChanged() {
            // This requires a Cursor to exist. The constructor writes the orientation field
            // directly for that reason.
            Cursor.Direction = Orientation;

            if (OrientationChanged != null) {
                OrientationChanged(this, System.EventArgs.Empty);
            }

            this.RefreshTextLabelOrientation();
        }

        private void RefreshTextLabelOrientation() {
            if (this.TextLabel != null) {
                // A horizontal cursor runs its label text vertically along the line. A vertical
                // cursor uses no format flags, so the text stays horizontal.
                this.TextLabel.DrawStringFormat.FormatFlags = (Orientation == CursorDirection.Horizontal) ? StringFormatFlags.DirectionVertical : 0;
            }

            this.InvalidateLayout();
        }

        #endregion Cursor

        #region Center Point

        public int CenterPoint {
            get { return this._CenterPoint; }
            set {
                if(this._CenterPoint != value) {
                    this._CenterPoint = value;
                    this.OnCenterPointChanged();
                }
            }
        }
        public event EventHandler CenterPointChanged;
        protected internal virtual void OnCenterPointChanged() {
            if(this.CenterPointChanged != null) {
                this.CenterPointChanged(this, System.EventArgs.Empty);
            }

            // Moving the center point relayouts immediately, so the header recenters on the new
            // point.
            this.SetLayout();
        }
        #endregion

        #region UseMinimalHeaderMode

        /// <summary>
        ///   Whether to use the Minimal Header Mode.
        /// </summary>
        internal bool UseMinimalHeaderMode {
            get {
                return this._UseMinimalHeaderMode;
            }
            // Changing this raises nothing and starts no layout. The value takes effect the next
            // time SetLayout or refreshToolTipVisibility reads it.
            set {
                if(value != this._UseMinimalHeaderMode) {
                    this._UseMinimalHeaderMode = value;
                }
            }
        }

        /// <summary>
        ///   Whether a header is visible.
        /// </summary>
        internal virtual bool hasVisibleHeader {
            get {

                // A header part counts only if its flag is set, its sub-element exists and that
                // sub-element is currently visible. Because of this, a cursor outside the chart
                // area has no visible header, even with flags set.
                bool hasHeaderText = ( ((this.HeaderType & HeaderType.Titel) == HeaderType.Titel) && (this.TextLabel != null) && (this.TextLabel.Visible));
                bool hasHeaderPicture = (((this.HeaderType & HeaderType.Picture) == HeaderType.Picture) && (this.Image != null) && (this.Image.Visible));
                return ( hasHeaderText || hasHeaderPicture);
            }
        }
        #endregion

        #region ShowNameInHeader

        public bool ShowNameInHeader {
            get {
                return _ShowNameInHeader;
            }
            set {
                if(_ShowNameInHeader != value) {
                    _ShowNameInHeader = value;
                    OnShowNameInHeaderChanged();
                }
            }
        }

        private void OnShowNameInHeaderChanged() {
            this._UpdateHeaderText();
        }

        #endregion

        #region Separator

        public string Separator {
            get {
                return _Separator;
            }
            set {
                if(_Separator != value) {
                    _Separator = value;
                    OnSeparatorChanged();
                }
            }
        }

        private void OnSeparatorChanged() {
            this._UpdateHeaderText();
        }

        #endregion

        #region AdditionalHeaderText

        public string AdditionalHeaderText {
            get {
                return _AdditionalHeaderText;
            }
            set {
                if(_AdditionalHeaderText != value) {
                    _AdditionalHeaderText = value;
                    OnAdditionalHeaderTextChanged();
                }
            }
        }

        private void OnAdditionalHeaderTextChanged() {
            this._UpdateHeaderText();
        }

        #endregion

        #region Events

        public event EventHandler<CursorChangedEventArgs> ValuesChanged;
        public event EventHandler<PathEventArgs> MissingImage;

        #endregion

        #region Members

        private void _UpdateHeaderText() {
            // Without a label, the line width stands in for the header width when the element is
            // centered below.
            int textWidth = (int)LineWidth;
            if(TextLabel != null) {
                TextLabel.Text = _GenerateHeaderText();

                textWidth = TextLabel.Size.Width;
            }

            if(TextLabel != null) {
                // The label's editable text carries the name only when the name is shown and
                // renaming is allowed. Otherwise it is cleared, so the label offers nothing to
                // edit.
                if(ShowNameInHeader && CanRename) {
                    TextLabel.EditableText = Name;
                }
                else {
                    TextLabel.EditableText = string.Empty;
                }
            }

            if(Parent != null) {
                // Cursor.Position is used as a fraction of the parent's width to center the header
                // on the line. Example: parent width 400 at X 10, Position 0.25 and a text width
                // of 60 give X = 100 + 10 - 30 = 80; Y is kept.
                this.Location = new Point((int) (Parent.Size.Width * Cursor.Position) + Parent.Location.X - textWidth / 2, Location.Y);
            }

            Refresh();
        }

        private string _GenerateHeaderText() {
            // Example with Name "C1", AdditionalHeaderText "12.5" and Separator " - ": with
            // ShowNameInHeader on, the result is "C1 - 12.5"; with an empty separator, "C112.5";
            // with ShowNameInHeader off, "12.5". When both texts are empty, the result is an empty
            // string.
            if(ShowNameInHeader && (!string.IsNullOrEmpty(Name)) && (!string.IsNullOrEmpty(AdditionalHeaderText))) {

                if(string.IsNullOrEmpty(Separator)) {
                    return Name + AdditionalHeaderText;
                }
                else {
                    return Name + Separator + AdditionalHeaderText;
                }
            }
            else if(ShowNameInHeader && (!string.IsNullOrEmpty(Name))) {
                return Name;
            }
            else if((!string.IsNullOrEmpty(AdditionalHeaderText))) {
                return AdditionalHeaderText;
            }

            return string.Empty;


        }

        #endregion

        #region Layout

        #region Vertical Layout

        /// <summary>
        /// In minimal header mode the element keeps its X position and is not recentered. In both
        /// modes, the label fills the element's whole rectangle.
        /// </summary>
        protected virtual void SetLayout_VerticalTitel() {
            if (TextLabel != null) {
                
                if (!this.UseMinimalHeaderMode) {
                    this.Location = new System.Drawing.Point(this.CenterPoint - this.Size.Width / 2, this.Location.Y);   
                }
                this.TextLabel.SetRegion(this.Location, this.Size);
            }
            

        }

        protected virtual void SetLayout_VerticalPicture() {
            if (!this.UseMinimalHeaderMode) {
                this.Location = new System.Drawing.Point(this.CenterPoint - this.Size.Width / 2, this.Location.Y);
            }
            
            // Image is used without a null check; it relies on the viewer added in the
            // constructor.
            Image.SetRegion(this.Location, this.Size);
        }

        protected virtual void CalcLayout_VerticalPictureTitel(ImageViewer largeImage) {
            if (largeImage == null) return;
            // The picture and the label are centered together on CenterPoint. Example: CenterPoint
            // 200, picture width 16 and label width 60 give X = 200 - 38 = 162.
            this.Location = new System.Drawing.Point(this.CenterPoint - (largeImage.Size.Width + this.TextLabel.Size.Width)  /2, this.Location.Y);
            // If the picture fits within the element's width, it takes its preferred size at the
            // left, and the label takes the remaining width to its right.
            if (largeImage.PictureSize <= this.Size.Width) {
                largeImage.SetRegion(this.Location, largeImage.PreferredSize);
                this.TextLabel.SetRegion(new Point(this.Location.X + largeImage.PreferredSize.Width, this.Location.Y), new Size(this.Size.Width - largeImage.PictureSize, this.TextLabel.PreferredSize.Height));    
                
            } else {

                // A picture wider than the element is collapsed to zero width, and the label takes
                // the whole element.
                largeImage.SetRegion(this.Location, new Size(0, largeImage.PictureSize));
                this.TextLabel.SetRegion(this.Location, this.Size);    
            }
        }

        protected virtual void SetLayout_VerticalPictureTitel() {
            this.CalcLayout_VerticalPictureTitel(this.Image);    
        }

        protected virtual void SetLayout_VerticalNoHeader() {
            // Without a header only the line remains, centered horizontally on CenterPoint; Y is
            // unchanged.
            this.Location = new System.Drawing.Point(this.CenterPoint - this.Size.Width / 2, this.Location.Y);
        }

        #endregion Vertical Layout

        #region Horizontal Layout

        protected virtual void SetLayout_HorizontalTitel() {
            if (!this.UseMinimalHeaderMode) {
                // Horizontal layouts center vertically on CenterPoint using the label's height.
                // The label is read without a null check, so this layout relies on the label
                // created when the Titel flag was set.
                this.Location = new System.Drawing.Point(this.Location.X, this.CenterPoint - this.TextLabel.Size.Height / 2);
            }
            this.TextLabel.SetRegion(this.Location, this.Size);
        }

        protected virtual void SetLayout_HorizontalPicture() {
            if (!this.UseMinimalHeaderMode) {
                this.Location = new System.Drawing.Point(this.Location.X, this.CenterPoint - this.Image.Size.Height / 2);
            }
            
            // The picture is drawn rotated for horizontal cursors.
            this.Image.Rotation = 1;
            Image.SetRegion(this.Location, this.Size);
        }

        protected virtual void CalculateLayout_HorizontalPictureTitel(ImageViewer largeImage) {
            if(largeImage == null) return;

            // The picture height and the label height are stacked and centered together vertically
            // on CenterPoint.
            this.Location = new System.Drawing.Point(this.Location.X, this.CenterPoint - (largeImage.Size.Height + this.TextLabel.Size.Height) / 2);
            if (largeImage.PictureSize <= this.Size.Width) {
                largeImage.Rotation = 1;
                // The picture is right-aligned within the preferred width. Example: Location X 0,
                // preferred width 80 and PictureSize 16 put the picture at X 64.
                largeImage.SetRegion(new Point(this.Location.X + PreferredSize.Width - largeImage.PictureSize, this.Location.Y), largeImage.PreferredSize);

                // The label starts below the picture's preferred height and takes the element's
                // height minus the picture size.
                int left = this.Location.Y + largeImage.PreferredSize.Height;
                int height = this.Size.Height - largeImage.PictureSize;

                this.TextLabel.SetRegion(new Point(this.Location.X, left), new Size(this.TextLabel.PreferredSize.Width, height));

            } else {
                
                // When the picture does not fit, it gets zero height, and the label fills the
                // element.
                largeImage.SetRegion(this.Location, new Size(largeImage.PictureSize, 0));
                this.TextLabel.SetRegion(this.Location, this.Size);
            }
        }

        protected virtual void SetLayout_HorizontalPictureTitel() {
            this.CalculateLayout_HorizontalPictureTitel(this.Image);    
        }

        protected virtual void SetLayout_HorizontalNoHeader() {
            this.Location = new System.Drawing.Point(this.Location.X, this.CenterPoint - this.Size.Height / 2);
        }

        #endregion Horizontal Layout

        internal override void SetLayout() {
            // The base layout runs first, and the header placement below adjusts Location and the
            // sub-element regions afterwards.
            base.SetLayout();

            if (this.TextLabel != null) {
                // Minimal header mode keeps the label in place but hides its text.
                this.TextLabel.ShowText = !this.UseMinimalHeaderMode;            
            }

            if (this.orientation == CursorDirection.Vertical) {
                // The switch matches exact flag values. Any combination that includes Default, as
                // well as None and any value not listed, is laid out as a bare line.
                switch (this.HeaderType) {
                    case HeaderType.Titel:
                        this.SetLayout_VerticalTitel();
                        break;

                    case HeaderType.Picture:
                        this.SetLayout_VerticalPicture();
                        break;

                    case HeaderType.Titel | HeaderType.Picture:
                        this.SetLayout_VerticalPictureTitel();
                        break;

                    case HeaderType.Titel | HeaderType.Default:
                    case HeaderType.Picture | HeaderType.Default:
                    case HeaderType.Titel | HeaderType.Picture | HeaderType.Default:
                    case HeaderType.None:
                    default:
                        this.SetLayout_VerticalNoHeader();
                        break;
                }

            } else if (this.orientation == CursorDirection.Horizontal) {
                switch (this.HeaderType) {
                    case HeaderType.Titel:
                        this.SetLayout_HorizontalTitel();
                        break;

                    case HeaderType.Picture:
                        this.SetLayout_HorizontalPicture();
                        break;

                    case HeaderType.Titel | HeaderType.Picture:
                        this.SetLayout_HorizontalPictureTitel();
                        break;

                    case HeaderType.Titel | HeaderType.Default:
                    case HeaderType.Picture | HeaderType.Default:
                    case HeaderType.Titel | HeaderType.Picture | HeaderType.Default:
                    case HeaderType.None:
                    default:
                        this.SetLayout_HorizontalNoHeader();
                        break;
                }
            }

            // Visibility is refreshed after every layout, so sub-elements follow the current
            // header type and the position of the cursor inside the chart.
            this.RefreshVisibility();
        }
        #endregion

        #region Preferred Size

        /// <summary> Sets the preferred size. </summary>
        internal override void SetPreferredSize() {
            // The preferred size is chosen with the same exact-value dispatch as SetLayout, so
            // both always agree on which header shape applies.
            base.SetPreferredSize();

            switch (this.Orientation) {
                case CursorDirection.Vertical:
                    switch (this.HeaderType) {
                        case HeaderType.Titel:
                            PreferredSize = this.GetPreferredSize_VerticalTitle();
                            break;

                        case HeaderType.Picture:
                            PreferredSize = this.GetPreferredSize_VerticalPicture();
                            break;

                        case HeaderType.Titel | HeaderType.Picture:
                            PreferredSize = this.GetPreferredSize_VerticalTitlePicture();
                            break;

                        case HeaderType.Titel | HeaderType.Default:
                        case HeaderType.Picture | HeaderType.Default:
                        case HeaderType.Titel | HeaderType.Picture | HeaderType.Default:
                        case HeaderType.None:
                        default:
                            PreferredSize = this.GetPreferredSize_VerticalNoHeader();
                            break;
                    } // switch headertype

                    break;

                case CursorDirection.Horizontal:
                    switch (this.HeaderType) {
                        case HeaderType.Titel:
                            PreferredSize = this.GetPreferredSize_HorizontalTitle();
                            break;

                        case HeaderType.Picture:
                            PreferredSize = this.GetPreferredSize_HorizontalPicture();
                            break;

                        case HeaderType.Titel | HeaderType.Picture:
                            PreferredSize = this.GetPreferredSize_HorizontalTitlePicture();
                            break;

                        case HeaderType.Titel | HeaderType.Default:
                        case HeaderType.Picture | HeaderType.Default:
                        case HeaderType.Titel | HeaderType.Picture | HeaderType.Default:
                        case HeaderType.None:
                        default:
                            PreferredSize = this.GetPreferredSize_HorizontalNoHeader();
                            break;
                    } // switch headertype
                    break;
            } // switch orientation
        }

        #region Vertical

        internal virtual Size GetPreferredSize_VerticalTitle() {
            var result = new Size();

            if(TextLabel != null) {
                result.Width = TextLabel.PreferredSize.Width;
                result.Height = TextLabel.PreferredSize.Height;
            }

            return result;
        }

        internal virtual Size GetPreferredSize_VerticalPicture() {
            var result = new Size();

            if(Image != null) {
                result.Width = Image.PreferredSize.Width;
                result.Height = Image.PreferredSize.Height;
            }

            return result;
        }

        internal virtual Size GetPreferredSize_VerticalTitlePicture() {
            var result = new Size();

            if (Image != null && TextLabel != null) {
                result.Width = Image.PreferredSize.Width + TextLabel.PreferredSize.Width;
                // A vertical header sets the picture and the label side by side: widths add up,
                // and the taller of the two sets the height. Example: picture 16x16 and label
                // 60x20 give 76x20.
                result.Height = (Image.PreferredSize.Height > TextLabel.PreferredSize.Height) ? Image.PreferredSize.Height : TextLabel.PreferredSize.Height;
            }

            return result;
        }

        internal virtual Size GetPreferredSize_VerticalNoHeader() {
            var result = new Size();

            if(Cursor != null) {
                // A bare vertical line prefers the line width, truncated, with a height of zero.
                // The height then comes from the layout, not from this preference.
                result.Width = (int)Cursor.LineWidth;
            }

            return result;
        }

        #endregion Vertical

        #region Horizontal

        internal virtual Size GetPreferredSize_HorizontalTitle() {
            var result = new Size();

            if(TextLabel != null) {
                result.Width = TextLabel.PreferredSize.Width;
                result.Height = TextLabel.PreferredSize.Height;
            }

            return result;
        }

        internal virtual Size GetPreferredSize_HorizontalPicture() {
            var result = new Size();

            if(Image != null) {
                result.Width = Image.PreferredSize.Width;
                result.Height = Image.PreferredSize.Height;
            }

            return result;
        }

        internal virtual Size GetPreferredSize_HorizontalTitlePicture() {
            var result = new Size();

            if(Image != null && TextLabel != null) {
                // A horizontal header stacks the picture and the label: the wider one sets the
                // width, and the heights add up. Example: picture 16x16 and label 20x60 give
                // 20x76.
                result.Width = (Image.PreferredSize.Width > TextLabel.PreferredSize.Width) ? Image.PreferredSize.Width : TextLabel.PreferredSize.Width;
                result.Height = Image.PreferredSize.Height + TextLabel.PreferredSize.Height;
            }

            return result;
        }

        internal virtual Size GetPreferredSize_HorizontalNoHeader() {
            var result = new Size();

            if(Cursor != null) {
                // A bare horizontal line prefers the line width as its height, with a width of
                // zero.
                result.Height = (int)Cursor.LineWidth;
            }

            return result;
        }
        #endregion
        #endregion Preferred Size

        #region Event Handling

        /// <summary>
        /// Forwards the viewer's missing-image notification with this element as the sender, while
        /// keeping the original path arguments.
        /// </summary>
        private void Image_MissingImage(object sender, PathEventArgs e) {
            if(MissingImage != null) {
                this.MissingImage(this, e);
            }
        }

        #endregion

        /// <summary>
        ///   Refreshes the visibility of the subelements.
        /// </summary>
        protected virtual void RefreshVisibility() {

            if (TextLabel != null) { 
                // Each header part is visible only while the cursor lies inside the charting area,
                // the element itself is visible and the part's flag is set in HeaderType.
                TextLabel.Visible = ((InsideVisibleArea) && (Visible) && ((this.HeaderType & HeaderType.Titel) == HeaderType.Titel));
            }

            if (Image != null) {
                Image.Visible = ((InsideVisibleArea) && (Visible) && ((this.HeaderType & HeaderType.Picture) == HeaderType.Picture));
            }
        }

        /// <summary>
        ///   Whether the element is visible.
        /// </summary>
        public virtual bool InsideVisibleArea {
            // This is false when no Cursor is attached, which hides every header part through
            // RefreshVisibility.
            get { return ((this.Cursor != null) && (this.Cursor.IsInsideCharting)); }
        }

        private void _Cursor_CursorValuesChanged(object sender, CursorChangedEventArgs e)  {
            if (ValuesChanged != null) {
                // The event is forwarded with the Cursor as sender, not this element.
                this.ValuesChanged(sender, e);
            }
        }

        protected override void OnVisibleChanged() {
            base.OnVisibleChanged();

            // The line follows the element's visibility.
            Cursor.Visible = Visible;

            ImageViewer img = this.Image;
            switch(HeaderType) {
                case ChartingBase.HeaderType.Titel:
                    // For the Titel case the label is used without a null check. Setting
                    // HeaderType to a value with the Titel flag creates it.
                    this.TextLabel.Visible = Visible;
                    break;
                case ChartingBase.HeaderType.Picture:
                    if(img != null) {
                        img.Visible = Visible;
                    }

                    break;
                case ChartingBase.HeaderType.Picture | ChartingBase.HeaderType.Titel:
                    this.TextLabel.Visible = Visible;
                    if(img != null) {
                        img.Visible = Visible;
                    }

                    break;
                case ChartingBase.HeaderType.None:
                    break;
            }

            // The picture is made visible again here whatever the header type, while the element
            // is visible.
            if (img != null && Visible) {
                img.Visible = true;
            }
        }

        protected override void OnLocationChanged() {
            base.OnLocationChanged();

            // Moving the element hides and disposes the general tooltip, so it does not stay at an
            // old position.
            ClearToolTip( toolTip);
        }

        private void TextLabel_EditableTextChanged(object sender, EventArgs e) {
            // Label edits rename the cursor only while renaming is allowed. The new Name then
            // flows back through OnNameChanged into the header text.
            if(this.CanRename) {
                TextLabel label = sender as TextLabel;
                if(label != null) {
                    Name = label.EditableText;
                }
            }
        }

        internal override bool RaiseMouseUp(MouseEventArgs e) {
            // Releasing the mouse always ends the pressed state before the base handles the event.
            this.stopMouseClick(e.Location);
            return ( base.RaiseMouseUp(e));
        }

        internal override bool RaiseMouseDown(MouseEventArgs e) {
            // The element counts as pressed when the point lies inside its own client rectangle.
            // It reports the event as handled when that is true, even if the base did not handle
            // it.
            this.IsMouseClicked = ClientRectangle.Contains(e.Location);
            return ( base.RaiseMouseDown(e) || IsMouseClicked);
        }

        internal void RaiseMouseDown() {
            // The parameterless overloads simulate a left-button event at a point on the header.
            this.RaiseMouseDown( this._GenerateInsideHeaderMouseEventArgs());
        }

        internal void RaiseMouseClick() {
            this.RaiseMouseClick( this._GenerateInsideHeaderMouseEventArgs());
        }

        private MouseEventArgs _GenerateInsideHeaderMouseEventArgs() {
            if(Orientation == CursorDirection.Vertical) {
                // For a vertical cursor the point is the horizontal middle of the element at its
                // top edge. Example: Location (80, 2) and width 60 give (110, 2). For a horizontal
                // cursor it is the vertical middle at the left edge.
                return new MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 0, this.Location.X + Size.Width / 2, Location.Y, 0);
            }

            return new MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 0, this.Location.X, Location.Y + Size.Height / 2, 0);
        }

        private void SubElement_MouseClick(object sender, HandledMouseEventArgs e) {
            // A click on the label or the picture is run through this element's click logic, and
            // Handled reports whether that logic handled it.
            e.Handled = RaiseMouseClick(e);
        }

        internal override ChartElement FindClickedElement(MouseEventArgs e) {
            // Check if any of the subelements has been clicked!
            ChartElement result = null;
            // Sub-elements are searched only when their flag appears in an exact header type. For
            // Titel with Picture, the label is tried before the picture.
            switch (this.HeaderType) {
                case HeaderType.Titel:
                    result = this.TextLabel.FindClickedElement(e);
                break;

                case HeaderType.Picture:
                    result = this.Image.FindClickedElement(e);
                    break;

                case HeaderType.Titel | HeaderType.Picture:
                    result = this.TextLabel.FindClickedElement(e);
                    if(result == null) {
                        result = this.Image.FindClickedElement(e);
                    }
                    break;

                case HeaderType.Titel | HeaderType.Default:
                case HeaderType.Picture | HeaderType.Default:
                case HeaderType.Titel | HeaderType.Picture | HeaderType.Default:
                case HeaderType.None:
                default:
                    result = base.FindClickedElement(e);
                    break;
            }

            // A hit on a sub-element wins. Otherwise the element checks whether the point lies
            // near its own line before asking the base.
            if(result != null) {
                return (result);
            }

            if(FindClickedElement_CheckSelfPosition(e.Location)) {
                return (this);
            }

            return base.FindClickedElement(e);
        }

        private bool FindClickedElement_CheckSelfPosition(Point checkPoint) {
   
            // The hit test needs the chart canvas. A parent axis is resolved to its chart; any
            // other parent type never matches.
            Axis parentAxis = (Parent as Axis);
            if(parentAxis != null) {
                return (this.FindClickedElement_CheckSelfPosition(parentAxis, checkPoint));
            }

            Chart parentChart = (Parent as Chart);
            if(parentChart != null) {
                return this.FindClickedElement_CheckSelfPosition(parentChart, checkPoint);
            }

            return (false);
        }

        private bool FindClickedElement_CheckSelfPosition(Axis parentAxis, Point checkPoint) {
            if(parentAxis != null) {
                return this.FindClickedElement_CheckSelfPosition(parentAxis.ParentChart, checkPoint);
            }

            return (false);
        }

        private bool FindClickedElement_CheckSelfPosition(Chart parentChart, Point checkPoint) {
            if(parentChart != null && parentChart.Canvas != null) {
                int sizeScalingFactor;
                float valFromPixel;

                // Only points within the canvas span along the line are considered. For a
                // horizontal line that means the canvas's X range, with the edges included.
                if(Cursor.Direction == CursorDirection.Horizontal) {
                    if(checkPoint.X < parentChart.Canvas.Left ||
                        checkPoint.X > parentChart.Canvas.Left + parentChart.Canvas.Size.Width) {
                        return (false);
                    }

                    sizeScalingFactor = parentChart.Canvas.Height;
                    // Screen Y grows downward, so the fraction is inverted: the top of the canvas
                    // maps to 1.0 and the bottom to 0.0. Example: canvas top 20, height 200 and
                    // point Y 70 give 1 - 50/200 = 0.75.
                    valFromPixel = 1.0f - ((checkPoint.Y - parentChart.Canvas.Top) / (float) sizeScalingFactor);
                }
                else {
                    if(checkPoint.Y < parentChart.Canvas.Top ||
                        checkPoint.Y > parentChart.Canvas.Top + parentChart.Canvas.Size.Height) {
                        return (false);
                    }

                    sizeScalingFactor = parentChart.Canvas.Width;
                    // For a vertical line, the point's X is converted to a fraction of the canvas
                    // width. Example: canvas left 50, width 500 and point X 305 give 0.51.
                    valFromPixel = (checkPoint.X - parentChart.Canvas.Left) / (float) sizeScalingFactor;
                }

                // The tolerance is 10 pixels expressed as a fraction of the canvas size. Example:
                // width 500 gives 0.02, so a Position of 0.5 matches the point at 0.51 (difference
                // 0.01).
                float factorOf10 = (10.0f / sizeScalingFactor);
                if(Math.Abs(Cursor.Position - valFromPixel) < factorOf10) {
                    return true;
                }
            }

            return (false);
        }

        internal override bool RaiseMouseClick(MouseEventArgs e) {

            bool bHandled = false;

            if(bHandled == false) {
                bool bFindClickEntireHeader;

                // When no sub-element and no line hit is found, a click still counts if it falls
                // in a band around the element's middle that is the line width plus 2 pixels on
                // each side.
                if(FindClickedElement(e) == null) {
                    if(this.orientation == CursorDirection.Vertical) {
                        // Example: ClientRectangle X 80, width 60 and line width 2 give dMin = 80
                        // + 30 - 1 - 2 = 107 and dMax = 113. The horizontal case below shifts its
                        // band one more pixel up.
                        double dMin = this.ClientRectangle.X + this.ClientRectangle.Width / 2 - this.Cursor.LineWidth / 2.0f - 2.0f;
                        double dMax = dMin + this.Cursor.LineWidth + 4;
                        bFindClickEntireHeader = ( (dMin <= e.Location.X) && (e.Location.X <= dMax));
                    } else {
                        double dMin = ClientRectangle.Y + this.ClientRectangle.Height / 2 - this.Cursor.LineWidth / 2.0f - 1.0f - 2.0f;
                        double dMax = dMin + this.Cursor.LineWidth + 4;
                        bFindClickEntireHeader = ((dMin <= e.Location.Y) && (e.Location.Y <= dMax));

                    }
                    
                } else  {
                    bFindClickEntireHeader = true;
                }

                if (bFindClickEntireHeader) {
                    // The base click runs only for clicks accepted above; otherwise the method
                    // returns false.
                    bHandled = base.RaiseMouseClick(e);
                }

            }

            
            return (bHandled);
        }

        protected internal virtual void Cursor_MouseClick(object sender, MouseEventArgs e) {
            // The pressed state is cleared before the click is processed, so the hand pointer is
            // reevaluated from hover alone.
            IsMouseClicked = false;
            RaiseMouseClick(e);
        }

        private void Cursor_MouseDown(object sender, MouseEventArgs e) {
            // Pressing on the line sets the pressed state, which switches the parent control to
            // the hand pointer.
            IsMouseClicked = true;
        }

        protected virtual void Cursor_PositionChanged(object sender, EventArgs e) {
            // When the line moves, the layout is invalidated so the header follows it.
            InvalidateLayout();
        }

        /// <summary> Returns true, if point is inside header rectangle. </summary>
        internal bool IsPointInsideHeader(Point point) {
            bool result = false;

            // Both rectangle tests include the left and top edges and exclude the right and bottom
            // edges. The picture is read without a null check, but the label is checked for null.
            bool insideImageHeader = ( (this.Image.ClientRectangle.X <= point.X) && (point.X < this.Image.ClientRectangle.X + this.Image.ClientRectangle.Width) && (this.Image.ClientRectangle.Y <= point.Y) && (point.Y < this.Image.ClientRectangle.Y + this.Image.ClientRectangle.Height));
            bool insideTextHeader = ( (this.TextLabel != null) && (this.TextLabel.ClientRectangle.X <= point.X) && (point.X < this.TextLabel.ClientRectangle.X + this.TextLabel.ClientRectangle.Width) && (this.TextLabel.ClientRectangle.Y <= point.Y) && (point.Y < this.TextLabel.ClientRectangle.Y + this.TextLabel.ClientRectangle.Height));

            // Only the four exact header values are matched. Combinations with Default fall
            // through and report false.
            if((int) this.HeaderType == (int) (ChartingBase.HeaderType.None)) {
                result = false;
            } else if(this.HeaderType == ChartingBase.HeaderType.Picture) {
                result = (insideImageHeader);
            } else if(this.HeaderType == ChartingBase.HeaderType.Titel) {
                result = (insideTextHeader);
            } else if(this.HeaderType == (ChartingBase.HeaderType.Titel | ChartingBase.HeaderType.Picture)) {
                result = (insideImageHeader || insideTextHeader);
            }

            return (result);
        }

        /// <summary> Returns whether chart element should be marked as hoverElement. </summary>
        internal override bool RaiseMouseMove(MouseEventArgs e, Keys modifierKeys) {
            // Any move without the left button pressed ends a press, which covers a button
            // released outside the element.
            if(e.Button != MouseButtons.Left) {
                this.IsMouseClicked = false;
            }

            this.CanShowNameToolTip = ( (e.Button == MouseButtons.None));
            this.IsMouseOver = IsPointInsideHeader(e.Location);
            // Hovering over the header claims the move for this element; otherwise the base
            // decides.
            if(this.IsMouseOver) {
                return this.IsMouseOver;
            }

            return (base.RaiseMouseMove(e, modifierKeys));

        }

        protected virtual void refreshMouseCursor() {
            
            if (ParentControl != null) {
                // The hand pointer shows while the header is hovered or the element is pressed.
                if(IsMouseOver || IsMouseClicked) {
                    this.ParentControl.Cursor = System.Windows.Forms.Cursors.Hand;
                } else {
                    // Setting null removes the hand pointer set here, instead of setting a
                    // particular pointer.
                    this.ParentControl.Cursor = null;
                }
            }
        }

        protected virtual void stopMouseClick(Point mouseLocation) {
            this.IsMouseClicked = false;
        }
        
        protected void refreshToolTipVisibility() {
            // The event runs first, so a listener can mark it as handled by the parent before the
            // tooltip decision.
            var e = new HandledMouseOverEventArgs();
            if(this.IsMouseOverChanged != null) {
                this.IsMouseOverChanged(this, e);
            }

            // The name tooltip is considered only while hovering, and only when the header is
            // reduced: in minimal mode, or when the element is smaller than its preferred size in
            // either dimension, which means the name may be clipped.
            if(this.IsMouseOver && 
                (this.UseMinimalHeaderMode || 
                 ((Size.Width < PreferredSize.Width) || (Size.Height < PreferredSize.Height) ))) {
                // Even then, the tooltip appears only while no mouse button is pressed and no
                // listener has claimed the event.
                if(this.CanShowNameToolTip && !e.ParentHandled) {
                    ShowNameToolTip();
                } else {
                    ClearNameToolTip();
                }
            } else {
                ClearNameToolTip();
            }
        }

        internal void ShowNameToolTip() {
            // Clearing first also creates a fresh name tooltip, so hoverNameToolTip is not null
            // below.
            ClearNameToolTip();

            if(Parent != null && Parent.ParentControl != null) {

                // The name tooltip is skipped while the general tooltip shows text for the parent
                // control, so the two do not overlap.
                if(toolTip == null || string.IsNullOrEmpty(toolTip.GetToolTip(Parent.ParentControl))) {

                    // Compose the new points for the tooltip.
                    int ctrlSizeDelta = SystemFonts.StatusFont.Height;
                    // The tooltip is placed at the element's right edge and raised by one
                    // status-font line height above its top.
                    hoverNameToolTip.Show(Name, Parent.ParentControl, new Point(Location.X + Size.Width, Location.Y - ctrlSizeDelta));
                }
            }
        }

        internal void ClearNameToolTip() {
            // Replaces the name tooltip with a new non-balloon instance after hiding and disposing
            // the old one.
            ClearToolTip(hoverNameToolTip);
            hoverNameToolTip = CreateToolTip(false);
        }

        #region Message Box

        private Size _CalcPreferredTextSize(string displayText) {
            int totalBoundingHeight;
            Size textSize;

            // A throwaway multiline TextBox in the status font measures the text's preferred size;
            // the using block disposes it afterwards.
            using (TextBox textBox = new TextBox()) {
                textBox.Multiline = true;
                textBox.Font = SystemFonts.StatusFont;
                textBox.Text = displayText;

                // 32 pixels are added to the measured height for the tooltip's frame.
                totalBoundingHeight = 32;


                textSize = textBox.PreferredSize;
                textSize = new System.Drawing.Size(textSize.Width, textSize.Height + totalBoundingHeight);
            }

            return (textSize);
        }
        internal void ShowToolTip(string displayText) {

            this.ClearNameToolTip();

            // When the header should carry a title but no label exists yet, nothing is shown.
            if(this.TextLabel == null && (this.HeaderType & ChartingBase.HeaderType.Titel) == ChartingBase.HeaderType.Titel) {
                return;
            }

            this._ShowToolTip(displayText);
            
        }

        private void _ShowToolTip(string displayText) {
            Size textSize = this._CalcPreferredTextSize(displayText);

            // The screen containing the parent control provides the bounds. cursorOffsetScreen is
            // the element's location relative to that screen's top-left corner.
            Rectangle parentFormBounds = Screen.FromControl(this.ParentControl).Bounds;

            Point parentFormBounansOffset = this.ParentControl.PointToScreen(this.Location);
            Point cursorOffsetScreen = new Point(parentFormBounansOffset.X - parentFormBounds.X, parentFormBounansOffset.Y - parentFormBounds.Y);

            int cursorOffset = 18;

            // The tooltip starts 18 pixels left of the element's right edge.
            int offsetX = Location.X + Size.Width - cursorOffset;
            var toolTipPoint = new Point(offsetX, Location.Y);

            // Enough space above
            if(cursorOffsetScreen.Y - textSize.Height > 0) {
                toolTipPoint.Y -= textSize.Height;
            } else {
                toolTipPoint.Y += Size.Height; // Right below the element..
            }

            // balloon mode only if the tooltip fits on the screen
            this.ClearToolTip(toolTipPoint.Y + textSize.Height <= parentFormBounds.Height);

            // ClearToolTip has just created a new tooltip with the chosen balloon mode; it is
            // shown for 5000 milliseconds.
            this.toolTip.Show(displayText, Parent.ParentControl, toolTipPoint, 5000);
        }

        #endregion

        #region ToolTip

        internal void ClearToolTip(bool balloonMode = true) {
            // Hides and disposes the current general tooltip and creates a new one, so each
            // display starts with a fresh instance and the requested balloon style.
            this.ClearToolTip(this.toolTip);
            this.toolTip = CreateToolTip(balloonMode);
        }

        internal void ClearToolTip(System.Windows.Forms.ToolTip tooltip) {
            if(tooltip != null) {
                // Hiding uses the parent's control, so Parent must be set when a non-null tooltip
                // is passed.
                tooltip.Hide(Parent.ParentControl);
                tooltip.Dispose();
            }
        }

        internal ToolTip CreateToolTip(bool balloonMode) {
            // ShowAlways lets the tooltip appear even when the parent form is not active, and
            // ReshowDelay is 5000 milliseconds.
            return new ToolTip {
                BackColor = System.Drawing.SystemColors.Info,
                ForeColor = System.Drawing.SystemColors.InfoText,
                UseAnimation = true,
                IsBalloon = balloonMode,
                UseFading = true,
                ShowAlways = true,
                ReshowDelay = 5000,
            };
        }

        #endregion

        /// <summary>
        ///   Creates the text label if it does not exist.
        /// </summary>
        private void CreateTextLabel() {
            // Runs only when no label exists, so repeated header-type changes never add a second
            // label.
            if(this.TextLabel == null) {
                TextLabel label = new TextLabel();
                label.Margin = new System.Windows.Forms.Padding(0);
                this.SubElements.Add(label);
                label.MouseClick += this.SubElement_MouseClick;
                // The label was added just before, so the TextLabel lookup returns this new label,
                // which is the first and only one. The Add must come before this line.
                this.TextLabel.EditableTextChanged += this.TextLabel_EditableTextChanged;
                label.Parent = this;

                label.Font = CursorElement.DefaultTitleLabelFont;
                label.DrawStringFormat.Alignment = StringAlignment.Center;
                label.DrawStringFormat.LineAlignment = StringAlignment.Center;

                label.CanEditText = this.CanRename;
                label.Text = this._GenerateHeaderText();

                // Color and orientation are applied after the label joins SubElements, because
                // both helpers find it through TextLabel.
                this.UpdateTextLabelColor();
                this.RefreshTextLabelOrientation();
            }
        }

        /// <summary>
        /// One shared static font object is used by every label created by any cursor element.
        /// </summary>
        public static System.Drawing.Font DefaultTitleLabelFont = new Font("Verdana", 10.0f);

        #region Fields
        /// <summary>
        /// Stays null until ClearNameToolTip first runs; after that it always holds a live,
        /// non-balloon instance.
        /// </summary>
        private System.Windows.Forms.ToolTip hoverNameToolTip;
        /// <summary>
        /// The general tooltip used by ShowToolTip. It is replaced on each display, and its balloon
        /// mode depends on whether it fits on the screen.
        /// </summary>
        private System.Windows.Forms.ToolTip toolTip;

        private bool clickedMouse;
        private bool _IsMouseOver;

        private bool _CanShowNameToolTip;

        private bool _CanRename;
        private HeaderType headerType;

        private System.Drawing.Brush color;
        private System.Drawing.Drawing2D.DashStyle dashStyle;
        private float lineWidth;

        /// <summary>
        /// Written only through the Cursor property, so that event subscriptions move with the
        /// instance.
        /// </summary>
        private Cursor _Cursor;
        private CursorDirection orientation;

        /// <summary>
        /// The pixel coordinate that the header layouts center on, along X for vertical cursors and
        /// along Y for horizontal ones.
        /// </summary>
        private int _CenterPoint;
        private bool _UseMinimalHeaderMode;

        private bool _ShowNameInHeader;

        private string _Separator;
        private string _AdditionalHeaderText;
        #endregion

    }
}
