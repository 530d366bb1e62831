/*
 * Shows the whole recording in a small chart with a movable rectangle that marks a time window.
 * The constructor opens an XT display group on the parent's scope client, stores the recording's
 * start and end times, and builds a single chart. ChannelsChanged keeps one graph per client
 * channel in graphList, binds those channels to the group and asks it for the full recording. The
 * group answers through DisplayGroupDisplayEvent, which either moves the time axis or feeds values
 * into the graphs. Panning turns canvas pixels into fractions and then into absolute times for
 * RectanglePanningFinished, and SetRectangle(long, long) turns absolute times back into pixels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TwinCAT.Scope2.View.ScopeViewControlLib.Controls;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Tools;
using System.Drawing;

namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls
{
	public class ScopeViewChartDynamicOverview : UserControl
	{
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Created in InitializeComponent and filled by CreateChart. Every other method works only
		/// on Charts[0] and its first X and Y axis.
		/// </summary>
		private ChartControl chartControl;
		/// <summary>
		/// Holds the Graph information (ScopeClientChannel, GraphChannel)
		/// </summary>
		Dictionary<ClientChannel, IGraph> graphList;
		/// <summary>
		/// End value for the overview rectangle (absolut)
		/// </summary>
		long RectangleEnd;
		/// <summary>
		/// Start value for the overview rectangle (absolut)
		/// </summary>
		long RectangleStart;   
		/// <summary>
		/// Absolut start value for the recorded data
		/// </summary>
		long RecordStartTime;
		/// <summary>
		/// Absolut end value for the recorded data
		/// </summary>
		long RecordEndTime;
		/// <summary>
		/// The client display group
		/// </summary>
		DisplayGroup dg;
		/// <summary>
		/// Reference to the parent ScopeView
		/// </summary>
		ScopeViewControl parentScope;

		// This varaibles prevent a "zitter" effect of the panning rectangle
		// Sometimes TwinCAT Scope is not able to switch back to the old position due to rounding issues
		int OldRectangleXStart;
		/// <summary>
		/// Last end offset of the rectangle in pixels, measured from the canvas left edge like
		/// OldRectangleXStart.
		/// </summary>
		int OldRectangleXEnd;
		
		/// <summary>
		/// Raised at the end of each pan with absolute start and end times, each clamped to the
		/// recorded range.
		/// </summary>
		internal event EventHandler<OverViewRectangleChangedEventArgs> RectanglePanningFinished;

		/// <summary>
		/// Constructor
		/// </summary>
		public ScopeViewChartDynamicOverview(ScopeViewControl scope)
		{
			parentScope = scope;

			// The handler is attached before any GetDisplay call, so the first frame requested by
			// ChannelsChanged reaches DisplayGroupDisplayEvent.
			var groupNr = scope.ScopeClient.AddGroup(scopeDisplayModes.XT);
			dg = scope.ScopeClient.GetGroup(groupNr);
			dg.DisplayEvent += DisplayGroupDisplayEvent;

			// These two values are set only here, so every pixel, fraction and time conversion in
			// this class uses the recording span seen at construction.
			RecordStartTime = scope.ScopeClient.StartTime;
			RecordEndTime = scope.ScopeClient.EndTime;

			graphList = new Dictionary<ClientChannel, IGraph>();
			// Must run before CreateChart, because it creates chartControl.
			InitializeComponent();

			// create chart           
			this.CreateChart(scope.Operating.UseGraphic, RecordEndTime - RecordStartTime);

			// Init rectangle       
			RectangleStart = RecordStartTime;
			// The rectangle starts out covering the whole recording.
			RectangleEnd = RecordEndTime;           
		}

		/// <summary>
		/// Called by parent scope view if the channel list has changed
		/// </summary>
		internal void ChannelsChanged(EventList<ScopeViewControlChannel>.TCollection_Changed_EventArgs<ScopeViewControlChannel> e)
		{
			try
			{
				foreach (ScopeViewControlChannel channel in e.Removed)
				{
					// Array channels are skipped unless oversampling is forced, the same test that
					// makes AddValuesToGraph ignore them.
					if (!channel.Acquisition.IsArray || channel.Acquisition.ForceOversampling)
					{
						//remove from series
						if (graphList.ContainsKey(channel.ScopeClientChannel) && chartControl.Charts != null)
						{
							// The graph is taken off the chart before its dictionary entry goes,
							// and the channel is unbound so the group stops sending frames for it.
							chartControl.Charts[0].RemoveGraph(graphList[channel.ScopeClientChannel]);
							graphList.Remove(channel.ScopeClientChannel);
							dg.UnbindChannel(channel.ScopeClientChannel);
						}

						// remove also x values if available
						var XYchannel = channel as ScopeViewControlXYChannel;
						// An XY channel carries a second client channel for its X values, with its
						// own graph and binding.
						if (XYchannel != null)
							if (graphList.ContainsKey(XYchannel.XClientChannel) && chartControl.Charts != null)
							{
								chartControl.Charts[0].RemoveGraph(graphList[XYchannel.XClientChannel]);
								graphList.Remove(XYchannel.XClientChannel);
								dg.UnbindChannel(XYchannel.XClientChannel);
							}
					}

				}

				foreach (ScopeViewControlChannel channel in e.Added)
				{
					if (!channel.Acquisition.IsArray || channel.Acquisition.ForceOversampling)
					{
						// Create graph for new channel
						AddChannel(channel);

						// bind channel to scopeClient
						if (graphList.ContainsKey(channel.ScopeClientChannel))
							dg.BindChannel(channel.ScopeClientChannel);

						var XYchannel = channel as ScopeViewControlXYChannel;
						if (XYchannel != null && graphList.ContainsKey(XYchannel.XClientChannel))
							dg.BindChannel(XYchannel.XClientChannel);
					}
				}

				// The display width always spans the entire recording from its start, so the
				// overview shows everything. GetDisplay then leads to a DisplayEvent.
				dg.SetDisplayWidth(RecordEndTime - RecordStartTime, 1000);
				dg.Goto(RecordStartTime);
				dg.GetDisplay();
			}
			catch (Exception eEx)
			{
				// Exceptions go to the parent's error handler instead of propagating.
				parentScope.Errorhandler(eEx, ErrorType.Error);
			}
		}

		/// <summary>
		/// Event if panning of the rectangle is finished
		/// </summary>
		void Canvas_OverviewPanningFinished(object sender, OverviewPanningArgs e)
		{
			var PannedRectangle = e.PannedRectangle; 

			// Both values are offsets from the canvas left edge. "width" holds the end offset, not
			// the length. Example: canvas left 40, rectangle X 140 and width 100 give x = 100 and
			// width = 200.
			int x = PannedRectangle.X - chartControl.Charts[0].Canvas.CanvasRect.Left;
			int width = PannedRectangle.X + PannedRectangle.Width - chartControl.Charts[0].Canvas.CanvasRect.Left;

			bool forceSet = false;

			// A move of exactly one pixel against the last position is undone and a redraw is
			// forced, so rounding cannot make the rectangle jump back and forth between
			// neighbouring pixels.
			if (Math.Abs(OldRectangleXStart - x) == 1)
			{
				// prevent a zitter effect
				x = OldRectangleXStart; 
				forceSet = true;
			}
			OldRectangleXStart = x;

			if (Math.Abs(OldRectangleXEnd - width) == 1)
			{
				// prevent a zitter effect
				width = OldRectangleXEnd;
				forceSet = true;
			}
			OldRectangleXEnd = width;

			// Calculate the percentage in relation to the panned canvas with
			double PercentageRectangleStart = (double)(x) / (double)(chartControl.Charts[0].Canvas.CanvasRect.Width);
			// With a canvas 400 wide, offsets 100 and 200 give 0.25 and 0.5. A rectangle dragged
			// past either edge gives values below 0 or above 1.
			double PercentageRectangleEnd = (double)(width) / (double)(chartControl.Charts[0].Canvas.CanvasRect.Width);

			// Both fractions are clamped to 0..1.
			double WithinRangeLeft = PercentageRectangleStart < 0 ? 0 : PercentageRectangleStart;
			WithinRangeLeft = PercentageRectangleStart > 1 ? 1 : WithinRangeLeft;

			double WithinRangeRight = PercentageRectangleEnd > 1 ? 1 : PercentageRectangleEnd;
			WithinRangeRight = PercentageRectangleEnd < 0 ? 0 : WithinRangeRight;

			// Example: recording 0 to 1,000,000 with fractions 0.25 and 0.5 gives 250,000 and
			// 500,000.
			RectangleStart = PercentageToAbsolutPos(WithinRangeLeft);
			RectangleEnd = PercentageToAbsolutPos(WithinRangeRight);

			// Check if rectangle was moved not completely into chart canvas
			if (WithinRangeLeft != PercentageRectangleStart ||
				WithinRangeRight != PercentageRectangleEnd ||
				forceSet)
			{
				SetRectangle();

				// The stored pixel positions are kept inside the canvas after clamping.
				if (OldRectangleXEnd > chartControl.Charts[0].Canvas.CanvasRect.Width)
					OldRectangleXEnd = chartControl.Charts[0].Canvas.CanvasRect.Width;

				if (OldRectangleXStart < 0)
					OldRectangleXStart = 0;
			}
		
			if (RectanglePanningFinished != null)
				RectanglePanningFinished(this, new OverViewRectangleChangedEventArgs(RectangleStart, RectangleEnd));
		}

		/// <summary>
		/// Receives display events of DisplayGroup
		/// </summary>
		internal void DisplayGroupDisplayEvent(object sender, DisplayFrameEventArgs e)
		{
			try
			{
				// A time-only refresh just moves the axis range. Any other event carries values
				// for the graphs.
				if (e.RefreshTimeOnly)
				{
					// refresh time only
					SetTimeRange(e.StartRecordTime, e.EndTime);
				}
				else
				{
					// new display group
					NewDisplayFrame(e);
				}
			}
			catch (Exception eEx)
			{
				parentScope.Errorhandler(eEx, ErrorType.Error);
			}
		}

		/// <summary>
		/// Sets the rectangle to the actual time shift
		/// </summary>
		internal void SetRectangle(long AbsolutStart, long AbsolutEnd)
		{
			// AbsolutPosToPercetage clamps the given times into the recording, so times outside it
			// pin the rectangle to an edge.
			RectangleStart = AbsolutStart;
			RectangleEnd = AbsolutEnd;
			SetRectangle();
		}

		/// <summary>
		/// Sets the rectangle to the actual time shift
		/// </summary>
		private void SetRectangle()
		{
			// Does nothing before the chart exists.
			if (chartControl == null ||
				chartControl.Charts == null) return;

			// Refresh chart
			chartControl.InvokeDetermin();
			chartControl.Invalidate();
			chartControl.Update();
			chartControl.Refresh();

			if (chartControl.Charts.Count > 0)
			{
				// Calculte a percentage for start and end
				double PercentageStart = AbsolutPosToPercetage(RectangleStart);
				double percentage = AbsolutPosToPercetage(RectangleEnd) - PercentageStart;

				// calculate the new rectangle
				int w = (int)(chartControl.Charts[0].Canvas.CanvasRect.Width * percentage);
				int x = (int)(chartControl.Charts[0].Canvas.CanvasRect.Width * PercentageStart) + chartControl.Charts[0].Canvas.CanvasRect.Left;

				chartControl.Charts[0].Canvas.SetRectangle(new Rectangle(x, 0, w, chartControl.Charts[0].Canvas.Height), false);
			}
		}

		/// <summary>
		/// Sets the absolut time range of the chart
		/// </summary>
		private void SetTimeRange(long start, long end)
		{
			// CreateChart turns X autoscale off, so this manual range is what sets the visible
			// time span.
			chartControl.Charts[0].XAxes[0].ManualRange = new ValueRange(start, end);
			SetRectangle();
		}

		/// <summary>
		/// Sets values of display frame to chart
		/// </summary>
		private void NewDisplayFrame(DisplayFrameEventArgs e)
		{
			// refresh graph
			if(!e.RefreshTimeOnly)
			{
				// ClearDisplay empties every graph before the new frames are added.
				if(e.ClearDisplay)
				{
					// clear graphs
					foreach(KeyValuePair<ClientChannel, IGraph> pair in graphList)
					{
						pair.Value.ClearValues();
					}
				}		

				foreach(DisplayFrameEventArgs.ChannelFrame channelFrame in e.ChannelFrames)
				{
					// Frames without values are skipped, so Times is only indexed when values
					// exist.
					if(channelFrame.Values.Count > 0)
					{
						ClientChannel channel = channelFrame.Channel;
						
						// Update time range
						if(channelFrame.Times[channelFrame.Times.Count - 1] > chartControl.Charts[0].XAxes[0].ManualRange.Max.ExplicitDouble)
							SetTimeRange(RecordStartTime, channelFrame.Times[channelFrame.Times.Count - 1]);

						// Add new values to graph
						if(e.Forward)
						{
							if(!e.ClearDisplay)
							{
								// no clear graph is set. Thefore, the old values in the graph have to be cleared
								// in the region between start and end display
								if(channelFrame.Times[0] <= e.DisplayStartTime)
								{
									// clear all
									graphList[channel].ClearValues();
									graphList[channel].RemoveBeginRange(graphList[channel].Count);
								}
								else
								{
									graphList[channel].RemoveBeginSmallerX(e.DisplayStartTime);
									graphList[channel].RemoveEndGreaterX(channelFrame.Times[0]);
								}
							}
							// The channel must have an entry in graphList. ChannelsChanged binds
							// only channels that got a graph.
							AddValuesToGraph(channel, graphList[channel], channelFrame.Times, channelFrame.Values);	
						}
					}
				}
			}								
			// Run once after all channel frames have been applied.
			chartControl.ForceDetermin(false);		
		}

		/// <summary>
		/// Adds values to the graph
		/// </summary>
		private void AddValuesToGraph(ClientChannel channel, IGraph graph, List<long> times, List<object> values)
		{			            
			Acquisition acq = null;
			var chXY = channel.Tag as ScopeViewControlXYChannel;
			var chXYScopeClient = channel.Tag as ScopeViewControlChannel;
			// The X client channel of an XY channel uses XAcquisition. Any other client channel
			// uses its owner's Acquisition, found through its Tag.
			if (chXY != null && channel == chXY.XClientChannel)
			{
				acq = chXY.XAcquisition;
			}
			else if (chXYScopeClient != null && channel == chXYScopeClient.ScopeClientChannel)
			{
				acq = chXYScopeClient.Acquisition;
			}

			if (acq.IsArray && !acq.ForceOversampling)
				return;

			// Each case unboxes the values as the exact CLR type and casts the graph to the Graph
			// type that AddGraph created for the same data type, so both switches must stay in
			// step. Types not listed are ignored, matching AddGraph returning null.
			switch (acq.DataType)
			{
				case Scope2DataType.BIT:
					List<bool> bitVal = values.ConvertAll<bool>(v => (bool)v);
					(graph as Graph<long, bool>).AddRange(times, bitVal);
					break;
				// BIT_ARRAY_8 values are treated as single booleans, the same as BIT.
				case Scope2DataType.BIT_ARRAY_8:
					List<bool> boolVal = values.ConvertAll<bool>(v => (bool)v);
					(graph as Graph<long, bool>).AddRange(times, boolVal);
					break;
				case Scope2DataType.INT16:
					List<short> int16Val = values.ConvertAll<short>(v => (short)v);
					(graph as Graph<long, short>).AddRange(times, int16Val);
					break;
				case Scope2DataType.INT32:
					List<int> int32Val = values.ConvertAll<int>(v => (int)v);
					(graph as Graph<long, int>).AddRange(times, int32Val); 
					break;
				case Scope2DataType.INT64:
					List<long> int64Val = values.ConvertAll<long>(v => (long)v);
					(graph as Graph<long, long>).AddRange(times, int64Val);
					break;
				case Scope2DataType.INT8:
					List<sbyte> int8Val = values.ConvertAll<sbyte>(v => (sbyte)v);
					(graph as Graph<long, sbyte>).AddRange(times, int8Val);
					break;
				case Scope2DataType.REAL32:
					List<float> real32Val = values.ConvertAll<float>(v => (float)v);
					(graph as Graph<long, float>).AddRange(times, real32Val); ;
					break;
				case Scope2DataType.REAL64:
					List<double> real64Val = values.ConvertAll<double>(v => (double)v);
					(graph as Graph<long, double>).AddRange(times, real64Val);
					break;
				case Scope2DataType.UINT16:
					List<ushort> uint16Val = values.ConvertAll<ushort>(v => (ushort)v);
					(graph as Graph<long, ushort>).AddRange(times, uint16Val);
					break;
				case Scope2DataType.UINT32:
					List<uint> uint32Val = values.ConvertAll<uint>(v => (uint)v);
					(graph as Graph<long, uint>).AddRange(times, uint32Val);
					break;
				case Scope2DataType.UINT64:
					List<ulong> uint64Val = values.ConvertAll<ulong>(v => (ulong)v);
					(graph as Graph<long, ulong>).AddRange(times, uint64Val);
					break;
				case Scope2DataType.UINT8:
					List<byte> uint8Val = values.ConvertAll<byte>(v => (byte)v);
					(graph as Graph<long, byte>).AddRange(times, uint8Val);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Creates the chart
		/// </summary>
		private void CreateChart(Communications.GraphicLibrary graphLib, long RecordTime)
		{
			// Any charts already present are cleared, so Charts[0] is the only chart.
			chartControl.BackColor = Color.FromArgb(255, 225, 228, 232);
			chartControl.Charts.Clear();

			// The chart factory follows the parent's graphics setting: DirectX, otherwise GDI.
			if (graphLib == Communications.GraphicLibrary.DirectX)
				chartControl.Charts.Add(new Chart(chartControl, new TwinCAT.Scope2.Charting.ChartControlLib_DX.ChartFactory()));
			else
				chartControl.Charts.Add(new Chart(chartControl, new TwinCAT.Scope2.Charting.ChartControlLib_GDI.ChartFactory()));

			chartControl.Charts[0].Canvas.BackColor = Color.FromArgb(255, 238, 238, 238);
			// Enables the draggable overview rectangle on the canvas and hooks its pan-finished
			// event.
			chartControl.Charts[0].Canvas.DefaultMouseMode = MouseMode.Modify;
			chartControl.Charts[0].Canvas.UseOverviewRectangle = true;			
			chartControl.Charts[0].Canvas.OverviewPanningFinished += this.Canvas_OverviewPanningFinished;
		
			// X Axis
			chartControl.Charts[0].XAxes.Add(new Axis(Orientation.Horizontal));
			chartControl.Charts[0].YAxes.Add(new Axis(Orientation.Vertical));

			chartControl.Charts[0].XAxes[0].Visible = true;
			chartControl.Charts[0].XAxes[0].Invert = false;
			chartControl.Charts[0].XAxes[0].LabelFormatType = LabelFormatType.DateTime;

			// The label format depends on the recording length passed in.
			this.SetDateTimeCustomRange(RecordTime);
			

			// Y axis
			chartControl.Charts[0].YAxes[0].Visible = false;
			chartControl.Charts[0].YAxes[0].Autoscale = true;
			
			// Grids
			chartControl.Charts[0].XAxes[0].SubGrid.Visible = false;
			chartControl.Charts[0].YAxes[0].SubGrid.Visible = false;
			
			// X autoscale is off, so only SetTimeRange moves the range. Labels run from 0 to the
			// recording duration, not over absolute times.
			chartControl.Charts[0].XAxes[0].Autoscale = false;			
			chartControl.Charts[0].XAxes[0].LabelRange = new ValueRange(0, RecordTime);
			chartControl.Charts[0].XAxes[0].Color = Color.FromArgb(255, 47, 79, 79);
		}

		/// <summary>
		/// Defines several custom formats for the time axis labels
		/// </summary>
		private void SetDateTimeCustomRange(long recordTime)
		{
			// The thresholds are DateTime ticks of 100 ns: 864,000,000,000 is one day and
			// 36,000,000,000 is one hour. Example: a two-hour recording, 72,000,000,000 ticks,
			// gets "H:mm". Over a day, the date and time are split onto two lines.
			if (recordTime > 864000000000) //More than a day
			{
				chartControl.Charts[0].XAxes[0].DateTimeFormatString = "dd.MM.yy \n H:mm";
			}
			else if (recordTime > 36000000000) //More than an hour 
			{
				chartControl.Charts[0].XAxes[0].DateTimeFormatString = "H:mm";
			}
			else
			{
				chartControl.Charts[0].XAxes[0].DateTimeFormatString = "H:mm:ss";
			}
		}

		/// <summary>
		/// Adds a new channel to the chart
		/// </summary>
		private void AddChannel(ScopeViewControlChannel channel, bool addAcqEvent = true)
		{		
			// An existing graph for the channel is removed first, so adding a channel again
			// replaces its graph instead of adding a second one.
			if(graphList.ContainsKey(channel.ScopeClientChannel))
			{
				chartControl.Charts[0].RemoveGraph(graphList[channel.ScopeClientChannel]);
				graphList.Remove(channel.ScopeClientChannel);
			}
			IGraph g1 = AddGraph(channel.Acquisition);
			if(g1 != null)
			{
				g1.Color = channel.Style.Color;
				g1.LineWidth = 1f;				
				g1.Antialias = false;
				graphList.Add(channel.ScopeClientChannel, g1);
			}

			// progress XYChannel
			ScopeViewControlXYChannel XYChannel = channel as ScopeViewControlXYChannel;
			if(XYChannel != null)
			{
				if(graphList.ContainsKey(XYChannel.XClientChannel))
				{
					chartControl.Charts[0].RemoveGraph(graphList[XYChannel.XClientChannel]);
					graphList.Remove(XYChannel.XClientChannel);
				}

				IGraph g2 = AddGraph(XYChannel.XAcquisition);
				if(g2 != null)
				{					
					// The X-value graph takes the same color as the channel's main graph.
					g2.Color = channel.Style.Color;
					g2.LineWidth = 1f;				
					g2.Antialias = false;
					graphList.Add(XYChannel.XClientChannel, g2);
				}
			}
		}

		/// <summary>
		/// Adds the graph to the chart
		/// </summary>
		private IGraph AddGraph(Acquisition acq)
		{
			// The X type is always long time stamps and the Y type follows the data type. Both
			// graphs go on the first X and Y axis. Other data types return null.
			switch(acq.DataType)
			{
				case Scope2DataType.BIT_ARRAY_8:
					return chartControl.Charts[0].AddGraph<long, bool>(chartControl.Charts[0].XAxes[0], chartControl.Charts[0].YAxes[0]);
				case Scope2DataType.BIT:
					return chartControl.Charts[0].AddGraph<long, bool>(chartControl.Charts[0].XAxes[0], chartControl.Charts[0].YAxes[0]);
				case Scope2DataType.INT16:
					return chartControl.Charts[0].AddGraph<long, short>(chartControl.Charts[0].XAxes[0], chartControl.Charts[0].YAxes[0]);
				case Scope2DataType.INT32:
					return chartControl.Charts[0].AddGraph<long, int>(chartControl.Charts[0].XAxes[0], chartControl.Charts[0].YAxes[0]);
				case Scope2DataType.INT64:
					return chartControl.Charts[0].AddGraph<long, long>(chartControl.Charts[0].XAxes[0], chartControl.Charts[0].YAxes[0]);
				case Scope2DataType.INT8:
					return chartControl.Charts[0].AddGraph<long, sbyte>(chartControl.Charts[0].XAxes[0], chartControl.Charts[0].YAxes[0]);
				case Scope2DataType.REAL32:
					return chartControl.Charts[0].AddGraph<long, float>(chartControl.Charts[0].XAxes[0], chartControl.Charts[0].YAxes[0]);
				case Scope2DataType.REAL64:
					return chartControl.Charts[0].AddGraph<long, double>(chartControl.Charts[0].XAxes[0], chartControl.Charts[0].YAxes[0]);
				case Scope2DataType.UINT16:
					return chartControl.Charts[0].AddGraph<long, ushort>(chartControl.Charts[0].XAxes[0], chartControl.Charts[0].YAxes[0]);
				case Scope2DataType.UINT32:
					return chartControl.Charts[0].AddGraph<long, uint>(chartControl.Charts[0].XAxes[0], chartControl.Charts[0].YAxes[0]);
				case Scope2DataType.UINT64:
					return chartControl.Charts[0].AddGraph<long, ulong>(chartControl.Charts[0].XAxes[0], chartControl.Charts[0].YAxes[0]);
				case Scope2DataType.UINT8:
					return chartControl.Charts[0].AddGraph<long, byte>(chartControl.Charts[0].XAxes[0], chartControl.Charts[0].YAxes[0]);
			}
			return null;
		}
	
		/// <summary>
		/// Returns the absolut position of a certain percentage
		/// </summary>
		private long PercentageToAbsolutPos(double percent)
		{
			// The fraction is scaled over the recording span and clamped. Example: start 1,000,
			// end 5,000 and 0.5 give 3,000. Input below 0 or above 1 pins to start or end.
			long absoluteValue = RecordStartTime + (long)((RecordEndTime - RecordStartTime) * percent);
			if (absoluteValue < RecordStartTime) absoluteValue = RecordStartTime;
			if (absoluteValue > RecordEndTime) absoluteValue = RecordEndTime;
			return 	absoluteValue;    
		}

		/// <summary>
		/// Returns the percentage of a certain absolute position
		/// </summary>
		private double AbsolutPosToPercetage(long absolutPos)
		{
			// Results lie in 0..1. When start equals end, every position is caught by one of the
			// first two checks, so the division never divides by zero.
			if (absolutPos >= RecordEndTime)
				return 1.0;
			if (absolutPos <= RecordStartTime)
				return 0.0;
			return (double)(absolutPos - RecordStartTime) / (double)(RecordEndTime - RecordStartTime);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer container is disposed here.
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.chartControl = new TwinCAT.Scope2.Charting.ChartingBase.ChartControl();
			this.SuspendLayout();
			// 
			// chartControl
			// 
			this.chartControl.AutoRefresh = true;
			this.chartControl.BackColor = System.Drawing.SystemColors.Control;
			this.chartControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chartControl.GradientBackground = false;
			this.chartControl.LayoutCharts = TwinCAT.Scope2.Charting.ChartingBase.ChartControl.ChartLayout.Equal;
			this.chartControl.LayoutSuspended = false;
			this.chartControl.Location = new System.Drawing.Point(0, 0);
			this.chartControl.Margin = new System.Windows.Forms.Padding(2);
			this.chartControl.Name = "chartControl";
			this.chartControl.ResizeableCharts = false;
			this.chartControl.Size = new System.Drawing.Size(562, 488);
			this.chartControl.TabIndex = 0;
			// 
			// ScopeViewChartDynamicOverview
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.chartControl);
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "ScopeViewChartDynamicOverview";
			this.Size = new System.Drawing.Size(562, 488);
			this.ResumeLayout(false);

        }		
		#endregion
	}

	/// <summary>
	/// Provides data for the OverViewRectangleChanged event
	/// </summary>
	internal class OverViewRectangleChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Carries the absolute start and end times of the overview rectangle after panning.
		/// </summary>
		public OverViewRectangleChangedEventArgs(long Start, long End)
		{
			this.RectangleStart = Start;
			this.RectangleEnd = End;
		}

		public long RectangleStart { get; private set; }
		public long RectangleEnd { get; private set; }
	}
	
}	
