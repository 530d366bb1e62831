/*
 * Adapts the rotary PMSM characteristic calculation to a linear actuator. Output-side limits and
 * scalings are converted through the thread lead and mechanical efficiency. Each constructor calls
 * Init after the base constructor, so the motor data it reads is already in place. The standard S1
 * polynomial is corrected by a quadratic fit of the nominal points, weighted by the external
 * force.
 */
using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase.Models;
using System;
using System.Linq;

namespace CalreTra.TcDriveBase.Helper
{
	/// <summary>
	/// Klasse zur Berechnung von Kennlinien des Pmsm Linearaktuators
	/// </summary>
	public class PMSMLinAct_CharacteristicCalculator : PMSM_CharacteristicCalculator
	{
		#region Constructors
		internal PMSMLinAct_CharacteristicCalculator(SynchronAcMotorModel mot, double umain, bool limitByMechSpeed) :
			base(mot, umain, limitByMechSpeed, MoveStyle.Linear)
		{
			Init();
		}

		internal PMSMLinAct_CharacteristicCalculator(LinearActuatorAddData motAddData, double umain, bool limitByMechSpeed) :
			base(motAddData, umain, limitByMechSpeed, MoveStyle.Linear)
		{
			Init();
		}

		private void Init()
		{
			// Zero external force makes CalculateStandardS1coeffs return the base polynomial
			// unchanged.
			ExternalForce = new MDDouble(0, new ForceUnit());
			X_VelScaling = Motor.ThreadLead.ValueInSI;
			Y_ForceScaling = Motor.MechEff.ValueInSI / Motor.ThreadLead.ValueInSI;
		}
		#endregion Constructors

		#region Properties
		public MDDouble ExternalForce { get; private set; }

        public LinearActuatorAddData LinearActAddData => PmsmMotorAddData as LinearActuatorAddData;

        public override double MechanicalSpeedLimit
        {
            get
            {
                double d = base.MechanicalSpeedLimit;
                MDDouble ForceSpeed = Motor.OutputMaxSpeed;
                if (ForceSpeed == null)
                {
                    return d;
                }
                else
                {
                    // Dividing the output speed limit by the thread lead gives a motor-side speed,
                    // and the tighter of the two limits wins.
                    return Math.Min(d, ForceSpeed.ValueInSI / Motor.ThreadLead.ValueInSI);
                }
            }
        }

        public override double CurrentLimit
        {
            get
            {
                double d = base.CurrentLimit;
                MDDouble outputMaxForce = Motor.OutputMaxForce;

                // If any output-side data is missing, the base current limit applies.
                if (outputMaxForce == null || Motor.ThreadLead == null || Motor.MechEff == null)
                    return d;

                // Converts the force limit to motor torque, which is force times thread lead
                // divided by mechanical efficiency.
                double torlim = outputMaxForce.ValueInSI * Motor.ThreadLead.ValueInSI / Motor.MechEff.ValueInSI;


                // The measured torque-current curve is inverted when present, holding constant
                // outside its range; otherwise the torque is divided by the torque constant.
                double curlim = Motor.TorqueCurrentCurve != null ?
                                Motor.TorqueCurrentCurve.EvaluateInverse(torlim, CharacteristicBase.OutsideRangeEval.Constant) :
                                torlim / Motor.TorqueForceConstant.ValueInSI;
                return Math.Min(d, curlim);
            }
        }
        #endregion

        protected override Polynome CalculateStandardS1coeffs()
        {
            var Res = base.CalculateStandardS1coeffs();

            LinearActuatorAddData data = LinearActAddData;


            if (Math.Abs(ExternalForce.ValueInSI) < 0.001 || data == null || data.Model.NominalPointsAtStandstillForce == null || data.Model.NominalPointsAtStandstillForce.Count == 0)
                return Res;

            // Index 0 holds standstill with the continuous stall value, and the nominal points
            // fill indices 1 through Count.
            int i = data.Model.NominalPointsAtStandstillForce.Count + 1;

            Vector vecNomSpeed = new Vector(i, 0);
            Vector S1Cur = new Vector(i, Motor.ContinousStallTorqueForce.ValueInSI);

            var tmp = 1;

            foreach (var item in data.Model.NominalPointsAtStandstillForce)
            {
                vecNomSpeed[tmp] = item.RmsSpeed.ValueInSI;
                S1Cur[tmp] = item.RmsTorqueForce.ValueInSI;
                tmp++;
            }



            Vector vec = new Vector(i, 0);

            for (int j = 0; j < i; j++)
            {
                // Residual between each nominal point and the base polynomial at that speed.
                vec[j] = S1Cur[j] - Res.eval(vecNomSpeed[j]);
            }

            Polynome tmpRes = Polynome.approximate(vecNomSpeed, vec, 2);

            double nomForceRed = data.ForceStandstill.ValueInSI;

            // A constant-only polynomial is widened to three coefficients so that indices 1 and 2
            // exist.
            if (Res.Coefficients.Length == 1)
            {
                Res = new Polynome(new Vector(Res.Coefficients[0], 0, 0));
            }

            // The fitted terms are scaled by ExternalForce/ForceStandstill, so an external force
            // of half the standstill force adds half of each fitted term. The constant term stays
            // unchanged.
            Res.Coefficients[2] += (tmpRes.Coefficients[2] / nomForceRed) * ExternalForce.ValueInSI;
            Res.Coefficients[1] += (tmpRes.Coefficients[1] / nomForceRed) * ExternalForce.ValueInSI;


            return Res;
        }
    }
}
