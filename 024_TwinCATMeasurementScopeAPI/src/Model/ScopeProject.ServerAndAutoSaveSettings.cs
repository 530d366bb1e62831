/*
 * Holds undoable project settings for recording stop behaviour, auto-restart, the headless main
 * server, multi-server target connections, server versions and autosave, plus helpers that write
 * parameters to or reset modules of the analytics engine through ScopeClient. Most setters follow
 * one flow: skip equal values, build a MeasurementCommand, run a validating hook (often
 * TryDisconnect, then a cancelable event), store pre/set values with undo and redo delegates,
 * apply the change between changing and changed notifications, and only then append the command to
 * UndoRedoManager. HeadlessServerConnectionId and HeadlessServer skip validation, undo and
 * PropertyChanged. AutoSaveMode drives UseAutoSave, and AutoSaveExportConfiguration is parsed
 * lazily from its XML string and written back to it on every change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using TwinCAT.Ads;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Converter;
using TwinCAT.Measurement.Scope.API.Export;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Model
{
	public partial class ScopeProject : ScopeProjectBase, IScopeMemberInternal
	{
		/// <summary>
		/// Raises StartModeChanged and then PropertyChanged with false as the second argument. The
		/// record and autosave settings in this file pass true instead.
		/// </summary>
		protected internal virtual void OnStartModeChanged()
		{
			StartModeChanged?.Invoke(this, EventArgs.Empty);
			base.RaisePropertyChanged(nameof(StartMode), false);
		}

		/// <summary>
		/// RefreshProperties.All makes a property grid re-read every property after an edit.
		/// StopModeConverter controls how the value is shown and parsed there.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(StopModeConverter))]
		[ResourceCategory("Record")]
		[ResourceDisplayName("ScopeProject.Ringbuffer")]
		[ResourceDescription("ScopeProject.Ringbuffer")]
		[Browsable(true), ReadOnly(false)]
		public TwinCAT.Scope2.Communications.StopMode StopMode
		{
			get { return _stopMode; }
			set {
				// Assigning the current value returns at once, so no disconnect attempt,
				// validation event or undo entry happens for a no-op.
				if (_stopMode != value)
				{
					// The description puts the new value first and the old one second. For
					// example, with Title "Scope" and a change from A to B, it reads
					// "Scope.StopMode <B->A>". The command is built before validation and is
					// simply dropped if validation fails.
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.StopMode <{1}->{2}>", Title, value, _stopMode), Namespace);
					if (OnStopModeValidating(value))
					{
						cmd.PreValue = _stopMode;
						cmd.SetValue = value;
						// Undo and redo replay the same changing/assign/changed sequence as a
						// direct set, but they skip validation and do not append a new command.
						cmd.UndoAction = delegate(object preVal)
						{
							this.OnBeforeStopModeChanged();
							_stopMode = (TwinCAT.Scope2.Communications.StopMode)preVal;
	
							OnStopModeChanged();
						};
						cmd.RedoAction = delegate(object setVal)
						{
							this.OnBeforeStopModeChanged();
							_stopMode = (TwinCAT.Scope2.Communications.StopMode)setVal;

							OnStopModeChanged();
						};

						// The changing notification precedes the assignment and the changed
						// notification follows it. Append runs last, so an exception thrown by a
						// changed handler leaves the new value set with no undo entry.
						OnBeforeStopModeChanged(); 
						_stopMode = value;

						OnStopModeChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		/// <summary>
		/// A false result from TryDisconnect rejects the change before StopModeValidating fires.
		/// Otherwise any handler that sets Cancel rejects it, and the setter then leaves the field
		/// untouched.
		/// </summary>
		protected internal virtual bool OnStopModeValidating(TwinCAT.Scope2.Communications.StopMode value)
		{
            if (!TryDisconnect())
            {
                return false;
            }

			var v = new ValidatingEventArgs(value);
			StopModeValidating?.Invoke(this, v);
			return !v.Cancel;
		}
		
		public event EventHandler<ValidatingEventArgs> StopModeValidating;
		protected internal virtual void OnBeforeStopModeChanged()
		{
			RaisePropertyChanging(nameof(StopMode));
        }
		
		public event EventHandler StopModeChanged;
		protected internal virtual void OnStopModeChanged()
		{
			StopModeChanged?.Invoke(this, EventArgs.Empty);
			base.RaisePropertyChanged(nameof(StopMode), true);

		}


		[RefreshProperties(RefreshProperties.All)]
		[ResourceCategory("Record")]
		[ResourceDisplayName("ScopeProject.RestartRecord")]
		[ResourceDescription("ScopeProject.RestartRecord")]
		[Browsable(true), ReadOnly(false)]
		public bool AutoRestartRecord
		{
			get { return _autoRestartRecord; }
			set {
				// Same undoable pattern as StopMode. It also requires TryDisconnect to succeed
				// before subscribers can veto the change.
				if (_autoRestartRecord != value)
				{
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.AutoRestartRecord <{1}->{2}>", Title, value, _autoRestartRecord), Namespace);
					if (OnAutoRestartRecordValidating(value))
					{
						cmd.PreValue = _autoRestartRecord;
						cmd.SetValue = value;
						cmd.UndoAction = delegate(object preVal)
						{
							this.OnBeforeAutoRestartRecordChanged();
							_autoRestartRecord = (bool)preVal;
	
							OnAutoRestartRecordChanged();
						};
						cmd.RedoAction = delegate(object setVal)
						{
							this.OnBeforeAutoRestartRecordChanged();
							_autoRestartRecord = (bool)setVal;

							OnAutoRestartRecordChanged();
						};

						OnBeforeAutoRestartRecordChanged(); 
						_autoRestartRecord = value;

						OnAutoRestartRecordChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		protected internal virtual bool OnAutoRestartRecordValidating(bool value)
		{
            if (!TryDisconnect())
            {
                return false;
            }

			var v = new ValidatingEventArgs(value);
			AutoRestartRecordValidating?.Invoke(this, v);
			return !v.Cancel;
		}
		
		public event EventHandler<ValidatingEventArgs> AutoRestartRecordValidating;
		protected internal virtual void OnBeforeAutoRestartRecordChanged()
		{
			RaisePropertyChanging(nameof(AutoRestartRecord));
        }
		
		public event EventHandler AutoRestartRecordChanged;
		protected internal virtual void OnAutoRestartRecordChanged()
		{
			AutoRestartRecordChanged?.Invoke(this, EventArgs.Empty);
			base.RaisePropertyChanged(nameof(AutoRestartRecord), true);

		}
		#region Headles Mode

		/// <summary>
		/// This string view reads MainServer.ToString(), so MainServer must be non-null when it is
		/// read. Writing it parses the text with the AmsNetId constructor and goes through the full
		/// MainServer setter, including validation and an undo entry.
		/// </summary>
		[Browsable(false)]
		[XmlIgnore]
		public string MainServerExchange	// Use for Serialization
		{
			get { return MainServer.ToString(); }
			set { MainServer = new AmsNetId(value); }
				
		}

		[RefreshProperties(RefreshProperties.All)]
		[ResourceCategory("Headless Mode")]
		[ResourceDisplayName("ScopeProject.Main-Server")]
		[ResourceDescription("ScopeProject.Main-Server")]
		[Browsable(true), ReadOnly(false)]
		[TypeConverter(typeof(TargetNetIdConverter))]
		public AmsNetId MainServer
		{
			get { return _MainServer; }
			set {
				// The field is compared with !=, and an equal address does nothing.
				if (_MainServer != value)
				{
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.MainServer <{1}->{2}>", Title, value, _MainServer), Namespace);
					if (OnMainServerValidating(value))
					{
						cmd.PreValue = _MainServer;
						cmd.SetValue = value;
						cmd.UndoAction = delegate(object preVal)
						{
							this.OnBeforeMainServerChanged();
							_MainServer = (TwinCAT.Ads.AmsNetId)preVal;
	
							OnMainServerChanged();
						};
						cmd.RedoAction = delegate(object setVal)
						{
							this.OnBeforeMainServerChanged();
							_MainServer = (TwinCAT.Ads.AmsNetId)setVal;

							OnMainServerChanged();
						};

                        // The changing notification is raised only when a previous server exists,
                        // so the first assignment from null raises only the changed notification.
                        // The undo and redo delegates raise changing unconditionally.
                        if (_MainServer != null)
						{
							OnBeforeMainServerChanged();
						}
						_MainServer = value;

						OnMainServerChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		protected internal virtual bool OnMainServerValidating(AmsNetId value)
		{
            if (!TryDisconnect())
            {
                return false;
            }

			var v = new ValidatingEventArgs(value);
			MainServerValidating?.Invoke(this, v);
			return !v.Cancel;
		}
		
		public event EventHandler<ValidatingEventArgs> MainServerValidating;
		protected internal virtual void OnBeforeMainServerChanged()
		{
			RaisePropertyChanging(nameof(MainServer));
        }
		
		public event EventHandler MainServerChanged;
		protected internal virtual void OnMainServerChanged()
		{
			MainServerChanged?.Invoke(this, EventArgs.Empty);
			base.RaisePropertyChanged(nameof(MainServer), true);

		}

		/// <summary>
		/// A plain notifying property: no validation, no undo entry and no PropertyChanged, only
		/// HeadlessServerConnectionIdChanged when the Guid actually differs.
		/// </summary>
		[Browsable(false)]
		public Guid HeadlessServerConnectionId
		{
			get { return _headlesSeverConnectionId; }
			set { if (_headlesSeverConnectionId != value)
				{
					_headlesSeverConnectionId = value;	

					OnHeadlessServerConnectionIdChanged();
				}
			}
		}
		public event EventHandler HeadlessServerConnectionIdChanged;
		protected internal virtual void OnHeadlessServerConnectionIdChanged()
		{
			HeadlessServerConnectionIdChanged?.Invoke(this, EventArgs.Empty);
		}
		#endregion


		#region MultiServerMode
		/// <summary>
		/// List&lt;T&gt; compares by reference here, so only assigning a different list instance
		/// goes through validation and undo. Adding or removing items in the current list does not
		/// reach this setter.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[ResourceCategory("Misc")]
		[Browsable(false)]
		public List<TargetConnectionId> TargetConnectionIds
        {
			get { return _targetConnectionIds; }
			set
            {
				if (_targetConnectionIds != value)
				{
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.TargetConnectionIds <{1}->{2}>", Title, value, _targetConnectionIds), Namespace);
					if (OnTargetConnectionIdsValidating(value))
					{
						cmd.PreValue = _targetConnectionIds;
						cmd.SetValue = value;
						cmd.UndoAction = delegate (object preVal)
						{
							this.OnBeforeTargetConnectionIdsChanged();
							_targetConnectionIds = (List<TargetConnectionId>)preVal;

							OnTargetConnectionIdsChanged();
						};
						cmd.RedoAction = delegate (object setVal)
						{
							this.OnBeforeTargetConnectionIdsChanged();
							_targetConnectionIds = (List<TargetConnectionId>)setVal;

							OnTargetConnectionIdsChanged();
						};

						// As with MainServer, the changing notification is skipped when the old
						// list is null.
						if (_targetConnectionIds != null)
						{
							OnBeforeTargetConnectionIdsChanged();
						}
						_targetConnectionIds = value;

						OnTargetConnectionIdsChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
            }
        }

		/// <summary>
		/// Unlike StopMode, this validation does not call TryDisconnect, so only event handlers can
		/// reject the list.
		/// </summary>
		protected internal virtual bool OnTargetConnectionIdsValidating(List<TargetConnectionId> value)
        {
			var v = new ValidatingEventArgs(value);
			TargetConnectionIdsValidating?.Invoke(this, v);
			return !v.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> TargetConnectionIdsValidating;

		protected internal virtual void OnBeforeTargetConnectionIdsChanged()
		{
			RaisePropertyChanging(nameof(TargetConnectionIds));
		}

		public event EventHandler TargetConnectionIdsChanged;
		protected internal virtual void OnTargetConnectionIdsChanged()
		{
			// If the view is Detached and the list is cleared to null, the state returns to Config
			// before any event fires. Handlers of TargetConnectionIdsChanged therefore already see
			// Config. A non-null list leaves the state unchanged.
			if (ScopeState == ScopeViewState.Detached && TargetConnectionIds == null)
            {
				ScopeState = ScopeViewState.Config;
			}

			TargetConnectionIdsChanged?.Invoke(this, EventArgs.Empty);
			base.RaisePropertyChanged(nameof(TargetConnectionIds), true);

		}
		#endregion

		/// <summary>
		/// Returns ScopeClient's result on success and null on every failure. A missing
		/// AnalyticsEngineConfig throws inside the try, so it is handled like any other error.
		/// </summary>
		public string WriteAnalyticsParameter(string symbol, string setValue)
		{
			try
			{ 
				if(AnalyticsEngineConfig == null)
				{
					throw new Exception( Properties.Resource.ScopeProject_WriteAnalyticsParameter_Write_Parameter_failed__No_Analytics_Project_found_ );
				}

				return ScopeClient.WriteAnalyticsParameter(symbol,setValue);
			}
			catch (Exception ex)
			{
				// A ClientStateInvalid error whose Tag is a client state ordered after CONFIG is
				// swallowed without calling Errorhandler. Every other exception is reported, and
				// both paths return null, so null alone does not say which happened.
				var clientException = ex as TwinCAT.Scope2.ScopeClient.ScopeClientException;
				if (clientException != null
					&& clientException.ErrorCode == TwinCAT.Scope2.ScopeClient.ScopeClientErrorCode.ClientStateInvalid
					&& clientException.Tag is TwinCAT.Scope2.ScopeClient.ScopeClientStates
					&& (TwinCAT.Scope2.ScopeClient.ScopeClientStates)clientException.Tag > TwinCAT.Scope2.ScopeClient.ScopeClientStates.CONFIG)
				{
					return null;
				}

				Errorhandler(ex);
				return null;
            }
        }

		/// <summary>
		/// Write multiple Variables per ADS
		/// </summary>
		/// <param name="Parameters">String list of Symbolnames</param>
		/// <param name="Values">String list of Values</param>
		/// <returns>True if successfull</returns>
		public bool WriteMultipleAnalyticsParameter(List<string> Parameters, List<string> Values)
		{
			try
			{
				if (AnalyticsEngineConfig == null)
				{
					throw new Exception(Properties.Resource.ScopeProject_WriteAnalyticsParameter_Write_Parameter_failed__No_Analytics_Project_found_);
				}

				ScopeClient.WriteAnalyticsParameter(Parameters, Values);
				return true;				
			}
			catch (Exception ex) { Errorhandler(ex); return false; };
		}

		/// <summary>
		/// Reset the selcted Modules of the AnalyticsEngine
		/// </summary>
		/// <param name="Modules">String list of modulenames</param>
		/// <returns>True if successfull</returns>
		public bool ResetAnalyticsModules(List<string> Modules)
		{
			try
			{
				if (AnalyticsEngineConfig == null)
				{
					throw new Exception(Properties.Resource.ScopeProject_WriteAnalyticsParameter_Write_Parameter_failed__No_Analytics_Project_found_);
				}

				ScopeClient.ResetAnalticsModules(Modules);
				return true;
			}
			catch (Exception ex) { Errorhandler(ex); return false; };
		}

		/// <summary>
		/// For Serialization of GenericTypeConverter
		/// </summary>
		[Browsable(false)]
		[XmlIgnore]
		public string HeadLessServerExchange
		{
			get { return HeadlessServer.ToString(); }
			set { HeadlessServer = new AmsNetId(value); }

		}

		/// <summary>
		/// Changes here bypass validation, TryDisconnect and undo, and raise only
		/// HeadlessServerChanged.
		/// </summary>
		[Browsable(false)]
		public AmsNetId HeadlessServer
		{
			get { return _headlessServer; }
			set
			{
				if (_headlessServer != value)
				{
					_headlessServer = value;

					OnHeadlessServerChanged();
				}
			}
		}

		public event EventHandler HeadlessServerChanged;
		protected internal virtual void OnHeadlessServerChanged()
		{
			HeadlessServerChanged?.Invoke(this, EventArgs.Empty);
		}

		#region Serverversions
		/// <summary>
		/// Undoable like the record settings, but its validation does not disconnect. Its changed
		/// notification passes false to RaisePropertyChanged.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DisplayName("ServerVersions")]
		[Description("")]
		[Category("Misc")]
		[Browsable(false), ReadOnly(false)]
		public TwinCAT.Scope2.Communications.VersionCollection ServerVersions
        {
			get { return _ServerVersions; }
			set
			{
				if (_ServerVersions != value)
				{
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.ServerVersions <{1}->{2}>", Title, value, _ServerVersions), Namespace);
					if (OnServerVersionsValidating(value))
					{
						cmd.PreValue = _ServerVersions;
						cmd.SetValue = value;
						cmd.UndoAction = delegate (object preVal)
						{
							this.OnBeforeServerVersionsChanged();
							_ServerVersions = (VersionCollection)preVal;

							OnServerVersionsChanged();
						};
						cmd.RedoAction = delegate (object setVal)
						{
							this.OnBeforeServerVersionsChanged();
							_ServerVersions = (VersionCollection)setVal;

							OnServerVersionsChanged();
						};

						// The changing notification is skipped when no previous collection exists.
						if (_ServerVersions != null)
						{
							OnBeforeServerVersionsChanged();
						}
						_ServerVersions = value;

						OnServerVersionsChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		protected internal virtual bool OnServerVersionsValidating(TwinCAT.Scope2.Communications.VersionCollection value)
		{
			var v = new ValidatingEventArgs(value);
			ServerVersionsValidating?.Invoke(this, v);
			return !v.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> ServerVersionsValidating;

		protected internal virtual void OnBeforeServerVersionsChanged()
		{
			RaisePropertyChanging(nameof(ServerVersions));
		}

		public event EventHandler ServerVersionsChanged;
		protected internal virtual void OnServerVersionsChanged()
		{
			ServerVersionsChanged?.Invoke(this, EventArgs.Empty);
			base.RaisePropertyChanged(nameof(ServerVersions), false);

		}
		#endregion

		#region autosave settings
		/// <summary>
		/// OnAutoSaveModeChanged assigns UseAutoSave, whose setter appends its own command.
		/// Switching from None to another mode therefore appends the UseAutoSave command first and
		/// this command after it. Each of the two setters calls TryDisconnect during its own
		/// validation.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[ResourceCategory("Auto Save")]
		[DisplayName("AutoSaveMode")]
		[Description("Mode used for autosave. (SVDX = 'Scope Data File', Export = Export to using Configuration)")]
		[Browsable(true), ReadOnly(false)]
		public AutoSaveModes AutoSaveMode
		{
			get { return _AutoSaveMode; }
			set
			{
				if (_AutoSaveMode != value)
				{
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.AutoSaveMode <{1}->{2}>", Title, value, _AutoSaveMode), Namespace);
					if (OnAutoSaveModeValidating(value))
					{
						cmd.PreValue = _AutoSaveMode;
						cmd.SetValue = value;
						cmd.UndoAction = delegate (object preVal)
						{
							this.OnBeforeAutoSaveModeChanged();
							_AutoSaveMode = (AutoSaveModes)preVal;

							OnAutoSaveModeChanged();
						};
						cmd.RedoAction = delegate (object setVal)
						{
							this.OnBeforeAutoSaveModeChanged();
							_AutoSaveMode = (AutoSaveModes)setVal;

							OnAutoSaveModeChanged();
						};

						OnBeforeAutoSaveModeChanged();
						_AutoSaveMode = value;

						OnAutoSaveModeChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		protected internal virtual bool OnAutoSaveModeValidating(AutoSaveModes value)
		{
			if (!TryDisconnect())
			{
				return false;
			}

			var v = new ValidatingEventArgs(value);
			AutoSaveModeValidating?.Invoke(this, v);
			return !v.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> AutoSaveModeValidating;
		protected internal virtual void OnBeforeAutoSaveModeChanged()
		{
			RaisePropertyChanging(nameof(AutoSaveMode));
		}

		public event EventHandler AutoSaveModeChanged;
		protected internal virtual void OnAutoSaveModeChanged()
		{
			AutoSaveModeChanged?.Invoke(this, EventArgs.Empty);
			// UseAutoSave becomes true for every mode except None. OnPropertyAttributesChanged
			// then lets grid attributes that depend on the mode be re-evaluated.
			UseAutoSave = (this.AutoSaveMode != AutoSaveModes.None);
			this.OnPropertyAttributesChanged();
			base.RaisePropertyChanged(nameof(AutoSaveMode), true);
		}

		/// <summary>
		/// XML text form of AutoSaveExportConfiguration. The object property is XmlIgnore'd while
		/// this one is not, and this one is hidden from the grid.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Category("Misc")]
		[DisplayName("Mode")]
		[Description("")]
		[Browsable(false), ReadOnly(false)]
		public string AutoSaveExportConfigurationString
		{
			get { return _AutoSaveExportConfigurationString; }
			set
			{
				if (_AutoSaveExportConfigurationString != value)
				{
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.AutoSaveExportConfigurationString <{1}->{2}>", Title, value, _AutoSaveExportConfigurationString), Namespace);
					if (OnAutoSaveExportConfigurationStringValidating(value))
					{
						cmd.PreValue = _AutoSaveExportConfigurationString;
						cmd.SetValue = value;
						cmd.UndoAction = delegate (object preVal)
						{
							this.OnBeforeAutoSaveExportConfigurationStringChanged();
							_AutoSaveExportConfigurationString = (string)preVal;

							OnAutoSaveExportConfigurationStringChanged();
						};
						cmd.RedoAction = delegate (object setVal)
						{
							this.OnBeforeAutoSaveExportConfigurationStringChanged();
							_AutoSaveExportConfigurationString = (string)setVal;

							OnAutoSaveExportConfigurationStringChanged();
						};

						// No changing notification is raised when the previous string is null.
						if (_AutoSaveExportConfigurationString != null)
						{
							OnBeforeAutoSaveExportConfigurationStringChanged();
						}
						_AutoSaveExportConfigurationString = value;

						OnAutoSaveExportConfigurationStringChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		protected internal virtual bool OnAutoSaveExportConfigurationStringValidating(string value)
		{
			var v = new ValidatingEventArgs(value);
			AutoSaveExportConfigurationStringValidating?.Invoke(this, v);
			return !v.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> AutoSaveExportConfigurationStringValidating;

		protected internal virtual void OnBeforeAutoSaveExportConfigurationStringChanged()
		{
			RaisePropertyChanging(nameof(AutoSaveExportConfigurationString));
		}

		public event EventHandler AutoSaveExportConfigurationStringChanged;
		/// <summary>
		/// Only notifies; it does not reparse. The object getter parses only while its cache is
		/// null, so a string assigned after the object is loaded does not change the returned
		/// object.
		/// </summary>
		protected internal virtual void OnAutoSaveExportConfigurationStringChanged()
		{
			AutoSaveExportConfigurationStringChanged?.Invoke(this, EventArgs.Empty);
			base.RaisePropertyChanged(nameof(AutoSaveExportConfigurationString), true);
		}

		[RefreshProperties(RefreshProperties.All)]
		[Visible(true)]
		[ResourceCategory("Auto Save")]
		[DisplayName("Configuration")]
		[Description("Setup the configuration for all autosave exports")]
		[Browsable(true), ReadOnly(false)]
		[TypeConverter(typeof(ExportConfigurationConverter))]
		[XmlIgnore]
		public ExportConfiguration AutoSaveExportConfiguration
		{
			get
			{
				// Lazy load: the first read with a cached null and a non-empty string parses the
				// XML and keeps the result. Later reads return the cached object.
				if ((_AutoSaveExportConfiguration == null) && (!string.IsNullOrEmpty(_AutoSaveExportConfigurationString)))
				{
					try
					{
						ExportConfiguration obj = new ExportConfiguration();
						obj.ReadXMLString(this.AutoSaveExportConfigurationString, this);
						_AutoSaveExportConfiguration = obj;
					}
					catch (Exception ex)
					{
						// On a parse failure the string field is cleared directly, without undo or
						// notification, so later reads do not retry and return null.
						_AutoSaveExportConfigurationString = "";
						Errorhandler(new Exception("Error reading ExportConfiguration from string", ex));
					}
				}
				return _AutoSaveExportConfiguration;
			}
			set
			{
				// Compares against the getter rather than the field, so this comparison can
				// trigger the lazy parse before the old value is captured.
				if (AutoSaveExportConfiguration != value)
				{
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.AutoSaveExportConfiguration <{1}->{2}>", Title, value, _AutoSaveExportConfiguration), Namespace);
					if (OnAutoSaveExportConfigurationValidating(value))
					{
						cmd.PreValue = _AutoSaveExportConfiguration;
						cmd.SetValue = value;
						cmd.UndoAction = delegate (object preVal)
						{
							this.OnBeforeAutoSaveExportConfigurationChanged();
							_AutoSaveExportConfiguration = (ExportConfiguration)preVal;

							OnAutoSaveExportConfigurationChanged();
						};
						cmd.RedoAction = delegate (object setVal)
						{
							this.OnBeforeAutoSaveExportConfigurationChanged();
							_AutoSaveExportConfiguration = (ExportConfiguration)setVal;

							OnAutoSaveExportConfigurationChanged();
						};

						if (_AutoSaveExportConfiguration != null)
						{
							OnBeforeAutoSaveExportConfigurationChanged();
						}
						_AutoSaveExportConfiguration = value;

						OnAutoSaveExportConfigurationChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		protected internal virtual bool OnAutoSaveExportConfigurationValidating(ExportConfiguration value)
		{
			// Null is rejected before TryDisconnect, so this setter cannot clear the
			// configuration.
			if (value == null) return false;
			if (!TryDisconnect())
			{
				return false;
			}

			var v = new ValidatingEventArgs(value);
			AutoSaveExportConfigurationValidating?.Invoke(this, v);
			return !v.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> AutoSaveExportConfigurationValidating;

		protected internal virtual void OnBeforeAutoSaveExportConfigurationChanged()
		{
			RaisePropertyChanging(nameof(AutoSaveExportConfiguration));
		}

		public event EventHandler AutoSaveExportConfigurationChanged;
		protected internal virtual void OnAutoSaveExportConfigurationChanged()
		{
			AutoSaveExportConfigurationChanged?.Invoke(this, EventArgs.Empty);
			base.RaisePropertyChanged(nameof(AutoSaveExportConfiguration), true);
			// Serializes the current object back through the string setter, or "" for null. That
			// setter appends its own command before this property's command is appended, unless
			// the XML text is unchanged.
			AutoSaveExportConfigurationString = AutoSaveExportConfiguration?.WriteXMLString() ?? "";
			this.OnPropertyAttributesChanged();
		}

		/// <summary>
		/// Hidden from the grid, since OnAutoSaveModeChanged derives it from AutoSaveMode. Direct
		/// assignment still runs validation and undo.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[ResourceCategory("Auto Save")]
		[ResourceDisplayName("ScopeProject.UseAutoSave")]
		[ResourceDescription("ScopeProject.UseAutoSave")]
		[Browsable(false), ReadOnly(false)]
		public bool UseAutoSave
		{
			get { return _useAutoSave; }
			set
			{
				if (_useAutoSave != value)
				{
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.UseAutoSave <{1}->{2}>", Title, value, _useAutoSave), Namespace);
					if (OnUseAutoSaveValidating(value))
					{
						cmd.PreValue = _useAutoSave;
						cmd.SetValue = value;
						cmd.UndoAction = delegate (object preVal)
						{
							this.OnBeforeUseAutoSaveChanged();
							_useAutoSave = (bool)preVal;

							OnUseAutoSaveChanged();
						};
						cmd.RedoAction = delegate (object setVal)
						{
							this.OnBeforeUseAutoSaveChanged();
							_useAutoSave = (bool)setVal;

							OnUseAutoSaveChanged();
						};

						OnBeforeUseAutoSaveChanged();
						_useAutoSave = value;

						OnUseAutoSaveChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		/// <summary>
		/// Requires TryDisconnect before UseAutoSaveValidating subscribers may cancel. A refused
		/// disconnect also blocks the UseAutoSave update made by AutoSaveMode.
		/// </summary>
		protected internal virtual bool OnUseAutoSaveValidating(bool value)
		{
			if (!TryDisconnect())
			{
				return false;
			}

			var v = new ValidatingEventArgs(value);
			UseAutoSaveValidating?.Invoke(this, v);
			return !v.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> UseAutoSaveValidating;
		protected internal virtual void OnBeforeUseAutoSaveChanged()
		{
			RaisePropertyChanging(nameof(UseAutoSave));
        }
		
		public event EventHandler UseAutoSaveChanged;
		#endregion
    }


}
