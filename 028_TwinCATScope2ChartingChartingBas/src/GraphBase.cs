using System;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// the basic interface of a graph for the use in the user
    /// </summary>
    public abstract class GraphBase
    {
        protected int HashNumber;
        /// <summary>
        /// Static and shared by every derived type, so numbers are unique across all graphs in the
        /// process. The first graph gets 1 and the name "Graph(1)", the next gets 2.
        /// </summary>
        protected static int HashCounter;

        /// <summary>
        /// constructor
        /// </summary>
        public GraphBase()
        {
            HashNumber = ++HashCounter;
            name = String.Format("Graph({0})", HashNumber);
        }

        /// <summary>
        /// get or sets the name of the graph
        /// </summary>
        public string Name
        {
            get { return name; }

            set
            {
                // Assigning the current name raises no NameChanged.
                if (name != value)
                {
                    name = value;
                    OnNameChanged();
                }
            }
        }

        protected System.String name;

        /// <summary>
        /// called when name changed
        /// </summary>
        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.Description("Raised when the graph-name changes to another value.")]
        public event EventHandler NameChanged;

        /// <summary>
        /// raises the NameChanged event
        /// </summary>
        /// <remarks>child-classes should call this in their name-property-setter</remarks>
        protected virtual void OnNameChanged()
        {
            if (NameChanged != null)
                NameChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// resets the data's rolling-state
        /// </summary>
        public abstract void ResetRolling();

        /// <summary>
        /// Equality rests on HashNumber alone, so two graphs with the same name still differ. This
        /// matches GetHashCode.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (obj is GraphBase == false)
                return false;
            if (HashNumber != (obj as GraphBase).HashNumber)
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            return HashNumber;
        }

        public override string ToString()
        {
            return name;
        }

    }
}
