/*
 * Builds the torque-speed boundary curves of a brushless DC motor for a given DC link voltage.
 * CalculateS5Curve builds the peak curve as a polyline from the linear voltage model in
 * GetSpeedFromCurrent, capped by peak current and maximum mechanical speed.
 * CalculateMotorBoundaryCurves then cuts a flat continuous (S1) line out of that polyline at the
 * rms torque. Each curve is a pair of vectors, with speeds in Item1 and torques in Item2 at
 * matching indices.
 */
using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalreTra.TcDriveManagerLib
{
    public class BLDCMotorCalHelper
    {
        /// <summary>
        /// S1 is a horizontal line at the continuous torque, ending where it meets the S5 polyline.
        /// </summary>
        public static BoundaryCurves CalculateMotorBoundaryCurves(BLDCMotorModel bldcMotorModel, MDDouble umain)
        {
            Tuple<Vector, Vector> s5Boundary = CalculateS5Curve(bldcMotorModel, umain);
            Tuple<Vector, Vector> s1Boundary = null;
            if (bldcMotorModel.RmsCurrent != null)
            {
                RmsOperationPoint rop = bldcMotorModel.RmsOperationPoints.FirstOrDefault();
                double? nmax = null;
                // Only the first operation point is checked, and since Double.Epsilon is the
                // smallest positive double, this holds only when its voltage equals umain exactly.
                if (rop != null && Math.Abs(rop.RmsUmain.ValueInSI - umain.ValueInSI) < Double.Epsilon)
                {
                    nmax = rop.RmsTorqueForce.ValueInSI;
                }

                if (!nmax.HasValue)
                {
                    double kt = bldcMotorModel.TorqueForceConstant.ValueInSI;
                    double iSine = bldcMotorModel.RmsCurrent.ValueInSI;
                    // Otherwise continuous torque is rms current times the torque constant, e.g. 5
                    // A × 0.1 N m/A = 0.5 N m.
                    nmax = iSine * kt;
                }

                if (nmax.HasValue)
                {
                    //check intersection of S1 and Torque limit, calculate the endpoint
                    int is1, isF;
                    // Intersects the segment from speed 0 to the S5 top speed at torque nmax with
                    // the S5 polyline; intersec[0] is used as the crossing speed and intersec[1]
                    // as its torque.
                    Vector intersec = Vector.calcIntersection(new Vector(new double[] { 0, s5Boundary.Item1.Max() }), new Vector(new double[] { nmax.Value, nmax.Value }),
                        s5Boundary.Item1, s5Boundary.Item2, out is1, out isF, 0, 0);

                    if (intersec != null)
                    {
                        // E.g. the peak curve (0, 2), (2292, 2), (4584, 0) and nmax 0.5 cross on
                        // the falling edge at 2292 + 0.75 × 2292 ≈ 4011 rpm.
                        s1Boundary = new Tuple<Vector, Vector>(new Vector(new double[] { 0, intersec[0] }), new Vector(new double[] { intersec[1], intersec[1] }));
                    }
                    else if (nmax.Value < s5Boundary.Item2.Min())
                    {
                        // The whole peak curve lies above the continuous torque, so S1 is flat at
                        // continuous torque up to the top speed of the peak curve.
                        s1Boundary = new Tuple<Vector, Vector>(new Vector(new double[] { 0, s5Boundary.Item1.Max() }), new Vector(new double[] { nmax.Value, nmax.Value }));
                    }
                }

            }

            if (s1Boundary == null)
            {
                // With no rms current or no usable crossing, S1 falls back to the peak curve, so both
                // curves are the same.
                s1Boundary = s5Boundary;
            }

            return new BoundaryCurves(s1Boundary, s5Boundary, false, true, false);

        }

        public static Tuple<Vector, Vector> CalculateS5Curve(BLDCMotorModel bldcMotorModel, MDDouble umain)
        {
            AngularSpeedUnit rpmUnit = new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute);
            double kt = bldcMotorModel.TorqueForceConstant.ValueInSI; // for PMSM motor: N m/A or N m/A rms (ValueInSI), for LMRM motor N/A
            double r12 = bldcMotorModel.WindingResistancePh2Ph.ValueInSI; // Ohm

            //theoretical peak velocity
            MDDouble speedAtZeroCurrent = GetSpeedFromCurrent(bldcMotorModel, umain, new MDDouble(0, new CurrentUnit()));
            // Stall torque: at standstill, current is umain/r12, so e.g. 0.1 N m/A, 48 V and 1.2 Ω
            // give 4 N m; the no-load speed is 48/0.1 = 480 rad/s ≈ 4584 rpm.
            double x1r2theroy = kt * umain.ValueInSI / r12;

            List<double> s1CurveXs = new List<double>();
            List<double> s1CurveYs = new List<double>();

            double? maxTorqueForBoundary = null, speedToNegTorque = null, peakTorqueBoundary=null;
            if (bldcMotorModel.PeakCurrent != null)
            {
                double peakTorque = bldcMotorModel.PeakCurrent.ValueInSI * kt;
                // Peak current limits the curve only below stall torque; e.g. 20 A gives 2 N m,
                // reached at (48 − 1.2 × 20)/0.1 = 240 rad/s ≈ 2292 rpm.
                if (peakTorque < x1r2theroy)
                {
                    maxTorqueForBoundary = peakTorque;
                    MDDouble mdSpeedToNegTorque = GetSpeedFromCurrent(bldcMotorModel, umain, bldcMotorModel.PeakCurrent);
                    speedToNegTorque = mdSpeedToNegTorque.ValueInUnit;
                }
            }

            double? boundarySpeed2 = null, boundarySpeed1 = null;
            if (bldcMotorModel.MaxMechanicalSpeed != null 
                && bldcMotorModel.MaxMechanicalSpeed.ValueInUnit < speedAtZeroCurrent.ValueInUnit)
            {
                boundarySpeed1 = bldcMotorModel.MaxMechanicalSpeed.ValueInUnit;
                // Holds the torque on the falling line at the mechanical limit, e.g. 4 × (4584 −
                // 3000)/4584 ≈ 1.38 N m.
                boundarySpeed2 = x1r2theroy * (speedAtZeroCurrent.ValueInUnit - boundarySpeed1.Value) / speedAtZeroCurrent.ValueInUnit;
            }

            if (maxTorqueForBoundary.HasValue && speedToNegTorque.HasValue)
            {
                double maxSpeed = speedToNegTorque.Value;
                if (boundarySpeed1.HasValue && maxSpeed > boundarySpeed1.Value)
                {
                    maxSpeed = boundarySpeed1.Value;
                }
                s1CurveXs.AddRange(new double[] { 0, maxSpeed });
                s1CurveYs.AddRange(new double[] { maxTorqueForBoundary.Value, maxTorqueForBoundary.Value });
            }
            else
            {
                s1CurveXs.Add(0);
                s1CurveYs.Add(x1r2theroy);
            }

            //if specified speed is less than theoretically calculated speed, then use max mechanical speed to define s1 curve
            if (boundarySpeed2.HasValue && boundarySpeed1.HasValue)
            {
                // The vertical edge down to zero torque is added only when that torque lies below
                // the top of the curve so far.
                if (boundarySpeed2.Value < s1CurveYs.Max())
                {
                    s1CurveXs.AddRange(new double[] { boundarySpeed1.Value, boundarySpeed1.Value });
                    s1CurveYs.AddRange(new double[] { boundarySpeed2.Value, 0 });
                }
            }
            else
            {
                // With no mechanical limit, the line falls to zero torque at no-load speed, e.g.
                // (0, 2), (2292, 2), (4584, 0).
                s1CurveXs.Add(speedAtZeroCurrent.ValueInUnit);
                s1CurveYs.Add(0);
            }

            return new Tuple<Vector, Vector>(new Vector(s1CurveXs.ToArray()), new Vector(s1CurveYs.ToArray()));
        }

        public static MDDouble GetSpeedFromCurrent(BLDCMotorModel bldcMotorModel, MDDouble umain, MDDouble I)
        {
            AngularSpeedUnit rpmUnit = new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute);
            double kt = bldcMotorModel.TorqueForceConstant.ValueInSI; // for PMSM motor: N m/A or N m/A rms (ValueInSI), for LMRM motor N/A
            double r12 = bldcMotorModel.WindingResistancePh2Ph.ValueInSI; // Ohm

            //torque changed to current
            MDDouble speedAtNegTorque = new MDDouble(rpmUnit.ConvertFromSI(umain.ValueInSI/kt - r12 * I.ValueInSI / kt), rpmUnit);
            return speedAtNegTorque;
        }
    }
}
