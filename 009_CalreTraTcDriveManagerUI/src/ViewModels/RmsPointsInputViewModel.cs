using System.Collections.ObjectModel;
using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// The nominal (rms) operating points of a motor: one row per point value, labelled for torque or
    /// force. Groups nested under it are listed in <see cref="ChildGroupedManualInputs"/>.
    /// </summary>
    public class RmsPointsInputViewModel : GroupedManualInputDataViewModel
    {
        public RmsPointsInputViewModel(ManualDataSheetParameterCollection manualDataSheetParaCol, bool isTorque, MDEditorViewModel.DriveUnitGroup driveUnitGroup)
            : base(ManualDataSheetItemGroup.NominalPoints, manualDataSheetParaCol, driveUnitGroup)
        {
            IsTorque = isTorque;
        }

        /// <summary>True for rotary and torque motors (points in torque), false for force.</summary>
        public bool IsTorque { get; }

        public ObservableCollection<GroupedManualInputDataViewModel> ChildGroupedManualInputs { get; } = new ObservableCollection<GroupedManualInputDataViewModel>();

        internal override void RefreshView()
        {
            base.RefreshView();
            foreach (var child in ChildGroupedManualInputs)
                child.RefreshView();
        }

        internal override bool Validate(bool bSilentValidation = false)
        {
            bool valid = base.Validate(bSilentValidation);
            foreach (var child in ChildGroupedManualInputs)
                valid &= child.Validate(bSilentValidation);
            return valid;
        }
    }
}
