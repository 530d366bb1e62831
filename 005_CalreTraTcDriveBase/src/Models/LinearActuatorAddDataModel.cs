using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Unit;

using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Models.OrderCode;

using System.Collections.Generic;
using System.Text;
using System;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;

namespace CalreTra.TcDriveBase.Models
{
    using Unit = Privalix.TcDriveCommon.Unit.Unit;

    /// <summary>
    /// Class containing motor additional data (only for PMSM).
    /// AddDataModel is loaded from xml file
    /// </summary>
    public class LinearActuatorAddDataModel : MotorAddDataModel, IHasPmsmMotorModelWithBrake
    {
        private List<RmsOperationPoint>? nominalPointsAtStandstillForce;

        private MDDouble? forceStandstill;
        private MDDouble? forcePeak;
        private MDDouble? forceRated;
        private MDDouble? velocityRated;
        internal LinearActuatorAddDataModel() : base()
        {
            this.LubricationStroke = null;
            this.DynamicLoadRating = null;
        }

        /// <summary>
        /// loads only parameters from AddData (no thermal parameter), no DB
        ///
        /// </summary>
        /// <param name="data"></param>
        [MemberNotNull(nameof(PmsmMotorModelWithoutBrake))]
        protected override void InitializeModel(MotorAddendumType data)
        {
            this.PmsmMotorModelWithoutBrake = null;
            this.PmsmMotorModelWithBrake = null;

            // The normalized order code becomes GeneralOrderCode before any brake option is
            // applied to it.
            LinearActuatorOrderCode oc = new LinearActuatorOrderCode(data.OrderCode, BrakePossible);
            GeneralOrderCode = oc.ToString();

            if (BrakePossible)
            {
                // The same order code is looked up twice, once per brake option, so both motor
                // variants are linked to this actuator; the option must be set before each
                // ToString call.
                oc.SetIntParameter("BrakingOption", (int)MotorAddBrakeDefinition.Item1NoBrake);
                PmsmMotorModelWithoutBrake =
                    MotorPoolExtra.Instance.LookupSynchronACMotor(oc.ToString());
                oc.SetIntParameter("BrakingOption", (int)MotorAddBrakeDefinition.Item2HoldingBrake);
                PmsmMotorModelWithBrake =
                    MotorPoolExtra.Instance.LookupSynchronACMotor(oc.ToString());
            }
            else
            {
                // Without a brake option only the model without brake is linked and
                // PmsmMotorModelWithBrake stays null.
                PmsmMotorModelWithoutBrake =
                    MotorPoolExtra.Instance.LookupSynchronACMotor(oc.ToString());
            }

            // set additional data
            foreach (var item in data.Parameter)
            {
                switch (item.Name)
                {
                    case MotorAddendumDataNameType.DynamicLoadRatingSpindle:
                        DynamicLoadRating = UnitUtil.CreateMDDouble(item.Data);
                        break;
                    case MotorAddendumDataNameType.LubricationStrokeSpindleBallScrewNut:
                        LubricationStroke = UnitUtil.CreateMDDouble(item.Data);
                        break;
                    case MotorAddendumDataNameType.NominalPointsAtStandstillForce:
                        // Accepts the table only with exactly three rows (voltage, speed, force)
                        // of equal length; otherwise the standstill points stay null and the entry
                        // is skipped silently.
                        if (item.DataTable != null && item.DataTable.Length == 3 &&
                            item.DataTable[0].item.Length == item.DataTable[1].item.Length &&
                            item.DataTable[0].item.Length == item.DataTable[2].item.Length)
                        {
                            nominalPointsAtStandstillForce = new List<RmsOperationPoint>();

                            var voltages = item.DataTable[0].itemAsDouble;
                            var speeds = item.DataTable[1].itemAsDouble;
                            var forces = item.DataTable[2].itemAsDouble;

                            // Each column index becomes one operation point; the force row is
                            // stored with a torque unit.
                            for (int i = 0; i < item.DataTable[0].item.Length; i++)
                            {
                                nominalPointsAtStandstillForce.Add(new RmsOperationPoint(
                                    MoveStyle.Rotary,
                                    new MDDouble(voltages[i], new VoltageUnit()),
                                    new MDDouble(speeds[i], new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute)),
                                    new MDDouble(forces[i], new TorqueUnit())));
                            }
                        }
                        break;
                    default:
                        // Unknown parameter names are ignored.
                        continue;
                }
            }
        }

        /// <summary>
        /// Check of applied data
        /// </summary>
        /// <returns>true: consistent, false: not consistent</returns>
        protected override bool IsDataConsistent()
        {
            // The model without brake is always required; the braked model only when a brake is
            // possible.
            bool ret = PmsmMotorModelWithoutBrake != null;

            if (BrakePossible && PmsmMotorModelWithBrake == null)
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Create one motor article from current data
        /// </summary>
        /// <returns>article</returns>
        public override IArticle CreateArticle()
        {
            return new LinearActuatorAddData(this);
        }

        public override string UniqueOrderCode
        {
            // Assumes InitializeModel found the model without brake; otherwise this throws.
            get { return this.PmsmMotorModelWithoutBrake.OrderCode; }
        }

        public override string GetDescriptionUnparsed(CultureInfo cult)
        {
            CultureInfo cultInUse = CultureHelperBase.CheckCulture(cult);
            // Non-breaking spaces keep the symbol, value and unit on one line in the description.
            char nbsp = '\u00A0';
            StringBuilder sb = new StringBuilder();

            sb.Append(DataBaseArticleDescription.GetDescriptionUnparsed(cultInUse)).Append(", ");
            sb.Append("F_{max}" + nbsp + "=" + nbsp);
            // OutputMaxForce is in N in SI; dividing by 1000 prints kN with two decimals, e.g.
            // 12500 N gives 12.50.
            sb.Append(string.Format("{0:F2}", PmsmMotorModelWithoutBrake!.OutputMaxForce.ValueInSI / 1000)); // in kN
            sb.Append(nbsp + "kN");

            // Linear speed = motor speed times thread lead, in m/s. Example: 50 rev/s with a lead
            // of 0.01 m gives 0.50 m/s.
            MDDouble? vmax = PmsmMotorModelWithoutBrake!.RmsSpeedAtNomRmsUmain * PmsmMotorModelWithoutBrake!.ThreadLead!.ValueInSI;
            if (vmax != null)
            {
                sb.Append(", v_{max}" + nbsp + "=" + nbsp);
                sb.Append(string.Format("{0:F2}", vmax.ValueInSI)); // in m/s
                sb.Append(nbsp + "m/s");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Finalize shaft special/change key option
        /// </summary>
        /// <param name="param"></param>
        protected override void SetParameterShaftOption(MotorAddendumParameterType param)
        {
        }

        /// <summary>
        /// Finalize IP class
        /// </summary>
        /// <param name="param"></param>
        protected override void SetParameterIPclass(MotorAddendumParameterType param)
        {
            // Only a two-row table is read, and the IP class is taken from the first value of the
            // second row.
            if (param.DataTable != null && param.DataTable.Length == 2)
            {
                //second entry is value
                IPClass = (IPClassEnumType)param.DataTable[1].itemAsInt[0];
            }
        }

        /// <summary>
        /// Read-only property of the motor used move style
        //(static = 0 = MoveStyle.Linear; dynamic = 8 = MoveStyle.Rotary   )
        /// </summary>
        public override MoveStyle MovingStyle
        {
            // Always static, whatever the stored points say; they are built with
            // MoveStyle.Rotary.
            get { return MoveStyle.Linear; }
        }
        public override SynchronAcMotorModel GetPmsmMotorDSModel(bool withBrake = false)
        {
            // Returns the braked model even when BrakePossible is false, in which case it is null.
            if (withBrake == true) return this.PmsmMotorModelWithBrake;
            return PmsmMotorModelWithoutBrake;
        }
        /// <summary>
        /// Get p/s motormodel
        /// </summary>
        /// <param name="withBrake"> if null -> try both / if match not possible, take which ever available </param>
        /// <returns></returns>
        public SynchronAcMotorModel? GetPmsmMotorModel(bool? withBrake = null)
        {
            if (withBrake is null)
            {
                if (PmsmMotorModelWithoutBrake is not null) return PmsmMotorModelWithoutBrake;
                if (PmsmMotorModelWithBrake is not null) return PmsmMotorModelWithBrake;

                return null;
            }
            else
            {
                // Asking for a braked model on an actuator without a brake option gives null
                // instead of a fallback.
                if (true == withBrake && BrakePossible == false) return null;

                if (true == withBrake)
                    return PmsmMotorModelWithBrake;

                return PmsmMotorModelWithoutBrake;
            }
        }

        /// avoids type casts all around ... though they could be avoided completely probably ...
        public new SynchronAcMotorModel PmsmMotorModelWithoutBrake
        {
            get;
            private set;
        }

        public SynchronAcMotorModel PmsmMotorModelWithBrake
        {
            get;
            private set;
        }

        public IPClassEnumType IPClass { get; private set; }
        public MDDouble? LubricationStroke { get; private set; }
        public MDDouble? DynamicLoadRating { get; private set; }

        /// <summary>
        /// Calculate life-time based on DynamicLoadRating
        /// Ball screw life-time based on:
        /// DynamicLoadRating - used for determining for how long a ball screw spindle can tolerate the applied load
        /// MeanSpeed - the mean value of the linear actuator speed
        /// dynEquivalentLoad - the calculated value for the required load
        /// </summary>
        /// <param name="dynEquivalentLoad">[N] - dynamic equivalent load calclulated for the mechanics</param>
        /// <param name="meanSpeed">[mm/s] - mean value of the speed</param>
        /// <returns></returns>
        public MDDouble CalcSpindelLifetime(double dynEquivalentLoad, double meanSpeed)
        {
            // Requires DynamicLoadRating to have been loaded from the addendum data; it is null
            // otherwise.
            return CalcSpindleLifetime(this.DynamicLoadRating!.ValueInSI, dynEquivalentLoad, meanSpeed);
        }

        /// <summary>
        /// Calculate life-time based on DynamicLoadRating
        /// Ball screw life-time based on:
        /// DynamicLoadRating - used for determining for how long a ball screw spindle can tolerate the applied load
        /// MeanSpeed - the mean value of the linear actuator speed
        /// dynEquivalentLoad - the calculated value for the required load
        /// </summary>
        /// <param name="dynLoadRating">dynamic load rating of the spindle</param>
        /// <param name="dynEquivalentLoad">[N] - dynamic equivalent load calclulated for the mechanics</param>
        /// <param name="meanSpeed">[mm/s] - mean value of the speed</param>
        /// <returns></returns>
        public static MDDouble CalcSpindleLifetime(double dynLoadRating, double dynEquivalentLoad, double meanSpeed)
        {
            // MeanSpeed is in mm/s - calulate the single rotation in mm/rev = velocity / diameter
            double L = Math.Pow(dynLoadRating / dynEquivalentLoad, 3) * 1e6; //lifetime in revolution of spindle
            // Life in revolutions divided by meanSpeed/(2*PI) gives time; the result is capped at
            // 180000000 so a tiny mean speed or load cannot yield an unbounded value. Zero
            // meanSpeed divides to infinity and the cap then applies; zero dynEquivalentLoad does
            // the same through L.
            return new MDDouble(Math.Min(180000000, L / (meanSpeed/(2*Math.PI))), new TimeUnit()); // Max lifetime is set to 1.8e8 (depending on hardware)
        }

        public IReadOnlyList<RmsOperationPoint>? NominalPointsAtStandstillForce => nominalPointsAtStandstillForce;

        public MDDouble ForceStandstill {
            get
            {
                if(forceStandstill != null) return forceStandstill; 
                // Prefers the model without brake and falls back to the one with brake; returns
                // null only if neither was found, which IsDataConsistent reports as inconsistent.
                SynchronAcMotorModel? pmsm = GetPmsmMotorModel(); // Defaults to ok if at least one is there

                // Force = motor torque / thread lead * mechanical efficiency. Example: 10 N*m over
                // a lead of 0.01 m with efficiency 0.9 gives 900 N, shown in kN. The value is
                // computed once and cached in the backing field.
                forceStandstill = new MDDouble(
                    // Torque in N*m / (m / rev) * m/ rev / (m/s) => N / m/s
                    pmsm.ContinousStallTorqueForce.ValueInSI / pmsm.ThreadLead.ValueInSI * pmsm.MechEff.ValueInSI, 
                    new ForceUnit());
                forceStandstill.SetUnitWithDisplayText("kN");

                return forceStandstill;
            }
        }
        public MDDouble ForcePeak {
            get
            {
                if(forcePeak != null) return forcePeak; 
                SynchronAcMotorModel? pmsm = GetPmsmMotorModel(); // Defaults to ok if at least one is there

                forcePeak = new MDDouble(
                    // Torque in N*m / (m / rev) * m/ rev / (m/s) => N / m/s
                    pmsm.PeakTorqueForce.ValueInSI / pmsm.ThreadLead.ValueInSI * pmsm.MechEff.ValueInSI, 
                    new ForceUnit());
                forcePeak.SetUnitWithDisplayText("kN");

                return forcePeak;
            }
        }
        public MDDouble ForceRated {
            get
            {
                if(forceRated != null) return forceRated; 
                SynchronAcMotorModel? pmsm = GetPmsmMotorModel(); // Defaults to ok if at least one is there

                forceRated = new MDDouble(
                    // Torque in N*m / (m / rev) * m/ rev / (m/s) => N / m/s
                    pmsm.RmsTorqueForce.ValueInSI / pmsm.ThreadLead.ValueInSI * pmsm.MechEff.ValueInSI, 
                    new ForceUnit());
                forceRated.SetUnitWithDisplayText("kN");

                return forceRated;
            }
        }
        public MDDouble VelocityRated {
            get
            {
                if(velocityRated != null) return velocityRated; 
                SynchronAcMotorModel? pmsm = GetPmsmMotorModel(); // Defaults to ok if at least one is there

                // Computed once and cached; velocity = rated motor speed * thread lead.
                velocityRated = new MDDouble(pmsm.RmsSpeedAtNomRmsUmain.ValueInSI * pmsm.ThreadLead.ValueInSI, new LinearSpeedUnit());

                return velocityRated;
            }
        }
    }
}
