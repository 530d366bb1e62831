namespace TwinCAT.Measurement.Scope.API.Model
{
	using TwinCAT.Measurement.ProjectBase;
	#region using

	using System;
	using System.Collections.Generic;
	using std = System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing.Design;
	using System.IO;
	using System.Xml.Serialization;
	#endregion


	/// <summary>
	/// This class provides custom settings for an object to save start time, end time and the path to a folder to save data to
	/// </summary>
	public class SavedExternalInformation : ScopeMemberBase
	{
		#region definitions

		#region WizardDescriptors
		#region WizardItem/ WizardProperty SavedExternalInformation

		#endregion
		#endregion


		#region Font Metadata
		#region Category Misc
		#region font definitions

		private long _Starttime;
		private long _Endtime;
		private long _DataAmount;
		private string _ExternalFilePath;
		private bool _MissingFullRecord;
		private bool _IgnoreMissingFullRecord;
		#endregion
		#endregion
		#region Category Common

		#region font definitions
		#endregion

		#endregion
		#region Category Acquisition

		#region font definitions
		#endregion

		#endregion
		#endregion
		#endregion

		#region construction and disposing
		/// <summary>
		/// Standard construction.
		/// </summary>
		public SavedExternalInformation()
			: base()
		{
			#region user code: c'tor

			((IEnvironmentSettings)this).VSHierarchySettings = HierarchyVisibility.VisibleWithChildren;

			// Sets the file extension used for this object's own file; GetAllFilePathes resolves
			// ExternalFilePath relative to that file.
			this.Suffix = ".sei";
			#endregion

		}
		/// <summary>
		/// Constructs from another ScopeMemberBase.
		/// </summary>
		/// <param name="savedExternalInformation">The other instance to deep copy from.</param>
		public SavedExternalInformation(SavedExternalInformation savedExternalInformation)
			: base(savedExternalInformation)
		{
		}
		#endregion

		#region methods
		#region Category Misc
		// PtgEnd: Category Misc
		#region property Starttime
		/// <summary>
		/// Saved Starttime
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(false)]
		[Visible(false)]
		[DisplayName("Starttime")]
		[Description("")]
		[Category("Misc")]
		public long Starttime
		{
			get { return this._Starttime; }
			set
			{
				// Setting the current value again is a no-op: no validation, no events and no undo
				// entry.
				if (_Starttime != value)
				{
					// The command is built before validation but is only filled in and recorded
					// when validation passes; a cancelled change leaves the field untouched and
					// adds nothing to the undo history. The text puts the new value first, then
					// the old one.
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.Starttime <{1}->{2}>", Title, value, _Starttime), Namespace);
					if (this.OnStarttimeValidating(value))
					{
						cmd.PreValue = this._Starttime;
						cmd.SetValue = value;
						// PreValue and SetValue are boxed as object; the casts in the undo and
						// redo delegates need them to stay long values.
						cmd.UndoAction = delegate (object preVal)
						   {
							   this.OnBeforeStarttimeChanged();
							   this._Starttime = (long)preVal;
							   this.OnStarttimeChanged();
						   };
						cmd.RedoAction = delegate (object setVal)
						  {
							  this.OnBeforeStarttimeChanged();
							  this._Starttime = (long)setVal;
							  this.OnStarttimeChanged();
						  };
						// The order is changing notification, field write, changed notification,
						// then recording the command. Undo and redo repeat the same notifications,
						// so listeners see the same sequence whichever way the value moves.
						this.OnBeforeStarttimeChanged();
						this._Starttime = value;
						this.OnStarttimeChanged();
						// Every accepted change is recorded, including changes made while copying
						// from another instance in _SetCopy.
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}
		/// <summary>Called when Property Starttime is Validating.</summary>
		/// <param name="value">the value from the called setter</param>
		/// <returns>Return true if all is ok and the change can be continued.</returns>
		protected internal virtual bool OnStarttimeValidating(long value)
		{
			ValidatingEventArgs ea = new ValidatingEventArgs(value);
			if (StarttimeValidating != null)
				StarttimeValidating(this, ea);
			// Any handler that sets Cancel rejects the value; with no handlers the change always
			// goes through.
			return !ea.Cancel;
		}
		/// <summary>Event to be raised for Property Starttime Validating</summary>
		/// <remarks>This event is validating and cancelable. If any event handler returns with CancelEventArgs.Cancel = true, 
		///          after validating all other handlers and the value validation has been canceled.
		///</remarks>
		public event EventHandler<ValidatingEventArgs> StarttimeValidating;
		/// <summary>Called when Property Starttime is about to change.</summary>
		/// <remarks>The ReferenceId shold not be changed here.</remarks> 
		protected internal virtual void OnBeforeStarttimeChanged()
		{
			this.RaisePropertyChanging("Starttime");
		}

		/// <summary>Event to be raised after Property Starttime has been set.</summary>
		public event EventHandler StarttimeChanged;
		/// <summary>
		/// Called after Property Starttime has been set.
		/// </summary>
		protected internal virtual void OnStarttimeChanged()
		{
			// Specific change event handlers run before the general property-changed notification.
			if (StarttimeChanged != null) StarttimeChanged(this, EventArgs.Empty);
			this.RaisePropertyChanged("Starttime", true);
		}
		#endregion
		#region property Endtime
		/// <summary>
		/// Saved Endtime
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(false)]
		[Visible(false)]
		[DisplayName("Endtime")]
		[Description("")]
		[Category("Misc")]
		public long Endtime
		{
			get { return this._Endtime; }
			set
			{
				// Follows the same rules as Starttime: equal values are ignored, cancelled
				// validation changes nothing, and accepted changes are recorded for undo.
				if (_Endtime != value)
				{
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.Endtime <{1}->{2}>", Title, value, _Endtime), Namespace);
					if (this.OnEndtimeValidating(value))
					{
						cmd.PreValue = this._Endtime;
						cmd.SetValue = value;
						cmd.UndoAction = delegate (object preVal)
						   {
							   this.OnBeforeEndtimeChanged();
							   this._Endtime = (long)preVal;
							   this.OnEndtimeChanged();
						   };
						cmd.RedoAction = delegate (object setVal)
						  {
							  this.OnBeforeEndtimeChanged();
							  this._Endtime = (long)setVal;
							  this.OnEndtimeChanged();
						  };
						this.OnBeforeEndtimeChanged();
						this._Endtime = value;
						this.OnEndtimeChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}
		/// <summary>Called when Property Endtime is Validating.</summary>
		/// <param name="value">the value from the called setter</param>
		/// <returns>Return true if all is ok and the change can be continued.</returns>
		protected internal virtual bool OnEndtimeValidating(long value)
		{
			ValidatingEventArgs ea = new ValidatingEventArgs(value);
			if (EndtimeValidating != null)
				EndtimeValidating(this, ea);
			return !ea.Cancel;
		}
		/// <summary>Event to be raised for Property Endtime Validating</summary>
		/// <remarks>This event is validating and cancelable. If any event handler returns with CancelEventArgs.Cancel = true, 
		///          after validating all other handlers and the value validation has been canceled.
		///</remarks>
		public event EventHandler<ValidatingEventArgs> EndtimeValidating;
		/// <summary>Called when Property Endtime is about to change.</summary>
		/// <remarks>The ReferenceId shold not be changed here.</remarks> 
		protected internal virtual void OnBeforeEndtimeChanged()
		{
			this.RaisePropertyChanging("Endtime");
		}

		/// <summary>Event to be raised after Property Endtime has been set.</summary>
		public event EventHandler EndtimeChanged;
		/// <summary>
		/// Called after Property Endtime has been set.
		/// </summary>
		protected internal virtual void OnEndtimeChanged()
		{
			if (EndtimeChanged != null) EndtimeChanged(this, EventArgs.Empty);
			this.RaisePropertyChanged("Endtime", true);
		}
		#endregion
		#region property DataAmount
		/// <summary>
		/// Saved DataAmount
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(false)]
		[Visible(false)]
		[DisplayName("DataAmount")]
		[Description("")]
		[Category("Misc")]
		public long DataAmount
		{
			get { return this._DataAmount; }
			set
			{
				// Follows the same rules as Starttime. No range is enforced here, so negative
				// amounts are rejected only if a validating handler cancels them.
				if (_DataAmount != value)
				{
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.DataAmount <{1}->{2}>", Title, value, _DataAmount), Namespace);
					if (this.OnDataAmountValidating(value))
					{
						cmd.PreValue = this._DataAmount;
						cmd.SetValue = value;
						cmd.UndoAction = delegate (object preVal)
						   {
							   this.OnBeforeDataAmountChanged();
							   this._DataAmount = (long)preVal;
							   this.OnDataAmountChanged();
						   };
						cmd.RedoAction = delegate (object setVal)
						  {
							  this.OnBeforeDataAmountChanged();
							  this._DataAmount = (long)setVal;
							  this.OnDataAmountChanged();
						  };
						this.OnBeforeDataAmountChanged();
						this._DataAmount = value;
						this.OnDataAmountChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}
		/// <summary>Called when Property DataAmount is Validating.</summary>
		/// <param name="value">the value from the called setter</param>
		/// <returns>Return true if all is ok and the change can be continued.</returns>
		protected internal virtual bool OnDataAmountValidating(long value)
		{
			ValidatingEventArgs ea = new ValidatingEventArgs(value);
			if (DataAmountValidating != null)
				DataAmountValidating(this, ea);
			return !ea.Cancel;
		}
		/// <summary>Event to be raised for Property DataAmount Validating</summary>
		/// <remarks>This event is validating and cancelable. If any event handler returns with CancelEventArgs.Cancel = true, 
		///          after validating all other handlers and the value validation has been canceled.
		///</remarks>
		public event EventHandler<ValidatingEventArgs> DataAmountValidating;
		/// <summary>Called when Property DataAmount is about to change.</summary>
		/// <remarks>The ReferenceId shold not be changed here.</remarks> 
		protected internal virtual void OnBeforeDataAmountChanged()
		{
			this.RaisePropertyChanging("DataAmount");
		}

		/// <summary>Event to be raised after Property DataAmount has been set.</summary>
		public event EventHandler DataAmountChanged;
		/// <summary>
		/// Called after Property DataAmount has been set.
		/// </summary>
		protected internal virtual void OnDataAmountChanged()
		{
			if (DataAmountChanged != null) DataAmountChanged(this, EventArgs.Empty);
			this.RaisePropertyChanged("DataAmount", true);
		}
		#endregion
		#region property ExternalFilePath
		/// <summary>
		/// Path to the folder holding the externally saved data
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(true)]
		[Browsable(true)]
		[Visible(true)]
		[ResourceDisplayName("Acquisition.ExternalFilePath", null)]
		[ResourceDescription("Acquisition.ExternalFilePath", null)]
		[ResourceCategory("Common", null)]
		public string ExternalFilePath
		{
			get { return this._ExternalFilePath; }
			internal set
			{
				// Strings are compared by value, so assigning an equal path does nothing. The
				// setter is internal; outside callers can only read the path.
				if (_ExternalFilePath != value)
				{
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.ExternalFilePath <{1}->{2}>", Title, value, _ExternalFilePath), Namespace);
					if (this.OnExternalFilePathValidating(value))
					{
						cmd.PreValue = this._ExternalFilePath;
						cmd.SetValue = value;
						cmd.UndoAction = delegate (object preVal)
						   {
							   this.OnBeforeExternalFilePathChanged();
							   this._ExternalFilePath = (string)preVal;
							   this.OnExternalFilePathChanged();
						   };
						cmd.RedoAction = delegate (object setVal)
						  {
							  this.OnBeforeExternalFilePathChanged();
							  this._ExternalFilePath = (string)setVal;
							  this.OnExternalFilePathChanged();
						  };
						// The changing notification is raised only when a previous path exists, so
						// the first assignment from null reports only the change that follows.
						// Undo and redo always raise both notifications.
						if (_ExternalFilePath != null)
						{
							this.OnBeforeExternalFilePathChanged();
						}
						this._ExternalFilePath = value;
						this.OnExternalFilePathChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}
		/// <summary>Called when Property ExternalFilePath is Validating.</summary>
		/// <param name="value">the value from the called setter</param>
		/// <returns>Return true if all is ok and the change can be continued.</returns>
		protected internal virtual bool OnExternalFilePathValidating(string value)
		{
			ValidatingEventArgs ea = new ValidatingEventArgs(value);
			if (ExternalFilePathValidating != null)
				ExternalFilePathValidating(this, ea);
			return !ea.Cancel;
		}
		/// <summary>Event to be raised for Property ExternalFilePath Validating</summary>
		/// <remarks>This event is validating and cancelable. If any event handler returns with CancelEventArgs.Cancel = true, 
		///          after validating all other handlers and the value validation has been canceled.
		///</remarks>
		public event EventHandler<ValidatingEventArgs> ExternalFilePathValidating;
		/// <summary>Called when Property ExternalFilePath is about to change.</summary>
		/// <remarks>The ReferenceId shold not be changed here.</remarks> 
		protected internal virtual void OnBeforeExternalFilePathChanged()
		{
			this.RaisePropertyChanging("ExternalFilePath");
		}

		/// <summary>Event to be raised after Property ExternalFilePath has been set.</summary>
		public event EventHandler ExternalFilePathChanged;
		/// <summary>
		/// Called after Property ExternalFilePath has been set.
		/// </summary>
		protected internal virtual void OnExternalFilePathChanged()
		{
			if (ExternalFilePathChanged != null) ExternalFilePathChanged(this, EventArgs.Empty);
			this.RaisePropertyChanged("ExternalFilePath", true);
		}
		#endregion
		#region property MissingFullRecord
		/// <summary>
		/// Shows that is not the whole data buffer saved. Smallest and oldest values are missing 
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[Visible(true)]
		[DisplayName("MissingFullRecord")]
		[Description("")]
		[Category("Misc")]
		[XmlIgnore]
		public bool MissingFullRecord
		{
			// Marked XmlIgnore, so this flag is not serialized and must be set again after
			// loading. IgnoreMissingFullRecord is serialized.
			get { return this._MissingFullRecord; }
			set
			{
				// Follows the same validate, notify and record pattern as the other properties.
				if (_MissingFullRecord != value)
				{
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.MissingFullRecord <{1}->{2}>", Title, value, _MissingFullRecord), Namespace);
					if (this.OnMissingFullRecordValidating(value))
					{
						cmd.PreValue = this._MissingFullRecord;
						cmd.SetValue = value;
						cmd.UndoAction = delegate (object preVal)
						   {
							   this.OnBeforeMissingFullRecordChanged();
							   this._MissingFullRecord = (bool)preVal;
							   this.OnMissingFullRecordChanged();
						   };
						cmd.RedoAction = delegate (object setVal)
						  {
							  this.OnBeforeMissingFullRecordChanged();
							  this._MissingFullRecord = (bool)setVal;
							  this.OnMissingFullRecordChanged();
						  };
						this.OnBeforeMissingFullRecordChanged();
						this._MissingFullRecord = value;
						this.OnMissingFullRecordChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}
		/// <summary>Called when Property MissingFullRecord is Validating.</summary>
		/// <param name="value">the value from the called setter</param>
		/// <returns>Return true if all is ok and the change can be continued.</returns>
		protected internal virtual bool OnMissingFullRecordValidating(bool value)
		{
			ValidatingEventArgs ea = new ValidatingEventArgs(value);
			if (MissingFullRecordValidating != null)
				MissingFullRecordValidating(this, ea);
			return !ea.Cancel;
		}
		/// <summary>Event to be raised for Property MissingFullRecord Validating</summary>
		/// <remarks>This event is validating and cancelable. If any event handler returns with CancelEventArgs.Cancel = true, 
		///          after validating all other handlers and the value validation has been canceled.
		///</remarks>
		public event EventHandler<ValidatingEventArgs> MissingFullRecordValidating;
		/// <summary>Called when Property MissingFullRecord is about to change.</summary>
		/// <remarks>The ReferenceId shold not be changed here.</remarks> 
		protected internal virtual void OnBeforeMissingFullRecordChanged()
		{
			this.RaisePropertyChanging("MissingFullRecord");
		}

		/// <summary>Event to be raised after Property MissingFullRecord has been set.</summary>
		public event EventHandler MissingFullRecordChanged;
		/// <summary>
		/// Called after Property MissingFullRecord has been set.
		/// </summary>
		protected internal virtual void OnMissingFullRecordChanged()
		{
			if (MissingFullRecordChanged != null) MissingFullRecordChanged(this, EventArgs.Empty);
			this.RaisePropertyChanged("MissingFullRecord", true);
		}
		#endregion
		#region property IgnoreMissingFullRecord
		/// <summary>
		/// Indicates that a missing part of the saved data buffer is to be ignored
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[Visible(true)]
		[DisplayName("IgnoreMissingFullRecord")]
		[Description("")]
		[Category("Misc")]
		public bool IgnoreMissingFullRecord
		{
			get { return this._IgnoreMissingFullRecord; }
			set
			{
				// The ignore choice is stored independently of MissingFullRecord; neither setter
				// changes the other.
				if (_IgnoreMissingFullRecord != value)
				{
					MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.IgnoreMissingFullRecord <{1}->{2}>", Title, value, _IgnoreMissingFullRecord), Namespace);
					if (this.OnIgnoreMissingFullRecordValidating(value))
					{
						cmd.PreValue = this._IgnoreMissingFullRecord;
						cmd.SetValue = value;
						cmd.UndoAction = delegate (object preVal)
						   {
							   this.OnBeforeIgnoreMissingFullRecordChanged();
							   this._IgnoreMissingFullRecord = (bool)preVal;
							   this.OnIgnoreMissingFullRecordChanged();
						   };
						cmd.RedoAction = delegate (object setVal)
						  {
							  this.OnBeforeIgnoreMissingFullRecordChanged();
							  this._IgnoreMissingFullRecord = (bool)setVal;
							  this.OnIgnoreMissingFullRecordChanged();
						  };
						this.OnBeforeIgnoreMissingFullRecordChanged();
						this._IgnoreMissingFullRecord = value;
						this.OnIgnoreMissingFullRecordChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}
		/// <summary>Called when Property IgnoreMissingFullRecord is Validating.</summary>
		/// <param name="value">the value from the called setter</param>
		/// <returns>Return true if all is ok and the change can be continued.</returns>
		protected internal virtual bool OnIgnoreMissingFullRecordValidating(bool value)
		{
			ValidatingEventArgs ea = new ValidatingEventArgs(value);
			if (IgnoreMissingFullRecordValidating != null)
				IgnoreMissingFullRecordValidating(this, ea);
			return !ea.Cancel;
		}
		/// <summary>Event to be raised for Property IgnoreMissingFullRecord Validating</summary>
		/// <remarks>This event is validating and cancelable. If any event handler returns with CancelEventArgs.Cancel = true, 
		///          after validating all other handlers and the value validation has been canceled.
		///</remarks>
		public event EventHandler<ValidatingEventArgs> IgnoreMissingFullRecordValidating;
		/// <summary>Called when Property IgnoreMissingFullRecord is about to change.</summary>
		/// <remarks>The ReferenceId shold not be changed here.</remarks> 
		protected internal virtual void OnBeforeIgnoreMissingFullRecordChanged()
		{
			this.RaisePropertyChanging("IgnoreMissingFullRecord");
		}

		/// <summary>Event to be raised after Property IgnoreMissingFullRecord has been set.</summary>
		public event EventHandler IgnoreMissingFullRecordChanged;
		/// <summary>
		/// Called after Property IgnoreMissingFullRecord has been set.
		/// </summary>
		protected internal virtual void OnIgnoreMissingFullRecordChanged()
		{
			if (IgnoreMissingFullRecordChanged != null) IgnoreMissingFullRecordChanged(this, EventArgs.Empty);
			this.RaisePropertyChanged("IgnoreMissingFullRecord", true);
		}
		#endregion
		// PtgStart: Category Misc
		#endregion
		// PtgEnd: Category Misc

		protected override void _SetCopy(MeasurementMemberBase org)
		{
			// The base copy runs first, so any base state is already in place before these
			// properties are set through their setters, which raise events and add undo entries.
			base._SetCopy(org);
			// When org is not a SavedExternalInformation, only the base state is copied.
			SavedExternalInformation savedExternalInformation = org as SavedExternalInformation;
			if (savedExternalInformation != null)
			{
				this.Starttime = savedExternalInformation.Starttime;
				this.Endtime = savedExternalInformation.Endtime;
				this.DataAmount = savedExternalInformation.DataAmount;
				this.ExternalFilePath = savedExternalInformation.ExternalFilePath;
				// IgnoreMissingFullRecord is copied before MissingFullRecord, so change handlers
				// on MissingFullRecord already see the copied ignore setting.
				this.IgnoreMissingFullRecord = savedExternalInformation.IgnoreMissingFullRecord;
				this.MissingFullRecord = savedExternalInformation.MissingFullRecord;
			}
		}


		/// <summary>
		/// Tries to produce a list of all files in the external data folder
		/// </summary>
		/// <returns></returns>
		public IEnumerable<string> GetAllFilePathes()
		{
			var foundFiles = new List<string>();
			try
			{
				// Both this object's own file and the external folder path are needed; if either
				// is null or empty, nothing is listed and the sequence is empty.
				if (!string.IsNullOrEmpty(FilePath) && !string.IsNullOrEmpty(ExternalFilePath))
				{
					var f = new FileInfo(FilePath);
					// The base Uri is built from the file on disk, so an object that has not yet
					// been written to disk lists nothing even when ExternalFilePath is set.
					if (f.Exists)
					{
						// The stored path is resolved against the full path of this object's own
						// file, so a relative ExternalFilePath follows the file when it is moved;
						// an absolute one is used as it is. Example: file C:\Data\rec.sei with
						// ExternalFilePath "rec_data/" gives C:\Data\rec_data\.
						var external = new Uri(new Uri(f.FullName), ExternalFilePath);// determine the path to external files
						var externalDir = new DirectoryInfo(external.LocalPath);
						if (externalDir.Exists)
						{
							// Only files directly in the folder are listed; subfolders are not
							// searched.
							foreach (var file in externalDir.GetFiles())
							{
								foundFiles.Add(file.FullName);
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			// The list is filled completely inside the try block and only yielded afterwards,
			// because C# forbids yield return inside a try that has a catch. Any error while
			// resolving the folder or listing files leaves the result empty or partial instead of
			// throwing to the caller.
			foreach (var file in foundFiles)
			{
				yield return file;
			}
		}
		#endregion
	}
}
