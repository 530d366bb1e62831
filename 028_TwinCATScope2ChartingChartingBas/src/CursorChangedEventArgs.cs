using System;
using System.Windows.Forms;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Provides information about the <see cref="ChartingGridCursorsChanged"/> and <see cref="AnalysisAnalysisCursorsChanged"/> events.
    /// </summary>
    public class CursorChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Current cursor values as double array.
        /// </summary>
        private double[] cursorValues;

        /// <summary>
        /// The direction.
        /// </summary>
        private CursorDirection direction;

        /// <summary>
        /// Initializes a new instance of the <see cref="CursorChangedEventArgs"/> class.
        /// </summary>
        /// <param name="values">The cursor values.</param>
        /// <param name="direction">The direction.</param>
        public CursorChangedEventArgs(double[] values, CursorDirection direction)
        {
            // The array is stored by reference, so later changes by the caller show through
            // CursorValues.
            this.cursorValues = values;
            this.direction = direction;
        }

        /// <summary>
        /// Gets the cursor values.
        /// </summary>
        public double[] CursorValues
        {
            // Returns the same array instance; receivers can modify what other handlers see.
            get { return this.cursorValues; }
        }

        /// <summary>
        /// Gets the direction.
        /// </summary>
        public CursorDirection Direction
        {
            get
            {
                return this.direction;
            }
        }
    }

    /// <summary>
    /// This class provides event args for scope cursors.
    /// </summary>
    /// <remarks>It implements the <see cref="System.EventArgs"/> class and adds a 
    /// <see cref="Path"/> property to the class.</remarks>
    public class PathEventArgs : EventArgs
    {
        // holds the value for the "Path" property.
        private string path;

        /// <summary>
        /// Initializes a new instance of the <see cref="PathEventArgs"/> class.
        /// </summary>
        /// <param name="path">The path.</param>
        public PathEventArgs(string path)
        {
            // Stored as given; a null path is not rejected.
            this.path = path;
        }

        /// <summary>
        /// Gets the path.
        /// </summary>
        public string Path
        {
            get { return this.path; }
        }

    }

    /// <summary>
    /// Carries a single cursor for cursor collection events.
    /// </summary>
    public class CursorCollectoinEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the value for the "Item" property.
        /// </summary>
        private Cursor item;

        public CursorCollectoinEventArgs(Cursor item)
        {
            // The cursor instance itself is passed on, not a copy.
            this.item = item;
        }

        /// <summary>
        /// Gets the item.
        /// </summary>
        public Cursor Item
        {
            get { return this.item; }
        }
    }

    /// <summary>
    /// Carries several cursors for collection events that affect more than one item at once.
    /// </summary>
    public class CursorCollectoinMultiEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the value for the "Items" property.
        /// </summary>
        private Cursor[] items;

        public CursorCollectoinMultiEventArgs(Cursor[] items)
        {
            // The array is stored by reference, so changes by the caller are visible through
            // Items.
            this.items = items;
        }

        /// <summary>
        /// Gets the items.
        /// </summary>
        public Cursor[] Items
        {
            get { return this.items; }
        }
    }
}
