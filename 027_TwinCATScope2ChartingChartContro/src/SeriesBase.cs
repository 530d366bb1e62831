/*
 * Abstract base for one chart series drawn with GDI+ on a ChartCanvasBase. It holds the pens,
 * brushes, colours, dash settings, marks, caps, fill and selection state, and turns each property
 * change into an event plus a repaint request to the parent canvas. Subclasses supply painting,
 * resizing, path reset and the add, insert and remove operations on values, and keep data-space
 * points in the shared points list alongside scaleMatrix, which maps them to pixels. Inverted
 * colours are derived by XOR-ing the RGB bits. Hit testing and rectangle intersection map pixel
 * positions back into data space through scaleMatrix and the shift/panning offset. Dispose
 * detaches the series from its parent and disposes its line, mark and inverted pens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using TwinCAT.Scope2.Charting.ChartingBase;

namespace TwinCAT.Scope2.Charting.ChartControlLib_GDI {
    #region SeriesBase

    /// <summary>
    /// Property setters act only when the value differs. They then call the matching On...Changed
    /// method, which raises the public event and in most cases calls Redraw.
    /// </summary>
    abstract class SeriesBase : ISeries, IDisposable {

        #region Attributes

        /// <summary>
        /// Canvas the series belongs to. Its size feeds XZeroPixel and YZeroPixel, its Invalidate
        /// is the repaint path, and Dispose unregisters the series from it.
        /// </summary>
        internal ChartCanvasBase Parent;

        /// <summary>
        /// Set to true by XShift and by mark and cap changes. Nothing in this class reads or clears
        /// it.
        /// </summary>
        internal bool needResetGraph;

        /// <summary>
        /// Data-space offset subtracted in TransformToCanvasPosition. The XShift, XPanning, YShift
        /// and YPanning setters recompute it as panning minus shift; e.g. xShift 10 and xPanning 3
        /// give transX -7.
        /// </summary>
        protected float transX, transY;

        protected Color HighlightColor = Color.Yellow;

        /// <summary>
        /// These are defaults only. This class stores the factors and raises events on change, but
        /// never reads them itself.
        /// </summary>
        private float _boldFactor = 14.5f;
        private float _mediumBoldFactor = 7.0f;

        private Pen pen;
        private Pen penInvers;
        private Pen capPen;
        private float lineWidth;
        private Color color;
        private bool antialias;
        private DashStyle dashStyle;
        private float[] dashpattern;
        /// <summary>
        /// xZero and yZero are positions in units of 1/10000 of the canvas. XZeroPixel and
        /// YZeroPixel turn them into pixels.
        /// </summary>
        private float xZero;
        private float yZero;
        private float xShift;
        private float yShift;
        private float xPanning;
        private float yPanning;
        private bool xInvert;
        private bool marks;
        private Color markColor;
        private bool startCap;
        private bool endCap;
        private float capSize;
        private Color capColor;

        /// <summary>
        /// The inverted mark pen and brush are rebuilt on every MarkColor change.
        /// </summary>
        private Pen markInvers;
        private Brush markInversBrush;

        private Pen markPen;

        private float markSize = 1f;

        private bool visible = true;
        private bool selectMode;
        /// <summary>
        /// SelectMode follows this range: it is true only while both Min and Max are non-negative.
        /// </summary>
        private Range<int> selectedRange = new Range<int>();

        /// <summary>
        /// FillBrush and fillBrushInvers are replaced, and the previous ones disposed, on each
        /// FillColor change.
        /// </summary>
        protected Brush FillBrush;
        private Color fillColor;
        private Brush fillBrushInvers;
        private GraphFillMode fillMode;

        /// <summary>
        /// Only Elements[0], [3], [4] and [5] (x scale, y scale, x offset, y offset) are read here.
        /// They map between pixels and the data-space coordinates held in points.
        /// </summary>
        protected Matrix scaleMatrix = new Matrix();
        /// <summary>
        /// Data-space points. The scans in HitPoint and Intersect lock the list's SyncRoot, so they
        /// serialize with any code locking the same object.
        /// </summary>
        protected List<PointF> points = new List<PointF>();

        private Interactions _interation;

        #endregion

        #region Konstruktor / Destruktor

        internal SeriesBase(ChartCanvasBase parent) {
            // Order matters. PenInvers must exist before Pen, because OnPenChanged writes into
            // penInvers. MarkPen and MarkInvers must exist before MarkColor and MarkSize, whose
            // handlers set their colour and width. Parent is assigned last, so the Redraw calls
            // these setters trigger do nothing yet.
            this.PenInvers=(Pen)Pens.Red.Clone();
            this.Pen=(Pen)Pens.Red.Clone();
            this.MarkPen=(Pen)Pens.Red.Clone();
            this.MarkInvers=(Pen)Pens.Red.Clone();
            this.MarkColor=Color.Red;
            this.FillColor=Color.AliceBlue;
            this.MarkSize=3;
            this.Parent=parent;
            // Resize is abstract, so the subclass override runs here, before the subclass
            // constructor body has run.
            this.Resize(parent.CanvasRect);
        }
        #endregion


        #region Interface Member

        /// <summary>
        /// Subclasses implement drawing, layout for a new canvas rectangle, and rebuilding of their
        /// graphics path. ResetGPath is called here from YPanning and from fill-mode changes.
        /// </summary>
        internal abstract void Paint(Graphics g);

        internal abstract void Resize(Rectangle rect);

        protected abstract void ResetGPath();

        /// <summary>
        /// The default does nothing, so overriding is optional.
        /// </summary>
        public virtual void RefreshLineStates(LinestateIndexPair[] lsts) {
        }

        /// <summary>
        /// All value operations are left to subclasses, which decide how points is filled and
        /// changed.
        /// </summary>
        public abstract void ClearValues(bool invalidate = true);
        public abstract void AddValue(float xItem, float yItem, LinestateIndexPair lst = null);
        public abstract void AddValues(PointF[] points, LinestateIndexPair[] lsts = null);
        public abstract void InsertValue(float xItem, float yItem, LinestateIndexPair lst = null);
        public abstract void InsertValues(PointF[] points, LinestateIndexPair[] lsts = null);
        public abstract void RemoveValues(int begin, int end);
        #endregion

        #region Hilfsmethoden

        /// <summary>
        /// Only asks the parent canvas to repaint. With no parent it does nothing.
        /// </summary>
        protected internal virtual void Redraw() {
            if (Parent!=null) {
                this.Parent.Invalidate();
            }
        }
        #endregion

        #region Eigenschaften

        /// <summary>
        /// Converts xZero from 1/10000 of the parent width to pixels and clamps the result to
        /// 0..Width; e.g. xZero 2500 on an 800-pixel canvas gives 200.
        /// </summary>
        internal virtual float XZeroPixel {
            get {
                float x  = this.xZero * Parent.Width/10000;
                if (x<0) x=0;
                else if (x>Parent.Width)x=Parent.Width;
                return x;
            }
        }

        /// <summary>
        /// Measures yZero upward from the bottom of CanvasRect: 0 gives the bottom edge and 10000
        /// the top. E.g. Top 10, Height 200 and yZero 2500 give 10 + 200*0.75 = 160. The result is
        /// clamped to 0..Parent.Height.
        /// </summary>
        internal virtual float YZeroPixel {
            get {
                float y = Parent.CanvasRect.Top + Parent.CanvasRect.Height*(10000f-yZero)/10000f;
                if (y < 0) y = 0;
                else if (y > Parent.Height) y = Parent.Height;
                
                return y;
            }
        }

        /// <summary>
        /// Stores the colour and invalidates the parent directly, so unlike Redraw it needs Parent
        /// to be set.
        /// </summary>
        public virtual void RefreshHighlightStyle(Color highlightColor, float boldFactor) {
            HighlightColor = highlightColor;
            this.Parent.Invalidate();
        }

        #region ISeries Members

        /// <summary>
        /// Null and the same instance are ignored. Any other pen replaces the current one and is
        /// then adjusted in place by OnPenChanged, so the caller's pen object itself gets flat caps
        /// and a bevel join.
        /// </summary>
        public Pen Pen {
            get {
                return pen;
            }
            set {
                if (pen!=value && value!=null) {
                    pen=value;
                    OnPenChanged();
                }
            }
        }

        public event System.EventHandler PenChanged;

        protected virtual void OnPenChanged() {
            // The field is written instead of LineWidth, so no new pen is built and the setters do
            // not call each other again.
            lineWidth=pen.Width;
            // Colour is taken over only from pens with a solid brush. For other brushes the
            // previous colour stays and is used for the inverted pen.
            if (pen.Brush is SolidBrush)
                color=pen.Color;
            // Subscribers run before the cap, join and inverted-pen settings below are applied.
            if(PenChanged!=null)
                PenChanged(this,System.EventArgs.Empty);

            pen.SetLineCap(LineCap.Flat,LineCap.Flat, DashCap.Flat);
            pen.LineJoin=LineJoin.Bevel;

            // XOR with 0x00FFFFFF flips the RGB bits and keeps alpha; e.g. opaque red FFFF0000
            // becomes FF00FFFF, which is cyan.
            PenInvers.Color=System.Drawing.Color.FromArgb(color.ToArgb()^0x00FFFFFF);
            penInvers.Width=pen.Width;
            penInvers.SetLineCap(LineCap.Flat, LineCap.Flat, DashCap.Flat);
            penInvers.LineJoin = LineJoin.Bevel;

            Redraw();
        }

        internal Pen PenInvers {
            get {
                return penInvers;
            }
            private set {
                penInvers=value;
            }
        }

        /// <summary>
        /// Any different reference is accepted here, null included.
        /// </summary>
        [Category("Design Properties"), Description("Pen to paint the ends of a line (Caps)")]
        public Pen CapPen {
            get {
                return capPen;
            }
            set {
                if (capPen!=value) {
                    capPen=value;
                    OnCapPenChanged();
                }
            }
        }

        public event System.EventHandler CapPenChanged;

        protected internal virtual void OnCapPenChanged() {
            if(CapPenChanged!=null)
                CapPenChanged(this,System.EventArgs.Empty);
            Redraw();
        }

        public float LineWidth {
            get {
                return lineWidth;
            }
            set {
                if (lineWidth!=value) {
                    lineWidth=value;
                    OnLineWidthChanged();
                }
            }
        }

        public event System.EventHandler LineWidthChanged;

        protected virtual void OnLineWidthChanged() {
            // Rebuilds the pen from the stored colour and the new width through the Pen setter, so
            // OnPenChanged runs first. The dash style is then copied onto the new pen, and the
            // pattern only for DashStyle.Custom.
            this.Pen=new Pen(color,lineWidth);
            this.Pen.DashStyle=dashStyle;
            if (dashStyle==DashStyle.Custom) {
                this.Pen.DashPattern=dashpattern;
            }
            if (LineWidthChanged!=null)
                LineWidthChanged(this,System.EventArgs.Empty);
            
            Redraw();
        }

        /// <summary>
        /// Changing either bold factor only raises its event and redraws.
        /// </summary>
        public float BoldFactor {
            get {
                return _boldFactor;
            }
            set {
                if (_boldFactor!=value) {
                    _boldFactor=value;
                    OnBoldFactorChanged();
                    
                }
            }
        }

        public event System.EventHandler BoldFactorChanged;

        protected internal virtual void OnBoldFactorChanged() {
            if (BoldFactorChanged!=null)
                BoldFactorChanged(this,System.EventArgs.Empty);
            Redraw();
        }

        public float MediumBoldFactor {
            get {
                return _mediumBoldFactor;
            }
            set {
                if (_mediumBoldFactor!=value) {
                    _mediumBoldFactor=value;
                    OnMediumBoldFactorChanged();
                    
                }
            }
        }

        public event System.EventHandler MediumBoldFactorChanged;

        protected internal virtual void OnMediumBoldFactorChanged() {
            if (MediumBoldFactorChanged!=null)
                MediumBoldFactorChanged(this,System.EventArgs.Empty);
            Redraw();
        }

        public Color Color {
            get {
                return color;
            }
            set {
                if (color!=value) {
                    color=value;
                    OnColorChanged();
                }
            }
        }

        public event System.EventHandler ColorChanged;

        protected virtual void OnColorChanged() {
            // Same rebuild as a width change, but with the new colour.
            this.Pen=new Pen(color,lineWidth);
            this.Pen.DashStyle=dashStyle;
            if (dashStyle==DashStyle.Custom) {
                this.Pen.DashPattern=dashpattern;
            }
            if (ColorChanged!=null)
                ColorChanged(this,System.EventArgs.Empty);
            Redraw();
        }

        /// <summary>
        /// Stored and announced only; nothing in this class reads it.
        /// </summary>
        public bool Antialias {
            get {
                return antialias;
            }
            set {
                if (antialias!=value) {
                    antialias=value;
                    OnAntialiasChanged();
                }
            }
        }

        public event System.EventHandler AntialiasChanged;

        protected virtual void OnAntialiasChanged() {
            if (AntialiasChanged!=null)
                AntialiasChanged(this,System.EventArgs.Empty);
            Redraw();
        }

        public DashStyle Dashstyle {
            get {
                return dashStyle;
            }
            set {
                if (dashStyle!=value) {
                    // Switching to Custom with no pattern first supplies the single-element
                    // pattern {1.0f}, so the pen always gets a pattern to apply.
                    if (value==DashStyle.Custom && dashpattern==null)
                        dashpattern=new float[] {1.0f};
                    dashStyle=value;
                    OnDashstyleChanged();
                }
            }
        }

        public event System.EventHandler DashstyleChanged;

        protected virtual void OnDashstyleChanged() {
            // Changes the current pen in place rather than building a new one.
            this.Pen.DashStyle=dashStyle;
            if (dashStyle==DashStyle.Custom) {
                this.Pen.DashPattern=dashpattern;
            }
            if (DashstyleChanged!=null)
                DashstyleChanged(this,System.EventArgs.Empty);
            Redraw();
        }

        public float[] Dashpattern {
            get {
                return dashpattern;
            }
            set {
                // Null becomes {1.0f}. The comparison below is by reference, so any new array
                // counts as a change, even with equal contents.
                if(value==null)
                    value=new float[] {1.0f};
                if (dashpattern!=value) {
                    dashpattern=value;
                    OnDashpatternChanged();
                }
            }
        }

        public event System.EventHandler DashpatternChanged;

        protected internal virtual void OnDashpatternChanged() {
            // The pattern is stored in every style but pushed to the pen only while the style is
            // Custom. OnDashstyleChanged applies it on a later switch.
            if (dashStyle==DashStyle.Custom) {
                this.Pen.DashPattern=dashpattern;
            }
            if (DashpatternChanged!=null)
                DashpatternChanged(this,System.EventArgs.Empty);
            Redraw();
        }

        /// <summary>
        /// XZero and YZero raise no event and do not redraw. A new value shows only on the next
        /// read of XZeroPixel or YZeroPixel.
        /// </summary>
        public float XZero {
            get {
                return xZero;
            }
            set {
                this.xZero=value;
            }
        }

        public float YZero {
            get {
                return yZero;
            }
            set {
                this.yZero=value;
            }
        }

        public float XShift {
            get {
                return xShift;
            }
            set {
                this.xShift=value;
                // transX is recomputed from both parts, so XShift and XPanning may be set in any
                // order.
                this.transX=-this.xShift+this.xPanning;
                needResetGraph = true;
            }
        }

        public float YShift {
            get {
                return yShift;
            }
            set {
                this.yShift=value;
                // Only transY is updated here: no path reset, no flag and no redraw.
                this.transY=-this.yShift + yPanning;
            }
        }

        internal float XPanning {
            get {
                return xPanning;
            }
            set {
                xPanning=value;
                this.transX=-this.xShift + xPanning;
            }
        }

        internal float YPanning {
            get {
                return yPanning;
            }
            set {
                yPanning=value;
                this.transY=-this.yShift + yPanning;
                // A vertical pan also rebuilds the subclass path at once.
                ResetGPath();
            }
        }

        public bool XInvert {
            get {
                return xInvert;
            }
            set {
                // Stored only; no event and no redraw.
                if (xInvert!=value) {
                    xInvert=value;
                }
            }
        }

        public bool Marks {
            get {
                return marks;
            }
            set {
                if (marks!=value) {
                    marks=value;
                    OnMarksChanged();
                }
            }
        }

        internal event System.EventHandler MarksChanged;

        protected virtual void OnMarksChanged() {
            if (MarksChanged!=null)
                MarksChanged(this,System.EventArgs.Empty);
            needResetGraph = true;
            // Calls Parent.Invalidate directly, so Parent must be set before Marks changes.
            Parent.Invalidate();
        }

        public float MarkSize {
            get {
                return markSize;
            }
            set {
                // Sizes below 1 are ignored and the previous size is kept.
                if (value<1) {
                    return;
                }
                if (markSize!=value) {
                    markSize=value;
                    OnMarkSizeChanged();
                }
            }
        }

        internal event System.EventHandler MarkSizeChanged;

        protected virtual void OnMarkSizeChanged() {
            // Both mark pens take the new width in place.
            markPen.Width=markSize;
            markInvers.Width=markSize;
            if (MarkSizeChanged!=null)
                MarkSizeChanged(this,System.EventArgs.Empty);
            Redraw();
        }

        public Color MarkColor {
            get {
                return markColor;
            }
            set {
                if (markColor!=value) {
                    markColor=value;
                    OnMarkColorChanged();
                }
            }
        }

        internal event System.EventHandler MarkColorChanged;

        protected virtual void OnMarkColorChanged() {
            // A solid colour, not a brush that nothing keeps: libgdiplus pens point at the brush given,
            // which is freed once the brush is collected.
            markPen.Color=markColor;

            // The inverted mark colour uses the same XOR as the line pen. The pen is built with
            // the line width rather than the mark size, and the brush copies the pen's colour.
            MarkInvers=new Pen(Color.FromArgb(markColor.ToArgb()^0x00FFFFFF),lineWidth);
            markInversBrush = new SolidBrush(markInvers.Color);
            
            if (MarkColorChanged!=null)
                MarkColorChanged(this,System.EventArgs.Empty);
            Redraw();
        }

        public bool StartCap {
            get {
                return startCap;
            }
            set {
                if (startCap!=value) {
                    startCap=value;
                    OnStartCapChanged();
                }
            }
        }

        public event System.EventHandler StartCapChanged;

        protected internal virtual void OnStartCapChanged() {
            needResetGraph = true; 
            if (StartCapChanged!=null)
                StartCapChanged(this,System.EventArgs.Empty);
            Redraw();
        }

        public bool EndCap {
            get {
                return endCap;
            }
            set {
                if (endCap!=value) {
                    endCap=value;
                    OnEndCapChanged();
                }
            }
        }

        public event System.EventHandler EndCapChanged;

        protected internal virtual void OnEndCapChanged() {
            needResetGraph = true;
            if (EndCapChanged!=null)
                EndCapChanged(this,System.EventArgs.Empty);
            Redraw();
        }

        public float CapSize {
            get {
                return capSize;
            }
            set {
                if (capSize!=value) {
                    capSize=value;
                    OnCapSizeChanged();
                }
            }
        }

        public event System.EventHandler CapSizeChanged;

        protected internal virtual void OnCapSizeChanged() {
            needResetGraph = true;
            if (CapSizeChanged!=null)
                CapSizeChanged(this,System.EventArgs.Empty);
            Redraw();
        }

        public Color CapColor {
            get {
                return capColor;
            }
            set {
                if (capColor!=value) {
                    capColor=value;
                    OnCapColorChanged();
                }
            }
        }

        public event System.EventHandler CapColorChanged;

        protected internal virtual void OnCapColorChanged() {
            // Going through CapPen means CapPenChanged fires and redraws before CapColorChanged
            // fires.
            this.CapPen=new Pen(capColor);
            if (CapColorChanged!=null)
                CapColorChanged(this,System.EventArgs.Empty);
            Redraw();
        }

        /// <summary>
        /// Replaced only by OnMarkColorChanged and the constructor.
        /// </summary>
        internal Pen MarkInvers {
            get {
                return markInvers;
            }
            private set {
                markInvers=value;
            }
        }

        public Brush MarkInversBrush {
            get {
                return markInversBrush;
            }
            private set {              
                markInversBrush = value;
            }
        }

        internal Pen MarkPen {
            get {
                return markPen;
            }
            set {
                if (markPen!=value) {
                    markPen=value;
                    OnMarkPenChanged();
                }
            }
        }

        internal event System.EventHandler MarkPenChanged;

        protected virtual void OnMarkPenChanged() {
            if(MarkPenChanged!=null)
                MarkPenChanged(this,System.EventArgs.Empty);
            Redraw();
        }

        /// <summary>
        /// Hidden series also answer -1 from HitPoint and false from Intersect.
        /// </summary>
        public bool Visible {
            get {
                return visible;
            }
            set {
                if (visible!=value) {
                    visible=value;
                    OnVisibleChanged();
                }
            }
        }

        [Browsable(false)]
        public event System.EventHandler VisibleChanged;

        protected internal virtual void OnVisibleChanged() {
            if (VisibleChanged!=null)
                VisibleChanged(this,System.EventArgs.Empty);
            Redraw();
        }

        
        /// <summary>
        /// Set only from OnSelectedRangeChanged in this class. Its handler raises the event but
        /// does not redraw.
        /// </summary>
        internal bool SelectMode {
            get {
                return selectMode;
            }
            set {
                if (selectMode!=value) {
                    selectMode=value;
                    OnSelectModeChanged();
                }
            }
        }

        public event System.EventHandler SelectModeChanged;

        protected internal virtual void OnSelectModeChanged() {
            if (SelectModeChanged!=null)
                SelectModeChanged(this,System.EventArgs.Empty);
        }

        public Range<int> SelectedRange {
            get {
                return selectedRange;
                
            }
            set {
                if (selectedRange!=value) {
                    selectedRange=value;
                    OnSelectedRangeChanged();
                }
            }
        }

        public event System.EventHandler SelectedRangeChanged;

        protected internal virtual void OnSelectedRangeChanged() {
            // E.g. Min 3 and Max 8 turn SelectMode on, while Min -1 turns it off.
            // SelectModeChanged fires before SelectedRangeChanged.
            SelectMode = (selectedRange.Min >= 0 && selectedRange.Max >= 0);

            if (SelectedRangeChanged!=null)
                SelectedRangeChanged(this,System.EventArgs.Empty);
            Redraw();
        }

        public Color FillColor {
            get {
                return fillColor;
            }
            set {
                if (fillColor!=value) {
                    fillColor=value;
                    OnFillColorChanged();
                }
            }
        }

        public event System.EventHandler FillColorChanged;

        protected internal virtual void OnFillColorChanged() {
            // The previous brushes are disposed before new ones are made, so a brush read from
            // FillBrush earlier must not be used after a colour change.
            if (FillBrush!=null)
                FillBrush.Dispose();
            FillBrush=new SolidBrush(fillColor);
            if (FillBrushInvers!=null)
                FillBrushInvers.Dispose();
            FillBrushInvers = new SolidBrush(Color.FromArgb(fillColor.ToArgb()^0x00FFFFFF));
            
            if (FillColorChanged!=null)
                FillColorChanged(this,System.EventArgs.Empty);
            Redraw();
        }

        internal Brush FillBrushInvers {
            get {
                return fillBrushInvers;
            }
            private set {              
                fillBrushInvers=value;
            }
        }

        public GraphFillMode LineFillMode {
            get {
                return fillMode;
            }
            set {
                if (fillMode!=value) {
                    fillMode=value;
                    OnFillModeChanged();
                }
            }
        }

        public event System.EventHandler FillModeChanged;

        protected internal virtual void OnFillModeChanged() {
            if (FillModeChanged!=null)
                FillModeChanged(this,System.EventArgs.Empty);
            Redraw();
            // The path reset comes after the repaint request.
            ResetGPath();
        }

        public Interactions Interaction {
            get {
                return _interation;
            }
            set {
                if(_interation!=value) {
                    _interation = value;
                    OnInteractionChanged();
                }
            }
        }

        /// <summary>
        /// Raises no event; only redraws.
        /// </summary>
        protected virtual void OnInteractionChanged() {
            Redraw();
        }

        #endregion


        /// <summary>
        /// Returns the index of the nearest point within 5 pixels of point. It returns -1 when the
        /// series is hidden, empty or has no close point. With snapIn set, point is moved onto the
        /// hit.
        /// </summary>
        public virtual int HitPoint(ref Point point, bool snapIn) {
            int hit = -1;
            if (!Visible)
                return hit;
            int hitSize = 5;
            if (points.Count > 0) {
                lock (((ICollection)this.points).SyncRoot) {
                    using (Pen hitPen = new Pen(Color.Red, hitSize)) {
                        // The strict comparisons below need p1 to be the lower corner on both
                        // axes. Pairing -hitSize in X with +hitSize in Y gives that when the y
                        // scale in scaleMatrix is negative, i.e. pixel y grows downward while data
                        // y grows upward.
                        PointF p1 = this.TransformToCanvasPosition(point.X - hitSize, point.Y + hitSize);
                        PointF p2 = this.TransformToCanvasPosition(point.X + hitSize, point.Y - hitSize);
                        PointF mouse = this.TransformToCanvasPosition(point.X, point.Y);
                        float dist1 = 0;

                        for (int i = 0; i < points.Count; i++)
                            if (points[i].X > p1.X && points[i].Y > p1.Y
                            && points[i].X < p2.X && points[i].Y < p2.Y) {
                                // Manhattan distance in data units; e.g. mouse (2,3) and point
                                // (4,1) give 2 + 2 = 4.
                                float dist = Math.Abs(mouse.Y - points[i].Y) + Math.Abs(mouse.X - points[i].X);
                                // dist1 == 0 means no candidate yet. An exact match cannot be
                                // beaten, so the loop stops there.
                                if (dist1 == 0 || dist < dist1) {
                                    dist1 = dist;
                                    hit = i;
                                    if(dist == 0)
                                        break;
                                }
                            }

                        // Snapping runs inside the lock because it reads points[hit].
                        _HitPoint_SnapIn(ref point, snapIn, hit, mouse);
                    }
                }
            }
            return hit;
        }

        protected void _HitPoint_SnapIn(ref Point point, bool snapIn, int hit, PointF pin, double diffOffset = 0)
        {
            // Both sides of & are evaluated. The test passes only when snapping is requested and a
            // point was hit.
            if (snapIn & hit >= 0)
            {
                // Multiplying by the scale elements turns the data-space gap back into pixels;
                // e.g. a gap of 0.5 with x scale 20 moves point 10 pixels. diffOffset is added on
                // both axes, and the int cast then truncates toward zero.
                float diffX = (points[hit].X - pin.X) * this.scaleMatrix.Elements[0];
                float diffY = (points[hit].Y - pin.Y) * this.scaleMatrix.Elements[3];
                point.X += (int)(diffX + diffOffset);
                point.Y += (int)(diffY + diffOffset);
            }
        }

        /// <summary>
        /// Returns true as soon as one point lies inside the rectangle, edges included. Hidden or
        /// empty series give false.
        /// </summary>
        public virtual bool Intersect(Rectangle intersectRectangle) {
            if (Visible) {
                if(points.Count>0) {
                    lock(((ICollection)this.points).SyncRoot) {
                        PointF p1 = TransformToCanvasPosition(intersectRectangle.X, intersectRectangle.Y);
                        // The second corner subtracts Height in Y, the same orientation as the hit
                        // box in HitPoint, so p1 is the lower bound when the y scale is negative.
                        PointF p2 = TransformToCanvasPosition(intersectRectangle.X + intersectRectangle.Width, intersectRectangle.Y - intersectRectangle.Height);

                        for(int i = 0; i < points.Count; i++)
                            if(points[i].X >= p1.X && points[i].Y >= p1.Y
                                && points[i].X <= p2.X && points[i].Y <= p2.Y)
                                return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Undoes the scale and offset held in scaleMatrix, then removes the shift/panning offset;
        /// the rotation and shear elements are not used. E.g. x offset 50, x scale 2 and xPos 150
        /// give 50, and with transX -7 the result is 57.
        /// </summary>
        protected PointF TransformToCanvasPosition(int xPos, int yPos) {
            return new PointF((xPos - this.scaleMatrix.Elements[4]) / this.scaleMatrix.Elements[0] - this.transX
                , (yPos - this.scaleMatrix.Elements[5]) / this.scaleMatrix.Elements[3] - this.transY);
        }

        /// <summary>
        /// Reflects the flag set by Dispose(bool).
        /// </summary>
        public bool Disposed {
            get {
                return disposed;
            }
        }

        /// <summary>
        /// With disposing true it detaches from Parent and disposes the line pen, mark pen and both
        /// inverted pens. From the finalizer nothing is touched. The flag is set in both cases, so
        /// later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if(!this.disposed) {
                // If disposing equals true, dispose all managed 
                // and unmanaged resources.
                if(disposing) {
                    // Release the parent Reference
                    if(Parent!=null)
                        Parent.RemoveSeries(this);

                    if(pen!=null)
                        pen.Dispose();
                    if(markPen!=null)
                        markPen.Dispose();
                    if(penInvers!=null)
                        penInvers.Dispose();
                    if(markInvers!=null)
                        markInvers.Dispose();
                    
                }
            }
            disposed=true;
        }

        protected bool disposed;

        /// <summary>
        /// Runs only if Dispose() was never called, since Dispose suppresses finalization.
        /// </summary>
        ~SeriesBase() {
            Dispose(false);
        }

        #region IDisposable Members

        /// <summary>
        /// Public entry point: releases resources through Dispose(true) and then takes the object
        /// off the finalization queue.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            // Take yourself off the Finalization queue 
            // to prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }
        #endregion

        #endregion
    }
    #endregion
}
