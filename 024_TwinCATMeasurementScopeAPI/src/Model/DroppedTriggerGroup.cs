using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Scope2.ScopeClient;

namespace TwinCAT.Measurement.Scope.API.Model {
	/// <summary>
	/// A <see cref="TriggerGroup"/> that accepts no <see cref="TriggerSet"/>s.
	/// </summary>
	public class DroppedTriggerGroup : TriggerGroup {
		#region Constructor
		/// <summary>
		/// Creates a new <see cref="DroppedTriggerGroup"/>.
		/// </summary>
		public DroppedTriggerGroup()
			: base() {
			Name = Properties.Resource.DroppedTriggerGroup_DroppedTriggerGroup_Dropped_Triggergroup;
		}

		/// <summary>
		/// Creates a new <see cref="DroppedTriggerGroup"/> thats a copy of the other one.
		/// </summary>
		/// <param name="dtg"></param>
		public DroppedTriggerGroup(DroppedTriggerGroup dtg)
			: base(dtg) {
		}
		#endregion

		public override void AddMember(MeasurementMemberBase add) {
			// Trigger sets are silently refused, which keeps this group free of them.
			if (add is TriggerSet)
				return;
			base._AddMember(add);
		}

		public override void AddMemberRange(MeasurementMemberBase[] add) {
			// One trigger set anywhere in the array rejects the whole range.
			if (add.Any(x => x is TriggerSet))
				return;
			base.AddMemberRange(add);
		}

		protected override InteractionType _PrepaireInteraction(object Element, uint KeyState) {
			// Nothing can be dropped onto this group.
			return InteractionType.None;
		}
	}
}
