using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalreTra.TcDriveBase.Helper
{
    /// <summary>
    /// Klasse zur Berechnung von Kennlinien des PMSM Drive Inclued Action
    /// </summary>
    public class PmsmDriveInclued_CharacteristicCalculator : PMSM_CharacteristicCalculator
    {
        #region Kontructor

        /// <summary>
        /// Calculator for motors with an integrated drive; torque and current curves from the base
        /// calculator are capped by the drive axis module's continuous and peak current ratings.
        /// </summary>
        internal PmsmDriveInclued_CharacteristicCalculator(RotaryPmsmDriveIncludedAddData mot, double umain, bool limitByMechSpeed) : base(mot, umain, limitByMechSpeed, Privalix.TcDriveCommon.Unit.MoveStyle.Rotary) { }

        public RotaryPmsmDriveIncludedAddData MotorAddData => PmsmMotorAddData as RotaryPmsmDriveIncludedAddData;

        #endregion
        /// <summary>
        /// Any RMS point whose torque exceeds the motor torque at the drive's continuous current is
        /// replaced by a point at that torque, keeping move style, voltage and speed; order and
        /// count of the list stay as from the base.
        /// </summary>
        public override List<RmsOperationPoint> GetOrderedRmsOpPoint(bool descending = false)
        {
            List<RmsOperationPoint> list = base.GetOrderedRmsOpPoint(descending);

            List<RmsOperationPoint> e = new List<RmsOperationPoint>();
            Privalix.TcDriveCommon.Unit.MDDouble ContMot_Torque = new MDDouble(GetNomDriveTorque(), new TorqueUnit());
            //ContiSpeed und RmsSpeed sind gleich - muss hier aber nicht geprüft werden weil der PMSMDriveCalculator nur für Char aufgerufen wird!
            foreach (var item in list)
            {
                if (item.RmsTorqueForce.ValueInSI > ContMot_Torque.ValueInSI)
                {
                    //neuen OPpoint erstellen!
                    e.Add(new RmsOperationPoint(item.MoveStyle, item.RmsUmain, item.RmsSpeed, ContMot_Torque));
                    continue;
                }
                //falls geprüft und ok, dann dem Ausgabevector hinzufügen!
                e.Add(item);
            }

            return e;
        }

        /// <summary>
        /// Motor torque at the drive's continuous axis current, read from the torque-current curve;
        /// currents outside the curve are clamped to its ends.
        /// </summary>
        private double GetNomDriveTorque()
        {
            RotaryPmsmDriveIncludedAddData data = MotorAddData;

            //motor nenndrehmoment bei Nennstrom vom DriveModul. 
            DriveModuleModel drive = MotorAddData.Model.IntegratedDriveModel;

            //Ermitteln von I-cont vom DriveModul Ger MotTyp kann hier nicht RMS verwendet werden, weil es ein Gerätespezifischer Typ ist
            double IContAxis = drive.IntegratedAxisModule.ContCurrentConfig.GetCurrent(MainSupplyType.NONE).ValueInSI;

            //TorquedarfMot: Evaluate aus Torque vs highest curve bei I-Cont aus dem Drive!
            double TorOfDriveAtIContDrive = data.MotorModel.TorqueCurrentCurve.Evaluate(IContAxis, CharacteristicBase.OutsideRangeEval.Constant);

            return TorOfDriveAtIContDrive;
        }

        /// <summary>
        /// Nenndrehmoment des DriveModuls eintragen.
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        protected override Tuple<Vector, Vector> CalcS1Curve(uint size = 100)
        {
            // Item2 of the base S1 curve holds torque values, so each is capped at the drive's
            // continuous torque.
            Tuple<Vector, Vector> PosAndVel = base.CalcS1Curve(size);
            Vector pos = PosAndVel.Item1;
            Vector vel = PosAndVel.Item2;

            double ContTor =  GetNomDriveTorque();

            for (int i = 0; i < vel.Length; i++)
            {
                //Vel: im begrenzten Verlauf, immer das Minimum zu ContTor des DriveMods nehmen - da drüber im Char nicht mehr möglich!
                vel[i] = Math.Min(vel[i], ContTor);
            }

            return Tuple.Create(pos, vel);
        }

        /// <summary>
        /// Berechnung der Spannungsgrenzen nach den erlaubten Strom- und Drehmomentgrenzen des DriveModuls.
        /// </summary>
        /// <param name="size"></param>
        /// <param name="brakeCurve"></param>
        /// <returns></returns>
        protected override Tuple<Vector, Vector, Vector> CalcVoltageBoundaryInternal(uint size = 100, bool brakeCurve = false)
        {
            // Peak limits come from the drive axis module's peak current at an undefined supply
            // type, so they do not depend on the main supply.
            Tuple<Vector, Vector, Vector> posVelCur =  base.CalcVoltageBoundaryInternal(size,brakeCurve);

            Vector pos = posVelCur.Item1;
            Vector vel = posVelCur.Item2;
            Vector cur = posVelCur.Item3;

            var addData = MotorAddData;

            double PeakCurDriveAxis = MotorAddData.Model.IntegratedDriveModel.IntegratedAxisModule.PeakCurrentConfig.GetCurrent(MainSupplyType.NONE).ValueInSI;

            // Motor torque reached at the drive's peak axis current, clamped to the torque-current
            // curve's range.
            double PeakTorDriveAtPeakCurDriveAxis = addData.MotorModel.TorqueCurrentCurve.Evaluate(PeakCurDriveAxis, CharacteristicBase.OutsideRangeEval.Constant);

            // Item2 is capped by the peak current value and Item3 by the torque at peak current,
            // point by point over the base result.
            for (int i = 0; i < cur.Length; i++)
            {
                //falls es besser kommt wie AX-Peak-Cur dann  AX-Peak-Cur verwenden
                vel[i] = Math.Min(vel[i], PeakCurDriveAxis);

                //falls es besser kommt wie MotorPeakTor wo der DriveCurrent angelegt wird, dann  das besser kommende  wo Current angelegt wird verwenden
                cur[i] = Math.Min(cur[i], PeakTorDriveAtPeakCurDriveAxis);
            }
            

            return Tuple.Create(pos, vel, cur);
        }
    }
}
