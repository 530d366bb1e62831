/*
 * Models one axis group inside a scope chart: a container that owns axes, channels, markers (held
 * in a marker container), shapes, styles and comments, and keeps them consistent with each other.
 * Most coordination runs through OnSubMemberAdded and OnSubMemberRemoved, which subscribe to and
 * unsubscribe from child events so that the displayed title, axis units, icon, marker positions
 * and channel chart positions are recomputed when children change. Public property setters follow
 * one pattern: a validating event that can veto, a changing notification, the field assignment, a
 * changed notification, and an undoable MeasurementCommand appended to UndoRedoManager. Drag and
 * drop is split into _PrepaireInteraction, which only classifies a dropped object, and _Copy or
 * _Move, which perform the change and stop and restart a live display around it. Validate checks
 * the axis set against the required layout of each display mode and throws on a mismatch.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Serialization;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.ControlBaseModels.MarkerTable;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;
using QuestionManager = TwinCAT.Measurement.ProjectBase.QuestionManager;
using CursorAlignment = TwinCAT.Measurement.ControlBaseModels.CursorAlignment;
using TwinCAT.Measurement.ProjectBase.Helper;
using TwinCAT.Measurement.Scope.API.Helper;

namespace TwinCAT.Measurement.Scope.API.Model
{
	/// <summary>
	/// Represents an Axisgroup
	/// </summary>
	public class AxisGroup : ScopeMemberContainerBase, IRptCloneInformation
	{
		/// <summary>
		/// Interpreter and offset captured in a PropertyChanging handler just before an offset
		/// changes; the matching OffsetChanged handler compares the sender with Item1 and uses
		/// Item2 as the old value to shift markers by the difference. It stays null until the first
		/// capture.
		/// </summary>
		private Tuple<AcquisitionInterpreter, double> oldOffset;
		/// <summary>
		/// Counterpart of oldOffset for scale factors: set in the PropertyChanging handlers and
		/// read by the ScaleResultChanged and ScaleFactorChanged handlers, which rescale marker
		/// positions by new divided by Item2.
		/// </summary>
		private Tuple<AcquisitionInterpreter, double> oldScaleFactor;

		[XmlIgnore]
		public MarkerControlStyle RefControlStyle;
		/// <summary>
		/// Re-entrancy guard shared by ChartPositionStyle_PositionChanged and
		/// UpdateSingleBarPosition. A position change sets a channel's SortPriority, which raises
		/// SortPriorityChanged and moves the position style. That move raises PositionChanged
		/// again. While the flag is set, the second handler does nothing, so the two cannot keep
		/// triggering each other.
		/// </summary>
		[XmlIgnore, System.ComponentModel.Browsable(false)]
		private bool insideOrderUpdate;

		/// <summary>
		/// Log-space position that M_AttachToAxisChanged uses for a marker sitting exactly at zero
		/// on a logarithmic axis, because Math.Log10(0) would give negative infinity.
		/// </summary>
		internal const double MinLogVal = -324d;

		private bool _Enabled;
		private UseTitleFrom _ShowTitle;
		private Guid _ChannelRelatedGuid;
		private string _ActualTitle;
		private Color _ForeColor;
		private Guid _CloneAncestorGuid;
		private bool _IsRptClone;

		/// <summary>
		/// Chains to the parameterless constructor first, so colors, title and user settings are in
		/// place before the channel is added and OnSubMemberAdded runs for it.
		/// </summary>
		internal AxisGroup(Channel channel)
			: this()
		{
			AddMember(channel);
		}

		/// <summary>
		/// The default divisions.
		/// </summary>
		[XmlIgnore, System.ComponentModel.Browsable(false)]
		internal int DefaultGridDivisions = 10;

		/// <summary>
		/// Backs CanShowTitle, which only controls whether the title-related properties appear in
		/// the property grid.
		/// </summary>
		private bool _CanShowTitle = true;

		/// <summary>
		/// The default display color for axis groups.
		/// </summary>
		public static Color DefaultDisplayColor = Color.FromArgb(238, 238, 238);

		/// <summary>
		/// Initializes a new instance of the <see cref="AxisGroup"/> class.
		/// </summary>
		public AxisGroup()
		{
			// Plum marks the color as not yet chosen. If copying the user-settings template leaves
			// it unchanged, and user settings are not being initialised, it is replaced by
			// DefaultDisplayColor below. ForeColor follows DisplayColor in the same way.
			this.DisplayColor = Color.Plum;
			this.ForeColor = this.DisplayColor;
			this._Enabled = true;
			this.Title = "Axis Group";
			this.Name = Properties.Resource.AxisGroup_AxisGroup_Axis_Group;
			this.SortPriority = -1;
			base.Suffix = ".svagroup";

			if (ScopeProjectBase.UseUserSettings)
			{
				// _SetCopy writes Enabled, ShowTitle, ChannelRelatedGuid and ForeColor straight
				// into the backing fields and then lets the base class copy its own state from the
				// template.
				this._SetCopy(ScopeUserSettings.Instance.AxisGroup);
			}
			// While the settings template itself is being built, the Plum values are kept, so they
			// can still be told apart from a user's choice later.
			if (!ScopeProjectBase.InitUserSettings)
			{
				if (this.DisplayColor == Color.Plum)
				{
					this.DisplayColor = AxisGroup.DefaultDisplayColor;
				}
				if(this.ForeColor == Color.Plum)
				{
					this.ForeColor = this.DisplayColor;	
				}
			}
			this.IsFileBased = false;
			this.FilePath = string.Empty;

			// Computed last, after ShowTitle, Title and Name hold their final values, so the
			// initial ActualTitle matches the chosen title mode.
			this.UpdateActualTitle();
		}



		/// <summary>
		/// Initializes a new instance of the <see cref="AxisGroup"/> class.
		/// </summary>
		/// <param name="org">The org.</param>
		public AxisGroup(AxisGroup org)
			: base(org)
		{

		}

		/// <summary>
		/// Raised only by the AddToMWindow menu command built in GetCommands.
		/// </summary>
		public event EventHandler AddToMarkerWindow;

		/// <summary>
		/// Raised by GetAllMarker when a full-project list is requested; handlers receive the list
		/// through MarkerCollectionEventArgs so markers from outside this group can be collected.
		/// </summary>
		internal event EventHandler<MarkerCollectionEventArgs> CollectAllMarker;

		/// <summary>
		/// Raised from _Copy when a dropped XML string parses into a highlight-range definition.
		/// </summary>
		internal event EventHandler<HighlightChannelRangeEventArgs> RaiseHighlightChannelRange;

		#region Properties

		/// <summary>
		/// Optional filter deciding which acquisition GUIDs may be used. It is passed on to each
		/// added channel and read through IsAllowedAcquisition.
		/// </summary>
		internal DelIsAllowedAcquistion _IsAllowedAcquistion { get; set; }

		protected bool IsAllowedAcquisition(Guid guid)
		{
			// With no filter assigned, every acquisition counts as allowed.
			return _IsAllowedAcquistion?.Invoke(guid) ?? true;
		}


        [System.ComponentModel.Browsable(false)]
		public IEnumerable<Channel> Channels
        {
            get 
			{ 
				// Evaluated lazily on each access and only looks at direct sub-members, so
				// channels nested inside other children are not included.
				return this.SubMember.OfType<Channel>();
            }
        }

        /// <summary>
        /// Gets the marker container.
        /// </summary>
        /// <value>The marker container.</value>
        private MarkerContainer _MarkerContainer
        {
            get
            {
                // Only the first marker container is used. _Copy and _Move create one on demand
                // when this returns null before adding markers to it.
                return this.subMember.OfType<MarkerContainer>().FirstOrDefault();
            }
        }



		#region DisplayColor
		/// <summary>
		/// Gets or sets the display color.
		/// </summary>
		/// <value>The display color.</value>
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[ResourceCategory("Appearance")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.ReadOnly(false)]
		[ResourceDisplayName("AxisGroup.CanvasColor")]
		[System.ComponentModel.Description("")]
		[Visible(true)]
		public override Color DisplayColor
		{
			get
			{
				// Overridden only to attach property-grid attributes; the value is stored by the
				// base class.
				return base.DisplayColor;
			}
			set
			{
				base.DisplayColor = value;

			}
		}

		#endregion

		#region Title
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[ResourceCategory("Common")]
		[System.ComponentModel.ReadOnly(false)]
		[Visible(true)]
		public override string Title
		{
			get
			{
				// Overridden only for its attributes; title changes still reach OnTitleChanged,
				// which refreshes ActualTitle when ShowTitle is True.
				return base.Title;
			}
			set
			{
				base.Title = value;
			}
		}
		#endregion



		#region Enabled

		/// <summary>
		/// Gets or sets a value indicating whether this instance is enabled.
		/// </summary>
		/// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[ResourceCategory("Common")]
		[ResourceDisplayName("AxisGroup.Enabled")]
		[ResourceDescription("AxisGroup.Enabled")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.ReadOnly(false)]
		public bool Enabled
		{
			get
			{
				return this._Enabled;
			}
			set
			{
				// Setting the current value again does nothing and records no undo step. The
				// command is built before validation but is only appended when no
				// EnabledValidating handler cancels. The undo and redo delegates repeat the
				// changing, assign, changed sequence, so listeners see the same notifications when
				// history is replayed.
				if (this._Enabled != value)
				{
					MeasurementCommand c = new MeasurementCommand(string.Format("{0}.Enabled <{1}->{2}>", this.Title, value, this._Enabled), this.Namespace);
					if (this.OnEnabledValidating(value))
					{
						c.PreValue = this._Enabled;
						c.SetValue = value;
						c.UndoAction = delegate(object preVal)
						{
							this.OnBeforeEnabledChanged();
							this._Enabled = (bool)preVal;
							this.OnEnabledChanged();
						};
						c.RedoAction = delegate(object setVal)
						{
							this.OnBeforeEnabledChanged();
							this._Enabled = (bool)setVal;
							this.OnEnabledChanged();
						};
						this.OnBeforeEnabledChanged();
						this._Enabled = value;
						this.OnEnabledChanged();
						UndoRedoManager.Instance.Append(c);
					}
				}
			}
		}

		/// <summary>
		/// Occurs when [enabled validating].
		/// </summary>
		public event EventHandler<TwinCAT.Measurement.ProjectBase.ValidatingEventArgs> EnabledValidating;

		/// <summary>
		/// Raises the <see cref="E:Enabled" /> event.
		/// </summary>
		protected internal virtual bool OnEnabledValidating(bool value)
		{
			// The new value is wrapped in event args so handlers can inspect it and set Cancel;
			// with no subscribers the change is accepted.
			TwinCAT.Measurement.ProjectBase.ValidatingEventArgs e = new TwinCAT.Measurement.ProjectBase.ValidatingEventArgs(value);
			if (this.EnabledValidating != null)
				this.EnabledValidating(this, e);
			// Validation succeeds when no handler set Cancel.
			return !e.Cancel;
		}

		/// <summary>
		/// Occurs when [enabled changed].
		/// </summary>
		public event EventHandler EnabledChanged;

		/// <summary>
		/// Raises the <see cref="E:EnabledChanged" /> event.
		/// </summary>
		protected internal virtual void OnBeforeEnabledChanged()
		{
			base.RaisePropertyChanging("Enabled");
		}

		/// <summary>
		/// Raises the <see cref="E:EnabledChanged" /> event.
		/// </summary>
		protected internal virtual void OnEnabledChanged()
		{
			if (this.EnabledChanged != null)
			{
				this.EnabledChanged(this, EventArgs.Empty);
			}
			base.RaisePropertyChanged("Enabled", true);
			// The icon is rebuilt because CreateIcon picks the disabled icon variants from
			// Enabled.
			this.RefreshIcon(false);
		}

		#endregion

		#region ShowTitle

		/// <summary>
		/// gets or sets a flag to diplay the title
		/// </summary>
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.ReadOnly(false), Visible(false)]
		[ResourceCategory("Common")]
		[ResourceDisplayName("AxisGroup.ShowTitle")]
		[ResourceDescription("AxisGroup.ShowTitle")]
		public UseTitleFrom ShowTitle
		{
			get
			{
				return this._ShowTitle;
			}
			set
			{
				// The equality check comes first, so the validating event is not raised for a
				// no-op assignment. Otherwise this follows the same validate, notify, assign,
				// notify and record sequence as Enabled.
				if (this._ShowTitle != value && this.OnShowTitleValidating(value))
				{
					MeasurementCommand c = new MeasurementCommand(string.Format("{0}.ShowTitle <{1}->{2}>", this.Title, value, this._ShowTitle), this.Namespace);
					c.PreValue = this._ShowTitle;
					c.SetValue = value;
					c.UndoAction = delegate(object preVal)
					{
						this.OnBeforeShowTitleChanged();
						this._ShowTitle = (UseTitleFrom)preVal;
						this.OnShowTitleChanged();
					};
					c.RedoAction = delegate(object setVal)
					{
						this.OnBeforeShowTitleChanged();
						this._ShowTitle = (UseTitleFrom)setVal;
						this.OnShowTitleChanged();
					};
					this.OnBeforeShowTitleChanged();
					this._ShowTitle = value;
					this.OnShowTitleChanged();
					UndoRedoManager.Instance.Append(c);
				}
			}
		}

		/// <summary>
		/// Occurs when [valueset validation].
		/// </summary>
		public event EventHandler<TwinCAT.Measurement.ProjectBase.ValidatingEventArgs> ShowTitleValidating;

		/// <summary>
		/// Called when [valueset validation].
		/// </summary>
		/// <returns>Sendability</returns>
		protected internal virtual bool OnShowTitleValidating(UseTitleFrom value)
		{
			return RaiseValidationEvent(this.ShowTitleValidating, value);
		}

		/// <summary>
		/// Occurs when [valueset changed].
		/// </summary>
		public event EventHandler ShowTitleChanged;

		/// <summary>
		/// Raises the <see cref="E:PreValueSetChanged" /> event.
		/// </summary>
		protected internal virtual void OnBeforeShowTitleChanged()
		{
			base.RaisePropertyChanging("ShowTitle");
		}

		/// <summary>
		/// Raises the <see cref="E:ShowTitleChanged" /> event.
		/// </summary>
		protected internal virtual void OnShowTitleChanged()
		{
			// OnPropertyAttributesChanged follows because the visibility of Title in the grid
			// depends on ShowTitle being True (see UpdatePropertyAttributes); ActualTitle is then
			// recomputed for the new mode.
			base.RaisePropertyChanged("ShowTitle", this.ShowTitleChanged, true);
			this.OnPropertyAttributesChanged();
			this.UpdateActualTitle();
		}

		#endregion

		#region AxisGroupNameSetter

		/// <summary>
		/// gets or sets a object to determine the displayed title of the axisgroup.
		/// </summary>
		/// <value>object of type <see cref="UseTitleFrom"/> or the guid of a channel.</value>
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[ResourceCategory("Common")]
		[ResourceDisplayName("AxisGroup.ShowTitle")]
		[ResourceDescription("AxisGroup.ShowTitle")]
		[System.ComponentModel.Browsable(true)]
		[Visible(true)]
		[System.ComponentModel.ReadOnly(false)]
		[XmlIgnore]
		[System.ComponentModel.TypeConverter(typeof(TwinCAT.Measurement.Scope.API.Converter.TitleFromAxisGroupWithChannelGuidConverter))]
		public object AxisGroupNameSetter
		{
			get
			{
				// A channel GUID is returned only when the title comes from a specific channel, so
				// the type converter can show either a title mode or that channel. A Channel mode
				// with no GUID reports just the mode.
				if (this.ShowTitle == UseTitleFrom.Channel && ChannelRelatedGuid != Guid.Empty)
				{
					return this.ChannelRelatedGuid;
				}
				else
				{
					return this.ShowTitle;
				}
			}
			set
			{
				// Accepts a UseTitleFrom value, a channel GUID, a Channel (reduced to its Guid by
				// a recursive call) or an int that is a defined UseTitleFrom value; any other type
				// is ignored without error. For a mode, the GUID is cleared before the mode is
				// set; for a GUID, the mode is set to Channel first. Each assignment goes through
				// its own undoable setter and recomputes ActualTitle.
				if (value is UseTitleFrom)
				{
					UseTitleFrom useTitle = (UseTitleFrom)value;
					this.ChannelRelatedGuid = Guid.Empty;
					this.ShowTitle = useTitle;
				}
				else if (value is Guid)
				{
					Guid newChannelGuid = (Guid)value;
					this.ShowTitle = UseTitleFrom.Channel;
					this.ChannelRelatedGuid = newChannelGuid;
				}
				else if (value is Channel)
				{
					AxisGroupNameSetter = ((Channel)value).Guid;
				}
				else if (value is int && Enum.IsDefined(typeof(UseTitleFrom), value))
				{
					ShowTitle = (UseTitleFrom)value;
				}
			}
		}
		#endregion

		#region ChannelGuid

		/// <summary>
		/// gets or sets the guid of the channel whose name is used as title
		/// </summary>
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.ReadOnly(false)]
		[System.ComponentModel.Browsable(false)]
		public Guid ChannelRelatedGuid
		{
			get
			{
				return this._ChannelRelatedGuid;
			}
			set
			{
				// Same guarded, undoable sequence as ShowTitle. Changing the GUID alone only
				// changes the displayed text when ShowTitle is Channel.
				if (this._ChannelRelatedGuid != value && this.OnChannelRelatedGuidValidating(value))
				{
					MeasurementCommand c = new MeasurementCommand(string.Format("{0}.ChannelRelatedGuid <{1}->{2}>", this.Title, value, this._ChannelRelatedGuid), this.Namespace);
					c.PreValue = this._ChannelRelatedGuid;
					c.SetValue = value;
					c.UndoAction = delegate(object preVal)
					{
						this.OnBeforeChannelRelatedGuidChanged();
						this._ChannelRelatedGuid = (Guid)preVal;
						this.OnChannelRelatedGuidChanged();
					};
					c.RedoAction = delegate(object setVal)
					{
						this.OnBeforeChannelRelatedGuidChanged();
						this._ChannelRelatedGuid = (Guid)setVal;
						this.OnChannelRelatedGuidChanged();
					};
					this.OnBeforeChannelRelatedGuidChanged();
					this._ChannelRelatedGuid = value;
					this.OnChannelRelatedGuidChanged();
					UndoRedoManager.Instance.Append(c);
				}
			}
		}

		/// <summary>
		/// Occurs when [valueset validation].
		/// </summary>
		public event EventHandler<TwinCAT.Measurement.ProjectBase.ValidatingEventArgs> ChannelRelatedGuidValidating;

		/// <summary>
		/// Called when [valueset validation].
		/// </summary>
		/// <returns>Sendability</returns>
		protected internal virtual bool OnChannelRelatedGuidValidating(Guid value)
		{
			// A non-empty GUID is refused unless a Channel with that Guid is found through
			// Any<Channel>. Guid.Empty is always allowed so the reference can be cleared. The
			// check is skipped while OnCloneOrReadXML is set.
			if (!this.OnCloneOrReadXML && value != Guid.Empty && !this.Any<Channel>(x => x.Guid == value))
			{
				return false;

			}
			// Registered ChannelRelatedGuidValidating handlers get the last word once the
			// membership check has passed.
			return RaiseValidationEvent(this.ChannelRelatedGuidValidating, value);
		}

		/// <summary>
		/// Occurs when [valueset changed].
		/// </summary>
		public event EventHandler ChannelRelatedGuidChanged;

		/// <summary>
		/// Raises the <see cref="E:PreValueSetChanged" /> event.
		/// </summary>
		protected internal virtual void OnBeforeChannelRelatedGuidChanged()
		{
			base.RaisePropertyChanging("ChannelRelatedGuid");
		}

		/// <summary>
		/// Raises the <see cref="E:ChannelRelatedGuidChanged" /> event.
		/// </summary>
		protected internal virtual void OnChannelRelatedGuidChanged()
		{
			base.RaisePropertyChanged("ChannelRelatedGuid", this.ChannelRelatedGuidChanged, true);
			// ActualTitle is recomputed so a Channel-mode title switches to the newly referenced
			// channel's name at once.
			this.UpdateActualTitle();
		}

		#endregion

		#region ActualTitle
		/// <summary>
		/// gets or sets an actual titel
		/// </summary>
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.Browsable(false)]
		[XmlIgnore]
		public string ActualTitle
		{
			get
			{
				return this._ActualTitle;
			}
			// Derived value: it is only assigned from the title-update helpers, records no undo
			// step and raises notifications only when the text really changes.
			private set
			{
				if (this._ActualTitle != value)
				{
					this.OnBeforeActualTitleChanged();
					this._ActualTitle = value;
					this.OnActualTitleChanged();
				}
			}
		}

		/// <summary>
		/// Raises the <see cref="E:PreValueSetChanged" /> event.
		/// </summary>
		protected internal virtual void OnBeforeActualTitleChanged()
		{
			base.RaisePropertyChanging("ActualTitle");
		}

		/// <summary>
		/// Occurs when [valueset changed].
		/// </summary>
		public event EventHandler ActualTitleChanged;

		/// <summary>
		/// Raises the <see cref="E:ActualTitleChanged" /> event.
		/// </summary>
		protected internal virtual void OnActualTitleChanged()
		{
			base.RaisePropertyChanged("ActualTitle", this.ActualTitleChanged, false);
		}

		#endregion

		#region CanShowTitle
		/// <summary>
		/// Specifies whether title of axisgroup can be set.
		/// </summary>
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.Browsable(false)]
		[XmlIgnore]
		internal bool CanShowTitle
		{
			get
			{
				return this._CanShowTitle;
			}
			// No undo and no validation; a change only refreshes the property attributes, which
			// hides or shows AxisGroupNameSetter and Title.
			set
			{
				if (this._CanShowTitle != value)
				{
					this._CanShowTitle = value;
					this.OnCanShowTitleChanged();
				}
			}
		}

		/// <summary>
		/// Raises the <see cref="E:ActualTitleChanged" /> event.
		/// </summary>
		protected internal virtual void OnCanShowTitleChanged()
		{
			this.OnPropertyAttributesChanged();
		}

		#endregion


		#region ForeColor

		/// <summary>
		/// Gets or sets the fore color of the canvas.
		/// </summary>
		/// <value>The fore color.</value>
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Browsable(false)]
		[XmlIgnore]
		public Color ForeColor
		{
			get
			{
				return this._ForeColor;
			}
			// Internal setter with the same validate and undo pattern as the public properties.
			// The constructor assigns it too, so construction itself passes through this path.
			internal set
			{
				if (this._ForeColor != value && this.OnForeColorValidating(value))
				{
					MeasurementCommand c = new MeasurementCommand(string.Format("{0}.ForeColor <{1}->{2}>", this.Title, value, this._ForeColor), this.Namespace);
					c.PreValue = this._ForeColor;
					c.SetValue = value;
					c.UndoAction = delegate(object preVal)
					{
						this.OnBeforeForeColorChanged();
						this._ForeColor = (Color)preVal;
						this.OnForeColorChanged();
					};
					c.RedoAction = delegate(object setVal)
					{
						this.OnBeforeForeColorChanged();
						this._ForeColor = (Color)setVal;
						this.OnForeColorChanged();
					};
					this.OnBeforeForeColorChanged();
					this._ForeColor = value;
					this.OnForeColorChanged();
					UndoRedoManager.Instance.Append(c);
				}
			}
		}

		/// <summary>
		/// Called when [forecolor validating].
		/// </summary>
		public event EventHandler<TwinCAT.Measurement.ProjectBase.ValidatingEventArgs> ForeColorValidating;

		/// <summary>
		/// Called when [forecolor validating].
		/// </summary>
		/// <param name="value">The new forecolor</param>
		/// <returns>Sendability</returns>
		protected internal virtual bool OnForeColorValidating(Color value)
		{
			return RaiseValidationEvent(this.ForeColorValidating, value);
		}

		/// <summary>
		/// Occurs when [forecolor changed].
		/// </summary>
		public event EventHandler ForeColorChanged;

		/// <summary>
		/// Raises the <see cref="E:BrushChanged" /> event.
		/// </summary>
		protected internal virtual void OnBeforeForeColorChanged()
		{
			base.RaisePropertyChanging("ForeColor");
		}

		/// <summary>
		/// Raises the <see cref="E:ForeColorChanged" /> event.
		/// </summary>
		protected internal virtual void OnForeColorChanged()
		{
			base.RaisePropertyChanged("ForeColor", this.ForeColorChanged, false);
		}
		#endregion




		#region CloneAncestorGuid


		/// <summary>
		/// description for stored ancestor guid
		/// </summary>
		[System.ComponentModel.Browsable(false), XmlIgnore]
		public Guid CloneAncestorGuid
		{		
			get
			{
				return this._CloneAncestorGuid;
			}
			// Plain stored GUID with a change notification only: no validation and no undo
			// command.
			set
			{
				if (this._CloneAncestorGuid != value)
				{
					this._CloneAncestorGuid = value;
					this.CloneAncestorGuidChanged();
				}
			}
		}

		public void CloneAncestorGuidChanged()
		{
			base.RaisePropertyChanged("CloneAncestorGuid", false);
		}

		#endregion

		#region IsRptClone


		/// <summary>
		/// Defines that this instance is a Report Clone
		/// </summary>
		[System.ComponentModel.Browsable(false), XmlIgnore]
		public bool IsRptClone
		{
			get
			{
				return this._IsRptClone;
			}
			// Like CloneAncestorGuid, this flag records no undo step and only raises a
			// property-changed notification on an actual change.
			set
			{
				if (this._IsRptClone != value)
				{
					this._IsRptClone = value;
					this.IsRptCloneChanged();
				}
			}
		}

		/// <summary>
		/// Is called when [report config property changed].
		/// </summary>
		public void IsRptCloneChanged()
		{
			base.RaisePropertyChanged("IsRptClone", false);
		}
		#endregion
		#endregion





		#region Methods

		/// <summary>
		/// Picks the icon from the axis layout, checked in this order: any TimeAxis, then any
		/// IndexAxis, then a ValueAxis with exactly one axis, then a ValueAxis with exactly two
		/// axes, then more than two axes, and otherwise the digital icon. Within a branch, Disabled
		/// wins over Invisible. For example, a disabled group with a TimeAxis and a hidden
		/// ValueAxis gets Y_Axis_Disabled. The XYZ branch has no disabled or invisible variant, and
		/// the digital branch has no invisible variant.
		/// </summary>
		protected override void CreateIcon()
		{
			// An axis counts as invisible only when its style explicitly says Visible == false; an
			// axis without a style counts as visible.
			bool axisInvisible = this.SubMember.OfType<Axis>().Any(x => x.Style?.Visible == false);

			if (this.SubMember.Any(x => x is TimeAxis))
			{
				if (!this.Enabled)
				{
					this.Icon = Properties.Resource.Y_Axis_Disabled;
				}
				else if (axisInvisible)
				{
					this.Icon = Properties.Resource.Y_Axis_Invisible;
				}
				else
				{
					this.Icon = Properties.Resource.Y_Axis;
				}
			}
			else if (this.SubMember.Any(x => x is IndexAxis))
			{
				if (!this.Enabled)
				{
					this.Icon = Properties.Resource.Array_Axis_Disabled;
				}
				else if (axisInvisible)
				{
					this.Icon = Properties.Resource.Array_Axis_Invisible;
				}
				else
				{
					this.Icon = Properties.Resource.Array_Axis;
				}
			}
			else if(this.SubMember.Any(x => x is ValueAxis) && this.SubMember.OfType<Axis>().Count() == 1)
			{
				if (!this.Enabled)
				{
					this.Icon = Properties.Resource.SingleBar_Axis_Disabled;
				}
				else if (axisInvisible)
				{
					this.Icon = Properties.Resource.SingleBar_Axis_Invisible;
				}
				else
				{
					this.Icon = Properties.Resource.SingleBar_Axis;
				}
			}
			else if (this.SubMember.Any(x => x is ValueAxis) && this.SubMember.OfType<Axis>().Count() == 2)
			{
				if (!this.Enabled)
				{
					this.Icon = Properties.Resource.XY_Axis_Disabled;
				}
				else if (axisInvisible)
				{
					this.Icon = Properties.Resource.XY_Axis_Invisible;
				}
				else
				{
					this.Icon = Properties.Resource.XY_Axis;
				}
			}
			else if (this.SubMember.OfType<Axis>().Count() > 2)
			{
				this.Icon =  Properties.Resource.XYZ_Axis;
			}
			else
			{
				if (!this.Enabled)
				{
					this.Icon = Properties.Resource.Digital_Axis_Disabled;
				}
				else
				{
					this.Icon = Properties.Resource.Digital_Axis;
				}
			}
		}

		#region Marker related

		/// <summary>
		/// Gets the nearest position.
		/// </summary>
		/// <param name="position">The position.</param>
		/// <returns>The nearest position</returns>
		private double GetNearestPosition(double position)
		{
			// Snaps a position to the nearest valid position for this group's channels. The same
			// method is handed to each marker as its GetNearestPosition delegate in
			// OnSubMemberAdded.
			return IndexMarkerPosHelper.GetNearestPosition(position, this.GetSubMember<Channel>());
		}


		/// <summary>
		/// Validates the marker positions.
		/// </summary>
		private void ValidateMarkerPositions()
		{
			// Re-snaps every marker in every marker container through GetNearestPosition. It runs
			// after a channel, an interpreter with an acquisition, or an IndexScaling is added,
			// and after an interpreter's acquisition changes. The switch may skip a marker before
			// snapping.
			foreach (MarkerContainer container in this.subMember.OfType<MarkerContainer>())
			{
				foreach (Marker item in container.SubMember.OfType<Marker>())
				{
					switch (item.Orientation)
					{
						case CursorAlignment.Vertical:
							if (this.SubMember.OfType<IndexAxis>().Select(x => x.Orientation == AxisOrientation.X).Count() < 1)
								continue;
							break;
						case CursorAlignment.Horizontal:
							if (this.SubMember.OfType<IndexAxis>().Select(x => x.Orientation == AxisOrientation.Y).Count() < 1)
								continue;
							break;
					}

					try
					{
						// Assigning Position can raise PositionValidating, which is handled by
						// Marker_PositionValidating. An InvalidMemberException for one marker is
						// written to the console and the loop moves on to the next marker.
						item.Position = this.GetNearestPosition(item.Position);
					}
					catch (InvalidMemberException e)
					{
						Console.Write(e);
					}
				}
			}
		}

		/// <summary>
		/// Gets the axis count by type.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns>Count of axis of askt type</returns>
		private int GetAxisCountByType<T>() where T : Axis
		{
			// Counts direct sub-members of type T, including subclasses of T. Validate uses these
			// counts for the per-mode axis rules.
			int count = 0;
			foreach (T member in this.SubMember.OfType<T>())
			{
				count++;
			}
			return count;
		}

		/// <summary>
		/// Checks if a position is already given to avoid to given twice the same position
		/// </summary>
		/// <param name="channel">The channel where the new position is given.</param>
		private void CheckDoubleOccupancy(Channel channel)
		{
			// When another channel's position style already holds the same Position as the given
			// channel's style, that other style is moved to the lowest free index. For example, if
			// the new channel sits at 1 and the others sit at 0, 1 and 3, the sorted list 0, 1, 3
			// first breaks at index 2, so the displaced style moves to 2. If the others were 0, 1
			// and 2, there is no gap and it moves to 3, the count.
			List<ChartPositionStyle> existingStyles = new List<ChartPositionStyle>();

			var cps = channel.GetAttachedPositionStyle();
			if (cps == null)
				return;

			ChartPositionStyle doubleOccupancy = null;
			foreach (var acq in this.SubMember
				.OfType<Channel>()
				.Where(x => x != channel))
			{
				var style = acq.GetAttachedPositionStyle();

				if (style != null)
				{
					existingStyles.Add(style);

					// If several other channels share the position, the last one found is the one
					// moved.
					if (style.Position == cps.Position)
					{
						doubleOccupancy = style;
					}
				}
			}

			if (doubleOccupancy == null)
				return;

			existingStyles = new List<ChartPositionStyle>(existingStyles.OrderBy(x => x.Position));
			for (int i = 0; i < existingStyles.Count(); i++)
			{
				if (existingStyles[i].Position != i)
				{
					// This assignment raises PositionChanged, which runs
					// ChartPositionStyle_PositionChanged for the displaced channel and may cascade
					// further. It can also be vetoed by ChartPositionStyle_PositionValidating when
					// the index is not below the channel count.
					doubleOccupancy.Position = i;
					return;
				}
			}
			doubleOccupancy.Position = existingStyles.Count();
		}

		/// <summary>
		/// Checks if all positions are continious
		/// </summary>
		private void CheckContinuousPositions()
		{
			// Renumbers all channel position styles to 0..n-1 while keeping their order; for
			// example positions 0, 2 and 5 become 0, 1 and 2. It runs after a position style or an
			// interpreter is removed, so the gap left behind is closed.
			ChartPositionStyle removed = null;
			List<ChartPositionStyle> existingStyles = new List<ChartPositionStyle>();

			foreach (var member in this.SubMember.OfType<Channel>())
			{
				ChartPositionStyle cps = member.GetAttachedPositionStyle();
				if (cps != null)
					existingStyles.Add(cps);
			}

			existingStyles = new List<ChartPositionStyle>(existingStyles.OrderBy(x => x.Position));

			for (int i = 0; i < existingStyles.Count(); i++)
			{
				if (existingStyles[i].Position != i && removed != existingStyles[i])
				{
					existingStyles[i].Position = i;
				}
			}
		}

		/// <summary>
		/// Moves the position of the sigle channel to a smaller positions.
		/// </summary>
		/// <param name="channel">The channel.</param>
		/// <param name="targetPosition">The target position.</param>
		private void MoveSingleChannelToSmallerPosition(Channel channel, int targetPosition)
		{
			// Steps the channel's position one index at a time toward targetPosition; despite the
			// name, it moves up as well as down. Each step raises PositionChanged, and
			// CheckDoubleOccupancy then swaps the channel with the one it lands on. Example:
			// channels at 0, 1, 2 and a new one at 3, target 1. The new one moves to 2 and the old
			// 2 is pushed to 3; then it moves to 1 and the old 1 goes to the free 2.
			var style = channel.GetAttachedPositionStyle();

			if (style != null)
			{
				int currVal = -1;
				// currVal holds the position before each step. If a step leaves Position
				// unchanged, for example because validation vetoed it, the loop stops instead of
				// spinning.
				while (style.Position < targetPosition && currVal != style.Position)
				{
					currVal = style.Position;
					style.Position++;
				}
				while (style.Position > targetPosition && currVal != style.Position)
				{
					currVal = style.Position;
					style.Position--;
				}
			}
		}



		/// <summary>
		/// Runs when a channel's position style changes. It first resolves any collision with
		/// another channel. Unless loading or already inside an order update, it then brings the
		/// channel's SortPriority in line with the new position, so sorting and chart position
		/// agree.
		/// </summary>
		private void ChartPositionStyle_PositionChanged(object sender, EventArgs e)
		{
			var cps = sender as ChartPositionStyle;
			if (cps != null)
			{
				// The owning channel is the one whose style contains this position style.
				var channel = this.FirstOrDefault<Channel>(x => x.Style != null && x.Style.Contains(cps, false));
				if (channel != null)
				{
					CheckDoubleOccupancy(channel);
					if (!this.OnCloneOrReadXML && !this.insideOrderUpdate)
					{
						try
						{
							this.insideOrderUpdate = true;
							// The channel's index in priority-and-name order is compared with its
							// chart position; SortPriority is recalculated only when they differ.
							var prioIndex = this.GetSubMember<Channel>().OrderBySortPrioAndName().ToList().IndexOf(channel);
							if (prioIndex != cps.Position)
							{
								this.SetUniqueChannelSortPrio(channel, this.CalcChannelSortPrio(cps));
							}
						}
						finally
						{
							this.insideOrderUpdate = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// Derives a SortPriority that places a channel at the given chart position. It uses one
		/// above the priority of the nearest channel positioned before it, otherwise one below the
		/// nearest channel after it, otherwise 10. Example: channels at positions 0 and 2 with
		/// priorities 5 and 9, target position 1: the previous channel gives 6. The channel that
		/// owns cps has exactly cps.Position, so neither strict comparison selects it.
		/// </summary>
		private int CalcChannelSortPrio(ChartPositionStyle cps)
		{
			var cpsChannels = this.GetSubMember<Channel>(x => x.GetAttachedPositionStyle() != null).OrderBy(x => x.GetAttachedPositionStyle().Position).ToList();
			var prevChannel = cpsChannels.LastOrDefault(x => x.GetAttachedPositionStyle().Position < cps.Position);
			if(prevChannel != null)
			{
				return prevChannel.SortPriority + 1;
			}
			var nextChannel = cpsChannels.FirstOrDefault(x => x.GetAttachedPositionStyle().Position > cps.Position);
			if(nextChannel != null)
			{
				return nextChannel.SortPriority - 1;
			}

			return 10;
		}

		/// <summary>
		/// Gives the channel sortPrio and, if another member already holds that value, shifts the
		/// consecutive run starting there up by one. Example: other members at 6, 7 and 9 with
		/// sortPrio 6. The run ends before 9 (7 + 1 &lt; 9), so 7 becomes 8, 6 becomes 7, and the
		/// channel takes 6. The 9 is left alone. Every MeasurementMemberBase sub-member is
		/// considered, not only channels.
		/// </summary>
		private void SetUniqueChannelSortPrio(Channel channel, int sortPrio)
        {
            var lowerPrioChannels = this
				.GetSubMember<MeasurementMemberBase>(x => x != channel && x.SortPriority >= sortPrio)
                .OrderBy(x => x.SortPriority)
                .ToList();
            if(lowerPrioChannels.Any() && lowerPrioChannels[0].SortPriority == sortPrio)
            {
                var diff = lowerPrioChannels.Count;
                for (int i = 1; i < lowerPrioChannels.Count; i++)
                {
                    if ((lowerPrioChannels[i - 1].SortPriority + 1 < lowerPrioChannels[i].SortPriority))
                    {
                        diff = i;
                        break;
                    }
                }
                // Incrementing from the end of the run backwards keeps two members from briefly
                // sharing a priority while they are shifted.
                for (int j = diff - 1; j >= 0; j--)
                {
                    lowerPrioChannels[j].SortPriority++;
                }
            }
			channel.SortPriority = sortPrio;
        }

		private void ChartPositionStyle_PositionValidating(object sender, ValidatingEventArgs e)
		{
			// A position is rejected unless it is below the number of channels; with three
			// channels only 0, 1 and 2 pass.
			e.Cancel = this.subMember.OfType<Channel>().Count() <= (int)e.Value;
		}


		/// <summary>
		/// create a time or value marker
		/// </summary>
		/// <param name="cursorAlignment"></param>
		/// <param name="asTimeOrientation">for better understanding in YT: vertical is the normal orientation for a time marker</param>
		private void _CreateMarker(CursorAlignment cursorAlignment, bool asTimeOrientation)
        {
            // A TimeMarker is created when asTimeOrientation is set, otherwise a plain Marker. The
            // marker is attached only if a marker container already exists.
            Marker m = null;
            if (asTimeOrientation)
            {
                m = new TimeMarker();
            }
            else
            {
                m = new Marker();
            }
            m.Orientation = cursorAlignment;

            MarkerContainer markerContainer = this.subMember.OfType<MarkerContainer>().FirstOrDefault();
            if (markerContainer != null)
            {
                markerContainer.AddMember(m);
            }

            if (!asTimeOrientation)
            {
                // A vertical marker is paired with the X range axis and a horizontal marker with
                // the Y range axis.
                var refAxis = this.subMember.OfType<MinMaxRangeAxis>()
                     .FirstOrDefault(
                         x => (((MinMaxRangeAxis)x).Orientation == AxisOrientation.X && m.Orientation == CursorAlignment.Vertical || ((MinMaxRangeAxis)x).Orientation == AxisOrientation.Y && m.Orientation == CursorAlignment.Horizontal)
                     );
                if (refAxis != null)
                {
					double min = 0, max = 0;
                    // Centring only happens for a marker still at position 0 and only when the
                    // axis supplies its display range.
                    if (refAxis != null && refAxis.GetDisplayRange != null && m.Position == 0)
					{
						refAxis.GetDisplayRange(out min, out max);

						// On a logarithmic axis the range is in log10 units. Example: min -1 and
						// max 3 give the range 0.1 to 1000. Zero lies outside it, so the marker
						// goes to 10^1 = 10.
						if (refAxis.Logarithmic)
						{
							double logMin = Math.Pow(10, min);
							double logMax = Math.Pow(10, max);

							if (m.Position < logMin || m.Position > logMax)
							{
								m.Position = Math.Pow(10, min + (max - min) / 2);
							}
						}
						else
						{
							// On a linear axis the marker moves to the midpoint only when 0 is
							// outside the range. For min 2 and max 10 it becomes 6; for min -5 and
							// max 5 it stays at 0.
							if (m.Position < min || m.Position > max)
							{
								m.Position = min + (max - min) / 2; //Symetrisch Min/Max
							}
						}
					}
                }

            }
        }

		/// <summary>
		/// Adds the configurated channel.
		/// </summary>
		private void _AddConfiguratedChannel(object none)
		{
			// Menu callback for NewChannel; its argument is ignored.
			this.AddMember(this.CreateConfiguratedChannel());
		}

		#region Eventhandler

		/// <summary>
		/// Completes a newly added shape: it gets a ShapeStyle if it has none, then the property
		/// updaters for its concrete shape type. Each piece is added only when missing, so shapes
		/// that already carry them, for example copies or loaded shapes, are not given duplicates.
		/// </summary>
		private void addedShape(ScopeShape scopeShape)
		{
			if (!scopeShape.SubMember.Any(x => x is ShapeStyle))
			{
				scopeShape.AddMember(new ShapeStyle());
			}

			AngularShape angularShape;
			RoundShape roundShape;
			if (((angularShape = scopeShape as AngularShape) != null))
			{
				addedAngularShape(angularShape);
			}
			else if (((roundShape = scopeShape as RoundShape) != null))
			{
				addedRoundShape(roundShape);
			}
		}

		private void addedAngularShape(AngularShape angularShape)
		{
		    // Angular shapes get updaters for their X and Y offsets and scale factors, each
		    // identified by PropertyName.
		    if (!angularShape.SubMember.OfType<PropertyUpdater>().Any(x => x.PropertyName == "XOffset"))
		    {
		        angularShape.AddMember(new PropertyUpdater("XOffset", Properties.Resource.AngularShape_XOffset_DisplayName, "Points"));
		    }
		    if (!angularShape.SubMember.OfType<PropertyUpdater>().Any(x => x.PropertyName == "YOffset"))
		    {
		        angularShape.AddMember(new PropertyUpdater("YOffset", Properties.Resource.AngularShape_YOffset_DisplayName, "Points"));
		    }
		    if (!angularShape.SubMember.OfType<PropertyUpdater>().Any(x => x.PropertyName == "XScalefactor"))
		    {
		        angularShape.AddMember(new PropertyUpdater("XScalefactor", Properties.Resource.AngularShape_X_Scalefactor_DisplayName, "Points"));
		    }
		    if (!angularShape.SubMember.OfType<PropertyUpdater>().Any(x => x.PropertyName == "YScalefactor"))
		    {
		        angularShape.AddMember(new PropertyUpdater("YScalefactor", Properties.Resource.AngularShape_Y_Scalefactor_DisplayName, "Points"));
		    }
		}

		private void addedRoundShape(RoundShape roundShape)
		{
		    // Round shapes get updaters for aperture, start angle, radii and centre.
		    if (!roundShape.SubMember.OfType<PropertyUpdater>().Any(x => x.PropertyName == "Aperture"))
		    {
		        roundShape.AddMember(new PropertyUpdater("Aperture", Properties.Resource.RoundShape_Aperture_DisplayName, "Size"));
		    }
		    if (!roundShape.SubMember.OfType<PropertyUpdater>().Any(x => x.PropertyName == "StartDegree"))
		    {
		        roundShape.AddMember(new PropertyUpdater("StartDegree", Properties.Resource.RoundShape_StartDegree_DisplayName, "Size"));
		    }
		    if (!roundShape.SubMember.OfType<PropertyUpdater>().Any(x => x.PropertyName == "XRadius"))
		    {
		        roundShape.AddMember(new PropertyUpdater("XRadius", Properties.Resource.RoundShape_XRadius_DisplayName, "Size"));
		    }
		    if (!roundShape.SubMember.OfType<PropertyUpdater>().Any(x => x.PropertyName == "YRadius"))
		    {
		        roundShape.AddMember(new PropertyUpdater("YRadius", Properties.Resource.RoundShape_YRadius_DisplayName, "Size"));
		    }
		    // Center is registered twice. AdditionalPropertyInfo tells the X and Y updaters apart,
		    // so it is part of the duplicate check.
		    if (!roundShape.SubMember.OfType<PropertyUpdater>().Any(x => x.PropertyName == "Center" && x.AdditionalPropertyInfo == "X"))
		    {
		        roundShape.AddMember(new PropertyUpdater("Center", "X", "Center (X)", "Size"));
		    }
		    if (!roundShape.SubMember.OfType<PropertyUpdater>().Any(x => x.PropertyName == "Center" && x.AdditionalPropertyInfo == "Y"))
		    {
		        roundShape.AddMember(new PropertyUpdater("Center", "Y", "Center (Y)", "Size"));
		    }
		}
		#endregion


		#region Actual Title

		/// <summary>
		/// Returns the title of the first axis found with the requested orientation, or an empty
		/// string when there is none.
		/// </summary>
		private string GetActualTitleFromAxis(AxisOrientation axisOrientation)
		{
			Axis axis;
			if (this.Find<Axis>(x => x.Orientation == axisOrientation, out axis))
			{
				return axis.Title;
			}
			else
			{
				return "";
			}
		}

		/// <summary>
		/// Prefers the channel referenced by ChannelRelatedGuid. When no channel matches, it falls
		/// back to the first channel in priority-and-name order, or null if the group has no
		/// channels.
		/// </summary>
		private Channel FirstOrReferencedChannel()
		{
			Channel firstOrRefChannel = this.FirstOrDefault<Channel>(x => x.Guid == this.ChannelRelatedGuid);
			if (firstOrRefChannel == null)
			{
				firstOrRefChannel = this.GetSubMember<Channel>().OrderBySortPrioAndName().FirstOrDefault();
			}
			return firstOrRefChannel;
		}

		private string GetAcutalTitleFromChannel()
		{
			var firstChannel = this.FirstOrReferencedChannel();
			// With no channel at all, the Channel-mode title is an empty string.
			return firstChannel?.Name ?? string.Empty;
		}

		/// <summary>
		/// Maps a title mode to text: False gives empty, True gives Title, Name gives Name, Channel
		/// gives a channel name, and axis-based modes give the title of the axis with the matching
		/// orientation. Any other value gives an empty string.
		/// </summary>
		private string GetActualTitle(UseTitleFrom useTitleFrom)
		{
			switch (useTitleFrom)
			{
				case UseTitleFrom.False:
					return string.Empty;
				case UseTitleFrom.True:
					return this.Title;
				case UseTitleFrom.Name:
					return Name;
				case UseTitleFrom.Channel:
					return GetAcutalTitleFromChannel();
				default:
					if(Helper.UseTitleFromHelper.IsFromAxis(useTitleFrom))
					{
						return GetActualTitleFromAxis(Helper.UseTitleFromHelper.ToOrientation(useTitleFrom));
					}
					else
						return "";
			}
		}

		/// <summary>
		/// Called when channels are added or removed or change name or sort priority; only the
		/// Channel title mode depends on those.
		/// </summary>
		private void UpdateActualTitleFromChannel()
		{
			if (this.ShowTitle == UseTitleFrom.Channel)
			{
				this.ActualTitle = this.GetAcutalTitleFromChannel();
			}
		}

		/// <summary>
		/// Updates the single bar position based on sorting of channels.
		/// </summary>
		private void UpdateSingleBarPosition(Channel channel)
		{
			// Moves a channel's position style to the channel's index in priority-and-name order
			// among channels that have position styles. Example: A, B and C with priorities 1, 2
			// and 3; setting C to 0 reorders them as C, A, B, so C moves to position 0. The guard
			// keeps the PositionChanged that this move causes from recalculating priorities.
			if (!this.insideOrderUpdate)
			{
				try
				{
					this.insideOrderUpdate = true;
					if (channel != null)
					{
						var chanelToMove = channel.GetAttachedPositionStyle();
						if (chanelToMove != null)
						{
							var channels = this.GetSubMember<Channel>(x => x.GetAttachedPositionStyle() != null).ToList();
							if (channels.Contains(channel))
							{
								int newIndex = channels.OrderBySortPrioAndName().ToList().IndexOf(channel);
								chanelToMove.MoveToPosition(newIndex);
							}
						}
					}
				}
				finally
				{
					this.insideOrderUpdate = false;
				}
			}
		}

		private void UpdateActualTitleFromName()
		{
			if (this.ShowTitle == UseTitleFrom.Name)
			{
				this.ActualTitle = this.Name;
			}
		}

		/// <summary>
		/// Full recompute from the current ShowTitle.
		/// </summary>
		private void UpdateActualTitle()
		{
			this.ActualTitle = GetActualTitle(this.ShowTitle);
		}

		#endregion

		/// <summary>
		/// Axes whose style shows the group's name display Name, so a name change must update every
		/// axis.
		/// </summary>
		private void UpdateAxisTitles()
		{
			foreach (Axis axis in this.GetSubMember<Axis>())
			{
				this.UpdateAxisTitle(axis);
			}
		}

		/// <summary>
		/// Resolves the axis that owns the style and updates it, but only when that style shows the
		/// group name.
		/// </summary>
		private void UpdateAxisTitle(AxisStyle axisStyle)
		{
			if (axisStyle.ShowName == UseTitleFrom.Name)
			{
				var axis = this.FirstOrDefault<Axis>(x => x.Style == axisStyle);
				this.UpdateAxisTitle(axis);
			}
		}

		/// <summary>
		/// The owning axis is looked up again and its style re-checked, so a null axis or a
		/// style-less axis is skipped.
		/// </summary>
		private void UpdateAxisTitle(Axis axis)
		{
			if (axis != null && axis.Style != null)
			{
				if(axis.Style.ShowName == UseTitleFrom.Name)
					axis.ActualTitle = this.Name;
			}
		}

		/// <summary>
		/// Sets each axis's unit text to the distinct, non-empty unit symbols of the channel
		/// interpreters whose Usage has the same integer value as the axis orientation, joined with
		/// ", ". Example: interpreters with units V, V and A on the Y axis give "V, A".
		/// Interpreters without a resulting unit are ignored.
		/// </summary>
		private void UpdateUnits()
		{
			IEnumerable<string> strings;
			foreach(var axis in GetSubMember<Axis>())
			{
				strings = GetSubMember<Channel, AcquisitionInterpreter>(x => (int)x.Usage == (int)axis.Orientation)
					.Where(x => x.ResultingUnit != null)
					.Select(x => x.ResultingUnit.ToString("OnlySymbol"));

				string res = string.Join(", ", strings.Distinct().Where(x => !String.IsNullOrEmpty(x)));

				axis.ActualUnit = res;
			}
		}

		/// <summary>
		/// Bindings the channel to marker.
		/// </summary>
		protected virtual void BindChannelToMarker()
		{
			// Binds every channel to every marker, one marker at a time.
			foreach (var marker in this.subMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<Marker>()))
			{
				BindChannelToMarker(marker);
			}
		}

		/// <summary>
		/// Bindings the channel to marker.
		/// </summary>
		/// <param name="marker">The marker.</param>
		protected virtual void BindChannelToMarker(Marker marker)
		{
			// This per-marker overload binds all channels, enabled or not.
			foreach (var channel in Channels)
			{
				marker.BindChannel(channel);
			}
		}

		/// <summary>
		/// Bindings the channel to marker.
		/// </summary>
		/// <param name="channel">The channel.</param>
		protected virtual void BindChannelToMarker(Channel channel)
		{
			// This per-channel overload binds only enabled channels.
			if (channel.Enabled)
			{
				foreach (var marker in this.subMember.OfType<MarkerContainer>().GetSubMember<Marker>())
				{
					marker.BindChannel(channel);
				}
			}
		}

		/// <summary>
		/// Unbindings the channel from marker.
		/// </summary>
		protected virtual void UnbindChannelFromMarker()
		{
			foreach (var marker in this.subMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<Marker>()))
			{
				UnbindChannelFromMarker(marker);
			}
		}

		/// <summary>
		/// Unbindings the channel from marker.
		/// </summary>
		/// <param name="marker">The marker.</param>
		protected virtual void UnbindChannelFromMarker(Marker marker)
		{
			foreach (var channel in Channels)
			{
				UnbindChannelFromMarker(marker, channel);
			}
		}

		/// <summary>
		/// Unbindings the channel from marker.
		/// </summary>
		/// <param name="channel">The channel.</param>
		protected virtual void UnbindChannelFromMarker(Channel channel)
		{
			foreach (var marker in this.subMember.OfType<MarkerContainer>().GetSubMember<Marker>())
			{
				UnbindChannelFromMarker(marker, channel);
			}
		}

		/// <summary>
		/// Unbindings the channel from marker.
		/// </summary>
		/// <param name="marker">The marker.</param>
		/// <param name="channel">The channel.</param>
		protected virtual void UnbindChannelFromMarker(Marker marker, Channel channel)
		{
			// Single place where unbinding reaches the marker; the marker-wide and channel-wide
			// overloads end here.
			marker.UnbindChannel(channel);
		}

		/// <summary>
		/// Unbindings the channel from marker.
		/// </summary>
		/// <param name="ClientChannels">The client channels.</param>
		protected virtual void UnbindChannelFromMarker(IEnumerable<ClientChannel> ClientChannels)
		{
			foreach (var marker in this.subMember.OfType<MarkerContainer>().GetSubMember<Marker>())
			{
				marker.UnbindChannel(ClientChannels);
			}
		}
		
		protected virtual void UnbindChannelFromRealtedStyles(Channel channel)
        {
			// When the removed channel was the title source, the reference is cleared through the
			// undoable setter, and ActualTitle falls back to the first remaining channel.
			if (this.ChannelRelatedGuid == channel.Guid)
			{
				this.ChannelRelatedGuid = Guid.Empty;
			}
		}

		/// <summary>
		/// Bindings the channel to marker internal.
		/// </summary>
		protected internal virtual void BindChannelToMarkerInternal()
		{
			this.BindChannelToMarker();
		}

		/// <summary>
		/// Bindings the channel to marker internal.
		/// </summary>
		/// <param name="marker">The marker.</param>
		protected internal virtual void BindChannelToMarkerInternal(Marker marker)
		{
			// Acts only when Contains confirms the marker belongs to this group, so a marker
			// elsewhere is not bound to these channels.
			if (this.Contains(marker, true))
			{
				this.BindChannelToMarker(marker);
			}
		}

		/// <summary>
		/// Bindings the channel to marker internal.
		/// </summary>
		/// <param name="channel">The channel.</param>
		protected internal virtual void BindChannelToMarkerInternal(Channel channel)
		{
			// Acts only for a channel Contains finds in this group.
			if(this.Contains(channel, false))
			{
				this.BindChannelToMarker(channel);
			}
		}

		/// <summary>
		/// Unbindings the channel from marker internal.
		/// </summary>
		protected internal virtual void UnbindChannelFromMarkerInternal()
		{
			this.UnbindChannelFromMarker();
		}

		/// <summary>
		/// Unbindings the channel from marker internal.
		/// </summary>
		/// <param name="marker">The marker.</param>
		protected internal virtual void UnbindChannelFromMarkerInternal(Marker marker)
		{
			// Unlike the other internal overloads, this one does not check membership first.
			this.UnbindChannelFromMarker(marker);
		}

		/// <summary>
		/// Unbindings the channel from marker internal.
		/// </summary>
		/// <param name="channel">The channel.</param>
		protected internal virtual void UnbindChannelFromMarkerInternal(Channel channel)
		{
			if (this.Contains(channel, false))
			{
				this.UnbindChannelFromMarker(channel);
			}
		}

		/// <summary>
		/// Unbindings the channel from marker internal.
		/// </summary>
		/// <param name="Channels">The client channels.</param>
		/// <param name="channel">The channel.</param>
		protected internal virtual void UnbindChannelFromMarkerInternal(IEnumerable<ClientChannel> Channels, Channel channel)
		{
			// The membership check uses channel, but the unbinding uses the client channel list.
			if (this.Contains(channel, false))
			{
				this.UnbindChannelFromMarker(Channels);
			}
		}

		/// <summary>
		/// List with all Markers
		/// </summary>
		/// <param name="FullProject">if set to <c>true</c> [full project].</param>
		/// <returns></returns>
		protected internal virtual List<Marker> GetAllMarker(bool FullProject)
		{
			// Starts with this group's own markers. For a full-project request, the list is handed
			// to CollectAllMarker listeners before it is returned.
			List<Marker> markers = new List<Marker>();
			markers.AddRange(this.subMember.OfType<MarkerContainer>().SelectMany(x => x.SubMember.OfType<Marker>()));
			if (FullProject)
			{
				MarkerCollectionEventArgs e = new MarkerCollectionEventArgs(markers);
				if (CollectAllMarker != null)
				{
					CollectAllMarker(this, e);
				}
			}
			return markers;
		}

		/// <summary>
		/// esp for ArrayBar charts
		/// </summary>
		/// <returns></returns>
		internal bool ContainsLogIndexAxis()
		{
			// True when any IndexAxis found through Any<IndexAxis> is logarithmic.
			return this.Any<IndexAxis>(x => x.Logarithmic);
		}

		/// <summary>
		/// Loads the shape from file.
		/// </summary>
		/// <param name="FilePath">The file path.</param>
		public void LoadShapeFromFile(string FilePath)
		{
			// Every failure is passed to Errorhandler instead of reaching the caller: an empty
			// path, a missing file, a wrong extension or a read error.
			try
			{
				if (string.IsNullOrEmpty(FilePath))
				{
					throw new ArgumentException(TwinCAT.Measurement.Scope.API.Properties.Resource.AxisGroup_LoadShapeFromFile_Invalid_Argument__FilePath__on_loading_Scope_Shape);
				}
				System.IO.FileInfo fi = new System.IO.FileInfo(FilePath);
				if (!fi.Exists)
				{
					throw new System.IO.FileNotFoundException(string.Format(TwinCAT.Measurement.Scope.API.Properties.Resource.AxisGroup_LoadShapeFromFile_Could_not_find__0_, FilePath), FilePath);
				}
				else if (fi.Extension != ".svshape")
				{
					throw new System.IO.FileLoadException(string.Format(TwinCAT.Measurement.Scope.API.Properties.Resource.AxisGroup_LoadShapeFromFile_Could_not_load_Shape_from_FilePath___0_, FilePath));
				}

				// A clone of the loaded shape, marked as not file-based, is what becomes a child.
				ScopeShape myScopeShape = MeasurementMemberLoader.ReadMember(FilePath, this.GetType(), this.GetType().Assembly) as ScopeShape;
				if (myScopeShape != null)
				{
					myScopeShape.IsFileBased = false;
					this.AddMember(myScopeShape.CloneRecursive()); 
				}
			}
			catch (Exception e)
			{
				this.Errorhandler(e);
			}
		}

		/// <summary>
		/// Validates element and its channels
		/// </summary>
		public void Validate(ScopeDisplayModes Mode)
		{
			// Enabled channels are validated first, and any exception they throw propagates. Each
			// orientation may then occur on at most one axis, and orientations other than X, Y and
			// Z are rejected. Finally the axis counts must match the display mode. Example: in YT
			// mode, a ValueAxis plus a TimeAxis passes; adding a second ValueAxis on Z fails the
			// ValueAxis count.
			foreach (Channel c in this.SubMember.OfType<Channel>().Where(x => x.Enabled))
			{
				c.Validate(Mode);
			}

			int axisCount = 0;
			bool xAxis = false;
			bool yAxis = false;
			bool zAxis = false;

			foreach (Axis axis in this.SubMember.OfType<Axis>())
			{
				axisCount++;
				switch (axis.Orientation)
				{
					case AxisOrientation.X:
						{
							if (xAxis)
							{
								throw new WrongConfigurationException(string.Format(Properties.Resource.AxisGroup_Validate_Two_Axis_with__0__Orientation_are_not_valid_, axis.Orientation));
							}
							xAxis = true;
						}
						break;

					case AxisOrientation.Y:
						{
							if (yAxis)
							{
								throw new WrongConfigurationException(string.Format(Properties.Resource.AxisGroup_Validate_Two_Axis_with__0__Orientation_are_not_valid_, axis.Orientation));
							}
							yAxis = true;
						}
						break;

					case AxisOrientation.Z:
						{
							if (zAxis)
							{
								throw new WrongConfigurationException(string.Format(Properties.Resource.AxisGroup_Validate_Two_Axis_with__0__Orientation_are_not_valid_, axis.Orientation));
							}
							zAxis = true;
						}
						break;

					default:

						throw new WrongConfigurationException(string.Format(Properties.Resource.AxisGroup_Validate__0__Orientation_not_valid_for_Axis_underneath_Chart_with_Displaymode__1_, axis.Orientation, Mode));
				}
			}

			// Required layouts: YT and YTOverwrite need one ValueAxis and one TimeAxis; XY needs
			// two ValueAxes; XYZ needs three ValueAxes; ARRAY needs one ValueAxis and one
			// IndexAxis; SingleBar and Network need exactly one ValueAxis; Digital needs no axes.
			// Any other mode throws WrongDisplayModeException.
			switch (Mode)
			{
				case ScopeDisplayModes.YT:
                case ScopeDisplayModes.YTOverwrite:
					{
						if (this.GetAxisCountByType<ValueAxis>() != 1)
						{
							throw new WrongConfigurationException(Properties.Resource.AxisGroup_Validate_Axisgroup_underneath_YT_Chart_needs_exactly_1_ValueAxis_);
						}
						if (this.GetAxisCountByType<TimeAxis>() != 1)
						{
							throw new WrongConfigurationException(Properties.Resource.AxisGroup_Validate_Axisgroup_underneath_YT_Chart_needs_exactly_1_TimeAxis_);
						}
						if (axisCount != 2)
						{
							throw new WrongConfigurationException(Properties.Resource.AxisGroup_Validate_Axisgroup_underneath_YT_Chart_needs_exactly_2_Axes);
						}
					}
					break;

				case ScopeDisplayModes.XY:
					{
						if (this.GetAxisCountByType<ValueAxis>() != 2)
						{
							throw new WrongConfigurationException(Properties.Resource.AxisGroup_Validate_Axisgroup_underneath_XY_Chart_needs_exactly_2_ValueAxes_);
						}
						if (axisCount != 2)
						{
							throw new WrongConfigurationException(Properties.Resource.AxisGroup_Validate_Axisgroup_underneath_XY_Chart_needs_exactly_2_Axes);
						}
					}
					break;

				case ScopeDisplayModes.XYZ:
					{
						if (this.GetAxisCountByType<ValueAxis>() != 3)
						{
							throw new WrongConfigurationException(Properties.Resource.AxisGroup_Validate_Axisgroup_underneath_XYZ_Chart_needs_exactly_2_ValueAxes_);
						}
						if (axisCount != 3)
						{
							throw new WrongConfigurationException(Properties.Resource.AxisGroup_Validate_Axisgroup_underneath_XYZ_Chart_needs_exactly_2_Axes);
						}
					}
					break;

				case ScopeDisplayModes.ARRAY:
					{
						if (this.GetAxisCountByType<ValueAxis>() != 1)
						{
							throw new WrongConfigurationException(Properties.Resource.AxisGroup_Validate_Axisgroup_underneath_Bar_Chart_needs_exactly_1_ValueAxis_);
						}
						if (this.GetAxisCountByType<IndexAxis>() != 1)
						{
							throw new WrongConfigurationException(Properties.Resource.AxisGroup_Validate_Axisgroup_underneath_Bar_Chart_needs_exactly_1_IndexAxis_);
						}
						if (axisCount != 2)
						{
							throw new WrongConfigurationException(Properties.Resource.AxisGroup_Validate_Axisgroup_underneath_Bar_Chart_needs_exactly_2_Axes);
						}
					}
					break;

				case ScopeDisplayModes.SingleBar:
				case ScopeDisplayModes.Network:
					{
						if (this.GetAxisCountByType<ValueAxis>() != 1)
						{
							throw new WrongConfigurationException(Properties.Resource.AxisGroup_Validate_Axisgroup_underneath_Bar_Chart_needs_exactly_1_ValueAxis_);
						}
						if (axisCount != 1)
						{
							throw new WrongConfigurationException(Properties.Resource.AxisGroup_Validate_Axisgroup_underneath_Bar_Chart_needs_exactly_1_Axes);
						}
					}
					break;

				case ScopeDisplayModes.Digital:
					{
						if (axisCount != 0)
						{
							throw new WrongConfigurationException(Properties.Resource.AxisGroup_Validate_Axisgroup_underneath_DigitalChart_must_not_contain_any_Axes_);
						}
					}
					break;

				default:
					{
						throw new WrongDisplayModeException(Mode);
					}
			}
		}

		/// <summary>
		/// Creates the configurated channel.
		/// </summary>
		/// <returns>Channel</returns>
		public virtual Channel CreateConfiguratedChannel()
		{
			// Builds a channel with one interpreter per ValueAxis for two or three value axes. Any
			// other count, including zero, gives a single interpreter. Example: an XYZ group with
			// three ValueAxes gets 1 + 2 = 3 interpreters.
			Channel channel = new Channel();
			channel.AddMember(new AcquisitionInterpreter());
			if (this.SubMember.OfType<ValueAxis>().Count() == 2)
			{
				channel.AddMember(new AcquisitionInterpreter());
			}
			if (this.SubMember.OfType<ValueAxis>().Count() == 3)
			{
				channel.AddMember(new AcquisitionInterpreter());

				channel.AddMember(new AcquisitionInterpreter());
			}

			return channel;
		}

		/// <summary>
		/// Set flag to write acquired comments to instances.
		/// </summary>
		/// <param name="value"></param>
		public void Set_WriteComments(bool value)
		{
			// Only direct Channel children receive the flag; other sub-members are skipped.
			foreach (MeasurementMemberBase member in this.SubMember)
			{
				Channel channel = member as Channel;
				if (channel != null)
					channel.Set_WriteComments(value);
			}
		}

		/// <summary>
		/// The parameterless overloads take the chart type from this group's position in the
		/// project.
		/// </summary>
		public bool CanAddXMarker()
		{
			return CanAddXMarker(InteractionHelper.GetChartType(this));
		}

		public bool CanAddYMarker()
		{
			return CanAddYMarker(InteractionHelper.GetChartType(this));
		}

		/// <summary>
		/// X markers are refused in XYZ and YT charts. In ArrayBar they are allowed unless the
		/// ValueAxis is vertical, which includes the case of no ValueAxis at all. Every other chart
		/// type allows them.
		/// </summary>
		public bool CanAddXMarker(ChartType chartType)
		{
			switch (chartType)
			{
				case ChartType.XYZ:
				case ChartType.YT:
					return false;
				case ChartType.ArrayBar:
					return this.FirstOrDefault<ValueAxis>()?.Orientation != AxisOrientation.Y;
				default:
					return true;
			}
		}

		public bool CanAddYMarker(ChartType chartType)
		{
			// Y markers exist for XY and YT, and for ArrayBar only when its ValueAxis is oriented
			// on Y. So an ArrayBar group offers exactly one of the two marker kinds.
			return chartType == ChartType.XY ||
					chartType == ChartType.YT ||
					chartType == ChartType.ArrayBar && this.FirstOrDefault<ValueAxis>()?.Orientation == AxisOrientation.Y;
		}

		/// <summary>
		/// Vertical markers relate to the X axis and horizontal markers to the Y axis. A null
		/// marker, another orientation or a missing axis gives null.
		/// </summary>
		public Axis GetRelatedAxis(Marker marker)
		{
			if (marker != null)
			{
				switch (marker.Orientation)
				{
					case CursorAlignment.Vertical:
						return this.FirstOrDefault<Axis>(x => x.Orientation == AxisOrientation.X);
					case CursorAlignment.Horizontal:
						return this.FirstOrDefault<Axis>(x => x.Orientation == AxisOrientation.Y);
				}
			}
			return null;
		}

		/// <summary>
		/// Prepaires/Prevalidates the interaction.
		/// </summary>
		/// <param name="Element">The element.</param>
		/// <param name="KeyState">State of the key (ctrl, shift)</param>
		/// <returns><c>InteractionType</c></returns>
		protected override InteractionType _PrepaireInteraction(object Element, uint KeyState)
		{

			// Only classifies a dragged object; nothing is changed here. Interact means the drop
			// will add or copy, ValidNoInteract means it is accepted but does nothing, and Invalid
			// refuses it. Type cases are tried from top to bottom, so TimeMarker and ImageMarker
			// are tested before the general Marker case.
			switch (Element)
			{
				case string s:
					MeasurementMemberBase member;
					switch (InteractionHelper.GetStringType(s, out member))
					{
						// Shape files are accepted only by the exact ".svshape" suffix and only in
						// an XY chart.
						case StringType.ExistingFilePath:
							if (s.EndsWith(".svshape") && InteractionHelper.GetChartType(this) == ChartType.XY)
							{
								return InteractionType.Interact;
							}
							else
								return InteractionType.Invalid;
						case StringType.TargetBrowserXML:
							// Target-browser XML is refused while the scope cannot be disconnected
							// or when it describes a vision type.
							if (!this.ScopeState.IsDisconnectable() || InteractionHelper.ContainsTBStringVisionType(s))
								return InteractionType.Invalid;
							else
								return InteractionType.Interact;
						case StringType.MemberBaseXML:
							// A serialized channel is accepted only when every interpreter's
							// acquisition passes the IsAllowedAcquisition filter.
							if (member is Channel channel && !channel.Any<AcquisitionInterpreter>(x => !this.IsAllowedAcquisition(x.AcquisitionGUID)))
								return InteractionType.Interact;
							else if (member is TimeMarker)
								return InteractionType.Interact;
							else if (member is Marker && InteractionHelper.GetChartType(this) == ChartType.ArrayBar)
								return InteractionType.Interact;
							else
								return InteractionType.Invalid;
						default:
							return InteractionType.Invalid;
					}
				case Channel channel:
					ChartType chartType = InteractionHelper.GetChartType(this);
					// A channel must come from the same chart type. From another namespace, the
					// target must be disconnectable and the channel must carry no
					// AnalyticsOutAcquisition. Within the same namespace a drop without Ctrl is
					// treated as valid but not acted on, while Ctrl turns it into a copy.
					if (InteractionHelper.GetChartType(channel) != chartType)
					{
						return InteractionType.Invalid;
					}
					else if (channel.Namespace != this.Namespace)
					{
						if (!InteractionHelper.IsDisconnectableState(this) || channel.ContainedAcquisitions.OfType<AnalyticsOutAcquisition>().Any())
						{
							return InteractionType.Invalid;
						}
						return InteractionType.Interact;
					}
					else
					{
						if (InteractionHelper.CtrlPressed(KeyState))
							return InteractionType.Interact;
						else
							return InteractionType.ValidNoInteract;
					}
				case Sequence seq:
					return InteractionType.Invalid;
				case Acquisition acq:
					// String and image acquisitions are always refused. An acquisition is refused
					// when being an array (without forced oversampling) does not match the target
					// being an ArrayBar chart. For example, a plain array in an ArrayBar chart
					// passes, but the same array in a YT chart does not.
					if ((acq is AnalyticsOutAcquisition && acq.Namespace != this.Namespace) || DataTypeConverter.IsString(acq.DataType))
					{
						return InteractionType.Invalid;
					}
					else if (DataTypeConverter.IsImage(acq.DataType))
					{
						return InteractionType.Invalid;
					}
					else if ((acq.IsArray && !acq.ForceOversampling) != (InteractionHelper.GetChartType(this) == ChartType.ArrayBar) ||
						(acq.Namespace != this.Namespace && !InteractionHelper.IsDisconnectableState(this)))
					{
						return InteractionType.Invalid;
					}
					else
						return InteractionType.Interact;
				case AcquisitionInterpreter ac:
					// An interpreter must match the target on whether the chart is ArrayBar. An
					// interpreter with an acquisition from another namespace also needs a
					// disconnectable target.
					if ((((InteractionHelper.GetChartType(this) == ChartType.ArrayBar) != (InteractionHelper.GetChartType(ac) == ChartType.ArrayBar)) ||
						(ac.Acquisition != null && ac.Namespace != this.Namespace && !InteractionHelper.IsDisconnectableState(this))))
					{
						return InteractionType.Invalid;
					}
					else
						return InteractionType.Interact;
				case ImageMarker im:
					return InteractionType.Invalid;
				case TimeMarker tm:
					// Markers and time markers from another namespace always interact; from the
					// same namespace only a Ctrl drop does.
					if (tm.Namespace != this.Namespace || ((InteractionHelper.GetKeyBoardKeyState(KeyState) & KeyStates.CtrlButton) == KeyStates.CtrlButton))
					{
						return InteractionType.Interact;
					}
					else
					{
						return InteractionType.ValidNoInteract;
					}
				case Marker marker:
					var targetChartType = InteractionHelper.GetChartType(this);
					// Vertical markers are refused in YT charts, and horizontal markers anywhere
					// except YT and XY, before the namespace and Ctrl rules apply.
					if ((marker.Orientation == CursorAlignment.Vertical && targetChartType == ChartType.YT) ||
						(marker.Orientation == CursorAlignment.Horizontal && targetChartType != ChartType.YT && targetChartType != ChartType.XY))
					{
						return InteractionType.Invalid;
					}
					else if (marker.Namespace != this.Namespace || ((InteractionHelper.GetKeyBoardKeyState(KeyState) & KeyStates.CtrlButton) == KeyStates.CtrlButton))
					{
						return InteractionType.Interact;
					}
					else
					{
						return InteractionType.ValidNoInteract;
					}
				case ScopeShape sp:
					if (InteractionHelper.GetChartType(this) == ChartType.XY)
						if (sp.Namespace != this.Namespace || ((InteractionHelper.GetKeyBoardKeyState(KeyState) & KeyStates.CtrlButton) == KeyStates.CtrlButton))
						{
							return InteractionType.Interact;
						}
						else
						{
							return InteractionType.ValidNoInteract;
						}
					else
						return InteractionType.Invalid;
				default:
					return InteractionType.Invalid;
			}
		}

		/// <summary>
		/// Copies the element chosen in the overview.
		/// </summary>
		/// <param name="Elements">The elements.</param>
		protected override void _Copy(List<object> Elements, bool UseOneParent, int SortPriority)
		{
			// Performs a drop or paste after RefreshGuidDropData has adjusted the elements to this
			// namespace. Channels, markers, shapes and file contents are added inside the loop.
			// Acquisitions and interpreters only set flags and are turned into channels in bulk
			// afterwards, so a live display is stopped once around the whole batch.
			var refreshedElements = InteractionHelper.RefreshGuidDropData(Elements, this.Namespace);

			bool doChannelsLoad = false;
			bool doInterpretersLoad = false;
			bool memberAdded = false;

			// Once a TryDisconnect fails, this becomes false and no further disconnect is
			// attempted. For channel, acquisition and interpreter elements, a failed attempt ends
			// the whole method, so remaining elements and the display refresh are skipped.
			bool tryDisconnect = true;


			foreach (var element in refreshedElements)
			{
				switch (element)
				{
					case string s:
						MeasurementMemberBase member;
						switch (InteractionHelper.GetStringType(s, out member))
						{
							case StringType.ExistingFilePath:
								{
									ScopeShape scopeShape = MeasurementMemberLoader.ReadMember(s, this.GetType(), this.GetType().Assembly) as ScopeShape;
									if (scopeShape != null && InteractionHelper.GetChartType(this) == ChartType.XY)
									{
										scopeShape.IsFileBased = false;
										AddMember(scopeShape.CloneRecursive());
									}
								}
								break;
							case StringType.TargetBrowserXML:
								List<Acquisition> list = null;
								try
								{
									list = Acquisition.AcquisitionsFromXml(s, false);
								}
								catch (Exception ex)
								{
									this.Errorhandler(ex);
								}
								// Image acquisitions are dropped before channels are created.
								list?.RemoveAll(x => DataTypeConverter.IsImage(x.DataType));
								if (list != null && list.Count > 0)
								{
									InteractionHelper.SetForceOversampling(list, this);
									// Channels from target-browser XML are added right here and do
									// not set memberAdded, so this path alone does not trigger the
									// display refresh at the end.
									if (tryDisconnect && this.TryDisconnect())
										this.AddMemberRange(this.CreateChannels(list).ToArray());
									else
										tryDisconnect = false;
								}
								break;
							case StringType.MemberBaseXML:
								if (member is Channel lineChannel && !lineChannel.Any<AcquisitionInterpreter>(x => !this.IsAllowedAcquisition(x.AcquisitionGUID)))
								{
									// The dropped channel's interpreters are re-based onto this
									// group's value axes and padded with empty interpreters up to
									// the ValueAxis count. For example, a one-interpreter channel
									// dropped into an XY group with two ValueAxes gains one new
									// interpreter.
									int axisCount = this.GetSubMember<ValueAxis>().Count();

									var acquisitionInterpreters = lineChannel.GetSubMember<AcquisitionInterpreter>().OrderBy(x => x.Usage).ToList();

									Helper.AcquisitionInterpreterParentHelper.RebaseUsages(acquisitionInterpreters, axisCount);
									while (acquisitionInterpreters.Count < axisCount)
									{
										var newMem = new AcquisitionInterpreter();
										acquisitionInterpreters.Add(newMem);
										lineChannel.AddMember(newMem);
									}

									// While the channel is being added, every FillMode change on
									// its series style is vetoed, so its fill mode is kept; the
									// handler is removed right after.
									var ss = lineChannel.Style?.SubStyle<SeriesStyle>();
									if (ss != null)
										ss.FillModeValidating += SStyle_FillModeValidating;
									AddMember(lineChannel);
									if (ss != null)
										ss.FillModeValidating -= SStyle_FillModeValidating;
									memberAdded = true;
								}
								else if (member is TimeMarker timeMarker)
								{
									if (this._MarkerContainer == null)
									{
										this.AddMember(new MarkerContainer());
									}
									this._MarkerContainer.AddMember(timeMarker);
								}
								else if (member is Marker beepMarker && InteractionHelper.GetChartType(this) == ChartType.ArrayBar)
								{
									if (this._MarkerContainer == null)
									{
										this.AddMember(new MarkerContainer());
									}
									this._MarkerContainer.AddMember(beepMarker);
								}
								break;
							case StringType.XML:
								try
								{
									// A string that parses as a highlight-range definition is
									// forwarded through RaiseHighlightChannelRange; any parse
									// exception is swallowed.
									var draggedrangeDefintion = HighlightChannelRangeDD.Generate(s);
									if (draggedrangeDefintion != null)
									{
										this.RaiseHighlightChannelRange?.Invoke(this, new HighlightChannelRangeEventArgs(draggedrangeDefintion));
									}
								}
								catch (Exception)
								{
								}
								break;
							case StringType.JSON:
								break;
							case StringType.NotExistingFilePath:
								break;
							default:
								break;
						}
						break;
					case Channel line:
						if (line.Namespace == this.Namespace ||
							(tryDisconnect && this.TryDisconnect()))
						{
							// Channels are cloned rather than moved, so the dragged source stays
							// where it was.
							Channel newChannel = (Channel)line.CloneRecursive();
							var ss = newChannel.Style?.SubStyle<SeriesStyle>();
							if (ss != null)
								ss.FillModeValidating += SStyle_FillModeValidating;
							// To keep order
							ChartPositionStyle cps = newChannel.Style?.FirstOrDefault<ChartPositionStyle>();
							// Position handling for the clone: its position is parked at the end
							// (the current channel count) before adding, so it collides with
							// nobody. After adding, it is walked back to the desired index.
							// Example: channels at 0, 1, 2 and a copy of channel 1 within this
							// group: the desired index is 2, the clone is parked at 3 and then
							// moved to 2, which pushes the old 2 to 3.
							int myPos = -1;

							// new channel after tb drag and drop & keep the position order
							if (cps != null)
							{
								myPos = cps.Position;
								if (Contains(line,false)) // Drop origin in currently openend scope
                                    myPos++; // Move to right 
								cps.Position = Channels.Count();
							}

							AddMember(newChannel);
							if (ss != null)
								ss.FillModeValidating -= SStyle_FillModeValidating;

							if (cps != null)
							{
								MoveSingleChannelToSmallerPosition(newChannel, myPos);
							}
							memberAdded = true;
						}
						else
						{
							tryDisconnect = false;
							return;
						}
						break;
					case Acquisition acqu:
						if (DataTypeConverter.IsImage(acqu.DataType))
						{
							break;
						}
						else if (acqu.Namespace == this.Namespace ||
							(tryDisconnect && this.TryDisconnect()))
						{
							doChannelsLoad = true;
							memberAdded = true;
						}
						else
						{
							tryDisconnect = false;
							return;
						}
						((IEnvironmentSettings)acqu).VSHierarchySettings = HierarchyVisibility.Never;
						break;
					case AcquisitionInterpreter acqi:
						if (acqi.Acquisition == null ||
							acqi.Namespace == this.Namespace ||
							(tryDisconnect && this.TryDisconnect()))
						{
							doInterpretersLoad = true;
							memberAdded = true;
						}
						else
						{
							tryDisconnect = false;
							return;
						}
						break;
					case Marker marker:
						if (this._MarkerContainer == null)
						{
							this.AddMember(new MarkerContainer());
						}
						// Markers are cloned into the single marker container, which is created if
						// missing.
						this._MarkerContainer.AddMember(marker.CloneRecursive());
						break;
					case ScopeShape shape:
						this.AddMember(shape.CloneRecursive());
						break;
					default:
						break;
				}
			}

			bool wasLive = false;

			// The chart is looked up once; its live state decides below whether to restart live
			// display or just redraw.
			Chart chart = InteractionHelper.GetChart(this);

			if (doChannelsLoad)
			{
				wasLive = wasLive || chart.Live;
				if (chart.Live) chart.StopDisplay(true);

				// Channels are built from every non-image acquisition in the drop list, grouped
				// per chart type by CreateChannels.
				this.AddMemberRange(this.CreateChannels(refreshedElements.Where(x => x is Acquisition).Select(x => (Acquisition)x).Where(x => !DataTypeConverter.IsImage(x.DataType)).ToList()).ToArray());
			}

			if (doInterpretersLoad)
			{
				wasLive = wasLive || chart.Live;
				if (chart.Live) chart.StopDisplay(true);

				// Interpreters are cloned before grouping, so channels never share interpreter
				// instances with the drag source.
				this.AddMemberRange(this.CreateChannels(refreshedElements.Where(x => x is AcquisitionInterpreter).Select(x => (AcquisitionInterpreter)x).Select(x => (AcquisitionInterpreter)x.CloneRecursive()).ToList()).ToArray());
			}

			if (memberAdded)
			{
                // A display stopped above is restarted; otherwise the chart is redrawn once after
                // all additions.
                if (wasLive)
                {
	                chart.StartDisplay();
				}
				else
				{
					chart.GetDisplay(true);
				}
			}
		}

		/// <summary>
		/// Creates the channles.
		/// </summary>
		/// <param name="acqs">The aqcs.</param>
		/// <returns></returns>
		protected virtual List<Channel> CreateChannels(List<Acquisition> acqs)
		{
			// Groups acquisitions into channels by chart type. YT, ArrayBar, Digital and SingleBar
			// make one channel per acquisition. XYZ takes triples and XY takes pairs, with a short
			// final group padded with null. Example: five acquisitions in XYZ give (a0, a1, a2)
			// and (a3, a4, null). Other chart types return an empty list.
			List<Channel> ret = new List<Channel>();
			switch (InteractionHelper.GetChartType(this))
			{
				case ChartType.YT:
				case ChartType.ArrayBar:
				case ChartType.Digital:
				case ChartType.SingleBar:
					ret.AddRange(acqs.Select(x => new Channel(x)));
					break;
				case ChartType.XYZ:
					for (int i = 0; i < acqs.Count; i += 3)
					{
						if (i + 2 < acqs.Count)
						{
							ret.Add(new Channel(acqs[i], acqs[i + 1], acqs[i + 2]));
						}
						else if (i + 1 < acqs.Count)
						{
							ret.Add(new Channel(acqs[i], acqs[i + 1], null));
						}
						else
						{
							ret.Add(new Channel(acqs[i], null, null));
						}
					}
					break;
				case ChartType.XY:
					for (int i = 0; i < acqs.Count; i += 2)
					{
						if (i + 1 < acqs.Count)
						{
							ret.Add(new Channel(acqs[i], acqs[i + 1]));
						}
						else
						{
							ret.Add(new Channel(acqs[i], null));
						}
					}
					break;
				default:
					break;
			}
			return ret;
		}

		/// <summary>
		/// Creates the channles.
		/// </summary>
		/// <param name="inter">The interpreters.</param>
		/// <returns></returns>
		protected virtual List<Channel> CreateChannels(List<AcquisitionInterpreter> inter)
		{
			// Interpreter counterpart of the grouping above. The single-interpreter chart types
			// clone each interpreter here, while the XY and XYZ branches use the instances passed
			// in. The remainder count (Count - i) picks the constructor for a short last group.
			List<Channel> ret = new List<Channel>();
			switch (InteractionHelper.GetChartType(this))
			{
				case ChartType.YT:
				case ChartType.ArrayBar:
				case ChartType.Digital:
				case ChartType.SingleBar:
					ret.AddRange(inter.Select(x => new Channel((AcquisitionInterpreter)x.CloneRecursive())));
					break;
				case ChartType.XYZ:
					for (int i = 0; i < inter.Count; i += 3)
					{
						switch (inter.Count - i)
						{
							case 1:
								ret.Add(new Channel(inter[i], null));
								break;
							case 2:
								ret.Add(new Channel(inter[i], inter[i + 1], null));
								break;
							default:
								ret.Add(new Channel(inter[i], inter[i + 1], inter[i + 2]));
								break;
						}
					}
					break;
				case ChartType.XY:
					for (int i = 0; i < inter.Count; i += 2)
					{
						switch (inter.Count - i)
						{
							case 1:
								ret.Add(new Channel((AcquisitionInterpreter)inter[i], null));
								break;
							default:
								ret.Add(new Channel(inter[i], inter[i + 1]));
								break;
						}
					}
					break;
				default:
					break;
			}
			return ret;
		}

		/// <summary>
		/// Moves the specified element.
		/// </summary>
		/// <param name="SourceParent">The source parent.</param>
		/// <param name="Element">The element.</param>
		/// <param name="SortPriorty"></param>
		protected override void _Move(MeasurementMemberContainerBase SourceParent, MeasurementMemberBase Element, int SortPriorty = -1)
		{
			// Channels move by remove-then-add. For an enabled channel a live display is stopped
			// first and restarted after. If the display was not live, it is only redrawn when the
			// scope state is beyond Config. Disabled channels move without touching the display.
			switch (Element)
			{
				case Channel channel:
					bool wasLive = false;
					var chart = InteractionHelper.GetChart(this);

					if (channel.Enabled)
					{
						wasLive = chart.Live;
						if (wasLive)
							chart.StopDisplay(true);
					}


					SourceParent.RemoveMember(Element);
					this.AddMember(Element);

					if (channel.Enabled)
					{
						if (wasLive)
						{
							chart.StartDisplay();
						}
						else if (this.ScopeState > ScopeViewState.Config)
						{
							chart.GetDisplay(true);
						}
					}
					break;
				case Marker marker:
					// A marker is removed from its source only when that source is a marker
					// container that holds it. It then goes into this group's marker container,
					// which is created if missing.
					if (SourceParent is MarkerContainer && SourceParent.Contains(Element, false))
					{
						SourceParent.RemoveMember(Element);
					}
					if (this._MarkerContainer == null)
					{
						this.AddMember(new MarkerContainer());
					}
					this._MarkerContainer.AddMember(marker);
					break;
				default:
					base._Move(SourceParent, Element);
					break;
			}
		}
		#endregion

		/// <summary>
		/// Called when [submember added].
		/// </summary>
		/// <param name="Added">The added.</param>
		protected override void OnSubMemberAdded(MeasurementMemberBase Added)
		{
			// Wires each newly added child by its type. Every subscription made here has a
			// matching unsubscribe in OnSubMemberRemoved. The base handler is called last, after
			// the child is fully wired.
			AxisStyle style;
			Marker marker;
			Channel channel;
			ChartPositionStyle cps;
			Axis axis;
			TimeAxis timeAxis;
			AspectRatioScalingStyle ars;
			AcquisitionInterpreter interpreter;
			ScopeShape shape;
			IndexScaling indexScaling;
			if ((style = Added as AxisStyle) != null)
			{
				style.VisibleChanged += this.AxisStyle_VisibleChanged;
				style.ShowNameChanged += this.AxStyle_ShowNameChanged;
				// The axis title is refreshed because a style added with ShowName set to Name must
				// show the group name at once.
				this.UpdateAxisTitle(style);

				this.RefreshIcon(false);
			}
			else if ((marker = Added as Marker) != null)
			{
				marker.PositionValidating += this.Marker_PositionValidating;
				// Any existing nearest-position delegate on the marker is replaced by this group's
				// snapping method.
				marker.GetNearestPosition = new BaseMarker.DelGetNearestPosition(this.GetNearestPosition);
				if (!(marker is TimeMarker))
				{
                    marker.AttachToAxisChanged += this.M_AttachToAxisChanged;
				}
				// AttachToAxisBrowsable is set to true when a TimeAxis matches the marker
				// orientation (vertical with X, horizontal with Y). It is not reset to false here.
				foreach (TimeAxis memberToCheck in this.SubMember.OfType<TimeAxis>())
				{
					if ((marker.Orientation == CursorAlignment.Vertical && memberToCheck.Orientation == AxisOrientation.X) ||
						(marker.Orientation == CursorAlignment.Horizontal && memberToCheck.Orientation == AxisOrientation.Y))
					{
						marker.AttachToAxisBrowsable = true;
					}
				}
				marker.OrientationChanged += this.M_OrientationChanged;
			}
			else if ((channel = Added as Channel) != null)
			{
				if (!channel.SubMember.Any(x => x is ChannelStyle))
				{
					channel.AddMember(new ChannelStyle());
				}
				// NameRelationInfo is created only outside XML reading, so loaded channels keep
				// whatever they were saved with.
				if (!this.onReadXML && !channel.SubMember.Any(x => x is NameRelationInfo))
                {
					channel.CreateNameRelationInfo();
				}
				channel._IsAllowedAcquistion += IsAllowedAcquisition;                
				channel.NameChanged += Channel_OrderRelatedPropChanged;
				channel.SortPriorityChanged += Channel_OrderRelatedPropChanged;

				// Position collisions are resolved before marker positions are re-snapped to the
				// enlarged channel set, and the channel-based title is refreshed last.
				this.CheckDoubleOccupancy(channel);
				this.ValidateMarkerPositions();

				this.UpdateActualTitleFromChannel();
			}
			else if ((cps = Added as ChartPositionStyle) != null)
			{
				cps.PositionChanged += this.ChartPositionStyle_PositionChanged;
				cps.PositionValidating += this.ChartPositionStyle_PositionValidating;

				// The position is clamped to the last valid index. With three channels, a
				// requested 5 becomes 2.
				if (this.subMember.OfType<Channel>().Count() - 1 <= cps.Position)
				{
					cps.Position = this.subMember.OfType<Channel>().Count() - 1;
				}
			}
			else if ((axis = Added as Axis) != null)
			{
				if (axis.Style == null)
				{
					// Every axis ends up with a style; a missing one is created with
					// DefaultGridDivisions.
					axis.AddMember(new AxisStyle(this.DefaultGridDivisions));
				}
				IndexAxis index;
				if ((index = Added as IndexAxis) != null)
				{
					foreach (Marker localMarker in axis.SubMember.OfType<Marker>())
					{
						if ((localMarker.Orientation == CursorAlignment.Vertical && index.Orientation != AxisOrientation.X) ||
							(localMarker.Orientation == CursorAlignment.Horizontal && index.Orientation != AxisOrientation.Y))
						{
							continue;
						}
						localMarker.PositionValidating += this.Marker_PositionValidating;
						// Delegate.Combine builds a multicast delegate; when it returns a value,
						// the caller receives the result of the last delegate in the list, which
						// is this group's GetNearestPosition.
						localMarker.GetNearestPosition = (BaseMarker.DelGetNearestPosition)Delegate.Combine(localMarker.GetNearestPosition, new BaseMarker.DelGetNearestPosition(this.GetNearestPosition));
					}
				}
				else if ((timeAxis = Added as TimeAxis) != null)
				{
					MarkerContainer markerContainer = this.subMember.OfType<MarkerContainer>().FirstOrDefault();
					if (markerContainer != null)
					{
						foreach (var memberTocheck in markerContainer.SubMember.OfType<Marker>())
						{
							switch (memberTocheck.Orientation)
							{
								case CursorAlignment.Vertical:
									// A new TimeAxis decides, for each existing marker, whether
									// AttachToAxis may be shown: vertical markers need the axis on
									// X, horizontal markers need it on Y.
									memberTocheck.AttachToAxisBrowsable = timeAxis.Orientation == AxisOrientation.X;
									break;
								case CursorAlignment.Horizontal:
									memberTocheck.AttachToAxisBrowsable = timeAxis.Orientation == AxisOrientation.Y;
									break;
							}
						}
					}
					timeAxis.OrientationChanged += this.TimeAxis_OrientationChanged;
				}
				axis.ScalingModeChanged += this.Axis_ScalingModeChanged;
				axis.OrientationChanged += this.Axis_OrientationChanged;
				axis.TitleChanged += Axis_TitleChanged;
				UpdateActualTitle();

				this.UpdateUnits();

				// With aspect ratio kept, each new axis that is not the reference axis is switched
				// to synchronized scaling. X and Y axes also take their scale factor from the
				// style, while a Z axis is left unchanged.
				ars = this.SubMember.OfType<AspectRatioScalingStyle>().FirstOrDefault();
				if (ars != null)
				{
					if (ars.KeepAspectRatio && axis.Orientation != ars.ReferenceAxis)
					{
						axis.ScalingMode = ScaleModes.SynchronizeXY;
					}
					switch (axis.Orientation)
					{
						case AxisOrientation.X:
							axis.AspectRatioScaleFactor = ars.XScaleFactor;
							break;
						case AxisOrientation.Y:
							axis.AspectRatioScaleFactor = ars.YScaleFactor;
							break;
					}
				}

				this.RefreshIcon(false);
			}
			else if ((ars = Added as AspectRatioScalingStyle) != null)
			{
				Added.PropertyChanged += this.AspectRatioScalingPropertyChanged;
				// Turning on kept aspect ratio synchronizes every non-reference axis, and returns
				// the reference axis from SynchronizeXY to AutoGrowNShrink, since that axis is
				// what the others follow.
				if (ars.KeepAspectRatio)
				{
					foreach (Axis a in this.SubMember.OfType<Axis>())
					{
						if (a.Orientation != ars.ReferenceAxis)
						{
							a.ScalingMode = ScaleModes.SynchronizeXY;
						}
						else if (a.ScalingMode == ScaleModes.SynchronizeXY)
						{
							a.ScalingMode = ScaleModes.AutoGrowNShrink;
						}

						switch (a.Orientation)
						{
							case AxisOrientation.X:
								a.AspectRatioScaleFactor = ars.XScaleFactor;
								break;
							case AxisOrientation.Y:
								a.AspectRatioScaleFactor = ars.YScaleFactor;
								break;
						}
					}
				}
			}
			else if ((interpreter = Added as AcquisitionInterpreter) != null)
			{
				if (interpreter.Acquisition != null)
				{
					this.ValidateMarkerPositions();
				}
                interpreter.AcquisitionChanged += AcquisitionInterpreter_AcquisitionChanged;
				interpreter.ScaleResultChanged += this.AcquisitionInterpreter_ScaleResultChanged;
				interpreter.OffsetResultChanged += this.AcquisitionInterpreter_OffsetResultChanged;
				interpreter.ResultingUnitChanged += AcquisitionInterpreter_ResultingUnitChanged;
				// Subscribing to PropertyChanging lets oldOffset and oldScaleFactor capture values
				// before they change, which the ResultChanged handlers need to move markers.
				interpreter.PropertyChanging += this.AcquisitionInterpreter_PropertyChanging;

				this.UpdateUnits();
			}
			else if ((shape = Added as ScopeShape) != null)
			{
				this.addedShape(shape);
			}
			else if ((indexScaling = Added as IndexScaling) != null)
			{
				indexScaling.ScaleFactorChanged += this.IndexScaling_ScaleFactorChanged;
				indexScaling.OffsetChanged += this.IndexScaling_OffsetChanged;
				indexScaling.PropertyChanging += this.IndexScaling_PropertyChanging;
				this.ValidateMarkerPositions();
			}
			base.OnSubMemberAdded(Added);
		}

		/// <summary>
		/// Called when [submember removed].
		/// </summary>
		/// <param name="Removed">The removed.</param>
		protected override void OnSubMemberRemoved(MeasurementMemberBase Removed)
		{
			// Undoes the wiring from OnSubMemberAdded by child type and then does removal-specific
			// cleanup, such as unbinding markers, renumbering chart positions and refreshing units
			// and titles, before calling the base handler.
			Marker marker;
			IndexScaling indexScaling;
			Axis axis;
			TimeAxis timeAxis;
			ChartPositionStyle cps;
			AcquisitionInterpreter acquisitionInterpreter;
			AxisStyle axisStyle;
			Channel channel;
			if ((axisStyle = Removed as AxisStyle) != null)
			{
				axisStyle.VisibleChanged -= this.AxisStyle_VisibleChanged;
				axisStyle.ShowNameChanged -= this.AxStyle_ShowNameChanged;
				this.RefreshIcon(false);
			}
			else if ((marker = Removed as Marker) != null)
			{
				marker.PositionValidating -= this.Marker_PositionValidating;
                marker.AttachToAxisChanged -= this.M_AttachToAxisChanged;

				marker.GetNearestPosition = new BaseMarker.DelGetNearestPosition(this.GetNearestPosition);
				marker.OrientationChanged -= this.M_OrientationChanged;
				this.UnbindChannelFromMarker(marker);
			}
			else if ((axis = Removed as Axis) != null)
			{
				axis.ScalingModeChanged -= this.Axis_ScalingModeChanged;
				axis.OrientationChanged -= this.Axis_OrientationChanged;
				axis.TitleChanged -= this.Axis_TitleChanged;
				timeAxis = Removed as TimeAxis;
				if (timeAxis != null)
				{
					timeAxis.OrientationChanged -= this.TimeAxis_OrientationChanged;
				}
			}
			else if (Removed is AspectRatioScalingStyle)
			{
				Removed.PropertyChanged -= this.AspectRatioScalingPropertyChanged;
			}
			else if ((cps = Removed as ChartPositionStyle) != null)
			{
				cps.PositionChanged -= this.ChartPositionStyle_PositionChanged;
				cps.PositionValidating -= this.ChartPositionStyle_PositionValidating;
				// Closes the gap left by the removed position style, for example 0, 2, 3 become 0,
				// 1, 2.
				this.CheckContinuousPositions();
			}
			else if ((acquisitionInterpreter = Removed as AcquisitionInterpreter) != null)
			{
				acquisitionInterpreter.AcquisitionChanged -= this.AcquisitionInterpreter_AcquisitionChanged;
				acquisitionInterpreter.ScaleResultChanged -= this.AcquisitionInterpreter_ScaleResultChanged;
				acquisitionInterpreter.OffsetResultChanged -= this.AcquisitionInterpreter_OffsetResultChanged;
				Removed.PropertyChanging -= this.AcquisitionInterpreter_PropertyChanging;
				acquisitionInterpreter.ResultingUnitChanged -= this.AcquisitionInterpreter_ResultingUnitChanged;

				this.UpdateUnits();

				this.CheckContinuousPositions();
			}
			else if ((indexScaling = Removed as IndexScaling) != null)
			{
				indexScaling.OffsetChanged -= this.IndexScaling_OffsetChanged;
				indexScaling.ScaleFactorChanged -= this.IndexScaling_ScaleFactorChanged;
				indexScaling.PropertyChanging -= this.IndexScaling_PropertyChanging;
			}
			else if ((channel = Removed as Channel) != null)
			{
				channel._IsAllowedAcquistion -= IsAllowedAcquisition;
				channel.NameChanged -= Channel_OrderRelatedPropChanged;
				channel.SortPriorityChanged -= Channel_OrderRelatedPropChanged;
				// Markers are unbound from the removed channel before the title is re-evaluated.
				// Clearing a title reference to this channel then triggers one more full title
				// update.
				this.UnbindChannelFromMarker(channel);
				this.UpdateActualTitleFromChannel();
				this.UnbindChannelFromRealtedStyles(channel);
			}
			base.OnSubMemberRemoved(Removed);
		}



		/// <summary>
		/// Adds the member.
		/// </summary>
		/// <param name="add">The element.</param>
		protected override void _AddMember(MeasurementMemberBase add)
		{
			// Enforces uniqueness before the base add. A new axis replaces any existing axis with
			// the same orientation, and a new aspect-ratio style replaces the old one. Axes,
			// aspect-ratio styles and channels skip the IsAllowedMember check that every other
			// type must pass.
			if (add is Axis)
			{
				if (this.SubMember.Any(x => x is Axis && ((Axis)x).Orientation == ((Axis)add).Orientation))
				{
					base.RemoveMember(this.SubMember.First(x => x is Axis && ((Axis)x).Orientation == ((Axis)add).Orientation));
				}
			}
			else if (add is AspectRatioScalingStyle)
			{
				if (this.SubMember.Any(x => x is AspectRatioScalingStyle))
				{
					base.RemoveMember(this.SubMember.First(x => x is AspectRatioScalingStyle));
				}
			}
			else if (add is Channel channel)
			{
				// Outside clone or XML reading, a channel joining existing channels gets a
				// SortPriority. Without a position style it becomes one above the highest channel
				// priority (3 and 5 give 6). With a position style the priority comes from its
				// chart neighbours. The first channel keeps its own priority.
				if (!this.OnCloneOrReadXML)
				{
					if (this.subMember.Any(x => x is Channel))
					{
						if (channel.GetAttachedPositionStyle() == null)
						{
							add.SortPriority = this.subMember.OfType<Channel>().Select(x => x.SortPriority).Max() + 1;
						}
						else
						{
							this.SetUniqueChannelSortPrio(channel, this.CalcChannelSortPrio(channel.GetAttachedPositionStyle()));
						}
					}
				}
			}
            else if (!this.IsAllowedMember(add))
			{
				throw new WrongChildTypeException(this, add);
			}


            if (add is Acquisition || add is MarkerContainer)
            {
                Acquisition tmpAcq = add as Acquisition;
                if(tmpAcq != null)
                {
                    // Only one acquisition carrying an ImageSize is kept; a second one is silently
                    // not added.
                    if(tmpAcq.SubMember.Any(x => x is ImageSize))
                    {
                        if(this.subMember.OfType<Acquisition>().Where(x => x.SubMember.Any(y => y is ImageSize)).Count() >= 1)
                        {
                            return;
                        }
                    }
                }
                else
                {
                    MarkerContainer tmpCon = add as MarkerContainer;
                    // A second marker container absorbs the markers of the existing one, which is
                    // then taken out of the list, and its ImageAmount is reset to 0, so the group
                    // still holds a single container.
                    if(tmpCon != null && this.subMember.Count(x => x is MarkerContainer) >= 1)
                    {
                        foreach (Marker marker in this.subMember.OfType<MarkerContainer>().First().SubMember.OfType<Marker>())
                        {
                            tmpCon.AddMember(marker);
                        }
                        this.subMember.Remove(this.subMember.OfType<MarkerContainer>().First());
                        tmpCon.ImageAmount = 0;
                    }
                }
            }
			base._AddMember(add);
		}

        /// <summary>
        /// Types accepted as children apart from the ones handled separately in _AddMember. An
        /// Acquisition qualifies only when it carries an ImageSize.
        /// </summary>
        protected virtual bool IsAllowedMember(MeasurementMemberBase member)
        {
            return member is Channel ||
                member is ScopeShape ||
                member is MarkerContainer ||
                (member is Acquisition acquisition && acquisition.SubMember.Any(x => x is ImageSize)) ||
				member is Comment || 
				member is CommentGroup;
				
        }

		#region copy

		/// <summary>
		/// Sets the copied element.
		/// </summary>
		/// <param name="org">The element.</param>
		protected override void _SetCopy(MeasurementMemberBase org)
		{
			// Copies the backing fields directly, so copying raises no validating or changed
			// events and records no undo steps.
			AxisGroup copy = org as AxisGroup;
			if (copy != null)
			{
				this._Enabled = copy.Enabled;
				this._ShowTitle = copy.ShowTitle;
				this._ChannelRelatedGuid = copy.ChannelRelatedGuid;
				this._ForeColor = copy.ForeColor;
			}
			base._SetCopy(org);
		}

		#endregion

		/// <summary>
		/// Updates the property attributes.
		/// </summary>
		public override void UpdatePropertyAttributes()
		{
			base.UpdatePropertyAttributes();

			this.SetBrowsable(true, "DisplayColor", "Comment", "Name");

			// The title-source picker appears only while CanShowTitle is true, and the free Title
			// only when the title mode is True as well.
			this.SetBrowsable(this.CanShowTitle == true, "AxisGroupNameSetter");
			this.SetBrowsable(this.CanShowTitle == true && this.ShowTitle == UseTitleFrom.True, "Title");

			this.SetDisplayName("AxisGroup.CanvasColor", "DisplayColor");
			this.SetCategory("Common", "DisplayColor", "Title");
		}

		/// <summary>
		/// Gets the commands.
		/// </summary>
		/// <returns>All <see cref="T:TwinCAT.Measurement.ProjectBase.MenuCommand">MenuCommands</see> for <see cref="T:Gui.org.ScopeProject.AxisGroup">AxisGroup</see></returns>
		public override MenuCommand[] GetCommands()
		{
            // Builds the context menu from the chart type. Shape commands exist only for XY, Y
            // markers follow CanAddYMarker, time markers exist for XY, YT and XYZ, and X markers
            // follow CanAddXMarker. In a YT chart an X marker is created as a TimeMarker. ArrayBar
            // index markers follow the IndexAxis orientation.
            List<MenuCommand> list = new List<MenuCommand>(base.GetCommands());
            list.Add(new MenuCommand("AddComment", delegate(object o)
            {
                Comment comment = this.AddComment();
                FocusHelper.RaiseFocus(this, comment);
            }));
            list.Add(new MenuCommand("AddTemplateComment", delegate(object o)
            {
                var comment = this.AddTemplateComment(o as string);
				if (comment != null)
				{
                    FocusHelper.RaiseFocus(this, comment);
                }		
            }));
            ChartType chartType = InteractionHelper.GetChartType(this);
			if (chartType == ChartType.XY)
			{
				list.Add(new MenuCommand("NewAngularShape", delegate(object o)
				{
					base.AddMember(new AngularShape());
				}));
				list.Add(new MenuCommand("NewRoundShape", delegate(object o)
				{
					base.AddMember(new RoundShape());
				}));
				list.Add(new MenuCommand("AddShape", delegate(object o)
				{
					this.LoadShapeFromFile((string)o);
				}));
			}
			if (this.CanAddYMarker(chartType))
			{
				list.Add(new MenuCommand("NewYMarker", delegate(object o)
				{
					_CreateMarker(CursorAlignment.Horizontal, false);
				}));
			}
			if (chartType == ChartType.XY || chartType == ChartType.YT ||
				chartType == ChartType.XYZ
				)
			{
				list.Add(new MenuCommand("NewTimeMarker", delegate(object o)
				{
					TimeMarker m = new TimeMarker();
					// The time marker is created but only attached when a marker container already
					// exists.
					if (this.subMember.OfType<MarkerContainer>().FirstOrDefault() != null)
					{
						this.subMember.OfType<MarkerContainer>().FirstOrDefault().AddMember(m);
					}
				}));
			}
			if (this.CanAddXMarker(chartType))
			{
				list.Add(new MenuCommand("NewXMarker", delegate(object o)
				{
					_CreateMarker(CursorAlignment.Vertical, chartType == ChartType.YT);
				}));
			}

			if (chartType == ChartType.ArrayBar)
			{
				var index = this.FirstOrDefault<IndexAxis>();
				if (index != null)
				{
					if (index.Orientation == AxisOrientation.X)
					{
						list.Add(new MenuCommand("NewXIndexMarker", delegate(object o)
						{
							_CreateMarker(CursorAlignment.Vertical, false);
						}));
					}
					else
					{
						list.Add(new MenuCommand("NewYIndexMarker", delegate(object o)
						{
							_CreateMarker(CursorAlignment.Horizontal, false);
						}));
					}
				}
			}
			// The axis-scale toggle starts checked when there is no ValueAxis or when the first
			// ValueAxis is not explicitly hidden. Toggling applies to every value and index axis
			// that has a style.
			var first = this.SubMember.OfType<ValueAxis>().FirstOrDefault();
			var sw = first == null || first.Style?.Visible != false;
			list.Add(new MenuCommand("SwitchVisible", delegate(object o)
			{
				foreach (var axis in this.SubMember.Where(x => x is ValueAxis || x is IndexAxis).OfType<Axis>())
				{
					if (axis.Style != null)
						axis.Style.Visible = (bool)o;
				}
			}, true, true, sw, "Show Axis Scale"));
			list.Add(new MenuCommand("NewChannel", this._AddConfiguratedChannel));
			list.Add(new MenuCommand("SwitchEnabeld", delegate(object o)
			{
				this.Enabled = (bool)o;
            }, true, true, this.Enabled, "Visible"));
            list.Add(new MenuCommand("AddToMWindow", delegate (object o)
            {
                this.AddToMarkerWindow?.Invoke(this, EventArgs.Empty);
			}, this.RefControlStyle == null, true, false));
			list.Add(new MenuCommand("ApplyFullSymbolName", delegate(object o)
			{
            }, true, true, false));
			return list.ToArray();
		}

		/// <summary>
		/// Gets the interpeter.
		/// </summary>
		/// <param name="guid">The unique id.</param>
		/// <returns>Associated <see cref="T:Gui.org.ScopeProject.AcquisitionInterpreter">AcquisitionInterpreter</see></returns>
		public override AcquisitionInterpreter GetInterpeter(Guid guid)
		{
			// Searches only channels, shapes and marker containers and returns the first
			// interpreter with the GUID, or null.
			AcquisitionInterpreter interpreter = null;
			foreach (ScopeMemberContainerBase member in this.GetSubMember<ScopeMemberContainerBase>())
			{
				if (member is Channel || member is ScopeShape || member is MarkerContainer)
				{
					if (member.FindInterpreter(guid, out interpreter))
					{
						return interpreter;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Raises the <see cref="E:TitleChanged" /> event.
		/// </summary>
		protected override void OnTitleChanged()
		{
			// Only the True title mode shows Title directly, so only that mode needs a refresh
			// here.
			base.OnTitleChanged();

			if (this.ShowTitle == UseTitleFrom.True)
			{
				this.ActualTitle = this.Title;
			}
		}

		/// <summary>
		/// Raises the <see cref="E:NameChanged" /> event.
		/// </summary>
		protected override void OnNameChanged()
		{
			// The name feeds both the Name title mode and every axis whose style shows the group
			// name.
			base.OnNameChanged();

			this.UpdateActualTitleFromName();
			this.UpdateAxisTitles();
		}

		/// <summary>
		/// After a copy, maps GUIDs that referred to old members onto their replacements: first for
		/// each axis style's channel reference, then for the group's own title channel. GUIDs
		/// missing from the dictionary stay unchanged.
		/// </summary>
		protected override void RefreshGUIDReferences(Dictionary<Guid, MeasurementMemberBase> keyValuePairs)
		{
			base.RefreshGUIDReferences(keyValuePairs);
			MeasurementMemberBase member;
			foreach (AxisStyle axisstyle in this.GetSubMember<Axis, AxisStyle>())
            {
				if (keyValuePairs.TryGetValue(axisstyle.ChannelRelatedGuid, out member))
				{
					axisstyle.ChannelRelatedGuid = member.Guid;
				}
            }

			if (keyValuePairs.TryGetValue(this.ChannelRelatedGuid, out member))
			{
				// Goes through the validating setter, so the new GUID must match a channel in this
				// group unless OnCloneOrReadXML is set.
				this.ChannelRelatedGuid = member.Guid;
			}
		}

        #region Event handler
        private void AcquisitionInterpreter_AcquisitionChanged(object sender, EventArgs e)
        {
            // Marker positions are re-snapped only once an acquisition is actually assigned.
            if (((AcquisitionInterpreter)sender).Acquisition != null)
            {
                this.ValidateMarkerPositions();
            }
        }

        /// <summary>
        /// Positions are constrained only when the marker's axis is an IndexAxis: vertical markers
        /// against the X axis and horizontal markers against the Y axis. Any other axis, or no
        /// axis, lets the position through. Index constraints are checked against the group's
        /// channels by IndexMarkerPosHelper.
        /// </summary>
        private void Marker_PositionValidating(object sender, TwinCAT.Measurement.ProjectBase.ValidatingEventArgs e)
        {
            Marker marker = sender as Marker;
            if (marker != null)
            {
                if (marker.Orientation == CursorAlignment.Vertical && !(this.FirstOrDefault<Axis>(x => x.Orientation == AxisOrientation.X) is IndexAxis))
                {
                    e.Cancel = false;

                    return;
                }
                else if (marker.Orientation == CursorAlignment.Horizontal && !(this.FirstOrDefault<Axis>(x => x.Orientation == AxisOrientation.Y) is IndexAxis))
                {
                    e.Cancel = false;

                    return;
                }

                IndexMarkerPosHelper.ValidateIndexMarkerPosition(this.GetSubMember<Channel>(), sender as Marker, e);   
            }
            else
            {
                e.Cancel = false;
            }
        }

        /// <summary>
        /// Converts a marker between an absolute value and a percentage of the display range
        /// whenever AttachToAxis flips. Example: range 0 to 200. Attaching turns 25 into 50;
        /// detaching turns 50 back into 25. Vertical markers use the X ValueAxis and horizontal
        /// markers the Y ValueAxis. Without such an axis or its range callback, the position is
        /// left alone.
        /// </summary>
        private void M_AttachToAxisChanged(object sender, EventArgs e)
        {
            var marker = sender as Marker;
            if (marker != null)
            {
                ValueAxis relatedAxis = null;
                if (marker.Orientation == CursorAlignment.Horizontal)
                {
                    relatedAxis = this.GetSubMember<ValueAxis>().FirstOrDefault(x => x.Orientation == AxisOrientation.Y);
                }
                else
                {
                    relatedAxis = this.GetSubMember<ValueAxis>().FirstOrDefault(x => x.Orientation == AxisOrientation.X);
                }
                
                if (relatedAxis != null && relatedAxis.GetDisplayRange != null)
                {
                    double min, max;
                    relatedAxis.GetDisplayRange(out min, out max);

                    if (marker.AttachToAxis)
                    {
                        var newPosition = min + (max - min) * (marker.Position / 100);
                        // On a logarithmic axis the range is in log10 units. Example: min 0 and
                        // max 3 at 50% give 10^1.5, about 31.6.
                        if (relatedAxis.Logarithmic)
                        {
                            newPosition = Math.Pow(10, newPosition);
                        }
                        marker.Position = newPosition;
                    }
                    else
                    {
                        double curPosition = marker.Position;
                        if (relatedAxis.Logarithmic)
                        {
							// Detaching on a log axis takes log10 of the absolute value, with zero
							// mapped to MinLogVal. Example: 100 in the range 0 to 3 gives 2 / 3 *
							// 100, about 66.7 percent.
							if(curPosition == 0)
							{
								curPosition = MinLogVal;
							}
							else
							{
								if (curPosition < 0)
									curPosition = -curPosition;

								curPosition = Math.Log10(curPosition);
							}
                        }
                        marker.Position = (curPosition - min) / (max - min) * 100;
                    }
                }
            }
        }

        /// <summary>
        /// When an axis switches to SynchronizeXY, every other axis in SynchronizeXY drops back to
        /// AutoGrowNShrink.
        /// </summary>
        private void Axis_ScalingModeChanged(object sender, EventArgs e)
        {
            if (sender is Axis)
            {
                var axis = sender as Axis;
                if (axis.ScalingMode == ScaleModes.SynchronizeXY)
                {
                    foreach (Axis a in this.SubMember.OfType<Axis>())
                    {
                        if (a != axis && a.ScalingMode == ScaleModes.SynchronizeXY)
                        {
                            a.ScalingMode = ScaleModes.AutoGrowNShrink;
                        }
                    }
                }
            }
        }

		private void Axis_TitleChanged(object sender, EventArgs e)
        {
			var axis = sender as Axis;
			// Only the axis that supplies the title, matching the axis-based title mode by
			// orientation, updates ActualTitle.
			if(axis != null && Helper.UseTitleFromHelper.IsFromAxis(this.ShowTitle) && axis.Orientation == Helper.UseTitleFromHelper.ToOrientation(this.ShowTitle))
            {
				this.ActualTitle = axis.Title;
			}
		}

		private void Axis_OrientationChanged(object sender, EventArgs e)
		{
			// A full recompute is needed because an axis-based title depends on which axis
			// currently has the orientation.
			this.UpdateActualTitle();
		}

        private void AxisStyle_VisibleChanged(object sender, EventArgs e)
        {
            this.RefreshIcon(false);
        }

        private void AxStyle_ShowNameChanged(object sender, EventArgs e)
        {
            this.UpdateAxisTitle(sender as AxisStyle);
        }

        private void AspectRatioScalingPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var ars = sender as AspectRatioScalingStyle;
            if (ars != null)
            {
                switch (e.PropertyName)
                {
                    // Kept aspect ratio synchronizes all non-reference axes. Releasing it returns
                    // every synchronized axis to AutoGrowNShrink.
                    case (nameof(AspectRatioScalingStyle.KeepAspectRatio)):
                        {
                            if (ars.KeepAspectRatio)
                            {
                                foreach (var axis in this.SubMember.OfType<Axis>().Where(x => x.Orientation != ars.ReferenceAxis))
                                {
                                    axis.ScalingMode = ScaleModes.SynchronizeXY;
                                }
                            }
                            else
                            {
                                foreach (var axis in this.SubMember.OfType<Axis>().Where(x => x.ScalingMode == ScaleModes.SynchronizeXY))
                                {
                                    axis.ScalingMode = ScaleModes.AutoGrowNShrink;
                                }
                            }
                        }
                        break;
                    // When the reference axis changes while aspect ratio is kept, the new
                    // reference stops synchronizing first, then every other axis is synchronized.
                    case (nameof(AspectRatioScalingStyle.ReferenceAxis)):
                        {
                            if (ars.KeepAspectRatio)
                            {
                                {
                                    foreach (var axis in this.SubMember.OfType<Axis>().Where(x => x.Orientation == ars.ReferenceAxis && x.ScalingMode == ScaleModes.SynchronizeXY))
                                    {
                                        axis.ScalingMode = ScaleModes.AutoGrowNShrink;
                                    }
                                    foreach (var axis in this.SubMember.OfType<Axis>().Where(x => x.Orientation != ars.ReferenceAxis))
                                    {
                                        axis.ScalingMode = ScaleModes.SynchronizeXY;
                                    }
                                }
                            }
                        }
                        break;
                    // Re-applies the X and Y scale factors to the axes with those orientations.
                    case (nameof(AspectRatioScalingStyle.AspectRatioScaling)):
                        {
                            foreach (var axis in this.SubMember.OfType<Axis>())
                            {
                                switch (axis.Orientation)
                                {
                                    case AxisOrientation.X:
                                        axis.AspectRatioScaleFactor = ars.XScaleFactor;
                                        break;
                                    case AxisOrientation.Y:
                                        axis.AspectRatioScaleFactor = ars.YScaleFactor;
                                        break;
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Captures the interpreter and its value before OffsetResult or ScaleResult changes. The
        /// matching ResultChanged handler checks this interpreter by identity before it moves
        /// markers.
        /// </summary>
        private void AcquisitionInterpreter_PropertyChanging(object sender, System.ComponentModel.PropertyChangingEventArgs e)
        {
            var ai = sender as AcquisitionInterpreter;
            if (ai != null)
            {
                switch (e.PropertyName)
                {
                    case (nameof(AcquisitionInterpreter.OffsetResult)):
                        this.oldOffset = new Tuple<AcquisitionInterpreter, double>(ai, ai.OffsetResult);
                        break;
                    case (nameof(AcquisitionInterpreter.ScaleResult)):
                        this.oldScaleFactor = new Tuple<AcquisitionInterpreter, double>(ai, ai.ScaleResult);
                        break;
                }
            }
        }

        /// <summary>
        /// Looks for the interpreter that owns the changing IndexScaling, first under channels,
        /// then under marker position updaters, and stores it with the old offset or factor. If no
        /// owner is found, Item1 is null and the later changed handlers ignore the change.
        /// </summary>
        private void IndexScaling_PropertyChanging(object sender, System.ComponentModel.PropertyChangingEventArgs e)
        {
            var iSc = sender as IndexScaling;
            if (iSc != null)
            {
                AcquisitionInterpreter specAqInterp = null;
                foreach (var channel in this.SubMember.OfType<Channel>())
                {
                    if (specAqInterp != null)
                        break;
                    foreach (var intpr in channel.SubMember.OfType<AcquisitionInterpreter>())
                    {
                        if (intpr.SubMember.Contains(iSc))
                        {
                            specAqInterp = intpr;
                            break;
                        }
                    }
                }
				if(specAqInterp == null)
				{
					//find IndexScaling in PropertyUpdater
					foreach (var intpr in this.GetSubMember<MarkerContainer, Marker>()
												.GetSubMember<PropertyUpdater>()
												.GetSubMember<AcquisitionInterpreter>())
					{
						if (intpr.SubMember.Contains(iSc))
						{
							specAqInterp = intpr;
							break;
						}
					}
				}

                switch (e.PropertyName)
                {
                    case (nameof(IndexScaling.Offset)):
                        this.oldOffset = new Tuple<AcquisitionInterpreter, double>(specAqInterp, iSc.Offset);
                        break;
                    case (nameof(IndexScaling.ScaleFactor)):
                        this.oldScaleFactor = new Tuple<AcquisitionInterpreter, double>(specAqInterp, iSc.ScaleFactor);
                        break;
                }
            }
        }

        /// <summary>
        /// True when the first TimeAxis lies along the marker's direction: X for vertical markers,
        /// Y for horizontal ones.
        /// </summary>
        private bool AttachToTimeAxis(Marker marker)
        {
            TimeAxis timeAxis = this.subMember.OfType<TimeAxis>().FirstOrDefault() as TimeAxis;
            if (timeAxis != null && marker != null)
            {
                switch (marker.Orientation)
                {
                    case CursorAlignment.Vertical:
                        return timeAxis.Orientation == AxisOrientation.X;
                    case CursorAlignment.Horizontal:
                        return timeAxis.Orientation == AxisOrientation.Y;
                }
            }
            return false;
        }

        private void TimeAxis_OrientationChanged(object sender, EventArgs e)
        {
            // Recomputes, for every marker in the first container, whether AttachToAxis may be
            // shown for the time axis's new orientation.
            TimeAxis timeAxis = sender as TimeAxis;
            if (timeAxis != null)
            {
                MarkerContainer markerContainer = this.subMember.OfType<MarkerContainer>().FirstOrDefault();
                if (markerContainer != null)
                {
                    foreach (var memberTocheck in markerContainer.SubMember.OfType<Marker>())
                    {
                        switch (memberTocheck.Orientation)
                        {
                            case CursorAlignment.Vertical:
                                memberTocheck.AttachToAxisBrowsable = timeAxis.Orientation == AxisOrientation.X;
                                break;
                            case CursorAlignment.Horizontal:
                                memberTocheck.AttachToAxisBrowsable = timeAxis.Orientation == AxisOrientation.Y;
                                break;
                        }
                    }
                }
            }
        }

        private void M_OrientationChanged(object sender, EventArgs e)
        {
            Marker marker = sender as Marker;
            if (marker != null)
            {
                // With several time axes, the last one in the loop decides the marker's
                // AttachToAxisBrowsable.
                foreach (var timeAxis in this.SubMember.OfType<TimeAxis>())
                {
                    switch (marker.Orientation)
                    {
                        case CursorAlignment.Vertical:
                            marker.AttachToAxisBrowsable = timeAxis.Orientation == AxisOrientation.X;
                            break;
                        case CursorAlignment.Horizontal:
                            marker.AttachToAxisBrowsable = timeAxis.Orientation == AxisOrientation.Y;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Acts only for an interpreter inside one of this group's channels that matches the
        /// captured oldOffset, and only with exactly one marker container. Markers along the
        /// interpreter's direction are affected: Y usage means horizontal markers, anything else
        /// vertical. Only markers not tied to a reused acquisition through their position updater
        /// trigger the question.
        /// </summary>
        private void AcquisitionInterpreter_OffsetResultChanged(object sender, EventArgs e)
        {
            AcquisitionInterpreter acq = sender as AcquisitionInterpreter;
            if (acq != null && this.SubMember.OfType<Channel>().Any(x => x.Contains(acq, false)))
            {
                if (acq == this.oldOffset.Item1 && this.SubMember.OfType<MarkerContainer>().Count() == 1)
                {
                    var markerContainer = this.SubMember.OfType<MarkerContainer>().First();
                    if (markerContainer.SubMember.OfType<Marker>().Where(x => x.Orientation == (acq.Usage == DataUsage.Y ? CursorAlignment.Horizontal : CursorAlignment.Vertical) && (x.PositionPropertyUpdater == null || x.PositionPropertyUpdater.ReusedAcquisitionOrInterpreter == Guid.Empty)).Count() > 0)
                    {                        
                        QuestionManager.IAnswer ans = null;
                        if (!this.SuppressMessages)
                        {
                            // A Yes/No question defaulting to No is asked; with messages
                            // suppressed, the shift is applied without asking.
                            ans = QuestionManager.QuestionerManager.Instance[typeof(ScopeProject)].AskQuestion(new QuestionManager.YesNoQuestion(Properties.Resource.Message_AxisGroup_RefreshMarkerPositionAfterChangingOffsetOfAChannel_Title, Properties.Resource.Message_AxisGroup_RefreshMarkerPositionAfterChangingOffsetOfAChannel_Text, "RefreshMarkerPositionOffset", QuestionManager.StandardAnswers.No));
                        }
                        if (this.SuppressMessages || (ans != null && ((QuestionManager.StandardAnswer)ans).Result == QuestionManager.StandardAnswers.Yes))
                        {
                            foreach (Marker marker in markerContainer.SubMember.OfType<Marker>().Where(x => x.Orientation == (acq.Usage == DataUsage.Y ? CursorAlignment.Horizontal : CursorAlignment.Vertical)))
                            {
                                // The marker keeps its place relative to the data: new = position
                                // - old offset + new offset. Example: 12 with the offset going
                                // from 2 to 5 becomes 15.
                                marker.Position = marker.Position - this.oldOffset.Item2 + acq.OffsetResult;
                            }
                        }
                    }
                    foreach (var member in this.SubMember.OfType<AxisGroup>())
                    {
                        foreach (var axis in member.SubMember.OfType<Axis>())
                        {
                            axis.RescaleToDefault();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same conditions as the offset handler, but for scale changes. Axes are rescaled to their
        /// defaults whenever the captured interpreter matches, even when no marker container
        /// exists.
        /// </summary>
        private void AcquisitionInterpreter_ScaleResultChanged(object sender, EventArgs e)
        {
            AcquisitionInterpreter acq = sender as AcquisitionInterpreter;
            if (acq != null && this.SubMember.OfType<Channel>().Any(x => x.Contains(acq, false)))
            {
                if (acq == this.oldScaleFactor.Item1)
                {
                    if (this.SubMember.OfType<MarkerContainer>().Count() == 1)
                    {
                        var markerContainer = this.SubMember.OfType<MarkerContainer>().First();
                        if (markerContainer.SubMember.OfType<Marker>().Where(x => x.Orientation == (acq.Usage == DataUsage.Y ? CursorAlignment.Horizontal : CursorAlignment.Vertical) && (x.PositionPropertyUpdater == null || x.PositionPropertyUpdater.ReusedAcquisitionOrInterpreter == Guid.Empty)).Count() > 0)
                        {
                            QuestionManager.IAnswer ans = null;
                            if (!this.SuppressMessages)
                            {
                                ans = QuestionManager.QuestionerManager.Instance[typeof(ScopeProject)].AskQuestion(new QuestionManager.YesNoQuestion(Properties.Resource.Message_AxisGroup_RefreshMarkerPositionAfterChangingScaleFactorOfAChannel_Title, Properties.Resource.Message_AxisGroup_RefreshMarkerPositionAfterChangingScaleFactorOfAChannel_Text, "RefreshMarkerPositionScaleFactor", QuestionManager.StandardAnswers.No));
                            }
                            if (this.SuppressMessages || (ans != null && ((QuestionManager.StandardAnswer)ans).Result == QuestionManager.StandardAnswers.Yes))
                            {
                                foreach (Marker marker in markerContainer.SubMember.OfType<Marker>().Where(x => x.Orientation == (acq.Usage == DataUsage.Y ? CursorAlignment.Horizontal : CursorAlignment.Vertical)))
                                {
                                    // The marker is scaled about the current offset: ((position -
                                    // offset) / old scale * new scale) + offset. Example: offset
                                    // 1, scale 2 to 4, marker 10 gives 9 / 2 * 4 + 1 = 19.
                                    marker.Position = ((marker.Position - acq.OffsetResult) / oldScaleFactor.Item2 * acq.ScaleResult) + acq.OffsetResult;
                                }
                            }
                        }
                    }
                    foreach (var axis in this.SubMember.OfType<Axis>())
                    {
                        axis.RescaleToDefault();
                    }
                }
            }
        }

        private void IndexScaling_OffsetChanged(object sender, EventArgs e)
        {
            IndexScaling ind = sender as IndexScaling;
            // Matches the sender against the first IndexScaling under the interpreter captured in
            // oldOffset. The null-conditionals cover the case where nothing was captured or no
            // owner was found. Only vertical markers are shifted, and axes are rescaled
            // afterwards.
            if (ind != null && ind == this.oldOffset?.Item1?.SubMember.OfType<IndexScaling>().FirstOrDefault())
            {
                if (this.SubMember.OfType<MarkerContainer>().Count() == 1)
                {
                    var markerContainer = this.SubMember.OfType<MarkerContainer>().First();
                    if (markerContainer.SubMember.OfType<Marker>().Where(x => x.Orientation == CursorAlignment.Vertical && (x.PositionPropertyUpdater == null || x.PositionPropertyUpdater.ReusedAcquisitionOrInterpreter == Guid.Empty)).Count() > 0)
                    {
                        QuestionManager.IAnswer ans = null;
                        if (!this.SuppressMessages)
                        {
                            ans = QuestionManager.QuestionerManager.Instance[typeof(ScopeProject)].AskQuestion(new QuestionManager.YesNoQuestion(Properties.Resource.Message_AxisGroup_RefreshMarkerPositionAfterChangingOffsetOfAChannel_Title, Properties.Resource.Message_AxisGroup_RefreshMarkerPositionAfterChangingOffsetOfAChannel_Text, "RefreshMarkerPositionOffset", QuestionManager.StandardAnswers.No));
                        }
                        if(this.SuppressMessages || (ans != null && ((QuestionManager.StandardAnswer)ans).Result == QuestionManager.StandardAnswers.Yes))
                        {
                            foreach (Marker marker in markerContainer.SubMember.OfType<Marker>().Where(x => x.Orientation == CursorAlignment.Vertical))
                            {
                                // Example: an index marker at 40 with the offset going from 10 to
                                // 15 moves to 45.
                                marker.Position = marker.Position - this.oldOffset.Item2 + ind.Offset;
                            }
                        }
                    }
                }
                foreach (var axis in this.SubMember.OfType<Axis>())
                {
                    axis.RescaleToDefault();
                }
            }
        }

        private void IndexScaling_ScaleFactorChanged(object sender, EventArgs e)
        {
            IndexScaling ind = sender as IndexScaling;
            // Counterpart for index scale factors. Vertical markers are rescaled about the current
            // index offset, and the axes are not rescaled here.
            if (ind != null && ind == this.oldScaleFactor?.Item1?.SubMember.OfType<IndexScaling>().FirstOrDefault())
            {
                if (this.SubMember.OfType<MarkerContainer>().Count() == 1)
                {
                    var markerContainer = this.SubMember.OfType<MarkerContainer>().First();
                    if (markerContainer.SubMember.OfType<Marker>().Where(x => x.Orientation == CursorAlignment.Vertical && (x.PositionPropertyUpdater == null || x.PositionPropertyUpdater.ReusedAcquisitionOrInterpreter == Guid.Empty)).Count() > 0)
                    {
                        QuestionManager.IAnswer ans = null;
                        if (!this.SuppressMessages)
                        {
                            ans = QuestionManager.QuestionerManager.Instance[typeof(ScopeProject)].AskQuestion(new QuestionManager.YesNoQuestion(Properties.Resource.Message_AxisGroup_RefreshMarkerPositionAfterChangingScaleFactorOfAChannel_Title, Properties.Resource.Message_AxisGroup_RefreshMarkerPositionAfterChangingScaleFactorOfAChannel_Text, "RefreshMarkerPositionScaleFactor", QuestionManager.StandardAnswers.No));
                        }
                        if (this.SuppressMessages || (ans != null && ((QuestionManager.StandardAnswer)ans).Result == QuestionManager.StandardAnswers.Yes))
                        {
                            foreach (Marker marker in markerContainer.SubMember.OfType<Marker>().Where(x => x.Orientation == CursorAlignment.Vertical))
                            {
                                marker.Position = ((marker.Position - ind.Offset) / oldScaleFactor.Item2 * ind.ScaleFactor) + ind.Offset;
                            }
                        }
                    }
                }
            }
        }

        private void AcquisitionInterpreter_ResultingUnitChanged(object sender, EventArgs e)
        {
            // Unit text is rebuilt for every axis, since an interpreter's unit can feed any axis
            // its usage matches.
            UpdateUnits();
        }

        private void SStyle_FillModeValidating(object sender, ValidatingEventArgs e)
        {
            // Vetoes every FillMode change while attached; _Copy attaches it only around adding a
            // dropped channel.
            e.Cancel = true;
        }

        /// <summary>
        /// A channel's name or sort priority can change both the Channel-mode title and its chart
        /// position, so both are refreshed.
        /// </summary>
        private void Channel_OrderRelatedPropChanged(object sender, EventArgs e)
        {
            UpdateActualTitleFromChannel();
            UpdateSingleBarPosition(sender as Channel);
        }
		#endregion
		#endregion
	}
}
