/*
 * Holds two notifying flags for a feedback 2 mode dialog. UsedInDriveController starts true and
 * HasWeight starts false, and each setter raises its change notification through SetProperty.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
    using Privalix.TcDriveUICommon.ViewModels;
    using Culture;

    public class Feedback2ModeViewModel : DMDialogVMBase
    {
        #region Construction
        public Feedback2ModeViewModel()
		{

		}
        #endregion

        #region DataMember

        bool usedInDriveController = true;
        bool hasWeight;
        #endregion

        #region Properties

        public bool UsedInDriveController
        {
            get { return usedInDriveController; }
            set
            {
                SetProperty(ref usedInDriveController, value, "UsedInDriveController");
            }
        }

        public bool HasWeight
        {
            get { return hasWeight; }
            set
            {
                SetProperty(ref hasWeight, value, "HasWeight");
            }
        }

        /// <summary>
        /// CanCancel is a plain auto-property, so setting it raises no change notification.
        /// </summary>
        public bool CanCancel { get; set; }
        #endregion
    }
}
