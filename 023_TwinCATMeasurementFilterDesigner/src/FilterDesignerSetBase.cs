/*
 * Abstract base for a file-based filter set (suffix ".tcfilterset"). Each default-constructed set
 * takes a display color round-robin from a shared color table and a sort priority from a static
 * counter. Enabled and Visible change through a validate, before-change, assign, changed sequence.
 * LineColor, LineWidth and Marks use the same sequence but also record a MeasurementCommand with
 * undo and redo delegates in the UndoRedoManager. Result values sit in a list exposed read-only,
 * and replacing, clearing or recalculating it raises ValuesChanged. _SetCopy copies appearance and
 * values from another set, and Dispose only marks the object disposed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Windows.Forms;
using TwinCAT.Measurement;
using TwinCAT.Measurement.ProjectBase;


namespace TwinCAT.Measurement.FilterDesigner
{	 
	#region FilterDesignerSetBase
	/// <summary>
	///	object container
	/// </summary>
	#region Type attributes
	[Serializable()]
    #endregion
	public abstract class FilterDesignerSetBase : MeasurementMemberBase
	{
		#region Member variables
		/// <summary>
		/// Static counter shared by every instance of every subclass. Only the parameterless
		/// constructor advances it, and it drives both the color choice and SortPriority.
		/// </summary>
		private static int memberCount = 0;
		private bool _enabled = true;
		private bool _visible = true;
		
		private Color _lineColor;
		private float _lineWidth;
		private bool _marks;
		
        /// <summary>
        /// Protected so subclasses can fill it. The Values getter hands out a read-only view of
        /// this list.
        /// </summary>
        protected List<FilterDesignerResultValue> _values;
		 
    	#endregion
		#region Public constructors
		protected internal FilterDesignerSetBase()
		{
            // The post-increment means the index uses the old count. With an 8-entry table, the
            // tenth set (memberCount 9 before the call) gets index 9 % 8 = 1, and the count
            // becomes 10.
            this.DisplayColor = MeasurementConstants.ColorTable[memberCount++ % MeasurementConstants.ColorTable.Length];
			// The line color starts as the display color just chosen, so each new set draws in a
			// distinct table color.
			_lineColor = this.DisplayColor;
			_lineWidth = 1F;
			_marks = false;
			_visible = true;
			this._enabled = true;
            this.IsFileBased = true;
            // Reads the counter after the increment, so the first set created gets priority 1
            // while using color index 0.
            this.SortPriority = memberCount;
            _values = new List<FilterDesignerResultValue>();
            this.Suffix = ".tcfilterset";
            Title = "Filter Set";
		}

        /// <summary>
        /// Copy path: apart from what the base constructor does, it only resets IsFileBased and
        /// Suffix. It does not advance memberCount, pick a table color or create _values.
        /// </summary>
        protected internal FilterDesignerSetBase(FilterDesignerSetBase baseSet)
            : base(baseSet)
		{
            this.IsFileBased = true;
            this.Suffix = ".tcfilterset";
		}
		#endregion
        #region Object members 
         
        public override string ToString()
		{
            return Title;
		}
		#endregion
        #region Collection members 
                    
        /// <summary>
        /// Raised by the Values setter, Calculate and ClearValues, all with empty event args.
        /// </summary>
        public event System.EventHandler ValuesChanged;

        #endregion

        #region Public events 

        public event System.EventHandler Selected;

        /// <summary>
        /// Fires Selected only when handlers are attached, with this set as sender.
        /// </summary>
        internal void RaiseSelected()
        {
            if (this.Selected != null)
                this.Selected(this, EventArgs.Empty);
        }

		#region enabled
		[RefreshProperties(RefreshProperties.All)]
		[Category("Common")]
		public bool Enabled
		{
			get 
			{
				return this._enabled;
			}
			set 
			{
				// Assigning the current value does nothing, and a vetoed value leaves the field
				// unchanged. Unlike the appearance properties, Enabled records no undo command.
				if (_enabled != value)
				{						
					if (OnEnabledValidating(value))
					{
						 
						bool preVal = _enabled;
						OnBeforeEnabledChanged();
						_enabled = value;
						OnEnabledChanged();
					}
				}
			}
		}
		
		/// <summary>
		/// Any handler that sets Cancel to true blocks the change. With no handlers attached the
		/// result is true, so the change goes through.
		/// </summary>
		protected internal virtual bool OnEnabledValidating(bool value)
		{
			ValidatingEventArgs vArgs = new ValidatingEventArgs(value);
			vArgs.Cancel = false;
			if (this.EnabledValidating != null)
			{
				this.EnabledValidating(this, vArgs);
			}
			return (!vArgs.Cancel);
		}

		public event System.EventHandler<ValidatingEventArgs> EnabledValidating;

		/// <summary>
		/// Called before the field is assigned, so PropertyChanging listeners still read the old
		/// value.
		/// </summary>
		protected internal virtual void OnBeforeEnabledChanged()
		{
			RaisePropertyChanging("Enabled");
		}

        public event System.EventHandler EnabledChanged;

		/// <summary>
		/// The specific EnabledChanged event fires first, then the general property notification
		/// with the new value already in place.
		/// </summary>
		protected internal virtual void OnEnabledChanged()
		{
            if (this.EnabledChanged != null)
                this.EnabledChanged(this, EventArgs.Empty);
			RaisePropertyChanged("Enabled", true);
		}
		#endregion
		#region visible
		/// <summary>
		/// Excluded from XML serialization, so a loaded set keeps the constructor's default of
		/// true. Changes run through the same veto and notification steps as Enabled.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Category("Appearance")]
        [XmlIgnore()]
		public bool Visible
		{
			get 
			{
				return this._visible;
			}
			set 
			{
				// As with Enabled, equal values and vetoed values are ignored, and no undo command
				// is recorded.
				if (this._visible != value)
				{						
					if (OnVisibleValidating(value))
					{
						 
						bool preVal = _visible;
						OnBeforeVisibleChanged();
						_visible = value;
						OnVisibleChanged();
					}
				}
			}
		}
		
		/// <summary>
		/// Returns false only if a VisibleValidating handler sets Cancel.
		/// </summary>
		protected internal virtual bool OnVisibleValidating(bool value)
		{
			ValidatingEventArgs vArgs = new ValidatingEventArgs(value);
			vArgs.Cancel = false;
			if (this.VisibleValidating != null)
			{
				this.VisibleValidating(this, vArgs);
			}
			return (!vArgs.Cancel);
		}

		public event System.EventHandler<ValidatingEventArgs> VisibleValidating;

		protected internal virtual void OnBeforeVisibleChanged()
		{
			RaisePropertyChanging("Visible");
		}

        public event System.EventHandler VisibleChanged;

		protected internal virtual void OnVisibleChanged()
		{
            if (this.VisibleChanged != null)
                this.VisibleChanged(this, EventArgs.Empty);
			RaisePropertyChanged("Visible", true);
		}
		#endregion

        #region lineColor
        [RefreshProperties(RefreshProperties.All)]
        [Category("Appearance")]
        public Color LineColor
        {
            get
            {
                return this._lineColor;
            }
            set
            {
                if (this._lineColor != value)
                {
                    // The command text is built before validation and shows the new value, then
                    // the old one, e.g. "Set 1.LineColor <Red->Blue>". A vetoed change drops the
                    // command without recording it.
                    MeasurementCommand command = new MeasurementCommand(String.Format("{0}.LineColor <{1}->{2}>", this.Title, value, this._lineColor), Namespace);

                    if (OnLineColorValidating(value))
                    {
                        command.PreValue = this._lineColor;
                        command.SetValue = value;
                        // Undo and redo reuse the before and after notifications so listeners
                        // react as for a normal edit. They skip validation and append no new
                        // command.
                        command.UndoAction = delegate(object preVal)
                        {
                            OnBeforeLineColorChanged();
                            _lineColor = (Color)preVal;
                            OnLineColorChanged();
                        };
                        command.RedoAction = delegate(object setVal)
                        {
                            OnBeforeLineColorChanged();
                            _lineColor = (Color)setVal;
                            OnLineColorChanged();
                        };
                        Color oldValue = _lineColor;
                        OnBeforeLineColorChanged();
                        _lineColor = value;
                        OnLineColorChanged();
                        // Appended only after the new color is applied, so the manager records the
                        // command as already done.
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        protected internal virtual bool OnLineColorValidating(Color value)
        {
            ValidatingEventArgs vArgs = new ValidatingEventArgs(value);
            vArgs.Cancel = false;
            if (this.LineColorValidating != null)
            {
                this.LineColorValidating(this, vArgs);
            }
            return (!vArgs.Cancel);
        }

        public event System.EventHandler<ValidatingEventArgs> LineColorValidating;

        protected internal virtual void OnBeforeLineColorChanged()
        {
            RaisePropertyChanging("LineColor");
        }

        public event System.EventHandler LineColorChanged;

        protected internal virtual void OnLineColorChanged()
        {
            if (this.LineColorChanged != null)
                this.LineColorChanged(this, EventArgs.Empty);
            RaisePropertyChanged("LineColor", true);
        }
        #endregion
        #region lineWidth
        [RefreshProperties(RefreshProperties.All)]
        [Category("Appearance")]
        public float LineWidth
        {
            get
            {
                return this._lineWidth;
            }
            set
            {
                // An exact float comparison, so any bit-level difference counts as a change.
                if (this._lineWidth != value)
                {
                    // Same pattern as LineColor: a vetoed width is dropped, and an accepted one is
                    // applied, notified and then appended for undo.
                    MeasurementCommand command = new MeasurementCommand(String.Format("{0}.LineWidth <{1}->{2}>", this.Title, value, this._lineWidth), Namespace);

                    if (OnLineWidthValidating(value))
                    {
                        command.PreValue = this._lineWidth;
                        command.SetValue = value;
                        // Unboxes the stored width as float. PreValue was boxed from a float, so
                        // the cast matches.
                        command.UndoAction = delegate(object preVal)
                        {
                            OnBeforeLineWidthChanged();
                            _lineWidth = (float)preVal;
                            OnLineWidthChanged();
                        };
                        command.RedoAction = delegate(object setVal)
                        {
                            OnBeforeLineWidthChanged();
                            _lineWidth = (float)setVal;
                            OnLineWidthChanged();
                        };
                        float oldValue = _lineWidth;
                        OnBeforeLineWidthChanged();
                        _lineWidth = value;
                        OnLineWidthChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        protected internal virtual bool OnLineWidthValidating(float value)
        {
            ValidatingEventArgs vArgs = new ValidatingEventArgs(value);
            vArgs.Cancel = false;
            if (this.LineWidthValidating != null)
            {
                this.LineWidthValidating(this, vArgs);
            }
            return (!vArgs.Cancel);
        }

        public event System.EventHandler<ValidatingEventArgs> LineWidthValidating;

        protected internal virtual void OnBeforeLineWidthChanged()
        {
            RaisePropertyChanging("LineWidth");
        }

        public event System.EventHandler LineWidthChanged;

        protected internal virtual void OnLineWidthChanged()
        {
            if (this.LineWidthChanged != null)
                this.LineWidthChanged(this, EventArgs.Empty);
            RaisePropertyChanged("LineWidth", true);
        }
        #endregion
        #region marks
        [RefreshProperties(RefreshProperties.All)]
        [Category("Appearance")]
        public bool Marks
        {
            get
            {
                return this._marks;
            }
            set
            {
                if (this._marks != value)
                {
                    // Same recording pattern as the other appearance properties, with the bool
                    // values shown in the command text.
                    MeasurementCommand command = new MeasurementCommand(String.Format("{0}.Marks <{1}->{2}>", this.Title, value, this._marks), Namespace);

                    if (OnMarksValidating(value))
                    {
                        command.PreValue = this._marks;
                        command.SetValue = value;
                        // Undo restores the previous bool through the normal notification pair, so
                        // bound views refresh.
                        command.UndoAction = delegate(object preVal)
                        {
                            OnBeforeMarksChanged();
                            _marks = (bool)preVal;
                            OnMarksChanged();
                        };
                        command.RedoAction = delegate(object setVal)
                        {
                            OnBeforeMarksChanged();
                            _marks = (bool)setVal;
                            OnMarksChanged();
                        };
                        bool oldValue = _marks;
                        OnBeforeMarksChanged();
                        _marks = value;
                        OnMarksChanged();
                        UndoRedoManager.Instance.Append(command);
                    }
                }
            }
        }

        protected internal virtual bool OnMarksValidating(bool value)
        {
            ValidatingEventArgs vArgs = new ValidatingEventArgs(value);
            vArgs.Cancel = false;
            if (this.MarksValidating != null)
            {
                this.MarksValidating(this, vArgs);
            }
            return (!vArgs.Cancel);
        }

        public event System.EventHandler<ValidatingEventArgs> MarksValidating;

        protected internal virtual void OnBeforeMarksChanged()
        {
            RaisePropertyChanging("Marks");
        }

        public event System.EventHandler MarksChanged;

        protected internal virtual void OnMarksChanged()
        {
            if (this.MarksChanged != null)
                this.MarksChanged(this, EventArgs.Empty);
            RaisePropertyChanged("Marks", true);
        }
        #endregion


        /// <summary>
        /// Hidden from the property grid and from XML. The getter wraps the current list, so an
        /// in-place ClearValues shows through existing views, while the setter swaps in a new list
        /// that older views do not see.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore()]
        public System.Collections.ObjectModel.ReadOnlyCollection<FilterDesignerResultValue> Values
        {
            get
            {
                return _values.AsReadOnly();
            }
            set
            {
                // Copies the given items into a new list, so later changes to the caller's
                // collection do not affect this set. A null argument makes the List constructor
                // throw before ValuesChanged is raised.
                _values = new List<FilterDesignerResultValue>(value);
                if (this.ValuesChanged != null)
                {
                    this.ValuesChanged(this, EventArgs.Empty);
                }
            }
        }

        #endregion

        /// <summary>
        /// Public setter for FilePath, which is otherwise assigned only through the base class.
        /// </summary>
        public void SetFilePath(string fPath)
        {
            this.FilePath = fPath;
        }

        /// <summary>
        /// The base version computes nothing and only announces that the values may have changed.
        /// </summary>
        protected internal virtual void Calculate()
        {
            if (this.ValuesChanged != null)
            {
                this.ValuesChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Empties the existing list in place rather than replacing it, then notifies listeners.
        /// </summary>
        protected virtual void ClearValues()
        {
            _values.Clear();
            if (this.ValuesChanged != null)
            {
                this.ValuesChanged(this, EventArgs.Empty);
            }
        }
        #region ICloneable 
         
        /// <summary>
        /// Runs the base copy first. Appearance fields are then written directly, bypassing
        /// validation, change events and undo recording.
        /// </summary>
        protected override void _SetCopy(MeasurementMemberBase org)
		{
            base._SetCopy(org);

            FilterDesignerSetBase org2 = org as FilterDesignerSetBase;
            // If org is not a FilterDesignerSetBase, only the base part is copied and this set
            // keeps its own appearance and values.
            if (org2 != null)
            {
                _lineColor = org2.LineColor;
                _lineWidth = org2.LineWidth;
                _marks = org2.Marks;
                // A new list holding the same element references, so the two sets share items but
                // not the list itself.
                _values = new List<FilterDesignerResultValue>(org2.Values);
            }
		}
        #endregion
        #region IDisposable 
         
		[Browsable(false)]
		public bool Disposed
		{
			get
			{
				return this.disposed;
			}
		}

		/// <summary>
		/// Holds no resources to release, so both the explicit and the finalizer path only set the
		/// disposed flag.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if(!this.disposed)
			{
			}
			
			disposed = true;         
		}
		
		~FilterDesignerSetBase()
		{
			Dispose(false);
		}
        
		/// <summary>
		/// Suppresses finalization after the explicit call, so the finalizer does not repeat the
		/// work.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// Backing flag for Disposed. It is protected so subclasses can check it in their own
		/// Dispose overrides.
		/// </summary>
		protected bool disposed = false;
        #endregion
	}
    #endregion
}
