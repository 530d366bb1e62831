/*
 * Provides the shared base for power-supply block diagram pages. It owns a collector of parameter
 * view models, which subclasses fill, and hands refresh and download on to that collector. A
 * refresh is triggered when the drive's online state or EtherCAT state changes. Both refresh and
 * download do nothing and return false when CanIgnoreRefreshView is true or no drive logic is set.
 */
using System.Threading.Tasks;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;

namespace CalreTra.TcDriveManagerUI.ViewModels
{

    public class PowerSupplyBaseBlockDiagramViewModel : DMBaseViewModel
    {
        public PowerSupplyBaseBlockDiagramViewModel()
            : this(null)
        { }

        /// <summary>
        /// Shared with subclasses, which add their parameter editors to it; RefreshView and
        /// Download here act on whatever it holds.
        /// </summary>
        protected DMParaViewModelExCollector paraViewExColl = new DMParaViewModelExCollector();

        public PowerSupplyBaseBlockDiagramViewModel(DMBaseViewModel parentVM)
            : base(parentVM)
        {
            Name = Strings.Block_diagram;
            IsActive = true;
        }

        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);

        }

        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            if (tcDMDriveStatus != null)
            {
                if (statusProp == "IsDriveOnline" || statusProp == "EtherCATState")
                {
                    await RefreshView(TcDMRefreshMode.Normal);
                }
            }
        }

        #region IDMBaseViewModel
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if (CanIgnoreRefreshView() || DrvLogic == null)
            {
                return false;
            }

            await paraViewExColl.RefreshView(eRequestMode, false);

            return true;
        }

        /// <summary>
        /// Any exception from the collector's download is caught and reported as false, the same
        /// result as a skipped download.
        /// </summary>
        public override async Task<bool> Download()
        {
            try
            {
                if (CanIgnoreRefreshView() || DrvLogic == null)
                {
                    return false;
                }

                await paraViewExColl.Download(false);
                return true;
            }
            catch
            {
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Empty hook for subclasses to register their editors in the collector.
        /// </summary>
        protected virtual void InitEditors()
        {
        }
    }
}
