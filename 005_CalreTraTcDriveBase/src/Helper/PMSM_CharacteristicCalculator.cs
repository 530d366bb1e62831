/*
 * Builds the characteristic curves of permanent-magnet synchronous motors, rotary or linear: the
 * continuous (S1) torque or force curve over speed, and the voltage-limited boundary curve for
 * motoring and braking. A factory picks the calculator type from the motor construct type or from
 * the type of the additional motor data, and the Motor property resolves the model from whichever
 * source was given. The S1 path fits a polynomial through the RMS operation points plus the
 * standstill torque and samples it up to its zero crossing. The voltage path uses Newton iteration
 * to find, for each speed, the current at which the d-q stator voltage reaches the supply limit.
 * Both paths end in the same step, which converts raw values from the standard units to the
 * selected units and then applies optional scaling. Unit and scaling properties are read at
 * calculation time, so they must be set before any Calc method is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privalix.TcDriveCommon.LinAlg;
using CalreTra.TcDriveBase.Models;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveBase.Helper
{
    /// <summary>
    /// Calculations read motor data through Motor, which comes either from the model or from the
    /// additional data passed to a protected constructor. The virtual limits, scaling and curve
    /// methods let derived calculators replace single steps.
    /// </summary>
    public class PMSM_CharacteristicCalculator
    {
        #region Member

        /// <summary>
        /// Set only by the constructor that takes a motor model; Motor prefers it over the
        /// additional data.
        /// </summary>
        private SynchronAcMotorModel synchronMotorModel;

        /// <summary>
        /// Set only by the constructor that takes additional data; if no model was given, Motor
        /// falls back to the MotorModel held in this data.
        /// </summary>
        private IPmsmMotorAddData pmsmMotorAddData;

        #endregion Member

        #region Construction
        /// <summary>
        /// Shared setup for both protected constructors. It stores the supply voltage as a voltage
        /// quantity and caps the Newton loops at 300 iterations. It also picks default units from
        /// the motion style: rpm, ampere and newton-metre for rotary, and m/s, ampere and newton
        /// otherwise.
        /// </summary>
        private PMSM_CharacteristicCalculator(double umain, bool limitByMechSpeed, Privalix.TcDriveCommon.Unit.MoveStyle moveStyle)
        {
            this.UMain = new MDDouble(umain, new VoltageUnit());
            this.MaxIterations = c_MaxIterations;

            this.LimitByMaxMechanicalSpeed = limitByMechSpeed;

            if (moveStyle == MoveStyle.Rotary)
            {
                this.X_VelUnit = Privalix.TcDriveCommon.Unit.GeneralVelUnit.GeneralVelUnitEnum.revolutionsPerMinute;
                this.Y_CurrentUnit = Privalix.TcDriveCommon.Unit.CurrentUnit.CurrentUnitEnum.ampere;
                this.Y_ForceUnit = Privalix.TcDriveCommon.Unit.GeneralForceUnit.GeneralForceUnitEnum.newtonMeter;
            }
            else
            {
                this.X_VelUnit = Privalix.TcDriveCommon.Unit.GeneralVelUnit.GeneralVelUnitEnum.metersPerSecond;
                this.Y_CurrentUnit = Privalix.TcDriveCommon.Unit.CurrentUnit.CurrentUnitEnum.ampere;
                this.Y_ForceUnit = Privalix.TcDriveCommon.Unit.GeneralForceUnit.GeneralForceUnitEnum.newton;
            }

            // Starting with the selected units equal to the standard units makes all three
            // Has*Unit flags true, so no conversion runs until a caller changes X_VelUnit,
            // Y_CurrentUnit or Y_ForceUnit.
            this.X_VelUnitStandard = this.X_VelUnit;
            this.Y_CurrentUnitStandard = this.Y_CurrentUnit;
            this.Y_ForceUnitStandard = this.Y_ForceUnit;

            // A scaling of exactly 1 switches the extra multiplication off, because
            // HasAddX_VelScaling and HasAddY_ForceScaling compare against 1.
            this.X_VelScaling = 1;
            this.Y_ForceScaling = 1;
        }

        protected PMSM_CharacteristicCalculator(SynchronAcMotorModel mot, double umain, bool limitByMechSpeed, MoveStyle moveStyle)
            : this(umain, limitByMechSpeed, moveStyle)
        {
            this.synchronMotorModel = mot;            
        }

        protected PMSM_CharacteristicCalculator(IPmsmMotorAddData mot, double umain, bool limitByMechSpeed, MoveStyle moveStyle)
            : this(umain, limitByMechSpeed, moveStyle)
        {            
            this.pmsmMotorAddData = mot;
        }

        /// <summary>
        /// Chooses the calculator from the motor construct type. SyncRot and SyncLin give this
        /// class with rotary or linear units, SyncLinActuator gives the linear-actuator calculator,
        /// and any other type throws NotImplementedException. The supply voltage is passed on as
        /// its SI value.
        /// </summary>
        public static PMSM_CharacteristicCalculator CreateCharacteristicCalculator(SynchronAcMotorModel mot, MDDouble umain, bool limitByMechSpeed = true)
        {
            ConstrTypeType e_consType = mot.ConstructType;

            switch (e_consType)
            {                
                case ConstrTypeType.SyncRot:
                    return new PMSM_CharacteristicCalculator(mot, umain.ValueInSI, limitByMechSpeed, MoveStyle.Rotary);

                case ConstrTypeType.SyncLin:
                    return new PMSM_CharacteristicCalculator(mot, umain.ValueInSI, limitByMechSpeed, MoveStyle.Linear);

                case ConstrTypeType.SyncLinActuator:
                    return new PMSMLinAct_CharacteristicCalculator(mot, umain.ValueInSI, limitByMechSpeed);

                default:
                    throw new System.NotImplementedException("Construct Type " + mot.ConstructType.ToString() + "not known");
            }
        }

        /// <summary>
        /// Unlike the model overload, a null argument returns null instead of throwing. The type
        /// checks run in order and the first match decides.
        /// </summary>
        public static PMSM_CharacteristicCalculator CreateCharacteristicCalculator(IPmsmMotorAddData motAddData, MDDouble umain, bool limitByMechSpeed = true)
        {
            if (motAddData == null)
                return null;

            if (motAddData is LinearActuatorAddData)
                return new PMSMLinAct_CharacteristicCalculator(motAddData as LinearActuatorAddData, umain.ValueInSI, limitByMechSpeed);
            
            if (motAddData is RotaryPmsmAddData)
                return new PMSM_CharacteristicCalculator(motAddData, umain.ValueInSI, limitByMechSpeed, MoveStyle.Rotary);

            if (motAddData is LinearPmsmAddData)
                return new PMSM_CharacteristicCalculator(motAddData, umain.ValueInSI, limitByMechSpeed, MoveStyle.Linear);

            if (motAddData is RotaryPmsmDriveIncludedAddData)
                return new PmsmDriveInclued_CharacteristicCalculator(motAddData as RotaryPmsmDriveIncludedAddData, umain.ValueInSI, limitByMechSpeed);
            
            // Reached only when the data matched none of the four type checks.
            throw new System.NotImplementedException("Construct Type " + motAddData.MotorModel.ConstructType.ToString() + "not known");
        }

        #endregion Construction

        #region Properties

        /// <summary>
        /// Returns the directly given model first, then the model inside the additional data, and
        /// otherwise null. The calculations need a non-null result, since they read members from it
        /// directly.
        /// </summary>
        public SynchronAcMotorModel Motor
        {
            get
            {
                if (synchronMotorModel != null)
                    return synchronMotorModel;

                if (pmsmMotorAddData != null)
                    return pmsmMotorAddData.MotorModel;

                return null;
            }
        }

        public IPmsmMotorAddData PmsmMotorAddData
        {
            get { return pmsmMotorAddData; }
        }

        /// <summary>
        /// Fixed at construction. Its SI value sets the start guess of the speed iteration and the
        /// limit term UMain²/3 in the rotor voltage residual.
        /// </summary>
        public MDDouble UMain { get; private set; }

        /// <summary>
        /// Upper bound for both Newton loops. Because the loop test is cit &lt;= MaxIterations, up
        /// to MaxIterations + 1 steps run, which is 301 with the default.
        /// </summary>
        public int MaxIterations { get; set; }

        /// <summary>
        /// When true, the S1 end speed and each voltage-boundary speed point are clamped to
        /// MechanicalSpeedLimit.
        /// </summary>
        public bool LimitByMaxMechanicalSpeed { get; set; }

        /// <summary>
        /// Speed clamp in SI units, taken from the motor model unless a derived calculator
        /// overrides it.
        /// </summary>
        public virtual double MechanicalSpeedLimit
        {
            get { return this.Motor.MaxMechanicalSpeed.ValueInSI; }
        }

        /// <summary>
        /// Peak current in SI. It clamps the voltage-boundary current and sets the start value,
        /// difference step and tolerance of the current Newton loop. It also sets the low-current
        /// probe in PsiPM.
        /// </summary>
        public virtual double CurrentLimit
        {
            get { return this.Motor.PeakCurrent.ValueInSI; }
        }

        public GeneralVelUnit.GeneralVelUnitEnum X_VelUnitStandard { get; private set; }
        public GeneralVelUnit.GeneralVelUnitEnum X_VelUnit { get; set; }
        /// <summary>
        /// True while X_VelUnit still equals the unit picked at construction; only then is velocity
        /// conversion skipped. The current and force flags below follow the same pattern.
        /// </summary>
        public bool HasStandardVelUnit { get { return this.X_VelUnitStandard == this.X_VelUnit; } }

        public CurrentUnit.CurrentUnitEnum Y_CurrentUnitStandard { get; private set; }
        public CurrentUnit.CurrentUnitEnum Y_CurrentUnit { get; set; }
        public bool HasStandardCurrentUnit { get { return this.Y_CurrentUnitStandard == this.Y_CurrentUnit; } }

        public GeneralForceUnit.GeneralForceUnitEnum Y_ForceUnitStandard { get; private set; }
        public GeneralForceUnit.GeneralForceUnitEnum Y_ForceUnit { get; set; }
        public bool HasStandardForceUnit { get { return this.Y_ForceUnitStandard == this.Y_ForceUnit; } }

        private bool HasStandardUnits { get { return (this.HasStandardVelUnit && this.HasStandardCurrentUnit && this.HasStandardForceUnit); } }

        /// <summary>
        /// Extra factor applied to speed after unit conversion. The protected setter lets derived
        /// calculators set it, and the value 1 means no scaling.
        /// </summary>
        public virtual double X_VelScaling { get; protected set; }
        public bool HasAddX_VelScaling { get { return this.X_VelScaling != 1; } }

        /// <summary>
        /// Extra factor for torque or force after unit conversion. Current values are not scaled in
        /// any of the shown curve paths.
        /// </summary>
        public virtual double Y_ForceScaling { get; protected set; }
        public bool HasAddY_ForceScaling { get { return this.Y_ForceScaling != 1; } }
        #endregion Properties

        #region Public methods

        /// <summary>
        /// sorting by RMS-Umain values
        /// </summary>
        /// <param name="descending"></param>
        /// <returns></returns>
        public virtual List<RmsOperationPoint> GetOrderedRmsOpPoint(bool descending = false)
        {
            // Builds a new list on each call, sorted by RMS supply voltage in SI. orderby is a
            // stable sort, so points with equal voltage keep their order in the model.
            if (descending)
            {
                return (from x in this.Motor.RmsOperationPoints
                          orderby x.RmsUmain.ValueInSI descending
                          select x).ToList();
            }
            else
            {
                return (from x in this.Motor.RmsOperationPoints
                          orderby x.RmsUmain.ValueInSI
                          select x).ToList();
            }
        }

        public RmsOperationPoint GetRmsOpPointVoltageBounded(double voltage)
        {
            // Returns an exact match if one exists, else the last point below the requested
            // voltage. For points at 230, 400 and 480 V, a request of 420 V returns the 400 V
            // point. A request of 200 V returns null, as does an empty list.
            RmsOperationPoint outPoint = null;

            // Both sides are rounded to 0.1 V before comparing, so 399.96 V and 400.04 V both
            // count as 400.0 V.
            voltage = Math.Round(voltage,1);
            foreach(var value in this.GetOrderedRmsOpPoint())
            {
                var v = Math.Round(value.RmsUmain.ValueInSI, 1);

                // The first point above the voltage ends the walk, which relies on the ascending
                // order that GetOrderedRmsOpPoint gives by default.
                if (v > voltage)
                {
                    return outPoint;
                }
                else if (v == voltage)
                {
                    return value;
                }
                else
                {
                    outPoint = value;
                }
            }

            // Reached when every point is below the voltage, which gives the highest point.
            return outPoint;
        }

        /// <summary>
        /// Calculates the S1 curve and the voltage boundary with 'size' parameter. (based on eg. RMS operation points) 
        /// </summary>
        /// <param name="size">number of curve points</param>
        /// <returns>
        /// Returns the boundary curves: 
        /// speed in unit of parameter X_VelUnit,
        /// force/torque in unit of parameter Y_ForceUnit 
        /// </returns>
        public BoundaryCurves CalcBoundaryCurvesOutForce(uint size = 100, bool is4Quadrant = false, bool useMotorBrakeCurve = true)
        {
            // The S1 curve is computed for the first quadrant only, because is4Quadrant is not
            // passed to it; the flag goes to the BoundaryCurves constructor instead.
            var core = this.CalcContinuousOperationCurveOutForce(size);
            Tuple<Vector, Vector> voltage =  null;

            // Separate motoring and braking voltage curves are computed only when both flags are
            // set. In that case the same S1 curve is passed for both directions.
            if (useMotorBrakeCurve & is4Quadrant)
            {
                var voltageWB = this.CalcVoltageBoundaryOutForceWithBrake(size);

                return new BoundaryCurves(core, core, voltageWB.Item1, voltageWB.Item2, is4Quadrant);

            }
            else
            {
                // Otherwise a single first-quadrant motoring boundary is used.
                voltage = this.CalcVoltageBoundaryOutForce(size, false, false);
            }
                                    
            return new BoundaryCurves(core, voltage, is4Quadrant);
        }

        public DriveBoundaryCurves CalcBoundaryCurvesOutForce(MDDouble driveNomCurrent, MDDouble driveMaxCurrent, uint size = 100, bool is4Quadrant = false, bool useMotorBrakeCurve = true)
        {
            var core = this.CalcContinuousOperationCurveOutForce(size);
            Tuple<Vector, Vector> voltage = null;

            // The drive's nominal and maximum currents become torque or force through the motor
            // torque-current curve, which is held constant outside its range.
            var curCtrlFnomNew = this.Motor.TorqueCurrentCurve.Evaluate(driveNomCurrent.ValueInSI, CharacteristicBase.OutsideRangeEval.Constant);
            var curCtrlFmaxNew = this.Motor.TorqueCurrentCurve.Evaluate(driveMaxCurrent.ValueInSI, CharacteristicBase.OutsideRangeEval.Constant);
            if (this.Motor.ConstructType == ConstrTypeType.SyncLinActuator)
            {
                // For a linear actuator, motor torque becomes thrust by dividing by the thread
                // lead and multiplying by the mechanical efficiency. A torque of 2 with lead 0.01
                // and efficiency 0.9 gives 2 / 0.01 * 0.9 = 180.
                var p = this.Motor.ThreadLead.ValueInSI;
                var eta = this.Motor.MechEff.ValueInSI;
                curCtrlFnomNew = curCtrlFnomNew / p * eta;
                curCtrlFmaxNew = curCtrlFmaxNew / p * eta;
            }

            if (useMotorBrakeCurve & is4Quadrant)
            {
                var voltageWB = this.CalcVoltageBoundaryOutForceWithBrake(size);

                return new DriveBoundaryCurves(core, core, voltageWB.Item1, voltageWB.Item2, curCtrlFnomNew, curCtrlFmaxNew, is4Quadrant);
            }
            else
            {
                voltage = this.CalcVoltageBoundaryOutForce(size, false, false);
            }

            return new DriveBoundaryCurves(core, voltage, curCtrlFnomNew, curCtrlFmaxNew, is4Quadrant);
            
        }

        /// <summary>
        /// Same structure as the force variant, but with current instead of torque or force on the
        /// Y axis.
        /// </summary>
        public BoundaryCurves CalcBoundaryCurvesCurrent(uint size = 100, bool is4Quadrant = false, bool useMotorBrakeCurve = true)
        {
            var core = this.CalcContinuousOperationCurveCurrent(size);
            Tuple<Vector, Vector> voltage = null;

            if (useMotorBrakeCurve & is4Quadrant)
            {
                var voltageWB = this.CalcVoltageBoundaryCurrentWithBrake(size);

                return new BoundaryCurves(core, core, voltageWB.Item1, voltageWB.Item2, is4Quadrant);

            }
            else
            {
                voltage = this.CalcVoltageBoundaryCurrent(size, false, false);
            }
            

            return new BoundaryCurves(core, voltage, is4Quadrant);
        }

        public DriveBoundaryCurves CalcBoundaryCurvesCurrent(MDDouble driveNomCurrent, MDDouble driveMaxCurrent, uint size = 100, bool is4Quadrant = false, bool useMotorBrakeCurve = true)
        {
            var core = this.CalcContinuousOperationCurveCurrent(size);
            Tuple<Vector, Vector> voltage = null;
            if (useMotorBrakeCurve & is4Quadrant)
            {
                var voltageWB = this.CalcVoltageBoundaryCurrentWithBrake(size);

                // The drive currents go into the result unchanged in SI, with no curve lookup,
                // since the Y axis here already holds current.
                return new DriveBoundaryCurves(core, core, voltageWB.Item1, voltageWB.Item2, driveNomCurrent.ValueInSI, driveMaxCurrent.ValueInSI, is4Quadrant);
            }
            else
            {
                voltage = this.CalcVoltageBoundaryCurrent(size, false, false);
            }

            return new DriveBoundaryCurves(core, voltage, driveNomCurrent.ValueInSI, driveMaxCurrent.ValueInSI, is4Quadrant);
        }

        /// <summary>
        /// Returns speed, current and torque or force along the S1 curve. Current comes from
        /// inverting the torque-current curve at each SI force value, held constant outside the
        /// curve range. It is therefore found before the force is converted or scaled.
        /// </summary>
        public Tuple<Vector, Vector, Vector> CalcContinuousOperationCurve(uint size = 100, bool is4Quadrant = false)
        {
            var omegaMechAndForce = this.CalcS1Curve(size);

            Vector X_S1 = omegaMechAndForce.Item1;
            Vector YForceS1 = omegaMechAndForce.Item2;

            Vector YCurrentS1 = new Vector(YForceS1.Length);

            for (int i = 0; i < YForceS1.Length; i++)
            {
                YCurrentS1[i] = this.Motor.TorqueCurrentCurve.EvaluateInverse(YForceS1[i], CharacteristicBase.OutsideRangeEval.Constant);
            }

            // Raw values are treated as being in the standard units. Conversion runs first and the
            // extra scaling after it, the same order as in the voltage-boundary path.
            if (!this.HasStandardVelUnit)
            {
                X_S1 = Privalix.TcDriveCommon.Unit.GeneralVelUnit.ConvertFromTo(X_S1, this.X_VelUnitStandard, this.X_VelUnit);
            }

            if (!this.HasStandardCurrentUnit)
            {
                YCurrentS1 = Privalix.TcDriveCommon.Unit.CurrentUnit.ConvertFromTo(YCurrentS1, this.Y_CurrentUnitStandard, this.Y_CurrentUnit);
            }

            if (!this.HasStandardForceUnit)
            {
                YForceS1 = Privalix.TcDriveCommon.Unit.GeneralForceUnit.ConvertFromTo(YForceS1, this.Y_ForceUnitStandard, this.Y_ForceUnit);
            }

            if (this.HasAddX_VelScaling)
            {
                X_S1.mult(this.X_VelScaling);
            }

            if (this.HasAddY_ForceScaling)
            {
                YForceS1.mult(this.Y_ForceScaling);
            }

            // Mirroring happens last, on values that are already converted and scaled.
            if (is4Quadrant)
            {
                return BoundaryCurves.Make4QuadrantCurveTriple(X_S1, YCurrentS1, YForceS1);
            }

            return new Tuple<Vector, Vector, Vector>(X_S1, YCurrentS1, YForceS1);
        }

        public Tuple<Vector, Vector> CalcContinuousOperationCurveCurrent(uint size = 100, bool is4Quadrant = false)
        {
            // Runs the full triple calculation, including the inverse curve lookup, and then drops
            // the force.
            var voltage = this.CalcContinuousOperationCurve(size, is4Quadrant);

            return new Tuple<Vector, Vector>(voltage.Item1, voltage.Item2);
        }

        /// <summary>
        /// Same steps as CalcContinuousOperationCurve without the current column, which avoids the
        /// inverse curve lookup.
        /// </summary>
        public Tuple<Vector, Vector> CalcContinuousOperationCurveOutForce(uint size = 100, bool is4Quadrant = false)
        {
            var omegaMechAndForce = this.CalcS1Curve(size);

            Vector X_S1 = omegaMechAndForce.Item1;
            Vector YForceS1 = omegaMechAndForce.Item2;
            
            if (!this.HasStandardVelUnit)
            {
                X_S1 = Privalix.TcDriveCommon.Unit.GeneralVelUnit.ConvertFromTo(X_S1, this.X_VelUnitStandard, this.X_VelUnit);
            }
            
            if (!this.HasStandardForceUnit)
            {
                YForceS1 = Privalix.TcDriveCommon.Unit.GeneralForceUnit.ConvertFromTo(YForceS1, this.Y_ForceUnitStandard, this.Y_ForceUnit);
            }

            if (this.HasAddX_VelScaling)
            {
                X_S1.mult(this.X_VelScaling);
            }

            if (this.HasAddY_ForceScaling)
            {
                YForceS1.mult(this.Y_ForceScaling);
            }
            if (is4Quadrant)
            {
                return BoundaryCurves.Make4QuadrantCurve(X_S1, YForceS1);
                
            }

            return new Tuple<Vector, Vector>(X_S1, YForceS1);
        }
        #endregion Public methods

        #region Protected methodes
        /// <summary>
        /// S1 coefficients standard calculation
        /// </summary>
        /// <returns></returns>
        protected virtual Polynome CalculateStandardS1coeffs()
        {
            // Index 0 of both vectors is the standstill point. There, speeds keeps its initial
            // value, and currents starts filled with the continuous stall torque; the loop
            // overwrites indices 1..n with the RMS operation points. Despite its name, currents
            // holds torque or force values.
            var speeds = new Vector(Motor.RmsOperationPoints.Count + 1);               // speed in u/min
            var currents = new Vector(Motor.RmsOperationPoints.Count + 1, Motor.ContinousStallTorqueForce.ValueInSI);             // in Nm


            var i = 1;

            bool isS1consZero = true;

            // x0 is the torque of the first operation point. isS1consZero stays true only while x0
            // exists and every later point matches it exactly.
            double? x0 = Motor.RmsOperationPoints.Count > 0 ? Motor.RmsOperationPoints[0]?.RmsTorqueForce?.ValueInSI : null;
            foreach (var op in Motor.RmsOperationPoints)
            {
                speeds[i] = op.RmsSpeed.ValueInSI;
                currents[i] = op.RmsTorqueForce.ValueInSI;
                isS1consZero = (isS1consZero && x0.GetValueOrDefault() == currents[i]) && x0.HasValue;
                i++;
            }

            // A quadratic fit needs at least three samples, meaning two operation points plus
            // standstill. With fewer samples, -1 is passed to approximate.
            int fitOrder = speeds.Size > 2 ? 2 : -1;
            
            Polynome s1coeff = null;
            
            // When all points share one torque, the curve is the constant x0 and the stall torque
            // at index 0 is left out; torques 5, 5, 5 with a stall torque of 6 give a flat 5. With
            // no operation points x0 is null, so the fit path is taken.
            if (isS1consZero && x0.HasValue)
            {
                s1coeff = new Polynome(new Vector(1, x0.Value));
            }
            else
            {
                s1coeff = Polynome.approximate(speeds, currents, fitOrder);
            }
            return s1coeff;
        }

        /// <summary>
        /// To be overiden by child classes to add support for different curves/limits, e.g. rated current
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        protected virtual Tuple<Vector, Vector> CalcS1Curve(uint size = 100)
        {
            // The S1 curve ends at the speed where the fitted polynomial falls to zero.
            Polynome s1coeff = this.CalculateStandardS1coeffs();

            var xRoots = s1coeff.calcRoots();

            double omegaMechMax = 0;
            Vector omegaMechAxis = null;

            if (xRoots != null)
            {
                // After sorting, the smallest root is used if it is positive or the only one,
                // otherwise the second root. Roots -300 and 4000 therefore give an end speed of
                // 4000.
                xRoots.sort();
                if (xRoots[0] > 0 || xRoots.Length == 1)
                {
                    omegaMechMax = xRoots[0];
                }
                else
                {
                    omegaMechMax = xRoots[1]; // maximum speed based on motor model description, zero crossing, v_max
                }
                

                if (this.LimitByMaxMechanicalSpeed)
                {
                    // The mechanical limit can shorten the axis but cannot lengthen it.
                    omegaMechMax = Math.Min(omegaMechMax, MechanicalSpeedLimit);
                }
                omegaMechAxis = Vector.linspace(0, omegaMechMax, size);
            }
            else
            {
                // Without roots the curve ends at the mechanical limit, and the requested size is
                // ignored.
                omegaMechMax = MechanicalSpeedLimit;
                omegaMechAxis = Vector.linspace(0, omegaMechMax, 100); // Values for characteristic curve is fixed with 100 at this case!
            }            

            // Calculate S1 operation curve
            return new Tuple<Vector, Vector>(omegaMechAxis, s1coeff.eval(omegaMechAxis));
        }
                        

        private Tuple<Tuple<Vector, Vector, Vector>, Tuple<Vector, Vector, Vector>> CalcVoltageBoundaryWithBrake(uint size = 100)
        {
            
            // Computes the boundary twice, once for motoring and once for braking, and each pass
            // runs through unit conversion and scaling.
            var motorCurve = this.PrepareVoltageBoundaryInternal(size);
            var motorBrakeCurve = this.PrepareVoltageBoundaryInternal(size, true);

            return new Tuple<Tuple<Vector, Vector, Vector>, Tuple<Vector, Vector, Vector>>(motorCurve, motorBrakeCurve);
        }

        /// <summary>
        /// There are three outcomes: the first-quadrant motoring curve alone, that curve mirrored
        /// into four quadrants, or motoring and braking curves combined by
        /// Make4QuadrantCurveTriple. The brake curve is computed only in the last case. Unlike the
        /// Current and OutForce wrappers, this method defaults useMotorBrakeCurve to true.
        /// </summary>
        public Tuple<Vector, Vector, Vector> CalcVoltageBoundary(uint size = 100, bool is4Quadrant = false, bool useMotorBrakeCurve = true)
        {
            var motorCurve = this.PrepareVoltageBoundaryInternal(size);

            if (!is4Quadrant)
            {
                return motorCurve;
            }

            if (!useMotorBrakeCurve)
            {
                return BoundaryCurves.Make4QuadrantCurveTriple(motorCurve.Item1, motorCurve.Item2, motorCurve.Item3);
            }

            var motorBrakeCurve = this.PrepareVoltageBoundaryInternal(size, true);


            return BoundaryCurves.Make4QuadrantCurveTriple(motorCurve.Item1, motorCurve.Item2, motorCurve.Item3,
                                                            motorBrakeCurve.Item1, motorBrakeCurve.Item2, motorBrakeCurve.Item3);
        }

        private Tuple<Vector, Vector, Vector> PrepareVoltageBoundaryInternal(uint size = 100, bool brakeCurve = false)
        {
            // Applies unit conversion and then extra scaling to the raw SI boundary, in the same
            // order as the S1 path, so both curves come out in the same units.
            var omegaMechAndForce = this.CalcVoltageBoundaryInternal(size, brakeCurve);

            Vector X = omegaMechAndForce.Item1;
            Vector YCurrent = omegaMechAndForce.Item2;
            Vector YForce = omegaMechAndForce.Item3;

            if (!this.HasStandardVelUnit)
            {
                X = Privalix.TcDriveCommon.Unit.GeneralVelUnit.ConvertFromTo(X, this.X_VelUnitStandard, this.X_VelUnit);
            }

            if (!this.HasStandardCurrentUnit)
            {
                YCurrent = Privalix.TcDriveCommon.Unit.CurrentUnit.ConvertFromTo(YCurrent, this.Y_CurrentUnitStandard, this.Y_CurrentUnit);
            }

            if (!this.HasStandardForceUnit)
            {
                YForce = Privalix.TcDriveCommon.Unit.GeneralForceUnit.ConvertFromTo(YForce, this.Y_ForceUnitStandard, this.Y_ForceUnit);
            }

            if (this.HasAddX_VelScaling)
            {
                X.mult(this.X_VelScaling);
            }

            if (this.HasAddY_ForceScaling)
            {
                YForce.mult(this.Y_ForceScaling);
            }

            return new Tuple<Vector, Vector, Vector>(X, YCurrent, YForce);
        }

        /// <summary>
        /// Calculate Voltage boundary from the rotor voltage equations. This is done for every value of speed up to the idle speed.
        /// </summary>
        /// <param name="size"></param>
        protected virtual Tuple<Vector, Vector, Vector> CalcVoltageBoundaryInternal(uint size = 100, bool brakeCurve = false)
        {
            // The axis ends at the idle speed, where zero current already needs the full supply
            // voltage. Despite its name, omegaElMax holds a mechanical speed, because
            // CalcIdleVelocity converts back from electrical.
            double omegaElMax = this.CalcIdleVelocity(0);

            Vector omegaMechAxis = Vector.linspace(0, omegaElMax, size);

            Vector currentAxis = new Vector(size);
            Vector forceAxis = new Vector(size);

            double omegaEl = 0;

            int breakPointIdx = -1;
            for (int i = 0; i < size; i++)
            {
                // The voltage equations work on electrical speed, so each mechanical axis value is
                // first multiplied by the generalized pole pair number.
                omegaEl = this.Mech2ElectricVelocity(omegaMechAxis[i]);

                double iMag = -1;

                int cIter = 0;

                // Start values are fractions of CurrentLimit. A Newton run that ends below zero is
                // retried from the next start, and if all five end negative, the result started
                // from 0 is kept.
                double[] angleStartValues = new double[] { 0.5, 1, 1.5, 2, 0};

                do
                {
                    // A gamma of 0 puts all current on the q axis: id = 0 and iq = ±I, with the
                    // sign set by brakeCurve.
                    iMag = VoltageBoundaryCurrent(omegaEl, 0, angleStartValues[cIter], brakeCurve);

                    cIter++;
                }
                while (iMag < 0 && cIter < angleStartValues.Length);

                if (this.LimitByMaxMechanicalSpeed)
                {
                    // The clamp changes only the stored speed value; the current for this point
                    // was already solved at the unclamped speed.
                    omegaMechAxis[i] = Math.Min(omegaMechAxis[i], MechanicalSpeedLimit);
                }

                // Current above CurrentLimit is cut to the limit. breakPointIdx ends up as the
                // last index where this happened.
                if(iMag > CurrentLimit)
                {
                    iMag = CurrentLimit;
                    breakPointIdx = i;
                }


                currentAxis[i] = iMag;


                //Berechne statisches Moment
                double force = (this.Motor.TorqueCurrentCurve != null && this.Motor.TorqueCurrentCurve.NrOfPoints >=2 ?
                this.Motor.TorqueCurrentCurve.Evaluate(currentAxis[i], CharacteristicBase.OutsideRangeEval.Constant) : this.Motor.TorqueForceConstant.ValueInSI * currentAxis[i]);

                // Berechne Force/Torque mit iron losses (Ironloss) falls vorhanden
                if (this.Motor.IronLoss != null)
                {
                    // Iron loss adjusts the static torque for speed and current, and a negative
                    // result is floored at zero.
                    force = this.Motor.IronLoss.ApplyIronLoss(omegaMechAxis[i], force, currentAxis[i]);

                    if (force < 0) force = 0;
                }

                if (this.Motor.PeakTorqueForce != null)
                {
                    // Peak torque caps the value last, after the iron-loss adjustment.
                    force = Math.Min(force, this.Motor.PeakTorqueForce.ValueInSI);
                }


                forceAxis[i] = force;
            }

            // The final point, at idle speed, is forced to zero current and zero torque so the
            // curve ends on the speed axis.
            forceAxis[(int)size - 1] = 0;
            currentAxis[(int)size - 1] = 0;

            // Points between standstill and the last current-limited point are dropped: the curve
            // keeps index 0 and continues from breakPointIdx. With size 100 and the limit hit up
            // to index 29, 1 + 100 - 29 = 72 points remain. A breakPointIdx of 0 leaves the curve
            // whole.
            if(breakPointIdx > 0)
            {
                omegaMechAxis = ShortenBoundaryCurveArray(omegaMechAxis, breakPointIdx);
                currentAxis = ShortenBoundaryCurveArray(currentAxis, breakPointIdx);
                forceAxis = ShortenBoundaryCurveArray(forceAxis, breakPointIdx);
            }

            return new Tuple<Vector, Vector, Vector>(omegaMechAxis, currentAxis, forceAxis);
        }
        
        public Tuple<Vector, Vector> CalcVoltageBoundaryCurrent(uint size = 100, bool is4Quadrant = false, bool useMotorBrakeCurve = false)
        {
            // Speed and current of the boundary; braking is off by default here.
            var voltage = this.CalcVoltageBoundary(size, is4Quadrant, useMotorBrakeCurve);

            return new Tuple<Vector, Vector>(voltage.Item1, voltage.Item2);
        }

        private Tuple<Tuple<Vector, Vector>, Tuple<Vector, Vector>> CalcVoltageBoundaryCurrentWithBrake(uint size = 100)
        {
            // Splits the motoring and braking triples into speed-current pairs.
            var voltage = this.CalcVoltageBoundaryWithBrake(size);

            return new Tuple<Tuple<Vector, Vector>, Tuple<Vector, Vector>>(
                new Tuple<Vector, Vector>(voltage.Item1.Item1, voltage.Item1.Item2),
                new Tuple<Vector, Vector>(voltage.Item2.Item1, voltage.Item2.Item2)
                );
        }

        public Tuple<Vector, Vector> CalcVoltageBoundaryOutForce(uint size = 100, bool is4Quadrant = false, bool useMotorBrakeCurve = false)
        {
            // Speed and torque or force of the boundary, without the current column.
            var voltage = this.CalcVoltageBoundary(size, is4Quadrant, useMotorBrakeCurve);

            return new Tuple<Vector, Vector>(voltage.Item1, voltage.Item3);
        }

        private Tuple<Tuple<Vector, Vector>, Tuple<Vector,Vector>> CalcVoltageBoundaryOutForceWithBrake(uint size = 100)
        {
            var voltage = this.CalcVoltageBoundaryWithBrake(size);

            return new Tuple<Tuple<Vector, Vector>, Tuple<Vector, Vector>>(
                new Tuple<Vector, Vector>(voltage.Item1.Item1, voltage.Item1.Item3),
                new Tuple<Vector, Vector>(voltage.Item2.Item1, voltage.Item2.Item3)
                );
        }

        /// <summary>
        /// Keeps the first value and the values from the break point on
        /// </summary>
        /// <param name="vec"></param>
        /// <param name="breakPointIdx"></param>
        /// <returns></returns>
        private static Vector ShortenBoundaryCurveArray(Vector vec, int breakPointIdx)
        {
            // The result holds the first value plus every value from breakPointIdx to the end.
            var result = new Vector(1 + vec.Length - breakPointIdx)
            {
                [0] = vec[0]
            };

            result.setSlice(1, vec.slice(breakPointIdx));
            return result;
        }
        #endregion Protected methodes

        #region PrivateMethodes

        private double CalcIdleVelocity(double gamma = 0)
        {
            // Solves for the electrical speed at which zero current meets the voltage limit, then
            // converts it to mechanical speed.
            return this.ELectric2MechVelocity(this.VoltageBoundarySpeed(0,gamma));
        }

        private const int c_MaxIterations = 300;

        /// <summary>
        /// Newton iteration on electrical speed at a fixed current. The start guess is UMain
        /// divided by the voltage constant, and the derivative is a forward difference with step
        /// delta = start / 1000. The loop stops when the residual magnitude drops to delta or the
        /// iteration cap is reached. With I = 0 only the flux term remains, so the root is UMain /
        /// (sqrt(3) · PsiPM).
        /// </summary>
        private double VoltageBoundarySpeed(double I, double gamma = 0, bool brakeCurve = false)
        {
            double cosGamma = Math.Cos(gamma);
            double sinGamma = Math.Sin(gamma);

            double c = brakeCurve ? -1 : +1; //brake current for brake curve, otherwise + current for motor curve

            // normierte Werte will ich haben!
            double omegaEl = this.UMain.ValueInSI / this.Motor.VoltageConstant.ValueInSI;

            double error = this.ErrorRotorVoltage(I * sinGamma, c * I  * cosGamma, omegaEl);
            
            double delta = omegaEl / 1000.0;
            double abserr = 1000.0 * delta;
            double deriv, omega_temp;

            int cit = 0;

            do
            {
                omega_temp = omegaEl + delta;

                deriv = (this.ErrorRotorVoltage(I * sinGamma, c * I * cosGamma, omega_temp) - error) / delta;

                omegaEl -= error / deriv;

                error = this.ErrorRotorVoltage(I * sinGamma, c * I * cosGamma, omegaEl);

                abserr = Math.Abs(error);

                cit++;
            } while (abserr > delta && cit <= this.MaxIterations); ;

            return omegaEl;
        }

        /// <summary>
        /// Newton iteration on current magnitude at a fixed electrical speed, starting at
        /// CurrentLimit * I0factor. With CurrentLimit 10 and factor 0.5, it starts at 5, uses a
        /// difference step of 0.01 and stops once the residual is within 0.001 or the cap is
        /// reached. A run can end on a negative root, which the caller treats as a failed start.
        /// </summary>
        private double VoltageBoundaryCurrent(double omegaElectrical, double gamma = 0, double I0factor = 0.5, bool brakeCurve = false)
        {            
            double cosGamma = Math.Cos(gamma);
            double sinGamma = Math.Sin(gamma);

            double c = brakeCurve ? -1 : +1; //brake current for brake curve, otherwise + current for motor curve            
            
            double currentVal = this.CurrentLimit * I0factor;

            double error = this.ErrorRotorVoltage(currentVal * sinGamma, c * currentVal * cosGamma, omegaElectrical);

            double delta = this.CurrentLimit / 1000.0;
            double abserr = 1000.0 * delta;
            double eps = this.CurrentLimit / 10000.0;

            int cit = 0;

            do
            {
                var i_help = currentVal + delta;

                var deriv = (this.ErrorRotorVoltage(i_help * sinGamma, c * i_help * cosGamma, omegaElectrical) - error) / delta;

                currentVal -= error / deriv;

                error = this.ErrorRotorVoltage(currentVal * sinGamma, c * currentVal * cosGamma, omegaElectrical);
                                
                abserr = Math.Abs(error);

                cit++;
            } while (abserr > eps && cit <= this.MaxIterations);

            return currentVal;
        }

        /// <summary>
        /// function for finding back-EMF of current curve
        /// </summary>
        /// <param name="id"></param>
        /// <param name="iq"></param>
        /// <param name="omegaElectric"></param>
        /// <returns></returns>
        private double ErrorRotorVoltage(double id, double iq, double omegaElectric)
        {
            // wird aus halber Wicklung gerechnet
            var Rs = this.Motor.WindingResistancePh2PhWarnTemp.ValueInSI * 0.5;
            // Residual of the steady-state d-q voltage equations of a non-salient machine, using
            // half the phase-to-phase resistance and inductance as phase values. It is zero when
            // the stator voltage magnitude equals UMain / sqrt(3), negative while voltage is left
            // over, and positive when more is needed. For UMain 400 the limit term is 400² / 3 ≈
            // 53333.
            var PsiPM = this.PsiPM(iq);
            // Inductance is the second entry of LqCurrentPoints, halved, when that table has at
            // least two points; otherwise it is the halved winding inductance. Lq is set equal to
            // it.
            var Ld = this.Motor.LqCurrentPoints != null && this.Motor.LqCurrentPoints.Count >= 2 ? this.Motor.LqCurrentPoints[1].y.ValueInSI*0.5 : this.Motor.WindingInductancePh2Ph.ValueInSI * 0.5;
            var Lq = Ld;

            var Ud = Rs * id - omegaElectric * Lq * iq;
            var Uq = Rs * iq + omegaElectric * (Ld * id + PsiPM);

            // Uder Motor darf nicht mehr als die zur Verfuegung stehende Spannung haben
            return Uq * Uq + Ud * Ud - this.UMain.ValueInSI * this.UMain.ValueInSI / 3;
        }

        /// <summary>
        /// calculates the permanent magnetic flux (depending on the mathekonstante). If the TorqueCurrent curve is defindes, the estimated Mathe-constant at CurrentLimit is used. For lower currents the value is approximated linearly between the PsiPM at I=0 and the value of Mathe-constant
        /// which is based on the estimated Mathe-constant at CurrentLimit.
        /// </summary>
        /// <returns></returns>
        private double PsiPM(double iq)
        {
            // psipm_0 is the voltage constant divided by the pole pair number and by sqrt(3), and
            // it is used alone when no torque-current curve with at least two points exists.
            // Otherwise the ratio T / (3 · I · p) is probed at CurrentLimit / 10000. If the ratio
            // exceeds the probe current, the flux follows the curve at iq, with iq values up to
            // 0.0001 replaced by 0.0001. If not, the flux is interpolated linearly.
            double gpn = (double)this.GeneralizedPolePairNr;
            double psipm_0 = this.Motor.VoltageConstant.ValueInSI / gpn / Math.Sqrt(3);
            
            if (this.Motor.TorqueCurrentCurve == null || this.Motor.TorqueCurrentCurve.NrOfPoints < 2)
            {
                return psipm_0;
            }

            //Mathe-Constant in the low-current region at 0.01% of CurrentLimit
            double iqMin = this.CurrentLimit / 10000.0;
            
            double mathConstAtPeakCurrent = this.Motor.TorqueCurrentCurve.Evaluate(iqMin, CharacteristicBase.OutsideRangeEval.Constant) /3 / iqMin / gpn;

            double psipm = psipm_0;

            if (mathConstAtPeakCurrent > iqMin)
            {
                if (iq > 0.0001)
                {
                    psipm = this.Motor.TorqueCurrentCurve.Evaluate(iq, CharacteristicBase.OutsideRangeEval.Constant)/ 3d / iq / gpn;
                }
                else
                {
                    psipm = this.Motor.TorqueCurrentCurve.Evaluate(0.0001d, CharacteristicBase.OutsideRangeEval.Constant) / 3d / 0.0001 / gpn;
                }
            }
            else
            {
                //Estimation of Mathe constante at CurrentLimit, linear interpolation from PsiPM at iq=0
                iqMin = this.CurrentLimit;
                double avgBackEmfAtPeakCurrent = this.Motor.TorqueCurrentCurve.Evaluate(iqMin, CharacteristicBase.OutsideRangeEval.Constant) / 3 / iqMin / gpn;


                // Linear from psipm_0 at zero current to the ratio at CurrentLimit. With psipm_0
                // 0.2309, a ratio of 0.2 at CurrentLimit 10 and iq 5, this gives 0.2309 + (0.2 -
                // 0.2309) / 10 * 5 ≈ 0.2155.
                psipm = psipm_0 + (avgBackEmfAtPeakCurrent - psipm_0) / iqMin * iq;
            }

            // Whichever branch ran, the flux cannot rise above the no-load value psipm_0.
            if (psipm > psipm_0)
                return psipm_0;

            return psipm;
        }

        private double Mech2ElectricVelocity(double vel)
        {
            // For a rotary motor with 4 pole pairs, 100 rad/s mechanical becomes 400 rad/s
            // electrical.
            return vel * (double)this.GeneralizedPolePairNr;
        }

        private double ELectric2MechVelocity(double vel)
        {
            return vel / (double)this.GeneralizedPolePairNr;
        }

        #endregion PrivateMethodes

        #region Tools/Helper
        /// <summary>
        /// For rotary motors this is the pole pair count. For linear motors it is 2π divided by the
        /// pole pair length, so a length of 0.03 gives about 209.4, and 1 m/s maps to about 209.4
        /// rad/s electrical.
        /// </summary>
        private double GeneralizedPolePairNr
        {
            get
            {
                if (this.Motor.IsRotary)
                {
                    return this.Motor.PolePairs.ValueInSI;
                }
                else
                {
                    return 2.0 * Math.PI / this.Motor.PolePairLength.ValueInSI;
                }
            }
        }
        #endregion Tools
    }
}
