/*
 * Estimates drive controller settings from a measured frequency response, in managed code
 * (CalcCSharp) or through a native library (Calc). CalcCSharp turns each measured Bode point into
 * a complex value scaled by jω, smooths and thins the data to 131 points, then fits stiff-load,
 * two-mass and three-mass models with the particle swarm optimizer and cost functions in
 * Algorithm. From the fitted parameters it derives resonance pairs, picks a mechanic structure and
 * a Kp candidate, and checks a modelled loop built from the input's current controller values and
 * fixed observer settings, lowering Kp when the gain margin is short. Calc instead creates native
 * input, output and Bode objects, runs the native calculation, copies each result and deletes the
 * objects.
 */
namespace CalreTra.TcDriveManagerLib
{
    using System;
    using System.Linq;
    using System.ComponentModel;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Holds only static members: constants, nested value types, the Algorithm helper class, native
    /// entry points and the two public calculation methods.
    /// </summary>
    public class DMAdvancedTuning
    {
        /// <summary>
        /// Window width of the complex moving average in CalcCSharp; integer division gives a
        /// half-width of 4, so each smoothed point averages indices i−4 through i+4.
        /// </summary>
        const int MOVING_AVERAGE_SAMPLES = 9;
        /// <summary>
        /// First index CalcCSharp smooths; lower indices keep their own unaveraged converted
        /// values. The same constant also sets the particle count of the seven-parameter PSO run.
        /// </summary>
        const int MOVING_AVERAGE_STARTINDEX = 100;
        /// <summary>
        /// Size of the decimated response that every fit and the loop model work on: 50 consecutive
        /// points followed by 81 points taken at growing steps.
        /// </summary>
        const int USED_FREQUENCY_POINTS_FOR_FITTING = 131;
        /// <summary>
        /// Parameter count of the three-mass model, matching the seven entries CalcThreeMassNoInt
        /// reads.
        /// </summary>
        const int MAX_PSO_PARAMETERS = 7;
        /// <summary>
        /// PSO treats a particle as out of bounds only above this multiple of a parameter's Max,
        /// while Min stays a hard limit; with Max 2.0 a position up to 4.0 is still evaluated.
        /// </summary>
        const double PSO_SEARCHSPACE_OVERSHOOT = 2.0;

        /// <summary>
        /// Skips the first measured point: decimated point i starts from FrequencyResponses[i + 1].
        /// </summary>
        const int FREQUENCY_OFFSET = 1;
        /// <summary>
        /// Growth factor of the source index in the second decimation loop; with the truncating
        /// cast, 50 becomes 52, then 54, 56, 58, 60, 62, and later steps widen to 3 and more.
        /// </summary>
        const double SCALEFACTOR_LOGSPACED_FREQPOINTS = 1.04137;
        /// <summary>
        /// Minimum rise in dB from an antiresonance to its resonance for
        /// CalcThreeMassMechanicCharac to keep that pair; a weaker pair is replaced by the 30000
        /// placeholder.
        /// </summary>
        const double LEAST_RESONANCE_AMPLITUDEN_RANGE = 6;
        /// <summary>
        /// Required distance in dB of the modelled open-loop gain below 0 dB from the
        /// phase-crossing index onward; a shortfall scales the suggested Kp down.
        /// </summary>
        const double LEAST_GAIN_MARGIN = 12;
        const double LEAST_PHASE_MARGIN = 45;

        /// <summary>
        /// Native integers are cast straight to this enum, so member order fixes the mapping Off =
        /// 0, Basic_3rdOrder = 1, Advanced_5rdOrder = 2; reordering changes how results decode.
        /// </summary>
        public enum ObserverMode
        {
            Off,
            Basic_3rdOrder,
            Advanced_5rdOrder,
        }

        /// <summary>
        /// Plain value group for Mode, Bandwidth, CorrIqToAcc and Damping; CalcCSharp builds one
        /// with fixed values and feeds Bandwidth, Damping, CorrIqToAcc and Mode into its loop
        /// model.
        /// </summary>
        public struct Observer
        {
            public ObserverMode Mode;
            public double Bandwidth;
            public double CorrIqToAcc;
            public double Damping;

            /// <summary>
            /// Arguments map in order: w to Bandwidth, c to CorrIqToAcc, d to Damping.
            /// </summary>
            public Observer(ObserverMode mode, double w, double c, double d)
            {
                this.Mode = mode;
                this.Bandwidth = w;
                this.CorrIqToAcc = c;
                this.Damping = d;
            }
        }

        /// <summary>
        /// The native structure code is cast to this enum, so the positions StiffLoad = 0 through
        /// IdentificationFailed = 4 decide the decoding; the Description texts can be read through
        /// DescriptionAttribute.
        /// </summary>
        public enum MechanicStructure
        {
            [Description("Stiff Load")]
            StiffLoad,

            [Description("Two mass system")]
            TwoMassSystem,

            [Description("Three mass system")]
            ThreeMassSystem,

            [Description("Multi mass system")]
            MultiMassSystem,

            [Description("Identification failed")]
            IdentificationFailed,
        }

        /// <summary>
        /// Four frequencies as one value group; CalcCSharp fills them by dividing the fitted
        /// angular-style values by 2π.
        /// </summary>
        public struct Resonances
        {
            public double Resonance1;
            public double Antiresonance1;
            public double Resonance2;
            public double Antiresonance2;
        }

        /// <summary>
        /// Damping and frequency of a low-pass and a high-pass stage; CalcCSharp sets entries 0
        /// through 7 to zero, Calc copies each entry from the native library by index.
        /// </summary>
        public struct CurCmdFilterResult
        {
            public double LowpassDamping;
            public double LowpassFrequency;
            public double HighpassDamping;
            public double HighpassFrequency;

            /// <summary>
            /// Arguments map in order: ld, lf to the low-pass fields, hd, hf to the high-pass
            /// fields.
            /// </summary>
            public CurCmdFilterResult(double ld, double lf, double hd, double hf)
            {
                this.LowpassDamping = ld;
                this.LowpassFrequency = lf;
                this.HighpassDamping = hd;
                this.HighpassFrequency = hf;
            }
        }

        /// <summary>
        /// Minimal mutable complex type; the operators return a new instance, so a result never
        /// aliases its operands, while Real and Img can still be changed in place.
        /// </summary>
        private class ComplexNumber
        {
            internal double Img;
            internal double Real;


            public ComplexNumber()
            {
                this.Img = 0;
                this.Real = 0;
            }

            public ComplexNumber(double real, double img)
            {
                this.Img = img;
                this.Real = real;
            }

            /// <summary>
            /// Independent copy, so later in-place writes to Real or Img do not reach the source
            /// object.
            /// </summary>
            public ComplexNumber Clone()
            {
                return new ComplexNumber(this.Real, this.Img);
            }

            public static ComplexNumber operator +(ComplexNumber c1, ComplexNumber c2)
            {
                return new ComplexNumber(c1.Real + c2.Real, c1.Img + c2.Img);
            }

            /// <summary>
            /// (a + jb)(c + jd) = (ac − bd) + j(ad + bc). Example: (1 + 2j)(3 + 4j) = −5 + 10j.
            /// </summary>
            public static ComplexNumber operator *(ComplexNumber c1, ComplexNumber c2)
            {
                return new ComplexNumber(c1.Real * c2.Real - c1.Img * c2.Img, c1.Real * c2.Img + c1.Img * c2.Real);
            }

            /// <summary>
            /// Multiplies by the conjugate of c2 and divides by |c2|². A zero c2 gives a zero
            /// divisor, so the parts become NaN or infinity instead of an exception. Example: (1 +
            /// 2j)/(3 + 4j) = (11 + 2j)/25 = 0.44 + 0.08j.
            /// </summary>
            public static ComplexNumber operator /(ComplexNumber c1, ComplexNumber c2)
            {
                var c = new ComplexNumber((c1.Real * c2.Real + c1.Img * c2.Img) / (c2.Real * c2.Real + c2.Img * c2.Img),
                                          (c1.Img * c2.Real - c1.Real * c2.Img) / (c2.Real * c2.Real + c2.Img * c2.Img));
                return c;
            }
        }

        /// <summary>
        /// Shape of a PSO cost function: a model structure, the measured points, one candidate
        /// parameter vector and the count of points to use go in, and a cost where lower is better
        /// comes out.
        /// </summary>
        private delegate double DelErrorFunc(MechanicStructure system, BodePlotFrequencyResponse[] Measure,
                                             double[] Parameters, int DataPoints);

        //Estimate the mechanic characteristic parameters
        private struct MechanicCharacteristic
        {
            /// <summary>
            /// Sum of the fitted masses, reported as the total inertia unless the stiff-load
            /// fallback replaces it.
            /// </summary>
            public double TotalInertia;
            /// <summary>
            /// Frequencies are in the units the square-root formulas give from the fitted values;
            /// CalcCSharp divides them by 2π for output, and 30000 marks a dropped pair.
            /// </summary>
            public double AntiResonance1;
            public double AntiResonance2;
            public double Resonance1;
            public double Resonance2;
            /// <summary>
            /// Model gain differences in dB between a resonance and an antiresonance.
            /// </summary>
            public double AmplitudeRangeResonance1;
            public double AmplitudeRangeResonance2;
            public double AmplitudeRangeResonance1Anti2;
            /// <summary>
            /// Set only by the two-mass calculation: Resonance1 times the damping parameter over
            /// twice the stiffness.
            /// </summary>
            public double RelativeDamping;
            /// <summary>
            /// Squared ratio of antiresonance to resonance; for two masses it equals m1/(m1 + m2),
            /// for three masses the smaller of both pairs' values.
            /// </summary>
            public double Lambda;
        }

        /// <summary>
        /// Bounds of one parameter: start positions are drawn between Min and Max, MaxVelocity is
        /// half the span, and during the search Min is hard while Max may be passed up to
        /// PSO_SEARCHSPACE_OVERSHOOT times.
        /// </summary>
        private struct PsoSearchSpace
        {
            public double Min;
            public double Max;
        }

        /// <summary>
        /// One swarm member; each array holds NumbParams values. BestParticleCostValue starts at
        /// the 9.9999999999e+9 sentinel, so the first evaluation below it becomes the personal
        /// best.
        /// </summary>
        private struct PsoParticle
        {
            public double[] ActualParticlePosition;
            public double[] ActualParticleVelocity;
            public double[] BestParticlePosition;
            public double BestParticleCostValue;
            public double ActualParticleCostValue;
        }

        /// <summary>
        /// Stateless numeric helpers: model frequency responses, the cost functions PSO minimizes,
        /// characteristic frequencies from fitted parameters, rational transfer function evaluation
        /// and the swarm optimizer.
        /// </summary>
        private static class Algorithm
        {
            /// <summary>
            /// Returns a clone of res with Gain in dB and Phase in radians from the chosen model at
            /// res.Frequency; for structures other than two or three masses the clone comes back
            /// unchanged. res itself is not modified.
            /// </summary>
            internal static BodePlotFrequencyResponse CalcMechanicSystemNoInt(MechanicStructure system,
                                                                              BodePlotFrequencyResponse res, double[] Parameters)
            {
                var CalculatedRes = res.Clone();

                switch (system)
                {
                    case MechanicStructure.TwoMassSystem:
                        CalculatedRes = CalcTwoMassNoInt(CalculatedRes, Parameters);
                        break;

                    case MechanicStructure.ThreeMassSystem:
                        CalculatedRes = CalcThreeMassNoInt(CalculatedRes, Parameters);
                        break;
                }

                return CalculatedRes;
            }

            /// <summary>
            /// Parameters are ordered m1, m2, b, c. Evaluates (m2·s² + b·s + c)/(m1·m2·s² + b·(m1 +
            /// m2)·s + c·(m1 + m2)) at s = j·2π·Frequency, so zeros sit near sqrt(c/m2) and poles
            /// near sqrt(c·(m1 + m2)/(m1·m2)).
            /// </summary>
            private static BodePlotFrequencyResponse CalcTwoMassNoInt(BodePlotFrequencyResponse res, double[] Parameters)
            {
                var  CalculatedRes = res.Clone();

                double m1    = Parameters[0];
                double m2    = Parameters[1];
                double b     = Parameters[2];
                double c     = Parameters[3];

                // Coefficient arrays run from s⁰ upward, the order CplxValuesOfTransFunc expects.
                var NumCoefficients = new double[] { c, b, m2 };
                var DenCoefficients = new double[] { c * (m1 + m2), b * (m1 + m2), m1 * m2 };

                ComplexNumber ReImgValue = CplxValuesOfTransFunc(NumCoefficients, DenCoefficients, CalculatedRes.Frequency, 2);
                // Magnitude goes to dB via 20·log10|H| and phase to radians via Atan2, in (−π, π];
                // a zero magnitude gives negative infinity dB.
                CalculatedRes.Gain  = 20 * Math.Log10(Math.Sqrt(ReImgValue.Real * ReImgValue.Real + ReImgValue.Img * ReImgValue.Img));
                CalculatedRes.Phase = Math.Atan2(ReImgValue.Img, ReImgValue.Real);

                return CalculatedRes;
            }

            /// <summary>
            /// Parameters are ordered m1, m2, m3, d1, d2, c1, c2. Numerator and denominator are
            /// fourth-order polynomials built from the A and B terms; their s⁰ coefficients are 1
            /// and m, so the response tends to 1/m, the reciprocal of the total mass, at low
            /// frequency.
            /// </summary>
            private static BodePlotFrequencyResponse CalcThreeMassNoInt(BodePlotFrequencyResponse res,
                                                                        double[] Parameters)
            {
                var  CalculatedRes = res.Clone();

                double m1 = Parameters[0];
                double m2 = Parameters[1];
                double m3 = Parameters[2];
                double d1 = Parameters[3];
                double d2 = Parameters[4];
                double c1 = Parameters[5];
                double c2 = Parameters[6];

                // Total mass; every denominator coefficient is scaled by it.
                double m  = m1 + m2 + m3;

                // A1 to A3 appear only in the denominator and B2 to B4 only in the numerator; B1
                // is shared, scaled by m in the denominator.
                double A1 = d1 * d2 / (c1 * c2) + m3 * (m1 + m2) / (m * c2) + m1 * (m2 + m3) / (m * c1);
                double A2 = 1.0 / (c1 * c2 * m) * (d1 * m3 * (m1 + m2) + d2 * m1 * (m2 + m3));
                double A3 = m1 * m2 * m3 / (m * c1 * c2);

                double B1 = d1 / c1 + d2 / c2;
                double B2 = d1 * d2 / (c1 * c2) + m3 / c2 + (m2 + m3) / c1;
                double B3 = ((d1 + d2) * m3 + d2 * m2) / (c1 * c2);
                double B4 = m2 * m3 / (c1 * c2);

                var Coeff_P4 = 1.0;
                var Coeff_P3 = B1;
                var Coeff_P2 = B2;
                var Coeff_P1 = B3;
                var Coeff_P0 = B4;

                var Coeff_Q4 = m;
                var Coeff_Q3 = m * B1;
                var Coeff_Q2 = m * A1;
                var Coeff_Q1 = m * A2;
                var Coeff_Q0 = m * A3;

                // Coeff_P4 and Coeff_Q4 sit at index 0 and multiply s⁰, while Coeff_P0 and
                // Coeff_Q0 sit at index 4 and multiply s⁴.
                var NumCoefficients = new double[] { Coeff_P4, Coeff_P3, Coeff_P2, Coeff_P1, Coeff_P0 };
                var DenCoefficients = new double[] { Coeff_Q4, Coeff_Q3, Coeff_Q2, Coeff_Q1, Coeff_Q0 };

                // Poles = 4 makes CplxValuesOfTransFunc read all five coefficients of each array.
                ComplexNumber ReImgValue = CplxValuesOfTransFunc(NumCoefficients, DenCoefficients, CalculatedRes.Frequency, 4);
                CalculatedRes.Gain  = 20 * Math.Log10(Math.Sqrt(ReImgValue.Real * ReImgValue.Real + ReImgValue.Img * ReImgValue.Img));
                CalculatedRes.Phase = Math.Atan2(ReImgValue.Img, ReImgValue.Real);

                return CalculatedRes;
            }

            /// <summary>
            /// Matches DelErrorFunc so PSO can call it: stiff load uses the one-mass cost, two and
            /// three masses the model-based cost, and any other structure returns 0.
            /// </summary>
            internal static double ErrFuncMechanicSysNoIntegrator(MechanicStructure system,
                                                                              BodePlotFrequencyResponse[] Measure,
                                                                              double[] Parameters, int DataPoints)
            {
                double ErrorValue = 0.0;

                switch (system)
                {
                    case MechanicStructure.StiffLoad:
                        ErrorValue = ErrFuncOneMassSysNoIntegrator(Measure, Parameters, DataPoints);
                        break;

                    case MechanicStructure.TwoMassSystem:
                    case MechanicStructure.ThreeMassSystem:
                        ErrorValue = ComplexErrFuncMechanicSysNoIntegrator(system, Measure, Parameters, DataPoints);
                        break;
                }

                return ErrorValue;
            }

            /// <summary>
            /// Uses only Parameters[0]. The model 1/MassValue does not depend on frequency (Poles =
            /// 0 reads only index 0), so each point adds (−20·log10(MassValue) − Gain)² plus the
            /// squared absolute measured phase, since the model phase is 0 for a positive mass.
            /// Example: MassValue 0.01 gives a model gain of 40 dB.
            /// </summary>
            private static double ErrFuncOneMassSysNoIntegrator(BodePlotFrequencyResponse[] Measure,
                                                                double[] Parameters, int DataPoints)
            {
                var MassValue = Parameters[0];
                double Error = 0.0;
                double ActGain = 0.0;
                double ActPhase = 0.0;

                double[] AmplitudeCoeff = { MassValue };
                double[] PhaseCoeff = { 1.0 };

                // Only the first DataPoints entries of Measure are read, so the array must hold at
                // least that many.
                for (int i = 0; i < DataPoints; i++)
                {
                    var NumnerValue = CplxValuesOfTransFunc(PhaseCoeff, AmplitudeCoeff,Measure[i].Frequency, 0);
                    ActGain  = 20 * Math.Log10(Math.Sqrt(NumnerValue.Real * NumnerValue.Real + NumnerValue.Img * NumnerValue.Img));
                    ActPhase = Math.Atan2(NumnerValue.Img, NumnerValue.Real);

                    // The measured phase enters through its absolute value, so −0.3 and +0.3 rad
                    // give the same error.
                    Error += Math.Pow(Math.Abs(ActGain - Measure[i].Gain), 2) + Math.Pow(Math.Abs(ActPhase - Math.Abs(Measure[i].Phase)), 2);
                }

                // Mean over the points; with DataPoints 0 this is 0.0/0, which is NaN in double
                // arithmetic.
                Error /= DataPoints;
                return Error;
            }

            /// <summary>
            /// Mean over the first DataPoints points of the squared gain difference in dB plus the
            /// squared difference between model phase in radians and absolute measured phase.
            /// </summary>
            private static double ComplexErrFuncMechanicSysNoIntegrator(MechanicStructure system,
                                                                        BodePlotFrequencyResponse[] Measure,
                                                                        double[] Parameters, int DataPoints)
            {
                // Each pass sets only Frequency here; CalcMechanicSystemNoInt returns a fresh
                // clone, which replaces this object for the next pass.
                var CheckFreqResp = new BodePlotFrequencyResponse(0, 0, 0);
                double Error = 0.0;

                for (int i = 0; i < DataPoints; i++)
                {
                    CheckFreqResp.Frequency = Measure[i].Frequency;
                    CheckFreqResp = CalcMechanicSystemNoInt(system, CheckFreqResp, Parameters);

                    Error += Math.Pow(Math.Abs(CheckFreqResp.Gain - Measure[i].Gain), 2) + Math.Pow(Math.Abs(CheckFreqResp.Phase - Math.Abs(Measure[i].Phase)), 2);
                }

                Error /= DataPoints;
                return Error;
            }

            /// <summary>
            /// Dispatches on structure; stiff load and every other structure get an all-zero
            /// MechanicCharacteristic.
            /// </summary>
            internal static MechanicCharacteristic CalcMechanicCharac(MechanicStructure system,
                                                                      double[] MechanicParameters)
            {
                var MechanicCharac = new MechanicCharacteristic();


                switch (system)
                {
                    case MechanicStructure.TwoMassSystem:
                        MechanicCharac = CalcTwoMassMechanicCharac(MechanicParameters);
                        break;
                    case MechanicStructure.ThreeMassSystem:
                        MechanicCharac = CalcThreeMassMechanicCharac(MechanicParameters);
                        break;
                }

                return MechanicCharac;
            }

            /// <summary>
            /// Reads m1, m2, b and c from the positions CalcTwoMassNoInt uses. Example: m1 = 1, m2
            /// = 3, b = 3, c = 300 give AntiResonance1 = 10, Resonance1 = 20, Lambda = 0.25 =
            /// m1/(m1 + m2) and RelativeDamping = 20·3/600 = 0.1.
            /// </summary>
            private static MechanicCharacteristic CalcTwoMassMechanicCharac(double[] MechanicParameters)
            {
                var MechanicCharac = new MechanicCharacteristic();
                var ReferenceResCalculated = new BodePlotFrequencyResponse();
                var ResonanceResCalculated = new BodePlotFrequencyResponse();

                double m1 = 0.0;
                double m2 = 0.0;
                double c = 0.0;
                double Arg1 = 0.0;
                double Arg2 = 0.0;
                double PhaseShiftArg = 0.0;

                m1 = MechanicParameters[0];
                m2 = MechanicParameters[1];
                c = MechanicParameters[3];

                MechanicCharac.TotalInertia = m1 + m2;
                MechanicCharac.AntiResonance1 = Math.Sqrt(c / m2);//ARes
                MechanicCharac.Resonance1 = Math.Sqrt(c * (m1 + m2) / (m1 * m2));//Res
                // CalcTwoMassNoInt reads only Frequency from the object passed in and sets Gain
                // and Phase itself.
                ReferenceResCalculated = new BodePlotFrequencyResponse(MechanicCharac.AntiResonance1, Arg1, PhaseShiftArg);
                ReferenceResCalculated = CalcTwoMassNoInt(ReferenceResCalculated, MechanicParameters);
                ResonanceResCalculated = new BodePlotFrequencyResponse(MechanicCharac.Resonance1, Arg2, ReferenceResCalculated.Phase);
                ResonanceResCalculated = CalcTwoMassNoInt(ResonanceResCalculated, MechanicParameters);
                MechanicCharac.AmplitudeRangeResonance1 = ResonanceResCalculated.Gain - ReferenceResCalculated.Gain;//Gain difference to ARes
                MechanicCharac.Lambda = Math.Pow(MechanicCharac.AntiResonance1 / MechanicCharac.Resonance1, 2);
                MechanicCharac.RelativeDamping = MechanicCharac.Resonance1 * MechanicParameters[2] / (2.0 * c);

                // A two-mass model has one pair, so the second pair and its ranges are zeroed.
                MechanicCharac.AntiResonance2 = 0;
                MechanicCharac.Resonance2 = 0;
                MechanicCharac.AmplitudeRangeResonance2 = 0;
                MechanicCharac.AmplitudeRangeResonance1Anti2 = 0;

                return MechanicCharac;
            }

            /// <summary>
            /// Resonances are the closed-form roots of a biquadratic: with G1 = c1(m1 +
            /// m2)/(2·m1·m2) + c2(m2 + m3)/(2·m2·m3) and G2 = sqrt(G1² − c1·c2·(m1 + m2 +
            /// m3)/(m1·m2·m3)), the squared resonances are G1 ∓ G2. Antiresonances reuse the
            /// formula with m1 set to 999999.0, and model gains at these points decide which pairs
            /// are kept.
            /// </summary>
            private static MechanicCharacteristic CalcThreeMassMechanicCharac(double[] MechanicParameters)
            {
                var MechanicCharac = new MechanicCharacteristic();
                var ReferenceResCalculated = new BodePlotFrequencyResponse();
                var ResonanceResCalculated = new BodePlotFrequencyResponse();

                double m1 = 0.0;
                double m2 = 0.0;
                double m3 = 0.0;
                double c1 = 0.0;
                double c2 = 0.0;
                double GlobalTerm1 = 0.0;
                double GlobalTerm2 = 0.0;
                double Arg1 = 0.0;

                // Indices 5 and 6 hold the stiffnesses; the dampings at 3 and 4 are not used in
                // these formulas.
                m1 = MechanicParameters[0];
                m2 = MechanicParameters[1];
                m3 = MechanicParameters[2];
                c1 = MechanicParameters[5];
                c2 = MechanicParameters[6];

                MechanicCharac.TotalInertia = m1 + m2 + m3;

                GlobalTerm1 = (c1 * (m1 + m2) / (2 * m1 * m2)) + (c2 * (m2 + m3) / (2 * m2 * m3));
                GlobalTerm2 = Math.Sqrt(GlobalTerm1 * GlobalTerm1 - (c1 * c2 * (m1 + m2 + m3) / (m1 * m2 * m3)));
                MechanicCharac.Resonance1 = Math.Sqrt(GlobalTerm1 - GlobalTerm2);
                MechanicCharac.Resonance2 = Math.Sqrt(GlobalTerm1 + GlobalTerm2);

                // Only the local copy changes; the CalcThreeMassNoInt calls below still get the
                // fitted m1 from MechanicParameters. A nearly immovable first mass leaves the
                // frequencies of the m2–m3 chain held by c1, which serve as antiresonances.
                m1 = 999999.0;

                GlobalTerm1 = (c1 * (m1 + m2) / (2 * m1 * m2)) + (c2 * (m2 + m3) / (2 * m2 * m3));
                GlobalTerm2 = Math.Sqrt(GlobalTerm1 * GlobalTerm1 - (c1 * c2 * (m1 + m2 + m3) / (m1 * m2 * m3)));

                MechanicCharac.AntiResonance1 = Math.Sqrt(GlobalTerm1 - GlobalTerm2);//ARes
                MechanicCharac.AntiResonance2 = Math.Sqrt(GlobalTerm1 + GlobalTerm2);//ARes

                // CalcThreeMassNoInt reads only Frequency and overwrites Gain and Phase; model
                // gains are taken at AntiResonance1, Resonance1, AntiResonance2, Resonance2 and
                // again Resonance1, each multiplied by 0.15915494.
                ReferenceResCalculated = new BodePlotFrequencyResponse(MechanicCharac.AntiResonance1 * 0.15915494, GlobalTerm1, Arg1);
                ReferenceResCalculated = CalcThreeMassNoInt(ReferenceResCalculated, MechanicParameters);
                ResonanceResCalculated = new BodePlotFrequencyResponse(MechanicCharac.Resonance1 * 0.15915494, GlobalTerm2, ReferenceResCalculated.Phase);
                ResonanceResCalculated = CalcThreeMassNoInt(ResonanceResCalculated, MechanicParameters);
                var Temp = new BodePlotFrequencyResponse(MechanicCharac.AntiResonance2 * 0.15915494, ReferenceResCalculated.Gain, ResonanceResCalculated.Phase);
                Temp = CalcThreeMassNoInt(Temp, MechanicParameters);
                var Temp2 = new BodePlotFrequencyResponse(MechanicCharac.Resonance2 * 0.15915494, ResonanceResCalculated.Gain, Temp.Phase);
                Temp2 = CalcThreeMassNoInt(Temp2, MechanicParameters);
                var Temp3 = new BodePlotFrequencyResponse(MechanicCharac.Resonance1 * 0.15915494, Temp2.Gain, Temp2.Phase);
                Temp3 = CalcThreeMassNoInt(Temp3, MechanicParameters);


                // Three ranges in dB: Resonance1 over AntiResonance1, Resonance2 over
                // AntiResonance2, and Resonance1 over AntiResonance2.
                MechanicCharac.AmplitudeRangeResonance1 = ResonanceResCalculated.Gain - ReferenceResCalculated.Gain;//Gain difference to ARes
                MechanicCharac.AmplitudeRangeResonance2 = Temp2.Gain - Temp.Gain;//Gain difference to ARes
                MechanicCharac.AmplitudeRangeResonance1Anti2 = Temp3.Gain - Temp.Gain;//Gain difference to ARes

                // A second pair rising less than 6 dB is dropped by moving both frequencies to the
                // 30000 placeholder.
                if (MechanicCharac.AmplitudeRangeResonance2 < LEAST_RESONANCE_AMPLITUDEN_RANGE)
                {
                    MechanicCharac.AntiResonance2 = 30000;
                    MechanicCharac.Resonance2 = 30000;
                }

                // A weak first pair is replaced by the second pair, which may already be the
                // placeholder, and the second slot then becomes the placeholder. Example: ranges
                // of 3 dB and 10 dB keep only the original second pair, now in slot 1.
                if (MechanicCharac.AmplitudeRangeResonance1 < LEAST_RESONANCE_AMPLITUDEN_RANGE)
                {
                    MechanicCharac.AntiResonance1 = MechanicCharac.AntiResonance2;
                    MechanicCharac.Resonance1 = MechanicCharac.Resonance2;

                    MechanicCharac.AntiResonance2 = 30000;
                    MechanicCharac.Resonance2 = 30000;
                }

                // A dropped pair gives (30000/30000)² = 1, so the other pair decides whenever its
                // squared ratio is below 1.
                MechanicCharac.Lambda = Math.Min(Math.Pow(MechanicCharac.AntiResonance1 / MechanicCharac.Resonance1, 2),
                                                  Math.Pow(MechanicCharac.AntiResonance2 / MechanicCharac.Resonance2, 2));

                return MechanicCharac;
            }

            /// <summary>
            /// Evaluates N(s)/D(s) at s = j·2π·Freq, where entry k of each array multiplies s^k for
            /// k = 0..Poles; both arrays need at least Poles + 1 entries and later entries are
            /// ignored. Since j^k cycles 1, j, −1, −j, even powers go to the real part and odd
            /// powers to the imaginary part with alternating sign. Example: NumCoeff {1, 0},
            /// DenCoeff {1, 1}, Poles 1, Freq = 1/(2π) give 1/(1 + j) = 0.5 − 0.5j.
            /// </summary>
            internal static ComplexNumber CplxValuesOfTransFunc(double[] NumCoeff, double[] DenCoeff,
                                                                double Freq, int Poles)
            {
                var nr = new ComplexNumber();
                var dr = new ComplexNumber();
                double mPos = 1.0;
                double mOmega = Freq * 2 * Math.PI;
                double mSi = 1.0;

                // Even powers: s⁰ adds +1, s² adds −ω², s⁴ adds +ω⁴.
                for (int nP = 0; nP <= Poles; nP += 2)
                {
                    mSi = mPos * (Math.Pow(mOmega, nP));
                    nr.Real += NumCoeff[nP] * mSi;
                    dr.Real += DenCoeff[nP] * mSi;
                    mPos *= -1.0;
                }

                mPos = 1.0;

                // Odd powers: s¹ adds +ω, s³ adds −ω³ to the imaginary part.
                for (int nP = 1; nP <= Poles; nP += 2)
                {
                    mSi = mPos * Math.Pow(mOmega, nP);
                    nr.Img += NumCoeff[nP] * mSi;
                    dr.Img += DenCoeff[nP] * mSi;
                    mPos *= -1.0;
                }

                return nr/dr;
            }

            /// <summary>
            /// Minimizes ErrFunc over NumbParams parameters with Particles particles for Iterations
            /// rounds and returns the best position followed by its cost. Particles are updated one
            /// after another within a round, so a new global best from one particle already steers
            /// the next. Random is created without a seed, so two calls on the same data can return
            /// different results.
            /// </summary>
            internal static double[] PSO(int NumbParams, PsoSearchSpace[] SearchSpace, DelErrorFunc ErrFunc,
                                         MechanicStructure system, BodePlotFrequencyResponse[] Measure,
                                         int DataPoints, int Particles, int Iterations)
            {
                // Velocity weights: the old velocity is damped by 0.72984, and the pulls toward
                // the personal and global best are each weighted 1.496172 times a fresh random
                // number in [0, 1).
                const double mInertion = 0.72984;
                const double mCognitive = 1.496172;
                const double mSocial = 1.496172;

                var Particle = new PsoParticle[Particles];
                // Sentinel start cost; the global best changes only on a strictly lower cost, so
                // if no evaluation falls below it, BestGlobalParticle stays all zero.
                double BestGlobalCostValue = 9.9999999999e+9;

                var BestGlobalParticle = new double[NumbParams];
                var MaxVelocity = new double[NumbParams];
                var MaidenVelocity = new double[NumbParams];

                for (int nPara = 0; nPara < NumbParams; nPara++)
                {
                    BestGlobalParticle[nPara] = 0;
                    // Example: Min 0.001 and Max 2.0 give MaxVelocity 0.9995 and a stagnation
                    // threshold MaidenVelocity of 0.029985.
                    MaxVelocity[nPara] = (SearchSpace[nPara].Max - SearchSpace[nPara].Min) * 0.5;
                    MaidenVelocity[nPara] = (MaxVelocity[nPara] * 0.03);
                }

                var ActRnd = new Random();

                for (short p = 0; p < Particles; p++)
                {
                    Particle[p].ActualParticlePosition = new double[NumbParams];
                    Particle[p].ActualParticleVelocity = new double[NumbParams];
                    Particle[p].BestParticlePosition = new double[NumbParams];

                    for (short i = 0; i < NumbParams; i++)
                    {
                        double Rndval2 = ActRnd.NextDouble();
                        double RndVal = ActRnd.NextDouble();
                        // Start position is uniform in [Min, Max); start velocity lies in [0,
                        // MaxVelocity), so no dimension starts moving toward smaller values.
                        Particle[p].ActualParticlePosition[i] = SearchSpace[i].Min + (SearchSpace[i].Max - SearchSpace[i].Min) * Rndval2;
                        Particle[p].ActualParticleVelocity[i] = MaxVelocity[i] * RndVal;
                        // The start point counts as personal best position, while its cost stays
                        // the sentinel until the first evaluation.
                        Particle[p].BestParticlePosition[i] = Particle[p].ActualParticlePosition[i];
                    }

                    Particle[p].BestParticleCostValue = 9.9999999999e+9;
                }

                bool PositionOutBded = false;
                bool BestValueEstablisched = false;
                bool ZeroVelocity = false;

                int ResetVelocity = 0;
                int PositionOutOfBoundCount = 0;

                for (int nIt = 0; nIt < Iterations; nIt++)
                {
                    for (int k = 0; k < Particles; k++)
                    {
                        PositionOutBded = false;
                        BestValueEstablisched = false;

                        for (int i = 0; i < NumbParams; i++)
                        {
                            // Out of bounds means above PSO_SEARCHSPACE_OVERSHOOT × Max or below
                            // Min; such a particle is not evaluated and gets the sentinel cost,
                            // which can never improve its personal best.
                            if ((Particle[k].ActualParticlePosition[i] > PSO_SEARCHSPACE_OVERSHOOT * SearchSpace[i].Max) || (Particle[k].ActualParticlePosition[i] < SearchSpace[i].Min))
                            {
                                PositionOutBded = true;
                                PositionOutOfBoundCount++;
                                break;
                            }
                        }

                        if (PositionOutBded)
                        {
                            Particle[k].ActualParticleCostValue = 9.9999999999e+9;
                        }
                        else
                        {
                            Particle[k].ActualParticleCostValue = ErrFunc(system, Measure, Particle[k].ActualParticlePosition, DataPoints);
                        }

                        // Strict comparison: an equal cost keeps the older best position.
                        if (Particle[k].ActualParticleCostValue < Particle[k].BestParticleCostValue)
                        {//Compare Cost Functions
                            BestValueEstablisched = true;
                        }

                        if (BestValueEstablisched)
                        {//Save best local and global particle position
                            Particle[k].BestParticleCostValue = Particle[k].ActualParticleCostValue;

                            for (int i = 0; i < NumbParams; i++)
                            {
                                Particle[k].BestParticlePosition[i] = Particle[k].ActualParticlePosition[i];
                            }

                            if (Particle[k].BestParticleCostValue < BestGlobalCostValue)
                            {
                                BestGlobalCostValue = Particle[k].BestParticleCostValue;

                                for (int i = 0; i < NumbParams; i++)
                                {
                                    BestGlobalParticle[i] = Particle[k].BestParticlePosition[i];
                                }
                            }
                        }

                        // Per dimension, checks whether the whole swarm has collapsed: if every
                        // particle's speed plus distance to the global best is below
                        // MaidenVelocity, this particle's velocity is redrawn in [0, MaxVelocity);
                        // otherwise the inertia, personal and global pull update applies. The
                        // inner loop stops at the first particle that is still spread out.
                        for (int i = 0; i < NumbParams; i++)
                        {
                            for (int j = 0; j < Particles; j++)
                            {
                                if (Math.Abs(Particle[j].ActualParticleVelocity[i]) + Math.Abs(BestGlobalParticle[i] - Particle[j].ActualParticlePosition[i]) < MaidenVelocity[i])
                                {
                                    ZeroVelocity = true;
                                }
                                else
                                {
                                    ZeroVelocity = false;
                                    break;
                                }
                            }

                            if (ZeroVelocity)
                            {
                                ResetVelocity++;
                                double Rnd2val = ActRnd.NextDouble();
                                Particle[k].ActualParticleVelocity[i] = MaxVelocity[i] * Rnd2val;
                            }
                            else
                            {//Estimate velocity of particle
                                double RndPAddress = ActRnd.NextDouble();
                                double RndSAddress = ActRnd.NextDouble();
                                Particle[k].ActualParticleVelocity[i] = mInertion * Particle[k].ActualParticleVelocity[i] +
                                                                        mCognitive * RndPAddress *
                                                                        (Particle[k].BestParticlePosition[i] - Particle[k].ActualParticlePosition[i]) +
                                                                        mSocial * RndSAddress *
                                                                        (BestGlobalParticle[i] - Particle[k].ActualParticlePosition[i]);
                            }

                            //Update position of particle
                            Particle[k].ActualParticlePosition[i] += Particle[k].ActualParticleVelocity[i];
                        }
                    }
                }

                // Result layout: indices 0..NumbParams−1 hold the best position, index NumbParams
                // its cost; CalcCSharp reads the 1D, 4D and 7D results by these positions.
                var YetBest = new double[NumbParams + 1];

                for (int i = 0; i < NumbParams; i++)
                {
                    YetBest[i] = BestGlobalParticle[i];
                }

                YetBest[NumbParams] = BestGlobalCostValue;

                return YetBest;
            }
        }

        /// <summary>
        /// Native counterpart of the managed Calc overload; it takes the output handle first, then
        /// the input and Bode handles made by the Create_ functions below.
        /// </summary>
        [DllImport("TcDriveAdvancedTuning.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void Calc(IntPtr outputModel, IntPtr inputModel, IntPtr bodeModel);

        /// <summary>
        /// bool arguments use the default P/Invoke marshalling, as 4-byte values.
        /// </summary>
        [DllImport("TcDriveAdvancedTuning.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr Create_DMAdvancedTuningInputModel(double fKpI, double fTnI, double fMotorInertiaMass, double fMotorInductance, double fMotorResistance, bool bEnableSmithPredictor, bool bImprovedObserverBehaviour);

        [DllImport("TcDriveAdvancedTuning.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void Delete_DMAdvancedTuningInputModel(IntPtr value);

        [DllImport("TcDriveAdvancedTuning.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr Create_DMAdvancedTuningOutputModel();

        [DllImport("TcDriveAdvancedTuning.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void Delete_DMAdvancedTuningOutputModel(IntPtr value);

        [DllImport("TcDriveAdvancedTuning.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern double DMAdvancedTuningOutputModel_SuggestedKp(IntPtr value);

        [DllImport("TcDriveAdvancedTuning.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern double DMAdvancedTuningOutputModel_SuggestedTn(IntPtr value);

        [DllImport("TcDriveAdvancedTuning.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern double DMAdvancedTuningOutputModel_SuggestedKv(IntPtr value);

        [DllImport("TcDriveAdvancedTuning.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern double DMAdvancedTuningOutputModel_TotalInertiaMass(IntPtr value);

        [DllImport("TcDriveAdvancedTuning.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int DMAdvancedTuningOutputModel_IdentifiedMechanicStructure(IntPtr value);

        /// <summary>
        /// Returns a nested handle read by the Resonances accessors below; Calc does not delete it
        /// separately.
        /// </summary>
        [DllImport("TcDriveAdvancedTuning.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr DMAdvancedTuningOutputModel_Resonances(IntPtr value);

        [DllImport("TcDriveAdvancedTuning.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern double DMAdvancedTuningOutputModelResonances_Resonance1(IntPtr value);

        [DllImport("TcDriveAdvancedTuning.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern double DMAdvancedTuningOutputModelResonances_AntiResonance1(IntPtr value);

        [DllImport("TcDriveAdvancedTuning.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern double DMAdvancedTuningOutputModelResonances_Resonance2(IntPtr value);

        [DllImport("TcDriveAdvancedTuning.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern double DMAdvancedTuningOutputModelResonances_AntiResonance2(IntPtr value);

        [DllImport("TcDriveAdvancedTuning.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr DMAdvancedTuningOutputModel_Observer(IntPtr value);

        [DllImport("TcDriveAdvancedTuning.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int DMAdvancedTuningOutputModelObserver_Mode(IntPtr value);

        [DllImport("TcDriveAdvancedTuning.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern double DMAdvancedTuningOutputModelObserver_Bandwith(IntPtr value);

        [DllImport("TcDriveAdvancedTuning.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern double DMAdvancedTuningOutputModelObserver_CorrIqToAcc(IntPtr value);

        [DllImport("TcDriveAdvancedTuning.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern double DMAdvancedTuningOutputModelObserver_Damping(IntPtr value);

        /// <summary>
        /// idx selects one filter result; Calc asks for every index of OutPutModel.CurCmdFilter.
        /// </summary>
        [DllImport("TcDriveAdvancedTuning.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr DMAdvancedTuningOutputModel_CurCmdFilterResult(IntPtr value, int idx);

        [DllImport("TcDriveAdvancedTuning.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern double DMAdvancedTuningOutputModelCurCmdFilterResult_LowpassDamping(IntPtr value);

        [DllImport("TcDriveAdvancedTuning.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern double DMAdvancedTuningOutputModelCurCmdFilterResult_LowpassFrequency(IntPtr value);

        [DllImport("TcDriveAdvancedTuning.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern double DMAdvancedTuningOutputModelCurCmdFilterResult_HighpassDamping(IntPtr value);

        [DllImport("TcDriveAdvancedTuning.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern double DMAdvancedTuningOutputModelCurCmdFilterResult_HighpassFrequency(IntPtr value);

        /// <summary>
        /// Calc passes FreqResolution, FreqNumber and three parallel arrays built from
        /// FrequencyReponse.
        /// </summary>
        [DllImport("TcDriveAdvancedTuning.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr Create_DMAdvancedTuningBodePlotModel(double nFreqResolution, Int32 nFreqNumber, double[] fFrequency, double[] fGain, double[] fPhase);

        [DllImport("TcDriveAdvancedTuning.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr Delete_DMAdvancedTuningBodePlotModel(IntPtr value);

        const string DLLPATH = "TcDriveAdvancedTuning.dll";

        /// <summary>
        /// Managed tuning path. It treats gains as dB and phases as degrees, needs FrequencyReponse
        /// to hold FreqNumber entries with FreqNumber above 100 and above the largest source index
        /// the decimation reaches, and uses MotorInertiaMass, MotorResistance, MotorInductance, KpI
        /// and TnI as divisors or bounds, so zero values yield infinities or NaN.
        /// </summary>
        public static DMAdvancedTuningOutputModel CalcCSharp(DMAdvancedTuningInputModel inputModel, DMAdvancedTuningBodePlotModel bodeModel)
        {
            var OutPutModel = new DMAdvancedTuningOutputModel();
            //Read analyse results
            var FrequencyResponses = new BodePlotFrequencyResponse[bodeModel.FreqNumber];
            var FrequencyResponses_f = new ComplexNumber[bodeModel.FreqNumber];

            for (int i = 0; i < bodeModel.FreqNumber; i++)
            {
                // Converts dB to a linear magnitude and splits it with the phase in degrees; GMImg
                // holds the real part and PMImg the imaginary part.
                var GMReal = Math.Pow(10, (bodeModel.FrequencyReponse[i].Gain / 20));
                var GMImg = GMReal * Math.Cos(bodeModel.FrequencyReponse[i].Phase * Math.PI / 180);
                var PMImg = GMReal * Math.Sin(bodeModel.FrequencyReponse[i].Phase * Math.PI / 180);

                // Multiplies the measured value by jω: jω(a + jb) = −bω + jaω. Example: 0 dB and
                // 0° at 1 Hz become 0 + 2πj, about 15.96 dB at +π/2 rad.
                var FRCalc = new ComplexNumber(-PMImg * 2 * Math.PI * bodeModel.FrequencyReponse[i].Frequency,//Real
                                                              GMImg * 2 * Math.PI * bodeModel.FrequencyReponse[i].Frequency);//Img

                FrequencyResponses_f[i] = FRCalc;
                // The clone keeps Frequency; Gain and Phase are rewritten from the complex values
                // below, with Phase now in radians.
                FrequencyResponses[i] = bodeModel.FrequencyReponse[i].Clone();
            }

            //Smooth analyse results with moving average
            for (int i = 0; i < MOVING_AVERAGE_STARTINDEX; i++)
            {
                // Below index 100 each point takes the magnitude in dB and angle of its own
                // jω-scaled value, without averaging.
                FrequencyResponses[i].Gain    = 20 * Math.Log10(Math.Sqrt(Math.Pow(FrequencyResponses_f[i].Real, 2) + Math.Pow(FrequencyResponses_f[i].Img, 2)));
                FrequencyResponses[i].Phase   = Math.Atan2(FrequencyResponses_f[i].Img, FrequencyResponses_f[i].Real);
            }

            // Centered average of the complex values over i−4 to i+4; real and imaginary parts are
            // averaged before taking magnitude and angle, so phase jumps at ±π do not distort the
            // mean. The bound keeps i + 4 inside the array.
            for (int i = MOVING_AVERAGE_STARTINDEX; i < bodeModel.FreqNumber - (MOVING_AVERAGE_SAMPLES / 2) - FREQUENCY_OFFSET; i++)
            {
                var SampleValue_f = new ComplexNumber();
                for (int j = 0; j < MOVING_AVERAGE_SAMPLES; j++)
                {
                    SampleValue_f.Real = SampleValue_f.Real + FrequencyResponses_f[i + j - (MOVING_AVERAGE_SAMPLES / 2)].Real;
                    SampleValue_f.Img  = SampleValue_f.Img + FrequencyResponses_f[i + j - (MOVING_AVERAGE_SAMPLES / 2)].Img;
                }

                SampleValue_f.Real = SampleValue_f.Real / MOVING_AVERAGE_SAMPLES;
                SampleValue_f.Img = SampleValue_f.Img / MOVING_AVERAGE_SAMPLES;

                FrequencyResponses[i].Gain    = 20 * Math.Log10(Math.Sqrt(Math.Pow(SampleValue_f.Real, 2) + Math.Pow(SampleValue_f.Img, 2)));
                FrequencyResponses[i].Phase   = Math.Atan2(SampleValue_f.Img, SampleValue_f.Real);
            }

            // The last four points, FreqNumber−4 to FreqNumber−1, again take their own unaveraged
            // values.
            for (int i = bodeModel.FreqNumber - (MOVING_AVERAGE_SAMPLES / 2); i < bodeModel.FreqNumber; i++)
            {
                FrequencyResponses[i].Gain    = 20 * Math.Log10(Math.Sqrt(Math.Pow(FrequencyResponses_f[i].Real, 2) + Math.Pow(FrequencyResponses_f[i].Img, 2)));
                FrequencyResponses[i].Phase   = Math.Atan2(FrequencyResponses_f[i].Img, FrequencyResponses_f[i].Real);
            }
            //Decimation

            var FreqDecimated = new BodePlotFrequencyResponse[USED_FREQUENCY_POINTS_FOR_FITTING];
            // Points 0..49 are copied one-to-one from FrequencyResponses[1..50].
            for (int i = 0; i < 50; i++)
            {
                FreqDecimated[i] = new BodePlotFrequencyResponse();
                FreqDecimated[i].Frequency = FrequencyResponses[i + FREQUENCY_OFFSET].Frequency;
                FreqDecimated[i].Gain = FrequencyResponses[i + FREQUENCY_OFFSET].Gain;
                FreqDecimated[i].Phase = FrequencyResponses[i + FREQUENCY_OFFSET].Phase;
            }

            int Index = 50;
            // The remaining 81 points come from source index Index + 1, with Index starting at 50
            // and multiplied by 1.04137 and truncated each step, so the first of them follows
            // point 49 without repeating it.
            for (int i = 50; i < USED_FREQUENCY_POINTS_FOR_FITTING; i++)
            {
                FreqDecimated[i] = new BodePlotFrequencyResponse();
                FreqDecimated[i].Frequency = FrequencyResponses[Index + FREQUENCY_OFFSET].Frequency;
                FreqDecimated[i].Gain = FrequencyResponses[Index + FREQUENCY_OFFSET].Gain;
                FreqDecimated[i].Phase = FrequencyResponses[Index + FREQUENCY_OFFSET].Phase;
                Index = (int)(Index * SCALEFACTOR_LOGSPACED_FREQPOINTS);
            }

            // Stiff-load fit: a single mass searched from the motor inertia to 2000 times it, with
            // 35 particles over 30 rounds. Example: motor inertia 0.0001 gives the range 0.0001 to
            // 0.2.
            var PSO_SearchSpace_1D = new PsoSearchSpace[1];
            PSO_SearchSpace_1D[0].Min = inputModel.MotorInertiaMass;
            PSO_SearchSpace_1D[0].Max = 2000 * PSO_SearchSpace_1D[0].Min;
            var GlobalBestArgument_1D = new double[2];

            GlobalBestArgument_1D = Algorithm.PSO(1, PSO_SearchSpace_1D,
                                                  Algorithm.ErrFuncMechanicSysNoIntegrator,
                                                  MechanicStructure.StiffLoad, FreqDecimated,
                                                  USED_FREQUENCY_POINTS_FOR_FITTING, 35, 30);

            //Test if Load is stiff
            double MaxGainValue = 99999.9;
            int MaxIndex = 0;

            // Finds the decimated point with the lowest gain from index 5 on; MaxIndex stays 0
            // only if no gain is below 99999.9.
            for (int i = 5; i < USED_FREQUENCY_POINTS_FOR_FITTING; i++)
            {
                if (FreqDecimated[i].Gain < MaxGainValue)
                {
                    MaxGainValue = FreqDecimated[i].Gain;
                    MaxIndex = i;
                }
            }

            var ActMagnitude = 0.0;
            double MeanMagnitude = 0.0;
            int MeanSamples = 0;

            // 10^(−Gain/20) is the reciprocal linear magnitude; where the response is near 1/m, as
            // the stiff-load model assumes, it recovers m. Example: three gains of 40 dB give 0.01
            // each.
            for (int i = 0; i < 3; i++)
            {
                ActMagnitude = Math.Pow(10, -FreqDecimated[i].Gain / 20);
                MeanMagnitude += ActMagnitude;
                MeanSamples++;
            }

            MeanMagnitude /= MeanSamples;
            // The larger of this low-frequency estimate and the fitted stiff-load mass bounds the
            // two-mass search below.
            MeanMagnitude = Math.Max(MeanMagnitude, GlobalBestArgument_1D[0]);

            //Calculate start values for Pso algorithm
            double Value = 39.47841 * FreqDecimated[MaxIndex].Frequency * FreqDecimated[MaxIndex].Frequency * MeanMagnitude;
            // Value sets the stiffness range and D2MaxValue the damping range from the frequency
            // of the gain minimum. Example: 100 Hz and MeanMagnitude 0.01 give Value =
            // 39.47841·10000·0.01 ≈ 3947.8 and D2MaxValue = 0.4·3947.8/628.32 ≈ 2.513.
            double D2MaxValue = 0.4 * Value / (2 * Math.PI * FreqDecimated[MaxIndex].Frequency);

            // Order m1, m2, b, c matches CalcTwoMassNoInt. m1 ranges up to MeanMagnitude and m2 up
            // to MeanMagnitude minus the motor inertia; 35 particles run 60 rounds.
            var PSO_SearchSpace_4D = new PsoSearchSpace[4];
            PSO_SearchSpace_4D[0].Min = PSO_SearchSpace_1D[0].Min;
            PSO_SearchSpace_4D[0].Max = MeanMagnitude;
            PSO_SearchSpace_4D[1].Min = 0.0;
            PSO_SearchSpace_4D[1].Max = MeanMagnitude - PSO_SearchSpace_1D[0].Min;
            PSO_SearchSpace_4D[2].Min = 0.0;
            PSO_SearchSpace_4D[2].Max = D2MaxValue;
            PSO_SearchSpace_4D[3].Min = 0.0;
            PSO_SearchSpace_4D[3].Max = Value;

            var GlobalBestArgument_4D = new double[5];
            GlobalBestArgument_4D = Algorithm.PSO(4, PSO_SearchSpace_4D,
                                                  Algorithm.ErrFuncMechanicSysNoIntegrator,
                                                  MechanicStructure.TwoMassSystem, FreqDecimated,
                                                  USED_FREQUENCY_POINTS_FOR_FITTING, 35, 60);

            // Order m1, m2, m3, d1, d2, c1, c2 matches CalcThreeMassNoInt; m1 is capped by the
            // stiff-load mass, dampings and stiffnesses have small positive minimums, and
            // stiffnesses may reach ten times the two-mass range. This run uses 100 particles and
            // 250 rounds.
            var PSO_SearchSpace_7D = new PsoSearchSpace[7];
            PSO_SearchSpace_7D[0].Min = PSO_SearchSpace_1D[0].Min;
            PSO_SearchSpace_7D[0].Max = GlobalBestArgument_1D[0];
            PSO_SearchSpace_7D[1].Min = 0.0;
            PSO_SearchSpace_7D[1].Max = PSO_SearchSpace_4D[1].Max;
            PSO_SearchSpace_7D[2].Min = 0.0;
            PSO_SearchSpace_7D[2].Max = PSO_SearchSpace_4D[1].Max;
            PSO_SearchSpace_7D[3].Min = 1.0E-6;
            PSO_SearchSpace_7D[3].Max = D2MaxValue;
            PSO_SearchSpace_7D[4].Min = 1.0E-6;
            PSO_SearchSpace_7D[4].Max = D2MaxValue;
            PSO_SearchSpace_7D[5].Min = 0.1;
            PSO_SearchSpace_7D[5].Max = 10 * PSO_SearchSpace_4D[3].Max;
            PSO_SearchSpace_7D[6].Min = 0.1;
            PSO_SearchSpace_7D[6].Max = 10 * PSO_SearchSpace_4D[3].Max;

            var GlobalBestArgument_7D = new double[8];
            GlobalBestArgument_7D = Algorithm.PSO(MAX_PSO_PARAMETERS, PSO_SearchSpace_7D,
                                                  Algorithm.ErrFuncMechanicSysNoIntegrator,
                                                  MechanicStructure.ThreeMassSystem, FreqDecimated,
                                                  USED_FREQUENCY_POINTS_FOR_FITTING, MOVING_AVERAGE_STARTINDEX, 250);

            // The trailing cost element of each result array is not read here, since both
            // characteristic calculations use only parameter positions.
            var MechanicCharac3Mass = Algorithm.CalcMechanicCharac(MechanicStructure.ThreeMassSystem, GlobalBestArgument_7D);
            var MechanicCharac2Mass = Algorithm.CalcMechanicCharac(MechanicStructure.TwoMassSystem, GlobalBestArgument_4D);

            // Lower three-mass resonance times Lambda^0.707. Example: resonance 200 and Lambda
            // 0.25 give 200·0.3753 ≈ 75.06.
            var ResRe2AResRatio = Math.Min(MechanicCharac3Mass.Resonance1, MechanicCharac3Mass.Resonance2) * Math.Pow(MechanicCharac3Mass.Lambda, (0.707));
            var InertiaTot = MechanicCharac3Mass.TotalInertia;

            var Cai = 1166.803;
            // Kp candidate: total inertia times the smaller of 1166.803 and that value. Example:
            // inertia 0.01 and 75.06 give 0.7506.
            var CaiRight = InertiaTot * Math.Min(Cai, ResRe2AResRatio);

            // Stays StiffLoad when ResRe2AResRatio is 1166.803 or more.
            OutPutModel.IdentifiedStructure = MechanicStructure.StiffLoad;

            if (Cai > ResRe2AResRatio)
            {
                // Three masses are reported only while the second antiresonance is below 15700,
                // which excludes the 30000 placeholder.
                if (MechanicCharac3Mass.AntiResonance2 < 15700)
                {
                    OutPutModel.IdentifiedStructure = MechanicStructure.ThreeMassSystem;
                }
                else
                {
                    OutPutModel.IdentifiedStructure = MechanicStructure.TwoMassSystem;
                }

                // Falls back to stiff load when the two-mass fit has RelativeDamping above 0.2 and
                // the three-mass model has both a low resonance and a low antiresonance; inertia
                // then comes from the 1D fit and Kp uses the full 1166.803 factor.
                if (MechanicCharac2Mass.RelativeDamping > 0.2f && Math.Min(MechanicCharac3Mass.Resonance1, MechanicCharac3Mass.Resonance2) < 125.66 && Math.Min(MechanicCharac3Mass.AntiResonance1, MechanicCharac3Mass.AntiResonance2) < 62.83)
                {
                    OutPutModel.IdentifiedStructure = MechanicStructure.StiffLoad;
                    InertiaTot = GlobalBestArgument_1D[0];
                    CaiRight = InertiaTot * Cai;
                    // 30000 marks the resonances as absent; divided by 2π at output it becomes
                    // about 4774.6.
                    MechanicCharac3Mass.Resonance1 = 30000;
                    MechanicCharac3Mass.Resonance2 = 30000;
                    MechanicCharac3Mass.AntiResonance1 = 30000;
                    MechanicCharac3Mass.AntiResonance2 = 30000;
                }
            }
            
            // KVValue = 4·InertiaTot/CaiRight and KValue is its inverse; they become SuggestedTn
            // and SuggestedKv after the margin check. Example: inertia 0.01 and CaiRight 5 give
            // 0.008 and 125.
            double KVValue = 4 * InertiaTot / CaiRight;
            double KValue = CaiRight / (4 * InertiaTot);

            // ModelResult receives the open-loop response used for the margin check,
            // ModelMinimalError the closed-loop response.
            var ModelResult = new BodePlotFrequencyResponse[USED_FREQUENCY_POINTS_FOR_FITTING];
            var ModelMinimalError = new BodePlotFrequencyResponse[USED_FREQUENCY_POINTS_FOR_FITTING];

            //observer calculation
            var Observer = new Observer(ObserverMode.Basic_3rdOrder, 500, 1, 0.707);

            // w0_squared equals 2·Damping·2π·Bandwidth and w0_pow equals (2π·Bandwidth)²; with 500
            // and 0.707 they are about 4442.2 and 9.87·10⁶, the s¹ and s⁰ coefficients of the
            // second-order denominator below.
            double w0_squared = 4 * Math.PI * Observer.Bandwidth * Observer.Damping;
            double w0_pow = Math.Pow((2 * Math.PI * Observer.Bandwidth), 2);
           
            // With the Basic_3rdOrder mode set above this is 2·500/3 ≈ 333.3.
            double LPFactor = Observer.Mode == ObserverMode.Advanced_5rdOrder ? 1 : 2.0 * Observer.Bandwidth / 3;

            var HArgumentValues = new double[3];
            var HEnumeratorResponse = new ComplexNumber();
            var HDenominatorResponse = new ComplexNumber();
            var HNumerator2Response = new ComplexNumber();
            double Tdelay = 0.0;

            var HCurrentModel = new ComplexNumber();
            var HCurrentEstimator = new ComplexNumber();
            var HDelay = new ComplexNumber();
            var HVelCont = new ComplexNumber();
            var HPositionController = new ComplexNumber();
            var HPI_Controller = new ComplexNumber();
            var HCurrentController = new ComplexNumber();
            const double Tdelay2 = 0.00009375;

            for (int i = 0; i < USED_FREQUENCY_POINTS_FOR_FITTING; i++)
            {
                //Plot Test machine model response
                HEnumeratorResponse.Real = Math.Pow(10, FreqDecimated[i].Gain / 20) * Math.Cos(FreqDecimated[i].Phase);
                // Rebuilds each decimated point as a complex value from dB and radians; HFreqCalc
                // then divides by jω, undoing the jω scaling from the start: (a + jb)/(jω) = (b −
                // ja)/ω.
                HEnumeratorResponse.Img = Math.Pow(10, FreqDecimated[i].Gain / 20) * Math.Sin(FreqDecimated[i].Phase);
                var HFreqCalc = new ComplexNumber(HEnumeratorResponse.Img / (2 * Math.PI * FreqDecimated[i].Frequency),
                    -HEnumeratorResponse.Real / (2 * Math.PI * FreqDecimated[i].Frequency)); //changed to speed response

                // HArgumentValues is reused as the numerator coefficients, from s⁰ upward, of each
                // transfer function below.
                HArgumentValues[0] = 0.0;
                HArgumentValues[1] = Observer.CorrIqToAcc / InertiaTot;
                HArgumentValues[2] = 0.0;

                // (CorrIqToAcc/InertiaTot)·s/(LPFactor + s); Poles = 1 ignores the third entries.
                HEnumeratorResponse = Algorithm.CplxValuesOfTransFunc(HArgumentValues, new double[] { LPFactor, 1.0, 0.0 },
                                                                      FreqDecimated[i].Frequency, 1);

                HArgumentValues[0] = w0_squared;
                HArgumentValues[1] = 1.0;
                HArgumentValues[2] = 0.0;

                // (w0_squared + s)/(w0_pow + w0_squared·s + s²).
                HDenominatorResponse = Algorithm.CplxValuesOfTransFunc(HArgumentValues,
                    new double[] {w0_pow, w0_squared, 1.0}, FreqDecimated[i].Frequency, 2);

                HNumerator2Response = HEnumeratorResponse * HDenominatorResponse;

                HArgumentValues[0] = w0_pow;
                HArgumentValues[1] = 0.0;
                HArgumentValues[2] = 0.0;
                // Adds the measured term filtered by w0_pow/(w0_pow + w0_squared·s + s²), which
                // has unit gain at s = 0, to the product of the two filters above.
                HVelCont = HFreqCalc * Algorithm.CplxValuesOfTransFunc(HArgumentValues,
                    new double[] {w0_pow, w0_squared, 1.0}, FreqDecimated[i].Frequency, 2) + HNumerator2Response;

                HArgumentValues[0] = inputModel.KpI;
                HArgumentValues[1] = inputModel.KpI * inputModel.TnI;
                HArgumentValues[2] = 0.0;

                // (KpI + KpI·TnI·s)/(TnI·s), which equals KpI·(1 + 1/(TnI·s)).
                HPositionController = Algorithm.CplxValuesOfTransFunc(HArgumentValues,
                    new double[] {0.0, inputModel.TnI, 0.0},
                    FreqDecimated[i].Frequency, 2);

                HArgumentValues[0] = (1 / inputModel.MotorResistance);
                HArgumentValues[1] = 0.0;
                HArgumentValues[2] = 0.0;

                // First-order lag (1/MotorResistance)/(1 +
                // 0.75·MotorInductance/MotorResistance·s).
                var num = 0.75 * inputModel.MotorInductance / inputModel.MotorResistance;
                HPI_Controller = Algorithm.CplxValuesOfTransFunc(HArgumentValues,
                    new double[] {1.0, num, 0.0},
                    FreqDecimated[i].Frequency, 1);

                // Fixed delay e^(−jωT) with T = 93.75 µs; at 1000 Hz the angle is
                // −2π·1000·0.00009375 ≈ −0.589 rad.
                Tdelay = -2 * Math.PI * FreqDecimated[i].Frequency * Tdelay2;
                HDelay.Real = Math.Cos(Tdelay);
                HDelay.Img = Math.Sin(Tdelay);

                HCurrentModel = HPI_Controller * HDelay;

                // Smith branch: HCurrentEstimator becomes HPI_Controller·(1 − e^(−jωT)) and the
                // controller is wrapped as HPositionController/(1 +
                // HPositionController·HCurrentEstimator); otherwise the controller is a plain
                // copy.
                if (inputModel.EnableSmithPredictor)
                {
                    HCurrentEstimator = new ComplexNumber(1 - Math.Cos(Tdelay), -Math.Sin(Tdelay));
                    HCurrentEstimator = HPI_Controller * HCurrentEstimator;
                    var SmithLoop = HPositionController * HCurrentEstimator;
                    HCurrentController = HPositionController / (new ComplexNumber(1 + SmithLoop.Real, SmithLoop.Img));
                }
                else
                {
                    HCurrentController = HPositionController.Clone();
                }

                // Closes the inner loop as L/(1 + L), with L the controller times the delayed lag.
                var DenominatorHTsect = HCurrentController * HCurrentModel;
                HDenominatorResponse = DenominatorHTsect / (new ComplexNumber(1 + DenominatorHTsect.Real, DenominatorHTsect.Img));

                var LoopFactor1Hts = HVelCont * HDenominatorResponse;

                // Candidate outer PI: CaiRight·(1 + 1/(KVValue·s)), evaluated with Poles = 1.
                HArgumentValues[0] = CaiRight;
                HArgumentValues[1] = CaiRight * KVValue;
                HArgumentValues[2] = 0.0;

                HCurrentEstimator = Algorithm.CplxValuesOfTransFunc(HArgumentValues,
                    new double[] {0.0, KVValue, 0.0},
                    FreqDecimated[i].Frequency, 1);

                // LoopFactor2Hts is the open loop, LoopFactor1Combined its closed form L/(1 + L).
                var LoopFactor2Hts = LoopFactor1Hts * HCurrentEstimator;
                var LoopFactor1Combined = LoopFactor2Hts / (new ComplexNumber(1 + LoopFactor2Hts.Real, LoopFactor2Hts.Img));

                ModelResult[i] = new BodePlotFrequencyResponse();
                ModelResult[i].Gain = 20.0 * Math.Log10(Math.Sqrt(LoopFactor2Hts.Real * LoopFactor2Hts.Real +
                    LoopFactor2Hts.Img * LoopFactor2Hts.Img));
                // Atan2 gives (−π, π], so after multiplying by 57.29577951 and shifting values
                // above 90 by −360, the stored phase lies in (−270, 90].
                ModelResult[i].Phase = Math.Atan2(LoopFactor2Hts.Img, LoopFactor2Hts.Real) * 57.29577951;
                ModelResult[i].Frequency = FreqDecimated[i].Frequency;

                if (ModelResult[i].Phase > 90.0)
                {
                    ModelResult[i].Phase -= 360.0;
                }

                ModelMinimalError[i] = new BodePlotFrequencyResponse();
                ModelMinimalError[i].Gain = 20.0 * Math.Log10(Math.Sqrt(LoopFactor1Combined.Real * LoopFactor1Combined.Real +
                    LoopFactor1Combined.Img * LoopFactor1Combined.Img));
                ModelMinimalError[i].Phase = Math.Atan2(LoopFactor1Combined.Img, LoopFactor1Combined.Real) * 57.29577951;

                if (ModelMinimalError[i].Phase > 90.0)
                {
                    ModelMinimalError[i].Phase -= 360.0;
                }
            }

            var IndexValue = 0;
            // Default 130 is the last decimated point, used when no phase in (−235, −180) appears
            // from index 50 on.
            var ModelPhaseMaxFreqIndex = 130;
            var ModelMinimalPhaseReserve = 0.0;

            double ActPhaseMargin;
            // Searches from index 50 for the first open-loop phase strictly between −235 and −180.
            for (int i = 50; i < USED_FREQUENCY_POINTS_FOR_FITTING; i++)
            {
                if (ModelResult[i].Phase < -180.0 && ModelResult[i].Phase > -235.0)
                {
                    ModelPhaseMaxFreqIndex = i;
                    break;
                }
            }

            for (int i = 0; i < USED_FREQUENCY_POINTS_FOR_FITTING; i++)
            {
                if (ModelResult[i].Gain < 0.0)
                {
                    IndexValue = i;
                    break;
                }
            }

            // The margin is the smallest distance of the open-loop gain below 0 dB from that index
            // to the end; a gain above 0 dB gives a negative margin.
            ModelMinimalPhaseReserve = 0 - ModelResult[ModelPhaseMaxFreqIndex].Gain;

            for (int i = ModelPhaseMaxFreqIndex; i < USED_FREQUENCY_POINTS_FOR_FITTING; i++)
            {
                ActPhaseMargin = 0 - ModelResult[i].Gain;
                if (ActPhaseMargin < ModelMinimalPhaseReserve)
                {
                    ModelMinimalPhaseReserve = ActPhaseMargin;
                }
            }

            // Scales CaiRight by 10^((margin − 12)/20). Example: a 6 dB margin gives 10^(−0.3) ≈
            // 0.501, roughly halving Kp.
            if (ModelMinimalPhaseReserve < LEAST_GAIN_MARGIN)
            {
                CaiRight = CaiRight * Math.Pow(10, (ModelMinimalPhaseReserve - LEAST_GAIN_MARGIN) / 20);
            }

            // Recomputed from the final CaiRight, so a reduced Kp raises Tn and lowers Kv in
            // proportion.
            KVValue = 4 * InertiaTot / CaiRight;
            KValue = CaiRight / (4 * InertiaTot);

            // After the stiff-load fallback this is the 1D fitted mass, otherwise the three-mass
            // total.
            OutPutModel.TotalInertiaMass = InertiaTot;
            OutPutModel.SuggestedKp = CaiRight;
            OutPutModel.SuggestedTn = KVValue;
            OutPutModel.SuggestedKv = KValue;
            // Angular-style values are divided by 2π for output, including the 30000 placeholders.
            OutPutModel.Resonances.Antiresonance1 = MechanicCharac3Mass.AntiResonance1 / (2 * Math.PI);
            OutPutModel.Resonances.Resonance1 = MechanicCharac3Mass.Resonance1 / (2 * Math.PI);
            OutPutModel.Resonances.Antiresonance2 = MechanicCharac3Mass.AntiResonance2 / (2 * Math.PI);
            OutPutModel.Resonances.Resonance2 = MechanicCharac3Mass.Resonance2 / (2 * Math.PI);
            // Copies the fixed observer settings used in the loop model.
            OutPutModel.Observer.Bandwidth = Observer.Bandwidth;
            OutPutModel.Observer.CorrIqToAcc = Observer.CorrIqToAcc;
            OutPutModel.Observer.Damping = Observer.Damping;
            OutPutModel.Observer.Mode = Observer.Mode;

            // Writes entries 0 through 7, so CurCmdFilter must hold at least 8 elements.
            for (int i = 0; i < 8; i++)
            {
                OutPutModel.CurCmdFilter[i].HighpassDamping = 0.0;
                OutPutModel.CurCmdFilter[i].HighpassFrequency = 0.0;
                OutPutModel.CurCmdFilter[i].LowpassDamping = 0.0;
                OutPutModel.CurCmdFilter[i].LowpassFrequency = 0.0;
            }

            return OutPutModel;
        }

        /// <summary>
        /// Native tuning path: copies the Bode points into three parallel arrays, creates native
        /// Bode, input and output objects, runs the native Calc, reads every result through the
        /// accessor functions and deletes the three objects last, after all reads.
        /// </summary>
        public static DMAdvancedTuningOutputModel Calc(DMAdvancedTuningInputModel inputModel,
                                                       DMAdvancedTuningBodePlotModel bodeModel)
        {
            var OutPutModel = new DMAdvancedTuningOutputModel();

            // Three passes over FrequencyReponse give equal-length arrays in the same point order.
            double[] fFrequency = bodeModel.FrequencyReponse.Select(p => p.Frequency).ToArray();
            double[] fGain = bodeModel.FrequencyReponse.Select(p => p.Gain).ToArray();
            double[] fPhase = bodeModel.FrequencyReponse.Select(p => p.Phase).ToArray();

            IntPtr bodePlotModel = Create_DMAdvancedTuningBodePlotModel(bodeModel.FreqResolution, bodeModel.FreqNumber,
                fFrequency, fGain, fPhase);

            IntPtr tuningInputModel = Create_DMAdvancedTuningInputModel(inputModel.KpI, inputModel.TnI, inputModel.MotorInertiaMass, inputModel.MotorInductance, inputModel.MotorResistance, inputModel.EnableSmithPredictor, inputModel.ImprovedObserverBehaviour);
            IntPtr tuningOutputModel = Create_DMAdvancedTuningOutputModel();

            // Argument order is output, input, Bode, as the native signature declares.
            Calc(tuningOutputModel, tuningInputModel, bodePlotModel);

            // The native integer becomes an enum member by position.
            OutPutModel.IdentifiedStructure = (MechanicStructure)DMAdvancedTuningOutputModel_IdentifiedMechanicStructure(tuningOutputModel);
            OutPutModel.SuggestedKp = DMAdvancedTuningOutputModel_SuggestedKp(tuningOutputModel);
            OutPutModel.SuggestedTn = DMAdvancedTuningOutputModel_SuggestedTn(tuningOutputModel);
            OutPutModel.SuggestedKv = DMAdvancedTuningOutputModel_SuggestedKv(tuningOutputModel);
            OutPutModel.TotalInertiaMass = DMAdvancedTuningOutputModel_TotalInertiaMass(tuningOutputModel);

            // Nested handles for resonances, observer and each filter are only read, never deleted
            // in this method.
            IntPtr resonances = DMAdvancedTuningOutputModel_Resonances(tuningOutputModel);
            OutPutModel.Resonances.Resonance1 = DMAdvancedTuningOutputModelResonances_Resonance1(resonances);
            OutPutModel.Resonances.Antiresonance1 = DMAdvancedTuningOutputModelResonances_AntiResonance1(resonances);
            OutPutModel.Resonances.Resonance2 = DMAdvancedTuningOutputModelResonances_Resonance2(resonances);
            OutPutModel.Resonances.Antiresonance2 = DMAdvancedTuningOutputModelResonances_AntiResonance2(resonances);

            IntPtr observer = DMAdvancedTuningOutputModel_Observer(tuningOutputModel);
            OutPutModel.Observer.Mode = (ObserverMode)DMAdvancedTuningOutputModelObserver_Mode(observer);
            OutPutModel.Observer.Bandwidth = DMAdvancedTuningOutputModelObserver_Bandwith(observer);
            OutPutModel.Observer.CorrIqToAcc = DMAdvancedTuningOutputModelObserver_CorrIqToAcc(observer);
            OutPutModel.Observer.Damping = DMAdvancedTuningOutputModelObserver_Damping(observer);

            // One native filter query per element of CurCmdFilter, using the element's index.
            for (int i = 0; i < OutPutModel.CurCmdFilter.Length; i++)
            {
                IntPtr cmdFilterResult = DMAdvancedTuningOutputModel_CurCmdFilterResult(tuningOutputModel, i);
                OutPutModel.CurCmdFilter[i].LowpassDamping = DMAdvancedTuningOutputModelCurCmdFilterResult_LowpassDamping(cmdFilterResult);
                OutPutModel.CurCmdFilter[i].LowpassFrequency = DMAdvancedTuningOutputModelCurCmdFilterResult_LowpassFrequency(cmdFilterResult);
                OutPutModel.CurCmdFilter[i].HighpassDamping = DMAdvancedTuningOutputModelCurCmdFilterResult_HighpassDamping(cmdFilterResult);
                OutPutModel.CurCmdFilter[i].HighpassFrequency = DMAdvancedTuningOutputModelCurCmdFilterResult_HighpassFrequency(cmdFilterResult);
            }

            // Deletion follows every read from the output handle and its nested handles.
            Delete_DMAdvancedTuningInputModel(tuningInputModel);
            Delete_DMAdvancedTuningOutputModel(tuningOutputModel);
            Delete_DMAdvancedTuningBodePlotModel(bodePlotModel);

            return OutPutModel;
        }
    }
}
