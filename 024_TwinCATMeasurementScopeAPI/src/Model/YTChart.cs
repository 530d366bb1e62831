/*
 * Implements a time-based (YT) chart that keeps one shared TimeAxis across its axis groups and
 * fills in default axes, styles and updaters as members are added. It watches each acquisition
 * interpreter's acquisition so that channels carrying BIT data get the user's boolean fill mode.
 * Channel layers get a time offset from the anchor of their chart layer's RepeatDataCollector, and
 * this is recomputed whenever an anchor or layer changes. DisplayOverwriteMode goes through
 * validation, change events and the undo manager, and a slaved chart copies the value from its
 * master chart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;

namespace TwinCAT.Measurement.Scope.API.Model;

public class YTChart : ConnectableChart
{
	/// <summary>
	/// The one TimeAxis instance shared by all axis groups; assign it through the TimeAxis property
	/// so the change reaches the other groups.
	/// </summary>
	private TimeAxis _TimeAxis;

	private bool _displayOverwriteMode;

	/// <summary>
	/// Projects whose saved version is below this get the curve creator button enabled in
	/// UpdateVersion.
	/// </summary>
	internal static Version _MinCurveCreatorVersion = new Version(1, 0, 0, 1);

	/// <summary>
	/// Maps the overwrite flag to the communication display mode: false gives XT, true gives
	/// YTOverwrite.
	/// </summary>
	protected override Scope2.Communications.scopeDisplayModes _DisplayMode
	{
		get
		{
			if (!DisplayOverwriteMode)
			{
				return Scope2.Communications.scopeDisplayModes.XT;
			}
			return Scope2.Communications.scopeDisplayModes.YTOverwrite;
		}
	}

	protected override ButtonsEnabled MasterButtons
	{
		get
		{
			return ButtonsEnabled.AllYTMaster;
		}
	}

	protected override ButtonsEnabled Buttons
	{
		get
		{
			return ButtonsEnabled.AllYT;
		}
	}

	/// <summary>
	/// The setter reacts only to a new reference, so assigning the current axis again does nothing.
	/// </summary>
	private TimeAxis TimeAxis
	{
		get
		{
			return _TimeAxis;
		}
		set
		{
			if (value != _TimeAxis)
			{
				_TimeAxis = value;
				OnTimeAxisChanged();
			}
		}
	}

	protected override string ChannelHelpString => "ScopeView_YTChannel";

	protected override string AxisHelpString => "ScopeView_YTAxis";

	[Browsable(false)]
	public override ChartType ChartType => ChartType.YT;

	[RefreshProperties(RefreshProperties.All)]
	[ResourceCategory("Behaviour")]
	[ResourceDisplayName("YTChart.DisplayoverwriteMode")]
	[ResourceDescription("YTChart.DisplayoverwriteMode")]
	[ReadOnly(false)]
	[Browsable(true)]
	[Visible(true)]
	public bool DisplayOverwriteMode
	{
		get
		{
			return _displayOverwriteMode;
		}
		set
		{
			if (_displayOverwriteMode == value)
			{
				return;
			}
			// The command text shows the new value first and then the old one. If validation is
			// cancelled, the command is dropped and never appended.
			MeasurementCommand UndoRedoAction = new MeasurementCommand($"{Title}.DisplayOverwriteMode <{value}->{_displayOverwriteMode}>", base.Namespace);
			if (OnDisplayOverwriteModeValidating(value))
			{
				UndoRedoAction.PreValue = _displayOverwriteMode;
				UndoRedoAction.SetValue = value;
				// Undo and redo repeat the same changing/set/changed sequence as the direct set
				// below, so listeners see identical notifications either way.
				UndoRedoAction.UndoAction = delegate(object preVal)
				{
					OnBeforeDisplayOverwriteModeChanged();
					_displayOverwriteMode = (bool)preVal;
					OnDisplayOverwriteModeChanged();
				};
				UndoRedoAction.RedoAction = delegate(object setVal)
				{
					OnBeforeDisplayOverwriteModeChanged();
					_displayOverwriteMode = (bool)setVal;
					OnDisplayOverwriteModeChanged();
				};
				// The value is applied here, and the command is appended to the undo history only
				// after the change has been raised.
				OnBeforeDisplayOverwriteModeChanged();
				_displayOverwriteMode = value;
				OnDisplayOverwriteModeChanged();
				UndoRedoManager.Instance.Append(UndoRedoAction);
			}
		}
	}

	public event EventHandler<ValidatingEventArgs> DisplayOverwriteModeValidating;

	public event EventHandler DisplayOverwriteModeChanged;

	public YTChart()
	{
		Name = Resource.YTChart_YTChart_YT_Chart;
		_displayOverwriteMode = false;
		base.IsFileBased = false;
		base.FilePath = string.Empty;
		HelpString = "ScopeView_YTChart";
	}

	public YTChart(YTChart Chart)
		: base(Chart)
	{
	}

	/// <summary>
	/// Resets the axis maximum to DefaultDisplayWidth. It then swaps any different TimeAxis in each
	/// axis group for the shared one, so every group shows the same time axis. Groups that hold no
	/// TimeAxis are left unchanged.
	/// </summary>
	private void OnTimeAxisChanged()
	{
		if (TimeAxis != null)
		{
			TimeAxis.ManualMax = base.DefaultDisplayWidth;
			foreach (AxisGroup item in base.SubMember.OfType<AxisGroup>())
			{
				TimeAxis timeAxis = item.SubMember.OfType<TimeAxis>().FirstOrDefault();
				if (timeAxis != null && TimeAxis != timeAxis)
				{
					item.RemoveMember(timeAxis);
					item.AddMember(TimeAxis);
				}
			}
		}
	}

	/// <summary>
	/// Returns true unless some handler set Cancel on the event arguments.
	/// </summary>
	protected internal virtual bool OnDisplayOverwriteModeValidating(bool value)
	{
		ValidatingEventArgs e = new ValidatingEventArgs(value);
		this.DisplayOverwriteModeValidating?.Invoke(this, e);
		return !e.Cancel;
	}

	protected internal virtual void OnBeforeDisplayOverwriteModeChanged()
	{
		RaisePropertyChanging("DisplayOverwriteMode");
	}

	protected internal virtual void OnDisplayOverwriteModeChanged()
	{
		this.DisplayOverwriteModeChanged?.Invoke(this, EventArgs.Empty);
		// OnPropertyAttributesChanged follows the change notification so that attribute-driven
		// state, such as read-only flags, is refreshed.
		RaisePropertyChanged("DisplayOverwriteMode", true);
		OnPropertyAttributesChanged();
	}

	/// <summary>
	/// Writes the user-settings boolean fill mode into the channel's first SeriesStyle. It does
	/// nothing while cloning or reading XML, or when the style sets PreventAutoFillMode.
	/// </summary>
	private void SetFillModeBool(Channel channel)
	{
		ChannelStyle channelStyle = channel.Style;
		SeriesStyle seriesStyle = ((channelStyle != null) ? channelStyle.SubMember.OfType<SeriesStyle>().FirstOrDefault() : null);
		if (seriesStyle != null && !base.OnCloneOrReadXML && !seriesStyle.PreventAutoFillMode)
		{
			seriesStyle.FillMode = ScopeUserSettings.Instance.ChannelOptions.FillModeBool;
		}
	}

	/// <summary>
	/// Offset = chart anchor minus the anchor of the first RepeatDataCollector in the related chart
	/// layer. Example: chart anchor 1000 and collector anchor 400 give TimeOffset 600. Nothing
	/// happens while SuppressRefreshLayer is set; UpdateAfterSuppressRefreshLayer catches up
	/// afterwards.
	/// </summary>
	private void UpdateTimeOffset(ChannelLayer channelLayer)
	{
		if (!SuppressRefreshLayer && channelLayer != null)
		{
			RepeatDataCollector repeatDataCollector = (from x in GetChartLayers()
				where x.Guid == channelLayer.RelatedChartLayer
				select x).FirstOrDefault()?.FirstOrDefault<RepeatDataCollector>();
			if (repeatDataCollector != null)
			{
				channelLayer.TimeOffset = base.AnchorTimestamp - repeatDataCollector.AnchorTimestamp;
			}
		}
	}

	protected override void CreateIcon()
	{
		base.Icon = Resource.Chart;
	}

	/// <summary>
	/// Returns the width that actually applies. While data retrieval is suspended, it only flags a
	/// later refresh and returns the current width. Historical data uses the historical setter.
	/// Otherwise the display group is called only if it is offline or its width or resolution
	/// differs from the chart's.
	/// </summary>
	protected override long SetDisplayWidth(DisplayGroup displayGroup)
	{
		long num = base.DisplayWidth;
		if (displayGroup != null)
		{
			if (base.SuspendGetData)
			{
				_RefreshAfterSuspend = true;
				return num;
			}
			if (ContainsHistorical())
			{
				num = displayGroup.SetDisplayWidthHistorical(num, base.Resolution);
			}
			else if (!displayGroup.Live || displayGroup.DisplayWidth != base.DisplayWidth || displayGroup.Resolution != base.Resolution)
			{
				num = displayGroup.SetDisplayWidth(num, base.Resolution);
			}
		}
		return num;
	}

	/// <summary>
	/// Subscribes to the new master and copies its current overwrite mode at once.
	/// OnBeforeCMasterChartChanged removes the subscription from the old master.
	/// </summary>
	protected internal override void OnCMasterChartChanged()
	{
		if (CMasterChart is YTChart yTChart)
		{
			yTChart.DisplayOverwriteModeChanged += YTMasterChart_DisplayOverwriteChanged;
			YTMasterChart_DisplayOverwriteChanged(yTChart, EventArgs.Empty);
		}
		base.OnCMasterChartChanged();
	}

	protected override void OnSubMemberAdded(MeasurementMemberBase Added)
	{
		// Each axis group ends up with a TimeAxis and a ValueAxis. A group with no time axis gets
		// the shared one, created on first use.
		if (Added is AxisGroup axisGroup)
		{
			if (!axisGroup.SubMember.Any((MeasurementMemberBase x) => x is TimeAxis))
			{
				if (TimeAxis == null)
				{
					TimeAxis = new TimeAxis();
				}
				axisGroup.AddMember(TimeAxis);
			}
			if (axisGroup.SubMember.Any((MeasurementMemberBase x) => x is TimeAxis))
			{
				TimeAxis obj = axisGroup.SubMember.OfType<TimeAxis>().First();
				// If the group brought its own TimeAxis, the shared axis is replaced by it.
				// Setting the property runs OnTimeAxisChanged over the chart's axis groups.
				if (obj != TimeAxis)
				{
					// An axis whose Namespace is "Empty" is adopted as is; any other is cloned
					// recursively, so the shared axis is a separate instance.
					if (obj.Namespace != "Empty")
					{
						TimeAxis = (TimeAxis)obj.CloneRecursive();
					}
					else
					{
						TimeAxis = obj;
					}
				}
			}
			if (!axisGroup.SubMember.Any((MeasurementMemberBase x) => x is ValueAxis))
			{
				axisGroup.AddMember(new ValueAxis());
			}
		}
		else if (Added is TimeAxis timeAxis)
		{
			if (timeAxis != TimeAxis)
			{
				if (timeAxis.Namespace != "Empty")
				{
					TimeAxis = (TimeAxis)timeAxis.CloneRecursive();
				}
				else
				{
					TimeAxis = timeAxis;
				}
			}
		}
		else if (Added is RoundShape roundShape)
		{
			// A missing centre becomes a two-element array, { 0, 0 }.
			if (roundShape.Center == null)
			{
				roundShape.Center = new double[2];
			}
		}
		else if (Added is ChartStyle chartStyle)
		{
			if (!chartStyle.SubMember.Any((MeasurementMemberBase x) => x is ChartZoomStyle))
			{
				chartStyle.AddMember(new ChartZoomStyle());
			}
		}
		else if (Added is ChannelStyle channelStyle)
		{
			if (!channelStyle.SubMember.Any((MeasurementMemberBase x) => x is SeriesStyle))
			{
				channelStyle.AddMember(new SeriesStyle());
			}
			// MinMaxStyle and TimeShiftStyle are added only when the style belongs to a channel
			// inside an axis group.
			if (GetSubMember<AxisGroup, Channel>().Any((Channel x) => x.Contains(channelStyle, false)))
			{
				if (!channelStyle.Any<MinMaxStyle>())
				{
					channelStyle.AddMember(new MinMaxStyle());
				}
				if (!channelStyle.Any<TimeShiftStyle>())
				{
					channelStyle.AddMember(new TimeShiftStyle());
				}
			}
		}
		else if (Added is Channel channel)
		{
			// A YT channel accepts at most one interpreter.
			channel.MaxInterpreterCount = 1;
		}
		else if (Added is AcquisitionInterpreter acquisitionInterpreter)
		{
			// Interpreters that feed styles keep their usage; all others are forced to supply Y
			// values.
			if (acquisitionInterpreter.Usage != DataUsage.Style)
			{
				acquisitionInterpreter.Usage = DataUsage.Y;
			}
			acquisitionInterpreter.BeforeAcquisitionChanged += Ai_BeforeAcquisitionChanged;
			acquisitionInterpreter.AcquisitionChanged += Ai_AcquisitionChanged;
			// The direct call hooks DataTypeChanged on the current acquisition and applies the
			// boolean fill mode if the data is already BIT.
			Ai_AcquisitionChanged(acquisitionInterpreter, EventArgs.Empty);
		}
		else if (Added is SeriesStyle seriesStyle)
		{
			// Finds the channel that contains this style at any depth. Only BIT data on its first
			// interpreter triggers the boolean fill mode.
			Channel channel2 = subMember.OfType<AxisGroup>().SelectMany((AxisGroup x) => x.SubMember.OfType<Channel>()).FirstOrDefault((Channel y) => y.Contains(seriesStyle, recursive: true));
			if (channel2 != null)
			{
				AcquisitionInterpreter acquisitionInterpreter2 = channel2.SubMember.OfType<AcquisitionInterpreter>().FirstOrDefault();
				if (acquisitionInterpreter2 != null && acquisitionInterpreter2.Acquisition != null && acquisitionInterpreter2.Acquisition.DataType == Scope2DataType.BIT)
				{
					SetFillModeBool(channel2);
				}
			}
		}
		// The base handler runs after the type-specific defaults. The Position updater is then
		// added only to non-time markers that lack one, so re-adding a marker does not duplicate
		// it.
		base.OnSubMemberAdded(Added);
		if (Added is Marker marker && !(marker is TimeMarker) && !marker.SubMember.OfType<PropertyUpdater>().Any((PropertyUpdater x) => x.PropertyName == "Position"))
		{
			marker.AddMember(new PropertyUpdater("Position", Resource.Marker_Position_DisplayName, "Position"));
		}
	}

	protected override void OnSubMemberRemoved(MeasurementMemberBase Removed)
	{
		if (Removed is TimeAxis timeAxis)
		{
			// When the shared axis is removed, it falls back to the time axis of the first axis
			// group, or to null if there is none.
			if (timeAxis == TimeAxis)
			{
				TimeAxis = base.SubMember.OfType<AxisGroup>().FirstOrDefault()?.SubMember.OfType<TimeAxis>()
					.FirstOrDefault();
			}
		}
		else if (Removed is AcquisitionInterpreter acquisitionInterpreter)
		{
			// Order matters here. AcquisitionChanged is unhooked first, then the before-handler
			// detaches DataTypeChanged from the current acquisition, and finally the
			// before-handler itself is unhooked.
			acquisitionInterpreter.AcquisitionChanged -= Ai_AcquisitionChanged;
			Ai_BeforeAcquisitionChanged(acquisitionInterpreter, EventArgs.Empty);
			acquisitionInterpreter.BeforeAcquisitionChanged -= Ai_BeforeAcquisitionChanged;
		}
		base.OnSubMemberRemoved(Removed);
	}

	protected override void AddDataToChannel(Scope2.ScopeClient.DisplayFrameEventArgs.ChannelFrame frame, Direction direction, bool clearDisplay, long displayStartTime, long displayEndTime, Channel channel)
	{
		channel.AddYTData(new AddDataYTEventArgs(frame, direction, clearDisplay, displayStartTime, displayEndTime, -1));
	}

	protected override void AddDataToChannelLayer(Scope2.ScopeClient.DisplayFrameEventArgs.ChannelFrame frame, Direction direction, bool clearDisplay, long displayStartTime, long displayEndTime, ChannelLayer channelLayer)
	{
		channelLayer.AddYTData(new AddDataYTEventArgs(frame, direction, clearDisplay, displayStartTime, displayEndTime, -1));
	}

	public override void Validate()
	{
		base.Validate();
		foreach (AxisGroup item in base.SubMember.OfType<AxisGroup>())
		{
			item.Validate(ScopeDisplayModes.YT);
		}
	}

	protected internal override bool TryValidate(Channel ch)
	{
		return ch.TryValidate(ScopeDisplayModes.YT);
	}

	/// <summary>
	/// Enforces a minimum width of twice the sample width. Example: SampleWidth 10 and a requested
	/// 15 set DisplayWidth to 20 and return false, so the requested value is rejected in favour of
	/// the clamped one.
	/// </summary>
	protected internal override bool OnDisplayWidthValidating(long value)
	{
		bool result = base.OnDisplayWidthValidating(value);
		if (result && DisplayGroupChart != null && value < DisplayGroupChart.SampleWidth * 2)
		{
			base.DisplayWidth = DisplayGroupChart.SampleWidth * 2;
			return !result;
		}
		return result;
	}

	/// <summary>
	/// Keeps the shared time axis maximum in step with the default display width.
	/// </summary>
	protected internal override void OnDefaultDisplayWidthChanged()
	{
		if (TimeAxis != null)
		{
			TimeAxis.ManualMax = base.DefaultDisplayWidth;
		}
		base.OnDefaultDisplayWidthChanged();
	}

	/// <summary>
	/// Live charts have no mouse mode. Offline, a standalone chart pans in X and Y, while a chart
	/// with a master pans only in Y.
	/// </summary>
	protected internal override void OnLiveChanged()
	{
		base.OnLiveChanged();
		if (base.Live)
		{
			base.ActiveMouseMode = MouseModes.NONE;
		}
		else if (CMasterChart == null)
		{
			base.ActiveMouseMode = MouseModes.PANNING_XY;
		}
		else
		{
			base.ActiveMouseMode = MouseModes.PANNING_Y;
		}
	}

	/// <summary>
	/// The display width is reapplied and data fetched again only when the chart has a display
	/// group.
	/// </summary>
	protected internal override void OnResolutionChanged()
	{
		if (DisplayGroupChart != null)
		{
			SetDisplayWidth();
			GetDisplay();
		}
		base.OnResolutionChanged();
	}

	public override void UpdatePropertyAttributes()
	{
		base.UpdatePropertyAttributes();
		// The flag is read-only while a master is set, because
		// YTMasterChart_DisplayOverwriteChanged copies it from the master.
		SetReadOnly(base.MasterChart != Guid.Empty, "DisplayOverwriteMode");
	}

	protected internal override void OnBeforeCMasterChartChanged()
	{
		if (CMasterChart is YTChart yTChart)
		{
			yTChart.DisplayOverwriteModeChanged -= YTMasterChart_DisplayOverwriteChanged;
		}
		base.OnBeforeCMasterChartChanged();
	}

	protected override void _SetCopy(MeasurementMemberBase org)
	{
		base._SetCopy(org);
		if (org is YTChart yTChart)
		{
			// Copies the field directly, without validation, events or an undo entry.
			_displayOverwriteMode = yTChart.DisplayOverwriteMode;
		}
	}

	protected internal override void OnDisplayWidthChanged()
	{
		base.OnDisplayWidthChanged();
		// Gathers time markers not attached to an axis, both from chart-level marker containers
		// and from those inside axis groups, and repositions them for the new width.
		List<TimeMarker> list = new List<TimeMarker>();
		list.AddRange(base.SubMember.OfType<MarkerContainer>().SelectMany((MarkerContainer x) => x.SubMember.OfType<TimeMarker>())
			.Where((TimeMarker x) => !x.AttachToAxis));
		list.AddRange(subMember.OfType<AxisGroup>().SelectMany((AxisGroup x) => x.SubMember.OfType<MarkerContainer>())
			.SelectMany((MarkerContainer x) => x.SubMember.OfType<TimeMarker>())
			.Where((TimeMarker x) => !x.AttachToAxis).ToList());
		foreach (TimeMarker item in list)
		{
			UpdateTimeMarkerPosition(item);
		}
	}

	protected internal override IEnumerable<GraphFillMode> GetSupportedFillModes()
	{
		// Adds the three YT fill modes to whatever the base supports.
		return new List<GraphFillMode>(base.GetSupportedFillModes())
		{
			GraphFillMode.FromHorizontalZero,
			GraphFillMode.FromBottom,
			GraphFillMode.FromTop
		};
	}

	protected override InteractionType _PrepaireInteraction(object Element, uint KeyState)
	{
		if (Element is Sequence)
		{
			return InteractionType.Select;
		}
		return base._PrepaireInteraction(Element, KeyState);
	}

	protected override ButtonsEnabled _CreateEnabledButtons()
	{
		ButtonsEnabled buttonsEnabled = base._CreateEnabledButtons();
		// Zoom XY and unzoom are enabled for standalone charts and removed when a master chart is
		// set.
		buttonsEnabled = ((!(base.MasterChart == Guid.Empty)) ? (buttonsEnabled & ~ButtonsEnabled.ZoomXYButton & ~ButtonsEnabled.UnzoomButton) : (buttonsEnabled | ButtonsEnabled.ZoomXYButton | ButtonsEnabled.UnzoomButton));
		return buttonsEnabled;
	}

	protected override void UpdateVersion(Version currentVersion, Version actualVersion)
	{
		base.UpdateVersion(currentVersion, actualVersion);
		ChartMenuStyle chartMenuStyle = base.GetSubMember<ChartStyle, ChartMenuStyle>().FirstOrDefault();
		if (chartMenuStyle != null && currentVersion < _MinCurveCreatorVersion)
		{
			chartMenuStyle.EnabledButtons |= ButtonsEnabled.OpenCurveCreatorButton;
		}
	}

	/// <summary>
	/// In overwrite mode all channel values are cleared before the base scroll runs.
	/// </summary>
	protected override void _Scroll(bool forward, long shifttime)
	{
		if (DisplayOverwriteMode)
		{
			foreach (Channel channel in Channels)
			{
				channel.ClearValues();
			}
		}
		base._Scroll(forward, shifttime);
	}

	internal override int PrioSampleTimeIndex_MaxAcquisitions()
	{
		return 1;
	}

	private void YTMasterChart_DisplayOverwriteChanged(object sender, EventArgs e)
	{
		if (CMasterChart is YTChart yTChart)
		{
			DisplayOverwriteMode = yTChart.DisplayOverwriteMode;
		}
	}

	/// <summary>
	/// When user settings are enabled, the stored YT chart template is copied before the base
	/// defaults run.
	/// </summary>
	private protected override void InitDefault()
	{
		if (ScopeProjectBase.UseUserSettings)
		{
			_SetCopy(ScopeUserSettings.Instance.YTChart);
		}
		base.InitDefault();
	}

	protected override void AddedChartLayer(ChartLayer chartLayer)
	{
		base.AddedChartLayer(chartLayer);
		// Recomputes offsets only for channel layers linked to the newly added chart layer.
		foreach (ChannelLayer item in GetSubMember<AxisGroup, Channel>().GetSubMember((ChannelLayer x) => x.RelatedChartLayer == chartLayer.Guid))
		{
			UpdateTimeOffset(item);
		}
	}

	protected override void AddedChannelLayer(ChannelLayer channelLayer)
	{
		base.AddedChannelLayer(channelLayer);
		UpdateTimeOffset(channelLayer);
	}

	/// <summary>
	/// InsideDisplay is captured before the base handler runs. Only layers that were inside the
	/// display beforehand are trimmed or cleared afterwards.
	/// </summary>
	protected override void DataCollector_AnchorTimestampChanged(object sender, EventArgs e)
	{
		bool? nullable = null;
		ChartLayer chartLayer = null;
		if (sender is RepeatDataCollector dataCollector)
		{
			chartLayer = GetChartLayers().FirstOrDefault((ChartLayer x) => x.Contains(dataCollector, false));
			nullable = chartLayer?.InsideDisplay;
		}
		base.DataCollector_AnchorTimestampChanged(sender, e);
		foreach (ChannelLayer item in GetSubMember<AxisGroup, Channel>().GetSubMember<ChannelLayer>())
		{
			UpdateTimeOffset(item);
		}
		if (sender is RepeatDataCollector repeatDataCollector && chartLayer != null && nullable == true && repeatDataCollector.DisplayGroup != null)
		{
			foreach (Channel item2 in GetSubMember<AxisGroup, Channel>((Channel x) => x.Enabled))
			{
				ChannelLayer channelLayer = item2.FirstOrDefault((ChannelLayer x) => x.RelatedChartLayer == chartLayer.Guid);
				if (channelLayer != null)
				{
					// A layer still inside is trimmed to [anchor, anchor + visible width]; for
					// example, anchor 5000 and width 1000 keep 5000 to 6000. A layer that left the
					// display has its values cleared.
					if (chartLayer.InsideDisplay)
					{
						channelLayer.TrimYTData(repeatDataCollector.AnchorTimestamp, repeatDataCollector.AnchorTimestamp + repeatDataCollector.DisplayGroup.VisibleDisplayWidth);
					}
					else
					{
						channelLayer.ClearValues();
					}
				}
			}
		}
	}

	protected internal override void OnAnchorTimestampChanged()
	{
		base.OnAnchorTimestampChanged();
		foreach (ChannelLayer item in GetSubMember<AxisGroup, Channel>().GetSubMember<ChannelLayer>())
		{
			UpdateTimeOffset(item);
		}
	}

	protected override void UpdateAfterSuppressRefreshLayer()
	{
		base.UpdateAfterSuppressRefreshLayer();
		foreach (ChannelLayer item in GetSubMember<AxisGroup, Channel>().GetSubMember<ChannelLayer>())
		{
			UpdateTimeOffset(item);
		}
	}

	/// <summary>
	/// Detaches from the acquisition that is about to be replaced, so no stale DataTypeChanged
	/// subscription remains.
	/// </summary>
	private void Ai_BeforeAcquisitionChanged(object sender, EventArgs e)
	{
		if (sender is AcquisitionInterpreter acquisitionInterpreter && acquisitionInterpreter.Acquisition != null)
		{
			acquisitionInterpreter.Acquisition.DataTypeChanged -= Acquisition_DataTypeChanged;
		}
	}

	/// <summary>
	/// Hooks the new acquisition and, if it already carries BIT data, applies the boolean fill mode
	/// to the channel that holds this interpreter.
	/// </summary>
	private void Ai_AcquisitionChanged(object sender, EventArgs e)
	{
		if (sender is AcquisitionInterpreter acquisitionInterpreter && acquisitionInterpreter.Acquisition != null)
		{
			acquisitionInterpreter.Acquisition.DataTypeChanged += Acquisition_DataTypeChanged;
			if (acquisitionInterpreter.Acquisition.DataType == Scope2DataType.BIT)
			{
				Channel channel = SubMember.OfType<AxisGroup>().SelectMany((AxisGroup x) => x.SubMember.OfType<Channel>()).Where((Channel x) => x.SubMember.Contains(acquisitionInterpreter))
					.FirstOrDefault();
				if (channel != null)
				{
					SetFillModeBool(channel);
				}
			}
		}
	}

	private void Acquisition_DataTypeChanged(object sender, EventArgs e)
	{
		// Only a change to BIT matters; other data types return early.
		if (!(sender is Acquisition acquisition) || acquisition.DataType != Scope2DataType.BIT)
		{
			return;
		}
		// Applies the boolean fill mode to each channel directly under the chart, once per
		// interpreter that channel holds.
		foreach (Channel item in SubMember.OfType<Channel>())
		{
			foreach (AcquisitionInterpreter item2 in item.SubMember.OfType<AcquisitionInterpreter>())
			{
				if (item != null)
				{
					SetFillModeBool(item);
				}
			}
		}
	}
}
