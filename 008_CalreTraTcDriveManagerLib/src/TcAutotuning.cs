/*
 * Exposes the tuning sequence as a constructor taking the mode and options, followed by
 * InitLimits, Configure and Call. As shown, none of these keeps its arguments, and no state is
 * shared between the calls.
 */
namespace CalreTra.TcDriveManagerLib
{
    public class TcAutotuning
    {
        public TcAutotuning(AutotuningMode eMode, bool bIncludeLoadInertiaAndMotorMomentOfInertiaIntoTune, int fTuningStrength, bool bCalculateBodePlotData, double fAverageMotorMomentOfInertia, double fAverageTorqueConstant, double fCoulumbFriction, double fMechanicCutoffFrequency, double fModuloPositionRange, double fTimeForRampUpDown)
        {
        }

        public void InitLimits(double fKvMin, double fKvMax, double fKpnMin, double fKpnMax, double fTnnMin, double fTnnMax, double fKpiMin, double fKpiMax, double fTniMin, double fTniMax, double fLoadInertiaToMotorInertiaMaxFactor, double fStaticLoadMax, double fMotorTorqueMax, double fMinimumStiffnesLoad, double fMaximumStiffnesLoad, double fMinimumDampingLoad, double fMaximumDampingLoad, double fMinimumDampingFactorLoad, double fMaximumDampingFactorLoad)
        {
        }

        public bool Configure(AutotuningInput inp)
        {
            // Returns false for any input.
            return false;
        }

        public AutotuningOutput Call()
        {
            // Returns a fresh AutotuningOutput, so bSucceeded is false and both aFilterParameters
            // and aBodeResultValues are null.
            return new AutotuningOutput();
        }
    }
}
