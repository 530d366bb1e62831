/*
 * Holds the shared settings of an overview chart in a scope project: a background colour exposed
 * through DisplayColor, a foreground colour and a visibility flag. Each settable property changes
 * only when the new value differs and no Validating handler cancels it. PropertyChanging is then
 * raised, the field is written, and the Changed event and PropertyChanged follow. A
 * MeasurementCommand holding both values, plus undo and redo actions that replay the same
 * sequence, is appended to the shared UndoRedoManager. Copying and XML loading reuse base class
 * mechanisms, with ForeColor reset before loading.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Properties;


namespace TwinCAT.Measurement.Scope.API.Model
{
	public class OverviewBase : ScopeMemberBase
	{
		/// <summary>
		/// Defaults are set through the property setters, so the ForeColor assignment runs the full
		/// change path and appends an undo command, because the empty initial colour differs from
		/// DarkSlateGray.
		/// </summary>
		public OverviewBase()
			: base()
		{
			((IEnvironmentSettings)this).VSHierarchySettings = HierarchyVisibility.Original;
			this.Name = Resource.OverviewChart_OverviewChart_Overview_Chart;
			this.Suffix = ".svochart";
			this.DisplayColor = DefaultDisplayColor;
			this.ForeColor = DefaultForeColor;
		}
		public OverviewBase(OverviewBase overview)
			: base(overview)
		{}

		/// <summary>
		/// Each new instance's constructor reads this field, so reassigning it changes only charts
		/// created afterwards.
		/// </summary>
		public static Color DefaultDisplayColor = Color.FromArgb(238, 238, 238);

		/// <summary>
		/// Overrides only to attach property grid attributes; storage and change handling stay in
		/// the base DisplayColor.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[ResourceCategory("Appearance")]
		[Browsable(true)]
		[ReadOnly(false)]
		[ResourceDisplayName("OverviewChart.BackColor")]
		[Description("")]
		[Visible(true)]
		public override Color DisplayColor
		{
			get 
			{
				return base.DisplayColor;
			}
			set
			{
				base.DisplayColor = value;
			}
		}

		public static Color DefaultForeColor = Color.DarkSlateGray;

		private Color _ForeColor;

		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[ResourceDisplayName("OverviewChart.ForeColor")]
		[ResourceDescription("OverviewChart.ForeColor")]
		[ResourceCategory("Overview")]
		public Color ForeColor
		{
			get
			{
				return this._ForeColor;
			}
			set
			{
				// Equal values return without creating a command or raising events, so repeated
				// assignments leave the undo history unchanged.
				if (this._ForeColor != value)
				{
					MeasurementCommand com = new MeasurementCommand(string.Format("{0}.ForeColor <{1}->{2}>", this.Title, value, _ForeColor), Namespace);
					// If a handler sets Cancel, the command built above is dropped and the field
					// keeps its old value.
					if (this.OnForeColorValidating(value))
					{
						com.PreValue = this._ForeColor;
						com.SetValue = value;
						// Undo and redo replay the same changing, assign and changed sequence as a
						// direct set, so listeners get identical notifications for a replay and
						// for an edit.
						com.UndoAction = new Action<object>(preVal =>
						{
							this.OnBeforeForeColorChanged();
							this._ForeColor = (Color)preVal;
							this.OnForeColorChanged();
						});
						com.RedoAction = new Action<object>(setVal =>
						{
							this.OnBeforeForeColorChanged();
							this._ForeColor = (Color)setVal;
							this.OnForeColorChanged();
						});

						this.OnBeforeForeColorChanged();
						this._ForeColor = value;
						this.OnForeColorChanged();
						UndoRedoManager.Instance.Append(com);
					}
				}
			}
		}

		/// <summary>
		/// Handlers run in subscription order on one ValidatingEventArgs, and the value is rejected
		/// if Cancel is true after the last one.
		/// </summary>
		protected internal virtual bool OnForeColorValidating(Color value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			if (ForeColorValidating != null)
				ForeColorValidating(this, e);
			return !e.Cancel;
		}
		public event EventHandler<ValidatingEventArgs> ForeColorValidating;

		protected internal virtual void OnBeforeForeColorChanged()
		{
			RaisePropertyChanging("ForeColor");
		}
		public event EventHandler ForeColorChanged;

		protected internal virtual void OnForeColorChanged()
		{
			if (ForeColorChanged != null)
				ForeColorChanged(this, EventArgs.Empty);
			RaisePropertyChanged("ForeColor", true);
		}

		private bool _overviewVisible;

		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(false)]
		[ResourceDisplayName("OverviewChart.OverviewVisible")]
		[ResourceDescription("OverviewChart.OverviewVisible")]
		[ResourceCategory("Common")]

		public bool OverviewVisible
		{
			get
			{
				return this._overviewVisible;
			}
			set
			{
				// Uses the same validate, notify and record sequence as ForeColor; OverviewChart
				// overrides OnOverviewVisibleChanged to refresh its display.
				if (this._overviewVisible != value)
				{
					MeasurementCommand com = new MeasurementCommand(string.Format("{0}.OverviewVisible <{1}->{2}>", this.Title, value, _overviewVisible), Namespace);
					if (this.OnOverviewVisibleValidating(value))
					{
						com.PreValue = this._overviewVisible;
						com.SetValue = value;
						com.UndoAction = new Action<object>(preVal =>
						{
							this.OnBeforeOverviewVisibleChanged();
							this._overviewVisible = (bool)preVal;
							this.OnOverviewVisibleChanged();
						});
						com.RedoAction = new Action<object>(setVal =>
						{
							this.OnBeforeOverviewVisibleChanged();
							this._overviewVisible = (bool)setVal;
							this.OnOverviewVisibleChanged();
						});

                        this.OnBeforeOverviewVisibleChanged();
						this._overviewVisible = value;
						this.OnOverviewVisibleChanged();

						UndoRedoManager.Instance.Append(com);
					}
				}
			}
		}

		protected internal virtual bool OnOverviewVisibleValidating(bool value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			if (OverviewVisibleValidating != null)
				OverviewVisibleValidating(this, e);
			return !e.Cancel;
		}
		public event EventHandler<ValidatingEventArgs> OverviewVisibleValidating;

		protected internal virtual void OnBeforeOverviewVisibleChanged()
		{
			RaisePropertyChanging("OverviewVisible");
		}
		public event EventHandler OverviewVisibleChanged;

		protected internal virtual void OnOverviewVisibleChanged()
		{
			if (OverviewVisibleChanged != null)
				OverviewVisibleChanged(this, EventArgs.Empty);
			RaisePropertyChanged("OverviewVisible", true);
		}

		/// <summary>
		/// Runs after the base defaults, then moves the inherited DisplayColor into the Overview
		/// category and gives it the back colour display name.
		/// </summary>
		public override void UpdatePropertyAttributes()
		{
			base.UpdatePropertyAttributes();
			SetCategory("Overview", "DisplayColor");
			SetDisplayName("OverviewChart.BackColor", "DisplayColor", null);
		}

        /// <summary>
        /// The assignment goes through the ForeColor setter, so when the current colour differs it
        /// raises notifications and records an undo command before the base reader applies stored
        /// values.
        /// </summary>
        public override void ReadXml(XmlReader reader)
        {
            ForeColor = Color.DarkSlateGray; //Default DarkSlateGray overview color, so that it is not overwritten when opening saved project
                                             //	Was overwritten by xml loader, because in case of nothing found in xmlemenents (f.e. wrong startnode) the default values are taken
            base.ReadXml(reader);
        }
        #region Undo/Redo support

        /// <summary>
        /// Writes the backing fields directly rather than through the setters, so copying raises no
        /// change events and records no undo commands; a source that is not an OverviewBase leaves
        /// both fields untouched.
        /// </summary>
        protected override void _SetCopy(MeasurementMemberBase org)
		{
			base._SetCopy(org);
			OverviewBase orgScopeViewMember = org as OverviewBase;
			if (orgScopeViewMember != null)
			{
                _ForeColor = orgScopeViewMember.ForeColor;
                _overviewVisible = orgScopeViewMember.OverviewVisible;
			}
		}

		#endregion
	}
}
