/*
 * Models one X axis of a scope chart: a name, a style, an invert flag, a sort priority and a list
 * of channels. Each setter raises its change event only when the value really changes. Changes to
 * the name or invert flag, and to the sort priority once a parent chart is attached, set
 * UnsavedChanges, which also marks the parent chart dirty. Attaching a parent chart points the
 * style back at this axis and pushes the invert flag onto every X axis of every chart in the
 * parent's chart control. NewChannel needs an attached parent chart whose scope is in CONFIG
 * state.
 */
using System;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Tools;

namespace TwinCAT.Scope2.View.ScopeViewControlLib;

[Serializable]
public class ScopeViewControlXAxis : IScopeXAxis, IScopeStyled, IDisposable
{
	/// <summary>
	/// Shared by all instances and bumped once per construction, because every constructor chains
	/// to the default one, to number the default names.
	/// </summary>
	private static int Counter;

	private string name;

	private ScopeViewControlChart parentChart;

	private XAxisStyle style;

	private bool unsavedChanges;

	private object tag;

	private EventList<ScopeViewControlChannel> channels;

	private bool disposed;

	private bool invert;

	private int level;

	private int sortPriority;

	public string Name
	{
		get
		{
			return name;
		}
		set
		{
			if (name != value)
			{
				name = value;
				OnNameChanged();
			}
		}
	}

	[field: NonSerialized]
	public event EventHandler NameChanged;

	/// <summary>
	/// Title is an alias for Name, so a name change raises TitleChanged as well as NameChanged.
	/// </summary>
	protected virtual void OnNameChanged()
	{
		UnsavedChanges = true;
		if (this.NameChanged != null)
		{
			this.NameChanged(this, EventArgs.Empty);
		}

		if (this.TitleChanged != null)
		{
			this.TitleChanged(this, EventArgs.Empty);
		}
	}

	[field: NonSerialized]
	public event EventHandler TitleChanged;

	[System.Xml.Serialization.XmlIgnore]
	internal ScopeViewControlChart ParentChart
	{
		get
		{
			return parentChart;
		}
		set
		{
			if (parentChart != value)
			{
				parentChart = value;
				OnParentChartChanged();
			}
		}
	}

	[field: NonSerialized]
	internal event EventHandler ParentChartChanged;

	/// <summary>
	/// The invert flag is reapplied so that an axis inverted before attachment takes effect in the
	/// new parent's charts. Unlike the Invert setter, this path does not call RenewDisplay.
	/// </summary>
	protected virtual void OnParentChartChanged()
	{
		style.ParentAxis = this;
		if (this.ParentChartChanged != null)
		{
			this.ParentChartChanged(this, EventArgs.Empty);
		}

		if (ParentChart != null)
		{
			foreach (TwinCAT.Scope2.Charting.ChartingBase.Chart chart in ParentChart.ChartControl.Charts)
			{
				foreach (TwinCAT.Scope2.Charting.ChartingBase.Axis xAxis in chart.XAxes)
				{
					xAxis.Invert = invert;
				}
			}
		}
	}

	public XAxisStyle Style
	{
		get
		{
			return style;
		}
		set
		{
			if (style != value)
			{
				style = value;
				OnStyleChanged();
			}
		}
	}

	[field: NonSerialized]
	public event EventHandler StyleChanged;

	protected virtual void OnStyleChanged()
	{
		if (this.StyleChanged != null)
		{
			this.StyleChanged(this, EventArgs.Empty);
		}
	}

	[System.Xml.Serialization.XmlIgnore]
	public bool UnsavedChanges
	{
		get
		{
			return unsavedChanges;
		}
		set
		{
			if (unsavedChanges != value)
			{
				unsavedChanges = value;
				OnUnsavedChangesChanged();
			}
		}
	}

	[field: NonSerialized]
	public event EventHandler UnsavedChangesChanged;

	protected internal virtual void OnUnsavedChangesChanged()
	{
		// Only a change to true is passed up, so clearing this flag leaves the parent chart's flag
		// set.
		if (parentChart != null && unsavedChanges)
		{
			parentChart.UnsavedChanges = true;
		}

		if (this.UnsavedChangesChanged != null)
		{
			this.UnsavedChangesChanged(this, EventArgs.Empty);
		}
	}

	[System.Xml.Serialization.XmlIgnore]
	public object Tag
	{
		get
		{
			return tag;
		}
		set
		{
			if (tag != value)
			{
				tag = value;
				OnTagChanged();
			}
		}
	}

	[field: NonSerialized]
	public event EventHandler TagChanged;

	protected internal virtual void OnTagChanged()
	{
		if (this.TagChanged != null)
		{
			this.TagChanged(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// The mutable list, for code inside the assembly. Public callers get the read-only wrapper
	/// from Channels.
	/// </summary>
	internal EventList<ScopeViewControlChannel> InternChannels => channels;

	public System.Collections.ObjectModel.ReadOnlyCollection<ScopeViewControlChannel> Channels => channels.AsReadOnly();

	public bool Disposed => disposed;

	public ScopeViewControlXAxis()
	{
		style = new XAxisStyle();
		channels = new EventList<ScopeViewControlChannel>();
		// The assignment expression yields the incremented value, so the first axis is named
		// "X-Axis (1)".
		name = string.Format("X-Axis ({0})", Counter = Counter + 1);
		level = 3;
		sortPriority = -1;
	}

	/// <summary>
	/// Builds an axis from any IScopeXAxis. The style is assigned through the interface property,
	/// which wraps the source style in a new XAxisStyle instead of storing the source object. No
	/// parent chart exists yet, so setting Invert only records the flag, marks unsaved changes and
	/// raises InvertChanged.
	/// </summary>
	public ScopeViewControlXAxis(IScopeXAxis iaxis)
		: this()
	{
		((IScopeXAxis)this).Style = iaxis.Style;
		level = 3;
		sortPriority = iaxis.SortPriority;
		Invert = iaxis.Invert;
	}

	internal ScopeViewControlXAxis(ScopeViewControlChart parent)
		: this()
	{
		// This runs after the default constructor, so style is already non-null when
		// OnParentChartChanged sets its ParentAxis.
		ParentChart = parent;
		level = 3;
	}

	/// <summary>
	/// Disposing only records the disposed state and releases nothing.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
		disposed = true;
	}

	~ScopeViewControlXAxis()
	{
		Dispose(disposing: false);
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize(this);
	}

	IScopeXAxisStyle IScopeXAxis.Style
	{
		get
		{
			return style;
		}
		set
		{
			Style = new XAxisStyle(value);
		}
	}

	public bool Invert
	{
		get
		{
			return invert;
		}
		set
		{
			if (invert != value)
			{
				invert = value;
				if (ParentChart != null)
				{
					foreach (TwinCAT.Scope2.Charting.ChartingBase.Chart chart in ParentChart.ChartControl.Charts)
					{
						foreach (TwinCAT.Scope2.Charting.ChartingBase.Axis xAxis in chart.XAxes)
						{
							xAxis.Invert = invert;
						}
					}

					// Redraws the charts after their axes have been flipped.
					ParentChart.ChartOperating.RenewDisplay();
				}

				OnInvertChanged();
			}
		}
	}

	public event EventHandler InvertChanged;

	protected internal virtual void OnInvertChanged()
	{
		UnsavedChanges = true;
		if (this.InvertChanged != null)
		{
			this.InvertChanged(this, EventArgs.Empty);
		}
	}

	public override string ToString()
	{
		return Name;
	}

	public ScopeViewControlChannel NewChannel(IScopeChannel iChannel)
	{
		// The feature check runs before the state check. Both go through parentChart, so the axis
		// must be attached to a chart.
		parentChart.ParentScope.ValidateFeature("Add new channel from interface", Scope2ProductLevel.BASE, Scope2ProductLevel.BASE, Scope2ProductLevel.BASE, Scope2ProductLevel.BASE, Scope2ProductLevel.PROFESSIONAL);
		if (parentChart.ParentScope.State != ScopeViewControlStates.CONFIG)
		{
			throw new ScopeStateException(parentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
		}

		ScopeViewControlChannel scopeViewControlChannel = new ScopeViewControlChannel(iChannel);
		channels.Add(scopeViewControlChannel);
		UnsavedChanges = true;
		return scopeViewControlChannel;
	}

	[System.Xml.Serialization.XmlIgnore]
	public ILayoutEvents Settings => Style;

	[System.Xml.Serialization.XmlIgnore]
	public string Title
	{
		get
		{
			return Name;
		}
		set
		{
			Name = value;
		}
	}

	[System.Xml.Serialization.XmlIgnore]
	public int Level => level;

	public int SortPriority
	{
		get
		{
			return sortPriority;
		}
		set
		{
			if (sortPriority != value)
			{
				sortPriority = value;
				OnSortPriorityChanged();
			}
		}
	}

	public event EventHandler SortPriorityChanged;

	protected virtual void OnSortPriorityChanged()
	{
		// Before the axis is attached, a sort priority change does not count as an unsaved change.
		if (parentChart != null)
		{
			UnsavedChanges = true;
		}

		if (this.SortPriorityChanged != null)
		{
			this.SortPriorityChanged(this, EventArgs.Empty);
		}
	}

	[field: NonSerialized]
	public event EventHandler Selected;

	internal void RaiseSelected()
	{
		if (this.Selected != null)
		{
			this.Selected(this, EventArgs.Empty);
		}
	}
}
