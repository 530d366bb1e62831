/*
 * Edits six controller tuning parameters: three pairs of gain and time constant, each pair for one
 * control loop. A shared collector holds all six parameter view models and handles their refresh
 * and download. Init must run first, because it creates the six editors and registers them in the
 * collector. The channel id comes from the drive tree when it is an inverter channel and is null
 * otherwise.
 */
using System;

using System.Threading.Tasks;

using Privalix.TcDriveCommon.Systems;
using Privalix.TcDriveUICommon.ViewModels;
using Privalix.TcDriveUICommon;

using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
	public class ControllerOverviewViewModel : DMBaseViewModel
	{
		/// <summary>
		/// Chains to the main constructor with a null parent view model.
		/// </summary>
		public ControllerOverviewViewModel()
			: this(null)
		{
		}

		/// <summary>
		/// Holds the six parameter editors that InitEditors adds, so RefreshView and Download act
		/// on all of them at once.
		/// </summary>
		private DMParaViewModelExCollector paraViewExColl = new DMParaViewModelExCollector();

		public ControllerOverviewViewModel(DMBaseViewModel parentVM)
			: base(parentVM)
		{
			Name = Strings.Controller_overview;
		}

		public CtrlBlockDiagramViewModel CtrlBlockVM
		{
			get
			{
				// The double cast compiles for any parent type. At run time it gives null for a
				// null parent and throws InvalidCastException if the parent is another type.
				return (CtrlBlockDiagramViewModel)(object)this.ParentVM;
			}
		}

		#region DriveManagerOverviewViewModel

		public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
		{
			base.Init(driveLogic, idrvTree);
			// Editors are created only when base.Init leaves drive logic available. The collector
			// is initialised after all six are added.
			if (DrvLogic != null)
			{
				this.InitEditors();

				this.paraViewExColl.Init(this);
			}
		}

		public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
		{
			// Returns false without refreshing anything when the refresh may be skipped or there
			// is no drive logic. Otherwise the base view refreshes before the parameter editors.
			if (this.CanIgnoreRefreshView() || DrvLogic == null)
			{
				return false;
			}

			await base.RefreshView(eRequestMode);

			await this.paraViewExColl.RefreshView(eRequestMode);

			return true;
		}

		public override async Task<bool> Download()
		{
			try
			{
				if (this.CanIgnoreRefreshView() || DrvLogic == null)
				{
					return false;
				}
				// Any exception from the download is swallowed, and the method then returns false.
				await this.paraViewExColl.Download(false);

				return true;
			}
			catch
			{
			}
			return false;
		}
		#endregion

		public ParaViewModelEx PCtrlKp
		{
			get;
			private set;
		}

		public ParaViewModelEx PCtrlT
		{
			get;
			private set;
		}

		public ParaViewModelEx VCtrlKp
		{
			get;
			private set;
		}

		public ParaViewModelEx VCtrlTn
		{
			get;
			private set;
		}

		public ParaViewModelEx TCtrlKp
		{
			get;
			private set;
		}

		public ParaViewModelEx TCtrlTn
		{
			get;
			private set;
		}

		private void InitEditors()
		{
			// Every editor gets the same channel id: the inverter channel's ChnId, or null when
			// the drive tree is not an inverter channel.
			int? channelId = null;
			var invChn = DrvTree as DMInverterChannelType;
			if (invChn !=  null)
			{
				channelId = invChn.ChnId;
			}
			// Each statement assigns the new editor to its property and registers that same
			// instance in the collector, so the property and the collector never hold different
			// objects.
			this.paraViewExColl.AddParaViewModelEx(
				this.PCtrlKp = new ParaViewModelEx("PositionControl_Kv", channelId, 0, false, false, false)
				{
					DisplayName = Strings.Kv
				});
			this.paraViewExColl.AddParaViewModelEx(
				this.PCtrlT = new ParaViewModelEx("PositionControl_T", channelId, 0, false, false, false)
				{
					DisplayName = Strings.T
				});

			this.paraViewExColl.AddParaViewModelEx(
				this.VCtrlKp = new ParaViewModelEx("VelocityControl_Kp", channelId, 0, false, false, false)
				{
					DisplayName = Strings.Kp
				});
			this.paraViewExColl.AddParaViewModelEx(
				this.VCtrlTn = new ParaViewModelEx("VelocityControl_Tn", channelId, 0, false, false, false)
				{
					DisplayName = Strings.Tn
				});

			this.paraViewExColl.AddParaViewModelEx(
				this.TCtrlKp = new ParaViewModelEx("TorqueControl_Kp", channelId, 0, false, false, false)
				{
					DisplayName = Strings.Kp
				});
			this.paraViewExColl.AddParaViewModelEx(
				this.TCtrlTn = new ParaViewModelEx("TorqueControl_Tn", channelId, 0, false, false, false)
				{
					DisplayName = Strings.Tn
				});

		}
	}
}
