/*
 * Turns a ChannelStyle and its cap, min/max and series parts into graph settings. The first part
 * of each kind is held in its own property. Swapping a part unhooks the old one, hooks the new one
 * and restyles the main graph; the min/max part also decides whether min and max graphs are
 * requested or dropped. UpdateStyle gives the main graph a full look, with defaults for missing
 * parts, but keeps min and max graphs as plain lines. Later property changes on a part are applied
 * one property at a time rather than by a full restyle.
 */
namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;

    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Scope2.Charting.ChartingBase;
    using GraphFillMode = TwinCAT.Scope2.Charting.ChartingBase.GraphFillMode;

    internal abstract class GraphPresenter : BaseGraphPresenter
    {
        #region Events

        /// <summary>
        /// The Before events fire while the old part is still set. The others fire after the new
        /// part is in place.
        /// </summary>
        internal event EventHandler BeforeMMStyleChanged;
        internal event EventHandler BeforeSStyleChanged;
        internal event EventHandler MMStyleChanged;
        internal event EventHandler SStyleChanged;

        #endregion Events

        #region Properties

        private ChannelStyle _Style;
        internal ChannelStyle Style
        {
            get => this._Style;
            // Clearing the old style first drops all three parts, which also removes the min and
            // max graphs, before the new style's parts are picked.
            set
            {
                if ( ! ReferenceEquals( this._Style , value ) )
                {
                    if ( this._Style != null )
                        this.OnBeforeStyleChanged( );
                    this._Style = value;
                    this.OnStyleChanged( );
                }
            }
        }

        /// <summary>
        /// Setting MMStyle to null here also removes and disposes the min and max graphs.
        /// </summary>
        protected virtual void OnBeforeStyleChanged( )
        {
            this.CStyle = null;
            this.MMStyle = null;
            this.SStyle = null;

            this.Style.MemberContentChanged -= this.Style_MemberContentChanged;
            this.Style.PropertyChanged -= this.Style_PropertyChanged;
        }

        protected virtual void OnStyleChanged( )
        {
            // Takes the first part of each type from SubMember. A style without a given kind
            // leaves that property null, and UpdateStyle then uses defaults for it.
            if ( this.Style != null )
            {
                this.CStyle = this.Style.SubMember.OfType<CapStyle>( ).FirstOrDefault( );
                this.MMStyle = this.Style.SubMember.OfType<MinMaxStyle>( ).FirstOrDefault( );
                this.SStyle = this.Style.SubMember.OfType<SeriesStyle>( ).FirstOrDefault( );

                this.Style.MemberContentChanged += this.Style_MemberContentChanged;
                this.Style.PropertyChanged += this.Style_PropertyChanged;
            }
        }

        private CapStyle _CStyle;
        private CapStyle CStyle
        {
            get => this._CStyle;
            set
            {
                if ( ! ReferenceEquals( this._CStyle , value ) )
                {
                    if ( this._CStyle != null )
                        this.OnBeforeCStyleChanged( );
                    this._CStyle = value;
                    this.OnCStyleChanged( );
                }
            }
        }

        private void OnBeforeCStyleChanged( )
        {
            this.CStyle.PropertyChanged -= this.CStyle_PropertyChanged;
        }

        /// <summary>
        /// Only a non-null cap style triggers a restyle of the main graph here.
        /// </summary>
        private void OnCStyleChanged( )
        {
            if ( this.CStyle != null )
            {
                this.CStyle.PropertyChanged += this.CStyle_PropertyChanged;
                if ( this.Graph != null )
                    this.UpdateStyle( this.Graph );
            }
        }

        private MinMaxStyle _MMStyle;
        internal MinMaxStyle MMStyle
        {
            get => this._MMStyle;
            set
            {
                if ( ! ReferenceEquals( this._MMStyle , value ) )
                {
                    if ( this._MMStyle != null )
                        this.OnBeforeMMStyleChanged( );
                    this._MMStyle = value;
                    this.OnMMStyleChanged( );
                }
            }
        }

        /// <summary>
        /// Min and max graphs are removed and disposed first, and BeforeMMStyleChanged fires only
        /// after they are gone.
        /// </summary>
        private void OnBeforeMMStyleChanged( )
        {
            this.MinGraph = null;
            this.MaxGraph = null;
            this.MMStyle.PropertyChanged -= this.MMStyle_PropertyChanged;
            this.BeforeMMStyleChanged?.Invoke( this , EventArgs.Empty );
        }

        /// <summary>
        /// Creation is only requested through events, and MinGraph and MaxGraph stay null until
        /// assigned. MMStyleChanged is raised even when the part is cleared to null.
        /// </summary>
        private void OnMMStyleChanged( )
        {
            if ( this.MMStyle != null )
            {
                this.MMStyle.PropertyChanged += this.MMStyle_PropertyChanged;
                if ( this.MMStyle.ShowMin )
                    this.RaiseCreateMinGraph( );
                if ( this.MMStyle.ShowMax )
                    this.RaiseCreateMaxGraph( );
            }
            this.MMStyleChanged?.Invoke( this , EventArgs.Empty );
        }

        private SeriesStyle _SStyle;
        internal SeriesStyle SStyle
        {
            get => this._SStyle;
            set
            {
                if ( ! ReferenceEquals( this._SStyle , value ) )
                {
                    if ( this._SStyle != null )
                        this.OnBeforeSStyleChanged( );
                    this._SStyle = value;
                    this.OnSStyleChanged( );
                }
            }
        }

        /// <summary>
        /// BeforeSStyleChanged fires while the old part is still hooked.
        /// </summary>
        protected virtual void OnBeforeSStyleChanged( )
        {
            this.BeforeSStyleChanged?.Invoke( this , EventArgs.Empty );
            this.SStyle.PropertyChanged -= this.SStyle_PropertyChanged;
        }

        /// <summary>
        /// Only the main graph is restyled here. Min and max graphs keep their line width and
        /// antialias until their own UpdateStyle runs.
        /// </summary>
        protected virtual void OnSStyleChanged( )
        {
            if ( this.SStyle != null )
            {
                this.SStyle.PropertyChanged += this.SStyle_PropertyChanged;
                if ( this.Graph != null )
                    this.UpdateStyle( this.Graph );
            }
            this.SStyleChanged?.Invoke( this , EventArgs.Empty );
        }

        /// <summary>
        /// Null graphs are skipped, but RefreshStyle is still raised. The main graph gets the
        /// series and cap settings, or fixed defaults: mark size 3, line width 1, red caps of size
        /// 3. Any other graph becomes a plain line without marks, caps or fill, taking only
        /// antialias and line width from the series part.
        /// </summary>
        protected override void UpdateStyle( IGraph graph )
        {
            if ( graph != null )
            {
                // Visibility follows the ChannelStyle for every graph, main or not.
                graph.Visible = this.IsGraphVisible( );

                if ( ReferenceEquals( graph , this.Graph ) )
                {
                    if ( this.SStyle != null )
                    {
                        // Mark and fill colors are written here without gray-out.
                        // ChannelGraphPresenter reapplies them through UpdateColor afterwards.
                        this.Graph.MarkColor = this.SStyle.MarkColor;
                        this.Graph.MarkSize = (Single)this.SStyle.MarkSize;
                        // PreventMarks overrides any mark state. In Auto, Marks is left unchanged
                        // and RefreshAutoMarks asks listeners to decide.
                        if ( this.PreventMarks )
                            graph.Marks = false;
                        else
                            switch ( this.SStyle.MarkState )
                            {
                                case MarkConfiguration.Off:
                                    this.Graph.Marks = false;
                                    break;
                                case MarkConfiguration.On:
                                    this.Graph.Marks = true;
                                    break;
                                case MarkConfiguration.Auto:
                                    this.RaiseRefreshAutoMarks( );
                                    break;
                            }
                        this.Graph.Antialias = this.SStyle.Antialias;
                        this.Graph.FillColor = this.SStyle.FillColor;
                        // These casts map by numeric value, so the API enums and the charting
                        // enums must keep matching values.
                        this.Graph.FillMode = (TwinCAT.Scope2.Charting.ChartingBase.GraphFillMode)this.SStyle.FillMode;
                        this.Graph.SeriesType = (TwinCAT.Scope2.Charting.ChartingBase.SeriesTypes)this.SStyle.SeriesType;
                        this.Graph.LineWidth = this.SStyle.LineWidth;
                    }
                    else
                    {
                        // Without a series part, the fill color and mark color are left as they
                        // were.
                        this.Graph.MarkSize = 3;
                        this.Graph.Marks = false;
                        this.Graph.Antialias = true;
                        this.Graph.FillMode = GraphFillMode.None;
                        this.Graph.SeriesType = SeriesTypes.Line;
                        this.Graph.LineWidth = 1;
                    }
                    if ( this.CStyle != null )
                    {
                        this.Graph.CapColor = this.CStyle.DisplayColor;
                        this.Graph.CapSize = this.CStyle.CapSize;
                        this.Graph.EndCap = this.CStyle.EndCap;
                        this.Graph.StartCap = this.CStyle.StartCap;
                    }
                    else
                    {
                        this.Graph.CapColor = Color.Red;
                        this.Graph.CapSize = 3;
                        this.Graph.EndCap = false;
                        this.Graph.StartCap = false;
                    }
                }
                else
                {
                    if ( this.SStyle != null )
                    {
                        graph.Antialias = this.SStyle.Antialias;
                        graph.LineWidth = this.SStyle.LineWidth;
                    }
                    graph.FillMode = GraphFillMode.None;
                    graph.SeriesType = SeriesTypes.Line;
                    graph.Marks = false;
                    graph.EndCap = false;
                    graph.StartCap = false;
                }
            }
            this.RaiseRefreshStyle( );
        }

        /// <summary>
        /// After the base recolors through UpdateColor, mark and fill colors are applied again from
        /// the series part, with gray-out.
        /// </summary>
        protected override void OnGrayOutChanged( )
        {
            base.OnGrayOutChanged( );
            if ( this.SStyle != null )
            {
                this.SetMarkColor( this.SStyle.MarkColor );
                this.SetFillColor( this.SStyle.FillColor );
            }
        }

        #endregion Properties

        #region Member Events

        private void CStyle_PropertyChanged( object sender , PropertyChangedEventArgs e )
        {
            // Copies only the changed cap property to the main graph. Unlisted names are ignored,
            // and nothing happens without a main graph.
            if ( this.Graph != null )
                switch ( e.PropertyName )
                {
                    case "DisplayColor":
                        this.Graph.CapColor = this.CStyle.DisplayColor;
                        break;

                    case "CapSize":
                        this.Graph.CapSize = this.CStyle.CapSize;
                        break;

                    case "EndCap":
                        this.Graph.EndCap = this.CStyle.EndCap;
                        break;

                    case "StartCap":
                        this.Graph.StartCap = this.CStyle.StartCap;
                        break;
                }
        }

        /// <summary>
        /// Turning ShowMin on requests a min graph. Turning it off sets MinGraph to null, which
        /// removes and disposes it. ShowMax works the same way for the max graph.
        /// </summary>
        protected virtual void MMStyle_PropertyChanged( object sender , PropertyChangedEventArgs e )
        {
            switch ( e.PropertyName )
            {
                case "ShowMin":
                    if ( this.MMStyle.ShowMin )
                        this.RaiseCreateMinGraph( );
                    else
                        this.MinGraph = null;
                    break;

                case "ShowMax":
                    if ( this.MMStyle.ShowMax )
                        this.RaiseCreateMaxGraph( );
                    else
                        this.MaxGraph = null;
                    break;
            }
        }

        protected virtual void SStyle_PropertyChanged( object sender , PropertyChangedEventArgs e )
        {
            switch ( e.PropertyName )
            {
                // Goes through SetMarkColor so gray-out applies.
                case "MarkColor":
                    if ( this.Graph != null )
                        this.SetMarkColor( this.SStyle.MarkColor );
                    break;

                case "MarkSize":
                    if ( this.Graph != null )
                    {
                        this.Graph.MarkSize = (Single)this.SStyle.MarkSize;
                        // In Auto mode the mark decision is requested again after the size
                        // changes.
                        if ( this.SStyle.MarkState == MarkConfiguration.Auto )
                            this.RaiseRefreshAutoMarks( );
                    }
                    break;

                // Same rule as in UpdateStyle: PreventMarks forces marks off, and Auto defers to
                // RefreshAutoMarks.
                case "MarkState":
                    if ( this.Graph != null )
                    {
                        if ( this.PreventMarks )
                            this.Graph.Marks = false;
                        else
                            switch ( this.SStyle.MarkState )
                            {
                                case MarkConfiguration.Off:
                                    this.Graph.Marks = false;
                                    break;

                                case MarkConfiguration.On:
                                    this.Graph.Marks = true;
                                    break;

                                case MarkConfiguration.Auto:
                                    this.RaiseRefreshAutoMarks( );
                                    break;
                            }
                    }
                    break;

                // Antialias and line width are the only series settings copied to the min and max
                // graphs.
                case "Antialias":
                    if ( this.Graph != null )
                        this.Graph.Antialias = this.SStyle.Antialias;
                    if ( this.MinGraph != null )
                        this.MinGraph.Antialias = this.SStyle.Antialias;
                    if ( this.MaxGraph != null )
                        this.MaxGraph.Antialias = this.SStyle.Antialias;
                    break;

                case "FillColor":
                    if ( this.Graph != null )
                        this.SetFillColor( this.SStyle.FillColor );
                    break;

                case "FillMode":
                    if ( this.Graph != null )
                        this.Graph.FillMode = (TwinCAT.Scope2.Charting.ChartingBase.GraphFillMode)this.SStyle.FillMode;
                    break;

                case "SeriesType":
                    if ( this.Graph != null )
                        this.Graph.SeriesType = (TwinCAT.Scope2.Charting.ChartingBase.SeriesTypes)this.SStyle.SeriesType;
                    // Min and max curves stay plain lines, as UpdateStyle makes them.
                    if ( this.MinGraph != null )
                        this.MinGraph.SeriesType = SeriesTypes.Line;
                    if ( this.MaxGraph != null )
                        this.MaxGraph.SeriesType = SeriesTypes.Line;
                    break;

                case "LineWidth":
                    if ( this.Graph != null )
                        this.Graph.LineWidth = this.SStyle.LineWidth;
                    if ( this.MinGraph != null )
                        this.MinGraph.LineWidth = this.SStyle.LineWidth;
                    if ( this.MaxGraph != null )
                        this.MaxGraph.LineWidth = this.SStyle.LineWidth;
                    break;
            }
        }

        /// <summary>
        /// Assigning a part runs the same hooks as a style swap, so an added MinMaxStyle drops the
        /// current min and max graphs and may request new ones.
        /// </summary>
        protected virtual void Style_MemberContentChanged( object sender , ContentChangedArgs<MeasurementMemberBase> e )
        {
            // Added parts are applied before removed ones; a removed part clears only the part in
            // use, so a new part of the same type stays.
            foreach ( var item in e.Added )
                if ( item is MinMaxStyle )
                    this.MMStyle = item as MinMaxStyle;
                else if ( item is CapStyle )
                    this.CStyle = item as CapStyle;
                else if ( item is SeriesStyle )
                    this.SStyle = (SeriesStyle)item;
            foreach ( var item in e.Removed )
                if ( ReferenceEquals( item , this.MMStyle ) )
                    this.MMStyle = null;
                else if ( ReferenceEquals( item , this.CStyle ) )
                    this.CStyle = null;
                else if ( ReferenceEquals( item , this.SStyle ) )
                    this.SStyle = null;
        }

        private void Style_PropertyChanged( object sender , PropertyChangedEventArgs e )
        {
            // Only a Visible change on the ChannelStyle is handled. It updates every existing
            // graph without a full restyle.
            if ( sender is ChannelStyle )
                switch ( e.PropertyName )
                {
                    case "Visible":
                        this.UpdateGraphVisibility( );
                        break;
                }
        }

        protected virtual void UpdateGraphVisibility( )
        {
            var visible = this.IsGraphVisible();
            if ( this.Graph != null )
                this.Graph.Visible = visible;
            if ( this.MinGraph != null )
                this.MinGraph.Visible = visible;
            if ( this.MaxGraph != null )
                this.MaxGraph.Visible = visible;
        }

        /// <summary>
        /// Without a ChannelStyle, graphs are shown.
        /// </summary>
        protected virtual Boolean IsGraphVisible( )
        {
            return this.Style == null || this.Style.Visible ;
        }

        /// <summary>
        /// Passes channel data on through the virtual RaiseNewData, with the presenter as sender.
        /// </summary>
        protected void Channel_NewData( object sender , AddDataEventArgs e )
        {
            this.RaiseNewData( e );
        }

        /// <summary>
        /// Clears the stored values of every existing graph; the graphs themselves stay in place.
        /// </summary>
        protected void Channel_ClearData( object sender , EventArgs e )
        {
            this.Graph?.ClearValues( );
            this.MinGraph?.ClearValues( );
            this.MaxGraph?.ClearValues( );
        }

        #endregion Member Events
    }
}
