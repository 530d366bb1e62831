using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using TwinCAT.Ads;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Converter;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Scope2.Tools;
using TwinCAT.Utilities;

namespace TwinCAT.Measurement.Scope.API.Model
{
	/// <summary>
	/// Represents a DirectoryTriggerSet
	/// </summary>
	public class DirectoryTriggerSet : TriggerSet
	{
		#region Private fields

		private DirectoryWatcher directoryWatcher;

		/// <summary>
		/// Asked with the shifted timestamp of each incoming image; a release is reported only when
		/// it answers true. While unset, no release is reported at all.
		/// </summary>
		internal delegate bool DelTimeInsideRecord(Int64 timestamp);
		internal DelTimeInsideRecord TimeInsideRecord { get; set; }

		/// <summary>
		/// Added to every image timestamp before the record check, so images and record share one
		/// time base.
		/// </summary>
		internal Int64 _timeOffset;
		#endregion

		#region Observed Path
		private string _ObservedPath;
		/// <summary>Gets or sets the <see cref="ObservedPath"/> property value.</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[ResourceDisplayName("DirectoryTriggerSet.ObservedPath", null)]
		[ResourceDescription("DirectoryTriggerSet.ObservedPath", null)]
		[TypeConverter(typeof(PathEditor))]
		[ResourceCategory("Directory", null)]
		public string ObservedPath {
			get { return _ObservedPath; }
			set {
				if (_ObservedPath != value) {
					var cmd = new MeasurementCommand(String.Format("{0}.ObservedPath <{1}->{2}>", Title, value, _ObservedPath), Namespace);
					if (OnObservedPathValidating(value)) {
						cmd.PreValue = _ObservedPath;
						cmd.SetValue = value;
						cmd.UndoAction = (preVal) => {
							OnBeforeObservedPathChanged();
							_ObservedPath = (string)preVal;
							OnObservedPathChanged();
						};
						cmd.RedoAction = (setVal) => {
							OnBeforeObservedPathChanged();
							_ObservedPath = (string)setVal;
							OnObservedPathChanged();
						};
						// The changing notification is skipped only on the very first assignment
						// from null, so loading a path does not report a change of a value that
						// never existed.
						if (_ObservedPath != null) OnBeforeObservedPathChanged(); // Event only on change not on new assign
						_ObservedPath = value;
						OnObservedPathChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		/// <summary>
		/// The <see cref="ObservedPathValidating"/> event allows cancellation of a <see cref="ObservedPath"/> property value change.<br/>
		/// </summary>
		public event EventHandler<ValidatingEventArgs> ObservedPathValidating;

		/// <summary>Raises the <see cref="ObservedPathValidating"/> event. It is raised whenever the
		/// <see cref="ObservedPath"/> property value is going to be changed.</summary>
		protected internal virtual bool OnObservedPathValidating(string value) {
			// Every editable setting first requires a successful disconnect; if it fails the
			// change is dropped and no undo entry is added.
			if (!TryDisconnect()) return false;
			var e = new ValidatingEventArgs(value);
			if (ObservedPathValidating != null) ObservedPathValidating(this, e);
			return !e.Cancel;
		}

		/// <summary>Raises the <see cref="LoggableObject.PropertyChanging"/> event.</summary>
		protected internal virtual void OnBeforeObservedPathChanged() {
			RaisePropertyChanging("ObservedPath");
		}

		/// <summary>The <see cref="ObservedPathChanged"/> event is raised after the <see cref="ObservedPath"/> property value has changed.</summary>
		public event EventHandler ObservedPathChanged;

		/// <summary>Raises the <see cref="ObservedPathChanged"/> event, triggers the <see cref="LoggableObject.PropertyChanged"/> event and passes the path to the directory watcher.</summary>
		protected internal virtual void OnObservedPathChanged() {
			if (ObservedPathChanged != null) ObservedPathChanged(this, EventArgs.Empty);
			RaisePropertyChanged("ObservedPath", true);
			// The watcher only takes paths that exist right now; a missing folder leaves it on its
			// previous path.
			if (Directory.Exists(ObservedPath) && directoryWatcher != null)
				directoryWatcher.ObservePath = ObservedPath;
		}
		#endregion

		#region IncludeSubdirectories

		private bool _IncludeSubdirectories;
		/// <summary>Gets or sets the <see cref="IncludeSubdirectories"/> property value.</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[ResourceDisplayName("DirectoryTriggerSet.IncludeSubdirectories", null)]
		[ResourceDescription("DirectoryTriggerSet.IncludeSubdirectories", null)]
		[ResourceCategory("Directory", null)]
		public bool IncludeSubdirectories {
			get { return _IncludeSubdirectories; }
			set {
				if (_IncludeSubdirectories != value) {
					var cmd = new MeasurementCommand(String.Format("{0}.IncludeSubdirectories <{1}->{2}>", Title, value, _IncludeSubdirectories), Namespace);
					if (OnIncludeSubdirectoriesValidating(value)) {
						cmd.PreValue = _IncludeSubdirectories;
						cmd.SetValue = value;
						cmd.UndoAction = (preVal) => {
							OnBeforeIncludeSubdirectoriesChanged();
							_IncludeSubdirectories =  (bool)preVal;
							OnIncludeSubdirectoriesChanged();
						};
						cmd.RedoAction = (setVal) => {
							OnBeforeIncludeSubdirectoriesChanged();
							_IncludeSubdirectories = (bool)setVal;
							OnIncludeSubdirectoriesChanged();
						};
						OnBeforeIncludeSubdirectoriesChanged();
						_IncludeSubdirectories = value;
						OnIncludeSubdirectoriesChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		/// <summary>
		/// The <see cref="IncludeSubdirectoriesValidating"/> event allows cancellation of a <see cref="IncludeSubdirectories"/> property value change.<br/>
		/// </summary>
		public event EventHandler<ValidatingEventArgs> IncludeSubdirectoriesValidating;

		/// <summary>Raises the <see cref="IncludeSubdirectoriesValidating"/> event. It is raised whenever the
		/// <see cref="IncludeSubdirectories"/> property value is going to be changed.</summary>
		protected internal virtual bool OnIncludeSubdirectoriesValidating(bool value) {
			if (!TryDisconnect()) return false;
			var e = new ValidatingEventArgs(value);
			if (IncludeSubdirectoriesValidating != null) IncludeSubdirectoriesValidating(this, e);
			return !e.Cancel;
		}

		/// <summary>Raises the <see cref="LoggableObject.PropertyChanging"/> event.</summary>
		protected internal virtual void OnBeforeIncludeSubdirectoriesChanged() {
			RaisePropertyChanging("IncludeSubdirectories");
		}

		/// <summary>The <see cref="IncludeSubdirectoriesChanged"/> event is raised after the <see cref="IncludeSubdirectories"/> property value has changed.</summary>
		public event EventHandler IncludeSubdirectoriesChanged;

		/// <summary>Raises the <see cref="IncludeSubdirectoriesChanged"/> event, triggers the <see cref="LoggableObject.PropertyChanged"/> event and passes the value to the directory watcher.</summary>
		protected internal virtual void OnIncludeSubdirectoriesChanged() {
			if (IncludeSubdirectoriesChanged != null) IncludeSubdirectoriesChanged(this, EventArgs.Empty);
			RaisePropertyChanged("IncludeSubdirectories", true);
			if (directoryWatcher != null)
				directoryWatcher.IncludeSubDirectories = IncludeSubdirectories;
		}
		#endregion

		#region UseServerFileSystem
		private bool _UseServerFileSystem;
		/// <summary>Gets or sets the <see cref="UseServerFileSystem"/> property value.</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[Visible(true)]
		[ResourceDescription("TriggerGroup.UseServerFileSystem", null)]
		[ResourceCategory("Directory", null)]
		[ResourceDisplayName("TriggerGroup.UseServerFileSystem", null)]
		public bool UseServerFileSystem {
			get { return _UseServerFileSystem; }
			set {
				if (_UseServerFileSystem != value) {
					var cmd = new MeasurementCommand(String.Format("{0}.UseServerFileSystem <{1}->{2}>", Title, value, _UseServerFileSystem), Namespace);
					if (OnUseServerFileSystemValidating(value)) {
						cmd.PreValue = _UseServerFileSystem;
						cmd.SetValue = value;
						cmd.UndoAction = (preVal) => {
							OnBeforeUseServerFileSystemChanged();
							_UseServerFileSystem =  (bool)preVal;
							OnUseServerFileSystemChanged();
						};
						cmd.RedoAction = (setVal) => {
							OnBeforeUseServerFileSystemChanged();
							_UseServerFileSystem = (bool)setVal;
							OnUseServerFileSystemChanged();
						};
						OnBeforeUseServerFileSystemChanged();
						_UseServerFileSystem = value;
						OnUseServerFileSystemChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		/// <summary>
		/// The <see cref="UseServerFileSystemValidating"/> event allows cancellation of a <see cref="UseServerFileSystem"/> property value change.<br/>
		/// </summary>
		public event EventHandler<ValidatingEventArgs> UseServerFileSystemValidating;

		/// <summary>Raises the <see cref="UseServerFileSystemValidating"/> event. It is raised whenever the
		/// <see cref="UseServerFileSystem"/> property value is going to be changed.</summary>
		protected internal virtual bool OnUseServerFileSystemValidating(bool value) {
			if (!TryDisconnect()) return false;
			var e = new ValidatingEventArgs(value);
			if (UseServerFileSystemValidating != null) UseServerFileSystemValidating(this, e);
			return !e.Cancel;
		}

		/// <summary>Raises the <see cref="LoggableObject.PropertyChanging"/> event.</summary>
		protected internal virtual void OnBeforeUseServerFileSystemChanged() {
			RaisePropertyChanging("UseServerFileSystem");
		}

		/// <summary>The <see cref="UseServerFileSystemChanged"/> event is raised after the <see cref="UseServerFileSystem"/> property value has changed.</summary>
		public event EventHandler UseServerFileSystemChanged;

		/// <summary>Raises the <see cref="UseServerFileSystemChanged"/> event, triggers the <see cref="LoggableObject.PropertyChanged"/> event and signals that the property attributes changed.</summary>
		protected internal virtual void OnUseServerFileSystemChanged() {
			if (UseServerFileSystemChanged != null) UseServerFileSystemChanged(this, EventArgs.Empty);
			RaisePropertyChanged("UseServerFileSystem", true);
			// Switching between local and server file system changes which properties are shown,
			// so the property grid must reread its attributes.
			OnPropertyAttributesChanged();
		}
		#endregion

		#region ObservedSystemExchange
		/// <summary>
		/// Describes the xml tag to store a net ID
		/// </summary>
		[Browsable(false)]
		[XmlIgnore]
		public string ObservedSystemExchange
		{
			get
			{
				// Returns an empty string instead of null so serialization always writes a value.
				if (ObservedSystem == null)
					return String.Empty;

				return ObservedSystem.ToString();
			}
			set
			{
				// Every assignment builds a new net ID and runs through the undoable setter,
				// including during deserialization.
				ObservedSystem = new AmsNetId(value);
			}
		}
		#endregion

		#region ObservedSystem
		private AmsNetId _ObservedSystem;
		/// <summary>Gets or sets the observed target system.</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[Visible(true)]
		[ResourceDescription("DirectoryTriggerSet.ObservedSystem", null)]
		[ResourceCategory("Directory", null)]
		[ResourceDisplayName("DirectoryTriggerSet.ObservedSystem", null)]
		[TypeConverter(typeof(DirectoryTargetNetIdConverter))]
		public AmsNetId ObservedSystem {
			set {
				if (_ObservedSystem != value) {
					var cmd = new MeasurementCommand(String.Format("{0}.ObservedSystem <{1}->{2}>", Title, value, _ObservedSystem), Namespace);
					if (OnObservedSystemValidating(value)) {
						cmd.PreValue = _ObservedSystem;
						cmd.SetValue = value;
						cmd.UndoAction = (preVal) => {
							OnBeforeObservedSystemChanged();
							_ObservedSystem =  (AmsNetId)preVal;
							OnObservedSystemChanged();
						};
						cmd.RedoAction = (setVal) => {
							OnBeforeObservedSystemChanged();
							_ObservedSystem = (AmsNetId)setVal;
							OnObservedSystemChanged();
						};
						// As with the path, the changing notification is skipped when the first
						// system is assigned over null.
						if (_ObservedSystem != null) OnBeforeObservedSystemChanged(); // Event only on change not on new assign
						_ObservedSystem = value;
						OnObservedSystemChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
			get { return _ObservedSystem; }
		}

		/// <summary>
		/// The <see cref="ObservedSystemValidating"/> event allows cancellation of a <see cref="ObservedSystem"/> property value change.<br/>
		/// </summary>
		public event EventHandler<ValidatingEventArgs> ObservedSystemValidating;

		/// <summary>Raises the <see cref="ObservedSystemValidating"/> event. It is raised whenever the
		/// <see cref="ObservedSystem"/> property value is going to be changed.</summary>
		protected internal virtual bool OnObservedSystemValidating(AmsNetId value) {
			if (!TryDisconnect()) return false;
			var e = new ValidatingEventArgs(value);
			if (ObservedSystemValidating != null) ObservedSystemValidating(this, e);
			return !e.Cancel;
		}

		/// <summary>Raises the <see cref="LoggableObject.PropertyChanging"/> event.</summary>
		protected internal virtual void OnBeforeObservedSystemChanged() {
			RaisePropertyChanging("ObservedSystem");
		}

		/// <summary>The <see cref="ObservedSystemChanged"/> event is raised after the <see cref="ObservedSystem"/> property value has changed.</summary>
		public event EventHandler ObservedSystemChanged;

		/// <summary>Raises the <see cref="ObservedSystemChanged"/> event and triggers the <see cref="LoggableObject.PropertyChanged"/> event.</summary>
		protected internal virtual void OnObservedSystemChanged() {
			if (ObservedSystemChanged != null) ObservedSystemChanged(this, EventArgs.Empty);
			RaisePropertyChanged("ObservedSystem", true);
		}
		#endregion

		/// <summary>
		/// Raised when the file is released.
		/// </summary>
		public event EventHandler<ImageTriggerReleaseArgs> TriggerReleased;

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryTriggerSet"/> class.
		/// </summary>
		public DirectoryTriggerSet()
			: base() {
			// The backing field is set directly so construction adds no undo entry and raises no
			// change event.
			_IncludeSubdirectories = true;
			// Goes through the setter, which asks to disconnect and may add an undo entry; the
			// value is already false, so the equality check normally makes this a no-op.
			UseServerFileSystem = false;
			Name = Properties.Resource.DirectoryTriggerSet_DirectoryTriggerSet_Directory_Triggerset;
		}

		/// <summary>
		/// Copyconstructor for <see cref="DirectoryTriggerSet"/>
		/// return a copy of an DirectoryTriggerSet object
		/// </summary>
		/// <param name="dts"></param>
		public DirectoryTriggerSet(DirectoryTriggerSet dts)
			: base(dts) {
		}
		#endregion

		#region Watcher-Control
		/// <summary>
		/// Starts the dir watcher
		/// </summary>
		internal void StartWatching() {
			// Server-side observation is done by the controller, so no local watcher is started
			// then.
			if (!UseServerFileSystem) {
				if (directoryWatcher == null)
					InitWatcher();
				directoryWatcher.StartWatching();
			}
		}

		/// <summary>
		/// Stops the dir watcher
		/// </summary>
		internal void StopWatching() {
			if(directoryWatcher != null) directoryWatcher.StopWatching();
		}
		#endregion

		#region "Overrides"

		/// <summary>Sets all persistent values of the measurement nameable object with the ones of the object <see cref="_SetCopy">_SetCopy</see> copies and does nothing more.</summary>
		/// <param name="org"></param>
		protected override void _SetCopy(MeasurementMemberBase org) {
			base._SetCopy(org);

			if (org is DirectoryTriggerSet) {
				var dirSet = (DirectoryTriggerSet)org;

				// Backing fields are copied directly so a copy raises no events, adds no undo
				// entries and leaves the watcher alone.
				_ObservedPath = dirSet.ObservedPath;
				_IncludeSubdirectories = dirSet.IncludeSubdirectories;
				_UseServerFileSystem = dirSet.UseServerFileSystem;
				_ObservedSystem = dirSet.ObservedSystem;
			}
		}

		private void DirSet_ImageReleased(object sender, ReleasedImageArgs e) {
			// Server-side images come with a parsed timestamp; only the offset is added, unlike
			// local files whose names are parsed here.
			Int64 time = e.TimeStamp + _timeOffset; // timeOffset is releative to record start
			if (TimeInsideRecord != null) {
				// A release is forwarded only from a single trigger set, since its group handle
				// goes into the event arguments.
				TcAdsScopeClientSingleTriggerSet set = sender as TcAdsScopeClientSingleTriggerSet;
				if (set != null) {
					if (TimeInsideRecord(time)) {
						TriggerReleased?.Invoke(this, new RemoteImageTriggerReleaseArgs(e.ImagePath, time, set.GroupHandle));
					}
				}
			}
		}

		private void Watcher_Created(object sender, FileSystemEventArgs e) {
			// Short pause after the file appears, before the release is reported, so the writer
			// can finish with the new file.
			Thread.Sleep(200);
			// Files whose names do not match the prefix_number pattern give null and are ignored.
			Int64? time = ConvertTriggerImageTimestamp(Path.GetFileNameWithoutExtension(e.Name));
			if (time != null) {
				time += _timeOffset;
				if (TimeInsideRecord != null) {
					if (TimeInsideRecord(time.Value)) {
						TriggerReleased?.Invoke(this, new ImageTriggerReleaseArgs(e.FullPath, time.Value));
					}
				}
			}
		}

		public override void UpdatePropertyAttributes() {
			base.UpdatePropertyAttributes();
			// All four observation settings are locked whenever the object cannot be disconnected.
			SetReadOnly(!InteractionHelper.IsDisconnectableState(this), "ObservedPath", "IncludeSubdirectories", "UseServerFileSystem", "ObservedSystem");
			// The target system only matters, and is only shown, when the server file system is
			// used.
			SetBrowsable(UseServerFileSystem, "ObservedSystem");
		}

		/// <summary>
		/// Raises the <see cref="EventBeforeStateChanged">before state changed event</see> and allows you to implement actions that should be taken before the <see cref="StatefulObject.State"/> property value changes to the given state.
		/// </summary>
		protected override void OnBeforeProjectStateChanged() {
			base.OnBeforeProjectStateChanged();
			OnPropertyAttributesChanged();
		}

		/// <summary>
		/// Prepaires the action that should take place between two <see cref="LoggableObject">loggable objects</see> that were dropped on each other.<br/>
		/// This method should not take any action, it should only set the <see cref="LoggableObject.InteractionType"/> property value that defines the type of interaction that will take place and it should call the <see cref="LoggableObject.Prepaire(object)">Prepaire</see> method when a interaction should take place.
		/// </summary>
		/// <param name="Element">The element that was dragged and dropped on this object.</param>
		protected override InteractionType _PrepaireInteraction(object Element, uint KeyState) {
			var s = Element as string;
			if (s != null) {
				// Only paths to directories that exist accept a drop; anything else falls back to
				// the base behaviour.
				if (InteractionHelper.GetStringType(s) == StringType.ExistingDirectoryPath) {
					return InteractionType.Link;
				}
			}
			return base._PrepaireInteraction(Element, KeyState);
		}

		protected override void _Link(List<object> Elements) {
			foreach (var e in Elements) {
				var s = e as string;
				if (s != null) {
					// The first string dropped becomes the observed path and the rest are ignored.
					ObservedPath = s;
					return;
				}
			}
			base._Link(Elements);
		}

		protected override void OnBeforeClientTriggerSetChanged() {
			base.OnBeforeClientTriggerSetChanged();
			if (ClientTriggerSet != null) {
				var dirSet = ClientTriggerSet as TcAdsScopeClientSingleTriggerSet_Directory;
				if (dirSet != null) {
					// Unsubscribe before the client set is replaced so the old set stops
					// delivering images here.
					dirSet.ImageReleased -= DirSet_ImageReleased;
				}
			}
		}

		protected override void OnClientTriggerSetChanged() {
			base.OnClientTriggerSetChanged();
			if (ClientTriggerSet != null) {
				var dirSet = ClientTriggerSet as TcAdsScopeClientSingleTriggerSet_Directory;
				if (dirSet != null) {
					dirSet.ImageReleased += DirSet_ImageReleased;
				}
			}
		}

		/// <summary>
		/// Inits and attaches an FileWatcher.
		/// </summary>
		private void InitWatcher() {
			// The watcher takes the path and subdirectory flag as they are now; later changes
			// reach it through the change handlers.
			directoryWatcher = new DirectoryWatcher(ObservedPath, IncludeSubdirectories);
			directoryWatcher.CreatedFile += Watcher_Created;
		}

		/// <summary>
		/// Raises the <see cref="EventStateChanged">state changed event</see><br/>
		/// Creates the directory watcher while the scope is online or running and releases it otherwise.
		/// </summary>
		protected override void OnProjectStateChanged() {
			base.OnProjectStateChanged();

			// The watcher exists only from Online through Running and only for local observation;
			// outside that range it is stopped, detached and disposed.
			if (ScopeState >= ScopeViewState.Connected &&
				ScopeState <= ScopeViewState.Running &&
				directoryWatcher == null &&
				!UseServerFileSystem) {
				InitWatcher();
			} else if (ScopeState < ScopeViewState.Connected ||
				ScopeState > ScopeViewState.Running) {
				if (directoryWatcher != null) {
					directoryWatcher.StopWatching();
					directoryWatcher.CreatedFile -= Watcher_Created;
					directoryWatcher.Dispose();
					directoryWatcher = null;
				}
			}
		}

		/// <summary>
		/// Converts the string timestamp from the scope pattern to an Int64.
		/// </summary>
		/// <param name="imageName"></param>
		/// <returns></returns>
		public static Int64? ConvertTriggerImageTimestamp(string imageName) {
			// Expects exactly one underscore, e.g. "DC_123456"; "TC" values are taken as they are,
			// "DC" and "PLC" are converted to the same time base, and any other prefix keeps the
			// raw number.
			if (!imageName.Contains("_"))
				return null;
			string[] parts = imageName.Split('_');
			if (parts.Length != 2)
				return null;
			Int64 timestamp;
			if (Int64.TryParse(parts[1], out timestamp)) {
				switch (parts[0].ToUpper()) {
					case "TC":
						//nothing to do
						break;
					case "DC":
						// The parsed value is signed, so a negative number wraps around when cast
						// to unsigned.
						timestamp = TimeNDateConversions.DcToTcTime((UInt64)timestamp);
						break;
					case "PLC":
						timestamp = TimeNDateConversions.PlcToTcTime((UInt64)timestamp);
						break;
				}
			} else {
				return null;
			}
			return timestamp;
		}

		public void BindToGroup(IClientTriggerGroup TriggerGroup, bool reattach = false) {
			try {
				if (Enabled && UseServerFileSystem) {
					if (!reattach) {
						// A fresh bind passes uint.MaxValue for both handles; reattaching passes
						// the stored handles to rebind the existing server objects.
						ClientTriggerSet = TriggerGroup.AddSingleTriggerSet(
							ObservedSystem,
							ObservedPath,
							IncludeSubdirectories,
							uint.MaxValue,
							uint.MaxValue);
					} else {
						ClientTriggerSet = TriggerGroup.AddSingleTriggerSet(
						ObservedSystem,
						ObservedPath,
						IncludeSubdirectories,
						ClientTriggerHandle,
						GroupHandle);
					}
					// Handles are stored so a later reattach can reuse them.
					ClientTriggerHandle = ClientTriggerSet.Handle;
					GroupHandle = ClientTriggerSet.GroupHandle;
				}
			} catch (Exception e) {
				Errorhandler(e);
			}
		}
		#endregion
	}
}
