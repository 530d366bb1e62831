/*
 * Holds the display settings of one scope Y axis and mirrors them onto the chart axis of the axis
 * it is attached to. Each setter ignores a value equal to the stored one, clamps or validates it,
 * stores it and calls its On…Changed method. That method pushes the value to ParentAxis.ChartAxis
 * when a parent is attached, sets UnsavedChanges on the parent and then raises the matching event.
 * Attaching a parent applies every stored setting at once, and applies them again whenever the
 * chart axis is placed into a chart. Colors are XML-serialized through their integer ARGB
 * properties, because the Color properties are ignored by the serializer.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.View.ScopeViewControlLib.Properties;
using ScaleModes = TwinCAT.Scope2.Communications.ScaleModes;
using ChartScaleModes = TwinCAT.Scope2.Charting.ChartingBase.ScaleModes;

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
	[Serializable]
	public class YAxisStyle : ICloneable, IScopeYAxisStyle, ILayoutEvents
	{
		private bool enabled = true;

		private bool visible = true;

		/// <summary>
		/// Plum works as an "unset" marker: when a parent axis is attached, a color still equal to
		/// Plum is replaced by the first entry of ColorTable, so an explicitly chosen Plum is
		/// replaced too.
		/// </summary>
		private Color color = Color.Plum;

		private bool useGrid = true;

		private int ticks = 10;

		private int lineWidth = 1;

		private bool autoscale = true;

		/// <summary>
		/// The axis bounds start at 0. OnAutoscaleChanged reads "both bounds are 0" as "no manual
		/// range set yet".
		/// </summary>
		private double axisMin;

		private double axisMax;

		private ScopeViewControlYAxis parentAxis;

		/// <summary>
		/// Sixteen gray ARGB entries until a parent exists. After that, the ColorTable getter
		/// overwrites them from the owning scope.
		/// </summary>
		private int[] colorTable;

		private bool showCursorValue = true;

		private Color gridColor = Color.Plum;

		private bool useSubGrid;

		private int subDivisions = 5;

		private int gridLineWidth = 1;

		private bool logarithmic;

		private string comment;

		private bool showName;

		/// <summary>
		/// The Precision setter keeps this between 3 and 15.
		/// </summary>
		private int precision = 6;

		/// <summary>
		/// This is the communications-layer enum. It is cast by numeric value to the charting enum
		/// when pushed to the chart axis.
		/// </summary>
		private ScaleModes scaleMode;

		private double aspectRatioScaleFactor;

		/// <summary>
		/// This is not serialized. Only an actual change of parent runs OnParentAxisChanged, which
		/// does the attach work.
		/// </summary>
		[XmlIgnore]
		public ScopeViewControlYAxis ParentAxis
		{
			get
			{
				return parentAxis;
			}
			internal set
			{
				if (parentAxis != value)
				{
					parentAxis = value;
					OnParentAxisChanged();
				}
			}
		}

		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				if (enabled != value)
				{
					enabled = value;
					OnEnabledChanged();
				}
			}
		}

		public bool Visible
		{
			get
			{
				return visible;
			}
			set
			{
				if (visible != value)
				{
					visible = value;
					OnVisibleChanged();
				}
			}
		}

		[XmlIgnore]
		public Color Color
		{
			get
			{
				return color;
			}
			set
			{
				if (color != value)
				{
					color = value;
					OnColorChanged();
				}
			}
		}

		/// <summary>
		/// This is the serialized form of Color as a 32-bit ARGB integer. For example, -16777216 is
		/// opaque black. Setting it goes through Color, so the change check and the event still
		/// apply.
		/// </summary>
		public int ColorValue
		{
			get
			{
				return Color.ToArgb();
			}
			set
			{
				Color = Color.FromArgb(value);
			}
		}

		public bool UseGrid
		{
			get
			{
				return useGrid;
			}
			set
			{
				if (useGrid != value)
				{
					useGrid = value;
					OnuseGridChanged();
				}
			}
		}

		/// <summary>
		/// Values below 1 are clamped to 1. For example, 0 or -5 both become 1, and no event fires
		/// if ticks is already 1.
		/// </summary>
		public int Ticks
		{
			get
			{
				return ticks;
			}
			set
			{
				if (value < 1)
				{
					value = 1;
				}
				if (ticks != value)
				{
					ticks = value;
					OnTicksChanged();
				}
			}
		}

		public int LineWidth
		{
			get
			{
				return lineWidth;
			}
			set
			{
				if (value < 1)
				{
					value = 1;
				}
				if (lineWidth != value)
				{
					lineWidth = value;
					OnLineWidthChanged();
				}
			}
		}

		public bool AutoScale
		{
			get
			{
				return autoscale;
			}
			set
			{
				if (autoscale != value)
				{
					// Under SynchronizeXY only autoscaling is allowed. Turning it off throws
					// before anything is stored.
					if (ScaleMode == ScaleModes.SynchronizeXY && !value)
					{
						throw new ScopeViewException($"Invalid property combination beteween 'ScaleMode' and the new 'AutoScale' value ({ScaleMode} / {value})");
					}
					autoscale = value;
					OnAutoscaleChanged();
				}
			}
		}

		public double AxisMin
		{
			get
			{
				return axisMin;
			}
			set
			{
				if (axisMin != value)
				{
					// Under SynchronizeXY the bound may only be reset to 0. Any other value throws
					// before storing.
					if (ScaleMode == ScaleModes.SynchronizeXY && value != 0.0)
					{
						throw new ScopeViewException($"The Min and Max properties can not be changed when 'ScaleMode' is {ScaleModes.SynchronizeXY}");
					}
					axisMin = value;
					OnAxisMinChanged();
				}
			}
		}

		public double AxisMax
		{
			get
			{
				return axisMax;
			}
			set
			{
				if (axisMax != value)
				{
					if (ScaleMode == ScaleModes.SynchronizeXY && value != 0.0)
					{
						throw new ScopeViewException($"The Min and Max properties can not be changed when 'ScaleMode' is {ScaleModes.SynchronizeXY}");
					}
					axisMax = value;
					OnAxisMaxChanged();
				}
			}
		}

		[XmlIgnore]
		public int[] ColorTable
		{
			get
			{
				// Each read refreshes the array from the owning scope's AxisColorTable. The loop
				// runs over the scope table's length and writes into the 16-slot array created by
				// the constructor.
				if (parentAxis != null)
				{
					for (int i = 0; i < parentAxis.ParentChart.ParentScope.AxisColorTable.Length; i++)
					{
						colorTable[i] = parentAxis.ParentChart.ParentScope.AxisColorTable[i].ToArgb();
					}
				}
				return colorTable;
			}
		}

		public bool ShowCursorValue
		{
			get
			{
				return showCursorValue;
			}
			set
			{
				if (showCursorValue != value)
				{
					showCursorValue = value;
					OnShowCursorValueChanged();
				}
			}
		}

		[XmlIgnore]
		public Color GridColor
		{
			get
			{
				return gridColor;
			}
			set
			{
				if (gridColor != value)
				{
					gridColor = value;
					OnGridColorChanged();
				}
			}
		}

		public int GridColorValue
		{
			get
			{
				return gridColor.ToArgb();
			}
			set
			{
				GridColor = Color.FromArgb(value);
			}
		}

		public int GridLineWidth
		{
			get
			{
				return gridLineWidth;
			}
			set
			{
				if (value < 1)
				{
					value = 1;
				}
				if (gridLineWidth != value)
				{
					gridLineWidth = value;
					OnGridLineWidthChanged();
				}
			}
		}

		public bool UseSubGrid
		{
			get
			{
				return useSubGrid;
			}
			set
			{
				if (useSubGrid != value)
				{
					useSubGrid = value;
					OnUseSubGridChanged();
				}
			}
		}

		public int SubDivisions
		{
			get
			{
				return subDivisions;
			}
			set
			{
				if (value < 1)
				{
					value = 1;
				}
				if (subDivisions != value)
				{
					subDivisions = value;
					OnSubDivisionsChanged();
				}
			}
		}

		public bool Logarithmic
		{
			get
			{
				return logarithmic;
			}
			set
			{
				if (logarithmic != value)
				{
					// Logarithmic scaling cannot be combined with SynchronizeXY. Enabling it in
					// that mode throws.
					if (ScaleMode == ScaleModes.SynchronizeXY && value)
					{
						throw new ScopeViewException($"Invalid property combination beteween 'ScaleMode' and the new 'Logarithmic' value ({ScaleMode} / {value})");
					}
					logarithmic = value;
					OnLogarithmicChanged();
				}
			}
		}

		public string Comment
		{
			get
			{
				return comment;
			}
			set
			{
				if (comment != value)
				{
					comment = value;
					OnCommentChanged();
				}
			}
		}

		public bool ShowName
		{
			get
			{
				return showName;
			}
			set
			{
				if (showName != value)
				{
					showName = value;
					OnShowNameChanged();
				}
			}
		}

		public int Precision
		{
			get
			{
				return precision;
			}
			set
			{
				if (precision != value)
				{
					// The range is checked only when the value actually changes, and both ends are
					// inclusive. For example, 3 and 15 are accepted, while 2 or 16 throw.
					if (value < 3 || value > 15)
					{
						throw new ScopeViewException(string.Format(Resources.Exception_Message_PropertyValueOutOfRange, value, "Precision", 3, 15));
					}
					precision = value;
					OnPrecisionChanged();
				}
			}
		}

		public ScaleModes ScaleMode
		{
			get
			{
				return scaleMode;
			}
			set
			{
				if (scaleMode != value)
				{
					scaleMode = value;
					OnScaleModeChanged();
				}
			}
		}

		public double AspectRatioScaleFactor
		{
			get
			{
				return aspectRatioScaleFactor;
			}
			set
			{
				if (aspectRatioScaleFactor != value)
				{
					aspectRatioScaleFactor = value;
					OnAspectRatioScaleFactorChanged();
				}
			}
		}

		/// <summary>
		/// Returns the attached parent axis, or null while the style is detached.
		/// </summary>
		public IScopeStyled ParentScopeStyled => parentAxis;

		public event EventHandler AxisMinChanged;

		public event EventHandler AxisMaxChanged;

		internal event EventHandler ParentAxisChanged;

		public event EventHandler EnabledChanged;

		public event EventHandler VisibleChanged;

		public event EventHandler ColorChanged;

		public event EventHandler useGridChanged;

		public event EventHandler TicksChanged;

		public event EventHandler LineWidthChanged;

		public event EventHandler AutoscaleChanged;

		public event EventHandler ShowCursorValueChanged;

		public event EventHandler GridColorChanged;

		public event EventHandler GridLineWidthChanged;

		public event EventHandler UseSubGridChanged;

		public event EventHandler SubDivisionsChanged;

		public event EventHandler LogarithmicChanged;

		public event EventHandler CommentChanged;

		public event EventHandler ShowNameChanged;

		public event EventHandler PrecisionChanged;

		public event EventHandler ScaleModeChanged;

		public event EventHandler AspectRatioScaleFactorChanged;

		/// <summary>
		/// Fills the table with gray so that ColorTable[0] has a value even before any scope
		/// supplies colors.
		/// </summary>
		public YAxisStyle()
		{
			colorTable = new int[16];
			for (int i = 0; i < colorTable.Length; i++)
			{
				colorTable[i] = Color.Gray.ToArgb();
			}
		}

		/// <summary>
		/// Copies through the public setters, so clamping, validation and change events all apply.
		/// ScaleMode is copied last, so the SynchronizeXY checks in the AutoScale, AxisMin, AxisMax
		/// and Logarithmic setters test this instance's current ScaleMode, not the source's. No
		/// parent axis is copied.
		/// </summary>
		public YAxisStyle(IScopeYAxisStyle iaxis)
			: this()
		{
			Visible = iaxis.Visible;
			Enabled = iaxis.Enabled;
			AutoScale = iaxis.AutoScale;
			AxisMax = iaxis.AxisMax;
			AxisMin = iaxis.AxisMin;
			ColorValue = iaxis.ColorValue;
			LineWidth = iaxis.LineWidth;
			ShowCursorValue = iaxis.ShowCursorValue;
			Ticks = iaxis.Ticks;
			UseGrid = iaxis.UseGrid;
			GridColorValue = iaxis.GridColorValue;
			GridLineWidth = iaxis.GridLineWidth;
			UseSubGrid = iaxis.UseSubGrid;
			SubDivisions = iaxis.SubDivisions;
			Logarithmic = iaxis.Logarithmic;
			Comment = iaxis.Comment;
			ShowName = iaxis.ShowName;
			Precision = iaxis.Precision;
			ScaleMode = iaxis.ScaleMode;
		}

		/// <summary>
		/// Attaching through the ParentAxis setter triggers OnParentAxisChanged, which applies
		/// colors and chart settings.
		/// </summary>
		internal YAxisStyle(ScopeViewControlYAxis parent)
			: this()
		{
			ParentAxis = parent;
		}

		/// <summary>
		/// Re-applies all settings when the chart axis gets a parent chart. Any exception thrown
		/// while doing so is caught and discarded, so the chart's event raiser never sees it.
		/// </summary>
		private void ChartAxis_ParentChanged(object sender, EventArgs e)
		{
			try
			{
				if (sender == parentAxis.ChartAxis && parentAxis.ChartAxis.ParentChart != null)
				{
					InitChartAxis();
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// On attach, replaces Plum colors with the scope's first axis color and pushes every
		/// setting when the chart axis already sits in a chart. It also subscribes to ParentChanged
		/// so the settings are pushed again on later placement. On detach (null), only the event is
		/// raised.
		/// </summary>
		protected virtual void OnParentAxisChanged()
		{
			if (parentAxis != null)
			{
				if (color == Color.Plum)
				{
					Color = Color.FromArgb(ColorTable[0]);
				}
				if (gridColor == Color.Plum)
				{
					GridColor = Color.FromArgb(ColorTable[0]);
				}
				if (parentAxis.ChartAxis.ParentChart != null)
				{
					InitChartAxis();
				}
				parentAxis.ChartAxis.ParentChanged += ChartAxis_ParentChanged;
			}
			if (this.ParentAxisChanged != null)
			{
				this.ParentAxisChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Enabled is not written to the chart axis here. The parent chart recomputes its axis
		/// layout instead.
		/// </summary>
		protected internal virtual void OnEnabledChanged()
		{
			if (parentAxis != null)
			{
				parentAxis.ParentChart.SetAxesLayout();
				parentAxis.UnsavedChanges = true;
			}
			if (this.EnabledChanged != null)
			{
				this.EnabledChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// After the chart axis visibility is changed, ForceDetermin is called on the chart
		/// control.
		/// </summary>
		protected internal virtual void OnVisibleChanged()
		{
			if (parentAxis != null)
			{
				parentAxis.ChartAxis.Visible = visible;
				parentAxis.UnsavedChanges = true;
				parentAxis.ParentChart.ChartControl.ForceDetermin();
			}
			if (this.VisibleChanged != null)
			{
				this.VisibleChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The axis title label follows the axis color.
		/// </summary>
		protected virtual void OnColorChanged()
		{
			if (parentAxis != null)
			{
				parentAxis.ChartAxis.Color = color;
				parentAxis.UnsavedChanges = true;
				parentAxis.ChartAxis.TitleLabel.Color = color;
			}
			if (this.ColorChanged != null)
			{
				this.ColorChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Grid settings reach the chart axis only once it has a parent chart. Until then they stay
		/// in the field and InitChartAxis applies them later.
		/// </summary>
		protected virtual void OnuseGridChanged()
		{
			if (parentAxis != null)
			{
				if (parentAxis.ChartAxis.ParentChart != null)
				{
					parentAxis.ChartAxis.Grid.Visible = useGrid;
				}
				parentAxis.UnsavedChanges = true;
			}
			if (this.useGridChanged != null)
			{
				this.useGridChanged(this, EventArgs.Empty);
			}
		}

		protected virtual void OnTicksChanged()
		{
			if (parentAxis != null)
			{
				parentAxis.ChartAxis.BaseTicks = ticks;
				parentAxis.UnsavedChanges = true;
			}
			if (this.TicksChanged != null)
			{
				this.TicksChanged(this, EventArgs.Empty);
			}
		}

		protected virtual void OnLineWidthChanged()
		{
			if (parentAxis != null)
			{
				parentAxis.ChartAxis.LineWidth = lineWidth;
				parentAxis.UnsavedChanges = true;
			}
			if (this.LineWidthChanged != null)
			{
				this.LineWidthChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Switches between autoscale and manual range. Turning autoscale on makes every channel
		/// grow-only and sets the chart mode to AutoGrowOnly. Turning it off disables grow-only and
		/// sets MinMax. In both cases a SynchronizeXY chart axis keeps its mode and gets no manual
		/// range.
		/// </summary>
		protected virtual void OnAutoscaleChanged()
		{
			if (parentAxis != null)
			{
				parentAxis.UnsavedChanges = true;
				if (autoscale)
				{
					foreach (ScopeViewControlChannel channel in parentAxis.Channels)
					{
						channel.ChartChannel.YGrowOnly = true;
					}
					if (parentAxis.ChartAxis.ScaleMode != ChartScaleModes.SynchronizeXY)
					{
						parentAxis.ChartAxis.ScaleMode = ChartScaleModes.AutoGrowOnly;
					}
					parentAxis.ChartAxis.Autoscale = autoscale;
				}
				else
				{
					// If no manual range was ever set, the currently displayed range is adopted.
					// For example, a display of -2 to 8 becomes axisMin -2 and axisMax 8. The
					// fields are written directly, so no AxisMin or AxisMax events fire and the
					// SynchronizeXY check is skipped.
					if (axisMax == 0.0 && axisMin == 0.0)
					{
						axisMin = parentAxis.ChartAxis.DisplayRange.Min.ExplicitDouble;
						axisMax = parentAxis.ChartAxis.DisplayRange.Max.ExplicitDouble;
					}
					foreach (ScopeViewControlChannel channel2 in parentAxis.Channels)
					{
						channel2.ChartChannel.YGrowOnly = false;
					}
					if (parentAxis.ChartAxis.ScaleMode != ChartScaleModes.SynchronizeXY)
					{
						parentAxis.ChartAxis.ScaleMode = ChartScaleModes.MinMax;
					}
					parentAxis.ChartAxis.Autoscale = autoscale;
				}
				// The stored bounds are handed over even when autoscale is on, so switching back
				// later restores them.
				if (parentAxis.ChartAxis.ScaleMode != ChartScaleModes.SynchronizeXY)
				{
					parentAxis.ChartAxis.ManualRange = new ValueRange(axisMin, axisMax);
				}
				parentAxis.ParentChart.ChartControl.ForceDetermin();
			}
			if (this.AutoscaleChanged != null)
			{
				this.AutoscaleChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The manual range is always rebuilt from both fields, so changing Min reuses the current
		/// Max, and vice versa.
		/// </summary>
		protected virtual void OnAxisMinChanged()
		{
			if (parentAxis != null)
			{
				parentAxis.ChartAxis.ManualRange = new ValueRange(axisMin, axisMax);
				parentAxis.ParentChart.ChartControl.ForceDetermin();
				parentAxis.UnsavedChanges = true;
			}
			if (this.AxisMinChanged != null)
			{
				this.AxisMinChanged(this, EventArgs.Empty);
			}
		}

		protected virtual void OnAxisMaxChanged()
		{
			if (parentAxis != null)
			{
				parentAxis.ChartAxis.ManualRange = new ValueRange(axisMin, axisMax);
				parentAxis.ParentChart.ChartControl.ForceDetermin();
				parentAxis.UnsavedChanges = true;
			}
			if (this.AxisMaxChanged != null)
			{
				this.AxisMaxChanged(this, EventArgs.Empty);
			}
		}

		protected virtual void OnShowCursorValueChanged()
		{
			if (parentAxis != null)
			{
				parentAxis.UnsavedChanges = true;
			}
			if (this.ShowCursorValueChanged != null)
			{
				this.ShowCursorValueChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// One color drives both the main grid and the subgrid.
		/// </summary>
		protected internal virtual void OnGridColorChanged()
		{
			if (parentAxis != null)
			{
				if (parentAxis.ChartAxis.ParentChart != null)
				{
					parentAxis.ChartAxis.Grid.Color = (parentAxis.ChartAxis.SubGrid.Color = gridColor);
				}
				parentAxis.UnsavedChanges = true;
			}
			if (this.GridColorChanged != null)
			{
				this.GridColorChanged(this, EventArgs.Empty);
			}
		}

		protected internal virtual void OnGridLineWidthChanged()
		{
			if (parentAxis != null)
			{
				if (parentAxis.ChartAxis.ParentChart != null)
				{
					parentAxis.ChartAxis.Grid.LineWidth = gridLineWidth;
				}
				parentAxis.UnsavedChanges = true;
			}
			if (this.GridLineWidthChanged != null)
			{
				this.GridLineWidthChanged(this, EventArgs.Empty);
			}
		}

		protected internal virtual void OnUseSubGridChanged()
		{
			if (parentAxis != null)
			{
				if (parentAxis.ChartAxis.ParentChart != null)
				{
					parentAxis.ChartAxis.SubGrid.Visible = useSubGrid;
				}
				parentAxis.UnsavedChanges = true;
			}
			if (this.UseSubGridChanged != null)
			{
				this.UseSubGridChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Values are only pushed when the chart axis is in a chart. InitChartAxis covers the other
		/// case.
		/// </summary>
		protected internal virtual void OnSubDivisionsChanged()
		{
			if (parentAxis != null)
			{
				if (parentAxis.ChartAxis.ParentChart != null)
				{
					parentAxis.ChartAxis.SubGrid.SubDivisions = subDivisions;
				}
				parentAxis.UnsavedChanges = true;
			}
			if (this.SubDivisionsChanged != null)
			{
				this.SubDivisionsChanged(this, EventArgs.Empty);
			}
		}

		protected internal virtual void OnLogarithmicChanged()
		{
			if (parentAxis != null)
			{
				parentAxis.ChartAxis.Logarithmic = logarithmic;
				parentAxis.ParentChart.ChartControl.ForceDetermin();
				parentAxis.UnsavedChanges = true;
			}
			if (this.LogarithmicChanged != null)
			{
				this.LogarithmicChanged(this, EventArgs.Empty);
			}
		}

		protected internal virtual void OnCommentChanged()
		{
			if (parentAxis != null)
			{
				parentAxis.UnsavedChanges = true;
			}
			if (this.CommentChanged != null)
			{
				this.CommentChanged(this, EventArgs.Empty);
			}
		}

		protected internal virtual void OnShowNameChanged()
		{
			if (parentAxis != null)
			{
				parentAxis.ChartAxis.TitleLabel.Enabled = showName;
				parentAxis.UnsavedChanges = true;
			}
			if (this.ShowNameChanged != null)
			{
				this.ShowNameChanged(this, EventArgs.Empty);
			}
		}

		protected internal virtual void OnPrecisionChanged()
		{
			if (parentAxis != null)
			{
				parentAxis.ChartAxis.MinDecimalPlaces = precision;
				parentAxis.UnsavedChanges = true;
			}
			if (this.PrecisionChanged != null)
			{
				this.PrecisionChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The cast maps each member to the charting enum member with the same underlying number.
		/// </summary>
		protected internal virtual void OnScaleModeChanged()
		{
			if (parentAxis != null)
			{
				parentAxis.ChartAxis.ScaleMode = (ChartScaleModes)scaleMode;
				parentAxis.UnsavedChanges = true;
			}
			if (this.ScaleModeChanged != null)
			{
				this.ScaleModeChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Unlike the other change handlers, this one is public. It reads through the property, not
		/// the field.
		/// </summary>
		public void OnAspectRatioScaleFactorChanged()
		{
			if (parentAxis != null)
			{
				parentAxis.ChartAxis.AspectRatioScaleFactor = AspectRatioScaleFactor;
				parentAxis.UnsavedChanges = true;
			}
			if (this.AspectRatioScaleFactorChanged != null)
			{
				this.AspectRatioScaleFactorChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Pushes every stored setting onto the chart axis. It needs parentAxis, and its ChartAxis
		/// with a parent chart, to be set. It runs on attach and on each ParentChanged.
		/// </summary>
		private void InitChartAxis()
		{
			Axis chartAxis = parentAxis.ChartAxis;
			chartAxis.Enabled = enabled;
			chartAxis.Visible = visible;
			chartAxis.Color = color;
			chartAxis.LineWidth = lineWidth;
			chartAxis.Grid.LineWidth = gridLineWidth;
			chartAxis.Grid.Color = (chartAxis.SubGrid.Color = gridColor);
			chartAxis.BaseTicks = ticks;
			chartAxis.Grid.Visible = useGrid;
			chartAxis.SubGrid.Visible = useSubGrid;
			chartAxis.SubGrid.SubDivisions = subDivisions;
			chartAxis.Logarithmic = logarithmic;
			chartAxis.Autoscale = autoscale;
			// A horizontal axis of an XY chart takes its range from SetXArrayRange(null) instead
			// of a scale mode. This branch casts the parent to ScopeViewControlArrayXAxis.
			if (parentAxis.ParentChart.ChartType == scopeDisplayModes.XY && chartAxis.Direction == System.Windows.Forms.Orientation.Horizontal)
			{
				((ScopeViewControlArrayXAxis)parentAxis).SetXArrayRange(null);
			}
			else
			{
				chartAxis.ScaleMode = (ChartScaleModes)scaleMode;
			}
			if (!autoscale)
			{
				chartAxis.ManualRange = new ValueRange(axisMin, axisMax);
			}
			chartAxis.TitleLabel.Text = parentAxis.Caption;
			// Replaces the title font with a new one of the same family and size.
			chartAxis.TitleLabel.Font = new Font(chartAxis.TitleLabel.Font.FontFamily, chartAxis.TitleLabel.Font.Size);
			chartAxis.TitleLabel.DrawStringFormat.Alignment = StringAlignment.Center;
			chartAxis.TitleLabel.Color = color;
			chartAxis.TitleLabel.Enabled = showName;
			chartAxis.MinDecimalPlaces = precision;
			// Subscribes again on every call, so each run of InitChartAxis adds one more handler.
			chartAxis.MouseClick += chartAxis_MouseClick;
			chartAxis.AspectRatioScaleFactor = AspectRatioScaleFactor;
		}

		/// <summary>
		/// A click on the chart axis selects the scope axis and marks the mouse event handled.
		/// Nothing happens while the style is detached.
		/// </summary>
		private void chartAxis_MouseClick(object sender, HandledMouseEventArgs e)
		{
			if (parentAxis != null)
			{
				parentAxis.RaiseSelected();
				e.Handled = true;
			}
		}

		/// <summary>
		/// Shows the parent axis name with a ".Style" suffix, or the type name when detached.
		/// </summary>
		public override string ToString()
		{
			if (parentAxis != null)
			{
				return parentAxis.Name + ".Style";
			}
			return "YAxisStyle";
		}

		/// <summary>
		/// Re-applies the scale and redraws. An array X axis keeps chart autoscale off and uses
		/// either the stored manual range or SetXArrayRange(null), then returns early. Other axes
		/// push autoscale and the range, rescale every channel and any overview channels, rescale
		/// the chart axis and redraw.
		/// </summary>
		public void Rescale()
		{
			if (parentAxis != null)
			{
				if (parentAxis is ScopeViewControlArrayXAxis)
				{
					parentAxis.ChartAxis.Autoscale = false;
					if (!autoscale)
					{
						parentAxis.ChartAxis.ManualRange = new ValueRange(axisMin, axisMax);
					}
					else
					{
						((ScopeViewControlArrayXAxis)(object)parentAxis).SetXArrayRange(null);
					}
					parentAxis.ParentChart.ChartControl.ForceDetermin();
					return;
				}
				parentAxis.ChartAxis.Autoscale = autoscale;
				parentAxis.ChartAxis.ManualRange = new ValueRange(axisMin, axisMax);
				foreach (ScopeViewControlChannel channel in parentAxis.Channels)
				{
					channel.ChartChannel.Rescale();
					if (channel.ChartChannelOverview != null)
					{
						channel.ChartChannelOverview.Rescale();
					}
					if (channel is ScopeViewControlXYChannel && ((ScopeViewControlXYChannel)channel).ChartChannelXOverview != null)
					{
						((ScopeViewControlXYChannel)channel).ChartChannelXOverview.Rescale();
					}
				}
				parentAxis.ChartAxis.ReScale();
				parentAxis.ParentChart.ChartControl.ForceDetermin();
				// An XY axis also rescales the style of its dependent X axis, so both axes of the
				// pair stay consistent.
				if (parentAxis is ScopeViewControlXYAxis)
				{
					((ScopeViewControlXYAxis)(object)parentAxis).DependentXAxis.Style.Rescale();
				}
			}
		}

		/// <summary>
		/// Works like Rescale's range step but leaves channels alone and does not redraw.
		/// </summary>
		internal void ResetScale()
		{
			if (parentAxis != null)
			{
				if (parentAxis is ScopeViewControlArrayXAxis)
				{
					parentAxis.ChartAxis.Autoscale = false;
					if (!autoscale)
					{
						parentAxis.ChartAxis.ManualRange = new ValueRange(axisMin, axisMax);
					}
					else
					{
						((ScopeViewControlArrayXAxis)(object)parentAxis).SetXArrayRange(null);
					}
				}
				else
				{
					parentAxis.ChartAxis.Autoscale = autoscale;
					parentAxis.ChartAxis.ManualRange = new ValueRange(axisMin, axisMax);
				}
			}
		}

		/// <summary>
		/// Non-array axes take their manual range from the chart axis's ConnectedRange instead of
		/// the stored bounds. The display is renewed only when the chart is not running live.
		/// </summary>
		internal void ResetScaleMax()
		{
			if (parentAxis != null)
			{
				if (parentAxis is ScopeViewControlArrayXAxis)
				{
					parentAxis.ChartAxis.Autoscale = false;
					if (!autoscale)
					{
						parentAxis.ChartAxis.ManualRange = new ValueRange(axisMin, axisMax);
					}
					else
					{
						((ScopeViewControlArrayXAxis)(object)parentAxis).SetXArrayRange(null);
					}
					if (!parentAxis.ParentChart.ChartOperating.Live)
					{
						parentAxis.ParentChart.ChartOperating.RenewDisplay();
					}
				}
				else
				{
					parentAxis.ChartAxis.Autoscale = autoscale;
					parentAxis.ChartAxis.ManualRange = parentAxis.ChartAxis.ConnectedRange;
					if (!parentAxis.ParentChart.ChartOperating.Live)
					{
						parentAxis.ParentChart.ChartOperating.RenewDisplay();
					}
				}
			}
		}

		/// <summary>
		/// The copy constructor produces a detached copy that fires no chart updates.
		/// </summary>
		public object Clone()
		{
			return new YAxisStyle(this);
		}

		/// <summary>
		/// Copies only appearance settings and ScaleMode. Visibility, enable state, range,
		/// autoscale, logarithmic mode, precision and comment are left unchanged. Each assignment
		/// goes through its setter and fires its event.
		/// </summary>
		public void ApplyStyles(IScopeYAxisStyle yAxisStyle)
		{
			Color = Color.FromArgb(yAxisStyle.ColorValue);
			GridColor = Color.FromArgb(yAxisStyle.GridColorValue);
			GridLineWidth = yAxisStyle.GridLineWidth;
			LineWidth = yAxisStyle.LineWidth;
			ShowName = yAxisStyle.ShowName;
			Ticks = yAxisStyle.Ticks;
			UseGrid = yAxisStyle.UseGrid;
			UseSubGrid = yAxisStyle.UseSubGrid;
			SubDivisions = yAxisStyle.SubDivisions;
			ScaleMode = yAxisStyle.ScaleMode;
		}
	}
}
