/*
 * Holds the trigger-group settings of TriggerGroup as properties whose changes can be vetoed and
 * undone. Each setter ignores an unchanged value, builds a MeasurementCommand labelled with the
 * title and the new and old values, and asks a virtual validating hook that raises a cancellable
 * event. For the trigger timing, pre- and post-trigger usage, save length and enable settings,
 * that hook first calls TryDisconnect. An accepted change stores undo and redo delegates on the
 * command and writes the backing field between a changing and a changed notification. The command
 * is then appended to the shared UndoRedoManager.Instance. Some changed hooks add side effects:
 * pushing the chart setting to the client group, refreshing property attributes or refreshing the
 * icon.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Drawing.Design;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Measurement.Scope.API.Converter;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.Scope.API.Model
{
    public partial class TriggerGroup : ScopeMemberContainerBase
	{
	
		/// <summary>
		///<para>Description:[Usage]: Releases a blocked transfer.  [Range of values]: TRUE = releases the transfer, FALSE = does not release the transfer</para>
		///</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(false)]
		[ResourceDisplayName("TriggerGroup.IsReleased")]
		[ResourceDescription("TriggerGroup.IsReleased")]
		[ResourceCategory("Misc")]
		public bool IsReleased {
			// Returns the backing field directly. Browsable(false) keeps the property out of the
			// property grid, but code can still set it and the change still gets full undo
			// support.
			get {
				return _isReleased;
			}
			// Assigning a value equal to the current one returns at once, so no command is
			// recorded and no event fires; redundant assignments never reach the undo history.
			set {
				if (_isReleased !=  value) {
					// The label puts the new value first and the old one second: with Title "TG1"
					// and a change from false to true it reads "TG1.IsReleased <True->False>". The
					// command is built before validation and is simply dropped if validation
					// refuses.
					MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.IsReleased <{1}->{2}>", Title, value, _isReleased), Namespace);
					// Only an accepted value reaches the lines below; on refusal the field, the
					// events and the undo history all stay as they were.
					if (OnIsReleasedValidating(value)) {
						// PreValue and SetValue hold the old and new values as objects. The
						// delegates below cast the object they are handed back to bool, so the
						// stored values must keep that type.
						cmd.PreValue = _isReleased;
						cmd.SetValue = value;
						// Undo and redo replay the same changing and changed notifications as a
						// direct set but skip OnIsReleasedValidating, so subscribers cannot veto
						// an undone or redone change.
						cmd.UndoAction = delegate (object preVal){
							OnBeforeIsReleasedChanged();
							_isReleased = (bool) preVal;
							OnIsReleasedChanged();
						};
						cmd.RedoAction = delegate (object setVal){
							OnBeforeIsReleasedChanged();
							_isReleased = (bool) setVal;
							OnIsReleasedChanged();
						};
						// The changing notification must come before the write and the changed one
						// after it, so listeners see the old value first and the new one
						// afterwards.
						OnBeforeIsReleasedChanged();
						_isReleased = value;
						OnIsReleasedChanged();
						// The command is appended only after the new value is stored and
						// announced; if a changed handler throws, nothing is recorded for undo.
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		/// <summary>
		/// Boxes the candidate into a ValidatingEventArgs and lets subscribers veto it. Every
		/// handler receives the same args object, so the Cancel value left after the last handler
		/// decides. With no subscribers the value is accepted.
		/// </summary>
		protected internal virtual bool OnIsReleasedValidating(bool value) {
			ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);
			if (IsReleasedValidating != null) {
				IsReleasedValidating(this, eventArgs);
			}
			return !eventArgs.Cancel;
		}

		/// <summary>
		/// Subscribers set Cancel on the args to refuse an IsReleased change before anything is
		/// stored.
		/// </summary>
		public event EventHandler<ValidatingEventArgs> IsReleasedValidating;

		/// <summary>
		/// Raises the base class's property-changing notification before the field is written, both
		/// on a direct set and on undo or redo.
		/// </summary>
		protected internal virtual void OnBeforeIsReleasedChanged() {
			RaisePropertyChanging("IsReleased");
		}

		/// <summary>
		/// Raised on direct sets and on undo and redo alike, each time after the field already
		/// holds the new value.
		/// </summary>
		public event EventHandler IsReleasedChanged;

		/// <summary>
		/// Raises the specific IsReleasedChanged event before the general property-changed
		/// notification, so handlers of the specific event run first.
		/// </summary>
		protected internal virtual void OnIsReleasedChanged()
		{
			if (IsReleasedChanged != null) {
				IsReleasedChanged(this, EventArgs.Empty);
			}
			RaisePropertyChanged("IsReleased", true);
		}
		
		/// <summary>
		///<para>Description:[Usage]: last release time  [Range of values]:</para>
		///</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(false)]
		[ResourceDisplayName("TriggerGroup.LastRelease")]
		[XmlIgnore]
		[ResourceDescription("TriggerGroup.LastRelease")]
		[ResourceCategory("Misc")]
		public long LastRelease {
			get {
				return _LastRelease;
			}
			// Follows the same record-and-undo path as IsReleased. Because of XmlIgnore,
			// XmlSerializer leaves the value out when the group is serialized, yet changes still
			// enter the undo history.
			set {
				if (_LastRelease !=  value) {
					MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.LastRelease <{1}->{2}>", Title, value, _LastRelease), Namespace);
					if (OnLastReleaseValidating(value)) {
						cmd.PreValue = _LastRelease;
						cmd.SetValue = value;
						cmd.UndoAction = delegate (object preVal){
							OnBeforeLastReleaseChanged();
							_LastRelease = (long) preVal;
							OnLastReleaseChanged();
						};
						cmd.RedoAction = delegate (object setVal){
							OnBeforeLastReleaseChanged();
							_LastRelease = (long) setVal;
							OnLastReleaseChanged();
						};
						OnBeforeLastReleaseChanged();
						_LastRelease = value;
						OnLastReleaseChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		/// <summary>
		/// No checks of its own: any long is accepted unless a LastReleaseValidating subscriber
		/// cancels it.
		/// </summary>
		protected internal virtual bool OnLastReleaseValidating(long value) {
			ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);
			if (LastReleaseValidating != null) {
				LastReleaseValidating(this, eventArgs);
			}
			return !eventArgs.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> LastReleaseValidating;

		protected internal virtual void OnBeforeLastReleaseChanged() {
			RaisePropertyChanging("LastRelease");
		}

		public event EventHandler LastReleaseChanged;

		protected internal virtual void OnLastReleaseChanged()
		{
			if (LastReleaseChanged != null) {
				LastReleaseChanged(this, EventArgs.Empty);
			}
			// This is the only changed hook in the file that passes false as the second argument
			// to RaisePropertyChanged; what that flag controls lies in that method.
			RaisePropertyChanged("LastRelease", false);
		}
		
		/// <summary>
		///<para>Description:[Usage]: Clear the online Chart before the start of a new recording.  [Range of values]: True - Clear the Chart, False- Don't clear Chart</para>
		///</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[ResourceDescription("TriggerGroup.ClearChart")]
		[ResourceCategory("Trigger Group")]
		[ResourceDisplayName("TriggerGroup.ClearChart")]
		[Visible(true)]
		public bool ClearChart {
			get {
				return _ClearChart;
			}
			// Same pattern as the properties above; the extra behaviour sits in
			// OnClearChartChanged, which also runs on undo and redo.
			set {
				if (_ClearChart !=  value) {
					MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.ClearChart <{1}->{2}>", Title, value, _ClearChart), Namespace);
					if (OnClearChartValidating(value)) {
						cmd.PreValue = _ClearChart;
						cmd.SetValue = value;
						cmd.UndoAction = delegate (object preVal){
							OnBeforeClearChartChanged();
							_ClearChart = (bool) preVal;
							OnClearChartChanged();
						};
						cmd.RedoAction = delegate (object setVal){
							OnBeforeClearChartChanged();
							_ClearChart = (bool) setVal;
							OnClearChartChanged();
						};
						OnBeforeClearChartChanged();
						_ClearChart = value;
						OnClearChartChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		/// <summary>
		/// ClearChart has no TryDisconnect gate, so the flag can change without that call; only
		/// ClearChartValidating subscribers can refuse it.
		/// </summary>
		protected internal virtual bool OnClearChartValidating(bool value) {
			ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);
			if (ClearChartValidating != null) {
				ClearChartValidating(this, eventArgs);
			}
			return !eventArgs.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> ClearChartValidating;

		protected internal virtual void OnBeforeClearChartChanged() {
			RaisePropertyChanging("ClearChart");
		}

		public event EventHandler ClearChartChanged;

		protected internal virtual void OnClearChartChanged()
		{
			if (ClearChartChanged != null) {
				ClearChartChanged(this, EventArgs.Empty);
			}
			RaisePropertyChanged("ClearChart", true);
			// Runs after the events and the property notification, so
			// _UpdateClearChartInClientGroup sees the field value already stored. Undo and redo
			// call this hook too, so they also reach _UpdateClearChartInClientGroup with the
			// reverted or restored value.
			this._UpdateClearChartInClientGroup();
		}
		
		/// <summary>
		///<para>Description:[Usage]: Determining the trigger position in percent.  [Range of values]: -100% ... +100%</para>
		///</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[ResourceDescription("TriggerGroup.TriggerPosition")]
		[ResourceCategory("Trigger Group")]
		[ResourceDisplayName("TriggerGroup.TriggerPosition")]
		[Visible(true)]
		public int TriggerPrePercent {
			get {
				return _triggerPrePercent;
			}
			// Neither this setter nor OnTriggerPrePercentValidating checks the documented -100 to
			// +100 percent range. A value such as 150 is stored unless a
			// TriggerPrePercentValidating subscriber cancels it.
			set {
				if (_triggerPrePercent !=  value) {
					MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.TriggerPrePercent <{1}->{2}>", Title, value, _triggerPrePercent), Namespace);
					if (OnTriggerPrePercentValidating(value)) {
						cmd.PreValue = _triggerPrePercent;
						cmd.SetValue = value;
						cmd.UndoAction = delegate (object preVal){
							OnBeforeTriggerPrePercentChanged();
							_triggerPrePercent = (int) preVal;
							OnTriggerPrePercentChanged();
						};
						cmd.RedoAction = delegate (object setVal){
							OnBeforeTriggerPrePercentChanged();
							_triggerPrePercent = (int) setVal;
							OnTriggerPrePercentChanged();
						};
						OnBeforeTriggerPrePercentChanged();
						_triggerPrePercent = value;
						OnTriggerPrePercentChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		/// <summary>
		/// Unlike the time settings, the trigger position is validated without calling
		/// TryDisconnect.
		/// </summary>
		protected internal virtual bool OnTriggerPrePercentValidating(int value) {
			ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);
			if (TriggerPrePercentValidating != null) {
				TriggerPrePercentValidating(this, eventArgs);
			}
			return !eventArgs.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> TriggerPrePercentValidating;

		protected internal virtual void OnBeforeTriggerPrePercentChanged() {
			RaisePropertyChanging("TriggerPrePercent");
		}

		public event EventHandler TriggerPrePercentChanged;

		protected internal virtual void OnTriggerPrePercentChanged()
		{
			if (TriggerPrePercentChanged != null) {
				TriggerPrePercentChanged(this, EventArgs.Empty);
			}
			RaisePropertyChanged("TriggerPrePercent", true);
		}
		
		/// <summary>
		///<para>Description:[Usage]: Trigger time used when recording pre triggered data.  [Range of values]:</para>
		///</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[ResourceDescription("TriggerGroup.Pre-Trigger")]
		[ResourceCategory("Trigger Group")]
		[ResourceDisplayName("TriggerGroup.Pre-Trigger")]
		[TypeConverter(typeof(TimeSpanConverter2))]
		[Visible(true)]
		public long PretriggerTime {
			get {
				return _pretriggerTime;
			}
			// Stored as a plain long; TimeSpanConverter2 only affects how the property grid shows
			// and parses it, and the setter does no unit conversion.
			set {
				if (_pretriggerTime !=  value) {
					MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.PretriggerTime <{1}->{2}>", Title, value, _pretriggerTime), Namespace);
					if (OnPretriggerTimeValidating(value)) {
						cmd.PreValue = _pretriggerTime;
						cmd.SetValue = value;
						cmd.UndoAction = delegate (object preVal){
							OnBeforePretriggerTimeChanged();
							_pretriggerTime = (long) preVal;
							OnPretriggerTimeChanged();
						};
						cmd.RedoAction = delegate (object setVal){
							OnBeforePretriggerTimeChanged();
							_pretriggerTime = (long) setVal;
							OnPretriggerTimeChanged();
						};
						OnBeforePretriggerTimeChanged();
						_pretriggerTime = value;
						OnPretriggerTimeChanged();
						// Recorded only after the validating hook, including its TryDisconnect
						// call, accepted the value.
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		/// <summary>
		/// TryDisconnect is consulted before any subscriber; when it returns false, the change is
		/// refused without raising PretriggerTimeValidating. When it returns true but a subscriber
		/// then cancels, whatever TryDisconnect did is not reversed here.
		/// </summary>
		protected internal virtual bool OnPretriggerTimeValidating(long value) {
			bool connectState = TryDisconnect();
			if (connectState == false) {
				return false;
			}
			ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);
			if (PretriggerTimeValidating != null) {
				PretriggerTimeValidating(this, eventArgs);
			}
			return !eventArgs.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> PretriggerTimeValidating;

		protected internal virtual void OnBeforePretriggerTimeChanged() {
			RaisePropertyChanging("PretriggerTime");
		}

		public event EventHandler PretriggerTimeChanged;

		protected internal virtual void OnPretriggerTimeChanged()
		{
			if (PretriggerTimeChanged != null) {
				PretriggerTimeChanged(this, EventArgs.Empty);
			}
			RaisePropertyChanged("PretriggerTime", true);
		}

		/// <summary>
		///<para>Description:[Usage]: Trigger time used when recording post triggered data.  [Range of values]: 0...4294967296</para>
		///</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[ResourceDescription("TriggerGroup.Post-Trigger")]
		[ResourceCategory("Trigger Group")]
		[ResourceDisplayName("TriggerGroup.Post-Trigger")]
		[TypeConverter(typeof(TimeSpanConverter2))]
		[Visible(true)]
		public long PosttriggerTime {
			get {
				return _posttriggerTime;
			}
			// The documented range is not enforced in this setter; a negative value passes unless
			// TryDisconnect or a subscriber refuses it.
			set {
				if (_posttriggerTime !=  value) {
					MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.PosttriggerTime <{1}->{2}>", Title, value, _posttriggerTime), Namespace);
					if (OnPosttriggerTimeValidating(value)) {
						cmd.PreValue = _posttriggerTime;
						cmd.SetValue = value;
						cmd.UndoAction = delegate (object preVal){
							OnBeforePosttriggerTimeChanged();
							_posttriggerTime = (long) preVal;
							OnPosttriggerTimeChanged();
						};
						cmd.RedoAction = delegate (object setVal){
							OnBeforePosttriggerTimeChanged();
							_posttriggerTime = (long) setVal;
							OnPosttriggerTimeChanged();
						};
						OnBeforePosttriggerTimeChanged();
						_posttriggerTime = value;
						OnPosttriggerTimeChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		/// <summary>
		/// Same gate as OnPretriggerTimeValidating: a false result from TryDisconnect refuses the
		/// change before subscribers are asked.
		/// </summary>
		protected internal virtual bool OnPosttriggerTimeValidating(long value) {
			bool connectState = TryDisconnect();
			if (connectState == false) {
				return false;
			}
			ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);
			if (PosttriggerTimeValidating != null) {
				PosttriggerTimeValidating(this, eventArgs);
			}
			return !eventArgs.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> PosttriggerTimeValidating;

		protected internal virtual void OnBeforePosttriggerTimeChanged() {
			RaisePropertyChanging("PosttriggerTime");
		}

		public event EventHandler PosttriggerTimeChanged;

		protected internal virtual void OnPosttriggerTimeChanged()
		{
			if (PosttriggerTimeChanged != null) {
				PosttriggerTimeChanged(this, EventArgs.Empty);
			}
			RaisePropertyChanged("PosttriggerTime", true);
		}
		
		/// <summary>
		///<para>Description:[Usage]: Use Post-Trigger (True or False)  [Range of values]:</para>
		///</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[ResourceDescription("TriggerGroup.UsePost-Trigger")]
		[ResourceCategory("Trigger Group")]
		[ResourceDisplayName("TriggerGroup.UsePost-Trigger")]
		[Visible(true)]
		public bool UsePostTrigger {
			get {
				return _UsePostTrigger;
			}
			set {
				if (_UsePostTrigger !=  value) {
					MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.UsePostTrigger <{1}->{2}>", Title, value, _UsePostTrigger), Namespace);
					if (OnUsePostTriggerValidating(value)) {
						cmd.PreValue = _UsePostTrigger;
						cmd.SetValue = value;
						cmd.UndoAction = delegate (object preVal){
							OnBeforeUsePostTriggerChanged();
							_UsePostTrigger = (bool) preVal;
							OnUsePostTriggerChanged();
						};
						cmd.RedoAction = delegate (object setVal){
							OnBeforeUsePostTriggerChanged();
							_UsePostTrigger = (bool) setVal;
							OnUsePostTriggerChanged();
						};
						OnBeforeUsePostTriggerChanged();
						_UsePostTrigger = value;
						OnUsePostTriggerChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		/// <summary>
		/// Switching post-trigger use on or off goes through the same TryDisconnect gate as the
		/// timing values.
		/// </summary>
		protected internal virtual bool OnUsePostTriggerValidating(bool value) {
			bool connectState = TryDisconnect();
			if (connectState == false) {
				return false;
			}
			ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);
			if (UsePostTriggerValidating != null) {
				UsePostTriggerValidating(this, eventArgs);
			}
			return !eventArgs.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> UsePostTriggerValidating;

		protected internal virtual void OnBeforeUsePostTriggerChanged() {
			RaisePropertyChanging("UsePostTrigger");
		}

		public event EventHandler UsePostTriggerChanged;

		protected internal virtual void OnUsePostTriggerChanged()
		{
			if (UsePostTriggerChanged != null) {
				UsePostTriggerChanged(this, EventArgs.Empty);
			}
			RaisePropertyChanged("UsePostTrigger", true);
			// Unlike the timing properties, this hook also calls OnPropertyAttributesChanged after
			// the notifications, on undo and redo as well, so attribute consumers are told to
			// refresh whenever the flag flips.
			OnPropertyAttributesChanged();
		}
		
		/// <summary>
		///<para>Description:[Usage]: Use Pre-Trigger (True or False)  [Range of values]:</para>
		///</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[ResourceDescription("TriggerGroup.UsePre-Trigger")]
		[ResourceCategory("Trigger Group")]
		[ResourceDisplayName("TriggerGroup.UsePre-Trigger")]
		[Visible(true)]
		public bool UsePreTrigger {
			get {
				return _UsePreTrigger;
			}
			set {
				if (_UsePreTrigger !=  value) {
					MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.UsePreTrigger <{1}->{2}>", Title, value, _UsePreTrigger), Namespace);
					if (OnUsePreTriggerValidating(value)) {
						cmd.PreValue = _UsePreTrigger;
						cmd.SetValue = value;
						cmd.UndoAction = delegate (object preVal){
							OnBeforeUsePreTriggerChanged();
							_UsePreTrigger = (bool) preVal;
							OnUsePreTriggerChanged();
						};
						cmd.RedoAction = delegate (object setVal){
							OnBeforeUsePreTriggerChanged();
							_UsePreTrigger = (bool) setVal;
							OnUsePreTriggerChanged();
						};
						OnBeforeUsePreTriggerChanged();
						_UsePreTrigger = value;
						OnUsePreTriggerChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		/// <summary>
		/// Mirrors OnUsePostTriggerValidating: TryDisconnect first, then the cancellable event.
		/// </summary>
		protected internal virtual bool OnUsePreTriggerValidating(bool value) {
			bool connectState = TryDisconnect();
			if (connectState == false) {
				return false;
			}
			ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);
			if (UsePreTriggerValidating != null) {
				UsePreTriggerValidating(this, eventArgs);
			}
			return !eventArgs.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> UsePreTriggerValidating;

		protected internal virtual void OnBeforeUsePreTriggerChanged() {
			RaisePropertyChanging("UsePreTrigger");
		}

		public event EventHandler UsePreTriggerChanged;

		protected internal virtual void OnUsePreTriggerChanged()
		{
			if (UsePreTriggerChanged != null) {
				UsePreTriggerChanged(this, EventArgs.Empty);
			}
			RaisePropertyChanged("UsePreTrigger", true);
			// Same attribute refresh as UsePostTrigger, run after the general property
			// notification.
			OnPropertyAttributesChanged();
		}
		
		/// <summary>
		///<para>Description:[Usage]: The time interval after which a new file will be created when saving the measurement data.  [Range of values]: 0...4294967296</para>
		///</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[ResourceDescription("TriggerGroup.RecordTime")]
		[ResourceCategory("Trigger Group")]
		[ResourceDisplayName("TriggerGroup.RecordTime")]
		[TypeConverter(typeof(TimeSpanConverter2))]
		[Visible(true)]
		public long SubSaveLength {
			get {
				return _subSaveLength;
			}
			set {
				if (_subSaveLength !=  value) {
					MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.SubSaveLength <{1}->{2}>", Title, value, _subSaveLength), Namespace);
					if (OnSubSaveLengthValidating(value)) {
						cmd.PreValue = _subSaveLength;
						cmd.SetValue = value;
						cmd.UndoAction = delegate (object preVal){
							OnBeforeSubSaveLengthChanged();
							_subSaveLength = (long) preVal;
							OnSubSaveLengthChanged();
						};
						cmd.RedoAction = delegate (object setVal){
							OnBeforeSubSaveLengthChanged();
							_subSaveLength = (long) setVal;
							OnSubSaveLengthChanged();
						};
						OnBeforeSubSaveLengthChanged();
						_subSaveLength = value;
						OnSubSaveLengthChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		/// <summary>
		/// Values below 10000000 are not just rejected: the hook re-enters the SubSaveLength setter
		/// with 10000000 and returns false, so the outer assignment records nothing. Example:
		/// setting 5000000 while the field holds 20000000 starts a nested set to 10000000, which
		/// passes this check, goes through TryDisconnect and subscribers, and is recorded as its
		/// own command. If the field already held 10000000, the nested set stops at the equality
		/// check.
		/// </summary>
		protected internal virtual bool OnSubSaveLengthValidating(long value) {
			if (value < 10000000) {
				// The nested set runs this hook again with 10000000, which is not below the limit,
				// so the recursion ends after one level.
				this.SubSaveLength = 10000000;
				return false;
			}
			// The minimum is applied before TryDisconnect, so a too-small value reaches that call
			// only through the nested set.
			bool connectState = TryDisconnect();
			if (connectState == false) {
				return false;
			}
			ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);
			if (SubSaveLengthValidating != null) {
				SubSaveLengthValidating(this, eventArgs);
			}
			return !eventArgs.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> SubSaveLengthValidating;

		protected internal virtual void OnBeforeSubSaveLengthChanged() {
			RaisePropertyChanging("SubSaveLength");
		}

		public event EventHandler SubSaveLengthChanged;

		protected internal virtual void OnSubSaveLengthChanged()
		{
			if (SubSaveLengthChanged != null) {
				SubSaveLengthChanged(this, EventArgs.Empty);
			}
			RaisePropertyChanged("SubSaveLength", true);
		}
		
		/// <summary>
		///<para>Description:[Usage]: Path nonly.  [Range of values]: Any valid path description</para>
		///</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[ResourceDescription("TriggerGroup.SavePath")]
		[ResourceCategory("Trigger Group")]
		[ResourceDisplayName("TriggerGroup.SavePath")]
		[Visible(true)]
		[TypeConverter(typeof(PathEditor))]
		public string SubSavePath {
			get {
				return _subSavePath;
			}
			set {
				// Strings compare by value here, so assigning an equal path held in another string
				// instance does nothing; null and an empty string count as different.
				if (_subSavePath !=  value) {
					// The label embeds the raw paths, and String.Format prints a null path as
					// empty text.
					MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.SubSavePath <{1}->{2}>", Title, value, _subSavePath), Namespace);
					if (OnSubSavePathValidating(value)) {
						cmd.PreValue = _subSavePath;
						cmd.SetValue = value;
						cmd.UndoAction = delegate (object preVal){
							OnBeforeSubSavePathChanged();
							_subSavePath = (string) preVal;
							OnSubSavePathChanged();
						};
						cmd.RedoAction = delegate (object setVal){
							OnBeforeSubSavePathChanged();
							_subSavePath = (string) setVal;
							OnSubSavePathChanged();
						};
						// On a direct set, the changing step, including SubSavePathChanging, runs
						// only when a path was already stored. A first assignment from null raises
						// just the changed notifications, while undo and redo above call
						// OnBeforeSubSavePathChanged unconditionally.
						if (_subSavePath != null) {
							OnBeforeSubSavePathChanged();
						}
						_subSavePath = value;
						OnSubSavePathChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		/// <summary>
		/// Any string, including null, is accepted unless a subscriber cancels; this hook runs no
		/// TryDisconnect gate and no path syntax check.
		/// </summary>
		protected internal virtual bool OnSubSavePathValidating(string value) {
			ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);
			if (SubSavePathValidating != null) {
				SubSavePathValidating(this, eventArgs);
			}
			return !eventArgs.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> SubSavePathValidating;

		public event EventHandler SubSavePathChanging;

		/// <summary>
		/// SubSavePath is the only property here with its own public changing event, raised before
		/// the general property-changing notification.
		/// </summary>
		protected internal virtual void OnBeforeSubSavePathChanged() {
			if (SubSavePathChanging != null) {
				SubSavePathChanging(this, EventArgs.Empty);
			}
			RaisePropertyChanging("SubSavePath");
		}

		public event EventHandler SubSavePathChanged;

		protected internal virtual void OnSubSavePathChanged()
		{
			if (SubSavePathChanged != null) {
				SubSavePathChanged(this, EventArgs.Empty);
			}
			RaisePropertyChanged("SubSavePath", true);
		}
		
		/// <summary>
		///<para>Description:[Usage]: Enable / Disable the trigger.  [Range of values]: True / False</para>
		///</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
        [ResourceDisplayName("TriggerGroup.Enabled")]
        [ResourceDescription("TriggerGroup.Enabled")]
		[ResourceCategory("Trigger Group")]
		public bool Enabled {
			get {
				return _enabled;
			}
			set {
				if (_enabled !=  value) {
					MeasurementCommand cmd = new MeasurementCommand(String.Format("{0}.Enabled <{1}->{2}>", Title, value, _enabled), Namespace);
					if (OnEnabledValidating(value)) {
						cmd.PreValue = _enabled;
						cmd.SetValue = value;
						cmd.UndoAction = delegate (object preVal){
							OnBeforeEnabledChanged();
							_enabled = (bool) preVal;
							OnEnabledChanged();
						};
						cmd.RedoAction = delegate (object setVal){
							OnBeforeEnabledChanged();
							_enabled = (bool) setVal;
							OnEnabledChanged();
						};
						OnBeforeEnabledChanged();
						_enabled = value;
						OnEnabledChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		/// <summary>
		/// Enabling or disabling goes through the TryDisconnect gate first, so a false result
		/// leaves the trigger state and the undo history untouched.
		/// </summary>
		protected internal virtual bool OnEnabledValidating(bool value) {
			bool connectState = TryDisconnect();
			if (connectState == false) {
				return false;
			}
			ValidatingEventArgs eventArgs = new ValidatingEventArgs(value);
			if (EnabledValidating != null) {
				EnabledValidating(this, eventArgs);
			}
			return !eventArgs.Cancel;
		}

		public event EventHandler<ValidatingEventArgs> EnabledValidating;

		protected internal virtual void OnBeforeEnabledChanged() {
			RaisePropertyChanging("Enabled");
		}

		public event EventHandler EnabledChanged;

		protected internal virtual void OnEnabledChanged()
		{
			if (EnabledChanged != null) {
				EnabledChanged(this, EventArgs.Empty);
			}
			RaisePropertyChanged("Enabled", true);
		    // RefreshIcon runs after every applied, undone or redone change of Enabled, once
		    // subscribers and property listeners have seen the new value.
		    RefreshIcon();
		}
	}


}
