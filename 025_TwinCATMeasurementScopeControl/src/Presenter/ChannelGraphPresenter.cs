/*
 * Binds one measurement channel to its graphs. New and cleared data from the channel reach the
 * presenter's events and graphs, its display color becomes the graph color, and its first
 * ChannelStyle supplies the style. Channel time requests from the main graph are answered directly
 * from the channel.
 */
namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Scope2.Charting.ChartingBase;

    internal class ChannelGraphPresenter : GraphPresenter
    {
        private Channel channel;

        /// <summary>
        /// Channel is hooked before Style is set. Only the first ChannelStyle sub-member is used;
        /// with none, Style stays null and UpdateStyle uses its defaults.
        /// </summary>
        internal ChannelGraphPresenter( Channel channel )
        {
            this.Channel = channel;
            this.Style = channel.GetSubMember<ChannelStyle>( ).FirstOrDefault( );
        }

        internal Channel Channel
        {
            get => this.channel;
            // Old channel handlers are removed before the field changes, so a replaced or cleared
            // channel no longer feeds this presenter.
            set
            {
                if ( ! ReferenceEquals( this.channel , value ) )
                {
                    if ( this.channel != null )
                        this.OnBeforeChannelChanged( );
                    this.channel = value;
                    this.OnChannelChanged( );
                }
            }
        }

        private void OnBeforeChannelChanged( )
        {
            this.Channel.NewData -= this.Channel_NewData;
            this.Channel.ClearData -= this.Channel_ClearData;
            this.Channel.DisplayColorChanged -= this.ChannelColorChanged;
        }

        private void OnChannelChanged( )
        {
            if ( this.Channel != null )
            {
                this.Channel.NewData += this.Channel_NewData;
                this.Channel.ClearData += this.Channel_ClearData;
                this.Channel.DisplayColorChanged += this.ChannelColorChanged;
            }
        }

        protected override MeasurementMemberBase Model => this.Channel;
        /// <summary>
        /// Reads the color from the held channel, not from the sender, and sets only the main
        /// graph's line color, with gray-out applied.
        /// </summary>
        protected void ChannelColorChanged( Object sender , System.EventArgs e )
        {
            if ( sender is MeasurementMemberBase item )
                this.SetColor( this.channel.DisplayColor );
        }

        /// <summary>
        /// Fills the time from the channel for the graph's position index. It is hooked after the
        /// base handler, so it runs second.
        /// </summary>
        protected void Graph_GetChannelTime( object sender , GetChannelTimeArgs e )
        {
            e.ChannelTime = this.Channel.GetChannelTime( e.PosIdx );
        }

        /// <summary>
        /// A time range highlights only that span through Hightlight. Any other args mark the whole
        /// graph as highlighted. Without a main graph nothing happens.
        /// </summary>
        internal virtual void Highlight( HighlightEventArgs highlightArgs )
        {
            if ( this.Graph != null )
            {
                if ( highlightArgs is HighlightTimeEventArgs time )
                    this.Graph.Hightlight( time.StartTime , time.EndTime );
                else
                    this.Graph.Highlighted = true;
            }
        }

        [SuppressMessage( "CodeQuality", "IDE0051:Remove unused private members" , Justification = "Designer" )]
        protected override void UpdateStyle( IGraph graph )
        {
            base.UpdateStyle( graph );
            this.UpdateColor( );
        }
        override protected void Dispose( Boolean disposing )
        {
            // Clearing Channel unhooks the channel events before the base releases the graphs.
            if ( !this.Disposed && disposing )
                this.Channel = null;
            base.Dispose( disposing );
        }

        [SuppressMessage( "CodeQuality", "IDE0051:Remove unused private members" , Justification = "Designer" )]
        protected override void UpdateColor( )
        {
            if ( this.channel != null )
            {
                this.SetColor( this.channel.DisplayColor );
                this.SetFillColor( this.SStyle?.FillColor ?? this.channel.DisplayColor );
                this.SetMarkColor( this.SStyle?.MarkColor ?? this.channel.DisplayColor );
            }
        }

        /// <summary>
        /// Unhooks this handler while Graph still holds the old graph, because the base disposes
        /// that graph afterwards.
        /// </summary>
        protected override void OnBeforeGraphChanged( )
        {
            this.Graph.GetChannelTime -= this.Graph_GetChannelTime;
            base.OnBeforeGraphChanged( );
        }

        /// <summary>
        /// The channel-time handler is added after the base has raised GraphChanged.
        /// </summary>
        protected override void OnGraphChanged( )
        {
            base.OnGraphChanged( );
            if ( this.Graph != null )
            {
                this.Graph.GetChannelTime += this.Graph_GetChannelTime;
            }
        }
    }
}
