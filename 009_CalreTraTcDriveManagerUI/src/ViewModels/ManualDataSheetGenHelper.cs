/*
 * Picks and prepares the manual data-sheet view model that matches a motor's construct type.
 * InitReset checks the motor against the requested construct type and takes the matching view
 * model from a cache that holds one instance per supported type, creating it on first use. It then
 * resets that view model's grouped manual inputs from the motor and notifies bindings through
 * CurrentMotorManualDataSheet. Cached view models live as long as the helper, so switching back to
 * an earlier type reuses the same instance.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class ManualDataSheetGenHelper : ObservableObject
    {
        /// <summary>
        /// One slot per supported construct type. InitReset fills each slot on first use and never
        /// clears it, so each sheet keeps its state across switches between types.
        /// </summary>
        private SynRotMotorManualDataSheetViewModel synRotManualDataSheetVM = null;
        private SynLinMotorManualDataSheetViewModel synLinManualDataSheetVM = null;
        private SynLinActuatorManualDataSheetViewModel synLinActuatorManualDataSheetVM = null;
        private AsynRotMotorManualDataSheetViewModel asynRotManualDataSheetVM = null;
        private StepperRotMotorManualDataSheetViewModel stepperRotManualDataSheetVM = null;
        private BLDCRotMotorManualDataSheetViewModel bldcRotManualDataSheetVM = null;

        public ManualDataSheetGenHelper() { }

        /// <summary>
        /// The finalizer makes the same AddRemoveEventHandler(false) call that InitReset makes
        /// before a reset. It runs on the garbage collector's finalizer thread at no fixed time.
        /// </summary>
        ~ManualDataSheetGenHelper()
        {
            currentMotorManualDataSheet?.AddRemoveEventHandler(false);
        }

        /// <summary>
        /// InitReset assigns this field directly instead of using the property, which is why
        /// InitReset raises the change notification itself.
        /// </summary>
        private MotorManualDataSheetBaseViewModel currentMotorManualDataSheet;

        public MotorManualDataSheetBaseViewModel CurrentMotorManualDataSheet 
        {
            get { return currentMotorManualDataSheet; }
            set { SetProperty(ref currentMotorManualDataSheet, value); }
        }

        /// <summary>
        /// A motor whose database entry has a different construct type is rejected with
        /// ArgumentException before any state changes. A null motor, or one with no DatabaseType,
        /// skips the check and still drives the reset.
        /// </summary>
        public void InitReset(DMMotorType initmotorType, ConstrTypeType constrType, bool supporOnlineEvaluate, bool raisedFromMotorChanged, bool raisedFromTakeOver = false)
        {
            if (initmotorType?.DatabaseType != null)
            {
                if (initmotorType.DatabaseType.ConstructType != constrType)
                {
                    throw new System.ArgumentException(string.Format("The motor {0} has different construct type '{1}' as desired '{2}'", initmotorType.DatabaseType.OrderCode, initmotorType.DatabaseType.ConstructType, constrType));
                }
            }

            // The field is cleared first. A type with no sheet view model (AsyncLin, StepperLin,
            // BLDCLin or any unlisted type) therefore leaves the property null, and the
            // null-guarded steps below do nothing.
            currentMotorManualDataSheet = null;
            
            if (constrType == ConstrTypeType.SyncRot || constrType == ConstrTypeType.SyncLin || constrType == ConstrTypeType.SyncLinActuator)
            {
                if (constrType == ConstrTypeType.SyncRot)
                {
                    if (synRotManualDataSheetVM == null)
                    {
                        synRotManualDataSheetVM = new SynRotMotorManualDataSheetViewModel();
                    }
                    
                    currentMotorManualDataSheet = synRotManualDataSheetVM;
                }
                else if (constrType == ConstrTypeType.SyncLin)
                {
                    if (synLinManualDataSheetVM == null)
                    {
                        synLinManualDataSheetVM = new SynLinMotorManualDataSheetViewModel();
                    }
                   
                    currentMotorManualDataSheet = synLinManualDataSheetVM;
                }
                else if (constrType == ConstrTypeType.SyncLinActuator)
                {
                    if (synLinActuatorManualDataSheetVM == null)
                    {
                        synLinActuatorManualDataSheetVM = new SynLinActuatorManualDataSheetViewModel();
                    }
                   
                    currentMotorManualDataSheet = synLinActuatorManualDataSheetVM;
                }
            }
            else if (constrType == ConstrTypeType.AsyncRot || constrType == ConstrTypeType.AsyncLin)
            {
                if (constrType == ConstrTypeType.AsyncRot)
                {
                    if (asynRotManualDataSheetVM == null)
                    {
                        asynRotManualDataSheetVM = new AsynRotMotorManualDataSheetViewModel();
                    }
                    currentMotorManualDataSheet = asynRotManualDataSheetVM;
                }
            }
            else if (constrType == ConstrTypeType.StepperRot || constrType == ConstrTypeType.StepperLin)
            {
                if (constrType == ConstrTypeType.StepperRot)
                {
                    if (stepperRotManualDataSheetVM == null)
                    {
                        stepperRotManualDataSheetVM = new StepperRotMotorManualDataSheetViewModel();
                    }
                    currentMotorManualDataSheet = stepperRotManualDataSheetVM;
                }
            }
            else if (constrType == ConstrTypeType.BLDCRot || constrType == ConstrTypeType.BLDCLin)
            {
               if (constrType == ConstrTypeType.BLDCRot)
                {
                    if (bldcRotManualDataSheetVM == null)
                    {
                        bldcRotManualDataSheetVM = new BLDCRotMotorManualDataSheetViewModel();
                    }
                    currentMotorManualDataSheet = bldcRotManualDataSheetVM;
                }
            }
                
            // The sheet gets false before its inputs are reset and true afterwards, so whatever
            // AddRemoveEventHandler toggles is off while InitResetGroupedManualInputs runs.
            if (currentMotorManualDataSheet != null)
            {
                currentMotorManualDataSheet.AddRemoveEventHandler(false);
            }

            currentMotorManualDataSheet?.InitResetGroupedManualInputs(initmotorType, supporOnlineEvaluate, raisedFromMotorChanged, raisedFromTakeOver);

            if (currentMotorManualDataSheet != null)
            {
                currentMotorManualDataSheet.AddRemoveEventHandler(true);
            }

            // Raised every time, even when the same cached instance is selected again, so bindings
            // re-read the sheet after its inputs have been reset.
            RaisePropertyChanged("CurrentMotorManualDataSheet");            
        }
    }
}
