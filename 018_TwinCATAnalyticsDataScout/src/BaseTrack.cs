using System.Collections.Generic;
using System.Linq;

namespace TwinCAT.Analytics.DataScout
{
	/// <summary>
	/// Defines an abstract class for Track elements
	/// </summary>
	/// <remarks>
	/// This base class is inhereted by all track classes and provides the common elements
	/// for messaging and internal control needs of the track class objects.
	/// </remarks>
	public abstract class BaseTrack : TrackContainer, IChartVisibility
	{
		private readonly System.Collections.ObjectModel.ObservableCollection<DataElement> _dataElements;

		private readonly System.Collections.ObjectModel.ObservableCollection<ChartingComponent> _graphs;

		private readonly System.Collections.ObjectModel.ObservableCollection<ElementMarker> _elementMarkers;

		private bool _deleting;

		protected bool _updateOnVisible;

		private bool _isVisibilityStateEnabled;

		private bool _isPropertyVisible;

		private bool _isDeleteOptionVisible;

		private bool _chartVisible;

		private bool _editorVisible;

		private bool _hidden;

		private bool _isArrayElement;

		private bool _canBeModified;

		private TrackConfigState _configState;

		private bool _variablesExpandable;

		private readonly System.Collections.ObjectModel.ReadOnlyObservableCollection<DataElement> _readOnlyDataElements;

		private readonly System.Collections.ObjectModel.ReadOnlyObservableCollection<ChartingComponent> _readOnlyGraphs;

		private readonly System.Collections.ObjectModel.ReadOnlyObservableCollection<ElementMarker> _readOnlyElementMarkers;

		/// <summary>
		/// Occcures when the track is removed from parent
		/// </summary>
		public event System.EventHandler RemoveFromParent;

		/// <summary>
		/// Occures when a track should be replaced by another
		/// </summary>
		public event System.EventHandler<ReplaceTrackEventArgs> ReplaceInParent;

		/// <summary>
		/// Occures when the track data maybe has changed
		/// </summary>
		public event System.EventHandler RefreshChartData;

		/// <summary>
		/// Occures when graph values should be redirected
		/// </summary>
		public event System.EventHandler<RedirectValueEventArgs> RedirectGraphValues;

		/// <summary>
		/// Gets or sets if the visibility state can be changed
		/// </summary>
		public bool IsVisibilityStateEnabled
		{
			get
			{
				return _isVisibilityStateEnabled;
			}
			set
			{
				if (_isVisibilityStateEnabled != value)
				{
					_isVisibilityStateEnabled = value;
					OnIsVisibilityStateEnabledChanged();
				}
			}
		}

		private void OnIsVisibilityStateEnabledChanged()
		{
			RaisePropertyChanged("IsVisibilityStateEnabled", true);
		}

		/// <summary>
		/// Gets or sets if this property is visible in ui
		/// </summary>
		public bool IsPropertyVisible
		{
			get
			{
				return _isPropertyVisible;
			}
			set
			{
				if (_isPropertyVisible != value)
				{
					_isPropertyVisible = value;
					OnIsPropertyVisibleChanged();
				}
			}
		}

		private void OnIsPropertyVisibleChanged()
		{
			RaisePropertyChanged("IsPropertyVisible", true);
		}

		/// <summary>
		/// Gets or sets if the delete option is visible in ui
		/// </summary>
		public bool IsDeleteOptionVisible
		{
			get
			{
				return _isDeleteOptionVisible;
			}
			set
			{
				if (_isDeleteOptionVisible != value)
				{
					_isDeleteOptionVisible = value;
					OnIsDeleteOptionVisibleChanged();
				}
			}
		}

		private void OnIsDeleteOptionVisibleChanged()
		{
			RaisePropertyChanged("IsDeleteOptionVisible", true);
		}

		/// <summary>
		/// Defines the visibility for the <see cref="BaseTrack"/> projected graphs
		/// </summary>
		public bool ChartVisible
		{
			get
			{
				return _chartVisible;
			}
			set
			{
				if (_chartVisible != value)
				{
					// Undoable setter pattern shared by the properties below. The command is built
					// first but appended only when validation passes, so a cancelled change leaves
					// both the value and the undo history untouched. The live change, undo and
					// redo all run the same sequence: changing notification, field write, changed
					// notification. The description reads "Title.Property <new->old>".
					TwinCAT.Measurement.ProjectBase.MeasurementCommand muCmd = new TwinCAT.Measurement.ProjectBase.MeasurementCommand(string.Format("{0}.ChartVisible <{1}->{2}>", Title, value, _chartVisible), Namespace);
					if (OnChartVisibleValidating(value))
					{
						muCmd.PreValue = _chartVisible;
						muCmd.SetValue = value;
						muCmd.UndoAction = delegate (object preVal)
						{
							OnBeforeChartVisibleChanged();
							_chartVisible = (bool)preVal;
							OnChartVisibleChanged();
						};
						muCmd.RedoAction = delegate (object setVal)
						{
							OnBeforeChartVisibleChanged();
							_chartVisible = (bool)setVal;
							OnChartVisibleChanged();
						};
						OnBeforeChartVisibleChanged();
						_chartVisible = value;
						OnChartVisibleChanged();
						// Appended after the change is applied, so handlers run by
						// OnChartVisibleChanged, including sub tracks setting their own
						// ChartVisible, append their commands first.
						TwinCAT.Measurement.ProjectBase.UndoRedoManager.Instance.Append(muCmd);
					}
				}
			}
		}

		/// <summary>
		/// Occures when validating the <see cref="ChartVisible"/> value
		/// </summary>
		public event System.EventHandler<TwinCAT.Measurement.ProjectBase.ValidatingEventArgs> ChartVisibleValidating;

		/// <summary>
		/// Validates the <see cref="ChartVisible"/> value
		/// </summary>
		protected internal virtual bool OnChartVisibleValidating(bool value)
		{
			TwinCAT.Measurement.ProjectBase.ValidatingEventArgs e = new TwinCAT.Measurement.ProjectBase.ValidatingEventArgs(value);
			((System.ComponentModel.CancelEventArgs)e).Cancel = false;
			ChartVisibleValidating?.Invoke(this, e);
			return !((System.ComponentModel.CancelEventArgs)e).Cancel;
		}

		/// <summary>
		/// Occures when <see cref="ChartVisible"/> value should change
		/// </summary>
		protected internal virtual void OnBeforeChartVisibleChanged()
		{
			RaisePropertyChanging("ChartVisible");
		}

		/// <summary>
		/// Occures when the <see cref="ChartVisible"/> value has changed
		/// </summary>
		public event System.EventHandler ChartVisibleChanged;

		/// <summary>
		/// Notify the <see cref="ChartVisible"/> has changed
		/// </summary>
		protected internal virtual void OnChartVisibleChanged()
		{
			ChartVisibleChanged?.Invoke(this, System.EventArgs.Empty);
			RaisePropertyChanged("ChartVisible", true);
			foreach (ChartingComponent item in Graphs)
			{
				item.Visible = ChartVisible;
			}
			if (!onReadXML && !isCloning)
			{
				foreach (BaseTrack subTrack in SubTracks)
				{
					subTrack.ChartVisible = ChartVisible;
				}
			}
			// A refresh requested while hidden is run once here, and the flag is then cleared.
			if (ChartVisible && _updateOnVisible)
			{
				UpdateChartData();
				_updateOnVisible = false;
			}
			// Called on both show and hide, because a hidden chart shows no markers.
			UpdateElementMarker();
		}

		/// <summary>
		/// Gets or sets the editor visibility
		/// </summary>
		/// <remarks>
		/// If the editor visibility is false, on the delete of all elements the track is autodeleted
		/// </remarks>
		public bool EditorVisible
		{
			get
			{
				return _editorVisible;
			}
			set
			{
				if (_editorVisible != value)
				{
					TwinCAT.Measurement.ProjectBase.MeasurementCommand muCmd = new TwinCAT.Measurement.ProjectBase.MeasurementCommand(string.Format("{0}.EditorVisible <{1}->{2}>", Title, value, _editorVisible), Namespace);
					if (OnEditorVisibleValidating(value))
					{
						muCmd.PreValue = _editorVisible;
						muCmd.SetValue = value;
						muCmd.UndoAction = delegate (object preVal)
						{
							OnBeforeEditorVisibleChanged();
							_editorVisible = (bool)preVal;
							OnEditorVisibleChanged();
						};
						muCmd.RedoAction = delegate (object setVal)
						{
							OnBeforeEditorVisibleChanged();
							_editorVisible = (bool)setVal;
							OnEditorVisibleChanged();
						};
						OnBeforeEditorVisibleChanged();
						_editorVisible = value;
						OnEditorVisibleChanged();
						TwinCAT.Measurement.ProjectBase.UndoRedoManager.Instance.Append(muCmd);
					}
				}
			}
		}

		/// <summary>
		/// Occures when validating the <see cref="EditorVisible"/> value
		/// </summary>
		public event System.EventHandler<TwinCAT.Measurement.ProjectBase.ValidatingEventArgs> EditorVisibleValidating;

		/// <summary>
		/// Validates the <see cref="EditorVisible"/> value
		/// </summary>
		protected internal virtual bool OnEditorVisibleValidating(bool value)
		{
			TwinCAT.Measurement.ProjectBase.ValidatingEventArgs e = new TwinCAT.Measurement.ProjectBase.ValidatingEventArgs(value);
			((System.ComponentModel.CancelEventArgs)e).Cancel = false;
			EditorVisibleValidating?.Invoke(this, e);
			return !((System.ComponentModel.CancelEventArgs)e).Cancel;
		}

		/// <summary>
		/// Occures when the <see cref="EditorVisible"/> value is about to change
		/// </summary>
		protected internal virtual void OnBeforeEditorVisibleChanged()
		{
			RaisePropertyChanging("EditorVisible");
		}

		/// <summary>
		/// Occures when the <see cref="EditorVisible"/> value has changed
		/// </summary>
		public event System.EventHandler EditorVisibleChanged;

		/// <summary>
		/// Notify the <see cref="EditorVisible"/> has changed
		/// </summary>
		protected internal virtual void OnEditorVisibleChanged()
		{
			EditorVisibleChanging = true;
			EditorVisibleChanged?.Invoke(this, System.EventArgs.Empty);
			RaisePropertyChanged("EditorVisible", true);
			UpdateEditorVisible();
			EditorVisibleChanging = false;
		}

		/// <summary>
		/// Gets or sets if the track is hidden
		/// </summary>
		public bool Hidden
		{
			get
			{
				return _hidden;
			}
			set
			{
				if (_hidden != value)
				{
					TwinCAT.Measurement.ProjectBase.MeasurementCommand muCmd = new TwinCAT.Measurement.ProjectBase.MeasurementCommand(string.Format("{0}.Hidden <{1}->{2}>", Title, value, _hidden), Namespace);
					if (OnHiddenValidating(value))
					{
						muCmd.PreValue = _hidden;
						muCmd.SetValue = value;
						muCmd.UndoAction = delegate (object preVal)
						{
							OnBeforeHiddenChanged();
							_hidden = (bool)preVal;
							OnHiddenChanged();
						};
						muCmd.RedoAction = delegate (object setVal)
						{
							OnBeforeHiddenChanged();
							_hidden = (bool)setVal;
							OnHiddenChanged();
						};
						OnBeforeHiddenChanged();
						_hidden = value;
						OnHiddenChanged();
						TwinCAT.Measurement.ProjectBase.UndoRedoManager.Instance.Append(muCmd);
					}
				}
			}
		}

		/// <summary>
		/// Occures when validating the <see cref="Hidden"/> value
		/// </summary>
		public event System.EventHandler<TwinCAT.Measurement.ProjectBase.ValidatingEventArgs> HiddenValidating;

		/// <summary>
		/// Validates the <see cref="Hidden"/> value
		/// </summary>
		protected internal virtual bool OnHiddenValidating(bool value)
		{
			TwinCAT.Measurement.ProjectBase.ValidatingEventArgs e = new TwinCAT.Measurement.ProjectBase.ValidatingEventArgs(value);
			HiddenValidating?.Invoke(this, e);
			return !((System.ComponentModel.CancelEventArgs)e).Cancel;
		}

		/// <summary>
		/// Occures when the <see cref="Hidden"/> value is about to change
		/// </summary>
		protected internal virtual void OnBeforeHiddenChanged()
		{
			RaisePropertyChanging("Hidden");
		}

		/// <summary>
		/// Occures when the <see cref="Hidden"/> value has changed
		/// </summary>
		public event System.EventHandler HiddenChanged;

		/// <summary>
		/// Notify thats the <see cref="Hidden"/> value has changed
		/// </summary>
		protected internal virtual void OnHiddenChanged()
		{
			HiddenChanged?.Invoke(this, System.EventArgs.Empty);
			RaisePropertyChanged("Hidden", true);
			UpdateHidden();
		}

		/// <summary>
		/// Gets or sets if this track is an array element
		/// </summary>
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.ReadOnly(false)]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DisplayName("IsArrayElement")]
		[System.ComponentModel.Description("")]
		[System.ComponentModel.Category("Misc")]
		[System.Xml.Serialization.XmlIgnore]
		public bool IsArrayElement
		{
			get
			{
				return _isArrayElement;
			}
			internal set
			{
				if (_isArrayElement != value)
				{
					TwinCAT.Measurement.ProjectBase.MeasurementCommand muCmd = new TwinCAT.Measurement.ProjectBase.MeasurementCommand(string.Format("{0}.IsArrayElement <{1}->{2}>", Title, value, _isArrayElement), Namespace);
					if (OnIsArrayElementValidating(value))
					{
						muCmd.PreValue = _isArrayElement;
						muCmd.SetValue = value;
						muCmd.UndoAction = delegate (object preVal)
						{
							OnBeforeIsArrayElementChanged();
							_isArrayElement = (bool)preVal;
							OnIsArrayElementChanged();
						};
						muCmd.RedoAction = delegate (object setVal)
						{
							OnBeforeIsArrayElementChanged();
							_isArrayElement = (bool)setVal;
							OnIsArrayElementChanged();
						};
						OnBeforeIsArrayElementChanged();
						_isArrayElement = value;
						OnIsArrayElementChanged();
						TwinCAT.Measurement.ProjectBase.UndoRedoManager.Instance.Append(muCmd);
					}
				}
			}
		}

		/// <summary>
		/// Occured when validating the <see cref="IsArrayElement"/> value
		/// </summary>
		public event System.EventHandler<TwinCAT.Measurement.ProjectBase.ValidatingEventArgs> IsArrayElementValidating;

		/// <summary>
		/// Valkidates the <see cref="IsArrayElement"/> value
		/// </summary>
		protected internal virtual bool OnIsArrayElementValidating(bool value)
		{
			TwinCAT.Measurement.ProjectBase.ValidatingEventArgs e = new TwinCAT.Measurement.ProjectBase.ValidatingEventArgs(value);
			IsArrayElementValidating?.Invoke(this, e);
			return !((System.ComponentModel.CancelEventArgs)e).Cancel;
		}

		/// <summary>
		/// Occures when the <see cref="IsArrayElement"/> value is about to change
		/// </summary>
		protected internal virtual void OnBeforeIsArrayElementChanged()
		{
			RaisePropertyChanging("IsArrayElement");
		}

		/// <summary>
		/// Occures when the <see cref="IsArrayElement"/> value has changed.
		/// </summary>
		public event System.EventHandler IsArrayElementChanged;

		/// <summary>
		/// Notify that <see cref="IsArrayElement"/> value has changed
		/// </summary>
		protected internal virtual void OnIsArrayElementChanged()
		{
			IsArrayElementChanged?.Invoke(this, System.EventArgs.Empty);
			RaisePropertyChanged("IsArrayElement", true);
			UpdateChildrenCanBeModified();
			UpdateConfigState();
		}

		/// <summary>
		/// Gets if this track could be modifed. If not is only could be deleted
		/// </summary>
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.ReadOnly(false)]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DisplayName("CanBeModified")]
		[System.ComponentModel.Description("")]
		[System.ComponentModel.Category("Misc")]
		[System.Xml.Serialization.XmlIgnore]
		public bool CanBeModified
		{
			get
			{
				return _canBeModified;
			}
			private set
			{
				if (_canBeModified != value)
				{
					TwinCAT.Measurement.ProjectBase.MeasurementCommand muCmd = new TwinCAT.Measurement.ProjectBase.MeasurementCommand(string.Format("{0}.CanBeModified <{1}->{2}>", Title, value, _canBeModified), Namespace);
					if (OnCanBeModifiedValidating(value))
					{
						muCmd.PreValue = _canBeModified;
						muCmd.SetValue = value;
						muCmd.UndoAction = delegate (object preVal)
						{
							OnBeforeCanBeModifiedChanged();
							_canBeModified = (bool)preVal;
							OnCanBeModifiedChanged();
						};
						muCmd.RedoAction = delegate (object setVal)
						{
							OnBeforeCanBeModifiedChanged();
							_canBeModified = (bool)setVal;
							OnCanBeModifiedChanged();
						};
						OnBeforeCanBeModifiedChanged();
						_canBeModified = value;
						OnCanBeModifiedChanged();
						TwinCAT.Measurement.ProjectBase.UndoRedoManager.Instance.Append(muCmd);
					}
				}
			}
		}

		/// <summary>
		/// Occurs when validating the <see cref="CanBeModified"/> value
		/// </summary>
		public event System.EventHandler<TwinCAT.Measurement.ProjectBase.ValidatingEventArgs> CanBeModifiedValidating;

		/// <summary>
		/// Validates the <see cref="CanBeModified"/> value
		/// </summary>
		protected internal virtual bool OnCanBeModifiedValidating(bool value)
		{
			TwinCAT.Measurement.ProjectBase.ValidatingEventArgs e = new TwinCAT.Measurement.ProjectBase.ValidatingEventArgs(value);
			CanBeModifiedValidating?.Invoke(this, e);
			return !((System.ComponentModel.CancelEventArgs)e).Cancel;
		}

		/// <summary>
		/// Occures when the <see cref="CanBeModified"/> value is about to change
		/// </summary>
		protected internal virtual void OnBeforeCanBeModifiedChanged()
		{
			RaisePropertyChanging("CanBeModified");
		}

		/// <summary>
		/// Occures when the <see cref="CanBeModified"/> value has changed
		/// </summary>
		public event System.EventHandler CanBeModifiedChanged;

		/// <summary>
		/// Notify that the <see cref="CanBeModified"/> value has changed
		/// </summary>
		protected internal virtual void OnCanBeModifiedChanged()
		{
			CanBeModifiedChanged?.Invoke(this, System.EventArgs.Empty);
			RaisePropertyChanged("CanBeModified", true);
			UpdateChildrenCanBeModified();
			UpdateConfigState();
		}

		/// <summary>
		/// Gets or sets the track config state
		/// </summary>
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.ReadOnly(false)]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DisplayName("ConfigState")]
		[System.ComponentModel.Description("")]
		[System.ComponentModel.Category("Misc")]
		[System.Xml.Serialization.XmlIgnore]
		public TrackConfigState ConfigState
		{
			get
			{
				return _configState;
			}
			internal set
			{
				if (_configState != value)
				{
					TwinCAT.Measurement.ProjectBase.MeasurementCommand muCmd = new TwinCAT.Measurement.ProjectBase.MeasurementCommand(string.Format("{0}.ConfigState <{1}->{2}>", Title, value, _configState), Namespace);
					if (OnConfigStateValidating(value))
					{
						muCmd.PreValue = _configState;
						muCmd.SetValue = value;
						muCmd.UndoAction = delegate (object preVal)
						{
							OnBeforeConfigStateChanged();
							_configState = (TrackConfigState)preVal;
							OnConfigStateChanged();
						};
						muCmd.RedoAction = delegate (object setVal)
						{
							OnBeforeConfigStateChanged();
							_configState = (TrackConfigState)setVal;
							OnConfigStateChanged();
						};
						OnBeforeConfigStateChanged();
						_configState = value;
						OnConfigStateChanged();
						TwinCAT.Measurement.ProjectBase.UndoRedoManager.Instance.Append(muCmd);
					}
				}
			}
		}

		/// <summary>
		/// Occures when validating the <see cref="ConfigState"/> value
		/// </summary>
		public event System.EventHandler<TwinCAT.Measurement.ProjectBase.ValidatingEventArgs> ConfigStateValidating;

		/// <summary>
		/// Validates the <see cref="ConfigState"/> value
		/// </summary>
		protected internal virtual bool OnConfigStateValidating(TrackConfigState value)
		{
			TwinCAT.Measurement.ProjectBase.ValidatingEventArgs e = new TwinCAT.Measurement.ProjectBase.ValidatingEventArgs(value);
			ConfigStateValidating?.Invoke(this, e);
			return !((System.ComponentModel.CancelEventArgs)e).Cancel;
		}

		/// <summary>
		/// Occures when the <see cref="ConfigState"/> value is about to change
		/// </summary>
		protected internal virtual void OnBeforeConfigStateChanged()
		{
			RaisePropertyChanging("ConfigState");
		}

		/// <summary>
		/// Occures when the <see cref="ConfigState"/> value has changed
		/// </summary>
		public event System.EventHandler ConfigStateChanged;

		/// <summary>
		/// Notify that the <see cref="ConfigState"/> value has changed
		/// </summary>
		protected internal virtual void OnConfigStateChanged()
		{
			ConfigStateChanged?.Invoke(this, System.EventArgs.Empty);
			RaisePropertyChanged("ConfigState", true);
		}

		/// <summary>
		/// Gets or sets if the variables, published by this track, are expandable
		/// </summary>
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.ReadOnly(false)]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DisplayName("VariablesExpandable")]
		[System.ComponentModel.Description("")]
		[System.ComponentModel.Category("Misc")]
		public bool VariablesExpandable
		{
			get
			{
				return _variablesExpandable;
			}
			protected set
			{
				if (_variablesExpandable != value)
				{
					TwinCAT.Measurement.ProjectBase.MeasurementCommand muCmd = new TwinCAT.Measurement.ProjectBase.MeasurementCommand(string.Format("{0}.VariablesExpandable <{1}->{2}>", Title, value, _variablesExpandable), Namespace);
					if (OnVariablesExpandableValidating(value))
					{
						muCmd.PreValue = _variablesExpandable;
						muCmd.SetValue = value;
						muCmd.UndoAction = delegate (object preVal)
						{
							OnBeforeVariablesExpandableChanged();
							_variablesExpandable = (bool)preVal;
							OnVariablesExpandableChanged();
						};
						muCmd.RedoAction = delegate (object setVal)
						{
							OnBeforeVariablesExpandableChanged();
							_variablesExpandable = (bool)setVal;
							OnVariablesExpandableChanged();
						};
						OnBeforeVariablesExpandableChanged();
						_variablesExpandable = value;
						OnVariablesExpandableChanged();
						TwinCAT.Measurement.ProjectBase.UndoRedoManager.Instance.Append(muCmd);
					}
				}
			}
		}

		/// <summary>
		/// Occures when validating the <see cref="VariablesExpandable"/> value
		/// </summary>
		public event System.EventHandler<TwinCAT.Measurement.ProjectBase.ValidatingEventArgs> VariablesExpandableValidating;

		/// <summary>
		/// Validates the <see cref="VariablesExpandable"/> value
		/// </summary>
		protected internal virtual bool OnVariablesExpandableValidating(bool value)
		{
			TwinCAT.Measurement.ProjectBase.ValidatingEventArgs e = new TwinCAT.Measurement.ProjectBase.ValidatingEventArgs(value);
			VariablesExpandableValidating?.Invoke(this, e);
			return !((System.ComponentModel.CancelEventArgs)e).Cancel;
		}

		/// <summary>
		/// Occures when the <see cref="VariablesExpandable"/> value is about to change
		/// </summary>
		protected internal virtual void OnBeforeVariablesExpandableChanged()
		{
			RaisePropertyChanging("VariablesExpandable");
		}

		/// <summary>
		/// Occures when the <see cref="VariablesExpandable"/> value has changed
		/// </summary>
		public event System.EventHandler VariablesExpandableChanged;

		/// <summary>
		/// Notify that the <see cref="VariablesExpandable"/> value has changed
		/// </summary>
		protected internal virtual void OnVariablesExpandableChanged()
		{
			VariablesExpandableChanged?.Invoke(this, System.EventArgs.Empty);
			RaisePropertyChanged("VariablesExpandable", true);
		}

		/// <summary>
		/// Gets the related <see cref="DataElement"/>s
		/// </summary>
		public System.Collections.ObjectModel.ReadOnlyObservableCollection<DataElement> DataElements
		{
			get
			{
				return _readOnlyDataElements;
			}
		}

		/// <summary>
		/// Gets the defined <see cref="ChartingComponent"/>s
		/// </summary>
		public System.Collections.ObjectModel.ReadOnlyObservableCollection<ChartingComponent> Graphs
		{
			get
			{
				return _readOnlyGraphs;
			}
		}

		/// <summary>
		/// Gets the marked time positions by color
		/// </summary>
		public System.Collections.ObjectModel.ReadOnlyObservableCollection<ElementMarker> ElementMarkers
		{
			get
			{
				return _readOnlyElementMarkers;
			}
		}

		/// <summary>
		/// Defines the contructor
		/// </summary>
		public BaseTrack()
			: base()
		{
			_dataElements = new System.Collections.ObjectModel.ObservableCollection<DataElement>();
			_readOnlyDataElements = new System.Collections.ObjectModel.ReadOnlyObservableCollection<DataElement>(_dataElements);
			_graphs = new System.Collections.ObjectModel.ObservableCollection<ChartingComponent>();
			_readOnlyGraphs = new System.Collections.ObjectModel.ReadOnlyObservableCollection<ChartingComponent>(_graphs);
			_elementMarkers = new System.Collections.ObjectModel.ObservableCollection<ElementMarker>();
			_readOnlyElementMarkers = new System.Collections.ObjectModel.ReadOnlyObservableCollection<ElementMarker>(_elementMarkers);
			_chartVisible = true;
			_editorVisible = true;
			_canBeModified = true;
			_updateOnVisible = false;
			IsVisibilityStateEnabled = true;
			IsPropertyVisible = true;
			IsDeleteOptionVisible = true;
		}

		/// <summary>
		/// Defines the contructor
		/// </summary>
		/// <param name="name">Name of the track</param>
		public BaseTrack(string name)
			: this()
		{
			base.Name = name;
		}

		/// <summary>
		/// Defines the copy constructor
		/// </summary>
		/// <param name="org">New containing elements</param>
		public BaseTrack(BaseTrack org)
			: base(org)
		{
		}

		/// <summary>
		/// Takes over the data type from the parent
		/// </summary>
		/// <param name="type">Data type of the parent</param>
		protected internal abstract void DataTypeFromParent(DataType type);

		/// <summary>
		/// Takes over the length from the parent
		/// </summary>
		/// <param name="length">Length of the parent</param>
		protected internal abstract void LengthFromParent(uint length);

		/// <summary>
		/// Check if the given variables are compatible with the track
		/// </summary>
		/// <param name="symbols">Variables to check</param>
		/// <returns>True if compatible</returns>
		public abstract bool Compatible(IEnumerable<Variable> symbols);

		/// <summary>
		/// Convert the contained elements to <see cref="Variable"/>s
		/// </summary>
		/// <returns>List of converted variables</returns>
		public abstract IEnumerable<Variable> ConvertToVariables();

		/// <summary>
		/// Check if this track can be in an array together with the given track
		/// </summary>
		/// <param name="compare">Track to compare</param>
		/// <param name="isStructMember">Defines if the track is a struct member</param>
		/// <returns>True if possible</returns>
		public abstract bool CanBeInArrayOf(BaseTrack compare, bool isStructMember);

		/// <summary>
		/// Parse a scope symbol to <see cref="Variable"/>
		/// </summary>
		/// <param name="symbol">Symbol to parse</param>
		/// <param name="fullName">Use full variable name</param>
		/// <returns>Instance of <see cref="Variable"/></returns>
		protected Variable ParseVariable(TwinCAT.Measurement.Scope.API.SymbolInfo symbol, bool fullName)
		{
			if (TwinCAT.Scope2.Communications.DataTypeConverter.IsImage(symbol.TypeInfo.ScopeType))
			{
				RaiseMessage(string.Format("{0} - Image types are currently not supported.", symbol.Name), TwinCAT.Measurement.ProjectBase.MessageEventArgs.MessageType.Error);
				return null;
			}
			if (symbol.SubSymbols.Count == 0)
			{
				DataType type = TypeManager.Instance.GetDataType(symbol);
				if ((object)type == null)
				{
					RaiseMessage(string.Format("Unable to resolve data type ({0}) of symbol {1}.", symbol.TypeInfo?.BaseType, symbol.Name), TwinCAT.Measurement.ProjectBase.MessageEventArgs.MessageType.Error);
					return null;
				}
				return new Variable(fullName ? symbol.Name : symbol.ShortName(), type, symbol.TypeInfo.StringLength);
			}
			DataType type2 = TypeManager.Instance.GetDataType(symbol);
			return new ContainerVariable(fullName ? symbol.Name : symbol.ShortName(), type2, symbol.TypeInfo.Name, symbol.TypeInfo.StringLength, symbol.TypeInfo.Category == TwinCAT.TargetBrowser.Definition.DataTypeCategory.Struct);
		}

		/// <summary>
		/// Parse a scope symbol including the information of array as <see cref="ArrayVariable"/>
		/// </summary>
		/// <param name="symbol">Symbol to parde</param>
		/// <param name="fullName">Use full variable name</param>
		/// <returns>Instance of <see cref="Variable"/></returns>
		protected Variable ParseArrayVariable(TwinCAT.Measurement.Scope.API.SymbolInfo symbol, bool fullName)
		{
			if (symbol.TypeInfo.ArrayLength > 0)
			{
				if (TwinCAT.Scope2.Communications.DataTypeConverter.IsImage(symbol.TypeInfo.ScopeType))
				{
					RaiseMessage(string.Format("{0} - Image types are currently not supported.", symbol.Name), TwinCAT.Measurement.ProjectBase.MessageEventArgs.MessageType.Error);
					return null;
				}
				return new ArrayVariable(fullName ? symbol.Name : symbol.ShortName(), symbol, symbol.TypeInfo.StringLength);
			}
			return ParseVariable(symbol, fullName);
		}

		/// <summary>
		/// Check if the exporting is possible
		/// </summary>
		/// <param name="errorMessage">Container for error report, when the export is not possible</param>
		/// <param name="parentName">Name of parent</param>
		/// <returns>True if export is possible</returns>
		protected internal virtual bool CheckExportPossible(ref string errorMessage, string parentName)
		{
			bool result = true;
			string usedName = parentName;
			if (usedName != "")
			{
				usedName += ".";
			}
			usedName += Name;
			foreach (BaseTrack item in SubTracks)
			{
				if (!item.CheckExportPossible(ref errorMessage, usedName))
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Updates the config state the represents the how the track must be configured
		/// </summary>
		protected virtual void UpdateConfigState()
		{
			if (IsArrayElement || !CanBeModified)
			{
				ConfigState = TrackConfigState.RestrictedFromParent;
			}
			else
			{
				ConfigState = TrackConfigState.Valid;
			}
		}

		/// <summary>
		/// Trigger when chart data has be updated
		/// </summary>
		protected internal void UpdateChartData()
		{
			if (ChartVisible)
			{
				if (!_deleting)
				{
					RaiseRefreshChartData();
				}
			}
			else
			{
				_updateOnVisible = true;
			}
		}

		/// <summary>
		/// Raise the <see cref="RefreshChartData"/> event
		/// </summary>
		protected void RaiseRefreshChartData()
		{
			RefreshChartData?.Invoke(this, System.EventArgs.Empty);
		}

		/// <summary>
		/// Raise the <see cref="ReplaceInParent"/> event
		/// </summary>
		/// <param name="e">Event arguments</param>
		protected void RaiseReplaceInParent(ReplaceTrackEventArgs e)
		{
			ReplaceInParent?.Invoke(this, e);
		}

		/// <summary>
		/// Update the editor visibility with all subtracks
		/// </summary>
		protected virtual void UpdateEditorVisible()
		{
			foreach (BaseTrack item in SubTracks)
			{
				item.EditorVisible = EditorVisible;
			}
		}

		/// <summary>
		/// Update the hidden value with all subtracks
		/// </summary>
		protected virtual void UpdateHidden()
		{
			foreach (BaseTrack item in SubTracks)
			{
				item.Hidden = Hidden;
			}
		}

		/// <summary>
		/// Update the modify permission of all subtracks
		/// </summary>
		protected virtual void UpdateChildrenCanBeModified()
		{
			foreach (BaseTrack item in SubTracks)
			{
				item.CanBeModified = CanBeModified && !IsArrayElement;
			}
		}

		/// <summary>
		/// Set the data element positions
		/// </summary>
		private void SetElementPositions()
		{
			if (!_deleting)
			{
				DataElement lastElement = null;
				foreach (DataElement item in DataElements)
				{
					if (lastElement == null)
					{
						item.TrackStartPosition = 0L;
					}
					else
					{
						item.TrackStartPosition = lastElement.TrackStartPosition + lastElement.SampleCount;
					}
					lastElement = item;
				}
			}
		}

		/// <summary>
		/// Set the overall <see cref="SampleCount"/>
		/// </summary>
		private void SetSampleCount()
		{
			if (_dataElements.Count > 0)
			{
				DataElement last = _dataElements.Aggregate((DataElement x, DataElement y) => (!(x.TrackStartPosition > y.TrackStartPosition)) ? y : x);
				SampleCount = last.TrackStartPosition + last.SampleCount;
				return;
			}
			SampleCount = 0L;
		}

		/// <summary>
		/// Update the element markers
		/// </summary>
		protected virtual void UpdateElementMarker()
		{
			List<ElementMarker> newMarkers = new List<ElementMarker>();
			if (ChartVisible)
			{
				for (int i = 0; i < DataElements.Count - 1; i++)
				{
					if (DataElements[i].Target != null)
					{
						newMarkers.Add(new ElementMarker(DataElements[i].TrackStartPosition + DataElements[i].SampleCount, DataElements[i].Target.SourceColor));
					}
				}
			}
			// Old and new markers are matched by position alone. A marker whose position is
			// unchanged stays in the collection as it is. Only positions that vanished are removed
			// and only new positions are added, which keeps change notifications to the
			// difference.
			ElementMarker[] array = ElementMarkers.ToArray();
			foreach (ElementMarker old in array)
			{
				if (!newMarkers.Any((ElementMarker x) => x.Position == old.Position))
				{
					_elementMarkers.Remove(old);
				}
			}
			foreach (ElementMarker element in newMarkers)
			{
				if (!_elementMarkers.Any((ElementMarker x) => x.Position == element.Position))
				{
					_elementMarkers.Add(element);
				}
			}
		}

		/// <summary>
		/// Check if the <see cref="Variable"/> list is combinable
		/// </summary>
		/// <param name="find">Variable list to compare</param>
		protected internal void SymbolsCombinable(ref List<Variable> find)
		{
			// With an empty list the method returns at once, so sub tracks are not visited either.
			if (find.Count <= 0)
			{
				return;
			}
			foreach (DataElement element in DataElements)
			{
				bool found = true;
				List<Variable> foundVars = new List<Variable>();
				foreach (Variable toCheckVar in element.Variables)
				{
					bool foundVar = false;
					foreach (Variable variable in find)
					{
						if (toCheckVar.EqualFull(variable))
						{
							foundVars.Add(variable);
							foundVar = true;
							break;
						}
					}
					if (!foundVar)
					{
						found = false;
						break;
					}
				}
				if (!found)
				{
					continue;
				}
				foreach (Variable foundVar2 in foundVars)
				{
					find.Remove(foundVar2);
				}
				break;
			}
			foreach (BaseTrack subTrack in SubTracks)
			{
				subTrack.SymbolsCombinable(ref find);
			}
		}

		/// <summary>
		/// Combine the given symbols to a <see cref="DataElement"/>
		/// </summary>
		/// <param name="variables">List of variables</param>
		/// <param name="target">The target config</param>
		/// <param name="cycleTime">Cycle time for data element</param>
		protected internal void CombineSymbols(ref List<Variable> variables, TwinCAT.Scope2.Communications.TargetDefinitions.TargetDefinition_InputSource target, long cycleTime)
		{
			if (variables.Count <= 0)
			{
				return;
			}
			foreach (DataElement item in DataElements)
			{
				bool found = true;
				List<Variable> toUse = new List<Variable>();
				foreach (Variable toCheckVar in item.Variables)
				{
					bool foundVar = false;
					foreach (Variable variable in variables)
					{
						if (toCheckVar.EqualFull(variable))
						{
							toUse.Add((variable as TwinCAT.Measurement.ProjectBase.MeasurementMemberBase).Clone() as Variable);
							foundVar = true;
							break;
						}
					}
					if (!foundVar)
					{
						found = false;
						break;
					}
				}
				if (found && toUse.Count > 0)
				{
					FindSourceEventArgs e = new FindSourceEventArgs(target);
					RaiseFindSource(e);
					if (e.SourceFound)
					{
						DataElement toInsert = new DataElement(toUse, e.Source, e.StartTime, e.EndTime, cycleTime);
						// The appended element changes DataElements while it is being enumerated,
						// so the break that follows is required. The search also stops there when
						// no source is found.
						AddDataElement(toInsert);
					}
					break;
				}
			}
			// Unlike SymbolsCombinable, nothing is removed from 'variables', so sub tracks see the
			// full list.
			foreach (BaseTrack subTrack in SubTracks)
			{
				subTrack.CombineSymbols(ref variables, target, cycleTime);
			}
		}

		/// <summary>
		/// Check if given <see cref="DataElement"/> is compatible with the track
		/// </summary>
		/// <param name="element">Element to check</param>
		/// <returns>True if compatible</returns>
		public virtual bool Compatible(DataElement element)
		{
			return Compatible(element.Variables);
		}

		/// <summary>
		/// Inserts a <see cref="DataElement"/> based on the given symbols to specific position
		/// </summary>
		/// <param name="symbols">Symbols the created <see cref="DataElement"/> has</param>
		/// <param name="merge">When the position aleady has a <see cref="DataElement"/>, the symbols should be merged with the existing <see cref="DataElement"/></param>
		/// <param name="index">Position as index to insert</param>
		public abstract void InsertDataElement(TwinCAT.Measurement.Scope.API.SymbolInfoCollection symbols, bool merge, int index);

		/// <summary>
		/// Insert a <see cref="DataElement"/> based on the given symbols after given <see cref="DataElement"/>
		/// </summary>
		/// <param name="symbols">Symbols the created <see cref="DataElement"/> has</param>
		/// <param name="merge">When the position aleady has a <see cref="DataElement"/>, the symbols should be merged with the existing <see cref="DataElement"/></param>
		/// <param name="previous">Define after which the new <see cref="DataElement"/> should be inserted</param>
		public void InsertDataElement(TwinCAT.Measurement.Scope.API.SymbolInfoCollection symbols, bool merge, DataElement previous)
		{
			// Falls back to index 0, the front, when previous is null or not in this track.
			int inserPos = 0;
			if (previous != null && DataElements.Contains(previous))
			{
				inserPos = DataElements.IndexOf(previous) + 1;
			}
			InsertDataElement(symbols, merge, inserPos);
		}

		/// <summary>
		/// Adds a <see cref="DataElement"/> based on the given symbols at the end
		/// </summary>
		/// <param name="symbols">Symbols the created <see cref="DataElement"/> has</param>
		/// <param name="merge">When the position aleady has a <see cref="DataElement"/>, the symbols should be merged with the existing <see cref="DataElement"/></param>
		public virtual void AddDataElement(TwinCAT.Measurement.Scope.API.SymbolInfoCollection symbols, bool merge)
		{
			InsertDataElement(symbols, merge, DataElements.Count);
		}

		/// <summary>
		/// Insert a <see cref="DataElement"/> after given <see cref="DataElement"/>
		/// </summary>
		/// <param name="element">DataElement to insert</param>
		/// <param name="previous">Define after which the new <see cref="DataElement"/> should be inserted</param>
		public void InsertDataElement(DataElement element, DataElement previous)
		{
			int inserPos = 0;
			if (previous != null && DataElements.Contains(previous))
			{
				inserPos = DataElements.IndexOf(previous) + 1;
			}
			InsertDataElement(element, inserPos);
		}

		/// <summary>
		/// Insert a <see cref="DataElement"/> to specific position
		/// </summary>
		/// <param name="element">DataElement to insert</param>
		/// <param name="index">Position as index to insert</param>
		public void InsertDataElement(DataElement element, int index)
		{
			// The compatibility check is skipped while reading XML or cloning, so loaded or copied
			// elements are always taken over. An incompatible element is ignored without a
			// message.
			if (onReadXML || isCloning || Compatible(element))
			{
				// These five subscriptions must match the five removals in RemoveDataElement.
				// Otherwise a removed element would keep calling back into this track.
				element.SampleCountChanged += new System.EventHandler(DataElement_SampleCountChanged);
				element.TrackStartPositionChanged += new System.EventHandler(DataElement_TrackStartPositionChanged);
				element.TargetChanged += new System.EventHandler(DataElement_TargetChanged);
				element.RemoveFromParent += new System.EventHandler(DataElement_RemoveFromParent);
				element.UpdateConnectedTrack += new System.EventHandler(Element_UpdateConnectedTrack);
				_dataElements.Insert(index, element);
				// The subclass hook runs before positions, count and markers are recomputed, so it
				// sees the element in the list but with its old start position.
				_addDataElement(element);
				SetElementPositions();
				SetSampleCount();
				UpdateElementMarker();
				RaiseDataChanged();
				UpdateChartData();
			}
		}

		/// <summary>
		/// Adds a <see cref="DataElement"/> at the end
		/// </summary>
		/// <param name="element">DataElement to add</param>
		public void AddDataElement(DataElement element)
		{
			InsertDataElement(element, DataElements.Count);
		}

		/// <summary>
		/// Executes additional operation when a <see cref="DataElement"/> was successfuly added
		/// </summary>
		/// <param name="element">DataElement to add</param>
		protected virtual void _addDataElement(DataElement element)
		{
		}

		/// <summary>
		/// Removes a given <see cref="DataElement"/>
		/// </summary>
		/// <param name="element">DataElement to remove</param>
		public void RemoveDataElement(DataElement element)
		{
			if (_dataElements.Contains(element))
			{
				element.SampleCountChanged -= new System.EventHandler(DataElement_SampleCountChanged);
				element.TrackStartPositionChanged -= new System.EventHandler(DataElement_TrackStartPositionChanged);
				element.TargetChanged -= new System.EventHandler(DataElement_TargetChanged);
				element.RemoveFromParent -= new System.EventHandler(DataElement_RemoveFromParent);
				element.UpdateConnectedTrack -= new System.EventHandler(Element_UpdateConnectedTrack);
				_dataElements.Remove(element);
				_removeDataElement(element);
				SetElementPositions();
				SetSampleCount();
				UpdateElementMarker();
				RaiseDataChanged();
				UpdateChartData();
			}
		}

		/// <summary>
		/// Executes additional operation when a <see cref="DataElement"/> was successfuly removed
		/// </summary>
		/// <param name="element">DataElement to remove</param>
		protected virtual void _removeDataElement(DataElement element)
		{
		}

		/// <summary>
		/// Moves a <see cref="DataElement"/> to a specific position
		/// </summary>
		/// <param name="element">DataElement to move</param>
		/// <param name="indexPosition">Index to move to</param>
		public void MoveDataElement(DataElement element, int indexPosition)
		{
			// The same-index check runs on the unclamped index. Negative values are clamped to 0
			// and values at or past the end to the last index.
			if (_dataElements.Contains(element) && _dataElements.IndexOf(element) != indexPosition)
			{
				if (indexPosition < 0)
				{
					indexPosition = 0;
				}
				if (indexPosition >= DataElements.Count)
				{
					indexPosition = DataElements.Count - 1;
				}
				_dataElements.Move(_dataElements.IndexOf(element), indexPosition);
				SetElementPositions();
				RaiseDataChanged();
				UpdateChartData();
			}
		}

		/// <summary>
		/// Moves a <see cref="DataElement"/> after a second one
		/// </summary>
		/// <param name="move"><see cref="DataElement"/> to move</param>
		/// <param name="parent">Destination <see cref="DataElement"/></param>
		public void MoveDataElement(DataElement move, DataElement parent)
		{
			// Moves 'move' to the slot after 'parent', or to the front when parent is null or not
			// contained. When 'move' sits before 'parent', removing it shifts 'parent' left by
			// one, so the target index is lowered. Example: moving A after B in [A,B,C] gives
			// newPos 2-1=1, resulting in [B,A,C].
			if (_dataElements.Contains(move))
			{
				int newPos = 0;
				if (parent != null && DataElements.Contains(parent))
				{
					newPos = DataElements.IndexOf(parent) + 1;
					if (DataElements.IndexOf(move) < newPos)
					{
						newPos--;
					}
				}
				MoveDataElement(move, newPos);
			}
		}

		/// <summary>
		/// Update all <see cref="DataElement"/>s targets by find and active changes
		/// </summary>
		public void UpdateTargets()
		{
			// Elements are grouped by Target, so FindSource is raised once per distinct source
			// rather than once per element. Elements without a target or target info are left as
			// they are.
			foreach (IGrouping<Source, DataElement> element in from x in DataElements
																group x by x.Target)
			{
				if (element.Key != null && element.Key.TargetInfo != null)
				{
					FindSourceEventArgs e = new FindSourceEventArgs(element.Key.TargetInfo);
					RaiseFindSource(e);
					if (e.SourceFound)
					{
						foreach (DataElement item in element)
						{
							// Target is assigned only when the found source differs, which avoids
							// a needless TargetChanged and marker rebuild.
							if (item.Target != e.Source)
							{
								item.Target = e.Source;
							}
						}
					}
				}
			}
			foreach (BaseTrack subTrack in SubTracks)
			{
				subTrack.UpdateTargets();
			}
		}

		/// <summary>
		/// Update a <see cref="DataElement"/> target by find and active changes
		/// </summary>
		/// <param name="element">DataElement to update</param>
		public void UpdateTarget(DataElement element)
		{
			if (element?.Target?.TargetInfo != null)
			{
				FindSourceEventArgs e = new FindSourceEventArgs(element.Target.TargetInfo);
				RaiseFindSource(e);
				if (e.SourceFound && element.Target != e.Source)
				{
					element.Target = e.Source;
				}
			}
		}

		/// <summary>
		/// Add a <see cref="ChartingComponent"/>
		/// </summary>
		/// <param name="graph">Graph to add</param>
		public virtual void AddGraph(ChartingComponent graph)
		{
			// A graph already in the list is not added again, so its RequestRefresh handler is
			// never subscribed twice.
			if (!_graphs.Contains(graph))
			{
				graph.RequestRefresh += new System.EventHandler(Graph_RefreshChartData);
				_graphs.Add(graph);
			}
		}

		/// <summary>
		/// Remove a <see cref="ChartingComponent"/>
		/// </summary>
		/// <param name="graph">Graph to remove</param>
		public virtual void RemoveGraph(ChartingComponent graph)
		{
			if (_graphs.Contains(graph))
			{
				graph.RequestRefresh -= new System.EventHandler(Graph_RefreshChartData);
				_graphs.Remove(graph);
			}
		}

		/// <summary>
		/// Update all <see cref="ChartingComponent"/>s
		/// </summary>
		protected internal virtual void UpdateGraphs()
		{
			// Iterates over a snapshot because RemoveGraph changes _graphs during the loop.
			ChartingComponent[] array = _graphs.ToArray();
			foreach (ChartingComponent graph in array)
			{
				if (graph.Disposed)
				{
					RemoveGraph(graph);
				}
			}
			foreach (BaseTrack subTrack in SubTracks)
			{
				subTrack.UpdateGraphs();
			}
		}

		/// <summary>
		/// Set the graph colors from given color list
		/// </summary>
		/// <param name="colors"><see cref="TwinCAT.Measurement.ControlBaseModels.ColorList"/></param>
		public virtual void SetGraphColors(TwinCAT.Measurement.Scope.API.Model.ColorList colors)
		{
		}

		/// <summary>
		/// Call to delete the track with all containing elements
		/// </summary>
		public void Delete()
		{
			if (CanBeModified)
			{
				RemoveFromParent?.Invoke(this, System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// Splits all <see cref="DataElement"/>s to their basic <see cref="DataElement"/>s
		/// </summary>
		public virtual void TearApart()
		{
		}

		/// <summary>
		/// Searches all linked structures
		/// </summary>
		/// <param name="structures">Existing found structures</param>
		public virtual void DistinctStructNames(ref Dictionary<string, IEnumerable<Variable>> structures)
		{
			foreach (BaseTrack subTrack in SubTracks)
			{
				subTrack.DistinctStructNames(ref structures);
			}
		}

		/// <summary>
		/// Convert the contained elements to an <see cref="ContainerVariable"/>
		/// </summary>
		/// <param name="parent">Parent to add converted elements</param>
		public virtual void ConvertToVariables(ContainerVariable parent)
		{
			foreach (Variable item in ConvertToVariables())
			{
				parent.AddVariable(item);
			}
		}

		/// <summary>
		/// Flushs data points
		/// </summary>
		public virtual void Flush()
		{
			if (RedirectGraphValues != null)
			{
				RedirectValueEventArgs e = new RedirectValueEventArgs(RedirectValueEventArgs.EventType.Flush);
				RedirectGraphValues?.Invoke(this, e);
				return;
			}
			foreach (ChartingComponent graph in Graphs)
			{
				graph.FlushSamples();
			}
		}

		/// <summary>
		/// Clears data points
		/// </summary>
		public virtual void Clear()
		{
			if (RedirectGraphValues != null)
			{
				RedirectValueEventArgs e = new RedirectValueEventArgs(RedirectValueEventArgs.EventType.Clear);
				RedirectGraphValues?.Invoke(this, e);
			}
			foreach (ChartingComponent graph in Graphs)
			{
				graph.ClearSamples();
			}
		}

		/// <summary>
		/// Caches the given data values to the internal cache
		/// </summary>
		/// <param name="variable">Name of variable</param>
		/// <param name="time">Timestamp of measurment</param>
		/// <param name="value">Measurement value</param>
		public virtual void CacheGraphValue(string variable, long time, object value)
		{
			if (RedirectGraphValues != null)
			{
				RedirectValueEventArgs e = new RedirectValueEventArgs(variable, time, value);
				RedirectGraphValues?.Invoke(this, e);
				return;
			}
			foreach (ChartingComponent graph in Graphs)
			{
				graph.CacheSample(time, value);
			}
		}

		/// <summary>
		/// Check if the track has data (<see cref="DataElement"/>s) in a specific time range
		/// </summary>
		/// <param name="start">Time range start in samples</param>
		/// <param name="end">Time range end in samples</param>
		/// <returns>True if contains data for given time range</returns>
		public virtual bool ContainsDataAt(long start, long end)
		{
			if (DataElements.Count > 0)
			{
				foreach (DataElement item in DataElements)
				{
					if ((item.TrackStartPosition <= start && item.TrackStartPosition + item.SampleCount >= end) || (item.TrackStartPosition >= start && item.TrackStartPosition <= end) || (item.TrackStartPosition + item.SampleCount >= start && item.TrackStartPosition + item.SampleCount <= end))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Check if this track contains the given member
		/// </summary>
		/// <param name="member">Member to check</param>
		/// <param name="recursive">Check recursive also sub tracks and sub elements</param>
		/// <returns>True if contained</returns>
		public override bool Contains(TwinCAT.Measurement.ProjectBase.MeasurementMemberBase member, bool recursive = false)
		{
			bool result = member == this;
			if (!result)
			{
				result = DataElements.Contains(member);
			}
			if (!result && recursive && DataElements.Count() > 0)
			{
				result = DataElements.Any((DataElement sub) => sub.Contains(member, recursive));
			}
			if (!result)
			{
				return base.Contains(member, recursive);
			}
			return result;
		}

		/// <summary>
		/// Add a <see cref="BaseTrack"/>
		/// </summary>
		/// <param name="track">New track</param>
		public override void AddTrack(BaseTrack track)
		{
			// The permission is set before the track is handed to the base class, so it already
			// holds when the track is added.
			track.CanBeModified = CanBeModified && !IsArrayElement;
			base.AddTrack(track);
		}

		/// <summary>
		/// Add a <see cref="TwinCAT.Measurement.ProjectBase.MeasurementMemberBase"/>
		/// </summary>
		/// <param name="add">Member to add</param>
		public override void AddMember(TwinCAT.Measurement.ProjectBase.MeasurementMemberBase add)
		{
			if (add is DataElement toAdd)
			{
				AddDataElement(toAdd);
			}
			else
			{
				base.AddMember(add);
			}
		}

		/// <summary>
		/// Occures when <see cref="MeasurementMemberBase.Name"/> value has changed
		/// </summary>
		protected override void OnNameChanged()
		{
			base.OnNameChanged();
			RaiseStructureChanged();
		}

		/// <summary>
		/// Returns all sub members
		/// </summary>
		/// <returns>List of sub members</returns>
		protected override System.Collections.Generic.IEnumerable<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase> GetAdditionalSubMember()
		{
			List<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase> result = new List<TwinCAT.Measurement.ProjectBase.MeasurementMemberBase>(base.GetAdditionalSubMember());
			result.AddRange(DataElements);
			return result;
		}

		/// <summary>
		/// Get the tracks recursive
		/// </summary>
		/// <param name="tracks">List of tracks</param>
		protected override void GetSubTrackRecursive(ref List<BaseTrack> tracks)
		{
			tracks.Add(this);
			base.GetSubTrackRecursive(ref tracks);
		}

		/// <summary>
		/// Get the marked tracks
		/// </summary>
		/// <param name="tracks">List of tracks</param>
		/// <param name="marker">Defines the time range marker</param>
		protected override void GetMarkerValueTracks(ref List<BaseTrack> tracks, TrackMarker marker)
		{
			// Only tracks with a visible chart are added, but sub tracks are still visited through
			// the base class.
			if (ChartVisible)
			{
				tracks.Add(this);
			}
			base.GetMarkerValueTracks(ref tracks, marker);
		}

		/// <summary>
		/// Deletes all <see cref="DataElement"/> in a given time range
		/// </summary>
		/// <param name="from">Start time range</param>
		/// <param name="to">End time range</param>
		/// <param name="onlyVisible">Execute the delete only for visible parts</param>
		public override void Delete(long from, long to, bool onlyVisible)
		{
			// Does nothing unless the Track_Editor feature validates.
			if (TwinCAT.Measurement.Scope.API.Model.ScopeProjectBase.TryValidateFeature(TwinCAT.Measurement.Scope.API.Features.DataTrackEditor))
			{
				// Marks a delete in progress. While it is set, SetElementPositions keeps the old
				// positions and UpdateChartData raises nothing, so every overlap test below uses
				// the positions the elements had when the delete began.
				_deleting = true;
				if (!onlyVisible || ChartVisible)
				{
					// Iterates over a snapshot because RemoveDataElement and InsertDataElement
					// change _dataElements inside the loop. A clone inserted here is not visited
					// again.
					DataElement[] array = DataElements.ToList().ToArray();
					foreach (DataElement element in array)
					{
						// The element lies wholly outside the range: it ends at or before 'from',
						// or starts at or after 'to'. Example: start 100, count 200 ends at 300,
						// so the range 300..400 leaves it untouched.
						if (element.TrackStartPosition + element.SampleCount <= from || element.TrackStartPosition >= to)
						{
							continue;
						}
						// The element lies wholly inside the range and is removed. Example: start
						// 100, count 50 within 80..200.
						if (element.TrackStartPosition >= from && element.TrackStartPosition + element.SampleCount <= to)
						{
							RemoveDataElement(element);
							continue;
						}
						// The range lies strictly inside the element, so the element is split. The
						// clone is given the negative start shift (start - to) and the original
						// the negative end shift (from - start - count). Example: start 100, count
						// 200, range 150..200 gives the clone -100 and the original -150.
						if (from > element.TrackStartPosition && to < element.TrackStartPosition + element.SampleCount)
						{
							DataElement cloned = new DataElement(TrackEditorHelper.CloneVariables(element.Variables), element.Target, element.TargetStartTime, element.TargetEndTime, element.CycleTime);
							cloned.TargetEndTime = element.TargetEndTime;
							cloned.TargetStartTime = element.TargetStartTime;
							cloned.ChangeTargetStartTime(element.TrackStartPosition - to);
							element.ChangeTargetEndTime(from - element.TrackStartPosition - element.SampleCount);
							// The clone goes directly after the original, so the remaining tail
							// keeps its place in the order.
							InsertDataElement(cloned, element);
							continue;
						}
						// The range covers the element's tail. The end is shifted by the negative
						// amount (from - end). Example: start 100, count 200, range 250..400 gives
						// -50.
						if (element.TrackStartPosition + element.SampleCount > from && to >= element.TrackStartPosition + element.SampleCount)
						{
							element.ChangeTargetEndTime(from - (element.TrackStartPosition + element.SampleCount));
							continue;
						}
						// The range covers the element's head. The start is shifted by (start -
						// to). Example: start 100, count 200, range 50..150 gives -50.
						if (element.TrackStartPosition < to && element.TrackStartPosition + element.SampleCount > to)
						{
							element.ChangeTargetStartTime(element.TrackStartPosition - to);
						}
					}
				}
				// base.Delete is called even when this track's own elements were skipped because
				// onlyVisible is set and the chart is hidden.
				base.Delete(from, to, onlyVisible);
				_deleting = false;
				// Positions are recomputed and the chart refreshed only after _deleting is
				// cleared, because both are suppressed while it is set.
				SetElementPositions();
				UpdateChartData();
			}
		}

		/// <summary>
		/// Set all values form the copied object
		/// </summary>
		/// <param name="org"></param>
		protected override void _SetCopy(TwinCAT.Measurement.ProjectBase.MeasurementMemberBase org)
		{
			// ChartVisible and EditorVisible go through their setters, so they raise notifications
			// and record undo commands.
			base._SetCopy(org);
			if (org is BaseTrack source)
			{
				ChartVisible = source.ChartVisible;
				EditorVisible = source.EditorVisible;
				base.Name = source.Name;
				CanBeModified = CanBeModified;
				// Elements are cloned in start-position order. Appending them one by one rebuilds
				// positions in the same order as the source.
				foreach (DataElement element in from x in source.DataElements
												orderby x.TrackStartPosition
												select x)
				{
					AddDataElement((element as TwinCAT.Measurement.ProjectBase.MeasurementMemberBase).Clone() as DataElement);
				}
			}
		}

		private void DataElement_SampleCountChanged(object sender, System.EventArgs e)
		{
			// Positions must be recomputed before the count, because SetSampleCount reads the
			// start positions.
			SetElementPositions();
			SetSampleCount();
			UpdateElementMarker();
			UpdateChartData();
		}

		private void DataElement_TrackStartPositionChanged(object sender, System.EventArgs e)
		{
			// Only the count and markers follow a start-position change. Positions themselves are
			// set by SetElementPositions.
			SetSampleCount();
			UpdateElementMarker();
		}

		private void DataElement_TargetChanged(object sender, System.EventArgs e)
		{
			UpdateElementMarker();
		}

		private void DataElement_RemoveFromParent(object sender, System.EventArgs e)
		{
			if (sender is DataElement element)
			{
				// Removal runs through RemoveDataElement, so the handlers are unsubscribed and
				// positions, count and markers are recomputed.
				RemoveDataElement(element);
			}
		}

		private void Graph_RefreshChartData(object sender, System.EventArgs e)
		{
			UpdateChartData();
		}

		private void Element_UpdateConnectedTrack(object sender, System.EventArgs e)
		{
			RaiseUpdateTracks();
		}

		/// <summary>
		/// Collects distinct timelines across the track tree. This track's live DataElements view
		/// is added unless each of its elements already shares a timeline with some element of one
		/// existing entry. Tracks without elements add nothing, but their sub tracks are still
		/// visited.
		/// </summary>
		internal virtual void FindTimeLines(ref List<IEnumerable<DataElement>> timeLines, ref List<TimeTrack> timeTracks)
		{
			if (DataElements.Any() && !ContainsTimeElementsInCache(timeLines))
			{
				// Before adding, any existing entry whose elements all share a timeline with this
				// track's elements is dropped, so the entry that covers more takes its place.
				RemoveStartingTimeline(ref timeLines);
				timeLines.Add(DataElements);
			}
			foreach (BaseTrack subTrack in SubTracks)
			{
				subTrack.FindTimeLines(ref timeLines, ref timeTracks);
			}
		}

		private bool ContainsTimeElementsInCache(List<IEnumerable<DataElement>> timeLines)
		{
			foreach (IEnumerable<DataElement> timeLine in timeLines)
			{
				if (ContainsTimeElementsInCache(timeLine))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when every element of this track has a same-timeline partner in the single given
		/// entry. The parameter holds one timeline despite its plural name.
		/// </summary>
		private bool ContainsTimeElementsInCache(IEnumerable<DataElement> timeLines)
		{
			foreach (DataElement DataElement in DataElements)
			{
				if (!timeLines.Any((DataElement x) => x.SameTimeLine(DataElement)))
				{
					return false;
				}
			}
			return true;
		}

		private void RemoveStartingTimeline(ref List<IEnumerable<DataElement>> timeLines)
		{
			List<IEnumerable<DataElement>> toRemove = new List<IEnumerable<DataElement>>();
			foreach (IEnumerable<DataElement> timeLine in timeLines)
			{
				if (timeLine.All((DataElement x) => DataElements.Any((DataElement y) => y.SameTimeLine(x))))
				{
					toRemove.Add(timeLine);
				}
			}
			foreach (IEnumerable<DataElement> item in toRemove)
			{
				timeLines.Remove(item);
			}
		}

		#region Dispose

		private bool disposedValue;

		/// <summary>
		/// Dispose the objects and his memory
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				disposedValue = true;
			}
		}

		/// <summary>
		/// Dispose the objects and his memory
		/// </summary>
		public void Dispose()
		{
			Dispose(disposing: true);
			System.GC.SuppressFinalize(this);
		}

		#endregion Dispose
	}
}
