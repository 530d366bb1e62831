/*
 * Holds the brake group's inputs, whose validation only applies while HasHoldingBrake is set.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class MotorBrakeInputViewModel : GroupedManualInputDataViewModel
    {
        private bool hasHoldingBrake = false;
        public bool HasHoldingBrake
        {
            get
            {
                return hasHoldingBrake;
            }
            set
            {
                // The view is rebuilt only when SetProperty reports a change and the brake is
                // being switched on. Switching it off leaves the editors as they are.
                if (SetProperty(ref hasHoldingBrake, value) && hasHoldingBrake)
                {
                    RefreshView();
                }
            }
        }

        public MotorBrakeInputViewModel(ManualDataSheetParameterCollection manualDataSheetParaCol, MDEditorViewModel.DriveUnitGroup driveUnitGroup=MDEditorViewModel.DriveUnitGroup.Normal)
            : base(ManualDataSheetItemGroup.Brake, manualDataSheetParaCol, driveUnitGroup)
        {
        }

        internal override bool Validate(bool bSilentValidation = false)
        {
            // Without a holding brake this group always passes, so its fields never fail the
            // sheet-wide Validate.
            return !hasHoldingBrake || base.Validate(bSilentValidation);
        }
    }
}
