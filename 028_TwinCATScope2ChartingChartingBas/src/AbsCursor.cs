using System;
using System.Windows.Forms;
using System.Timers;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Defines properties used for representing a cursor.
    /// </summary>
    public abstract class AbsCursor : ICursor
    {
        #region fields
        /// <summary>
        /// Absolute count of repetitions for highlighting a cursor.
        /// </summary>
        protected int highlightCount;
        /// <summary>
        /// A timer for highlighting a cursor.
        /// </summary>
        protected System.Timers.Timer highlightTimer;
        /// <summary>
        /// A value representing the dash style of the cursor.
        /// </summary>
        private DashStyle dashStyle;
        #endregion

        #region abstract members
        /// <summary>
        /// Raised after highlight timer elapsed.
        /// </summary>
        /// <param name="sender">The timer.</param>
        /// <param name="e">Elapsed event args.</param>
        protected abstract void HighlightTimer_Elapsed(object sender, ElapsedEventArgs e);
        /// <summary>
        /// Determines if a cursor is retrieved by a MouseOver event.
        /// </summary>
        /// <param name="relativPosition">The relative position of the cursor.</param>
        /// <param name="position">The position of the mouse.</param>
        /// <param name="canvasSize">The absolute size of the control containing the cursor.</param>
        /// <param name="minDif">The mouse position shall be close to the values in the vector.</param>
        /// <returns></returns>
        public abstract bool IsMouseOver(
            PointF relativPosition, Point position, Size canvasSize,
            ref SizeF minDif);
        #endregion

        #region constructors

        /// <summary>
        /// Creates an instance of <see cref="AbsCursor"/>.
        /// </summary>
        public AbsCursor()
        {
            // The property is used, so DashStyleChanged may fire during construction, while no
            // handler can be subscribed yet.
            DashStyle = DashStyle.Solid;
        }
        #endregion

        #region events

        /// <summary>
        /// Is raised if left mouse button is cklicked.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseClick;
    
        /// <summary>
        /// Is raised if left mouse button is pressed.
        /// </summary>
        public event EventHandler<MouseEventArgs> MouseDown;

        /// <summary>
        /// Is raised when DragData are retrieved.
        /// </summary>
        public event EventHandler<DragDataEventArgs> GetDragData;

        #endregion

        #region properties
        /// <summary>
        /// Gets and sets the dash style of the <see cref="ChartingCursor" />.
        /// </summary>
        [Category("Charting")]
        public DashStyle DashStyle
        {
            get { return this.dashStyle; }
            set
            {
                if (this.dashStyle != value)
                {
                    this.dashStyle = value;
                    this.OnDashStyleChanged();
                }
            }
        }
        /// <summary>
        /// Occures after the <see cref="DashStyle" /> changed to another value.
        /// </summary>
        public event EventHandler DashStyleChanged;
        /// <summary>
        /// Raises the event <see cref="DashStyleChanged" />.
        /// </summary>
        protected virtual void OnDashStyleChanged()
        {
            // Only raises the event; unlike the chart point this cursor does not invalidate any
            // layout itself.
            if (this.DashStyleChanged != null)
                this.DashStyleChanged(this, EventArgs.Empty);
        }

        #endregion
        #region region methods  
        internal virtual bool RaiseMouseClick(MouseEventArgs e)
        {
            // Wrapping lets subscribers mark the click handled.
            HandledMouseEventArgs args = new HandledMouseEventArgs(e);
            if (MouseClick != null)
            {
                MouseClick(this, args);
                // Any subscriber counts as handling the click, whatever Handled says; without
                // subscribers this path returns false.
                return true; // if someone subscribed to this event
            }
            else
                return args.Handled;
        }

        internal virtual bool RaiseMouseDown(MouseEventArgs e)
        {
            HandledMouseEventArgs args = new HandledMouseEventArgs(e);
            if (MouseDown != null)
                MouseDown(this, args);
            // Unlike RaiseMouseClick, the result depends only on a subscriber setting Handled.
            return args.Handled;
        }

        public virtual void Highlight()
        {
            // A running timer means highlighting is already active, so a second call must not
            // start another timer.
            if (null != this.highlightTimer && this.highlightTimer.Enabled)
                return;
            // A new timer is created each time; a previously stopped one is replaced. Ticks every
            // 100 ms on a thread-pool thread, so the Elapsed handler must not touch controls
            // directly.
            this.highlightTimer = new System.Timers.Timer() { Interval = 100.0, AutoReset = true };
            this.highlightTimer.Elapsed += new ElapsedEventHandler(HighlightTimer_Elapsed);
            this.highlightTimer.Start();
        }

        internal DataObject GenerateDragData()
        {
            DragDataEventArgs args = new DragDataEventArgs();
            if (GetDragData != null)
                GetDragData(this, args);

            // Null when nobody subscribes or no handler sets DragData.
            return args.DragData;
        }
	    #endregion
    }

    /// <summary>
    /// Filled by GetDragData subscribers to supply the data dragged from a cursor.
    /// </summary>
    public class DragDataEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the dragged data.
        /// </summary>
        public DataObject DragData
        {
            get;
            set;
        }
    
        public DragDataEventArgs() : base() { }
    }
}
