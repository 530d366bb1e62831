using System;
using System.Collections.Generic;
using System.ComponentModel;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;

namespace TwinCAT.Measurement.Scope.API.Model
{
	public abstract class ServerTriggerSet : TriggerSet
	{
		#region Constructors
		public ServerTriggerSet()
			: base() {
		}
		public ServerTriggerSet(ServerTriggerSet org)
			: base(org) {
		}
		#endregion

		/// <summary>
		/// Supplies the lowest scope state from which manual release is offered; without it, Record
		/// is used.
		/// </summary>
		internal delegate ScopeViewState DelGetMinScopeState();
		internal DelGetMinScopeState GetMinScopeState;

		#region CombineOption
		private TriggerCombineOptions _combineOption;

		/// <summary>Gets or sets the <see cref="CombineOption"/> property value.</summary>
		[RefreshProperties(RefreshProperties.All)]
		[ReadOnly(false)]
		[Browsable(true)]
		[ResourceDescription("ChannelTriggerSet.Combine", null)]
		[ResourceCategory("Common", null)]
		[ResourceDisplayName("ChannelTriggerSet.Combine", null)]
		public TriggerCombineOptions CombineOption {
			get { return _combineOption; }
			set {
				if (_combineOption != value) {
					var cmd = new MeasurementCommand(String.Format("{0}.CombineOption <{1}->{2}>", Title, value, _combineOption), Namespace);
					if (OnCombineOptionValidating(value)) {
						cmd.PreValue = _combineOption;
						cmd.SetValue = value;
						cmd.UndoAction = (preVal) => {
							OnBeforeCombineOptionChanged();
							_combineOption = (TriggerCombineOptions)preVal;
							OnCombineOptionChanged();
						};
						cmd.RedoAction = (setVal) => {
							OnBeforeCombineOptionChanged();
							_combineOption = (TriggerCombineOptions)setVal;
							OnCombineOptionChanged();
						};
						OnBeforeCombineOptionChanged();
						_combineOption = value;
						OnCombineOptionChanged();
						UndoRedoManager.Instance.Append(cmd);
					}
				}
			}
		}

		/// <summary>
		/// The <see cref="CombineOptionValidating"/> event allows cancellation of a <see cref="CombineOption"/> property value change.<br/>
		/// </summary>
		public event EventHandler<ValidatingEventArgs> CombineOptionValidating;

		/// <summary>Raises the <see cref="CombineOptionValidating"/> event. It is raised whenever the
		/// <see cref="CombineOption"/> property value is going to be changed.</summary>
		protected internal virtual bool OnCombineOptionValidating(TriggerCombineOptions value) {
			if (!TryDisconnect()) return false;
			var e = new ValidatingEventArgs(value);
			if (CombineOptionValidating != null) CombineOptionValidating(this, e);
			return !e.Cancel;
		}

		/// <summary>Raises the <see cref="LoggableObject.PropertyChanging"/> event.</summary>
		protected internal virtual void OnBeforeCombineOptionChanged() {
			RaisePropertyChanging("CombineOption");
		}

		/// <summary>The <see cref="CombineOptionChanged"/> event is raised after the <see cref="CombineOption"/> property value has changed.</summary>
		public event EventHandler CombineOptionChanged;

		/// <summary>Raises the <see cref="CombineOptionChanged"/> event and triggers the <see cref="LoggableObject.PropertyChanged"/> event.</summary>
		protected internal virtual void OnCombineOptionChanged() {
			if (CombineOptionChanged != null) CombineOptionChanged(this, EventArgs.Empty);
			RaisePropertyChanged("CombineOption", true);
		}
		#endregion

		#region ManualTriggerRelease
		private ScopeViewState _GetMinManTrigReleaseScopeState() {
			if (GetMinScopeState == null) return ScopeViewState.Record;
			return GetMinScopeState();
		}
		private bool _IsManualTriggerReleaseEnabled() {
			// Manual release is offered only from that minimum state through Running.
			if (ScopeState > ScopeViewState.Running)
				return false;
			if (ScopeState < _GetMinManTrigReleaseScopeState())
				return false;
			return true;
		}

		/// <summary>
		/// Method to manually set release states
		/// </summary>
		/// <param name="Released"></param>
		public void ManualSetReleased(bool Released) {
			if (ClientTriggerSet != null) {
				ClientTriggerSet.ManualSetReleased(Released);
			}
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Raises the <see cref="EventStateChanged">state changed event</see> and allows you to implement actions that should be taken after the <see cref="StatefulObject.State"/> property value changed.
		/// </summary>
		protected override void OnProjectStateChanged() {
			base.OnProjectStateChanged();
			OnPropertyAttributesChanged();
		}

		public override MenuCommand[] GetCommands() {
			List<MenuCommand> commands = new List<MenuCommand>(base.GetCommands());

			commands.Add(new MenuCommand(
				"ManualTriggerRelease",
				(o) => {
					// Flips the current release state each time it runs.
					ManualSetReleased(!IsReleased);
				},
				_IsManualTriggerReleaseEnabled(),
				true,
				false));

			return commands.ToArray();
		}

		/// <summary>
		/// Copies all settings of one <see cref="ServerTriggerSet"/> to another one.
		/// </summary>
		/// <param name="org"></param>
		protected override void _SetCopy(MeasurementMemberBase org) {
			base._SetCopy(org);

			var serSet = org as ServerTriggerSet;
			if (serSet != null) {
				// Unlike the direct field copies elsewhere, this uses the setter, so it can
				// disconnect, raise events and add an undo entry.
				CombineOption = serSet.CombineOption;
			}
		}

		public abstract void BindToGroup(IClientTriggerGroup TriggerGroup, bool reattach = false);

		abstract internal void Validate();

		public override void UpdatePropertyAttributes() {
			base.UpdatePropertyAttributes();
			SetReadOnly(!ScopeState.IsDisconnectable(), "CombineOption");
		}

		protected override void OnBeforeClientTriggerSetChanged() {
			if (ClientTriggerSet != null) {
				// Detach before the client set is replaced so the old set stops changing
				// IsReleased.
				ClientTriggerSet.ReleasedChanged -= ClientTriggerSet_ReleasedChanged;
			}
		}

		protected override void OnClientTriggerSetChanged() {
			if (ClientTriggerSet != null) {
				ClientTriggerSet.ReleasedChanged += ClientTriggerSet_ReleasedChanged;
			}
		}

		private void ClientTriggerSet_ReleasedChanged(object sender, EventArgs e) {
			try {
				// Failures while reading the server state are swallowed, leaving IsReleased as it
				// was.
				if (sender is TcAdsScopeClientSingleTriggerSet) {
					IsReleased = ((TcAdsScopeClientSingleTriggerSet)sender).Released;
				}
			} catch {
				//do nothing
			}
		}

		#endregion
	}
}
