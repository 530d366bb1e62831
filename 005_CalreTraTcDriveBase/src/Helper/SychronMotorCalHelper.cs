using CalreTra.TcDriveBase.Models;
using Privalix.TcDriveCommon;
using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon.Unit;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalreTra.TcDriveBase.Helper
{
    public partial class SychronMotorCalHelper
    {

        /// <summary>
        /// it calculate the le-mans speed according the given Iq and Id current in unit rad/s for 
        /// rotary motors and in unit m/s for linear motors
        /// </summary>
        /// <param name="Umain">given mains voltage</param>
        /// <param name="Iq">given Iq current</param>
        /// <param name="Id">given Id current</param>
        /// <returns>
        /// it returns the calculated speed, if the calculated speed is negativ or the equation does not have a 
        /// solution it return a null reference
        /// </returns>
        public static MDDouble GetSpeedFromIqId(SynchronAcMotorModel smObj, 
                                                MDDouble Umain,
                                                MDDouble Iq, 
                                                MDDouble Id)
        {
            // The phase resistance at the warning winding temperature is used. This makes the
            // resistive drop larger than at a cold winding, so the speed that comes out is the
            // more conservative one.
            double Rph = smObj.WindingResistancePh2PhWarnTemp.ValueInSI;// attention we use the Resistance with the warn winding temperature Temperature
            double p = smObj.PolePairs.ValueInSI;
            double Lq = smObj.GetLq(Iq).ValueInSI;
            MDDouble Emf = smObj.GetEMF(Iq);

            double EmfInUnit = 0.0;
            if (Emf != null)
            {
                // Rotary motors switch the EMF unit to peak volts per rad/s in place, so
                // ValueInUnit can be used as the constant directly. This changes the unit object
                // held by Emf as a side effect.
                if (smObj.IsRotary)
                {
                    ((VoltageConstantUnit)Emf.Unit).UnitEnum = VoltageConstantUnit.VoltageConstantUnitEnum.voltPerRadPerS;
                    EmfInUnit = Emf.ValueInUnit;
                }
                else
                {
                    // Linear motors scale the EMF by the pole-pair length over 60. The speed root
                    // is then brought back to m/s with the same factor further down.
                    p = 1;
                    EmfInUnit = Emf.ValueInSI * smObj.PolePairLength.ValueInSI / 60.0;
                }

                // aError is the reactance factor per unit of speed. Example: p = 4 and Lq = 0.01 H
                // give pi * 4 * 0.01 * 1.732 / 60, which is about 0.00363.
                double aError = Math.PI * p * Lq * Math.Sqrt(3.0) / 60.0;

                // These are the coefficients of the voltage equation written as a quadratic in
                // speed w: a*w^2 + b*w + c = 0, where c is the resistive drop minus Umain^2. If c
                // is not below zero, the supply cannot even cover the resistive drop.
                double a = (EmfInUnit + aError * Id.ValueInSI) * (EmfInUnit + aError * Id.ValueInSI) + aError * aError * Iq.ValueInSI * Iq.ValueInSI;
                double b = Math.Sqrt(3.0) * EmfInUnit * Rph * Iq.ValueInSI;
                double c = 3.0 / 4.0 * Rph * Rph * Id.ValueInSI * Id.ValueInSI + 3.0 / 4.0 * Rph * Rph * Iq.ValueInSI * Iq.ValueInSI - Umain.ValueInSI * Umain.ValueInSI;


                double val = 0.0;
                var retVal = smObj.IsRotary ?
                    new MDDouble(0.0, new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.radiansPerSecond)) :
                    new MDDouble(0.0, new LinearSpeedUnit(LinearSpeedUnit.LinearSpeedUnitEnum.metersPerSecond));
                // The last argument, true, picks one root. A null return covers both the case with
                // no solution and the case where Emf is null.
                if (Cal.GetQuadraticEquationRoot(a, b, c, ref val, true))
                {
                    if (smObj.IsRotary)
                    {
                        retVal.ValueInUnit = val;
                    }
                    else
                    {
                        retVal.ValueInSI = val * smObj.PolePairLength.ValueInSI / 60;
                    }
                    return retVal;
                }
            }



            return null;
        }

        /// <summary>
        /// it returns the calculated current value of Iq depending on the given current value of Id and the given 
        /// le mans motor velocity and given mains voltage
        /// he given velocity is in the unit of:
        /// rad/s - for motor, which have the property IsRotary true, else it is in the unit of:
        /// m/s
        /// </summary>
        /// <param name="Umain">given mains voltage in the unit</param>
        /// <param name="Id">given current Id in the unit [A]</param>
        /// <param name="Velo">given motor speed in the unit [rad/s] or [m/s]</param>
        /// <returns>
        /// it returns the calculated value of Iq in the unit [A] never negativ. 
        /// --> if no solution is available or the equation is a negativ [A], the function returns a null reference
        /// </returns>
        public static MDDouble GetIqFromIdSpeed(SynchronAcMotorModel smObj,
                                                MDDouble Umain,
                                                MDDouble Id,
                                                MDDouble Velo)
        {
            double Rph = smObj.WindingResistancePh2PhWarnTemp.ValueInSI;// attention we use the warn Temperature resistance
            double p = smObj.PolePairs.ValueInSI;
            double Lq = smObj.GetLq(Id).ValueInSI;
            MDDouble Emf = smObj.GetEMF(Id);
            double aError = 0;
            double e = 0;


            if (smObj.IsRotary)
            {
                ((VoltageConstantUnit)Emf.Unit).UnitEnum = VoltageConstantUnit.VoltageConstantUnitEnum.voltPerRadPerS;
                e = Emf.ValueInUnit;
            }
            else
            {
                // Linear motors force p to 1, because the pole-pair length already takes part in
                // the conversion of e and w.
                p = 1;
                e = Emf.ValueInSI * smObj.PolePairLength.ValueInSI / 60.0;
            }
            aError = Math.PI * p * Lq * Math.Sqrt(3.0) / 60.0; // multiplication of 3^0.5

            double w = 0;

            if (smObj.IsRotary)
            {
                ((AngularSpeedUnit)Velo.Unit).UnitEnum = AngularSpeedUnit.AngularSpeedUnitEnum.radiansPerSecond;
                w = Velo.ValueInUnit;
            }
            else
            {
                // Here w is an electrical speed taken from m/s: v * 60 / pole-pair length. This is
                // the inverse of the conversion used in GetSpeedFromIqId.
                w = Velo.ValueInSI * 60.0 / smObj.PolePairLength.ValueInSI;
            }

            // This is the voltage equation solved as a quadratic in Iq while Id and w are held
            // fixed.
            double a = 3.0 / 4.0 * Rph * Rph + aError * aError * w * w;
            double b = Math.Sqrt(3.0) * e * Rph * w;
            double c = e * e * w * w + 2.0 * e * aError * Id.ValueInSI * w * w + aError * aError * Id.ValueInSI * Id.ValueInSI * w * w + 3.0 / 4.0 * Rph * Rph * Id.ValueInSI * Id.ValueInSI - Umain.ValueInSI * Umain.ValueInSI;

            double val = 0;
            MDDouble retVal = null;

            if (Cal.GetQuadraticEquationRoot(a, b, c, ref val, true))
            {
                retVal = new MDDouble(val, new CurrentUnit());
            }

            return retVal;
        }

        /// <summary>
        /// it returns the calculated value of the Id depending on the value of the Iq and the current le-mans motor velocity 
        /// and given mains voltage
        /// The given veloctiy is in the unit of:
        /// rad/s - for motor, which have the property IsRotary true, else it is in the unit of:
        /// m/s
        /// </summary>
        /// <param name="Umain">given mains voltage</param>
        /// <param name="Iq">given current Iq in the unit [A]</param>
        /// <param name="Velo">given le mans motor speed</param>
        /// <returns>
        /// if a solution is possible (answer always negative [A]), if not a null reference ist returned
        /// </returns>
        public static MDDouble GetIdFromIqSpeed(SynchronAcMotorModel smObj,
                                                MDDouble Umain,
                                                MDDouble Iq,
                                                MDDouble Velo)
        {
            double Rph = smObj.WindingResistancePh2PhWarnTemp.ValueInSI;
            double p = smObj.PolePairs.ValueInSI;
            double Lq = smObj.GetLq(Iq).ValueInSI;
            MDDouble Emf = smObj.GetEMF(Iq);
            double aError = 0;
            double e = 0;


            if (smObj.IsRotary)
            {
                ((VoltageConstantUnit)Emf.Unit).UnitEnum = VoltageConstantUnit.VoltageConstantUnitEnum.voltPerRadPerS;
                e = Emf.ValueInUnit;
            }
            else
            {
                p = 1;
                e = Emf.ValueInSI * smObj.PolePairLength.ValueInSI / 60.0;
            }

            aError = Math.PI * p * Lq * Math.Sqrt(3.0) / 60.0;// multiplication of 3^0.5

            double w = 0;

            if (smObj.IsRotary)
            {
                ((AngularSpeedUnit)Velo.Unit).UnitEnum = AngularSpeedUnit.AngularSpeedUnitEnum.radiansPerSecond;
                w = Velo.ValueInUnit;
            }
            else
            {
                w = Velo.ValueInSI * 60.0 / smObj.PolePairLength.ValueInSI;
            }

            // This is the same voltage equation, now solved as a quadratic in Id. The b term,
            // 2*e*aError*w^2, couples Id with the EMF.
            double a = 3.0 / 4.0 * Rph * Rph + aError * aError * w * w;
            double b = 2.0 * e * aError * w * w;
            double c = Math.Sqrt(3.0) * Rph * e * w * Iq.ValueInSI + 3.0 / 4.0 * Rph * Rph * Iq.ValueInSI * Iq.ValueInSI + e * e * w * w + aError * aError * Iq.ValueInSI * Iq.ValueInSI * w * w - Umain.ValueInSI * Umain.ValueInSI;


            double val = 0;
            MDDouble retVal = null;

            if (Cal.GetQuadraticEquationRoot(a, b, c, ref val, true))
            {
                retVal = new MDDouble(val, new CurrentUnit());
            }

            return retVal;
        }

        /// <summary> CalculateTorqueForceSpeedCurve_SteppingCurrent calculates the point values of the torque force/speed curve
        /// of the given sm motor. The return value is the number of calculated points. In the calculated curve the torqueforce curve
        /// is calculated with embedding the mechanical motor speed. Therefore the follwing points of the torqueforce values are calculated.
        /// 
        /// %entnommen aus dem Buch Kapitel 3.1.2 Seite TEMP
        ///  die den Statorstrom bei fester Spannung
        ///  UZw und bei veränderter Statorfrequenz
        ///  omega_el,s = p * Omega_me bereitstellen.
        ///  Dabei wird der Stromzeiger als Parameter betrachtet. Zu dessen
        ///  Scheibenkoordinaten gehören somit die Drehmomentwerte M1/kNm, die
        ///  auf der Ordinate eines Diagramms aufgetragen sind, und die iq-Werte,
        ///  die sich somit der Abszis1senachse zuordnen.
        /// </summary>
        /// <param name="mfArr"></param>
        /// <param name="vArr"></param>
        /// <param name="nInterval"></param>
        /// <returns></returns>
        public static int CalculateTorqueForceSpeedCurve_SteppingCurrent(SynchronAcMotorModel smObj, 
                                                                         MDDouble Umain, 
                                                                         MDDouble Ieffect, 
                                                                         ref MDDouble[] mfArr, 
                                                                         ref MDDouble[] vArr, 
                                                                         int nInterval)
        {
            var counter = 0;
            var Id = new MDDouble(0, new CurrentUnit());

            // The loop steps Iq linearly from 0 to Ieffect in nInterval steps, so it needs
            // nInterval + 1 slots in vArr and mfArr. Example: Ieffect = 10 A and nInterval = 5
            // give 0, 2, 4, 6, 8, 10 A.
            for (int n = 0; n <= nInterval; n++)
            {
                var Iq = new MDDouble((double)(n * (Ieffect.ValueInSI - 0.0) / nInterval), new CurrentUnit());

                var speed = SychronMotorCalHelper.GetSpeedFromIqId(smObj, Umain, Iq, Id);
                if (speed != null && speed.ValueInSI >= 0.0)
                {
                    vArr[n] = speed;
                }
                else
                {
                    // The first step with no speed, or a negative speed, ends the sweep. Speeds
                    // beyond it are unreachable at higher currents too, and the arrays keep null
                    // in their remaining slots.
                    break;
                }

                var mf = smObj.GetTorqueForceFromIq(Iq);
                if (mf == null)
                {
                    // When the torque value is null, the speed slot is still filled but mfArr
                    // stays null and the counter does not advance. The counter can therefore fall
                    // out of step with the filled indices.
                    continue;
                }
                else
                {
                    mfArr[n] = mf;
                    counter++;
                }
            }

            return counter;
        }

        /// <summary>
        /// CalculateTorqueForceSpeedCurve_SteppingVelo calculates the torqueforce curve for the given synchron ac motor
        /// In the calculation it embeds the mechanical motor speed and is using the CalculateTorqueForceSpeedCurve_SteppingCurrent function
        /// to calilculte the pointer of the torqueforce/speed curve.
        /// 
        /// %entnommen aus dem Kapitel 3.1.2 Seite TEMP
        ///  werden dabei als Stromwerte so gewählt, dass die Geschwindigkeitswerte
        ///  Omega_me des Schnittbilds zwischen der Abszisse und Ordinate des
        ///  Rahmens nach Bild 3.4b gleichmäßig verteilt sind. Zu den entstehenden
        ///  Stützpunkten sind die Werte M1/kNm bzw F1/kN zu markieren und mittels
        ///  Spline-Approximation oder Ausgleichungsrechnung zu verbinden.
        /// </summary>
        /// <param name="mfArr"></param>
        /// <param name="vArr"></param>
        /// <param name="nInterval"></param>
        /// <returns></returns>
        public static void  CalculateTorqueForceSpeedCurve_SteppingVelo(SynchronAcMotorModel smObj, 
                                                                        MDDouble Umain, 
                                                                        MDDouble Ieffect, 
                                                                        ref MDDouble[] mfArr, 
                                                                        ref MDDouble[] vArr, 
                                                                        int nInterval)
        {
            var arrSize = nInterval + 1;

            var vTmpArr = new MDDouble[arrSize];
            var iTmpArr = new MDDouble[arrSize];

            var pointCount = CalculateTorqueForceSpeedCurve_SteppingCurrent( smObj, Umain, Ieffect, ref iTmpArr, ref vTmpArr, nInterval);

            // Interpolation needs at least two support points, so with one point or none the
            // output arrays are left untouched.
            if (pointCount <= 1)
            {
                // couldn't calculate the curve
                return;
            }

            double[] iArr = new double[pointCount];
            double[] velArr = new double[pointCount];

            for (int n = 0; n < pointCount; n++)
            {
                iArr[n] = iTmpArr[n].ValueInSI;
                // The speeds are read in the unit of their own value. For rotary results this is
                // rad/s, matching the RadPs unit given to the resampled points.
                velArr[n] = vTmpArr[n].ValueInUnit;
            }

            // Only the first and last points set the range. This assumes the speed falls
            // monotonically as Iq rises.
            var maxSpeed = Math.Max(velArr[0], velArr[pointCount - 1]);
            var minSpeed = Math.Min(velArr[0], velArr[pointCount - 1]);

            if (smObj.IsRotary)
            {
                for (int n = 0; n <= nInterval; n++)
                {
                    // The points are resampled on an evenly spaced speed grid. Example: 0 to 100
                    // rad/s with nInterval = 4 gives 0, 25, 50, 75, 100.
                    var v = (double)(minSpeed + (n * (maxSpeed - minSpeed) / nInterval));
                    vArr[n] = new MDDouble(v, new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.radiansPerSecond));

                    // Despite its name, iArr here holds the current values from the sweep. The
                    // interpolated torque is read from the Iq values, so mfArr receives currents
                    // labelled with torque units.
                    var mf = Cal.LinearInterpolation(v, ref velArr, ref iArr, pointCount);
                    mfArr[n] = new MDDouble(mf, new TorqueUnit());
                }
            }
            else
            {
                for (int n = 0; n <= nInterval; n++)
                {
                    var v = (double)(minSpeed + (n * (maxSpeed - minSpeed) / nInterval));

                    vArr[n] = new MDDouble(v, new LinearSpeedUnit());

                    var mf = Cal.LinearInterpolation(v, ref velArr, ref iArr, pointCount);
                    mfArr[n] = new MDDouble(mf, new ForceUnit());
                }
            }
        }




        /// <summary>
        /// CalculateCurrentSpeedCurve_SteppingCurrent calculates the point values of the  current/speed curve
        /// of the given sm motor. The return value is the number of calculated points.
        /// In the calculated curve the torqueforce curve
        /// is calculated with embedding the mechanical motor speed. Therefore the follwing points of the torqueforce values are calculated.
        /// 
        /// %entnommen aus dem Buch Kapitel 3.1.2 Seite TEMP
        ///  die den Statorstrom bei fester Spannung
        ///  UZw und bei veränderter Statorfrequenz
        ///  omega_el,s = p * Omega_me bereitstellen.
        ///  Dabei wird der Stromzeiger als Parameter betrachtet. Zu dessen
        ///  Scheibenkoordinaten gehören somit die Drehmomentwerte M1/kNm, die
        ///  auf der Ordinate eines Diagramms aufgetragen sind, und die iq-Werte,
        ///  die sich somit der Abszis1senachse zuordnen.
        /// </summary>
        /// <param name="iArr"></param>
        /// <param name="vArr"></param>
        /// <param name="nInterval"></param>
        /// <returns></returns>
        public static int CalculateCurrentSpeedCurve_SteppingCurrent(SynchronAcMotorModel smObj,
                                                                    MDDouble Umain,
                                                                    MDDouble Ieffect,
                                                                    ref MDDouble[] iArr,
                                                                    ref MDDouble[] vArr,
                                                                    int nInterval)
        {
            var counter = 0;
            var Id = new MDDouble(0, new CurrentUnit());

            for (int n = 0; n <= nInterval; n++)
            {
                var current = new MDDouble((double)(n * (Ieffect.ValueInSI - 0.0) / nInterval), new CurrentUnit());

                var speed = SychronMotorCalHelper.GetSpeedFromIqId(smObj, Umain, current, Id);
                if (speed != null && speed.ValueInSI >= 0.0)
                {
                    iArr[n] = current;
                    vArr[n] = speed;
                    counter++;
                }
                else
                {
                    break;
                }                
            }

            return counter;
        }

        /// <summary>
        /// CalculateCurrentSpeedCurve_SteppingVelo calculates the torqueforce curve for the given synchron ac motor
        /// In the calculation it embeds the mechanical motor speed and is using the CalculateTorqueForceSpeedCurve_SteppingCurrent function
        /// to calilculte the pointer of the torqueforce/speed curve.
        /// 
        /// %entnommen aus dem Kapitel 3.1.2 Seite TEMP
        ///  werden dabei als Stromwerte so gewählt, dass die Geschwindigkeitswerte
        ///  Omega_me des Schnittbilds zwischen der Abszisse und Ordinate des
        ///  Rahmens nach Bild 3.4b gleichmäßig verteilt sind. Zu den entstehenden
        ///  Stützpunkten sind die Werte M1/kNm bzw F1/kN zu markieren und mittels
        ///  Spline-Approximation oder Ausgleichungsrechnung zu verbinden.
        /// </summary>
        /// <param name="iArr"></param>
        /// <param name="vArr"></param>
        /// <param name="nInterval"></param>
        /// <returns></returns>
        public static void CalculateCurrentSpeedCurve_SteppingVelo(SynchronAcMotorModel smObj,
                                                                   MDDouble Umain,
                                                                   MDDouble Ieffect,
                                                                   ref MDDouble[] iArr,
                                                                   ref MDDouble[] vArr,
                                                                   int nInterval)
        {
            var arrSize = nInterval + 1;

            var vTmpArr = new MDDouble[arrSize];
            var iTmpArr = new MDDouble[arrSize];

            var pointCount = CalculateCurrentSpeedCurve_SteppingCurrent(smObj, Umain, Ieffect, ref iTmpArr, ref vTmpArr, nInterval);

            if (pointCount <= 1)
            {
                // couldn't calculate the curve
                return;
            }

            double[] iValues = new double[pointCount];
            double[] velValues = new double[pointCount];

            for (int n = 0; n < pointCount; n++)
            {
                iValues[n] = iTmpArr[n].ValueInSI;
                velValues[n] = vTmpArr[n].ValueInUnit;
            }

            var maxSpeed = Math.Max(velValues[0], velValues[pointCount - 1]);
            var minSpeed = Math.Min(velValues[0], velValues[pointCount - 1]);

            if (smObj.IsRotary)
            {
                for (int n = 0; n <= nInterval; n++)
                {
                    var v = (double)(minSpeed + (n * (maxSpeed - minSpeed) / nInterval));
                    vArr[n] = new MDDouble(v, new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.radiansPerSecond));

                    var curr = Cal.LinearInterpolation(v, ref velValues, ref iValues, pointCount);
                    iArr[n] = new MDDouble(curr, new CurrentUnit());
                }
            }
            else
            {
                for (int n = 0; n <= nInterval; n++)
                {
                    var v = (double)(minSpeed + (n * (maxSpeed - minSpeed) / nInterval));

                    vArr[n] = new MDDouble(v, new LinearSpeedUnit());

                    var curr = Cal.LinearInterpolation(v, ref velValues, ref iValues, pointCount);
                    iArr[n] = new MDDouble(curr, new CurrentUnit());
                }
            }
        }



        /// <summary>
        /// CalculateThermalCurrentSpeedCurve_SteppingVelo identifies the thermal 
        /// max torqueForce speed curve diagram for the given SynchronAcMotorModel (smObj).
        /// Therefore it compares the CalculateThermalTorqueSpeedCurve_SteppingVelo() and calculates the maximum velocity with the given mains voltage
        /// to calculate the thermal max. torqueforce/speed curve.
        /// 
        /// %entnommen aus dem Buch: Kapitel 3.1.8 3.1.9
        ///  Das zugehörige dynamisch-thermische Kennlinienfeld ergibt
        ///  sich aus dem Schnittpunkt(en) des M1n-Niveaus (Iq1n) mit den vektoriell
        ///  bestimmten Schnittpunkten der Iq1-Kennlinie(n) mit der Geraden
        ///  nach Gleichung (3.82) und liegt dann in einem eingeschränkten Drehzahlbereich 
        ///  (vgl. Abschnitt 3.1.2). ---> in unserem Fall in einem schmäleren Bereich der velocity/speed Achse
        /// Beispielkennlinie ist die Kennlinie 3 in Bild 3.18.
        /// 
        /// The result is returned by the iArr and vArr array in the function.
        /// </summary>
        /// <param name="iArr"></param>
        /// <param name="vArr"></param>
        /// <param name="nInterval"></param>
        /// <returns>
        /// A true is returned if no error occured and a curve could be generated, else false is 
        /// returned.
        /// </returns>
        public static bool CalculateThermalCurrentSpeedCurve_SteppingVelo(SynchronAcMotorModel smObj,
                                                                          MDDouble Umain,
                                                                          ref MDDouble[] iArr,
                                                                          ref MDDouble[] vArr,
                                                                          int nInterval)
        {
            bool noError = false;

            // All three values must be positive. This protects the later gradient division and the
            // thermal curves from zero data.
            if (smObj.ContinousStallCurrent.ValueInSI > 0.0
                && smObj.RmsCurrent.ValueInSI > 0.0
                && smObj.MaxRmsUmain.ValueInSI > 0.0) // we don't need a 0.0 value division
            {
                // calc the termal max torque force value:
                MDDouble iTherm = new MDDouble(0.0, new CurrentUnit());
                MDDouble vTherm = new MDDouble(0.0, new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.radiansPerSecond));

                // GetTermalMaxCurrentSpeed sets both ref arguments to null before computing, so
                // the zero values set above never reach the gradient.
                noError = SychronMotorCalHelper.GetTermalMaxCurrentSpeed(smObj, Umain, ref iTherm, ref vTherm);

                if (noError)
                {
                    // calc the gradient of the linearlisation:
                    double gradient = (iTherm.ValueInSI - smObj.ContinousStallCurrent.ValueInSI) / (double)
                                        (vTherm.ValueInUnit - 0.0);
                    double itermAbs = smObj.ContinousStallCurrent.ValueInSI;

                    for (int i = 0; i <= nInterval; i++)
                    {
                        var vAct = (double)(0.0 + ((double)i * (vTherm.ValueInUnit - 0.0) / nInterval));
                        var iAct = gradient * vAct + itermAbs;

                        if (smObj.IsRotary)
                        {
                            vArr[i] = new MDDouble(vAct, new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.radiansPerSecond));
                        }
                        else
                        {
                            vArr[i] = new MDDouble(vAct, new LinearSpeedUnit());
                        }

                        iArr[i] = new MDDouble(iAct, new CurrentUnit());
                    }

                }
            }

            return noError;
        }


        /// <summary> GetTermalMaxCurrentSpeed calculates the thermal max value of 
        /// the given SyncronAcMotor model at the velocity and applyed main voltage
        /// a therm Velocity = 0.0 [rad/s] or 0.0 [m/s] means current curve
        /// therm velocity = zero in all other cases have to cross the zero point
        /// </summary>
        /// <param name="Umain"></param>
        /// <param name="iTherm"></param>
        /// <param name="vTherm"></param>
        /// <returns></returns>
        public static bool GetTermalMaxCurrentSpeed(SynchronAcMotorModel smObj,
                                                    MDDouble Umain,
                                                    ref MDDouble iTherm,
                                                    ref MDDouble vTherm)
        {
            // Both outputs stay null unless a crossing is found, so a caller must check the
            // returned bool before using them.
            iTherm = null;
            vTherm = null;

            // calc the value of the iq1 curve:
            var noPointsIq1 = 200;
            // This curve is built from PeakCurrent only. It is the Id = 0 maximum current/speed
            // curve, with a closing point added at zero speed.
            var maxIqCurve = SychronMotorCalHelper.CalculateCurrentSpeedCurve_SteppingCurrent(smObj, Umain, noPointsIq1, true);

            // calc the value of the iq1n curve:
            var noPointsIq1N = 200;
            var termMaxCurve = SychronMotorCalHelper.CalculateThermalTorqueSpeedCurve_SteppingVelo(smObj,
                                                                                                    noPointsIq1N, 
                                                                                                    null, 
                                                                                                    false, 
                                                                                                    Umain,
                                                                                                    true);

            if (termMaxCurve != null)
            {
                var termSpeedCurve = termMaxCurve.Item2; // -> convert to iq curve, to get a comparable valu currnet-vector
                var termVelCurve = termMaxCurve.Item1;

                for (int i = 0; i < termSpeedCurve.Length; i++)
                {
                    // The thermal torque values are turned into Iq in place, so that both curves
                    // are compared in amperes.
                    termSpeedCurve[i] = smObj.GetIqFromForceTorque(new MDDouble(termSpeedCurve[i], new TorqueUnit()), 2).ValueInSI;
                }

                var nCross = 0;
                var nSegment = 0;

                // The first crossing of the thermal Iq curve with the maximum Iq curve is taken as
                // the thermal corner point. The intersection vector holds speed at [0] and current
                // at [1].
                var crossPoint = Vector.calcIntersection(termVelCurve, termSpeedCurve, maxIqCurve.Item1, maxIqCurve.Item2, out nCross, out nSegment);

                if (crossPoint != null)
                {
                    // crosspoint is defined with the velocity (m/s) [0] and the current (A) [1] 
                    var vCross = crossPoint[0];
                    var iCross = crossPoint[1];

                    // set the crosspoints:
                    iTherm = new MDDouble(iCross, new CurrentUnit());
                    vTherm = smObj.IsRotary
                                ? new MDDouble(vCross, new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.radiansPerSecond))
                                : new MDDouble(vCross, new LinearSpeedUnit());

                    return true;
                }

            }

            return false;
        }


        /// <summary>
        /// it return the to reach maximum velocity of a given torque speed curve. If the point
        /// is not defined it return null.
        /// 
        /// It return a defined max velocity whether the maximal velocity curve exists or not.
        /// </summary>
        /// <param name="smObj"></param>
        /// <returns></returns>
        public static MDDouble GetFieldWeakeningMaxSpeed(SynchronAcMotorModel smObj,
                                                                  MDDouble Umain,
                                                                  MDDouble IdLim,
                                                                  MDDouble Isum,
                                                                  MDDouble Iq)
        {           
            // Id starts at 0 and stays 0 whenever Isum is not larger than Iq, because then no
            // current is left for field weakening.
            var Id = new MDDouble(0, new CurrentUnit());

            // first calculate the Id current with the given Isum and Iq, if no valid solution is available use Id = 0.0
            if (Isum.ValueInSI * Isum.ValueInSI > Iq.ValueInSI * Iq.ValueInSI)
            {
                // The remaining current budget goes into negative Id, limited by IdLim. Example:
                // Isum = 10 A and Iq = 6 A give Id = -8 A; if IdLim is -5 A, Id becomes -5 A.
                double tmp = -Math.Sqrt(Isum.ValueInSI * Isum.ValueInSI - Iq.ValueInSI * Iq.ValueInSI);
                if (tmp >= IdLim.ValueInSI)
                {
                    Id.ValueInSI = tmp;
                }
                else
                {
                    Id.ValueInSI = IdLim.ValueInSI;
                }
            }

            var speed = SychronMotorCalHelper.GetSpeedFromIqId(smObj, Umain, Iq, Id);

            return speed;
        }


        /// <summary>
        /// the function breaks if it found a v field weakening curve within a maximum curve (maxMech or ThermalMax)
        /// we break the found curves, if they are understep the mechanical max speed.
        /// 
        /// At the moment it only break the force max curve
        /// </summary>
        /// <param name="smObj"></param>
        /// <param name="Umain"></param>
        /// <param name="Isum"></param>
        /// <param name="Iq"></param>
        /// <returns></returns>
        public static bool IsFieldWeakeningAvailable(SynchronAcMotorModel smObj,
                                                     MDDouble Umain,
                                                     MDDouble MaxDclinkVoltage,
                                                     MDDouble IdLim,
                                                     MDDouble Ieffect,
                                                     MDDouble Isum)
        {
            var cnt = 0;
            // Two probes are made, at Iq = 0 and at Iq = Ieffect. Field weakening counts as
            // available when either probe stays at or below the mechanical speed limit.
            for (int i = 0; i < 2; i++)
            {
                var Iq = new MDDouble(0.0, new CurrentUnit());
                if (1 == i)
                {
                    // check the speed with the Iq, because in the upper speed Iq
                    Iq = Ieffect;
                }

                //calculate the speec max speed value of the motor with the given mains voltage and Id, Iq currents
                var VmaxfeldValue = SychronMotorCalHelper.GetFieldWeakeningMaxSpeed(smObj, Umain, IdLim, Isum, Iq);
                // calc the maximum speed value with the data of the drive
                // check whether the fiel weakening speed is geater or smaller than the calculated vmax values
                var VmaxValue = SychronMotorCalHelper.GetVmaxValue(smObj, MaxDclinkVoltage, Iq);

                if (VmaxfeldValue != null
                    && VmaxValue != null
                    && VmaxfeldValue.ValueInUnit <= VmaxValue.ValueInUnit
                    && VmaxfeldValue.ValueInUnit >= 0.0)
                {
                    cnt++;
                }

            }

            return cnt > 0;
        }


        /// <summary>
        /// it calculates the velo current curve for field weakening operation mode
        /// </summary>
        /// <param name="smObj"></param>
        /// <param name="Umain"></param>
        /// <param name="MaxDclinkVoltage"></param>
        /// <param name="Ieffect"></param>
        /// <param name="Isum"></param>
        /// <param name="iArr"></param>
        /// <param name="vArr"></param>
        /// <param name="nInterval"></param>
        /// <returns></returns>
        public static int CalculateFieldWeakeningCurrentVeloCurve_SteppingCurrent(SynchronAcMotorModel smObj,
                                                                                   MDDouble Umain,
                                                                                   MDDouble MaxDclinkVoltage,
                                                                                   MDDouble IdLim,
                                                                                   MDDouble Ieffect,
                                                                                   MDDouble Isum,
                                                                                   ref MDDouble[] iArr,
                                                                                   ref MDDouble[] vArr,
                                                                                   int nInterval)
        {
            // The sweep steps the current from 0 to Ieffect, and that value is passed as the Iq
            // argument. Each step gets the field weakening speed for the remaining Id budget.
            var pointDiff = (double)((Ieffect.ValueInSI - 0.0) / nInterval);
            var Id = new MDDouble(0.0, new CurrentUnit());
            var cnt = 0;

            for (int i = 0; i <= nInterval; i++)
            {
                Id.ValueInSI = i * pointDiff;

                var Speed = SychronMotorCalHelper.GetFieldWeakeningMaxSpeed(smObj, Umain, IdLim, Isum, Id);
                var vMax = SychronMotorCalHelper.GetVmaxValue(smObj, MaxDclinkVoltage, Id);

                // A step with no speed solution is skipped and does not count. The next current
                // step may still solve.
                if (Speed == null)
                {
                    continue;
                }

                if (Speed != null && Speed.ValueInUnit < 0.0)
                {
                    break;
                }

                // Speeds above the mechanical limit are clamped to it, so the curve gets a flat
                // top at vMax. If vMax is null, the lifted comparison is false and the unclamped
                // speed is used.
                if (Speed?.ValueInUnit > vMax?.ValueInUnit)
                {
                    iArr[cnt] = Id.Clone();
                    vArr[cnt] = vMax.Clone();
                    cnt++;
                    continue;
                }
                else
                {
                    iArr[cnt] = Id.Clone();
                    vArr[cnt] = Speed.Clone();
                    cnt++;
                }
            }

            return cnt;
        }

        /// <summary>
        /// CalculateFieldWeakeningCurrentVeloCurve_SteppingCurrent calculates the point values of the torqueforce/speed curve
        /// of the given sm motor. The return value is the number of calculated points. In the calculated curve the torqueforce curve
        /// is calculated with embedding the mechanical motor speed. Therefore the follwing points of the torqueforce values are calculated.
        /// 
        /// %entnommen aus dem Buch Kapitel 3.1.2 Seite TEMP
        ///  die den Statorstrom bei fester Spannung
        ///  UZw und bei veränderter Statorfrequenz
        ///  omega_el,s = p * Omega_me bereitstellen.
        ///  Dabei wird der Stromzeiger als Parameter betrachtet. Zu dessen
        ///  Scheibenkoordinaten gehören somit die Drehmomentwerte M1/kNm, die
        ///  auf der Ordinate eines Diagramms aufgetragen sind, und die iq-Werte,
        ///  die sich somit der Abszis1senachse zuordnen.
        /// </summary>
        /// <param name="mfArr"></param>
        /// <param name="vArr"></param>
        /// <param name="nInterval"></param>
        /// <returns></returns>
        public static int CalculateFieldWeakeningTorqueSpeedCurve_SteppingCurrent(SynchronAcMotorModel smObj, 
                                                                                   MDDouble Umain,
                                                                                   MDDouble MaxDclinkVoltage,
                                                                                   MDDouble IdLim,
                                                                                   MDDouble Ieffect,
                                                                                   MDDouble Isum,
                                                                                   ref MDDouble[] mfArr, 
                                                                                   ref MDDouble[] vArr, 
                                                                                   int nInterval)
        {
            // The current results are written into mfArr first and then replaced in place by
            // torque or force values.
            var counter = CalculateFieldWeakeningCurrentVeloCurve_SteppingCurrent(smObj, Umain, MaxDclinkVoltage, IdLim, Ieffect, Isum, ref mfArr, ref vArr, nInterval);
            
            if(counter > 0)
            {
                for(int i = 0; i < counter; i++)
                {
                    var speed = mfArr[i];
                    // convert the Current values to torqueforce values:
                    mfArr[i] = smObj.GetTorqueForceFromIq(speed);

                }
            }

            return counter;            
        }

        /// <summary>
        /// CalculateTorqueForceSpeedCurve_SteppingVelo calculates the torqueforce curve for the given synchron ac motor
        /// In the calculation it embeds the mechanical motor speed and is using the CalculateTorqueForceSpeedCurve_SteppingCurrent function
        /// to calilculte the pointer of the torqueforce/speed curve.
        /// 
        /// %entnommen aus dem Kapitel 3.1.2 Seite TEMP
        ///  werden dabei als Stromwerte so gewählt, dass die Geschwindigkeitswerte
        ///  Omega_me des Schnittbilds zwischen der Abszisse und Ordinate des
        ///  Rahmens nach Bild 3.4b gleichmäßig verteilt sind. Zu den entstehenden
        ///  Stützpunkten sind die Werte M1/kNm bzw F1/kN zu markieren und mittels
        ///  Spline-Approximation oder Ausgleichungsrechnung zu verbinden.
        /// </summary>
        /// <param name="iArr"></param>
        /// <param name="vArr"></param>
        /// <param name="nInterval"></param>
        /// <returns></returns>
        public static bool CalculateFieldWeakeningTorqueSpeedCurve_SteppingVelo(SynchronAcMotorModel smObj,
                                                                                 MDDouble Umain,
                                                                                 MDDouble MaxDclinkVoltage,
                                                                                 MDDouble IdLim,
                                                                                 MDDouble Ieffect,
                                                                                 MDDouble Isum,
                                                                                 ref MDDouble[] mArr,
                                                                                 ref MDDouble[] vArr,
                                                                                 int nInterval)
        {
            bool noError = false;
            var arrSize = nInterval + 1;

            var vTmpArr = new MDDouble[arrSize];
            var mTmpArr = new MDDouble[arrSize];

            var pointCount = CalculateFieldWeakeningTorqueSpeedCurve_SteppingCurrent(smObj, Umain, MaxDclinkVoltage, IdLim, Ieffect, Isum, ref mTmpArr, ref vTmpArr, nInterval);

            // One point is accepted here, unlike the non-field-weakening variants. A single point
            // then gives a constant value along the speed grid.
            if (pointCount <= 0)
            {
                // couldn't calculate the curve
                return noError;
            }
            else
            {
                var speedArr = new double[pointCount];
                var mArrTmp = new double[pointCount];

                for (int n = 0; n < pointCount; n++)
                {
                    speedArr[n] = vTmpArr[n].ValueInUnit;
                    mArrTmp[n] = mTmpArr[n].ValueInSI;
                }


                // The range is ordered so that minSpeed is never above maxSpeed, whichever way the
                // sweep ran.
                var maxSpeed = speedArr[0];
                var minSpeed = speedArr[pointCount - 1];

                if (speedArr[0] < speedArr[pointCount - 1])
                {
                    maxSpeed = speedArr[pointCount - 1];
                    minSpeed = speedArr[0];
                }

                for (int n = 0; n <= nInterval; n++)
                {
                    var v = (double)(minSpeed + (n * (maxSpeed - minSpeed) / nInterval));

                    if (smObj.IsRotary)
                    {
                        vArr[n] = new MDDouble(v, new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.radiansPerSecond));
                        mArr[n] = pointCount > 1 ? 
                                    new MDDouble(Cal.LinearInterpolation(v, ref speedArr, ref mArrTmp, pointCount), new TorqueUnit()) :
                                    new MDDouble(mArrTmp[0], new TorqueUnit());
                    }
                    else
                    {
                        vArr[n] = new MDDouble(v, new LinearSpeedUnit());
                        mArr[n] = pointCount > 1 ?
                                    new MDDouble(Cal.LinearInterpolation(v, ref speedArr, ref mArrTmp, pointCount), new ForceUnit()) :
                                    new MDDouble(mArrTmp[0], new ForceUnit());
                    }
                }

                noError = true;
            }

            return noError;
        }

        /// <summary>
        /// CalculateFieldWeakeningCurrentVeloCurve_SteppingVelo calculates the velo current curve for field weakening 
        /// operation mode
        /// </summary>
        /// <param name="smObj"></param>
        /// <param name="Umain"></param>
        /// <param name="MaxDclinkVoltage"></param>
        /// <param name="Ieffect"></param>
        /// <param name="Isum"></param>
        /// <param name="iArr"></param>
        /// <param name="vArr"></param>
        /// <param name="nInterval"></param>
        /// <returns></returns>
        public static bool CalculateFieldWeakeningCurrentVeloCurve_SteppingVelo(SynchronAcMotorModel smObj,
                                                                                 MDDouble Umain,
                                                                                 MDDouble MaxDclinkVoltage,
                                                                                 MDDouble IdLim,
                                                                                 MDDouble Ieffect,
                                                                                 MDDouble Isum,
                                                                                 ref MDDouble[] iArr,
                                                                                 ref MDDouble[] vArr,
                                                                                 int nInterval)
        {
            bool noError = false;
            var arrSize = nInterval + 1;

            var vTmpArr = new MDDouble[arrSize];
            var iTmpArr = new MDDouble[arrSize];

            var pointCount = CalculateFieldWeakeningCurrentVeloCurve_SteppingCurrent(smObj, Umain, MaxDclinkVoltage, IdLim, Ieffect, Isum, ref iTmpArr, ref vTmpArr, nInterval);

            if (pointCount <= 0)
            {
                // couldn't calculate the curve
                return noError;
            }

            var speedArr = new double[pointCount];
            var iArrTmp = new double[pointCount];

            for (int n = 0; n < pointCount; n++)
            {
                speedArr[n] = vTmpArr[n].ValueInUnit;
                iArrTmp[n] = iTmpArr[n].ValueInSI;
            }


            var maxSpeed = speedArr[0];
            var minSpeed = speedArr[pointCount - 1];

            if (speedArr[0] < speedArr[pointCount - 1])
            {
                maxSpeed = speedArr[pointCount - 1];
                minSpeed = speedArr[0];
            }

            for (int n = 0; n <= nInterval; n++)
            {
                var v = (double)(minSpeed + (n * (maxSpeed - minSpeed) / nInterval));

                if (smObj.IsRotary)
                {
                    vArr[n] = new MDDouble(v, new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.radiansPerSecond));
                }
                else
                {
                    vArr[n] = new MDDouble(v, new LinearSpeedUnit());
                }

                var Iq = Cal.LinearInterpolation(v, ref speedArr, ref iArrTmp, pointCount);
                iArr[n] = new MDDouble(Iq, new CurrentUnit());
            }

            noError = true;

            return noError;
        }

        /// <summary>
        /// GetVmaxValue returns the maximum speed of the given motor, which is its maximum mechanical speed.
        /// A null reference is returned if no maximum mechanical speed is defined.
        /// </summary>
        /// <param name="smObj"></param>
        /// <param name="MaxDclinkVoltage"></param>
        /// <param name="Iq"></param>
        /// <returns></returns>
        public static MDDouble GetVmaxValue(SynchronAcMotorModel smObj,
                                            MDDouble MaxDclinkVoltage,
                                            MDDouble Iq)
        {
            // Both branches do the same thing. The voltage and Iq arguments do not affect the
            // result, and null comes back when no mechanical speed limit is set.
            if (smObj.IsRotary)
            {
                if (smObj.MaxMechanicalSpeed != null)
                {
                    return smObj.MaxMechanicalSpeed.Clone();
                }
            }
            else if (smObj.MaxMechanicalSpeed != null)
            {
                return smObj.MaxMechanicalSpeed.Clone();
            }

            return null;
        }

        /// <summary>
        /// CalculateFieldWeakeningIdVeloCurve_SteppingCurrent calculates the Id-velocity curve depending on the given 
        /// supply voltage, maximum DC-link voltage and given currents Iq and Isum. Because a category for Id curve 
        /// evaporates, the function check for the maximum speed curve and returns for every element of the "x" array the 
        /// corresponding Id and velocity.
        /// </summary>
        /// <param name="Umain">given supply voltage in unit [V]</param>
        /// <param name="MaxDclinkVoltage">given maximum DC-link voltage in unit [V]</param>
        /// <param name="Iq">given velocity current in unit [A]</param>
        /// <param name="Isum">given overall current in unit [A]</param>
        /// <param name="iArr">first output argument, it returns this array with the correct corrsesponding
        /// Id values in the unit of [A]</param>
        /// <param name="vArr">second output argument, it returns this array with the correct correspondinc
        /// velocity values in the unit of [rad/s] or [m/s] depending on the property IsRotary of the motor</param>
        /// <param name="nInterval">it is the number of points which should be calculated in the curves</param>
        /// <returns>
        /// it returns the number things to calculate, which is usually the number of nInterval -1, because the arrays
        /// "x" and "y" are initialized with "nInterval" instances.
        /// it is possible for the function different return. For example if the maximum speed is not defined in that case
        /// it return a 0 for the number of calculated points
        /// </returns>
        public static int CalculateFieldWeakeningIdVeloCurve_SteppingCurrent(SynchronAcMotorModel smObj,
                                                                             MDDouble Umain,
                                                                             MDDouble MaxDclinkVoltage,
                                                                             MDDouble Iq,
                                                                             MDDouble Isum,
                                                                             ref MDDouble[] iArr,
                                                                             ref MDDouble[] vArr,
                                                                             int nInterval)
        {
            var vMaxValue = SychronMotorCalHelper.GetVmaxValue(smObj, MaxDclinkVoltage, Iq);
            var cnt = 0;
            // A field weakening Id exists only while Iq is below Isum. Otherwise no points are
            // produced and the count is 0.
            if (vMaxValue != null && Iq.ValueInSI < Isum.ValueInSI)
            {
                // IDMax is the most negative Id that the current budget allows. Example: Isum = 10
                // A and Iq = 6 A give -8 A.
                double IDMax = -Math.Sqrt(Isum.ValueInSI * Isum.ValueInSI - Iq.ValueInSI * Iq.ValueInSI);


                double diff = (0.0 - IDMax) / nInterval;
                // This loop runs i < nInterval, so Id never reaches IDMax itself. Results are
                // stored at index i, which can leave gaps after skipped steps while cnt still
                // counts only the filled ones.
                for (int i = 0; i < nInterval; i++)
                {
                    MDDouble Id = new MDDouble(0.0 - i * diff, new CurrentUnit());

                    MDDouble speed = SychronMotorCalHelper.GetSpeedFromIqId(smObj, Umain, Iq, Id);

                    if (speed == null)
                    {
                        // if the velocity is not a valid value continue with the next current Id value :
                        continue;
                    }                        

                    // Points faster than the mechanical limit end the sweep. vMaxValue is never
                    // null here.
                    if (speed.ValueInUnit > vMaxValue.ValueInUnit)
                    {
                        break;
                    }


                    iArr[i] = Id;
                    vArr[i] = speed;

                    cnt++;
                }
            }
            return cnt;
        }

        /// <summary>
        /// CalculateFieldWeakeningIdVeloCurve_SteppingVelo calculates the velocity/Id curve depending on the given supply voltage and maximum DC-link voltage
        /// and given currents Iq and Isum. Because a category for velocity curve evaporates, the function check for the maximum speed
        /// and returns for every element of the "x" array the corresponding Id and velocity.
        /// </summary>
        /// <param name="Umain">given supply voltage in unit [V]</param>
        /// <param name="MaxDclinkVoltage">given maximum DC-link voltage in unit [V]</param>
        /// <param name="Iq">given current Iq in unit [A]</param>
        /// <param name="Isum">given currnet Isum in unit [A]</param>
        /// <param name="iArr">First output argument, it return the array with the correct corsesponding Id values in the unit of [A]</param>
        /// <param name="vArr">Second output argument, it returns the array with the correct correspondinc velocity values in the unit of
        /// [rad/s] or [m/s] depending on the property IsRotary of the motor</param>
        /// <param name="nInterval">Is the number of calculated points and the number of the initialized array. nInterval Starts with 0.
        /// Therefore if the initialized arrays have a length = 3 --> (1,2,3) the nInterval = 2</param>
        /// <returns>True is no error is occured and the Id-velocity curve is returned, else false is returned and the arrays are not valid</returns>
        public static bool CalculateFieldWeakeningIdVeloCurve_SteppingVelo(SynchronAcMotorModel smObj,
                                                                           MDDouble Umain,
                                                                           MDDouble MaxDclinkVoltage,
                                                                           MDDouble Iq,
                                                                           MDDouble Isum,
                                                                           ref MDDouble[] iArr,
                                                                           ref MDDouble[] vArr,
                                                                           int nInterval)
        {
            bool noError = false;
            var arrSize = nInterval + 1;

            var vTmpArr = new MDDouble[arrSize];
            var iTmpArr = new MDDouble[arrSize];

            var pointCount = CalculateFieldWeakeningIdVeloCurve_SteppingCurrent(smObj,Umain, MaxDclinkVoltage, Iq, Isum, ref iTmpArr, ref vTmpArr, nInterval);

            if(pointCount <=0)
            {
                // couldn't calculate the curve
                return noError;
            }

            var speedArr = new double[pointCount];
            var iArrTmp = new double[pointCount];

            for (int n = 0; n < pointCount; n++)
            {
                speedArr[n] = vTmpArr[n].ValueInUnit;
                iArrTmp[n] = iTmpArr[n].ValueInSI;                
            }


            var maxSpeed = speedArr[0];
            var minSpeed = speedArr[pointCount - 1];

            if (speedArr[0] < speedArr[pointCount -1])
            {
                maxSpeed = speedArr[pointCount - 1];
                minSpeed = speedArr[0];
            }

            for (int n = 0; n <= nInterval; n++)
            {
                var v = (double)(minSpeed + (n * (maxSpeed - minSpeed) / nInterval));

                if (smObj.IsRotary)
                {
                    vArr[n] = new MDDouble(v, new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.radiansPerSecond));
                }
                else
                {
                    vArr[n] = new MDDouble(v, new LinearSpeedUnit());
                }

                var Id = Cal.LinearInterpolation(v, ref speedArr, ref iArrTmp, pointCount);
                iArr[n] = new MDDouble(Id, new CurrentUnit());                
            }

            noError = true;

            return noError;
        }


        /// <summary>
        /// CalculateFieldWeakeningTermalMotorCurve calculates a motor torque speed curve (with the SI unit Nm [rad/s])
        /// depending on the given motor mains voltage and an optional set maximum DC-link voltage.
        /// If no maximum DC-link voltage is set the function use the setting maximum DC-link voltage of the motor model.
        /// This value is mainly for calculation. It influence the maximum speed which the motor can reach in general with 
        /// the applied mains voltage.
        /// 
        /// The CalcusateFieldWeakeningTermalMotorCurve function uses the CalcusateFieldWeakeningTorqueSpeedCurve_SteppingVelo function
        /// to calculate a v-T curve which is relevant for the field weakening command. On the across the SynchronMotorCalHelper the thermal motor
        /// curve with the maximum operation point is calculated. The intersection between the two curves is calculated and the function checkes
        /// for a definded point. If a definded point it found the function return the field weakening curve until the intersection point, else the 
        /// function return the complete field weakening curv.
        /// The function returns a null reference if an invaild termal curve is detected or an invaild field weakening.
        /// </summary>
        /// <param name="smobj">is the motor model object with which the motor curve will be calculated</param>
        /// <param name="MainVoltage">is the current applied motor mains voltage</param>
        /// <param name="MaxDclinkVoltage">is the current applied maximum DC-link voltage -> if no valid values (Zero is given) it uses the
        /// the sm object model MaxDclinkVoltage property which is also an embeded parameter for the velocity calculation if the speed server
        /// is in field weakening mode</param>
        /// <param name="IRms">is the Rms value of the sm object</param>
        /// <param name="IdLim">is the value of the maximum DC-link value</param>
        /// <param name="nrPointsNom">is the number of points which should be calculat to calculate the torqueforce/speed curve</param>
        /// <returns>
        /// The function returns a Tuple object. The Tuple object assigns the two vectors to the relevant points. The Tuple object assignment is 
        /// as followed:
        /// nominal curve := Tuple<Vector, Vector>
        /// With:
        /// Tuple<Vector, Vector> := Item1, Item2
        /// Item1 := speed [rad/s] or [m/s] values depends on the motor IsRotary property value
        /// Item2 := torqueforce [Nm] or [N] values depends on the motor IsRotary property value
        /// and
        /// torqueforce [Nm] calculated with I = Sqrt(Iq^2 + Id^2)
        /// 
        /// The function returns a null reference if no valid values can be calcualted
        /// </returns>
        private static Tuple<Vector, Vector> CalculateFieldWeakeningTermalMotorCurve(SynchronAcMotorModel smobj,
                                                                                     MDDouble Umain,
                                                                                     MDDouble MaxDclinkVoltage,
                                                                                      MDDouble IRms,
                                                                                      MDDouble IdLim,
                                                                                     int nrPointsNom = 200
                                                                                     )
        {
            Tuple<Vector, Vector> boundaryCurve = null;

            MDDouble IRMSCurve = IRms.Clone();
            MDDouble IdLimCurve = IdLim.Clone();

            // The variable names are swapped relative to their roles: vTherm receives the thermal
            // current and iTherm receives the speed, given the parameter order of
            // GetTermalMaxCurrentSpeed.
            MDDouble vTherm = new MDDouble(0.0, new CurrentUnit());
            MDDouble iTherm = new MDDouble(0.0, new AngularSpeedUnit());
            if(SychronMotorCalHelper.GetTermalMaxCurrentSpeed(smobj, Umain, ref vTherm, ref iTherm))
            {
                IRMSCurve = vTherm.Clone();

                // IdLim is capped in magnitude by the thermal current, so the field weakening
                // current cannot exceed the thermal budget.
                if(Math.Abs(IdLimCurve.ValueInSI) > Math.Abs(IRMSCurve.ValueInSI))
                {
                    IdLimCurve.ValueInSI = -IRMSCurve.ValueInSI;
                }
            }
            
            var fieldWekCurve = SychronMotorCalHelper.CalculateFieldWeakeningMotorCurve(smobj, Umain, MaxDclinkVoltage, IdLimCurve, IRMSCurve, IRMSCurve, nrPointsNom);
            // The thermal curve is clipped by the field weakening curve. If that fails, the field
            // weakening curve itself becomes the nominal curve.
            boundaryCurve = SychronMotorCalHelper.CalculateThermalTorqueSpeedCurve_SteppingVelo(smobj, nrPointsNom, fieldWekCurve, true, Umain, true);

            if (boundaryCurve == null)
            {
                boundaryCurve = fieldWekCurve;
            }



            if (boundaryCurve != null)
            {
                // Only the speed axis is limited by the mechanical maximum; the y values are
                // passed through unchanged.
                var xCurve = restrictVelocityCurveByMaxMechSpeed(boundaryCurve.Item1, smobj);

                var yCurve = boundaryCurve.Item2;

                boundaryCurve = new Tuple<Vector, Vector>(xCurve, yCurve);
            }

            return boundaryCurve;
        }

        /// <summary>
        /// The speeds of a curve, each limited to the motor's maximal mechanical speed in either
        /// direction; a motor without one leaves the curve as it is.
        /// </summary>
        private static Vector restrictVelocityCurveByMaxMechSpeed(Vector x, SynchronAcMotorModel smObj)
        {
            if (x == null || smObj.MaxMechanicalSpeed == null)
            {
                return x;
            }
            double max = smObj.MaxMechanicalSpeed.ValueInSI;
            var result = new Vector(x);
            for (int i = 0; i < result.Size; i++)
            {
                result[i] = Math.Max(-max, Math.Min(max, result[i]));
            }
            return result;
        }

        /// <summary>
        /// Cuts a curve at its first crossing with maxCurve and stitches the pieces together: the
        /// head of maxCurve up to the crossing segment, then the crossing point, then the tail of
        /// the given curve after the crossing index. A curve with no crossing is returned
        /// unchanged, but null comes back when its peak y is above the peak y of maxCurve.
        /// </summary>
        private static Tuple<Vector, Vector> restrictCurveByMaxCurve(Vector x, Vector y, Tuple<Vector, Vector> maxCurve)
        {
            int nCross = 0;
            int nSegment = 0;
            var crossPoint = Vector.calcIntersection(x, y, maxCurve.Item1, maxCurve.Item2, out nCross, out nSegment);
            if (crossPoint == null)
            {
                // With no crossing, one curve lies wholly above the other. A curve that is higher
                // everywhere cannot be bounded by maxCurve, so it is rejected.
                if (y[y.max()] > maxCurve.Item2[maxCurve.Item2.max()])
                {
                    return null;
                }

                return new Tuple<Vector, Vector>(x, y);
            }

            // calculate the cross point, if it not exists return the the relevant motor curve from 
            // the fieldWekCurve:
            Vector xCurveFWSection = null;
            Vector yCurveFWSection = null;
            List<Vector> nrPointsFWVec;
            // When the crossing lies in the first segment of maxCurve, there are no earlier
            // maxCurve points to keep, so only slice(0, 0) is taken from it.
            if (nSegment > 1)
            {
                nrPointsFWVec = new List<Vector>();
                nrPointsFWVec.Add(maxCurve.Item1.slice(0, nSegment - 1));
                nrPointsFWVec.Add(new Vector(new double[] { crossPoint[0] }));
                // The slice starts at nCross + 1, so the point before the crossing is dropped and
                // the crossing point replaces it.
                nrPointsFWVec.Add(x.slice(nCross + 1, -1));

                xCurveFWSection = Vector.StackVectors(nrPointsFWVec);

                nrPointsFWVec = new List<Vector>();
                nrPointsFWVec.Add(maxCurve.Item2.slice(0, nSegment - 1));
                nrPointsFWVec.Add(new Vector(new double[] { crossPoint[1] }));
                nrPointsFWVec.Add(y.slice(nCross + 1, -1));
                yCurveFWSection = Vector.StackVectors(nrPointsFWVec);
            }
            else
            {
                nrPointsFWVec = new List<Vector>();
                nrPointsFWVec.Add(maxCurve.Item1.slice(0, 0));
                nrPointsFWVec.Add(new Vector(new double[] { crossPoint[0] }));
                nrPointsFWVec.Add(x.slice(nCross + 1, -1));
                xCurveFWSection = Vector.StackVectors(nrPointsFWVec);
                nrPointsFWVec = new List<Vector>();
                nrPointsFWVec.Add(maxCurve.Item2.slice(0, 0));
                nrPointsFWVec.Add(new Vector(new double[] { crossPoint[1] }));
                nrPointsFWVec.Add(y.slice(nCross + 1, -1));
                yCurveFWSection = Vector.StackVectors(nrPointsFWVec);
            }

            return new Tuple<Vector, Vector>(xCurveFWSection, yCurveFWSection);
        }

        /// <summary>
        /// CalculateFieldWeakeningMotorCurve calculates the torqueforce/speed curve for the sm object
        /// with additional embedded value for field weakening.
        /// 
        /// In the curve calculation it also check whether a mechanical max speed is defined. 
        /// And if it cross the fieldWeakeningCurve before it reach in th xMax border line it breaks here with the first cross
        /// point.
        /// 
        /// The nrPoints is used for the curve calculation (the resolution of the curve). If it is not defined or 
        /// zero the function set a default value of 200.
        /// </summary>
        /// <param name="smobj"></param>
        /// <returns></returns>
        public static Tuple<Vector, Vector> CalculateFieldWeakeningMotorCurve(SynchronAcMotorModel smobj,
                                                                               MDDouble Umain,
                                                                               MDDouble MaxDclinkVoltage,
                                                                               MDDouble IdLim,
                                                                               MDDouble Ieffect,
                                                                               MDDouble ISum,                                                                               
                                                                               int nrPoints = 200,
                                                                               bool includeMechMaxSpeed = false)
        {

            MDDouble[] mfArr = new MDDouble[nrPoints + 1];
            MDDouble[] vArr = new MDDouble[nrPoints + 1];

            Tuple<Vector, Vector> boundaryCurve = null;
            var success = SychronMotorCalHelper.CalculateFieldWeakeningTorqueSpeedCurve_SteppingVelo(smobj,
                                                                                                      Umain,
                                                                                                      MaxDclinkVoltage,
                                                                                                      IdLim,
                                                                                                      Ieffect,
                                                                                                      ISum,
                                                                                                      ref mfArr,
                                                                                                      ref vArr,
                                                                                                      nrPoints);
            if (success)
            {
                // The resampled curve runs from low to high speed. Reversing it puts the highest
                // speed first, which is the order the other boundary curves use.
                var xTmp = MDDouble.GetValueArr(ref vArr, true).Reverse().ToArray();
                var yTmp = MDDouble.GetValueArr(ref mfArr, false).Reverse().ToArray();

                // When the curve ends above zero speed, 100 extra points are appended that fall
                // linearly to 0 at the last y value. Example: a last speed of 50 gives steps of
                // 0.5 from 49.5 down to 0.
                if (xTmp != null && xTmp.Length > 0 && xTmp[xTmp.Length - 1] > 0)
                {
                    // backup the last 100 point values of the velocity curve
                    var numBackupPoints = 100;

                    var xBack = new double[xTmp.Length + numBackupPoints];
                    var yBack = new double[yTmp.Length + numBackupPoints];

                    var pointDiff = (double)(xTmp[xTmp.Length - 1] / numBackupPoints);
                    var curLast = yTmp[yTmp.Length - 1];

                    int startIdx = xTmp.Length + numBackupPoints - 1;
                    var n = xTmp.Length;
                    for (int idx = n; idx <= startIdx; idx++)
                    {
                        xBack[idx] = (startIdx - idx) * pointDiff;
                        yBack[idx] = curLast;
                    }

                    Array.Copy(xTmp, 0, xBack, 0, xTmp.Length);
                    Array.Copy(yTmp, 0, yBack, 0, yTmp.Length);

                    // The extended arrays are used unless both ends are already zero.
                    if (xBack[0] != 0.0 || xBack[xBack.Length - 1] != 0.0)
                    {
                        xTmp = xBack;
                        yTmp = yBack;
                    }
                }

                boundaryCurve = new Tuple<Vector, Vector>(new Vector(xTmp), new Vector(yTmp));
            }


          return boundaryCurve;
        }

        /// <summary>
        /// CalculateFieldWeakeningMotorBoundaryCurves calculates the nominal curve depending on the given sm model
        /// and the given supply voltage
        /// </summary>
        /// <param name="smobj"></param>
        /// <param name="Umain"></param>
        /// <param name="nrPointsMax"></param>
        /// <param name="nrPointsNom"></param>
        /// <param name="includeMechMaxSpeed"></param>
        /// <returns></returns>
        public static BoundaryCurves CalculateFieldWeakeningMotorBoundaryCurves(SynchronAcMotorModel smobj,
                                                                                MDDouble Umain,
                                                                                MDDouble MaxDclinkVoltage,
                                                                                MDDouble IRms,
                                                                                MDDouble IdLim,
                                                                                MDDouble Ieffect,
                                                                                MDDouble ISum,
                                                                                int nrPointsMax = 200,
                                                                                int nrPointsNom = 200,
                                                                                bool includeMechMaxSpeed = false)
        {
            var maxCurve = SychronMotorCalHelper.CalculateFieldWeakeningMotorCurve(smobj, Umain, MaxDclinkVoltage, IdLim, Ieffect, ISum, nrPointsMax, false);

            // The nominal curve is derived separately from IRms and IdLim. It is not clipped by
            // maxCurve at this point.
            var nomCurve = SychronMotorCalHelper.CalculateFieldWeakeningTermalMotorCurve(smobj, Umain, MaxDclinkVoltage, IRms, IdLim, nrPointsNom);

            var bc = new BoundaryCurves(nomCurve, maxCurve, false, true, false);

            return bc;
        }


        /// <summary> CalculateMotorBoundaryCurves calculates the motor boundary curves according to
        /// the given SyncronAcMotorModel. The first calculation step is to calculate the max motor curve
        /// defined by the values of the SyncronACMotorModel.
        /// In the second step the nominal curve is caluclated with the first calculated curve as "maximumCurve".
        /// Nominal curve is always smaller than the maximum curve.
        /// </summary>
        /// <param name="nrPointsMax"></param>
        /// <param name="nrPointsNom"></param>
        /// <returns></returns>
        public static BoundaryCurves CalculateMotorBoundaryCurves(SynchronAcMotorModel smobj,
                                                                  MDDouble Umain,
                                                                   int nrPointsMax,
                                                                   int nrPointsNom,
                                                                   bool includeMechMaxSpeed = false,
                                                                   bool considerCalculatedRms = false)
        {
            var maxCurve = SychronMotorCalHelper.CalculateTorqueForceSpeedCurve_SteppingCurrent(smobj, Umain, nrPointsMax, includeMechMaxSpeed);

            // The thermal curve is clipped by the maximum curve. When no thermal curve can be
            // made, the maximum curve stands in as the nominal curve.
            var nomCurve = SychronMotorCalHelper.CalculateThermalTorqueSpeedCurve_SteppingVelo(smobj, nrPointsNom, maxCurve, true, Umain, considerCalculatedRms);

            if (nomCurve == null)
            {
                nomCurve = maxCurve;
            }

            var bc = new BoundaryCurves(nomCurve, maxCurve, false, true, false);

            return bc;
        }


        /// <summary>
        /// checks for moment main supply voltage calculates the torque max curve, if noly calculates the max curve 
        /// until the mechanical max speed value is reached. Limits the curve to the value of the mechanical maximal speed
        /// depending on the nrPoints it calculate the interpolated function if required.
        /// With interpolated function the nrPoints have to noticed the number of velocity samples (x-axis).
        /// 
        /// The current applied mechanical curve is not considered / checked.
        /// The maximum speed curve is not stored in the sm object model parameter.
        /// 
        /// decrepted, use CalculateMotorBoundaryCurves instead
        /// 
        /// </summary>
        /// <param name="smObj">the smObj isn't the object which were configured</param>
        /// <param name="nrPoints"></param>
        public static Tuple<Vector, Vector> CalculateTorqueForceSpeedCurve_SteppingCurrent(SynchronAcMotorModel smObj, MDDouble Umain, int nrPoints, bool includeMechMaxSpeed = false)
        {
            // The arrays hold nrPoints - 1 entries, which fits a sweep of nrPoints - 2 intervals.
            // nrPoints must therefore be at least 3.
            MDDouble[] mfArr = new MDDouble[nrPoints - 1];
            MDDouble[] vArr = new MDDouble[nrPoints - 1];

            // for this calculation SMC use only the standard voltage value to calculate the max current value
            SychronMotorCalHelper.CalculateTorqueForceSpeedCurve_SteppingCurrent(smObj, Umain, smObj.PeakCurrent, ref mfArr, ref vArr, nrPoints - 2);

            // the standard function of the CalculateTorqueForceSpeedCurve_SteppingCurrent function bring us the 
            // torque/force speed values, which are the points of the maximum y-curve. But the values of this curve
            // have to be swapped to get the xy Points values, so we do this:
            Vector xArr = (Vector)MDDouble.GetValueArr(ref vArr, true);
            if (includeMechMaxSpeed)
            {
                xArr = restrictVelocityCurveByMaxMechSpeed(xArr, smObj);
            }

            // bring the points in the correct order
            // For moving 0.0 to the end we create a new array with modified index:
            Vector xxArr = new Vector(xArr.Size + 1, 0.0);

            // move 0.0 at the begin to the end
            xxArr.setSlice(0, xArr);
            // A closing zero-speed point is appended, carrying the last torque value, so the curve
            // ends on the speed axis.
            xxArr[xxArr.Size - 1] = 0.0;


            Vector yArr = (Vector)MDDouble.GetValueArr(ref mfArr, false);

            // if 0.0 = maxSpeed, set to last value last value:
            Vector yyArr = new Vector(yArr.Size + 1, 0.0);
            yyArr.setSlice(0, yArr);
            yyArr[yyArr.Size - 1] = yyArr[yyArr.Size - 2];

            if (smObj.IronLoss != null)
            {
                var tup = smObj.IronLoss.ApplyIronLoss(smObj, xxArr, yyArr);
                xxArr = tup.Item1;
                yyArr = tup.Item2;
            }

            return new Tuple<Vector, Vector>(xxArr, yyArr);
        }


        /// <summary>
        /// CalculateThermalTorqueSpeedCurve_SteppingVelo calculates the thermal torque velocity curve if and only
        /// if a ContinousStallTorqueForce is defined. Null is returned if no curve could be 
        /// calculated.
        /// </summary>
        /// <param name="nrPoints"></param>
        /// <param name="maxCurve">
        /// In the calculation it checks whether a intersection between 
        /// the calculated thermal torque speed values and the desired point values exists. If an
        /// intersection exists the function changes the curves to the crosspoint values.
        /// </param>
        /// <param name="umain">
        /// The optional parameter umain is used if umain is not set and no predefined curve is set else 
        /// the Umain value is used to calculate newth
        /// </param>
        /// <returns>
        /// The function returns a null reference if the ContinousStallTorqueForce is not valid.
        /// The returned iqTherm vectors are the y-values for the torqueforce values
        /// the returned velocity vectors are the velocity in the unit of rad/s or m/s.
        /// </returns>
        public static Tuple<Vector, Vector> CalculateThermalTorqueSpeedCurve_SteppingVelo(SynchronAcMotorModel smObj,
                                                                                           int nrPoints,
                                                                                           Tuple<Vector, Vector> maxCurve = null,
                                                                                           bool applyIronLoss = true,
                                                                                           MDDouble umain = null,
                                                                                           bool considerCalculatedRms = false)
        {

            try
            {
                if (smObj.ContinousStallTorqueForce != null)
                {

                    // calc x and y points:
                    Vector pX = new Vector(smObj.RmsOperationPoints.Count + 1, 0.0);
                    Vector pY = new Vector(smObj.RmsOperationPoints.Count + 1, 0.0);
                    pX[0] = 0.0;
                    pY[0] = smObj.ContinousStallTorqueForce.ValueInSI;

                    var cnt = 1;

                    // const2 is the SI value of 1 rad/s, so dividing by it gives rad/s for rotary
                    // motors; linear motors use 1.
                    var const2 = smObj.IsRotary ? new MDDouble(1.0, new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.radiansPerSecond)).ValueInSI : 1.0;

                    var overwriteAct = true;
                    double? firstForceValue = null;

                    if (smObj.RmsOperationPoints != null && smObj.RmsOperationPoints.Count > 0)
                    {
                        firstForceValue = smObj.RmsOperationPoints[0]?.RmsTorqueForce?.ValueInSI;

                        foreach (RmsOperationPoint rPoint in smObj.RmsOperationPoints)
                        {
                            pX[cnt] = rPoint.RmsSpeed.ValueInSI / const2;
                            pY[cnt] = rPoint.RmsTorqueForce.ValueInSI;
                            // overwriteAct stays true only when every operation point has the
                            // stall value. The curve is then treated as a constant line.
                            overwriteAct = overwriteAct && pY[0] == pY[cnt];
                            cnt++;
                        }
                    }
                    else if (considerCalculatedRms
                        && umain != null)
                    {
                        // if no predefined trottle points are available the calculate it:
                        // --> because the RmsCurrent is used, this is more about the max speed value than the rms curve value, but it is more an more about that
                        // nearby to the driving component it set the onl to this one.
                        if (smObj.RmsOperationPoints?.Count == 0 
                            && smObj.RmsCurrent != null 
                            && smObj.ContinousStallCurrent != null
                            && smObj.ContinousStallCurrent.ValueInSI != smObj.RmsCurrent.ValueInSI
                            && smObj.TorqueForceConstant != null)
                        {
                            // calculate torqueforce value with the Rms current and torque force constant -->
                            double RmsTorqueForceV = smObj.RmsCurrent.ValueInSI * smObj.TorqueForceConstant.ValueInSI;

                            // Without operation points, a second support point is built at the Id
                            // = 0 speed for the RMS current, taking torque as RMS current times
                            // the torque constant.
                            var maxSpeedatRmsTorque = SychronMotorCalHelper.GetSpeedFromIqId(smObj, umain, smObj.RmsCurrent, new MDDouble(0, new CurrentUnit()));

                            if(maxSpeedatRmsTorque != null)
                            {
                                pX = new Vector(2, 0.0);
                                pY = new Vector(2, 0.0);
                                pX[0] = 0.0;
                                pY[0] = smObj.ContinousStallTorqueForce.ValueInSI;
                                pX[cnt] = maxSpeedatRmsTorque.ValueInSI / const2;
                                firstForceValue = pY[cnt] = RmsTorqueForceV; //  -> it sets this very value behind the execution, this do not influence RmsPointValues --> is a curve representation not an object value

                                // check for a Straight line:
                                overwriteAct = pY[0] == pX[cnt];
                            }
                        }                        
                    }
                                        

                    /// To force a polynom order of 1 use nOrder 1 for the approximation function call:
                    /// 
                    /// Define the polynom order depending of the velocity values. If 
                    /// the pX points are 0.0 for zero speed and Max Mech Speed, then a
                    /// polynome of order 2 is required, else only a polynome with the 
                    /// order 1 will approximate the given points
                    var nOrder = (pX.Size > 2) ? 2 : -1;
                    var polyg = (overwriteAct && firstForceValue != null) ? 
                                  new Polynome(new Vector(1, (double)firstForceValue)) : 
                                  Polynome.approximate(pX, pY, nOrder);

                    // check the max Mech value, because we accept only values within:                
                    
                    var pEq = polyg.calcRoots();
                    var vMax = 0.0;
                    Vector pvX = null;

                    if (pEq != null)
                    {
                        pEq.sort();

                        // The roots are sorted ascending. The smallest root is used if it is
                        // positive or the only root; otherwise the next one is used.
                        if(pEq[0] > 0.0
                            || pEq.Length == 1)
                        {
                            vMax = pEq[0];
                        }
                        else
                        {
                            vMax = pEq[1];
                        }

                        // vMax is capped at the mechanical maximum speed, and any vMax that is not
                        // positive is replaced by that maximum. A null MaxMechanicalSpeed throws
                        // here, and the outer catch turns the throw into a null result.
                        vMax = vMax > 0
                                ? ((vMax < (smObj.MaxMechanicalSpeed.ValueInSI / const2)) ? vMax : (smObj.MaxMechanicalSpeed.ValueInSI / const2))
                                : (smObj.MaxMechanicalSpeed.ValueInSI / const2);

                        // The speed grid runs from vMax down to 0, the same descending order as
                        // the other boundary curves.
                        pvX = Vector.linspace(vMax, 0.0, (uint)nrPoints);
                    }
                    else
                    {                        
                        vMax = maxCurve == null ?
                                (smObj.MaxMechanicalSpeed.ValueInSI / const2) :
                                maxCurve.Item1.Max();
                        // the last point has to match the maxMech speed:
                        pvX = Vector.linspace(vMax, 0.0, 2);
                    }

                    Vector pvY = polyg.eval(pvX);


                    // calculate the iron loss with the estimated function 
                    if (smObj.IronLoss != null & applyIronLoss)
                    {
                        var tup = smObj.IronLoss.ApplyIronLoss(smObj, pvX, pvY);
                        pvX = tup.Item1;
                        pvY = tup.Item2;
                    }

                    if (maxCurve == null)
                    {
                        return new Tuple<Vector, Vector>(pvX, pvY);
                    }
                    else
                    { 
                        return restrictCurveByMaxCurve(pvX, pvY, maxCurve);
                    }
                }
            }
            catch
            { }

            return null;
        }


        /// <summary>
        /// CalculateDriveBoundaryCurves calculates the value of the drive curve boundary lines and the 
        /// defined nominal and maximum torqueforce current over the given DC-Link voltage.
        /// The calculation only take place if and only if the motor and the calculated drive component
        /// do exist.
        /// 
        /// The defined values are only calculated with the change value of nomCur is larger than zero.
        /// 
        /// The value nomCur and maxCur is calculated in amplitude values!
        /// </summary>
        /// <param name="smobj">motor object</param>
        /// <param name="nomCur">zero or negative values will be ignored and are set to the default Continous current of the motor</param>
        /// <param name="maxCur">zero or negative values will be ignored and are set to the default PeakCurrent of the motor</param>
        /// <param name="Umain">mains voltags in Rms</param>
        /// <param name="DClinkVoltage">desired DC-Link voltage in Vdc</param>
        /// <returns></returns>
        public static BoundaryCurves CalculateDriveBoundaryCurves(SynchronAcMotorModel smobj,                                                                    
                                                                   MDDouble Umain,
                                                                   int nrPointsMax,
                                                                   int nrPointsNom,
                                                                   bool includeMechMaxSpeed = false)
        {
            var maxCurve = SychronMotorCalHelper.CalculateCurrentSpeedCurve_SteppingCurrent(smobj, Umain, nrPointsMax, includeMechMaxSpeed);

            var nomCurve = SychronMotorCalHelper.CalculateThermalCurrentSpeedCurve_SteppingVelo(smobj, nrPointsNom, maxCurve);

            if (nomCurve == null)
            {
                nomCurve = maxCurve;
            }

            var bc = new BoundaryCurves(nomCurve, maxCurve, false, true, false);

            return bc;
        }


        /// <summary>
        /// CalculateDriveBoundaryCurves calculates the value of the drive curve boundary lines and the 
        /// defined nominal and maximum torqueforce current over the given DC-Link voltage.
        /// The calculation only take place if and only if the motor and the calculated drive component
        /// do exist.
        /// 
        /// The defined values are only calculated with the change value of nomCur is larger than zero.
        /// 
        /// The value nomCur and maxCur is calculated in amplitude values!
        /// </summary>
        /// <param name="smobj">motor object</param>
        /// <param name="nomCur">zero or negative values will be ignored and are set to the default Continous current of the motor</param>
        /// <param name="maxCur">zero or negative values will be ignored and are set to the default PeakCurrent of the motor</param>
        /// <param name="Umain">mains voltags in Rms</param>
        /// <param name="DClinkVoltage">desired DC-Link voltage in Vdc</param>
        /// <returns></returns>
        public static DriveBoundaryCurves CalculateDriveBoundaryCurves(SynchronAcMotorModel smobj,
                                                                        double nomCur,
                                                                        double maxCur,
                                                                        MDDouble Umain,
                                                                        int nrPointsMax,
                                                                        int nrPointsNom,
                                                                        bool includeMechMaxSpeed = false)
        {
            var bc = SychronMotorCalHelper.CalculateDriveBoundaryCurves(smobj, Umain, nrPointsMax, nrPointsNom, includeMechMaxSpeed);
            var dbc = new DriveBoundaryCurves(bc.NominalCurve, bc.MaximalCurve, nomCur, maxCur, false, true);

            return dbc;
        }




        /// <summary> CalculateCurrentSpeedCurve_SteppingCurrent calculates the point values of the current/speed curve
        /// of the given sm motor. The return value is the number of calculated points.
        /// This function uses the same calculation parameter which are used by the nominal and maximum boundary lines.
        /// It doesn't use any SMC parameter to calculate the curve without any considering time or thermal constraints.
        /// With the option "embed mechanical motor speed", the velocity borderline of the motor speed will be embedded.
        /// 
        /// To force a 0.0 point at the end of the speed curve is a 0.0 speed calculation set a fixed 0.0 value at the end.
        /// In other cases the max speed value is repeatedly written in the next velocity value
        /// 
        /// So have the Iq and velocity calculated conform with the boundary calculation, the y and vArr have an additional coordinate in the end of the curve
        /// piontes representing the 0 coordinate.
        /// 
        /// </summary>
        /// <param name="mfArr"></param>
        /// <param name="vArr"></param>
        /// <param name="nInterval"></param>
        /// <returns></returns>        
        public static Tuple<Vector, Vector> CalculateCurrentSpeedCurve_SteppingCurrent(SynchronAcMotorModel smObj, 
                                                                                        MDDouble Umain,
                                                                                        int nrPoints,
                                                                                        bool includeMechMaxSpeed = false)
        {
            Vector pX = new Vector(nrPoints, 0.0);
            Vector pY = new Vector(nrPoints, 0.0);
            MDDouble Id = new MDDouble(0, new CurrentUnit());
            

            var const2 =  smObj.IsRotary ? new MDDouble(1.0, new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.radiansPerSecond)).ValueInSI : 1.0;

            // The last slot is left free for the closing zero-speed point. Steps with no speed
            // solution keep speed 0.
            for (int n = 0; n < nrPoints - 1; n++)
            {
                pY[n] = n * smObj.PeakCurrent.ValueInSI / (nrPoints - 2);

                MDDouble speed = SychronMotorCalHelper.GetSpeedFromIqId(smObj, Umain, new MDDouble(pY[n], new CurrentUnit()), Id);
                if (speed != null)
                {
                    pX[n] = speed.ValueInSI / const2;
                }
            }

            pY[nrPoints - 1] = pY[nrPoints - 2];
            pX[nrPoints - 1] = 0.0;

            if(includeMechMaxSpeed)
            {
                pX = restrictVelocityCurveByMaxMechSpeed(pX, smObj);
            }

            // restrict the curve by vertical line in the velocity = 0.0
            var crossPoint = Vector.calcIntersection(pX, pY, new Vector(new double[2]), new Vector(new double[] { 0.0, pY[pY.max()] * 10 }), out int nCross, out int nSegment);
            if (crossPoint != null)
            {
                var xList = new List<Vector>();
                xList.Add(pX.slice(0, nCross));
                xList.Add(new Vector(new double[] { crossPoint[0] }));                
                pX = Vector.StackVectors(xList);

                xList = new List<Vector>();
                xList.Add(pY.slice(0, nCross));
                xList.Add(new Vector(new double[] { crossPoint[1] }));
                pY = Vector.StackVectors(xList);
            }


            return new Tuple<Vector, Vector>(pX, pY);
        }




        /// <summary>
        /// CalculateThermalCurrentSpeedCurve_SteppingVelo identifies the thermal 
        /// max torqueForce/speed curve diagram for the given SynchronAcMotorModel (smObj).
        /// Therefore it compares the CalculateThermalTorqueSpeedCurve_SteppingVelo() and calculates the maximum velocity with the given mains voltage
        /// to calculate the thermal max. torqueforce/speed curve.
        /// 
        /// %entnommen aus dem Buch: Kapitel 3.1.8 3.1.9
        ///  Das zugehörige dynamisch-thermische Kennlinienfeld ergibt
        ///  sich aus dem Schnittpunkt(en) des M1n-Niveaus (Iq1n) mit den vektoriell
        ///  bestimmten Schnittpunkten der Iq1-Kennlinie(n) mit der Geraden
        ///  nach Gleichung (3.82) und liegt dann in einem eingeschränkten Drehzahlbereich 
        ///  (vgl. Abschnitt 3.1.2). ---> in unserem Fall in einem schmäleren Bereich der velocity/speed Achse
        /// Beispielkennlinie ist die Kennlinie 3 in Bild 3.18.
        /// 
        /// The result is returned by the return vector in the function.
        /// </summary>        
        /// <returns>
        /// the template is returning a Tuple object which contains two vectors. Each of the vectors 
        /// physical represent a y-x velocity curve point. Each of the different vectors represent a different 
        /// dimension. So <FirstVector, SecondVector> = <Velocity, Torque/Current> and Velocity = e.g. [m/s] or [rad/s]
        /// and Torque/ Current = e.g. [A] or [Nm]
        /// </returns>
        public static Tuple<Vector, Vector> CalculateThermalCurrentSpeedCurve_SteppingVelo(SynchronAcMotorModel smObj,
                                                                                            int nrPoints,
                                                                                            Tuple<Vector, Vector> maxCurve = null)
        {
            
            // to calculate this we need the values of the torqueforce constant which we get from the current/velocity values
            // calculate the curve with the input oft he torque force curve
            var torqCalc = SychronMotorCalHelper.CalculateThermalTorqueSpeedCurve_SteppingVelo(smObj, nrPoints, null, false);

            if (torqCalc != null)
            {
                Vector pTorqueCurve = torqCalc.Item2;
                Vector xTmp = torqCalc.Item1;
                for (int i = 0; i < pTorqueCurve.Length; i++)
                {
                    // The thermal torque is converted to current with the second argument set to
                    // 1. GetTermalMaxCurrentSpeed uses 2 for this argument.
                    pTorqueCurve[i] = smObj.GetIqFromForceTorque(new MDDouble(pTorqueCurve[i], new TorqueUnit()), 1).ValueInSI;
                }

                
                // reduce the curve if a max intersection point is defined:
                return restrictCurveByMaxCurve(xTmp, pTorqueCurve, maxCurve);
            }

            return null;
        }
    }
}
