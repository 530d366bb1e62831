/*
 * Manages up to three chart graphs for one presenter: a main graph and optional min and max
 * graphs. Assigning any of them through its property unhooks the old graph, announces it via
 * RemoveGraph and disposes it. The new graph is then hooked, announced via AddGraph and styled,
 * and this whole swap runs while GraphLock is held. The graphs' callbacks for extra information
 * and channel time are raised again with the presenter as sender. Gray-out turns colors passed
 * through the Set methods into gray, and subclasses supply UpdateStyle and UpdateColor to produce
 * the actual look.
 */
namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;

    using TwinCAT.Measurement.Scope.API;
    using TwinCAT.Scope2.Charting.ChartingBase;

    /// <summary>
    /// Derived classes provide UpdateStyle and UpdateColor. Every graph assignment, gray-out change
    /// and PreventMarks change leads into one of them.
    /// </summary>
    internal abstract class BaseGraphPresenter : BasePresenter
    {
        private IGraph _Graph;

        /// <summary>
        /// Set by OnMinGraphChanged once a non-null min graph is wired, and cleared before that
        /// graph is torn down. Read through MinGraphInitialized.
        /// </summary>
        protected bool _MinGraphInitialized = false;
        private IGraph _MinGraph;

        /// <summary>
        /// Same role as the min flag, for the max graph.
        /// </summary>
        protected bool _MaxGraphInitialized = false;
        private IGraph _MaxGraph;

        private bool _grayOut = false;

        #region Events

        /// <summary>
        /// Only raises a request. MinGraph stays null until something assigns a graph to it.
        /// </summary>
        [method: SuppressMessage( "Microsoft.Design", "CA1030:UseEventsWhereAppropriate" , Justification = "Keep it simple" )]
        protected void RaiseCreateMinGraph( )
        {
            this.CreateMinGraph?.Invoke( this , EventArgs.Empty );
        }

        [method: SuppressMessage( "Microsoft.Design", "CA1030:UseEventsWhereAppropriate" , Justification = "Keep it simple" )]
        protected void RaiseCreateMaxGraph( )
        {
            this.CreateMaxGraph?.Invoke( this , EventArgs.Empty );
        }

        /// <summary>
        /// Used when the mark state is Auto, so the listener decides whether marks are shown.
        /// </summary>
        [method: SuppressMessage( "Microsoft.Design", "CA1030:UseEventsWhereAppropriate" , Justification = "Keep it simple" )]
        protected void RaiseRefreshAutoMarks( )
        {
            this.RefreshAutoMarks?.Invoke( this , EventArgs.Empty );
        }

        [method: SuppressMessage( "Microsoft.Design", "CA1030:UseEventsWhereAppropriate" , Justification = "Keep it simple" )]
        protected void RaiseRefreshStyle( )
        {
            this.RefreshStyle?.Invoke( this , EventArgs.Empty );
        }

        /// <summary>
        /// Virtual, so subclasses can act on data arriving from the model before it is passed to
        /// NewData listeners.
        /// </summary>
        [method: SuppressMessage( "Microsoft.Design", "CA1030:UseEventsWhereAppropriate" , Justification = "Keep it simple" )]
        protected virtual void RaiseNewData( AddDataEventArgs args)
        {
            this.NewData?.Invoke( this , args );
        }

        /// <summary>
        /// Raised with each new graph before its handlers are hooked and its style applied.
        /// Handlers run while GraphLock is held.
        /// </summary>
        internal event EventHandler<IGraph> AddGraph;

        /// <summary>
        /// Raised with the old graph just before it is disposed, also under GraphLock.
        /// </summary>
        internal event EventHandler<IGraph> RemoveGraph;

        internal event EventHandler CreateMinGraph;

        internal event EventHandler CreateMaxGraph;

        internal event EventHandler RefreshAutoMarks;

        internal event EventHandler RefreshStyle;

        internal event EventHandler<GetAdditionalInformationArgs> GetAdditionalGraphInfo;

        internal event EventHandler<GetAdditionalInformationArgs> GetAdditionalMinGraphInfo;

        internal event EventHandler<GetAdditionalInformationArgs> GetAdditionalMaxGraphInfo;

        internal event EventHandler<GetChannelTimeArgs> GetChannelTime;

        internal event EventHandler<AddDataEventArgs> NewData;

        #endregion Events

        #region Properties

        /// <summary>
        /// False while no main graph is wired. OnGraphChanged sets it last, after hooks and style,
        /// so true means the graph is fully set up.
        /// </summary>
        protected bool _GraphInitialized { get; set; } = false;

        internal bool GraphInitialized => this._GraphInitialized;

        internal IGraph Graph
        {
            get => this._Graph;
            // Assigning the same reference does nothing. The old graph is torn down before the
            // field changes because OnBeforeGraphChanged reads Graph to unhook and dispose it.
            // OnGraphChanged runs even for null but wires only a real graph.
            set
            {
                if ( ! ReferenceEquals( this._Graph , value ) )
                {
                    // Handlers of BeforeGraphChanged, RemoveGraph, AddGraph and GraphChanged run
                    // inside this lock, so a handler that waits on another thread taking GraphLock
                    // would deadlock.
                    lock ( this.GraphLock )
                    {
                        if ( this._Graph != null )
                            this.OnBeforeGraphChanged( );
                        this._Graph = value;
                        this.OnGraphChanged( );
                    }
                }
            }
        }

        internal event EventHandler BeforeGraphChanged;

        /// <summary>
        /// Runs only when an old graph exists. It raises BeforeGraphChanged first, clears the
        /// initialized flag, announces removal, unhooks all three graph handlers and disposes the
        /// graph. Overrides that unhook their own handlers must do so before calling this, as
        /// ChannelGraphPresenter does, because the graph is disposed here.
        /// </summary>
        [SuppressMessage( "CodeQuality", "IDE0051:Remove unused private members" , Justification = "Designer" )]
        protected virtual void OnBeforeGraphChanged( )
        {
            this.BeforeGraphChanged?.Invoke( this , EventArgs.Empty );

            this._GraphInitialized = false;
            this.RemoveGraph?.Invoke( this , this.Graph );
            this.Graph.MouseClick -= this.Graph_MouseClick;
            this.Graph.GetAdditionalInformation -= this.Graph_GetAdditionalInformation;
            this.Graph.GetChannelTime -= this.Graph_GetChannelTime;
            this.Graph.Dispose( );
        }

        internal event EventHandler GraphChanged;

        /// <summary>
        /// GraphChanged is raised only after a non-null graph has been wired, styled and flagged.
        /// Clearing to null raises nothing here.
        /// </summary>
        [SuppressMessage( "CodeQuality", "IDE0051:Remove unused private members" , Justification = "Designer" )]
        protected virtual void OnGraphChanged( )
        {
            if ( this.Graph != null )
            {
                this.AddGraph?.Invoke( this , this.Graph );
                this.Graph.GetAdditionalInformation += this.Graph_GetAdditionalInformation;
                this.Graph.GetChannelTime += this.Graph_GetChannelTime;
                this.Graph.MouseClick += this.Graph_MouseClick;
                this.UpdateStyle( this.Graph );
                this._GraphInitialized = true;
                this.GraphChanged?.Invoke( this , EventArgs.Empty );
            }
        }

        internal bool MinGraphInitialized => this._MinGraphInitialized;

        internal IGraph MinGraph
        {
            get => this._MinGraph;
            // Same pattern as Graph, but a min graph only gets the extra-information handler
            // hooked.
            set
            {
                if ( ! ReferenceEquals( this._MinGraph , value ) )
                {
                    lock ( this.GraphLock )
                    {
                        if ( this._MinGraph != null )
                            this.OnBeforeMinGraphChanged( );
                        this._MinGraph = value;
                        this.OnMinGraphChanged( );
                    }
                }
            }
        }

        /// <summary>
        /// Private and without a before-change event, so subclasses cannot extend min-graph
        /// teardown.
        /// </summary>
        [SuppressMessage( "CodeQuality", "IDE0051:Remove unused private members" , Justification = "Designer" )]
        private void OnBeforeMinGraphChanged( )
        {
            this._MinGraphInitialized = false;
            this.RemoveGraph?.Invoke( this , this.MinGraph );
            this.MinGraph.GetAdditionalInformation -= this.MinGraph_GetAdditionalInformation;
            this.MinGraph.Dispose( );
        }

        [SuppressMessage( "CodeQuality", "IDE0051:Remove unused private members" , Justification = "Designer" )]
        protected virtual void OnMinGraphChanged( )
        {
            if ( this.MinGraph != null )
            {
                this.AddGraph?.Invoke( this , this.MinGraph );
                this.MinGraph.GetAdditionalInformation += this.MinGraph_GetAdditionalInformation;
                this.UpdateStyle( this.MinGraph );
                this._MinGraphInitialized = true;
            }
        }

        internal bool MaxGraphInitialized => this._MaxGraphInitialized;

        internal IGraph MaxGraph
        {
            get => this._MaxGraph;
            // Mirrors MinGraph for the max curve.
            set
            {
                if ( ! ReferenceEquals( this._MaxGraph , value ) )
                {
                    lock ( this.GraphLock )
                    {
                        if ( this._MaxGraph != null )
                            this.OnBeforeMaxGraphChanged( );
                        this._MaxGraph = value;
                        this.OnMaxGraphChanged( );
                    }
                }
            }
        }

        [SuppressMessage( "CodeQuality", "IDE0051:Remove unused private members" , Justification = "Designer" )]
        private void OnBeforeMaxGraphChanged( )
        {
            this._MaxGraphInitialized = false;
            this.RemoveGraph?.Invoke( this , this.MaxGraph );
            this.MaxGraph.GetAdditionalInformation -= this.MaxGraph_GetAdditionalInformation;
            this.MaxGraph.Dispose( );
        }

        [SuppressMessage( "CodeQuality", "IDE0051:Remove unused private members" , Justification = "Designer" )]
        protected virtual void OnMaxGraphChanged( )
        {
            if ( this.MaxGraph != null )
            {
                this.AddGraph?.Invoke( this , this.MaxGraph );
                this.MaxGraph.GetAdditionalInformation += this.MaxGraph_GetAdditionalInformation;
                this.UpdateStyle( this.MaxGraph );
                this._MaxGraphInitialized = true;
            }
        }

        internal bool GrayOut
        {
            get => this._grayOut;
            // Only a real change calls the hooks. OnBeforeGrayOutChanged sees the old value and
            // OnGrayOutChanged the new one, which then recolors through UpdateColor. Unlike the
            // graph setters, this takes no lock.
            set
            {
                if ( this._grayOut != value )
                {
                    this.OnBeforeGrayOutChanged( );
                    this._grayOut = value;
                    this.OnGrayOutChanged( );
                }
            }
        }

        [SuppressMessage( "CodeQuality", "IDE0051:Remove unused private members" , Justification = "Designer" )]
        protected virtual void OnBeforeGrayOutChanged( )
        {
        }

        [SuppressMessage( "CodeQuality", "IDE0051:Remove unused private members" , Justification = "Designer" )]
        protected virtual void OnGrayOutChanged( )
        {
            this.UpdateColor( );
        }

        private bool _PreventMarks = false;

        public bool PreventMarks
        {
            get => this._PreventMarks;
            // A change restyles all three slots, so marks are switched off or restored together.
            set
            {
                if ( this._PreventMarks != value )
                {
                    this._PreventMarks = value;
                    this.OnPreventMarksChanged( );
                }
            }
        }

        /// <summary>
        /// UpdateStyle is called even for empty min or max slots, so implementations must accept
        /// null.
        /// </summary>
        [SuppressMessage( "CodeQuality", "IDE0051:Remove unused private members" , Justification = "Designer" )]
        private void OnPreventMarksChanged( )
        {
            this.UpdateStyle( this.Graph );
            this.UpdateStyle( this.MinGraph );
            this.UpdateStyle( this.MaxGraph );
        }

        #endregion Properties

        #region Graph Events

        /// <summary>
        /// The chart supplies plain EventArgs. A right-button MouseEventArgs with zero clicks at
        /// 0,0 is built instead and passed to ChartElement_Clicked, with the graph kept as sender.
        /// </summary>
        private void Graph_MouseClick( object sender , EventArgs e )
        {
            this.ChartElement_Clicked( sender , new System.Windows.Forms.MouseEventArgs( System.Windows.Forms.MouseButtons.Right , 0 , 0 , 0 , 0 ) );
        }

        [SuppressMessage( "CodeQuality", "IDE0060:Remove unused parameter" , Justification = "Designer" )]
        protected virtual void Graph_GetAdditionalInformation( object sender , GetAdditionalInformationArgs e )
        {
            this.GetAdditionalGraphInfo?.Invoke( this , e );
        }

        /// <summary>
        /// Min-graph requests go to their own event, so listeners can tell the three curves apart.
        /// </summary>
        [SuppressMessage( "CodeQuality", "IDE0060:Remove unused parameter" , Justification = "Designer" )]
        private void MinGraph_GetAdditionalInformation( object sender , GetAdditionalInformationArgs e )
        {
            this.GetAdditionalMinGraphInfo?.Invoke( this , e );
        }

        /// <summary>
        /// As for the min graph, but on GetAdditionalMaxGraphInfo.
        /// </summary>
        [SuppressMessage( "CodeQuality", "IDE0060:Remove unused parameter" , Justification = "Designer" )]
        private void MaxGraph_GetAdditionalInformation( object sender , GetAdditionalInformationArgs e )
        {
            this.GetAdditionalMaxGraphInfo?.Invoke( this , e );
        }

        /// <summary>
        /// Raised again from the main graph with the presenter as sender.
        /// </summary>
        [SuppressMessage( "CodeQuality", "IDE0060:Remove unused parameter" , Justification = "Designer" )]
        private void Graph_GetChannelTime( object sender , GetChannelTimeArgs e )
        {
            this.GetChannelTime?.Invoke( this , e );
        }

        #endregion Graph Events

        #region Methods

        /// <summary>
        /// Taken by the Graph, MinGraph and MaxGraph setters for the whole teardown and wiring.
        /// GetGraphs and the color setters do not take it.
        /// </summary>
        internal object GraphLock = new object( );

        /// <summary>
        /// Get the color to display, grayed out if required
        /// </summary>
        /// <returns></returns>
        [SuppressMessage( "CodeQuality", "IDE0051:Remove unused private members" , Justification = "Designer" )]
        private Color CalcCurrentColor( Color color )
        {
            // Gray weights red, green and blue by 0.3, 0.59 and 0.11, truncated to a byte, and
            // alpha is capped at 127. Example: A 255, R 200, G 100, B 50 gives 60 + 59 + 5.5 =
            // 124.5, so gray 124 and alpha 127.
            if ( this.GrayOut )
            {
                // Create gray color
                Byte gray = (Byte)Math.Min( 255 , ( color.R * 0.3 ) + ( color.G * 0.59 ) + ( color.B * 0.11 ) );
                return Color.FromArgb(
                    Math.Min( (Byte)127 , color.A ) ,
                    gray ,
                    gray ,
                    gray );
            }
            return color;
        }

        /// <summary>
        /// Only the main graph is recolored. With no main graph the call does nothing.
        /// </summary>
        protected virtual void SetColor( Color color )
        {
            if ( this.Graph != null )
                this.Graph.Color = this.CalcCurrentColor( color );
        }

        /// <summary>
        /// Like SetColor, this applies gray-out and touches only the main graph.
        /// </summary>
        protected virtual void SetMarkColor( Color color )
        {
            if ( this.Graph != null )
                this.Graph.MarkColor = this.CalcCurrentColor( color );
        }

        protected virtual void SetFillColor( Color color )
        {
            if ( this.Graph != null )
                this.Graph.FillColor = this.CalcCurrentColor( color );
        }

        [SuppressMessage( "CodeQuality", "IDE0051:Remove unused private members" , Justification = "Designer" )]
        protected abstract void UpdateStyle( IGraph graph );

        [SuppressMessage( "CodeQuality", "IDE0051:Remove unused private members" , Justification = "Designer" )]
        protected abstract void UpdateColor( );

        /// <summary>
        /// Clearing each slot through its setter raises RemoveGraph, then unhooks and disposes each
        /// existing graph in the order main, min, max.
        /// </summary>
        internal virtual void RemoveGraphs( )
        {
            this.Graph = null;
            this.MinGraph = null;
            this.MaxGraph = null;
        }

        /// <summary>
        /// Lazy: the slots are read when the sequence is enumerated, not when the method is called.
        /// Empty slots are skipped, so it yields zero to three graphs.
        /// </summary>
        internal IEnumerable<IGraph> GetGraphs( )
        {
            if ( this.Graph != null )
                yield return this.Graph;
            if ( this.MinGraph != null )
                yield return this.MinGraph;
            if ( this.MaxGraph != null )
                yield return this.MaxGraph;
        }
        /// <summary>
        /// Each graph is detached through its setter, which raises RemoveGraph and unhooks its
        /// handlers, before the saved reference is disposed. Setting disposed makes later calls do
        /// nothing.
        /// </summary>
        protected override void Dispose( Boolean disposing )
        {
            if ( !this.Disposed )
            {
                if ( this.Graph != null )
                {
                    IGraph tmp = this.Graph;
                    this.Graph = null;
                    tmp.Dispose( );
                }
                if ( this.MinGraph != null )
                {
                    IGraph tmp = this.MinGraph;
                    this.MinGraph = null;
                    tmp.Dispose( );
                }
                if ( this.MaxGraph != null )
                {
                    IGraph tmp = this.MaxGraph;
                    this.MaxGraph = null;
                    tmp.Dispose( );
                }
                this.disposed = true;
            }
        }

        #endregion Methods
    }
}
