/*
 * Extends the rotary synchronous motor data sheet with the rows a synchronous linear actuator
 * needs: thread lead, output force and speed limits, and the software-limit position range. The
 * constructor sets the SyncLinActuator construction type. The basic-group initialiser first runs
 * the inherited setup, then ensures five extra rows keyed by DataNameType names. These rows are
 * filled from the motor's database entry when one exists and set to 0.0 otherwise.
 */
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class SynLinActuatorManualDataSheetViewModel : SynRotMotorManualDataSheetViewModel
    {
        public SynLinActuatorManualDataSheetViewModel()
        {
            // Replaces the construction type inherited from the rotary sheet, so this sheet is
            // tagged as a linear actuator.
            constrType = TcDriveBase.ConstrTypeType.SyncLinActuator;
        }

        protected override void InitBasicDataSheetParaCol(DMMotorType initmotorType, bool raisedFromTakeOver)
        {
            // The inherited rows are set up first. This override never creates
            // synBasicDataSheetParaCol, so the collection must already exist once the base call
            // returns.
            base.InitBasicDataSheetParaCol(initmotorType, raisedFromTakeOver);

            // Thread lead values from the database parameters are read as millimetres per
            // revolution and converted to SI before being stored in the row.
            LinearFeedConstantUnit linearFeedConstantUnitModel = new LinearFeedConstantUnit(LinearFeedConstantUnit.LinearFeedConstantUnitEnum.millimeterPerRev);

            // Unlike the linear motor sheet, the construction type is not checked here: any
            // synchronous database entry has its values used.
            if (initmotorType != null && initmotorType.SynchronAcMotorDatabase != null)
            {
                // The value is read from DatabaseParameters through GetInitDouble, but only when
                // the entry's own ThreadLead quantity is present; otherwise the row gets 0.0.
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                    TcDriveBase.DataNameType.ThreadLead.ToString(),
                    "Thread lead",
                    Privalix.TcDriveCommon.Systems.UnitType.LINEAR_FEED_CONSTANT,
                    initmotorType.SynchronAcMotorDatabase.ThreadLead != null ? linearFeedConstantUnitModel.ConvertToSI(GetInitDouble(TcDriveBase.DataNameType.ThreadLead, initmotorType.DatabaseParameters)) : 0.0);

                // Force, speed and both position limits take the entry's ValueInSI directly, so
                // they need no unit conversion.
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                    TcDriveBase.DataNameType.Fpeak.ToString(),
                    "Output max force",
                    Privalix.TcDriveCommon.Systems.UnitType.FORCE,
                    initmotorType.SynchronAcMotorDatabase.OutputMaxForce != null ? initmotorType.SynchronAcMotorDatabase.OutputMaxForce.ValueInSI : 0.0);

                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                    TcDriveBase.DataNameType.Vmax.ToString(),
                    "Output max speed",
                    Privalix.TcDriveCommon.Systems.UnitType.VELOCITY,
                    initmotorType.SynchronAcMotorDatabase.OutputMaxSpeed != null ? initmotorType.SynchronAcMotorDatabase.OutputMaxSpeed.ValueInSI : 0.0);

                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                    TcDriveBase.DataNameType.MinPosLin.ToString(),
                    "Minimal position for software limit",
                    Privalix.TcDriveCommon.Systems.UnitType.POSITION,
                    initmotorType.SynchronAcMotorDatabase.MinPosLin != null ? initmotorType.SynchronAcMotorDatabase.MinPosLin.ValueInSI : 0.0,
                    1);

                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                    TcDriveBase.DataNameType.MaxPosLin.ToString(),
                    "Maximal position for software limit",
                    Privalix.TcDriveCommon.Systems.UnitType.POSITION,
                    initmotorType.SynchronAcMotorDatabase.MaxPosLin != null ? initmotorType.SynchronAcMotorDatabase.MaxPosLin.ValueInSI : 0.0);
            }
            else
            {
                // Without a motor type or database entry, the same five keys are ensured with 0.0,
                // so the set of rows does not depend on the input.
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                TcDriveBase.DataNameType.ThreadLead.ToString(),
                "Thread lead",
                Privalix.TcDriveCommon.Systems.UnitType.LINEAR_FEED_CONSTANT,
                0.0);
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                    TcDriveBase.DataNameType.Fpeak.ToString(),
                    "Output max force",
                    Privalix.TcDriveCommon.Systems.UnitType.FORCE,
                    0.0);
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                    TcDriveBase.DataNameType.Vmax.ToString(),
                    "Output max speed",
                    Privalix.TcDriveCommon.Systems.UnitType.VELOCITY,
                    0.0);
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                    TcDriveBase.DataNameType.MinPosLin.ToString(),
                    "Minimal position for software limit",
                    Privalix.TcDriveCommon.Systems.UnitType.POSITION,
                    0.0,
                    1);
                synBasicDataSheetParaCol.EnsureDoubleItemWrapper(
                    TcDriveBase.DataNameType.MaxPosLin.ToString(),
                    "Maximal position for software limit",
                    Privalix.TcDriveCommon.Systems.UnitType.POSITION,
                    0.0);
            }
        }
    }
}
