/*
 * Defines the base for a tree of chart elements hosted in a ChartControl, each holding a location,
 * a size clamped by optional minimum and maximum sizes, and a margin from which its client
 * rectangle is derived. Children live in a ChartElementCollection whose added, removed and cleared
 * events are wired in the constructor to set each child's Parent and to invalidate layout. Setting
 * Location or Size marks the layout dirty, recomputes the client rectangle and runs the Resizing,
 * Resize, Resized sequence, which lays out the children and asks the control to redraw the
 * element's bounds. Painting, layout, tooltips and mouse or drag events recurse through the
 * children. For mouse and drag input, children are tried before the element itself. A moveTarget
 * chain set by mouse down and move routes the next mouse up to the element that handled them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    public abstract class ChartElement : IDisposable
    {
        /// <summary>
        /// Shared by every instance of every subclass, so each new element gets the next number and
        /// ElementId is unique among elements created in the process.
        /// </summary>
        static uint elementCount;
        /// <summary>
        /// Fixed at construction from elementCount; it feeds ElementId and the default Name.
        /// </summary>
        protected uint elementNumber;
        ChartElement parent;
        /// <summary>
        /// May stay null when only a parent is known; the ParentControl getter then copies it from
        /// the parent on first read.
        /// </summary>
        ChartControl parentControl;
        Point location;
        Size size;
        Size minSize;
        Size maxSize;
        Size preferredSize;
        protected Padding margin;
        /// <summary>
        /// Set to null by Dispose(true), so code that walks the children after disposal meets a
        /// null collection.
        /// </summary>
        ChartElementCollection<ChartElement> subElements;

        internal ChartElement()
            : base()
        {
            // Incrementing before the copy makes the first element number 1, not 0.
            elementCount++;
            elementNumber = elementCount;
            parentControl = null;
            parent = null;
            autoRefresh = true;
            enabled = true;
            visible = true;
            // With 3 on every side, InternalResize makes the client rectangle 6 pixels narrower
            // and 6 pixels shorter than Size.
            margin = new Padding(3);
            // An empty Size (0, 0) means no upper bound; minSize keeps its default Size.Empty,
            // meaning no lower bound.
            maxSize = Size.Empty;
            name = string.Format("ChartElement ({0})", elementNumber);
            subElements = new ChartElementCollection<ChartElement>();
            // These handlers are what attach and detach children: adding sets the child's Parent
            // to this element, and removing sets it to null.
            subElements.CollectionCleared += new EventHandler<ChartCollectionEventArgs>(subElements_CollectionCleared);
            subElements.ElementAdded += new EventHandler<ChartCollectionEventArgs>(subElements_ElementAdded);
            subElements.ElementRemoved += new EventHandler<ChartCollectionEventArgs>(subElements_ElemnentRemoved);
        }
        /// <summary>
        /// Assigns the parent field directly, so OnParentChanged and ParentChanged do not fire, and
        /// this element is not added to the parent's SubElements.
        /// </summary>
        internal ChartElement(ChartElement parent)
            : this()
        {
            this.parent = parent;
            this.parentControl = parent.ParentControl;
        }
        /// <summary>
        /// Used for a root element that sits directly on a control and has no parent element.
        /// </summary>
        internal ChartElement(ChartControl parentControl)
            : this()
        {
            this.parentControl = parentControl;
        }
        #region IDisposable

        /// <summary>
        /// True only while the public Dispose() is running; Resize and OnSubelementsCleared check
        /// it to skip layout and redraw work during teardown.
        /// </summary>
        bool _disposing;
        public bool Disposing
        {
            get
            {
                return _disposing;
            }
        }
        protected bool disposed = false;
        public bool Disposed
        {
            get
            {
                return disposed;
            }
        }
        /// <summary>
        /// Disposes each child, which recursively tears down its subtree, then empties and drops
        /// the collection. Any cleared handler raised by this Clear runs while _disposing is true
        /// and so skips InvalidateLayout. The disposed flag is set even on the finalizer path,
        /// where children are left alone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.disposed)
            {
                // If disposing equals true, dispose all managed resources.
                if (disposing)
                {
                    if (subElements != null)
                    {
                        foreach (ChartElement element in subElements)
                        {
                            element.Dispose();
                        }
                        subElements.Clear();
                        subElements = null;
                    }
                }
            }
            // Note disposing has been done.
            disposed = true;
        }
        // Use C# destructor syntax for finalization code.
        // This destructor will run only if the Dispose method 
        // does not get called.
        ~ChartElement()
        {
            // Only marks the element disposed; children and the collection are not touched from
            // the finalizer.
            Dispose(false);
        }
        public void Dispose()
        {
            // Set before and cleared after Dispose(true), so the flag covers the whole recursive
            // teardown of the subtree.
            _disposing = true;
            Dispose(true);
            GC.SuppressFinalize(this);
            _disposing = false;
        }

        #endregion
        /// <summary>
        /// Unique identifier for this ChartElement.
        /// </summary>
        public uint ElementId
        {
            get
            {
                return elementNumber;
            }
        }
        internal ChartElement Parent
        {
            get
            {
                return parent;
            }
            set
            {
                // OnBeforeParentChanged runs only when an old parent exists, i.e. when an element
                // is moved or detached rather than attached for the first time.
                if (parent != value)
                {
                    if (parent != null)
                        OnBeforeParentChanged();
                    parent = value;
                    OnParentChanged();
                }
            }
        }
        internal ChartControl ParentControl
        {
            get
            {
                // Caches the parent's control into the field without calling
                // OnParentControlChanged, so ParentControlChanged is not raised for this lazy
                // pickup.
                if (parentControl == null && parent != null && parent.ParentControl != null)
                {
                    parentControl = parent.ParentControl;
                }
                return parentControl;
            }
            set
            {
                if (value != parentControl)
                {
                    parentControl = value;
                    OnParentControlChanged();
                }
            }
        }
        /// <summary>
        /// Gets or sets the location of the upper left corner of the element relative to the upper left corner of its container. 
        /// </summary>
        public Point Location
        {
            get
            {
                return location;
            }
            set
            {
                // Nothing happens when the value is unchanged; a changed value triggers the full
                // recompute and resize in OnLocationChanged.
                if (location != value)
                {
                    location = value;
                    OnLocationChanged();
                }
            }
        }
        /// <summary>
        /// Gets or sets the size of the element.
        /// </summary>
        [Category("Charting")]
        public Size Size
        {
            get
            {
                return size;
            }
            set
            {
                // Clamping applies only while the element is visible; a hidden element stores the
                // size as given. Example: MinSize (50, 20), setting (30, 40) gives (50, 40). A
                // MaxSize such as (200, 0) is not empty, so heights above 0 are cut to 0.
                if (visible)
                {
                    if (!minSize.IsEmpty)
                    {
                        if (value.Height < minSize.Height)
                            value.Height = minSize.Height;
                        if (value.Width < minSize.Width)
                            value.Width = minSize.Width;
                    }
                    if (!maxSize.IsEmpty)
                    {
                        if (value.Height > maxSize.Height)
                            value.Height = maxSize.Height;
                        if (value.Width > maxSize.Width)
                            value.Width = maxSize.Width;
                    }
                }
                if (size != value)
                {
                    size = value;
                    OnSizeChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the minimum height and width of the element.
        /// </summary>
        [Category("Charting")]
        public Size MinSize
        {
            get
            {
                return minSize;
            }
            set
            {
                // Keeps MinSize within MaxSize. Example: MaxSize (100, 100), setting (120, 50)
                // stores (100, 50), after which OnMinSizeChanged may grow the current Size.
                if (!maxSize.IsEmpty)
                {
                    if (value.Height > maxSize.Height)
                        value.Height = maxSize.Height;
                    if (value.Width > maxSize.Width)
                        value.Width = maxSize.Width;
                }
                if (minSize != value)
                {
                    minSize = value;
                    OnMinSizeChanged();
                }
            }
        }
        /// <summary>
        /// Gets or sets the maximum height and width of the element.
        /// </summary>
        [Category("Charting")]
        public Size MaxSize
        {
            get
            {
                return maxSize;
            }
            set
            {
                // Keeps MaxSize at or above MinSize. Example: MinSize (50, 20), setting (40, 100)
                // stores (50, 100).
                if (!minSize.IsEmpty)
                {
                    if (value.Height < minSize.Height)
                        value.Height = minSize.Height;
                    if (value.Width < minSize.Width)
                        value.Width = minSize.Width;
                }
                if (maxSize != value)
                {
                    maxSize = value;
                    OnMaxSizeChanged();
                }
            }
        }
        /// <summary>
        /// Gets or sets the preferred height and width of the element.
        /// </summary>
        [Category("Charting")]
        public Size PreferredSize
        {
            get
            {
                return preferredSize;
            }
            set
            {
                // Stored without clamping against MinSize or MaxSize; only PreferredSizeChanged is
                // raised.
                if(preferredSize!=value)
                {
                    preferredSize = value;
                    OnPreferredSizeChanged();
                }
            }
        }

        public event EventHandler PreferredSizeChanged;

        /// <summary>
        /// Gets or sets the space between controls.
        /// </summary>
        [Category("Charting")]
        public Padding Margin
        {
            get
            {
                return margin;
            }
            set
            {
                // A changed margin only invalidates layout; ClientRectangle is recomputed at the
                // next InternalResize, not here.
                if (margin != value)
                {
                    margin = value;
                    OnMarginChanged();
                }
            }
        }
        /// <summary>
        /// Backing field of ClientRectangle.
        /// </summary>
        private Rectangle clientRectangle = Rectangle.Empty;
        /// <summary>
        /// The boundary rectangle which is used to clip this element and to handle mouse events.
        /// </summary>
        [Category("Charting")]
        public Rectangle ClientRectangle
        {
            get
            {
                return clientRectangle;
            }
            private set
            {
                // ClientRectangleChanged fires only when the computed rectangle actually differs.
                if (clientRectangle != value)
                {
                    clientRectangle = value;
                    OnClientRectangleChanged();
                }
            }
        }
        private Rectangle invalidateRect = Rectangle.Empty;

        private bool autoRefresh;
        [Category("Charting")]
        /// <summary>
        /// Gets or sets wether a chart element automaticly updates itself. 
        /// </summary>
        internal bool AutoRefresh
        {
            get
            {
                return autoRefresh;
            }
            set
            {
                // AutoRefreshChanged fires only on a real change, but the value below is pushed
                // into every child on each set, so the whole subtree ends up with the same value.
                if (autoRefresh != value)
                {
                    autoRefresh = value;
                    OnAutoRefreshChanged();
                }
                //change for all sublements
                foreach (ChartElement elem in subElements)
                {
                    elem.AutoRefresh = value;
                }
            }
        }
        internal ChartElementCollection<ChartElement> SubElements
        {
            get
            {
                return subElements;
            }
        }

        public IReadOnlyCollection<ChartElement> ChildElements
        {
            get
            {
                // Returns a copy taken now, so later additions or removals do not show up in the
                // returned collection.
                return new List<ChartElement>(subElements).AsReadOnly();
            }
        }

        string name;
        /// <summary>
        /// Gets or sets the name of the element.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // A changed name also changes ToString, which returns the name unless it is null
                // or empty.
                if (name != value)
                {
                    name = value;
                    OnNameChanged();
                }
            }
        }

        public event EventHandler NameChanged;

        protected internal virtual void OnNameChanged()
        {
            if (NameChanged != null)
                NameChanged(this, EventArgs.Empty);
        }

        bool visible;
        [Category("Charting")]
        /// <summary>
        ///	Gets or sets a value indicating whether the element and its children are displayed.
        /// </summary>
        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                if (visible != value)
                {
                    visible = value;
                    OnVisibleChanged();
                }
            }
        }

        bool enabled;
        [Category("Charting")]
        /// <summary>
        /// Gets or sets a value indicating whether the element can respond to user interaction.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    OnEnabledChanged();
                }
            }
        }
        /// <summary>
        /// Dirty flag set by location and size changes, SetRegion and InvalidateLayout, and cleared
        /// by SetLayout.
        /// </summary>
        bool layoutChanged = false;
        [Category("Charting")]
        /// <summary>
        /// Gets or sets a value indicating whether the element layout needs redetermination.
        /// </summary>
        internal bool LayoutChanged
        {
            get
            {
                return layoutChanged;
            }
            set
            {
                // The setter only stores the value and raises no event; InvalidateLayout is the
                // path that also informs the control.
                if (layoutChanged != value)
                {
                    layoutChanged = value;
                }
            }
        }

        object _tag;
        /// <summary>
        /// Gets or sets an object representing user data.
        /// </summary>
        public object Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                _tag = value;
            }
        }
        internal bool LayoutInvalidated
        {
            get
            {
                // Reads the field rather than the ParentControl property, so it is false for an
                // element whose control has not yet been copied from its parent.
                return parentControl != null && parentControl.LayoutInvalidated;
            }
        }
        /// <summary>
        /// Child, or this element itself, that handled the last mouse down or move; RaiseMouseUp
        /// follows and then clears it.
        /// </summary>
        ChartElement moveTarget = null;


        #region Events
        public event EventHandler ParentChanged;
        public event EventHandler ParentControlChanged;
        public event EventHandler ClientRectangleChanged;
        public event EventHandler AutoRefreshChanged;

        public event EventHandler<ChartElementEventArgs> SubElementRemoved;
        public event EventHandler<ChartElementEventArgs> SubelementAdded;
        public event EventHandler SubElementsCleared;

        public event EventHandler<PaintEventArgs> Painting;
        public event EventHandler<PaintEventArgs> Painted;
        public event EventHandler Resizing;
        public event EventHandler Resized;
        public event EventHandler VisibleChangedEvent;
        public event EventHandler EnabledChanged;

        public event EventHandler MinSizeChanged;
        public event EventHandler LocationChanged;
        public event EventHandler SizeChanged;
        public event EventHandler MaxSizeChanged;
        public event EventHandler MarginChanged;

        public event EventHandler<HandledMouseEventArgs> MouseClick;
        public event EventHandler<HandledMouseEventArgs> MouseDown;
        public event EventHandler<HandledMouseEventArgs> MouseUp;
        public event EventHandler<HandledMouseEventArgs> MouseMove;
        public event EventHandler<HandledDragDropEventArgs> DragOver;
        public event EventHandler<HandledDragDropEventArgs> DragDrop;
        #endregion

        #region Invalidation

        #region On...()
        #region Properties
        protected virtual void OnBeforeParentChanged()
        {

        }
        protected virtual void OnParentChanged()
        {
            // Handlers run before ParentControl is updated below, so a cached control from the old
            // parent is still visible to them.
            if (ParentChanged != null)
                ParentChanged(this, EventArgs.Empty);

            // Detaching (parent null) sets ParentControl to null; attaching takes the new parent's
            // control, raising ParentControlChanged if it differs.
            this.ParentControl = (parent == null) ? null : parent.ParentControl;
        }
        protected virtual void OnParentControlChanged()
        {
            if (ParentControlChanged != null)
                ParentControlChanged(this, EventArgs.Empty);
        }

        protected virtual void OnClientRectangleChanged()
        {
            if (ClientRectangleChanged != null)
                ClientRectangleChanged(this, EventArgs.Empty);
        }
        protected virtual void OnAutoRefreshChanged()
        {
            if (AutoRefreshChanged != null)
                AutoRefreshChanged(this, EventArgs.Empty);
        }
        #endregion
        #region Elements

        protected virtual void OnSubelementRemoved(ChartCollectionEventArgs e)
        {
            // Setting Parent to null also clears the child's ParentControl through the child's
            // OnParentChanged.
            if (e.Item != null)
                e.Item.Parent = null;
            InvalidateLayout();
            if (SubElementRemoved != null)
                SubElementRemoved(this, new ChartElementEventArgs(e.Item));
        }
        protected virtual void OnSubelementAdded(ChartElement chartElement)
        {
            // Attaching hands the child this element's ParentControl before the layout is
            // invalidated.
            chartElement.Parent = this;
            InvalidateLayout();
            if (SubelementAdded != null)
                SubelementAdded(this, new ChartElementEventArgs(chartElement));
        }
        protected virtual void OnSubelementsCleared(ChartElement[] elementRange)
        {
            // During Dispose the tree is being torn down, so no layout invalidation is sent to the
            // control.
            if (!_disposing)
                InvalidateLayout();
            if (SubElementsCleared != null)
                SubElementsCleared(this, EventArgs.Empty);
        }
        private void subElements_ElemnentRemoved(object sender, ChartCollectionEventArgs e)
        {
            OnSubelementRemoved(e);
        }

        private void subElements_ElementAdded(object sender, ChartCollectionEventArgs e)
        {
            OnSubelementAdded(e.Item);
        }

        private void subElements_CollectionCleared(object sender, ChartCollectionEventArgs e)
        {
            OnSubelementsCleared(e.ItemRange);
        }
        #endregion

        #region Drawing
        protected virtual void OnPainting(PaintEventArgs e)
        {
            if (Painting != null)
                Painting(this, e);
        }
        protected virtual void OnPaint(PaintEventArgs e)
        {

        }
        protected virtual void OnPainted(PaintEventArgs e)
        {
            // Painted handlers run before the children paint, so children are drawn over anything
            // drawn by this element and its handlers.
            if (Painted != null)
                Painted(this, e);
            foreach (ChartElement element in subElements)
            {
                element.Paint(e);
            }
        }
        /// <summary>
        /// Prepares the element for resizing.
        /// </summary>
        protected virtual void OnResizing()
        {
            if (Resizing != null)
                Resizing(this, EventArgs.Empty);
        }
        /// <summary>
        /// Updates the layout.
        /// </summary>
        protected virtual void OnResize()
        {
            // The base resize step just lays out the subtree; subclasses override it to arrange
            // their content.
            SetLayout();
        }
        /// <summary>
        /// Finishs the resizing process.
        /// </summary>
        protected virtual void OnResized()
        {
            if (Resized != null)
                Resized(this, EventArgs.Empty);
        }

        protected virtual void OnVisibleChanged()
        {
            // Hiding an element also changes Size clamping, which is skipped while Visible is
            // false.
            InvalidateLayout();
            if (VisibleChangedEvent != null)
                VisibleChangedEvent(this, EventArgs.Empty);
        }
        protected virtual void OnEnabledChanged()
        {
            InvalidateLayout();
            if (EnabledChanged != null)
                EnabledChanged(this, EventArgs.Empty);
        }
        #endregion

        #region Size
        protected virtual void OnMinSizeChanged()
        {
            if (MinSizeChanged != null)
                MinSizeChanged(this, EventArgs.Empty);
            // If either dimension is too small, the whole size is replaced by minSize. Example:
            // size (200, 10), minSize (50, 20) becomes (50, 20). The field is written directly, so
            // OnSizeChanged does not run and ClientRectangle is not recomputed here.
            if (!minSize.IsEmpty && (size.Height < minSize.Height | size.Width < minSize.Width))
            {
                size = minSize;
                InvalidateLayout();
            }
        }

        protected virtual void OnLocationChanged()
        {
            // Order matters: the client rectangle must be recomputed before Resize lays out
            // children and refreshes, and the event is raised last, once layout is done.
            layoutChanged = true;
            InternalResize();
            Resize();
            if (LocationChanged != null)
                LocationChanged(this, EventArgs.Empty);
        }
        protected virtual void OnSizeChanged()
        {
            layoutChanged = true;
            InternalResize();
            Resize();
            if (SizeChanged != null)
                SizeChanged(this, EventArgs.Empty);
        }

        protected virtual void OnMaxSizeChanged()
        {
            if (MaxSizeChanged != null)
                MaxSizeChanged(this, EventArgs.Empty);
            // Like OnMinSizeChanged, the whole size is replaced. Example: size (300, 50), maxSize
            // (200, 100) becomes (200, 100), again without recomputing ClientRectangle.
            if (!maxSize.IsEmpty)
            {
                if (size.Height > maxSize.Height || size.Width > maxSize.Width)
                {
                    size = maxSize;
                    InvalidateLayout();
                }
            }
        }

        protected virtual void OnMarginChanged()
        {
            InvalidateLayout();
            if (MarginChanged != null)
                MarginChanged(this, EventArgs.Empty);
        }

        #endregion
        #endregion

        protected internal virtual void OnPreferredSizeChanged()
        {
            if(this.PreferredSizeChanged!=null)
                this.PreferredSizeChanged(this,EventArgs.Empty);
        }

        /// <summary>
        /// Prepare bottom up layout determination (for example determination form data alignment elements).
        /// </summary>
        internal virtual void SetPreferredSize()
        {
            // Base behaviour only recurses into the children, so overrides compute their own
            // preferred size from children already visited; a disposed element returns at once.
            if (subElements==null) return;
            foreach (ChartElement elem in subElements)
            {
                elem.SetPreferredSize();
            }
        }
        internal virtual void SetLayout()
        {
            // Cleared before recursing, so InvalidateLayout calls made while children lay out will
            // set it again and notify the control.
            layoutChanged = false;
            foreach (ChartElement elem in subElements)
                elem.SetLayout();
        }
        public virtual TooltipInformation GetToolTipText(Point location)
        {
            // Children are asked in collection order and the first non-null answer wins; the
            // element itself offers no text in the base class.
            foreach (ChartElement elem in this.SubElements)
            {
                TooltipInformation toolTip = elem.GetToolTipText(location);
                if (toolTip != null)
                    return toolTip;
            }

            return null;
        }
        #endregion

        /// <summary>
        /// Sets internal location, size and client rectangle. Uses location, size and margin.
        /// </summary>
        private void InternalResize()
        {
            // Example: location (10, 20), size (100, 50), margin 3 on each side gives the
            // rectangle (13, 23, 94, 44). A size smaller than the margins gives a negative width
            // or height.
            int X = location.X + Margin.Left;
            int Y = location.Y + Margin.Top;
            int width = size.Width - margin.Left - margin.Right;
            int height = size.Height - margin.Top - margin.Bottom;
            ClientRectangle = new Rectangle(X, Y, width, height);
        }
        /// <summary>
        /// Draws the element onto the specified object. Calls on paint<see cref="OnPainting"/>, on paint <see cref="OnPaint"/> and on painted <see cref="OnPainted"/>
        /// </summary>
        /// <param name="e">Contains information about the paint event.</param>
        public virtual void Paint(PaintEventArgs e)
        {
            // A disabled or hidden element skips painting entirely, including its children,
            // because children are painted from OnPainted.
            if (enabled && visible)
            {
                OnPainting(e);
                // Only the element's own drawing is clipped; Painting and Painted always run, and
                // each child applies its own clip test.
                if ((e.ClipRectangle.IsEmpty || e.ClipRectangle.IntersectsWith(clientRectangle)))
                    OnPaint(e);
                OnPainted(e);
            }
        }
        /// <summary>
        /// Finalizes the resizing of the element.
        /// </summary>
        /// <seealso cref="OnResized"/>
        internal void Resize()
        {
            // Skipped while Dispose() is running so teardown does not trigger layout or redraws.
            if (this.Disposing) return;

            // A disabled element skips the resize steps but still asks the control to redraw its
            // old area.
            if (enabled)
            {
                OnResizing();
                OnResize();
                OnResized();
            }
            // Refreshes the outer bounds including the margin, not just the client rectangle.
            Refresh(new Rectangle(location, size));
        }
        /// <summary>
        /// Changes the position of the element. Mainly used by layout managers.
        /// </summary>
        /// <param name="pos">The new location.</param>
        /// <param name="size">The new size.</param>
        protected internal virtual void SetRegion(Point pos, Size size)
        {
            // Size may be clamped by MinSize and MaxSize. Each setter recomputes and resizes only
            // on a real change, so the explicit calls below make sure this happens even when pos
            // and size equal the current values.
            Location = pos;
            Size = size;
            LayoutChanged = true;
            InternalResize();
            Resize();
        }

        internal void Refresh()
        {
            // Invalidates the whole control, unlike the overload below that refreshes only a
            // rectangle; both do nothing without a control.
            if (ParentControl != null)
                ParentControl.Invalidate();
        }

        internal void Refresh(Rectangle rect)
        {
            if (ParentControl != null)
                ParentControl.Refresh(rect);
        }

        public override string ToString()
        {
            // Falls back to the type name only for a null or empty name, since the constructor
            // always sets a default.
            if (string.IsNullOrEmpty(name))
                return base.ToString();
            else
                return name;
        }

        internal virtual ChartElement FindClickedElement(MouseEventArgs e)
        {
            // Depth first with children before the parent, so the deepest hit is returned; for
            // overlapping children the earliest in the collection wins.
            if (subElements != null)
            {
                ChartElement result = null;
                foreach (ChartElement elem in subElements)
                {
                    result = elem.FindClickedElement(e);
                    if (result != null)
                        return result;
                }
            }
            // The test uses the client rectangle, so clicks on the margin do not hit this element.
            if (clientRectangle.Contains(e.Location))
                return this;
            else
                return null;
        }

        internal virtual bool RaiseMouseClickRecursive(MouseEventArgs e)
        {
            if (subElements != null)
            {
                // A child that sees the click but leaves it unhandled does not stop the search;
                // the next sibling and finally this element get a chance.
                foreach (ChartElement elem in subElements)
                {
                    if (elem.RaiseMouseClickRecursive(e))
                        return true;
                }
            }
            if (clientRectangle.Contains(e.Location))
                return RaiseMouseClick(e);
            else
                return false;
        }

        internal virtual bool RaiseMouseClick(MouseEventArgs e)
        {
            // Returns whatever Handled holds after all handlers have run.
            HandledMouseEventArgs arg = new HandledMouseEventArgs(e);
            this.MouseClick?.Invoke(this, arg);
            return arg.Handled;
        }
        internal virtual bool RaiseDragDrop(DragEventArgs e)
        {
            foreach (ChartElement elem in subElements)
            {
                if (elem.RaiseDragDrop(e))
                    return true;
            }
            // DragEventArgs carries screen coordinates, so they are converted to control
            // coordinates before comparing with the client rectangle; this needs a ParentControl.
            if (clientRectangle.Contains(ParentControl.PointToClient(new Point(e.X, e.Y))))
                return RaiseDragDrop(this, e);
            else
                return false;
        }
        protected bool RaiseDragDrop(object sender, DragEventArgs e)
        {
            HandledDragDropEventArgs arg = new HandledDragDropEventArgs(e, false);
            // The sender is passed through unchanged, so a subclass can raise the event on behalf
            // of another object.
            this.DragDrop?.Invoke(sender, arg);
            return arg.Handled;
        }

        internal virtual bool RaiseDragOver(DragEventArgs e)
        {
            foreach (ChartElement elem in subElements)
            {
                if (elem.RaiseDragOver(e))
                    return true;
            }
            // Same screen-to-control conversion and children-first order as RaiseDragDrop.
            if (clientRectangle.Contains(ParentControl.PointToClient(new Point(e.X, e.Y))))
                return RaiseDragOver(this, e);
            else
                return false;
        }
        protected bool RaiseDragOver(object sender, DragEventArgs e)
        {
            HandledDragDropEventArgs arg = new HandledDragDropEventArgs(e, false);
            this.DragOver?.Invoke(sender, arg);
            return arg.Handled;
        }

        internal virtual bool RaiseMouseDown(MouseEventArgs e)
        {
            foreach (ChartElement elem in subElements)
            {
                // The handling child is remembered so the matching mouse up is routed down the
                // same chain.
                if (elem.RaiseMouseDown(e))
                {
                    moveTarget = elem;
                    return true;
                }
            }
            if (clientRectangle.Contains(e.Location))
            {
                HandledMouseEventArgs arg = new HandledMouseEventArgs(e);
                this.MouseDown?.Invoke(this, arg);
                // This element becomes the target only if a MouseDown handler marked the event
                // handled.
                if (arg.Handled)
                    moveTarget = this;
                return arg.Handled;
            }
            else
                return false;
        }
        internal virtual bool RaiseMouseUp(MouseEventArgs e)
        {
            // Mouse up goes only along the chain recorded earlier, wherever the pointer now is;
            // without a recorded target nothing is raised and false is returned.
            if (moveTarget != null)
            {
                if (moveTarget == this)
                {
                    HandledMouseEventArgs arg = new HandledMouseEventArgs(e);
                    if (this.MouseUp != null)
                        this.MouseUp(this, arg);
                    moveTarget = null;
                    return arg.Handled;
                }
                else
                {
                    bool result = moveTarget.RaiseMouseUp(e);
                    // Each level clears its own link after forwarding, so the chain is consumed by
                    // one mouse up.
                    moveTarget = null;
                    return result;
                }
            }
            else
                return false;
        }

        protected ChartElement BaseMoveTarget()
        {
            // Follows the moveTarget links down to the deepest element; returns this element when
            // nothing is recorded.
            if (moveTarget == null)
                return this;
            else
                return moveTarget.BaseMoveTarget();
        }

        internal virtual bool RaiseMouseMove(MouseEventArgs e, Keys modifierKeys)
        {
            if (subElements != null)
            {
                // The target is rebuilt on every move, which also drops the one set by mouse down,
                // so a later mouse up goes to whichever child last handled a move.
                moveTarget = null;
                foreach (ChartElement elem in subElements)
                {
                    // Unlike the other mouse methods every child receives the move; if several
                    // handle it, the last one in the collection becomes the target.
                    if (elem.RaiseMouseMove(e, modifierKeys))
                        moveTarget = elem;
                }
            }
            // This element handles the move itself only when no child claimed it and the point
            // lies in the client rectangle.
            if (moveTarget == null && clientRectangle.Contains(e.Location))
            {
                HandledMouseEventArgs arg = new HandledMouseEventArgs(e);
                this.MouseMove?.Invoke(this, arg);
                if (arg.Handled)
                    moveTarget = this;
                return arg.Handled;
            }
            if (moveTarget != null)
            {
                // Reached only when the target was kept from an earlier call, which happens when
                // subElements is null and the reset above was skipped.
                if (moveTarget == this)
                {
                    HandledMouseEventArgs arg = new HandledMouseEventArgs(e);
                    this.MouseMove?.Invoke(this, arg);
                    return arg.Handled;
                }
                else
                    return true;
            }
            else
                return false;
        }

        protected internal bool PointInsideElement(Point point)
        {
            // Uses the outer bounds, not the client rectangle, with the right and bottom edges
            // excluded. Example: location (10, 10), size (5, 5) contains x 10 to 14 but not 15.
            return location.X <= point.X && point.X < location.X + size.Width &&
                location.Y <= point.Y && point.Y < location.Y + size.Height;
        }
        /// <summary>
        /// Parent controls will also be invalidated.
        /// </summary>
        protected internal virtual void InvalidateLayout()
        {
            // Only the first call after a SetLayout informs the control; later calls find the flag
            // already set and do nothing. The field is used, so an element whose control was not
            // yet copied from its parent does not notify it.
            if (!LayoutChanged)
            {
                LayoutChanged = true;
                if (this.parentControl != null)
                    this.parentControl.InvalidateLayout();
            }
        }
    }
}
