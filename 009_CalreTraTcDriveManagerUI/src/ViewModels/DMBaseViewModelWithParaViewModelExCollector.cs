/*
 * A view model for one parameter set that hands its parameter view models to a
 * DMParaViewModelExCollector. Init sets up the editors and the collector once a drive logic
 * exists. RefreshView and Download forward to the collector unless the view may be skipped or has
 * no drive logic.
 */
using CalreTra.TcDriveManagerLib;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public partial class DMBaseViewModelWithParaViewModelExCollector : DMBaseViewModel
    {
        public DMBaseViewModelWithParaViewModelExCollector()
            :this(null, 0)
        {
        }

        /// <summary>
        /// nParaset is stored as ParasetId; the parameterless constructor passes a null parent and
        /// set 0.
        /// </summary>
        public DMBaseViewModelWithParaViewModelExCollector(DMBaseViewModel parentVM, int nParaset)
            : base(parentVM)
        {
            this.ParasetId = nParaset;
        }

        private DMParaViewModelExCollector paraViewExColl = new DMParaViewModelExCollector();
        public int ParasetId { get; private set; }

        public DMParaViewModelExCollector ParaViewExColl
        {
            get { return paraViewExColl;}
        }

        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);
            // The collector's Init subscribes to a DrvLogic event without a null check, so it runs
            // only when DrvLogic is set.
            if (DrvLogic != null)
            {
                InitEditors();
                paraViewExColl.Init(this);
            }
        }

        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if (CanIgnoreRefreshView() || DrvLogic == null)
            {
                return false; 
            } 

            await paraViewExColl.RefreshView(eRequestMode);

            return true;
        }

        public override async Task<bool> Download()
        {
            try
            {
                if (CanIgnoreRefreshView() || DrvLogic == null)
                {
                    return false;
                }

                // The message text the collector returns is discarded, and any exception ends in
                // the catch as false.
                await paraViewExColl.Download();
                return true;
            }
            catch
            {
            }

            return false;
        }
    }
}
