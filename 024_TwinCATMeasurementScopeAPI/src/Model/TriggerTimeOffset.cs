namespace TwinCAT.Measurement.Scope.API.Model
{
	using TwinCAT.Measurement.ProjectBase;
	using System;
	using System.Xml.Serialization;
	using System.Drawing.Design;
	using System.ComponentModel;
	using TwinCAT.Measurement.Scope.API.Converter;
	using TwinCAT.Measurement.Scope.API.Properties;

	/// <summary>
	/// Represents the time offset of a trigger
	/// </summary>
	public class TriggerTimeOffset : ScopeMemberBase
	{
		/// <summary>
		/// Creates a new <seealso cref="TriggerTimeOffset"/> with default values
		/// </summary>
		public TriggerTimeOffset()
			: base()
		{
			((IEnvironmentSettings)this).VSHierarchySettings = HierarchyVisibility.Member_Only;
			// Set on the field, so the default of 0 is neither validated nor recorded for undo.
			this._TimeOffset = 0;
			this.Suffix = ".svtti";
			this.Name = Resource.TriggerTimeOffset_TriggerTimeOffset_Trigger_Time_Offset;
		}

		/// <summary>Copy Constructor</summary>
		/// <param name="tsc">source</param>
		public TriggerTimeOffset(TriggerTimeOffset tsc)
			: base(tsc)
		{
		}

		/// <summary>
		/// The display and description keys mark the value as microseconds; TimeSpanConverter5
		/// handles how it is shown and edited.
		/// </summary>
		long _TimeOffset;
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[Visible(true)]
		[ResourceDisplayName("TriggerTimeOffset.TimeOffset[µs]", null)]
		[ResourceDescription("TriggerTimeOffset.TimeOffset[µs]", null)]
		[ResourceCategory("Misc", null)]
		[TypeConverter(typeof(TimeSpanConverter5))]
		public long TimeOffset
		{
			get { return this._TimeOffset; }
			set
			{
				if (this._TimeOffset != value)
				{
					// Changes are validated, applied between the before and changed notifications,
					// and then appended to undo history.
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.TimeOffset <{1}->{2}>", Title, value, this._TimeOffset), this.Namespace);
					if (this.OnTimeOffsetValidating(value))
					{
						cmd.PreValue = _TimeOffset;
						cmd.SetValue = value;
						cmd.UndoAction = delegate(object preVal)
						{
							this.OnBeforeTimeOffsetChanged();
							// The cast requires PreValue and SetValue to hold a boxed long.
							this._TimeOffset = (long)preVal;
							this.OnTimeOffsetChanged();
						};

						cmd.RedoAction = delegate(object setVal)
						{
							this.OnBeforeTimeOffsetChanged();
							this._TimeOffset = (long)setVal;
							this.OnTimeOffsetChanged();
						};

						this.OnBeforeTimeOffsetChanged();
						this._TimeOffset = value;
						this.OnTimeOffsetChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		/// <summary>
		/// Validation of new value
		/// </summary>
		/// <param name="value">new value</param>
		/// <returns><c>true</c> if the new value is valid</returns>
		protected internal virtual bool OnTimeOffsetValidating(long value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			EventHandler<ValidatingEventArgs> handler = TimeOffsetValidating;
			if (handler != null)
				handler(this, e);
			return !e.Cancel;
		}

		/// <summary>
		/// Event to validate the TimeOffset property.
		/// </summary>
		/// <remarks>One of the validation event handler has to set the Cancel to
		/// true if the new value is not valid.</remarks>
		public event EventHandler<ValidatingEventArgs> TimeOffsetValidating;

		/// <summary>
		/// Notify before the time offset value changes.
		/// </summary>
		public event EventHandler BeforeTimeOffsetChanged;

		/// <summary>
		/// Raises the <see cref="BeforeTimeOffsetChanged"/> event.
		/// </summary>
		protected internal virtual void OnBeforeTimeOffsetChanged()
		{
			// BeforeTimeOffsetChanged fires before the PropertyChanging notification, so
			// subscribers see the old value.
			EventHandler handler = BeforeTimeOffsetChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
			this.RaisePropertyChanging("TimeOffset");
		}

		/// <summary>
		/// Notify if the time offset value has changed.
		/// </summary>
		/// <remarks>The time offset event is not raised if the current value and 
		/// the new value are the same.</remarks>
		public event EventHandler TimeOffsetChanged;
		/// <summary>
		/// Raises the TimeOffsetChanged event handler.
		/// </summary>
		protected internal virtual void OnTimeOffsetChanged()
		{
			EventHandler handler = TimeOffsetChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
			this.RaisePropertyChanged("TimeOffset", true);
		}

		/// <summary>Copy the attributes from a source object.</summary>
		/// <param name="org">The source object containg the attributes to copy.</param>
		protected override void _SetCopy(MeasurementMemberBase org)
		{
			// The offset is written straight to the field, before the base copy, so copying raises
			// no TimeOffset events and adds no undo command.
			if (org is TriggerTimeOffset)
			{
				this._TimeOffset = (org as TriggerTimeOffset).TimeOffset;
			}
			base._SetCopy(org);
		}

		/// <summary>
		/// Determines the property attributes for the TriggerTimeOffset
		/// </summary>
		/// <remarks>
		/// Hides <c>Comment</c>, <c>DisplayColor</c> and <c>Name</c>.
		/// </remarks>
		public override void UpdatePropertyAttributes()
		{
			base.UpdatePropertyAttributes();
			// Name is hidden as well, unlike TriggerSet, which keeps it visible.
			this.SetBrowsable(false, new string[] { "Comment", "DisplayColor", "Name" });
		}
	}
}
