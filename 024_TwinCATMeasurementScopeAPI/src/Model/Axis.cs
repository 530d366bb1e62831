/*
 * Models a chart axis whose orientation, manual range, scaling mode, inversion, logarithmic flag,
 * aspect factor and derived title and unit are changed through undoable properties. Each such
 * setter checks the value through a virtual hook and its event, then raises changing and changed
 * notifications around the assignment. It then appends a command whose undo and redo delegates
 * replay the same notification sequence. The axis holds at most one AxisStyle child; adding one
 * aligns the style with the axis orientation, copies user-setting colors when enabled, and
 * subscribes to its ShowName changes so ActualTitle follows Title. Orientation and ScalingMode
 * also drive the property-grid categories, display names and read-only flags built in
 * UpdatePropertyAttributes.
 */
namespace TwinCAT.Measurement.Scope.API.Model {
	using System;
	using System.ComponentModel;
	using System.Xml.Serialization;
	using Converter;
	using TwinCAT.Measurement.ProjectBase;
	using TwinCAT.Scope2.Communications;

	public abstract class Axis : ScopeMemberContainerBase {
		/// <summary>
		/// Supplies the axis whose style settings RefreshSpecificStyle copies when user settings
		/// are enabled; a null result, or an axis without a style, leaves the new style as it was
		/// added.
		/// </summary>
		public abstract Axis GetUserSettingsAxisInstance();

		#region Construction

		/// <summary>
		/// Defaults give a Y axis with a symmetric manual range of -0.5 to 0.5, auto
		/// grow-and-shrink scaling, linear and not inverted, and an aspect factor of 1; _ActualUnit
		/// gets no value here and starts null.
		/// </summary>
		public Axis() {
			_ActualTitle = string.Empty;
			_Logarithmic = false;
			_orientation = AxisOrientation.Y;
			_ManualMin = -0.5;
			_ManualMax = 0.5;
			_scalingMode = ScaleModes.AutoGrowNShrink;
			_Inverted = false;
			_aspectRatioScaleFactor = 1.0d;
			Suffix = ".svaxis";
		}

		/// <summary>
		/// Runs none of the assignments of the parameterless constructor, so each field starts at
		/// its type default unless the base constructor fills it.
		/// </summary>
		public Axis(Axis org) : base(org) { }

		#endregion

		#region Style

		/// <summary>
		/// Searches the child members for the first AxisStyle on every access and yields null when
		/// none has been added, which is why OnOrientationChanged, refreshLocalTitle and
		/// RefreshSpecificStyle check it first.
		/// </summary>
		[XmlIgnore, Browsable(false)]
		public AxisStyle Style => (AxisStyle) subMember.Find(delegate(MeasurementMemberBase x) { return (x is AxisStyle); });

		#endregion
		

		#region Orientation
		private AxisOrientation _orientation;
		[RefreshProperties(RefreshProperties.All)]
		[ResourceCategory("Common")]
		[Browsable(false)]
		[ReadOnly(false)]
		public AxisOrientation Orientation {
			get { return _orientation; }
			set {
				// Assigning the current value does nothing: no validation, no notifications and no
				// undo entry.
				if (_orientation != value) {
					// The command is built before validation; if validation refuses the value the
					// command is dropped, the field keeps its old value and nothing reaches the
					// undo history.
					MeasurementCommand undo = new MeasurementCommand(String.Format("{0}.Orientation <{1}->{2}>", this.Title, value, _orientation), this.Namespace);
					if (OnOrientationValidating(value)) {
						undo.PreValue = _orientation;
						undo.SetValue = value;
						// Undo and redo replay the same before-change, assign, changed sequence as
						// a direct set, so listeners and the attached style see identical
						// notifications either way.
						undo.UndoAction = delegate (object preVal) {
							OnBeforeOrientationChanged();
							_orientation = (AxisOrientation) preVal;
							OnOrientationChanged();
						};
						undo.RedoAction = delegate (object setVal) {
							OnBeforeOrientationChanged();
							_orientation = (AxisOrientation) setVal;
							OnOrientationChanged();
						};
						// Changing is raised while the field still holds the old orientation, so
						// listeners can read it.
						OnBeforeOrientationChanged();
						_orientation = value;
						OnOrientationChanged();
						// The command is appended only after the value has been applied, so the
						// history holds only changes that took effect.
						UndoRedoManager.Instance.Append(undo);
					}
				}
			}
		}

		/// <summary>
		/// Returns false when any OrientationValidating handler sets Cancel; with no handlers every
		/// value is accepted.
		/// </summary>
		protected internal virtual bool OnOrientationValidating(AxisOrientation value) {
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			OrientationValidating?.Invoke(this, e);
			return !e.Cancel;
		}
		public event EventHandler<ValidatingEventArgs> OrientationValidating;

		protected internal virtual void OnBeforeOrientationChanged() {
			this.RaisePropertyChanging("Orientation");
		}
		public event EventHandler OrientationChanged;

		/// <summary>
		/// Pushes the new orientation into the style first, so the style's strings already match
		/// when OrientationChanged subscribers and the changed notification run.
		/// </summary>
		protected internal virtual void OnOrientationChanged() {
			if (Style != null) // Orientation can be set before adding Style...
				SetStyleOrientation(Style);
			// Orientation is part of the category and display names set in
			// UpdatePropertyAttributes, so attribute listeners are told before the change is
			// announced.
			this.OnPropertyAttributesChanged();
			OrientationChanged?.Invoke(this, EventArgs.Empty);
			this.RaisePropertyChanged("Orientation", true);
		}
		#endregion
		#region ManualMin
		/// <summary>
		/// The two limits are set independently; a minimum above the maximum is accepted unless a
		/// ManualMinValidating handler cancels it.
		/// </summary>
		private double _ManualMin;
		[RefreshProperties(RefreshProperties.All)]
		[ResourceCategory("Scaling")]
		[ResourceDisplayName("Axis.ManuelMin")]
		[Browsable(true)]
		[ReadOnly(false)]
		[Visible(true)]
		public double ManualMin {
			get { return _ManualMin; }
			set {
				if (_ManualMin != value) {
					MeasurementCommand undo = new MeasurementCommand(String.Format("{0}.ManualMin <{1}->{2}>", this.Title, value, _ManualMin), this.Namespace);
					if (OnManualMinValidating(value)) {
						undo.PreValue = _ManualMin;
						undo.SetValue = value;
						undo.UndoAction = delegate (object preVal) {
							OnBeforeManualMinChanged();
							_ManualMin = (double) preVal;
							OnManualMinChanged();
						};
						undo.RedoAction = delegate (object setVal) {
							OnBeforeManualMinChanged();
							_ManualMin = (double) setVal;
							OnManualMinChanged();
						};
						OnBeforeManualMinChanged();
						_ManualMin = value;
						OnManualMinChanged();
						UndoRedoManager.Instance.Append(undo);
					}
				}
			}
		}

		protected internal virtual bool OnManualMinValidating(double value) {
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			ManualMinValidating?.Invoke(this, e);
			return !e.Cancel;
		}
		public event EventHandler<ValidatingEventArgs> ManualMinValidating;

		protected internal virtual void OnBeforeManualMinChanged() {
			this.RaisePropertyChanging("ManualMin");
		}
		public event EventHandler ManualMinChanged;

		/// <summary>
		/// No OnPropertyAttributesChanged call here, as the range feeds none of the categories,
		/// names or read-only flags set in UpdatePropertyAttributes.
		/// </summary>
		protected internal virtual void OnManualMinChanged() {
			ManualMinChanged?.Invoke(this, EventArgs.Empty);
			this.RaisePropertyChanged("ManualMin", true);
		}
		#endregion
		#region ManualMax
		private double _ManualMax;
		[RefreshProperties(RefreshProperties.All)]
		[ResourceCategory("Scaling")]
		[ResourceDisplayName("Axis.ManuelMax")]
		[Browsable(true)]
		[ReadOnly(false)]
		[Visible(true)]
		public double ManualMax {
			get { return _ManualMax; }
			set {
				// Mirrors ManualMin step for step, with its own validating and changed events.
				if (_ManualMax != value) {
					MeasurementCommand undo = new MeasurementCommand(String.Format("{0}.ManualMax <{1}->{2}>", this.Title, value, _ManualMax), this.Namespace);
					if (OnManualMaxValidating(value)) {
						undo.PreValue = _ManualMax;
						undo.SetValue = value;
						undo.UndoAction = delegate (object preVal) {
							OnBeforeManualMaxChanged();
							_ManualMax = (double) preVal;
							OnManualMaxChanged();
						};
						undo.RedoAction = delegate (object setVal) {
							OnBeforeManualMaxChanged();
							_ManualMax = (double) setVal;
							OnManualMaxChanged();
						};
						OnBeforeManualMaxChanged();
						_ManualMax = value;
						OnManualMaxChanged();
						UndoRedoManager.Instance.Append(undo);
					}
				}
			}
		}

		protected internal virtual bool OnManualMaxValidating(double value) {
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			ManualMaxValidating?.Invoke(this, e);
			return !e.Cancel;
		}
		public event EventHandler<ValidatingEventArgs> ManualMaxValidating;

		protected internal virtual void OnBeforeManualMaxChanged() {
			this.RaisePropertyChanging("ManualMax");
		}
		public event EventHandler ManualMaxChanged;

		protected internal virtual void OnManualMaxChanged() {
			ManualMaxChanged?.Invoke(this, EventArgs.Empty);
			this.RaisePropertyChanged("ManualMax", true);
		}
		#endregion
		#region ScalingMode
		private ScaleModes _scalingMode;
		[RefreshProperties(RefreshProperties.All)]
		[ResourceCategory("Common")]
		[ResourceDisplayName("Axis.ScalingMode")]
		[Browsable(true)]
		[ReadOnly(false)]
		[TypeConverter(typeof(BaseScaleModeConverter))]
		[Visible(true)]
		public virtual ScaleModes ScalingMode {
			get { return _scalingMode; }
			set {
				if (_scalingMode != value) {
					MeasurementCommand undo = new MeasurementCommand(String.Format("{0}.ScalingMode <{1}->{2}>", this.Title, value, _scalingMode), this.Namespace);
					if (OnScalingModeValidating(value)) {
						undo.PreValue = _scalingMode;
						undo.SetValue = value;
						undo.UndoAction = delegate (object preVal) {
							OnBeforeScalingModeChanged();
							_scalingMode = (ScaleModes) preVal;
							OnScalingModeChanged();
						};
						undo.RedoAction = delegate (object setVal) {
							OnBeforeScalingModeChanged();
							_scalingMode = (ScaleModes) setVal;
							OnScalingModeChanged();
						};
						OnBeforeScalingModeChanged();
						_scalingMode = value;
						OnScalingModeChanged();
						UndoRedoManager.Instance.Append(undo);
					}
				}
			}
		}

		/// <summary>
		/// MinMax and SynchronizeXY are refused before any handler is asked, so setting either
		/// through this property is silently ignored, e.g. assigning SynchronizeXY leaves
		/// AutoGrowNShrink in place and records no undo entry; a subclass overriding this hook can
		/// change that.
		/// </summary>
		protected internal virtual bool OnScalingModeValidating(ScaleModes value) {
			if (value == ScaleModes.MinMax || value == ScaleModes.SynchronizeXY)
				return false;
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			ScalingModeValidating?.Invoke(this, e);
			return !e.Cancel;
		}
		public event EventHandler<ValidatingEventArgs> ScalingModeValidating;

		protected internal virtual void OnBeforeScalingModeChanged() {
			this.RaisePropertyChanging("ScalingMode");
		}
		public event EventHandler ScalingModeChanged;

		/// <summary>
		/// ScalingMode decides the read-only flags set in UpdatePropertyAttributes, so attribute
		/// listeners are told before the changed event fires.
		/// </summary>
		protected internal virtual void OnScalingModeChanged() {
			this.OnPropertyAttributesChanged();
			ScalingModeChanged?.Invoke(this, EventArgs.Empty);
			this.RaisePropertyChanged("ScalingMode", true);
		}
		#endregion
		#region Inverted
		private bool _Inverted;
		[RefreshProperties(RefreshProperties.All)]
		[ResourceCategory("Common")]
		[ResourceDisplayName("Axis.Inverted")]
		[ResourceDescription("Axis.Inverted")]
		[Browsable(true)]
		[ReadOnly(false)]
		[Visible(true)]
		public virtual bool Inverted {
			get { return _Inverted; }
			set {
				// Same undoable pattern; inversion is only stored and announced here.
				if (_Inverted != value) {
					MeasurementCommand undo = new MeasurementCommand(String.Format("{0}.Inverted <{1}->{2}>", this.Title, value, _Inverted), this.Namespace);
					if (OnInvertedValidating(value)) {
						undo.PreValue = _Inverted;
						undo.SetValue = value;
						undo.UndoAction = delegate (object preVal) {
							OnBeforeInvertedChanged();
							_Inverted = (bool) preVal;
							OnInvertedChanged();
						};
						undo.RedoAction = delegate (object setVal) {
							OnBeforeInvertedChanged();
							_Inverted = (bool) setVal;
							OnInvertedChanged();
						};
						OnBeforeInvertedChanged();
						_Inverted = value;
						OnInvertedChanged();
						UndoRedoManager.Instance.Append(undo);
					}
				}
			}
		}

		protected internal virtual bool OnInvertedValidating(bool value) {
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			InvertedValidating?.Invoke(this, e);
			return !e.Cancel;
		}
		public event EventHandler<ValidatingEventArgs> InvertedValidating;

		protected internal virtual void OnBeforeInvertedChanged() {
			this.RaisePropertyChanging("Inverted");
		}
		public event EventHandler InvertedChanged;

		protected internal virtual void OnInvertedChanged() {
			InvertedChanged?.Invoke(this, EventArgs.Empty);
			this.RaisePropertyChanged("Inverted", true);
		}
		#endregion

		#region AspectRatioScaleFactor
		/// <summary>
		/// Marked XmlIgnore, yet _SetCopy copies it; its changed notification passes false to
		/// RaisePropertyChanged, unlike Orientation, the limits, ScalingMode, Inverted and
		/// Logarithmic, which pass true.
		/// </summary>
		private double _aspectRatioScaleFactor;
		[RefreshProperties(RefreshProperties.All)]
		[XmlIgnore]
		[ResourceCategory("Misc")]
		[Browsable(false)]
		[ReadOnly(false)]
		public double AspectRatioScaleFactor {
			get { return _aspectRatioScaleFactor; }
			set {
				if (_aspectRatioScaleFactor != value) {
					MeasurementCommand undo = new MeasurementCommand(String.Format("{0}.AspectRatioScaleFactor <{1}->{2}>", this.Title, value, _aspectRatioScaleFactor), this.Namespace);
					if (OnAspectRatioScaleFactorValidating(value)) {
						undo.PreValue = _aspectRatioScaleFactor;
						undo.SetValue = value;
						undo.UndoAction = delegate (object preVal) {
							OnBeforeAspectRatioScaleFactorChanged();
							_aspectRatioScaleFactor = (double) preVal;
							OnAspectRatioScaleFactorChanged();
						};
						undo.RedoAction = delegate (object setVal) {
							OnBeforeAspectRatioScaleFactorChanged();
							_aspectRatioScaleFactor = (double) setVal;
							OnAspectRatioScaleFactorChanged();
						};
						OnBeforeAspectRatioScaleFactorChanged();
						_aspectRatioScaleFactor = value;
						OnAspectRatioScaleFactorChanged();
						UndoRedoManager.Instance.Append(undo);
					}
				}
			}
		}

		protected internal virtual bool OnAspectRatioScaleFactorValidating(double value) {
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			AspectRatioScaleFactorValidating?.Invoke(this, e);
			return !e.Cancel;
		}
		public event EventHandler<ValidatingEventArgs> AspectRatioScaleFactorValidating;

		protected internal virtual void OnBeforeAspectRatioScaleFactorChanged() {
			this.RaisePropertyChanging("AspectRatioScaleFactor");
		}
		public event EventHandler AspectRatioScaleFactorChanged;

		protected internal virtual void OnAspectRatioScaleFactorChanged() {
			AspectRatioScaleFactorChanged?.Invoke(this, EventArgs.Empty);
			this.RaisePropertyChanged("AspectRatioScaleFactor", false);
		}
		#endregion

		#region Title
		[RefreshProperties(RefreshProperties.All)]
		[ResourceCategory("Common")]
		[Browsable(true)]
		[ReadOnly(false)]
		[ResourceDisplayName("Axis.Title")]
		[System.ComponentModel.Description("")]
		[Visible(true)]
		public override string Title {
			get { return base.Title; }
			set { base.Title = value; }
		}
		/// <summary>
		/// After the base handling, re-derives ActualTitle so a style set to show the name picks up
		/// the new title.
		/// </summary>
		protected override void OnTitleChanged() {
			base.OnTitleChanged();
			refreshLocalTitle();
		}
		#endregion
		#region IsLogarithmic
		private bool _Logarithmic;
		[RefreshProperties(RefreshProperties.All)]
		[ResourceCategory("Common")]
		[ResourceDisplayName("Axis.Logarithmic")]
		[Browsable(true)]
		[ReadOnly(false)]
		[Visible(true)]
		public virtual bool Logarithmic {
			get { return _Logarithmic; }
			set {
				if (_Logarithmic != value) {
					MeasurementCommand undo = new MeasurementCommand(String.Format("{0}.Logarithmic <{1}->{2}>", this.Title, value, _Logarithmic), this.Namespace);
					if (OnLogarithmicValidating(value)) {
						undo.PreValue = _Logarithmic;
						undo.SetValue = value;
						undo.UndoAction = delegate (object preVal) {
							OnBeforeLogarithmicChanged();
							_Logarithmic = (bool) preVal;
							OnLogarithmicChanged();
						};
						undo.RedoAction = delegate (object setVal) {
							OnBeforeLogarithmicChanged();
							_Logarithmic = (bool) setVal;
							OnLogarithmicChanged();
						};
						OnBeforeLogarithmicChanged();
						_Logarithmic = value;
						OnLogarithmicChanged();
						UndoRedoManager.Instance.Append(undo);
					}
				}
			}
		}

		protected internal virtual bool OnLogarithmicValidating(bool value) {
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			LogarithmicValidating?.Invoke(this, e);
			return !e.Cancel;
		}
		public event EventHandler<ValidatingEventArgs> LogarithmicValidating;

		protected internal virtual void OnBeforeLogarithmicChanged() {
			this.RaisePropertyChanging("Logarithmic");
		}
		public event EventHandler LogarithmicChanged;

		protected internal virtual void OnLogarithmicChanged() {
			LogarithmicChanged?.Invoke(this, EventArgs.Empty);
			this.RaisePropertyChanged("Logarithmic", true);
		}
		#endregion

		#region ActualTitle
		/// <summary>
		/// Title actually shown for the axis, derived by refreshLocalTitle from Title and the
		/// style's ShowName; XmlIgnore keeps it out of XML serialization.
		/// </summary>
		private string _ActualTitle;
		[ReadOnly(false)]
		[Browsable(false)]
		[XmlIgnore]
		public string ActualTitle {
			get { return _ActualTitle; }
			set {
				// Unlike the other setters, validation runs before the command is built, and a
				// refused value leaves no trace.
				if (_ActualTitle != value && OnActualTitleValidating(value)) {
					MeasurementCommand undo = new MeasurementCommand(String.Format("{0}.ActualTitle <{1}->{2}>", this.Title, value, _ActualTitle), this.Namespace);
					undo.PreValue = _ActualTitle;
					undo.SetValue = value;
					undo.UndoAction = delegate (object preVal) {
						OnBeforeActualTitleChanged();
						_ActualTitle = (string) preVal;
						OnActualTitleChanged();
					};
					undo.RedoAction = delegate (object setVal) {
						OnBeforeActualTitleChanged();
						_ActualTitle = (string) setVal;
						OnActualTitleChanged();
					};
					// When the old value is null no changing notification is raised, so the first
					// assignment after null announces only the change; the undo and redo delegates
					// raise it every time.
					if (_ActualTitle != null)
						OnBeforeActualTitleChanged();
					_ActualTitle = value;
					OnActualTitleChanged();
					UndoRedoManager.Instance.Append(undo);
				}
			}
		}
		/// <summary>
		/// Hands the handler list and value to the base helper RaiseValidationEvent; a false result
		/// makes the setter skip the change.
		/// </summary>
		protected internal virtual bool OnActualTitleValidating(string value) {
			return this.RaiseValidationEvent(ActualTitleValidating, value);
		}
		public event EventHandler<ValidatingEventArgs> ActualTitleValidating;

		protected internal virtual void OnBeforeActualTitleChanged() {
			this.RaisePropertyChanging("ActualTitle");
		}
		public event EventHandler ActualTitleChanged;

		/// <summary>
		/// Passes ActualTitleChanged to RaisePropertyChanged instead of invoking it here as the
		/// other properties do.
		/// </summary>
		protected internal virtual void OnActualTitleChanged() {
			this.RaisePropertyChanged("ActualTitle", ActualTitleChanged, false);
		}
		#endregion
		#region ActualUnit
		/// <summary>
		/// No constructor assigns this field, so it starts null until a value arrives through the
		/// setter.
		/// </summary>
		private string _ActualUnit;
		[ReadOnly(false)]
		[Browsable(false)]
		[XmlIgnore]
		public string ActualUnit {
			get { return _ActualUnit; }
			set {
				if (_ActualUnit != value && OnActualUnitValidating(value)) {
					MeasurementCommand undo = new MeasurementCommand(String.Format("{0}.ActualUnit <{1}->{2}>", this.Title, value, _ActualUnit), this.Namespace);
					undo.PreValue = _ActualUnit;
					undo.SetValue = value;
					undo.UndoAction = delegate (object preVal) {
						OnBeforeActualUnitChanged();
						_ActualUnit = (string) preVal;
						OnActualUnitChanged();
					};
					undo.RedoAction = delegate (object setVal) {
						OnBeforeActualUnitChanged();
						_ActualUnit = (string) setVal;
						OnActualUnitChanged();
					};
					// Same null rule as ActualTitle: going from the initial null to a value raises
					// only the changed notification.
					if (_ActualUnit != null)
						OnBeforeActualUnitChanged();
					_ActualUnit = value;
					OnActualUnitChanged();
					UndoRedoManager.Instance.Append(undo);
				}
			}
		}
		protected internal virtual bool OnActualUnitValidating(string value) {
			return this.RaiseValidationEvent(ActualUnitValidating, value);
		}
		public event EventHandler<ValidatingEventArgs> ActualUnitValidating;

		protected internal virtual void OnBeforeActualUnitChanged() {
			this.RaisePropertyChanging("ActualUnit");
		}
		public event EventHandler ActualUnitChanged;

		protected internal virtual void OnActualUnitChanged() {
			this.RaisePropertyChanged("ActualUnit", ActualUnitChanged, false);
		}
		#endregion

		/// <summary>
		/// Maps ShowName to ActualTitle: False clears it to an empty string, True copies Title, and
		/// any other value leaves it as it is; with no style nothing changes. Because it goes
		/// through the ActualTitle setter, each real change adds an undo entry.
		/// </summary>
		private void refreshLocalTitle() {
			if (Style != null) {
				switch (Style.ShowName) {
					case UseTitleFrom.False:
						ActualTitle = string.Empty;
						break;
					case UseTitleFrom.True:
						ActualTitle = Title;
						break;
				}
			}
		}

		public event EventHandler DefaultRescale;
		/// <summary>
		/// Only raises DefaultRescale; no axis field is touched, so any rescaling is left to the
		/// subscribers.
		/// </summary>
		internal void RescaleToDefault() {
			DefaultRescale?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Copies the setting fields directly instead of through the properties, so no validation,
		/// notification or undo entry results; ActualTitle and ActualUnit are not copied. A source
		/// that is not an Axis skips the field copy but still reaches the base.
		/// </summary>
		protected override void _SetCopy(MeasurementMemberBase org) {
			Axis cp = org as Axis;
			if (cp != null) {
				_Logarithmic = cp.Logarithmic;
				_orientation = cp.Orientation;
				_ManualMin = cp.ManualMin;
				_ManualMax = cp.ManualMax;
				_scalingMode = cp.ScalingMode;
				_Inverted = cp.Inverted;
				_aspectRatioScaleFactor = cp._aspectRatioScaleFactor;
			}
			base._SetCopy(org);
		}

		/// <summary>
		/// Accepts only AxisStyle children, so an axis holds at most one: an incoming style first
		/// removes the current one, and any other type throws WrongChildTypeException before
		/// anything is added.
		/// </summary>
		protected override void _AddMember(MeasurementMemberBase add) {
			if ((add is AxisStyle) && Style != null)
				_RemoveMember(Style);
			if (!(add is AxisStyle))
				throw new WrongChildTypeException(this, add);
			base._AddMember(add);
		}

		/// <summary>
		/// Example for a Y axis: the six listed properties go into category "Y[$SUFFIX$]Axis", and
		/// SetDisplayNames names ManualMax "Axis.ManualMax[$SUFFIX$] (Y)".
		/// </summary>
		public override void UpdatePropertyAttributes() {
			base.UpdatePropertyAttributes();
			this.SetCategory(string.Format("{0}[$SUFFIX$]Axis", Orientation), new[] { "ManualMax", "ManualMin", "Inverted", "ScalingMode", "Title", "Logarithmic" });
			this.SetBrowsable(true, new[] { "Title", "ScalingMode", "ManualMax", "ManualMin", "Logarithmic" });
			// The mode and limit fields are read-only only while the axis follows the aspect ratio
			// of its group, which sets that mode and the range; in every other mode they are editable.
			this.SetReadOnly(ScalingMode == ScaleModes.SynchronizeXY, "ScalingMode", "ManualMax", "ManualMin");
			this.SetConverter(typeof(BaseScaleModeConverter), "ScalingMode");
			SetDisplayNames();
		}

		/// <summary>
		/// The default extension is the orientation in parentheses, e.g. " (X)"; subclasses can
		/// pass another extension to the overload below.
		/// </summary>
		protected virtual void SetDisplayNames() {
			SetDisplayNames(string.Format(" ({0})", Orientation));
		}

		/// <summary>
		/// Each resource key is the property prefix, the [$SUFFIX$] marker, then the extension;
		/// only the Title entry passes this as an extra argument.
		/// </summary>
		protected virtual void SetDisplayNames(string OrientationExtension) {
			this.SetDisplayName("Axis.ManualMax[$SUFFIX$]"+ OrientationExtension, "ManualMax");
			this.SetDisplayName("Axis.ManualMin[$SUFFIX$]" + OrientationExtension, "ManualMin");
			this.SetDisplayName("Axis.Inverted[$SUFFIX$]" + OrientationExtension, "Inverted");
			this.SetDisplayName("Axis.ScaleMode[$SUFFIX$]" + OrientationExtension, "ScalingMode");
			this.SetDisplayName("Axis.Title[$SUFFIX$]" + OrientationExtension, "Title", this);
			this.SetDisplayName("Axis.Logarithmic[$SUFFIX$]" + OrientationExtension, "Logarithmic");
		}

		/// <summary>
		/// Style wiring runs before the base notification, so the style is oriented and titled by
		/// the time other listeners hear of the addition.
		/// </summary>
		protected override void OnMemberAdded(MeasurementMemberBase Added) {
			AxisStyle style = Added as AxisStyle;
			if (style != null)
				OnAxisStyleAdded(style);
			base.OnMemberAdded(Added);
		}
		protected virtual void OnAxisStyleAdded(AxisStyle axisStyle) {
			SetStyleOrientation(axisStyle);
			RefreshSpecificStyle(axisStyle);
			// Unsubscribed in OnAxisStyleRemoved, so ShowName drives ActualTitle only while this
			// style is a child.
			axisStyle.ShowNameChanged += AxisStyle_ShowNameChanged;
			refreshLocalTitle();
		}
		/// <summary>
		/// Base handling runs first, then the ShowName subscription is dropped so a removed style
		/// no longer changes ActualTitle.
		/// </summary>
		protected override void OnMemberRemoved(MeasurementMemberBase Removed) {
			base.OnMemberRemoved(Removed);
			AxisStyle style = Removed as AxisStyle;
			if (style != null)
				OnAxisStyleRemoved(style);
		}
		protected virtual void OnAxisStyleRemoved(AxisStyle axisStyle) {
			axisStyle.ShowNameChanged -= AxisStyle_ShowNameChanged;
		}

		private void AxisStyle_ShowNameChanged(object sender, EventArgs e) {
			refreshLocalTitle();
		}

		/// <summary>
		/// Both Orientation and OrientationIndex receive the same enum name, e.g. "Y".
		/// </summary>
		protected virtual void SetStyleOrientation(AxisStyle style) {
			style.Orientation = Orientation.ToString();
			style.OrientationIndex = Orientation.ToString();
		}

		/// <summary>
		/// Only ColorMode and ShowUnit are taken from the user-settings axis; everything else on
		/// the style stays as it was added.
		/// </summary>
		protected virtual void RefreshSpecificStyle(AxisStyle style) {
			if (ScopeProjectBase.UseUserSettings) {
				Axis UserAxis = GetUserSettingsAxisInstance();
				if (UserAxis != null && UserAxis.Style != null) {
					style.ColorMode = UserAxis.Style.ColorMode;
					style.ShowUnit = UserAxis.Style.ShowUnit;
				}
			}
		}
	}
}
