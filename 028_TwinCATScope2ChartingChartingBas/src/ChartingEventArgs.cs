using System;
using System.Collections.Generic;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    #region GetChannelTimeArgs

    /// <summary>
    /// Event arguments class, which contains the channel time for a position.
    /// </summary>
    public class GetChannelTimeArgs : EventArgs
    {
        private int _posIdx;
        private long channelTime;

        /// <summary>
        /// Constructor for GetChannelTimeArgs
        /// </summary>
        /// <param name="posIdx">Position index to calculate the channel time from.</param>
        public GetChannelTimeArgs(int posIdx)
        {
            PosIdx = posIdx;
        }

        /// <summary>
        /// Position index to calculate the channel time from.
        /// </summary>
        public int PosIdx
        {
            get { return _posIdx; }
            set { _posIdx = value; }
        }

        /// <summary>
        /// The calculated channel time of the passed position index.
        /// </summary>
        public long ChannelTime
        {
            get { return channelTime; }
            set { channelTime = value; }
        }
    }

    #endregion

    #region ModifyBoundsEventArgs

    /// <summary>
    /// Arguments object for ModifyBoundsBegin and ModifyBoundsEnd event.
    /// </summary>
    public class ModifyBoundsEventArgs : EventArgs
    {
        private Interactions _interaction;
        private double _startIndex;
        private double _leftBound;
        private double _rightBound;
        private bool _canLiveUpdate;
        private bool _canMoveAxis;
        private List<double> _lockPositions;

        /// <summary>
        /// Constructor for ModifyBoundsEventArgs
        /// </summary>
        /// <param name="interaction">The type of interaction.</param>
        public ModifyBoundsEventArgs(Interactions interaction)
            : this(interaction, double.MinValue, double.MaxValue, false, true)
        { }

        /// <summary>
        /// Constructor for ModifyBoundsEventArgs
        /// </summary>
        /// <param name="interaction">The type of interaction.</param>
        /// <param name="leftBound">The new left bound of the graph channel.</param>
        /// <param name="rightBound">The new right bound of the graph channel.</param>
        /// <param name="canLiveUpdate">Specifies if the current buffer should be beeing kept.</param>
        /// <param name="canMoveAxis">Specifies if the associated axis can be adjusted for the new bounds</param>
        public ModifyBoundsEventArgs(Interactions interaction, double leftBound, double rightBound, bool canLiveUpdate, bool canMoveAxis)
        {
            // LockPositions has no setter, so handlers add to this list rather than replacing it.
            _lockPositions = new List<double>();
            _interaction = interaction;
            LeftBound = leftBound;
            RightBound = rightBound;
            CanLiveUpdate = canLiveUpdate;
            CanMoveAxis = canMoveAxis;
        }

        /// <summary>
        /// The type of interaction passed to the event.
        /// </summary>
        public Interactions Interaction
        {
            get { return _interaction; }
        }

        /// <summary>
        /// Property which holds the start index of a graph channel.
        /// </summary>
        public double StartIndex
        {
            get { return _startIndex; }
            set { _startIndex = value; }
        }

        /// <summary>
        /// Property which holds the new left bound.
        /// </summary>
        public double LeftBound
        {
            get { return _leftBound; }
            set { _leftBound = value; }
        }

        /// <summary>
        /// Property which holds the new right bound.
        /// </summary>
        public double RightBound
        {
            get { return _rightBound; }
            set { _rightBound = value; }
        }

        /// <summary>
        /// Removes updating the current internal buffer and sets the EndBound of a graph to LeftBound and the StartBound to RightBound.
        /// </summary>
        public bool CanLiveUpdate
        {
            get { return _canLiveUpdate; }
            set { _canLiveUpdate = value; }
        }

        /// <summary>
        /// Prevents scaling of the axis. Locks the axis to LeftBound and RightBound and the associated markers will be aligned accordingly.
        /// </summary>
        public bool CanMoveAxis
        {
            get { return _canMoveAxis; }
            set { _canMoveAxis = value; }
        }

        /// <summary>
        /// List of positions which lock an associated axis to these positions and prevents scaling of the axis.
        /// </summary>
        public List<double> LockPositions
        {
            get { return _lockPositions; }
        }
    }

    #endregion

    #region ModifyStartIndexEventArgs

    /// <summary>
    /// Arguments object for ModifyStartIndex event.
    /// </summary>
    public class ModifyStartIndexEventArgs : EventArgs
    {
        private double _startIndex;

        /// <summary>
        /// Constructor for ModifyStartIndexEventArgs.
        /// </summary>
        public ModifyStartIndexEventArgs()
        {
            // NaN marks that no handler supplied a start index. Callers should test for it with
            // double.IsNaN, because NaN never compares equal to anything.
            _startIndex = double.NaN;
        }

        /// <summary>
        /// Property which holds the start index of a graph channel. NaN as default value.
        /// </summary>
        public double StartIndex
        {
            get { return _startIndex; }
            set { _startIndex = value; }
        }
    }

    #endregion

    #region GraphCollectoinEventArgs

    /// <summary>
    /// Event arguments for events used by the GraphCollection class.
    /// </summary>
    public class GraphCollectoinEventArgs : EventArgs
    {
        private IGraph item;

        /// <summary>
        /// Constructor for GraphCollectoinEventArgs
        /// </summary>
        /// <param name="item">The graph object.</param>
        public GraphCollectoinEventArgs(IGraph item)
        {
            this.item = item;
        }

        /// <summary>
        /// The graph object.
        /// </summary>
        public IGraph Item
        {
            get
            {
                return item;
            }
        }
    }

    #endregion

    #region GraphCollectoinMultiEventArgs

    /// <summary>
    /// Event arguments carrying several graph objects.
    /// </summary>
    public class GraphCollectoinMultiEventArgs : EventArgs
    {
        private IGraph[] items;

        /// <summary>
        /// Constructor for GraphCollectoinMultiEventArgs
        /// </summary>
        /// <param name="items">The graph objects.</param>
        public GraphCollectoinMultiEventArgs(IGraph[] items)
        {
            this.items = items;
        }

        /// <summary>
        /// The graph objects.
        /// </summary>
        public IGraph[] Items
        {
            get
            {
                return items;
            }
        }
    }

    #endregion
}
