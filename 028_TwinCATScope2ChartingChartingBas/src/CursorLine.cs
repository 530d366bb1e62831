using System;
using System.Drawing;
using System.Windows.Forms;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// the CursorLine is an abstract base class for drawed Lines.
    /// Every Line is assigned to a Cursor and watching the Cursor for 
    /// Draw-purpose changes (such as position-changes).
    /// The Lines are drawn inside of the ChartCanvasBase.
    /// </summary>
    public abstract class CursorLine : IDisposable    
    {
        Cursor _Cursor = null;
        ChartCanvasBase pCanvas = null;

        // Implement IDisposable.
        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            Dispose(true);

            // Take yourself off the Finalization queue 
            // to prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// returns true, if the current instance is disposed
        /// </summary>
        public bool Disposed
        {
            get { return disposed; }
        }

        /// <summary>
        /// returns the asociated Cursor instance with this CursorLine
        /// </summary>
        public Cursor Cursor
        {
            get { return _Cursor; }
            set
            {
                // Compared as object references so that no overloaded equality operator on Cursor
                // is involved. Assigning the current cursor again does nothing, which keeps the
                // handlers from being subscribed twice.
                if ((object)_Cursor != (object)value)
                {
                    // Unsubscribing from the old cursor and subscribing to the new one happen
                    // under one lock, so another assignment using CursorChangeLock cannot run
                    // between them.
                    lock (CursorChangeLock)
                    {
                        // With no previous cursor there is nothing to unsubscribe.
                        // OnBeforeCursorChanged dereferences Cursor and needs it to be non-null.
                        if (_Cursor != null)
                        {
                            // unregister at 'old' cursor
                            OnBeforeCursorChanged();
                        }

                        // change Cursor
                        _Cursor = value;

                        // register at 'new' cursor
                        OnCursorChanged();
                    }
                }
            }
        }

        /// <summary>
        /// called when cursor changes (from assigned instance to null or another instance) on 
        /// this line
        /// </summary>
        public event EventHandler CursorChanging;

        /// <summary>
        /// raises the CursorChanging event
        /// </summary>
        protected internal virtual void OnBeforeCursorChanged()
        {
            // raise event (maybe a unregistering can be implemented (if necessary) on the event)
            if (CursorChanging != null)
                CursorChanging(this, EventArgs.Empty);

            // remove eventhandler
            if (this.Cursor != null)
            {
                // location changed
                this.Cursor.PositionChanged -= new EventHandler(Cursor_PositionChanged);

                // length changed
                this.Cursor.BorderWidthChanged -= new EventHandler(Cursor_BorderWidthChanged);

                // direction changed
                this.Cursor.DirectionChanged -= new EventHandler(Cursor_DirectionChanged);

                // Text changed
                this.Cursor.TextChanged -= new EventHandler(Cursor_TextChanged);

                // VisibleText changed
                this.Cursor.VisibleTextChanged -= new EventHandler(Cursor_VisibleTextChanged);

                // LineVisibility changed
                this.Cursor.LineVisibilityChanged -= new EventHandler(Cursor_LineVisibilityChanged);

                // Pen changed
                this.Cursor.Cursor_PenChanged -= new EventHandler(Cursor_PenChanged);
            }

            // Reached only with a non-null cursor, because the setter calls this method only when
            // an old cursor is set.
            this.Cursor.RemoveCursorLine(this);

        }

        /// <summary>
        /// called when cursor changed (from null or another instance to assigned instance) on 
        /// this line
        /// </summary>
        public event System.EventHandler CursorChanged;

        /// <summary>
        /// raises the CursorChanged event
        /// </summary>
        protected internal virtual void OnCursorChanged()
        {
            // raise event (maybe a registering can be implemented (if necessary) on the event)
            if (CursorChanged != null)
                CursorChanged(this, EventArgs.Empty);

            // connect eventhandler
            if (this.Cursor != null)
            {
                // location changed
                this.Cursor.PositionChanged += new EventHandler(Cursor_PositionChanged);

                // length changed
                this.Cursor.BorderWidthChanged += new EventHandler(Cursor_BorderWidthChanged);

                // direction changed
                this.Cursor.DirectionChanged += new EventHandler(Cursor_DirectionChanged);

                // Text changed
                this.Cursor.TextChanged += new EventHandler(Cursor_TextChanged);

                // VisibleText changed
                this.Cursor.VisibleTextChanged += new EventHandler(Cursor_VisibleTextChanged);

                // LineVisibility changed
                this.Cursor.LineVisibilityChanged += new EventHandler(Cursor_LineVisibilityChanged);

                // Pen changed
                this.Cursor.Cursor_PenChanged += new EventHandler(Cursor_PenChanged);               

            }
        }

        /// <summary>
        /// The setter calls OnCursorChanged before any derived constructor body has run, so
        /// overrides see derived fields still uninitialized. A null cursor leaves the line
        /// unsubscribed.
        /// </summary>
        public CursorLine(Cursor cursor) 
        {
            this.Cursor = cursor;
        }

        /// <summary>
        /// gets or sets the canvas, where the cursor is used in.
        /// </summary>
        protected ChartCanvasBase parentCanvas
        {
            get { return pCanvas; }
            set
            {
                // Reference comparison. Reassigning the same canvas does not add a second
                // CanvasRectChanged handler.
                if ((object)value != (object)pCanvas)
                {
                    if (pCanvas != null)
                    {
                        // unregister at 'old' canvas
                        OnBeforeParentCanvasChanged();
                    }

                    // change parentCanvas
                    pCanvas = value;

                    // register at 'new' canvas
                    OnParentCanvasChanged();
                }
            }
        }

        /// <summary>
        /// unregisters eventhandler on current set canvas
        /// </summary>
        protected virtual void OnBeforeParentCanvasChanged()
        {
            // Called only while the old canvas is non-null. A new delegate for the same target and
            // method compares equal, so this removes the handler added in OnParentCanvasChanged.
            parentCanvas.CanvasRectChanged -= new EventHandler(parentCanvas_CanvasRectChanged);
        }

        /// <summary>
        /// registers listener to canvas events
        /// </summary>
        protected virtual void OnParentCanvasChanged()
        {
            if (parentCanvas != null)
            {
                parentCanvas.CanvasRectChanged +=
                    new EventHandler(parentCanvas_CanvasRectChanged);
            }
        }



        protected Size textSize = Size.Empty;
        /// <summary>
        /// Protected so derived classes can guard their cursor-related state with the same lock as
        /// the Cursor setter.
        /// </summary>
        protected object CursorChangeLock = new object();

        /// <summary>
        /// needs to be called if the parentCanvas or
        /// the text for a line should be renewed
        /// </summary>
        protected virtual void MeasureText()
        {
            // Without a cursor the text is null and the size becomes empty.
            String text = this.Cursor?.Text;

            if (String.IsNullOrEmpty(text))
            {
                textSize = Size.Empty;
                return;
            }

            // Reached only for non-empty text, and then parentCanvas must already be set.
            textSize = TextRenderer.MeasureText(text, parentCanvas.Font);
        }



        /// <summary>
        /// These handlers are invoked by the cursor events subscribed in OnCursorChanged, for as
        /// long as this line stays attached to that cursor.
        /// </summary>
        protected abstract void Cursor_PositionChanged(object sender, EventArgs e);
        protected abstract void Cursor_BorderWidthChanged(object sender, EventArgs e);
        protected abstract void Cursor_DirectionChanged(object sender, EventArgs e);
        protected abstract void Cursor_TextChanged(object sender, EventArgs e);
        protected abstract void Cursor_VisibleTextChanged(object sender, EventArgs e);
        protected abstract void Cursor_LineVisibilityChanged(object sender, EventArgs e);
        protected abstract void Cursor_PenChanged(object sender, EventArgs e);

        /// <summary>
        /// sets the CursorLine as Free.
        /// This procedure removes all dependency to the Cursor instance.
        /// The CursorLine-instance can be the same, but a new Instance 
        /// to a controlling Cursor-instance is needed.
        /// </summary>
        public abstract void SetAsFree();

        /// <summary>
        /// eventhandler for canvasrect changed events
        /// </summary>
        protected virtual void parentCanvas_CanvasRectChanged(object sender, EventArgs e)
        {
        }


        protected bool disposed = false;

        /// <summary>
        /// The base holds nothing to release; derived classes override this. The flag is set on
        /// every call, so Disposed is true after the first call, whether from Dispose() or the
        /// finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
            }
            disposed = true;
        }

        /// <summary>
        /// Runs only if Dispose() was not called, since that suppresses finalization. Passes false,
        /// following the dispose pattern.
        /// </summary>
        ~CursorLine()
        {
            Dispose(false);
        }

    }
}
