/*
 * Provides the error reaction and drive halt settings of one drive channel and parameter set as
 * seven parameter editors. InitEditors creates the editors for the channel taken from the drive
 * tree. RefreshView recomputes whether a linked NC item is available before handing over to the
 * base refresh. A drive status change that reports a new NC link path for this view's channel
 * triggers a fresh RefreshView, so IsNcAvailable follows link changes.
 */
using System.Threading.Tasks;
using System.Windows.Controls;
using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class ErrorReactionDriveHaltViewModel : DMBaseViewModelWithParaset
    {
        /// <summary>
        /// Set in RefreshView and exposed through IsNcAvailable with change notification.
        /// </summary>
        private bool isNcAvailable = false;

        public ErrorReactionDriveHaltViewModel() : this(null, 0, false) { }

        public ErrorReactionDriveHaltViewModel(DMBaseViewModel parentVM,
            int nParaSet, bool isParasetSupported)
            : base(parentVM, nParaSet)
        {
            // The paraset number is appended to the name only when parasets are supported, e.g.
            // "... @ Paraset 2".
            Name = isParasetSupported ? 
                string.Format(Culture.Strings.Error_reactiondrive_halt + " @ Paraset {0}", nParaSet) : 
                Culture.Strings.Error_reactiondrive_halt;
        }

        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            // Returns false without updating IsNcAvailable when the base says the refresh can be
            // skipped or there is no drive logic.
            if (CanIgnoreRefreshView() || this.DrvLogic == null)
            {
                return false;
            }

            // True only when a linked NC item exists for the drive tree and the helper from
            // TcLogic is one of the two helper types checked here.
            this.IsNcAvailable = this.DrvLogic.IsLInkedNcItemExisted(DrvTree) && this.TcLogic != null && (TcLogic.TcDriveHelper is AX5000TcHelper || TcLogic.TcDriveHelper is AX8000TcHelper);
            await base.RefreshView(eRequestMode);
            return true;
        }

        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            await base.OnDMDriveStatusChanged(tcDMDriveStatus, statusProp);
            // Only inverter channels carry a channel id that can be matched against the status
            // property name.
            if (tcDMDriveStatus != null && this.DrvTree != null && this.DrvTree is DMInverterChannelType)
            {
                int channelID = (this.DrvTree as DMInverterChannelType).ChnId;

                //refresh view if linked nc item is changed
                if ((statusProp == "LinkedTcNcItemPathChnA" && channelID == 0) || (statusProp == "LinkedTcNcItemPathChnB" && channelID == 1))
                {
                    // Channel 0 reacts to the link A path and channel 1 to the link B path; other
                    // properties cause no refresh.
                    await this.RefreshView();
                }  
            }
        }

        public ParasetParasViewModel ErrorReaction { get; private set; }
        public ParasetParasViewModel ErrorMode { get; private set; }
        public ParasetParasViewModel ErrorReactionDelayTime { get; private set; }
        public ParasetParasViewModel EmergencyStopDeceleration { get; private set; }
        public ParasetParasViewModel EmergencyStopJerk { get; private set; }
        public ParasetParasViewModel DriveHaltDeceleration { get; private set; }
        public ParasetParasViewModel DriveHaltJerk { get; private set; }

        protected override void InitEditors()
        {
            // Falls back to channel 0 when the drive tree is not an inverter channel.
            int nChnId = 0;
            if (this.DrvTree != null && this.DrvTree is DMInverterChannelType)
            {
                nChnId = (this.DrvTree as DMInverterChannelType).ChnId;
            }

            // Each editor is registered for the same channel and laid out horizontally.
            ErrorReaction = AddParasetParas(DriveManagerParaNames.ErrorReaction,
                nChnId, Culture.Strings.Error_reaction, Orientation.Horizontal);

            ErrorMode = AddParasetParas(DriveManagerParaNames.ErrorMode,
                nChnId, Culture.Strings.Error_mode, Orientation.Horizontal);

            ErrorReactionDelayTime = AddParasetParas(DriveManagerParaNames.ErrorReactionDelayTime,
                nChnId, Culture.Strings.Error_reaction_delay_time, Orientation.Horizontal);

            EmergencyStopDeceleration = AddParasetParas(DriveManagerParaNames.EmergencyStopDeceleration,
                nChnId, Culture.Strings.Error_stop_deceleration, Orientation.Horizontal);

            EmergencyStopJerk = AddParasetParas(DriveManagerParaNames.EmergencyStopJerk,
                nChnId, Culture.Strings.Error_stop_jerk, Orientation.Horizontal);

            DriveHaltDeceleration = AddParasetParas(DriveManagerParaNames.DriveHaltDeceleration,
                nChnId, Culture.Strings.Drive_halt_deceleration, Orientation.Horizontal);

            DriveHaltJerk = AddParasetParas(DriveManagerParaNames.DriveHaltJerk,
                nChnId, Culture.Strings.Drive_halt_jerk, Orientation.Horizontal);
        }

        public bool IsNcAvailable
        {
            get { return this.isNcAvailable; }
            set { SetProperty(ref this.isNcAvailable, value); }
        }
    }
}
