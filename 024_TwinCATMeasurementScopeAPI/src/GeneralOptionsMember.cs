using System;
using System.ComponentModel;
using System.Diagnostics;

using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Scope2.Communications;


namespace TwinCAT.Measurement.Scope.API
{
	/// <summary>
	/// File: GeneralOptions.cs
	/// Description: 
	///		Auto generated from Metadata on 03-02-17 17:02:40.
	///		derived class for member GeneralOptions
	/// </summary>    
	public class GeneralOptionsMember : MeasurementMemberBase
	{

		#region [Constructor] ------------------------------------------------
		/// <summary>initializes a new instance of <see cref="GeneralOptionsMember"/> with default values.</summary>
		public GeneralOptionsMember() : base()
		{
			// These defaults are written to the fields rather than through the public properties,
			// so construction runs no validation, raises no changing or changed events and appends
			// no entry to UndoRedoManager.Instance.
			_GraphicLibrary = GraphicLibrary.DirectX;
			_NameDetailLevel = 1;
			_HighlightingMode = ChannelHighlightingMode.DoubleClick;
			// SourceLevels.Off is also what a SourceLevels field holds before any assignment.
			_MeasurementLevel = SourceLevels.Off;
			_ScopeProjectLevel = SourceLevels.Off;
			_ChartingLevel = SourceLevels.Off;
			// _ClearOnRecordStart starts as false; its default is true.
			_ClearOnRecordStart = true;
			this.Suffix = ".svgo";
			// _LogToVS is already initialised to true, so this assignment changes nothing.
			_LogToVS = true;
			_ShowOutsideTimeMarker = true;
			_FillModeBool = GraphFillMode.FromHorizontalZero;
		}
		#endregion [Constructor]

		#region [Member-Variables] -------------------------------------------
		/// <summary>
		/// Fields with initialisers below get their starting values without validation, events or
		/// undo entries, as do the assignments made in the constructor.
		/// </summary>
		private GraphicLibrary _GraphicLibrary;
		private bool _OpenEditorOnlyOnDoubleClick;
		private int _NameDetailLevel;
		private ChannelHighlightingMode _HighlightingMode;
		private ShowErrorLog _ErrorListState;
		private AddToScopeMode _AddToScopeMode;
		/// <summary>
		/// The logging defaults live here rather than in the constructor. They never appear on the
		/// undo stack and are never passed to the validating handlers.
		/// </summary>
		private Logging.Severity _LoggingLevelEventViewer = Logging.Severity.Warning;
		private Logging.Severity _LoggingLevelVS = Logging.Severity.Info;
		/// <summary>
		/// The default of 10 is never range checked. Later values only have to pass
		/// LoggingFileSizeValidating subscribers, so zero or negative numbers are accepted unless a
		/// handler cancels them.
		/// </summary>
		private int _LoggingFileSize = 10;
		private Logging.Severity _LoggingLevelFile = Logging.Severity.Verbose;
		private bool _LogToFile = true;
		private bool _LogToVS = true;
		private bool _LogToEventViewer;
		private SourceLevels _MeasurementLevel;
		private SourceLevels _ChartingLevel;
		private SourceLevels _ScopeProjectLevel;
		private bool _ClearOnRecordStart;
		private int _SpeedFactor;
		private bool _ShowOutsideTimeMarker;
		private int _MinChartHeight;
		private int _MinChartWidth;
		private GraphFillMode _FillModeBool;
		#endregion [Member-Variables]

		#region [Members] ----------------------------------------------------
		/// <summary>prop: "GraphicLibrary"<para/> Auto generated from Metadata on 03-02-17 17:02:40.</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[ResourceDisplayName("GeneralOptions.GraphicLibrary")]
		[ResourceDescription("GeneralOptions.GraphicLibrary")]
		[ResourceCategory("General")]
		public GraphicLibrary GraphicLibraryUsage
		{
			get
			{
				return _GraphicLibrary;
			}
			set
			{
				// Assigning the value the property already holds returns immediately. No
				// validation, no events, and no undo entry.
				if(_GraphicLibrary != value)
				{
					// The command text is built before validation runs, so it is created even when
					// the change is then rejected. Its format puts the new value first and the
					// current one second, e.g. "Title.GraphicLibrary <Vector->…>".
					var undoRedoCommand = new MeasurementCommand(string.Format("{0}.{1} <{2}->{3}>",
						this.Title, "GraphicLibrary", value, _GraphicLibrary),
						this.Namespace);

					if(OnGraphicLibraryValidating(value))
					{
						// PreValue has to be captured before the field is overwritten a few lines
						// below. If the order is reversed, undo would restore the new value.
						undoRedoCommand.PreValue = _GraphicLibrary;
						undoRedoCommand.SetValue = value;
						// Undo and redo repeat the full before/assign/after sequence, so listeners
						// see the same PropertyChanging and PropertyChanged notifications as for a
						// direct set. The cast expects the boxed value stored in PreValue or
						// SetValue to be a GraphicLibrary.
						undoRedoCommand.UndoAction = (preVal) =>
						  {
							  this.OnBeforeGraphicLibraryChanged();
							  _GraphicLibrary = (GraphicLibrary)preVal;
							  this.OnGraphicLibraryChanged();
						  };
						undoRedoCommand.RedoAction = (setVal) =>
					  {
						  this.OnBeforeGraphicLibraryChanged();
						  _GraphicLibrary = (GraphicLibrary)setVal;
						  this.OnGraphicLibraryChanged();
					  };

						// The change is applied and announced first, and the command is appended
						// only afterwards. If a changing or changed handler throws, the field may
						// already be updated, but no undo entry is recorded.
						this.OnBeforeGraphicLibraryChanged();
						_GraphicLibrary = value;
						this.OnGraphicLibraryChanged();

						// Appending happens only on the accepted path. A rejected value leaves the
						// undo stack untouched.
						UndoRedoManager.Instance.Append(undoRedoCommand);
					}

				}
			}
		}
		/// <summary>called before the Setter of the <see cref="GraphicLibraryUsage"/>-Property.</summary>
		protected internal virtual bool OnGraphicLibraryValidating(GraphicLibrary value)
		{
			// Shared is refused here, before any subscriber is asked. Handlers of
			// GraphicLibraryValidating therefore never see Shared, and the property keeps its
			// current value with no event and no undo entry.
			if(value == GraphicLibrary.HMI)
				return false;

			// The value is boxed into the event args. Any subscriber that sets Cancel vetoes the
			// change; the last writer of Cancel wins when several handlers are attached.
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			GraphicLibraryValidating?.Invoke(this, e);
			return !e.Cancel;
		}
		/// <summary>is fired before the Setter of the <see cref="GraphicLibraryUsage"/>-Property.</summary>
		public event EventHandler<ValidatingEventArgs> GraphicLibraryValidating;

		/// <summary>called before the Setter of the <see cref="GraphicLibraryUsage"/>-Property changes the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanging" />
		protected internal virtual void OnBeforeGraphicLibraryChanged()
		{
			this.RaisePropertyChanging("GraphicLibrary");
		}
		/// <summary>is fired after the Setter of the <see cref="GraphicLibraryUsage"/>-Property changed the Value.</summary>
		public event EventHandler GraphicLibraryChanged;

		/// <summary>called after the Setter of the <see cref="GraphicLibraryUsage"/>-Property changed the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanged(string, EventHandler, bool )" />
		protected internal virtual void OnGraphicLibraryChanged()
		{
			// The property-specific event fires before the general PropertyChanged notification.
			// Subscribers to GraphicLibraryChanged therefore run first.
			GraphicLibraryChanged?.Invoke(this, EventArgs.Empty);
			this.RaisePropertyChanged("GraphicLibrary");
		}
		/// <summary>prop: "OpenEditorOnlyOnDoubleClick"<para/> Auto generated from Metadata on 03-02-17 17:02:40.</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[ResourceDisplayName("GeneralOptions.OpenEditorOnlyOnDoubleClick")]
		[ResourceDescription("GeneralOptions.OpenEditorOnlyOnDoubleClick")]
		[ResourceCategory("Misc")]
		public bool OpenEditorOnlyOnDoubleClick
		{
			get { return _OpenEditorOnlyOnDoubleClick; }
			set
			{
				if(_OpenEditorOnlyOnDoubleClick != value)
				{
					// Unlike the setters that build the command before validating, here the
					// command is created only after validation succeeds. A rejected value
					// allocates nothing.
					if(OnOpenEditorOnlyOnDoubleClickValidating(value))
					{
						var undoRedoCommand = new MeasurementCommand(string.Format("{0}.{1} <{2}->{3}>",
						this.Title, "OpenEditorOnlyOnDoubleClick", value, _OpenEditorOnlyOnDoubleClick),
						this.Namespace);

						undoRedoCommand.PreValue = _OpenEditorOnlyOnDoubleClick;
						undoRedoCommand.SetValue = value;
						undoRedoCommand.UndoAction = (preVal) =>
						  {
							  this.OnBeforeOpenEditorOnlyOnDoubleClickChanged();
							  _OpenEditorOnlyOnDoubleClick = (bool)preVal;
							  this.OnOpenEditorOnlyOnDoubleClickChanged();
						  };
						undoRedoCommand.RedoAction = (setVal) =>
					  {
						  this.OnBeforeOpenEditorOnlyOnDoubleClickChanged();
						  _OpenEditorOnlyOnDoubleClick = (bool)setVal;
						  this.OnOpenEditorOnlyOnDoubleClickChanged();
					  };

						this.OnBeforeOpenEditorOnlyOnDoubleClickChanged();
						_OpenEditorOnlyOnDoubleClick = value;
						this.OnOpenEditorOnlyOnDoubleClickChanged();

						UndoRedoManager.Instance.Append(undoRedoCommand);

					}
				}
			}
		}
		/// <summary>called before the Setter of the <see cref="OpenEditorOnlyOnDoubleClick"/>-Property.</summary>
		protected internal virtual bool OnOpenEditorOnlyOnDoubleClickValidating(bool value)
		{
			// Validation is delegated to the base helper with this property's event. The result
			// decides whether the setter goes on to change the field.
			return this.RaiseValidationEvent(OpenEditorOnlyOnDoubleClickValidating, value);
		}
		/// <summary>is fired before the Setter of the <see cref="OpenEditorOnlyOnDoubleClick"/>-Property.</summary>
		public event EventHandler<ValidatingEventArgs> OpenEditorOnlyOnDoubleClickValidating;

		/// <summary>called before the Setter of the <see cref="OpenEditorOnlyOnDoubleClick"/>-Property changes the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanging" />
		protected internal virtual void OnBeforeOpenEditorOnlyOnDoubleClickChanged()
		{
			this.RaisePropertyChanging("OpenEditorOnlyOnDoubleClick");
		}
		/// <summary>is fired after the Setter of the <see cref="OpenEditorOnlyOnDoubleClick"/>-Property changed the Value.</summary>
		public event EventHandler OpenEditorOnlyOnDoubleClickChanged;

		/// <summary>called after the Setter of the <see cref="OpenEditorOnlyOnDoubleClick"/>-Property changed the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanged(string, EventHandler, bool ) " />
		protected internal virtual void OnOpenEditorOnlyOnDoubleClickChanged()
		{
			// The base overload receives the specific event as well. Its firing order relative to
			// PropertyChanged is set by the base class rather than here.
			this.RaisePropertyChanged("OpenEditorOnlyOnDoubleClick", OpenEditorOnlyOnDoubleClickChanged);
		}
		/// <summary>prop: "NameDetailLevel"<para/> Auto generated from Metadata on 03-02-17 17:02:40.</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[ResourceDisplayName("GeneralOptions.NameDetailLevel")]
		[ResourceDescription("GeneralOptions.NameDetailLevel")]
		[ResourceCategory("Misc")]
		public int NameDetailLevel
		{
			get
			{
				return _NameDetailLevel;
			}
			set
			{
				if(_NameDetailLevel != value)
				{
					// The command is created even when validation later fails. It is then
					// discarded and never reaches the undo manager.
					var undoRedoCommand = new MeasurementCommand(string.Format("{0}.{1} <{2}->{3}>",
						this.Title, "NameDetailLevel", value, _NameDetailLevel),
						this.Namespace);

					if(OnNameDetailLevelValidating(value))
					{
						// PreValue holds the old int boxed. The undo lambda casts it back with
						// (int), so it must stay an int.
						undoRedoCommand.PreValue = _NameDetailLevel;
						undoRedoCommand.SetValue = value;
						undoRedoCommand.UndoAction = (preVal) =>
						  {
							  this.OnBeforeNameDetailLevelChanged();
							  _NameDetailLevel = (int)preVal;
							  this.OnNameDetailLevelChanged();
						  };
						undoRedoCommand.RedoAction = (setVal) =>
					  {
						  this.OnBeforeNameDetailLevelChanged();
						  _NameDetailLevel = (int)setVal;
						  this.OnNameDetailLevelChanged();
					  };

						this.OnBeforeNameDetailLevelChanged();
						_NameDetailLevel = value;
						this.OnNameDetailLevelChanged();

						UndoRedoManager.Instance.Append(undoRedoCommand);
					}
				}
			}
		}
		/// <summary>called before the Setter of the <see cref="NameDetailLevel"/>-Property.</summary>
		protected internal virtual bool OnNameDetailLevelValidating(int value)
		{
			// There is no range rule for the detail level. Any int is accepted unless a
			// NameDetailLevelValidating handler cancels it.
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			NameDetailLevelValidating?.Invoke(this, e);
			return !e.Cancel;
		}
		/// <summary>is fired before the Setter of the <see cref="NameDetailLevel"/>-Property.</summary>
		public event EventHandler<ValidatingEventArgs> NameDetailLevelValidating;

		/// <summary>called before the Setter of the <see cref="NameDetailLevel"/>-Property changes the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanging" />
		protected internal virtual void OnBeforeNameDetailLevelChanged()
		{
			this.RaisePropertyChanging("NameDetailLevel");
		}
		/// <summary>is fired after the Setter of the <see cref="NameDetailLevel"/>-Property changed the Value.</summary>
		public event EventHandler NameDetailLevelChanged;

		/// <summary>called after the Setter of the <see cref="NameDetailLevel"/>-Property changed the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanged(string, EventHandler, bool )" />
		protected internal virtual void OnNameDetailLevelChanged()
		{
			// The specific event runs first, then the general PropertyChanged for
			// "NameDetailLevel".
			NameDetailLevelChanged?.Invoke(this, EventArgs.Empty);
			this.RaisePropertyChanged("NameDetailLevel");
		}
		/// <summary>prop: "HighlightingMode"<para/> Auto generated from Metadata on 03-02-17 17:02:40.</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[ResourceDisplayName("GeneralOptions.HighlightingMode")]
		[ResourceDescription("GeneralOptions.HighlightingMode")]
		[ResourceCategory("Misc")]
		public ChannelHighlightingMode HighlightingMode
		{
			get
			{
				return _HighlightingMode;
			}
			set
			{
				if(_HighlightingMode != value)
				{
					var undoRedoCommand = new MeasurementCommand(string.Format("{0}.{1} <{2}->{3}>",
						this.Title, "HighlightingMode", value, _HighlightingMode),
						this.Namespace);

					// HighlightingMode has no built-in limit. Any enum value, including one
					// outside the declared members, passes unless a handler cancels it.
					if(OnHighlightingModeValidating(value))
					{
						undoRedoCommand.PreValue = _HighlightingMode;
						undoRedoCommand.SetValue = value;
						undoRedoCommand.UndoAction = (preVal) =>
						  {
							  this.OnBeforeHighlightingModeChanged();
							  _HighlightingMode = (ChannelHighlightingMode)preVal;
							  this.OnHighlightingModeChanged();
						  };
						undoRedoCommand.RedoAction = (setVal) =>
					  {
						  this.OnBeforeHighlightingModeChanged();
						  _HighlightingMode = (ChannelHighlightingMode)setVal;
						  this.OnHighlightingModeChanged();
					  };

						this.OnBeforeHighlightingModeChanged();
						_HighlightingMode = value;
						this.OnHighlightingModeChanged();

						// Recorded only after the field and both notifications are done, so an
						// undo always starts from the applied state.
						UndoRedoManager.Instance.Append(undoRedoCommand);
					}
				}
			}
		}
		/// <summary>called before the Setter of the <see cref="HighlightingMode"/>-Property.</summary>
		protected internal virtual bool OnHighlightingModeValidating(ChannelHighlightingMode value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			HighlightingModeValidating?.Invoke(this, e);
			return !e.Cancel;
		}
		/// <summary>is fired before the Setter of the <see cref="HighlightingMode"/>-Property.</summary>
		public event EventHandler<ValidatingEventArgs> HighlightingModeValidating;

		/// <summary>called before the Setter of the <see cref="HighlightingMode"/>-Property changes the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanging" />
		protected internal virtual void OnBeforeHighlightingModeChanged()
		{
			this.RaisePropertyChanging("HighlightingMode");
		}
		/// <summary>is fired after the Setter of the <see cref="HighlightingMode"/>-Property changed the Value.</summary>
		public event EventHandler HighlightingModeChanged;

		/// <summary>called after the Setter of the <see cref="HighlightingMode"/>-Property changed the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanged(string, EventHandler, bool )" />
		protected internal virtual void OnHighlightingModeChanged()
		{
			HighlightingModeChanged?.Invoke(this, EventArgs.Empty);
			this.RaisePropertyChanged("HighlightingMode");
		}
		/// <summary>prop: "ErrorListState"<para/> Auto generated from Metadata on 03-02-17 17:02:40.</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[ResourceDisplayName("GeneralOptions.ErrorListState")]
		[ResourceDescription("GeneralOptions.ErrorListState")]
		[ResourceCategory("Misc")]
		public ShowErrorLog ErrorListState
		{
			get
			{
				return _ErrorListState;
			}
			set
			{
				if(_ErrorListState != value)
				{
					var undoRedoCommand = new MeasurementCommand(string.Format("{0}.{1} <{2}->{3}>",
						this.Title, "ErrorListState", value, _ErrorListState),
						this.Namespace);

					if(OnErrorListStateValidating(value))
					{
						undoRedoCommand.PreValue = _ErrorListState;
						undoRedoCommand.SetValue = value;
						undoRedoCommand.UndoAction = (preVal) =>
						  {
							  this.OnBeforeErrorListStateChanged();
							  _ErrorListState = (ShowErrorLog)preVal;
							  this.OnErrorListStateChanged();
						  };
						undoRedoCommand.RedoAction = (setVal) =>
					  {
						  this.OnBeforeErrorListStateChanged();
						  _ErrorListState = (ShowErrorLog)setVal;
						  this.OnErrorListStateChanged();
					  };

						this.OnBeforeErrorListStateChanged();
						_ErrorListState = value;
						this.OnErrorListStateChanged();

						UndoRedoManager.Instance.Append(undoRedoCommand);
					}
				}
			}
		}
		/// <summary>called before the Setter of the <see cref="ErrorListState"/>-Property.</summary>
		protected internal virtual bool OnErrorListStateValidating(ShowErrorLog value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			// Cancel is forced to false before handlers run, so the change goes ahead unless a
			// subscriber explicitly cancels it.
			e.Cancel = false;
			ErrorListStateValidating?.Invoke(this, e);
			return !e.Cancel;
		}
		/// <summary>is fired before the Setter of the <see cref="ErrorListState"/>-Property.</summary>
		public event EventHandler<ValidatingEventArgs> ErrorListStateValidating;

		/// <summary>called before the Setter of the <see cref="ErrorListState"/>-Property changes the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanging" />
		protected internal virtual void OnBeforeErrorListStateChanged()
		{
			this.RaisePropertyChanging("ErrorListState");
		}
		/// <summary>is fired after the Setter of the <see cref="ErrorListState"/>-Property changed the Value.</summary>
		public event EventHandler ErrorListStateChanged;

		/// <summary>called after the Setter of the <see cref="ErrorListState"/>-Property changed the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanged(string, EventHandler, bool )" />
		protected internal virtual void OnErrorListStateChanged()
		{
			// The specific event runs before the general PropertyChanged for "ErrorListState".
			ErrorListStateChanged?.Invoke(this, EventArgs.Empty);
			this.RaisePropertyChanged("ErrorListState");
		}
		/// <summary>prop: "AddToScopeMode"<para/> Auto generated from Metadata on 03-02-17 17:02:40.</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[ResourceDisplayName("GeneralOptions.AddToScopeMode")]
		[ResourceDescription("GeneralOptions.AddToScopeMode")]
		[ResourceCategory("Common")]
		public AddToScopeMode AddToScopeMode
		{
			get
			{
				return _AddToScopeMode;
			}
			set
			{
				if(_AddToScopeMode != value)
				{
					var undoRedoCommand = new MeasurementCommand(string.Format("{0}.{1} <{2}->{3}>",
						this.Title, "AddToScopeMode", value, _AddToScopeMode),
						this.Namespace);

					// AddToScopeMode is vetoed only by subscribers; the class itself places no
					// restriction on it.
					if(OnAddToScopeModeValidating(value))
					{
						undoRedoCommand.PreValue = _AddToScopeMode;
						undoRedoCommand.SetValue = value;
						undoRedoCommand.UndoAction = (preVal) =>
						  {
							  this.OnBeforeAddToScopeModeChanged();
							  _AddToScopeMode = (AddToScopeMode)preVal;
							  this.OnAddToScopeModeChanged();
						  };
						undoRedoCommand.RedoAction = (setVal) =>
					  {
						  this.OnBeforeAddToScopeModeChanged();
						  _AddToScopeMode = (AddToScopeMode)setVal;
						  this.OnAddToScopeModeChanged();
					  };

						this.OnBeforeAddToScopeModeChanged();
						_AddToScopeMode = value;
						this.OnAddToScopeModeChanged();

						// One undo entry is appended per accepted change, so repeated different
						// assignments stack up as separate steps.
						UndoRedoManager.Instance.Append(undoRedoCommand);
					}
				}
			}
		}
		/// <summary>called before the Setter of the <see cref="AddToScopeMode"/>-Property.</summary>
		protected internal virtual bool OnAddToScopeModeValidating(AddToScopeMode value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			AddToScopeModeValidating?.Invoke(this, e);
			return !e.Cancel;
		}
		/// <summary>is fired before the Setter of the <see cref="AddToScopeMode"/>-Property.</summary>
		public event EventHandler<ValidatingEventArgs> AddToScopeModeValidating;

		/// <summary>called before the Setter of the <see cref="AddToScopeMode"/>-Property changes the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanging" />
		protected internal virtual void OnBeforeAddToScopeModeChanged()
		{
			this.RaisePropertyChanging("AddToScopeMode");
		}
		/// <summary>is fired after the Setter of the <see cref="AddToScopeMode"/>-Property changed the Value.</summary>
		public event EventHandler AddToScopeModeChanged;

		/// <summary>called after the Setter of the <see cref="AddToScopeMode"/>-Property changed the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanged(string, EventHandler, bool )" />
		protected internal virtual void OnAddToScopeModeChanged()
		{
			AddToScopeModeChanged?.Invoke(this, EventArgs.Empty);
			this.RaisePropertyChanged("AddToScopeMode");
		}
		/// <summary>prop: "LoggingLevelEventViewer"<para/> Auto generated from Metadata on 03-02-17 17:02:40.</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[DisplayName("LoggingLevelEventViewer")]
		[Description("")]
		[Category("Misc")]
		public Logging.Severity LoggingLevelEventViewer
		{
			get
			{
				return _LoggingLevelEventViewer;
			}
			set
			{
				if(_LoggingLevelEventViewer != value)
				{
					var undoRedoCommand = new MeasurementCommand(string.Format("{0}.{1} <{2}->{3}>",
						this.Title, "LoggingLevelEventViewer", value, _LoggingLevelEventViewer),
						this.Namespace);

					// Severity values are not checked against each other. The event viewer level
					// can be set independently of the file and VS levels.
					if(OnLoggingLevelEventViewerValidating(value))
					{
						undoRedoCommand.PreValue = _LoggingLevelEventViewer;
						undoRedoCommand.SetValue = value;
						// The lambda captures this, so the undo manager keeps the options object
						// alive for as long as the command stays on its stack.
						undoRedoCommand.UndoAction = (preVal) =>
						  {
							  this.OnBeforeLoggingLevelEventViewerChanged();
							  _LoggingLevelEventViewer = (Logging.Severity)preVal;
							  this.OnLoggingLevelEventViewerChanged();
						  };
						undoRedoCommand.RedoAction = (setVal) =>
					  {
						  this.OnBeforeLoggingLevelEventViewerChanged();
						  _LoggingLevelEventViewer = (Logging.Severity)setVal;
						  this.OnLoggingLevelEventViewerChanged();
					  };

						this.OnBeforeLoggingLevelEventViewerChanged();
						_LoggingLevelEventViewer = value;
						this.OnLoggingLevelEventViewerChanged();

						UndoRedoManager.Instance.Append(undoRedoCommand);
					}
				}
			}
		}
		/// <summary>called before the Setter of the <see cref="LoggingLevelEventViewer"/>-Property.</summary>
		protected internal virtual bool OnLoggingLevelEventViewerValidating(Logging.Severity value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			LoggingLevelEventViewerValidating?.Invoke(this, e);
			return !e.Cancel;
		}
		/// <summary>is fired before the Setter of the <see cref="LoggingLevelEventViewer"/>-Property.</summary>
		public event EventHandler<ValidatingEventArgs> LoggingLevelEventViewerValidating;

		/// <summary>called before the Setter of the <see cref="LoggingLevelEventViewer"/>-Property changes the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanging" />
		protected internal virtual void OnBeforeLoggingLevelEventViewerChanged()
		{
			this.RaisePropertyChanging("LoggingLevelEventViewer");
		}
		/// <summary>is fired after the Setter of the <see cref="LoggingLevelEventViewer"/>-Property changed the Value.</summary>
		public event EventHandler LoggingLevelEventViewerChanged;

		/// <summary>called after the Setter of the <see cref="LoggingLevelEventViewer"/>-Property changed the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanged(string, EventHandler, bool )" />
		protected internal virtual void OnLoggingLevelEventViewerChanged()
		{
			LoggingLevelEventViewerChanged?.Invoke(this, EventArgs.Empty);
			this.RaisePropertyChanged("LoggingLevelEventViewer");
		}
		/// <summary>prop: "LoggingLevelVS"<para/> Auto generated from Metadata on 03-02-17 17:02:40.</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[DisplayName("LoggingLevelVS")]
		[Description("")]
		[Category("Misc")]
		public Logging.Severity LoggingLevelVS
		{
			get
			{
				return _LoggingLevelVS;
			}
			set
			{
				if(_LoggingLevelVS != value)
				{
					var undoRedoCommand = new MeasurementCommand(string.Format("{0}.{1} <{2}->{3}>",
						this.Title, "LoggingLevelVS", value, _LoggingLevelVS),
						this.Namespace);

					// As with the other severities, only LoggingLevelVSValidating subscribers can
					// reject a value.
					if(OnLoggingLevelVSValidating(value))
					{
						undoRedoCommand.PreValue = _LoggingLevelVS;
						undoRedoCommand.SetValue = value;
						undoRedoCommand.UndoAction = (preVal) =>
						  {
							  this.OnBeforeLoggingLevelVSChanged();
							  _LoggingLevelVS = (Logging.Severity)preVal;
							  this.OnLoggingLevelVSChanged();
						  };
						undoRedoCommand.RedoAction = (setVal) =>
					  {
						  this.OnBeforeLoggingLevelVSChanged();
						  _LoggingLevelVS = (Logging.Severity)setVal;
						  this.OnLoggingLevelVSChanged();
					  };

						this.OnBeforeLoggingLevelVSChanged();
						_LoggingLevelVS = value;
						this.OnLoggingLevelVSChanged();

						UndoRedoManager.Instance.Append(undoRedoCommand);
					}
				}
			}
		}
		/// <summary>called before the Setter of the <see cref="LoggingLevelVS"/>-Property.</summary>
		protected internal virtual bool OnLoggingLevelVSValidating(Logging.Severity value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			LoggingLevelVSValidating?.Invoke(this, e);
			return !e.Cancel;
		}
		/// <summary>is fired before the Setter of the <see cref="LoggingLevelVS"/>-Property.</summary>
		public event EventHandler<ValidatingEventArgs> LoggingLevelVSValidating;

		/// <summary>called before the Setter of the <see cref="LoggingLevelVS"/>-Property changes the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanging" />
		protected internal virtual void OnBeforeLoggingLevelVSChanged()
		{
			this.RaisePropertyChanging("LoggingLevelVS");
		}
		/// <summary>is fired after the Setter of the <see cref="LoggingLevelVS"/>-Property changed the Value.</summary>
		public event EventHandler LoggingLevelVSChanged;

		/// <summary>called after the Setter of the <see cref="LoggingLevelVS"/>-Property changed the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanged(string, EventHandler, bool )" />
		protected internal virtual void OnLoggingLevelVSChanged()
		{
			LoggingLevelVSChanged?.Invoke(this, EventArgs.Empty);
			this.RaisePropertyChanged("LoggingLevelVS");
		}
		/// <summary>prop: "LoggingFileSize"<para/> Auto generated from Metadata on 03-02-17 17:02:40.</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[DisplayName("LoggingFileSize")]
		[Description("")]
		[Category("Misc")]
		public int LoggingFileSize
		{
			get
			{
				return _LoggingFileSize;
			}
			set
			{
				if(_LoggingFileSize != value)
				{
					var undoRedoCommand = new MeasurementCommand(string.Format("{0}.{1} <{2}->{3}>",
						this.Title, "LoggingFileSize", value, _LoggingFileSize),
						this.Namespace);

					// Size values have no lower or upper bound in this class. For example, 0 or -5
					// is stored if no handler sets Cancel.
					if(OnLoggingFileSizeValidating(value))
					{
						undoRedoCommand.PreValue = _LoggingFileSize;
						undoRedoCommand.SetValue = value;
						// The undo action restores the exact previous size, for example from 20
						// back to 10, and raises both notifications again.
						undoRedoCommand.UndoAction = (preVal) =>
						  {
							  this.OnBeforeLoggingFileSizeChanged();
							  _LoggingFileSize = (int)preVal;
							  this.OnLoggingFileSizeChanged();
						  };
						undoRedoCommand.RedoAction = (setVal) =>
					  {
						  this.OnBeforeLoggingFileSizeChanged();
						  _LoggingFileSize = (int)setVal;
						  this.OnLoggingFileSizeChanged();
					  };

						this.OnBeforeLoggingFileSizeChanged();
						_LoggingFileSize = value;
						this.OnLoggingFileSizeChanged();

						UndoRedoManager.Instance.Append(undoRedoCommand);
					}
				}
			}
		}
		/// <summary>called before the Setter of the <see cref="LoggingFileSize"/>-Property.</summary>
		protected internal virtual bool OnLoggingFileSizeValidating(int value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			LoggingFileSizeValidating?.Invoke(this, e);
			return !e.Cancel;
		}
		/// <summary>is fired before the Setter of the <see cref="LoggingFileSize"/>-Property.</summary>
		public event EventHandler<ValidatingEventArgs> LoggingFileSizeValidating;

		/// <summary>called before the Setter of the <see cref="LoggingFileSize"/>-Property changes the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanging" />
		protected internal virtual void OnBeforeLoggingFileSizeChanged()
		{
			this.RaisePropertyChanging("LoggingFileSize");
		}
		/// <summary>is fired after the Setter of the <see cref="LoggingFileSize"/>-Property changed the Value.</summary>
		public event EventHandler LoggingFileSizeChanged;

		/// <summary>called after the Setter of the <see cref="LoggingFileSize"/>-Property changed the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanged(string, EventHandler, bool )" />
		protected internal virtual void OnLoggingFileSizeChanged()
		{
			LoggingFileSizeChanged?.Invoke(this, EventArgs.Empty);
			this.RaisePropertyChanged("LoggingFileSize");
		}
		/// <summary>prop: "LoggingLevelFile"<para/> Auto generated from Metadata on 03-02-17 17:02:40.</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[DisplayName("LoggingLevelFile")]
		[Description("")]
		[Category("Misc")]
		public Logging.Severity LoggingLevelFile
		{
			get
			{
				return _LoggingLevelFile;
			}
			set
			{
				if(_LoggingLevelFile != value)
				{
					var undoRedoCommand = new MeasurementCommand(string.Format("{0}.{1} <{2}->{3}>",
						this.Title, "LoggingLevelFile", value, _LoggingLevelFile),
						this.Namespace);

					// The file level starts at Verbose from the field initialiser, not from the
					// constructor, so it is not on the undo stack at start-up.
					if(OnLoggingLevelFileValidating(value))
					{
						undoRedoCommand.PreValue = _LoggingLevelFile;
						undoRedoCommand.SetValue = value;
						undoRedoCommand.UndoAction = (preVal) =>
						  {
							  this.OnBeforeLoggingLevelFileChanged();
							  _LoggingLevelFile = (Logging.Severity)preVal;
							  this.OnLoggingLevelFileChanged();
						  };
						undoRedoCommand.RedoAction = (setVal) =>
					  {
						  this.OnBeforeLoggingLevelFileChanged();
						  _LoggingLevelFile = (Logging.Severity)setVal;
						  this.OnLoggingLevelFileChanged();
					  };

						this.OnBeforeLoggingLevelFileChanged();
						_LoggingLevelFile = value;
						this.OnLoggingLevelFileChanged();

						UndoRedoManager.Instance.Append(undoRedoCommand);
					}
				}
			}
		}
		/// <summary>called before the Setter of the <see cref="LoggingLevelFile"/>-Property.</summary>
		protected internal virtual bool OnLoggingLevelFileValidating(Logging.Severity value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			LoggingLevelFileValidating?.Invoke(this, e);
			return !e.Cancel;
		}
		/// <summary>is fired before the Setter of the <see cref="LoggingLevelFile"/>-Property.</summary>
		public event EventHandler<ValidatingEventArgs> LoggingLevelFileValidating;

		/// <summary>called before the Setter of the <see cref="LoggingLevelFile"/>-Property changes the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanging" />
		protected internal virtual void OnBeforeLoggingLevelFileChanged()
		{
			this.RaisePropertyChanging("LoggingLevelFile");
		}
		/// <summary>is fired after the Setter of the <see cref="LoggingLevelFile"/>-Property changed the Value.</summary>
		public event EventHandler LoggingLevelFileChanged;

		/// <summary>called after the Setter of the <see cref="LoggingLevelFile"/>-Property changed the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanged(string, EventHandler, bool )" />
		protected internal virtual void OnLoggingLevelFileChanged()
		{
			LoggingLevelFileChanged?.Invoke(this, EventArgs.Empty);
			this.RaisePropertyChanged("LoggingLevelFile");
		}
		/// <summary>prop: "LogToEventViewer"<para/> Auto generated from Metadata on 03-02-17 17:02:40.</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[ResourceDisplayName("GeneralOptions.LogToEventViewer")]
		[ResourceDescription("GeneralOptions.LogToEventViewer")]
		[ResourceCategory("Misc")]
		public bool LogToEventViewer
		{
			get { return _LogToEventViewer; }
			set
			{
				if(_LogToEventViewer != value)
				{
					var undoRedoCommand = new MeasurementCommand(string.Format("{0}.{1} <{2}->{3}>",
						this.Title, "LogToEventViewer", value, _LogToEventViewer),
						this.Namespace);

					// The flag for the event viewer starts as false, its default. The constructor
					// leaves it alone.
					if(OnLogToEventViewerValidating(value))
					{
						undoRedoCommand.PreValue = _LogToEventViewer;
						undoRedoCommand.SetValue = value;
						undoRedoCommand.UndoAction = (preVal) =>
						  {
							  this.OnBeforeLogToEventViewerChanged();
							  _LogToEventViewer = (bool)preVal;
							  this.OnLogToEventViewerChanged();
						  };
						undoRedoCommand.RedoAction = (setVal) =>
					  {
						  this.OnBeforeLogToEventViewerChanged();
						  _LogToEventViewer = (bool)setVal;
						  this.OnLogToEventViewerChanged();
					  };

						this.OnBeforeLogToEventViewerChanged();
						_LogToEventViewer = value;
						this.OnLogToEventViewerChanged();

						UndoRedoManager.Instance.Append(undoRedoCommand);
					}
				}
			}
		}
		/// <summary>called before the Setter of the <see cref="LogToEventViewer"/>-Property.</summary>
		protected internal virtual bool OnLogToEventViewerValidating(bool value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			LogToEventViewerValidating?.Invoke(this, e);
			return !e.Cancel;
		}
		/// <summary>is fired before the Setter of the <see cref="LogToEventViewer"/>-Property.</summary>
		public event EventHandler<ValidatingEventArgs> LogToEventViewerValidating;

		/// <summary>called before the Setter of the <see cref="LogToEventViewer"/>-Property changes the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanging" />
		protected internal virtual void OnBeforeLogToEventViewerChanged()
		{
			this.RaisePropertyChanging("LogToEventViewer");
		}
		/// <summary>is fired after the Setter of the <see cref="LogToEventViewer"/>-Property changed the Value.</summary>
		public event EventHandler LogToEventViewerChanged;

		/// <summary>called after the Setter of the <see cref="LogToEventViewer"/>-Property changed the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanged(string, EventHandler, bool )" />
		protected internal virtual void OnLogToEventViewerChanged()
		{
			LogToEventViewerChanged?.Invoke(this, EventArgs.Empty);
			this.RaisePropertyChanged("LogToEventViewer");
		}
		/// <summary>prop: "LogToFile"<para/> Auto generated from Metadata on 03-02-17 17:02:40.</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[ResourceDisplayName("GeneralOptions.LogToFile")]
		[ResourceDescription("GeneralOptions.LogToFile")]
		[ResourceCategory("Misc")]
		public bool LogToFile
		{
			get { return _LogToFile; }
			set
			{
				if(_LogToFile != value)
				{
					var undoRedoCommand = new MeasurementCommand(string.Format("{0}.{1} <{2}->{3}>",
						this.Title, "LogToFile", value, _LogToFile),
						this.Namespace);

					// _LogToFile starts as true from its initialiser. Switching it to false is the
					// first change that reaches validation.
					if(OnLogToFileValidating(value))
					{
						undoRedoCommand.PreValue = _LogToFile;
						undoRedoCommand.SetValue = value;
						undoRedoCommand.UndoAction = (preVal) =>
						  {
							  this.OnBeforeLogToFileChanged();
							  _LogToFile = (bool)preVal;
							  this.OnLogToFileChanged();
						  };
						undoRedoCommand.RedoAction = (setVal) =>
					  {
						  this.OnBeforeLogToFileChanged();
						  _LogToFile = (bool)setVal;
						  this.OnLogToFileChanged();
					  };

						this.OnBeforeLogToFileChanged();
						_LogToFile = value;
						this.OnLogToFileChanged();

						UndoRedoManager.Instance.Append(undoRedoCommand);
					}
				}
			}
		}
		/// <summary>called before the Setter of the <see cref="LogToFile"/>-Property.</summary>
		protected internal virtual bool OnLogToFileValidating(bool value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			LogToFileValidating?.Invoke(this, e);
			return !e.Cancel;
		}
		/// <summary>is fired before the Setter of the <see cref="LogToFile"/>-Property.</summary>
		public event EventHandler<ValidatingEventArgs> LogToFileValidating;

		/// <summary>called before the Setter of the <see cref="LogToFile"/>-Property changes the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanging" />
		protected internal virtual void OnBeforeLogToFileChanged()
		{
			this.RaisePropertyChanging("LogToFile");
		}
		/// <summary>is fired after the Setter of the <see cref="LogToFile"/>-Property changed the Value.</summary>
		public event EventHandler LogToFileChanged;

		/// <summary>called after the Setter of the <see cref="LogToFile"/>-Property changed the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanged(string, EventHandler, bool )" />
		protected internal virtual void OnLogToFileChanged()
		{
			LogToFileChanged?.Invoke(this, EventArgs.Empty);
			this.RaisePropertyChanged("LogToFile");
		}
		/// <summary>prop: "LogToVS"<para/> Auto generated from Metadata on 03-02-17 17:02:40.</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[ResourceDisplayName("GeneralOptions.LogToVS")]
		[ResourceDescription("GeneralOptions.LogToVS")]
		[ResourceCategory("Misc")]
		public bool LogToVS
		{
			get { return _LogToVS; }
			set
			{
				if(_LogToVS != value)
				{
					var undoRedoCommand = new MeasurementCommand(string.Format("{0}.{1} <{2}->{3}>",
						this.Title, "LogToVS", value, _LogToVS),
						this.Namespace);

					// The field is already true from its initialiser. The first real change is to
					// false.
					if(OnLogToVSValidating(value))
					{
						undoRedoCommand.PreValue = _LogToVS;
						undoRedoCommand.SetValue = value;
						undoRedoCommand.UndoAction = (preVal) =>
						  {
							  this.OnBeforeLogToVSChanged();
							  _LogToVS = (bool)preVal;
							  this.OnLogToVSChanged();
						  };
						undoRedoCommand.RedoAction = (setVal) =>
					  {
						  this.OnBeforeLogToVSChanged();
						  _LogToVS = (bool)setVal;
						  this.OnLogToVSChanged();
					  };

						this.OnBeforeLogToVSChanged();
						_LogToVS = value;
						this.OnLogToVSChanged();

						UndoRedoManager.Instance.Append(undoRedoCommand);
					}
				}
			}
		}
		/// <summary>called before the Setter of the <see cref="LogToVS"/>-Property.</summary>
		protected internal virtual bool OnLogToVSValidating(bool value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			LogToVSValidating?.Invoke(this, e);
			return !e.Cancel;
		}
		/// <summary>is fired before the Setter of the <see cref="LogToVS"/>-Property.</summary>
		public event EventHandler<ValidatingEventArgs> LogToVSValidating;

		/// <summary>called before the Setter of the <see cref="LogToVS"/>-Property changes the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanging" />
		protected internal virtual void OnBeforeLogToVSChanged()
		{
			this.RaisePropertyChanging("LogToVS");
		}
		/// <summary>is fired after the Setter of the <see cref="LogToVS"/>-Property changed the Value.</summary>
		public event EventHandler LogToVSChanged;

		/// <summary>called after the Setter of the <see cref="LogToVS"/>-Property changed the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanged(string, EventHandler, bool )" />
		protected internal virtual void OnLogToVSChanged()
		{
			LogToVSChanged?.Invoke(this, EventArgs.Empty);
			this.RaisePropertyChanged("LogToVS");
		}
		/// <summary>prop: "MeasurementLevel"<para/> Auto generated from Metadata on 03-02-17 17:02:40.</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[ResourceDisplayName("GeneralOptions.MeasurementLevel")]
		[ResourceDescription("GeneralOptions.MeasurementLevel")]
		[ResourceCategory("Misc")]
		public SourceLevels MeasurementLevel
		{
			get
			{
				return _MeasurementLevel;
			}
			set
			{
				if(_MeasurementLevel != value)
				{
					var undoRedoCommand = new MeasurementCommand(string.Format("{0}.{1} <{2}->{3}>",
						this.Title, "MeasurementLevel", value, _MeasurementLevel),
						this.Namespace);

					// SourceLevels is a flags enum, so combined values pass this setter as long as
					// no handler cancels them.
					if(OnMeasurementLevelValidating(value))
					{
						undoRedoCommand.PreValue = _MeasurementLevel;
						undoRedoCommand.SetValue = value;
						undoRedoCommand.UndoAction = (preVal) =>
						  {
							  this.OnBeforeMeasurementLevelChanged();
							  _MeasurementLevel = (SourceLevels)preVal;
							  this.OnMeasurementLevelChanged();
						  };
						undoRedoCommand.RedoAction = (setVal) =>
					  {
						  this.OnBeforeMeasurementLevelChanged();
						  _MeasurementLevel = (SourceLevels)setVal;
						  this.OnMeasurementLevelChanged();
					  };

						this.OnBeforeMeasurementLevelChanged();
						_MeasurementLevel = value;
						this.OnMeasurementLevelChanged();

						UndoRedoManager.Instance.Append(undoRedoCommand);
					}
				}
			}
		}
		/// <summary>called before the Setter of the <see cref="MeasurementLevel"/>-Property.</summary>
		protected internal virtual bool OnMeasurementLevelValidating(SourceLevels value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			MeasurementLevelValidating?.Invoke(this, e);
			return !e.Cancel;
		}
		/// <summary>is fired before the Setter of the <see cref="MeasurementLevel"/>-Property.</summary>
		public event EventHandler<ValidatingEventArgs> MeasurementLevelValidating;

		/// <summary>called before the Setter of the <see cref="MeasurementLevel"/>-Property changes the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanging" />
		protected internal virtual void OnBeforeMeasurementLevelChanged()
		{
			this.RaisePropertyChanging("MeasurementLevel");
		}
		/// <summary>is fired after the Setter of the <see cref="MeasurementLevel"/>-Property changed the Value.</summary>
		public event EventHandler MeasurementLevelChanged;

		/// <summary>called after the Setter of the <see cref="MeasurementLevel"/>-Property changed the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanged(string, EventHandler, bool )" />
		protected internal virtual void OnMeasurementLevelChanged()
		{
			MeasurementLevelChanged?.Invoke(this, EventArgs.Empty);
			this.RaisePropertyChanged("MeasurementLevel");
		}
		/// <summary>prop: "ChartingLevel"<para/> Auto generated from Metadata on 03-02-17 17:02:40.</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[ResourceDisplayName("GeneralOptions.ChartingLevel")]
		[ResourceDescription("GeneralOptions.ChartingLevel")]
		[ResourceCategory("Misc")]
		public SourceLevels ChartingLevel
		{
			get
			{
				return _ChartingLevel;
			}
			set
			{
				if(_ChartingLevel != value)
				{
					var undoRedoCommand = new MeasurementCommand(string.Format("{0}.{1} <{2}->{3}>",
						this.Title, "ChartingLevel", value, _ChartingLevel),
						this.Namespace);

					// Same pattern as MeasurementLevel: only subscribers can reject a value.
					if(OnChartingLevelValidating(value))
					{
						undoRedoCommand.PreValue = _ChartingLevel;
						undoRedoCommand.SetValue = value;
						undoRedoCommand.UndoAction = (preVal) =>
						  {
							  this.OnBeforeChartingLevelChanged();
							  _ChartingLevel = (SourceLevels)preVal;
							  this.OnChartingLevelChanged();
						  };
						undoRedoCommand.RedoAction = (setVal) =>
					  {
						  this.OnBeforeChartingLevelChanged();
						  _ChartingLevel = (SourceLevels)setVal;
						  this.OnChartingLevelChanged();
					  };

						this.OnBeforeChartingLevelChanged();
						_ChartingLevel = value;
						this.OnChartingLevelChanged();

						UndoRedoManager.Instance.Append(undoRedoCommand);
					}
				}
			}
		}
		/// <summary>called before the Setter of the <see cref="ChartingLevel"/>-Property.</summary>
		protected internal virtual bool OnChartingLevelValidating(SourceLevels value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			ChartingLevelValidating?.Invoke(this, e);
			return !e.Cancel;
		}
		/// <summary>is fired before the Setter of the <see cref="ChartingLevel"/>-Property.</summary>
		public event EventHandler<ValidatingEventArgs> ChartingLevelValidating;

		/// <summary>called before the Setter of the <see cref="ChartingLevel"/>-Property changes the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanging" />
		protected internal virtual void OnBeforeChartingLevelChanged()
		{
			this.RaisePropertyChanging("ChartingLevel");
		}
		/// <summary>is fired after the Setter of the <see cref="ChartingLevel"/>-Property changed the Value.</summary>
		public event EventHandler ChartingLevelChanged;

		/// <summary>called after the Setter of the <see cref="ChartingLevel"/>-Property changed the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanged(string, EventHandler, bool )" />
		protected internal virtual void OnChartingLevelChanged()
		{
			ChartingLevelChanged?.Invoke(this, EventArgs.Empty);
			this.RaisePropertyChanged("ChartingLevel");
		}
		/// <summary>prop: "ScopeProjectLevel"<para/> Auto generated from Metadata on 03-02-17 17:02:40.</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[ResourceDisplayName("GeneralOptions.ScopeProjectLevel")]
		[ResourceDescription("GeneralOptions.ScopeProjectLevel")]
		[ResourceCategory("Misc")]
		public SourceLevels ScopeProjectLevel
		{
			get
			{
				return _ScopeProjectLevel;
			}
			set
			{
				if(_ScopeProjectLevel != value)
				{
					var undoRedoCommand = new MeasurementCommand(string.Format("{0}.{1} <{2}->{3}>",
						this.Title, "ScopeProjectLevel", value, _ScopeProjectLevel),
						this.Namespace);

					// Same pattern as MeasurementLevel: only subscribers can reject a value.
					if(OnScopeProjectLevelValidating(value))
					{
						undoRedoCommand.PreValue = _ScopeProjectLevel;
						undoRedoCommand.SetValue = value;
						undoRedoCommand.UndoAction = (preVal) =>
						  {
							  this.OnBeforeScopeProjectLevelChanged();
							  _ScopeProjectLevel = (SourceLevels)preVal;
							  this.OnScopeProjectLevelChanged();
						  };
						undoRedoCommand.RedoAction = (setVal) =>
					  {
						  this.OnBeforeScopeProjectLevelChanged();
						  _ScopeProjectLevel = (SourceLevels)setVal;
						  this.OnScopeProjectLevelChanged();
					  };

						this.OnBeforeScopeProjectLevelChanged();
						_ScopeProjectLevel = value;
						this.OnScopeProjectLevelChanged();

						UndoRedoManager.Instance.Append(undoRedoCommand);
					}
				}
			}
		}
		/// <summary>called before the Setter of the <see cref="ScopeProjectLevel"/>-Property.</summary>
		protected internal virtual bool OnScopeProjectLevelValidating(SourceLevels value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			ScopeProjectLevelValidating?.Invoke(this, e);
			return !e.Cancel;
		}
		/// <summary>is fired before the Setter of the <see cref="ScopeProjectLevel"/>-Property.</summary>
		public event EventHandler<ValidatingEventArgs> ScopeProjectLevelValidating;

		/// <summary>called before the Setter of the <see cref="ScopeProjectLevel"/>-Property changes the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanging" />
		protected internal virtual void OnBeforeScopeProjectLevelChanged()
		{
			this.RaisePropertyChanging("ScopeProjectLevel");
		}
		/// <summary>is fired after the Setter of the <see cref="ScopeProjectLevel"/>-Property changed the Value.</summary>
		public event EventHandler ScopeProjectLevelChanged;

		/// <summary>called after the Setter of the <see cref="ScopeProjectLevel"/>-Property changed the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanged(string, EventHandler, bool )" />
		protected internal virtual void OnScopeProjectLevelChanged()
		{
			ScopeProjectLevelChanged?.Invoke(this, EventArgs.Empty);
			this.RaisePropertyChanged("ScopeProjectLevel");
		}
		/// <summary>prop: "ClearOnRecordStart"<para/> Auto generated from Metadata on 03-02-17 17:02:40.</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[ResourceDisplayName("GeneralOptions.ClearOnRecordStart")]
		[ResourceDescription("GeneralOptions.ClearOnRecordStart")]
		[ResourceCategory("ErrorList")]
		public bool ClearOnRecordStart
		{
			get
			{
				return _ClearOnRecordStart;
			}
			set
			{
				if(_ClearOnRecordStart != value)
				{
					var undoRedoCommand = new MeasurementCommand(string.Format("{0}.{1} <{2}->{3}>",
						this.Title, "ClearOnRecordStart", value, _ClearOnRecordStart),
						this.Namespace);

					// The constructor sets the field to true without an undo entry, so an undo
					// never brings it back to false.
					if(OnClearOnRecordStartValidating(value))
					{
						undoRedoCommand.PreValue = _ClearOnRecordStart;
						undoRedoCommand.SetValue = value;
						undoRedoCommand.UndoAction = (preVal) =>
						  {
							  this.OnBeforeClearOnRecordStartChanged();
							  _ClearOnRecordStart = (bool)preVal;
							  this.OnClearOnRecordStartChanged();
						  };
						undoRedoCommand.RedoAction = (setVal) =>
					  {
						  this.OnBeforeClearOnRecordStartChanged();
						  _ClearOnRecordStart = (bool)setVal;
						  this.OnClearOnRecordStartChanged();
					  };

						this.OnBeforeClearOnRecordStartChanged();
						_ClearOnRecordStart = value;
						this.OnClearOnRecordStartChanged();

						UndoRedoManager.Instance.Append(undoRedoCommand);

					}
				}
			}
		}
		/// <summary>called before the Setter of the <see cref="ClearOnRecordStart"/>-Property.</summary>
		protected internal virtual bool OnClearOnRecordStartValidating(bool value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			ClearOnRecordStartValidating?.Invoke(this, e);
			return !e.Cancel;
		}
		/// <summary>is fired before the Setter of the <see cref="ClearOnRecordStart"/>-Property.</summary>
		public event EventHandler<ValidatingEventArgs> ClearOnRecordStartValidating;

		/// <summary>called before the Setter of the <see cref="ClearOnRecordStart"/>-Property changes the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanging" />
		protected internal virtual void OnBeforeClearOnRecordStartChanged()
		{
			this.RaisePropertyChanging("ClearOnRecordStart");
		}
		/// <summary>is fired after the Setter of the <see cref="ClearOnRecordStart"/>-Property changed the Value.</summary>
		public event EventHandler ClearOnRecordStartChanged;

		/// <summary>called after the Setter of the <see cref="ClearOnRecordStart"/>-Property changed the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanged(string, EventHandler, bool )" />
		protected internal virtual void OnClearOnRecordStartChanged()
		{
			ClearOnRecordStartChanged?.Invoke(this, EventArgs.Empty);
			this.RaisePropertyChanged("ClearOnRecordStart");
		}
		/// <summary>prop: "SpeedFactor"<para/> Auto generated from Metadata on 03-02-17 17:02:40.</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[DisplayName("SpeedFactor")]
		[Description("")]
		[Category("Behavior")]
		public int SpeedFactor
		{
			get { return _SpeedFactor; }
			set
			{
				if(_SpeedFactor != value)
				{
					// The range check inside OnSpeedFactorValidating runs before the command is
					// built, so out-of-range values cost no allocation.
					if(OnSpeedFactorValidating(value))
					{
						// For an accepted change from 0 to 2, the description reads
						// "Title.SpeedFactor <2->0>", with the new value first.
						var undoRedoCommand = new MeasurementCommand(string.Format("{0}.{1} <{2}->{3}>",
							this.Title, "SpeedFactor", value, _SpeedFactor),
							this.Namespace);

						undoRedoCommand.PreValue = _SpeedFactor;
						undoRedoCommand.SetValue = value;
						undoRedoCommand.UndoAction = (preVal) =>
						  {
							  this.OnBeforeSpeedFactorChanged();
							  _SpeedFactor = (int)preVal;
							  this.OnSpeedFactorChanged();
						  };
						undoRedoCommand.RedoAction = (setVal) =>
					  {
						  this.OnBeforeSpeedFactorChanged();
						  _SpeedFactor = (int)setVal;
						  this.OnSpeedFactorChanged();
					  };

						this.OnBeforeSpeedFactorChanged();
						_SpeedFactor = value;
						this.OnSpeedFactorChanged();

						UndoRedoManager.Instance.Append(undoRedoCommand);

					}
				}
			}
		}
		/// <summary>called before the Setter of the <see cref="SpeedFactor"/>-Property.</summary>
		protected internal virtual bool OnSpeedFactorValidating(int value)
		{
			// Only 0 to 3 inclusive pass. For example, -1 or 4 returns false before
			// SpeedFactorValidating is raised, and the setter then leaves _SpeedFactor unchanged
			// without raising any event or appending an undo entry.
			if(value < 0 || value > 3)
				return false;
			// Inside the range 0 to 3, subscribers still get the final say through the base
			// helper.
			return this.RaiseValidationEvent(SpeedFactorValidating, value);
		}
		/// <summary>is fired before the Setter of the <see cref="SpeedFactor"/>-Property.</summary>
		public event EventHandler<ValidatingEventArgs> SpeedFactorValidating;

		/// <summary>called before the Setter of the <see cref="SpeedFactor"/>-Property changes the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanging" />
		protected internal virtual void OnBeforeSpeedFactorChanged()
		{
			this.RaisePropertyChanging("SpeedFactor");
		}
		/// <summary>is fired after the Setter of the <see cref="SpeedFactor"/>-Property changed the Value.</summary>
		public event EventHandler SpeedFactorChanged;

		/// <summary>called after the Setter of the <see cref="SpeedFactor"/>-Property changed the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanged(string, EventHandler, bool ) " />
		protected internal virtual void OnSpeedFactorChanged()
		{
			// Notification goes through the base overload that takes the specific event, unlike
			// the properties that invoke their event directly.
			this.RaisePropertyChanged("SpeedFactor", SpeedFactorChanged);
		}
		/// <summary>prop: "ShowOutsideTimeMarker"<para/> Auto generated from Metadata on 03-02-17 17:02:40.</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[DisplayName("ShowOutsideTimeMarker")]
		[Description("")]
		[Category("Behavior")]
		public bool ShowOutsideTimeMarker
		{
			get { return _ShowOutsideTimeMarker; }
			set
			{
				if(_ShowOutsideTimeMarker != value)
				{
					// The constructor sets the field to true directly, so construction records no
					// undo entry for it.
					if(OnShowOutsideTimeMarkerValidating(value))
					{
						var undoRedoCommand = new MeasurementCommand(string.Format("{0}.{1} <{2}->{3}>",
							this.Title, "ShowOutsideTimeMarker", value, _ShowOutsideTimeMarker),
							this.Namespace);

						undoRedoCommand.PreValue = _ShowOutsideTimeMarker;
						undoRedoCommand.SetValue = value;
						undoRedoCommand.UndoAction = (preVal) =>
						  {
							  this.OnBeforeShowOutsideTimeMarkerChanged();
							  _ShowOutsideTimeMarker = (bool)preVal;
							  this.OnShowOutsideTimeMarkerChanged();
						  };
						undoRedoCommand.RedoAction = (setVal) =>
					  {
						  this.OnBeforeShowOutsideTimeMarkerChanged();
						  _ShowOutsideTimeMarker = (bool)setVal;
						  this.OnShowOutsideTimeMarkerChanged();
					  };

						this.OnBeforeShowOutsideTimeMarkerChanged();
						_ShowOutsideTimeMarker = value;
						this.OnShowOutsideTimeMarkerChanged();

						UndoRedoManager.Instance.Append(undoRedoCommand);

					}
				}
			}
		}
		/// <summary>called before the Setter of the <see cref="ShowOutsideTimeMarker"/>-Property.</summary>
		protected internal virtual bool OnShowOutsideTimeMarkerValidating(bool value)
		{
			return this.RaiseValidationEvent(ShowOutsideTimeMarkerValidating, value);
		}
		/// <summary>is fired before the Setter of the <see cref="ShowOutsideTimeMarker"/>-Property.</summary>
		public event EventHandler<ValidatingEventArgs> ShowOutsideTimeMarkerValidating;

		/// <summary>called before the Setter of the <see cref="ShowOutsideTimeMarker"/>-Property changes the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanging" />
		protected internal virtual void OnBeforeShowOutsideTimeMarkerChanged()
		{
			this.RaisePropertyChanging("ShowOutsideTimeMarker");
		}
		/// <summary>is fired after the Setter of the <see cref="ShowOutsideTimeMarker"/>-Property changed the Value.</summary>
		public event EventHandler ShowOutsideTimeMarkerChanged;

		/// <summary>called after the Setter of the <see cref="ShowOutsideTimeMarker"/>-Property changed the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanged(string, EventHandler, bool ) " />
		protected internal virtual void OnShowOutsideTimeMarkerChanged()
		{
			this.RaisePropertyChanged("ShowOutsideTimeMarker", ShowOutsideTimeMarkerChanged);
		}
		/// <summary>prop: "MinChartHeight"<para/> Auto generated from Metadata on 03-02-17 17:02:40.</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[DisplayName("MinChartHeight")]
		[Description("")]
		[Category("MinChartHeight")]
		public int MinChartHeight
		{
			get { return _MinChartHeight; }
			set
			{
				if(_MinChartHeight != value)
				{
					// MinChartHeight has no minimum of its own. Zero, its default, and negative
					// values pass unless MinChartHeightValidating cancels them.
					if(OnMinChartHeightValidating(value))
					{
						var undoRedoCommand = new MeasurementCommand(string.Format("{0}.{1} <{2}->{3}>",
							this.Title, "MinChartHeight", value, _MinChartHeight),
							this.Namespace);

						undoRedoCommand.PreValue = _MinChartHeight;
						undoRedoCommand.SetValue = value;
						undoRedoCommand.UndoAction = (preVal) =>
						  {
							  this.OnBeforeMinChartHeightChanged();
							  _MinChartHeight = (int)preVal;
							  this.OnMinChartHeightChanged();
						  };
						undoRedoCommand.RedoAction = (setVal) =>
					  {
						  this.OnBeforeMinChartHeightChanged();
						  _MinChartHeight = (int)setVal;
						  this.OnMinChartHeightChanged();
					  };

						this.OnBeforeMinChartHeightChanged();
						_MinChartHeight = value;
						this.OnMinChartHeightChanged();

						UndoRedoManager.Instance.Append(undoRedoCommand);

					}
				}
			}
		}
		/// <summary>called before the Setter of the <see cref="MinChartHeight"/>-Property.</summary>
		protected internal virtual bool OnMinChartHeightValidating(int value)
		{
			return this.RaiseValidationEvent(MinChartHeightValidating, value);
		}
		/// <summary>is fired before the Setter of the <see cref="MinChartHeight"/>-Property.</summary>
		public event EventHandler<ValidatingEventArgs> MinChartHeightValidating;

		/// <summary>called before the Setter of the <see cref="MinChartHeight"/>-Property changes the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanging" />
		protected internal virtual void OnBeforeMinChartHeightChanged()
		{
			this.RaisePropertyChanging("MinChartHeight");
		}
		/// <summary>is fired after the Setter of the <see cref="MinChartHeight"/>-Property changed the Value.</summary>
		public event EventHandler MinChartHeightChanged;

		/// <summary>called after the Setter of the <see cref="MinChartHeight"/>-Property changed the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanged(string, EventHandler, bool ) " />
		protected internal virtual void OnMinChartHeightChanged()
		{
			this.RaisePropertyChanged("MinChartHeight", MinChartHeightChanged);
		}
		/// <summary>prop: "MinChartWidth"<para/> Auto generated from Metadata on 03-02-17 17:02:40.</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[DisplayName("MinChartWidth")]
		[Description("")]
		[Category("Misc")]
		public int MinChartWidth
		{
			get { return _MinChartWidth; }
			set
			{
				if(_MinChartWidth != value)
				{
					// No relation to MinChartHeight is enforced. The two limits are validated
					// separately.
					if(OnMinChartWidthValidating(value))
					{
						var undoRedoCommand = new MeasurementCommand(string.Format("{0}.{1} <{2}->{3}>",
							this.Title, "MinChartWidth", value, _MinChartWidth),
							this.Namespace);

						undoRedoCommand.PreValue = _MinChartWidth;
						undoRedoCommand.SetValue = value;
						undoRedoCommand.UndoAction = (preVal) =>
						  {
							  this.OnBeforeMinChartWidthChanged();
							  _MinChartWidth = (int)preVal;
							  this.OnMinChartWidthChanged();
						  };
						undoRedoCommand.RedoAction = (setVal) =>
					  {
						  this.OnBeforeMinChartWidthChanged();
						  _MinChartWidth = (int)setVal;
						  this.OnMinChartWidthChanged();
					  };

						this.OnBeforeMinChartWidthChanged();
						_MinChartWidth = value;
						this.OnMinChartWidthChanged();

						UndoRedoManager.Instance.Append(undoRedoCommand);

					}
				}
			}
		}
		/// <summary>called before the Setter of the <see cref="MinChartWidth"/>-Property.</summary>
		protected internal virtual bool OnMinChartWidthValidating(int value)
		{
			// Acceptance depends only on subscribers to MinChartWidthValidating.
			return this.RaiseValidationEvent(MinChartWidthValidating, value);
		}
		/// <summary>is fired before the Setter of the <see cref="MinChartWidth"/>-Property.</summary>
		public event EventHandler<ValidatingEventArgs> MinChartWidthValidating;

		/// <summary>called before the Setter of the <see cref="MinChartWidth"/>-Property changes the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanging" />
		protected internal virtual void OnBeforeMinChartWidthChanged()
		{
			this.RaisePropertyChanging("MinChartWidth");
		}
		/// <summary>is fired after the Setter of the <see cref="MinChartWidth"/>-Property changed the Value.</summary>
		public event EventHandler MinChartWidthChanged;

		/// <summary>called after the Setter of the <see cref="MinChartWidth"/>-Property changed the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanged(string, EventHandler, bool ) " />
		protected internal virtual void OnMinChartWidthChanged()
		{
			this.RaisePropertyChanged("MinChartWidth", MinChartWidthChanged);
		}
		/// <summary>prop: "FillModeBool"<para/> Auto generated from Metadata on 03-02-17 17:02:40.</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[DisplayName("FillModeBool")]
		[Description("")]
		[Category("Misc")]
		public GraphFillMode FillModeBool
		{
			get { return _FillModeBool; }
			set
			{
				if(_FillModeBool != value)
				{
					// The constructor sets FromHorizontalZero on the field directly, so no undo
					// entry is recorded for it.
					if(OnFillModeBoolValidating(value))
					{
						var undoRedoCommand = new MeasurementCommand(string.Format("{0}.{1} <{2}->{3}>",
							this.Title, "FillModeBool", value, _FillModeBool),
							this.Namespace);

						undoRedoCommand.PreValue = _FillModeBool;
						undoRedoCommand.SetValue = value;
						undoRedoCommand.UndoAction = (preVal) =>
						  {
							  this.OnBeforeFillModeBoolChanged();
							  _FillModeBool = (GraphFillMode)preVal;
							  this.OnFillModeBoolChanged();
						  };
						undoRedoCommand.RedoAction = (setVal) =>
					  {
						  this.OnBeforeFillModeBoolChanged();
						  _FillModeBool = (GraphFillMode)setVal;
						  this.OnFillModeBoolChanged();
					  };

						this.OnBeforeFillModeBoolChanged();
						_FillModeBool = value;
						this.OnFillModeBoolChanged();

						UndoRedoManager.Instance.Append(undoRedoCommand);

					}
				}
			}
		}
		/// <summary>called before the Setter of the <see cref="FillModeBool"/>-Property.</summary>
		protected internal virtual bool OnFillModeBoolValidating(GraphFillMode value)
		{
			// Acceptance depends only on subscribers to FillModeBoolValidating; any GraphFillMode
			// value is otherwise allowed.
			return this.RaiseValidationEvent(FillModeBoolValidating, value);
		}
		/// <summary>is fired before the Setter of the <see cref="FillModeBool"/>-Property.</summary>
		public event EventHandler<ValidatingEventArgs> FillModeBoolValidating;

		/// <summary>called before the Setter of the <see cref="FillModeBool"/>-Property changes the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanging" />
		protected internal virtual void OnBeforeFillModeBoolChanged()
		{
			this.RaisePropertyChanging("FillModeBool");
		}
		/// <summary>is fired after the Setter of the <see cref="FillModeBool"/>-Property changed the Value.</summary>
		public event EventHandler FillModeBoolChanged;

		/// <summary>called after the Setter of the <see cref="FillModeBool"/>-Property changed the Value.</summary>
		/// <seealso cref = "MeasurementMemberBase.RaisePropertyChanged(string, EventHandler, bool ) " />
		protected internal virtual void OnFillModeBoolChanged()
		{
			// The base overload receives FillModeBoolChanged, so the specific event and
			// PropertyChanged are raised from one call.
			this.RaisePropertyChanged("FillModeBool", FillModeBoolChanged);
		}
	#endregion [Members]

	#region [Methods] ----------------------------------------------------------
	#endregion [Methods]
	}
}
#pragma warning restore    // 1591
