using System;
using System.Collections.Generic;
using System.Linq;

using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Models;
using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcMotionDesignerUI.Helper
{
    /// <summary>
    /// Hilfs-Klasse, welch aus Daten der Gerätekonfiguration charakteristische Kennlinien berechnet.
    /// </summary>
    public static class CharacteristicCurveCalc
    {
        /// <summary>
        /// berechnet die Drehmoment-Kennlinie der maximalen Drehzahl abhängig vom Drehmoment
        /// </summary>
        /// <param name="smObj"></param>
        /// <param name="Umain"></param>
        /// <param name="fourQuadrant"></param>
        /// <param name="nrInOneQuadrant"></param>
        /// <returns></returns>
        public static Tuple<Vector, Vector> motorMaximalCharacteristicCurve(SynchronAcMotorModel smObj, MDDouble Umain, bool fourQuadrant = false, int nrInOneQuadrant = 200)
        {
            Tuple<Vector, Vector> outCurve = SychronMotorCalHelper.CalculateTorqueForceSpeedCurve_SteppingCurrent(smObj, Umain, nrInOneQuadrant, true);
            
            // Mirrors the curve into all four quadrants through Make4QuadrantCurve.
            if (fourQuadrant)
            {
                outCurve = TcDriveBase.Helper.BoundaryCurves.Make4QuadrantCurve(outCurve, true);
            }

            return outCurve;
        }

        /// <summary>
        /// ermittlet die Grenzkurven der Feldschwaächung aus den übergebenen Motormodel-Objekt, 
        /// der Zwischenkreisspannung und der Einstellung in <paramref name="FWSettings"/>
        /// </summary>
        /// <param name="smObj"></param>
        /// <param name="MaxDclinkVoltage"></param>
        /// <param name="FWSettings"></param>
        /// <param name="fourQuadrant"></param>
        /// <param name="nrInOneQuadrant"></param>
        /// <returns></returns>
        public static TcDriveBase.Helper.BoundaryCurves fieldWeakeningMotorBoundaryCurves(SynchronAcMotorModel smObj, MDDouble MaxDclinkVoltage, FieldWeakeningSetting FWSettings, bool fourQuadrant = false,
                                                                          int nrInOneQuadrant = 200)
        {
            return SychronMotorCalHelper.CalculateFieldWeakeningMotorBoundaryCurves(smObj, FWSettings.Umain,
                                                                                    MaxDclinkVoltage, FWSettings.IRms, FWSettings.IdLim, FWSettings.ILim,
                                                                                    FWSettings.ILim, nrInOneQuadrant,
                                                                                    nrInOneQuadrant, true);
        }

        /// <summary>
        /// ermittlet die Grenzkurven aus den übergebenen Motormodel-Objekt, <paramref name="Umain"/> 
        /// </summary>
        /// <param name="smObj"></param>
        /// <param name="Umain"></param>
        /// <param name="fourQuadrant"></param>
        /// <param name="nrInOneQuadrant"></param>
        /// <returns></returns>
        public static TcDriveBase.Helper.BoundaryCurves motorBoundaryCurves(SynchronAcMotorModel smObj, MDDouble Umain, bool fourQuadrant = false, int nrInOneQuadrant = 200)
        {
            return SychronMotorCalHelper.CalculateMotorBoundaryCurves(smObj, Umain, nrInOneQuadrant, nrInOneQuadrant, true, true);

        }

        public static SafetyFactorCalculator motorSafetyFactorCalculator(SynchronAcMotorModel smObj, MDDouble Umain)
        {
            // The fixed point counts 50 and 100 are used here instead of the caller's resolution.
            BoundaryCurves curves = SychronMotorCalHelper.CalculateMotorBoundaryCurves(smObj, Umain, 50, 100, true, true);
            Tuple<Vector, Vector> Curve_nom = curves.NominalCurve;
            Tuple<Vector, Vector> Curve_max = curves.MaximalCurve;
            // The speed values are scaled by the SI value of 1 rad/s before being passed to the
            // calculator.
            MDDouble speedConverter = new MDDouble(1, new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.radiansPerSecond));
            return new SafetyFactorCalculator(new Tuple<Vector, Vector>(Curve_nom.Item1 * speedConverter.ValueInSI, Curve_nom.Item2),
                                              new Tuple<Vector, Vector>(Curve_max.Item1 * speedConverter.ValueInSI, Curve_max.Item2));
        }

        /// <summary>
        /// Kennlinie des Maximalen Ausgangsdrehmoment des Getriebes mit Drehmoment des Getriebes und maximalen Eingangsdrehzahl
        /// </summary>
        /// <param name="gb"></param>
        /// <param name="fourQuadrant"></param>
        /// <returns></returns>
        public static Tuple<Vector, Vector> gearboxMaximalCharacteristicCurve(Gearbox gb, bool fourQuadrant)
        {
            // Output torque divided by gear ratio gives the torque on the input side, so it can be
            // drawn against input speed. A ratio of 0 gives an infinite or NaN torque.
            double Tout = gb.MaxOutTorque.ValueInSI / gb.GearRatio.ValueInSI;
            // Speed is taken in its display unit, not in SI, unlike the torque.
            double speed = gb.MaxInputSpeed.ValueInUnit;
            if (fourQuadrant)
            {
                // Closed rectangle over four quadrants in nine points, starting and ending at (0,
                // Tout). The corners are visited as positive speed, zero torque, negative torque,
                // negative speed, and back.
                return new Tuple<Vector, Vector>(new Vector(new Double[] { 0, speed, speed, speed, 0, -speed, -speed, -speed, 0 }),
                                                        new Vector(new Double[] { Tout, Tout, 0, -Tout, -Tout, -Tout, 0, Tout, Tout }));
            }
            // One quadrant: flat at Tout up to the speed limit, then down to zero torque.
            return new Tuple<Vector, Vector>(new Vector(new Double[] { 0, speed, speed }),
                                             new Vector(new Double[] { Tout, Tout, 0 }));
        }

        /// <summary>
        /// Kennlinie des Nominalen Ausgangsdrehmoment des Getriebes mit Drehmoment des Getriebes und maximalen Eingangsdrehzahl
        /// </summary>
        /// <param name="gb"></param>
        /// <param name="fourQuadrant"></param>
        /// <returns></returns>
        public static Tuple<Vector, Vector> gearboxNominalCharacteristicCurve(Gearbox gb, bool fourQuadrant)
        {
            // Same input-side referral as the maximal curve, built from the nominal torque and
            // nominal input speed.
            double Tout = gb.NomOutTorque.ValueInSI / gb.GearRatio.ValueInSI;
            double speed = gb.NomInputSpeed.ValueInUnit;
            if (fourQuadrant)
            {
                return new Tuple<Vector, Vector>(new Vector(new Double[] { 0, speed, speed, speed, 0, -speed, -speed, -speed, 0 }),
                                                        new Vector(new Double[] { Tout, Tout, 0, -Tout, -Tout, -Tout, 0, Tout, Tout }));
            }
            return new Tuple<Vector, Vector>(new Vector(new Double[] { 0, speed, speed }),
                                             new Vector(new Double[] { Tout, Tout, 0 }));
            
        }

        public static SafetyFactorCalculator gearboxSafetyFactorCalculator(Gearbox gb)
        {
            // Both curves are built with four quadrants, so the calculator covers negative speeds
            // and torques as well.
            Tuple<Vector, Vector> Curve_nom = gearboxNominalCharacteristicCurve(gb, true);
            Tuple<Vector, Vector> Curve_max = gearboxMaximalCharacteristicCurve(gb, true);
            MDDouble speedConverter = new MDDouble(1, new AngularSpeedUnit(AngularSpeedUnit.AngularSpeedUnitEnum.radiansPerSecond));
            return new SafetyFactorCalculator(new Tuple<Vector, Vector>(Curve_nom.Item1 * speedConverter.ValueInSI, Curve_nom.Item2),
                                              new Tuple<Vector, Vector>(Curve_max.Item1 * speedConverter.ValueInSI, Curve_max.Item2));
        }

        /// <summary>
        /// Berechnet Geschwindigkeits-Kraft-Kenn-Linie aus der maximalen Antriebsausgangsstrom des Kanales nach ISO, bei der thermischen Verlusten im Motor
        ///  </summary>
        /// <param name="smObj"></param>
        /// <param name="ConfigedChannelCurrent"></param>
        /// <param name="motorBound"></param>
        /// <param name="MaxDclinkVoltage"></param>
        /// <param name="FWSettings"></param>
        /// <param name="fourQuadrant"></param>
        /// <returns></returns>
        public static Tuple<Vector, Vector> driveConfigChannelRmsCurrentCurve(SynchronAcMotorModel smObj, MDDouble ConfigedChannelCurrent,
                                                                              BoundaryCurves motorBound, MDDouble MaxDclinkVoltage,
                                                                              FieldWeakeningSetting FWSettings = null, bool fourQuadrant = false)
        {
            Tuple<Vector, Vector> outCurve_FW = null;
            // Any failure during the calculation is caught and reported as null, so callers must
            // handle a missing curve.
            try
            {
                
                // Without field weakening, or in any mode other than Basic (power output), the plain
                // constant torque line from the configured current is used.
                if ((FWSettings == null) || (!FWSettings.IsSupported))
                {
                    outCurve_FW = driveConfiguedRmsTorque(smObj, ConfigedChannelCurrent, motorBound, fourQuadrant);
                }
                else
                {
                    if (FWSettings.SelectedMode == FieldWeakeningSetting.Mode.Basic)
                    {
                        // In Basic (power output) mode the configured channel current is passed as both
                        // current limits, with a fixed 200 points.
                        outCurve_FW = SychronMotorCalHelper.CalculateFieldWeakeningMotorCurve(smObj, FWSettings.Umain,
                                                                          MaxDclinkVoltage, FWSettings.IdLim,
                                                                          ConfigedChannelCurrent, ConfigedChannelCurrent, 200, false);
                    }
                    else
                    {
                        outCurve_FW = driveConfiguedRmsTorque(smObj, ConfigedChannelCurrent, motorBound, fourQuadrant);
                    }
                }
            }
            catch (Exception e)
            {
                outCurve_FW = null;
            }

            return outCurve_FW;
        }

        /// <summary>
        /// Berechnet Geschwindigkeits-Kraft-Kenn-Linie aus der maximalen Antriebsausgangsstrom des Kanales nach ISO, bei der thermischen Verlusten im Motor
        ///  </summary>
        /// <param name="smObj"></param>
        /// <param name="ConfigedChannelCurrent"></param>
        /// <param name="motorBound"></param>
        /// <param name="MaxDclinkVoltage"></param>
        /// <param name="FWSettings"></param>
        /// <param name="fourQuadrant"></param>
        /// <returns></returns>
        public static Tuple<Vector, Vector> driveConfigChannelPeakCurrentCurve(SynchronAcMotorModel smObj, MDDouble ConfigedChannelCurrent,
                                                                               BoundaryCurves motorBound, MDDouble MaxDclinkVoltage,
                                                                               FieldWeakeningSetting FWSettings = null, bool fourQuadrant = false)
        {
            Tuple<Vector, Vector> outCurve_FW = null;
            // Same selection as for the RMS curve, but the non-field-weakening case uses the peak
            // torque line. Failures also give null.
            try
            {
                if ((FWSettings == null) || (!FWSettings.IsSupported))
                {
                    outCurve_FW = driveConfiguedPeakTorque(smObj, ConfigedChannelCurrent, motorBound, fourQuadrant);
                }
                else
                {
                    if (FWSettings.SelectedMode == FieldWeakeningSetting.Mode.Basic)
                    {
                        outCurve_FW = SychronMotorCalHelper.CalculateFieldWeakeningMotorCurve(smObj, FWSettings.Umain,
                                                                          MaxDclinkVoltage, FWSettings.IdLim,
                                                                          ConfigedChannelCurrent, ConfigedChannelCurrent, 200, false);
                    }
                    else
                    {
                        outCurve_FW = driveConfiguedPeakTorque(smObj, ConfigedChannelCurrent, motorBound, fourQuadrant);
                    }
                }
            }
            catch (Exception e)
            {
                outCurve_FW = null;
            }

            return outCurve_FW;
        }


        public static Tuple<Vector, Vector> driveMaximalCharacteristicCurve(SynchronAcMotorModel smObj, MDDouble Umain, bool fourQuadrant = false, int nrInOneQuadrant = 200)
        {
            Tuple<Vector, Vector> outCurve = SychronMotorCalHelper.CalculateCurrentSpeedCurve_SteppingCurrent(smObj, Umain, nrInOneQuadrant, true);

            // Mirrors the current-over-speed curve into four quadrants in the same way as the
            // torque curve.
            if (fourQuadrant)
            {
                outCurve = TcDriveBase.Helper.BoundaryCurves.Make4QuadrantCurve(outCurve, true);
            }

            return outCurve;
        }
        /// <summary>
        /// Grenzkennlinien aus den Antriebsobjekt
        /// </summary>
        /// <param name="smObj"></param>
        /// <param name="Umain"></param>
        /// <param name="fourQuadrant"></param>
        /// <param name="nrInOneQuadrant"></param>
        /// <returns></returns>
        public static CalreTra.TcDriveBase.Helper.BoundaryCurves driveBoundaryCurves(SynchronAcMotorModel smObj, MDDouble Umain, bool fourQuadrant = false, int nrInOneQuadrant = 200)
        {
            return SychronMotorCalHelper.CalculateDriveBoundaryCurves(smObj, Umain, nrInOneQuadrant, nrInOneQuadrant, true);
        }

        public static DriveBoundaryCurves driveBoundaryCurves(SynchronAcMotorModel smObj, double nomCur, double maxCur, MDDouble Umain, bool fourQuadrant = false, int nrInOneQuadrant = 200)
        {
            return SychronMotorCalHelper.CalculateDriveBoundaryCurves(smObj,nomCur, maxCur,  Umain, nrInOneQuadrant, nrInOneQuadrant, true);
        }

        /// <summary>
        /// Kennlinie mit errechneten Drehmoment aus den Wirkstrom des Achse und aus den Motor
        /// </summary>
        /// <param name="smObj"></param>
        /// <param name="drv"></param>
        /// <param name="umain"></param>
        /// <param name="fourQuadrant"></param>
        /// <returns></returns>
        public static Tuple<Vector, Vector> driveEffectiveCurrent(SynchronAcMotorModel smObj, DriveModule drv, MDDouble umain, bool fourQuadrant = false)
        {
            // aktueller Geräte-Strom wird für die Berechnung übergeben
            MDDouble axisCurrent = drv.GetAxisContCurrent();
            return calcCurrentPoints(smObj, drv, umain, fourQuadrant, axisCurrent);
        }

        public static Tuple<Vector, Vector> driveEffectiveTorque(SynchronAcMotorModel mot, DriveModule drv, BoundaryCurves motorBound, bool fourQuadrant = false)
        {
            Tuple<Vector, Vector> outCurve = null;

            // Returns null when the torque line does not meet the maximal motor curve, even though
            // a line was built.
            if (calcCurrentTorqueLine(mot.GetTorqueForceFromIq(drv.GetAxisContCurrent()).ValueInSI, motorBound, fourQuadrant, out outCurve))
            {
                return outCurve;
            }

            return null;
        }

        public static Tuple<Vector, Vector> driveConfiguedRmsTorque(SynchronAcMotorModel mot, MDDouble drvCurrent, BoundaryCurves motorBound, bool fourQuadrant = false)
        {
            Tuple<Vector, Vector> outCurve = null;

            try
            {
                // Only a line that meets the maximal curve is returned, with its points in reverse
                // order. Otherwise null is returned.
                if(calcCurrentTorqueLine(mot.GetTorqueForceFromIq(drvCurrent).ValueInSI, motorBound, fourQuadrant, out outCurve))
                {
                    return reverseLine(fourQuadrant, outCurve);
                }
            }
            catch (Exception e)
            {
                // Rethrows unchanged, so the caller's own catch decides what happens.
                throw;
            }
            return null;
        }

        public static Tuple<Vector, Vector> driveConfiguedPeakTorque(SynchronAcMotorModel mot, MDDouble drvCurrent, BoundaryCurves motorBound, bool fourQuadrant = false)
        {
            Tuple<Vector, Vector> outCurve = null;

            // The same as the RMS variant, except the current passed in is treated as the peak
            // current.
            if (calcCurrentTorqueLine(mot.GetTorqueForceFromIq(drvCurrent).ValueInSI, motorBound, fourQuadrant, out outCurve))
            {
                return reverseLine(fourQuadrant, outCurve);
            }

            return null;
        }

        /// <summary>
        /// Kennlinie mit errechneten Drehmoment aus den Spitzenstrom des Achse und aus den Motor
        /// </summary>
        /// <param name="smObj"></param>
        /// <param name="drv"></param>
        /// <param name="umain"></param>
        /// <param name="fourQuadrant"></param>
        /// <returns></returns>
        public static Tuple<Vector, Vector> drivePeakCurrent(SynchronAcMotorModel smObj, DriveModule drv, MDDouble umain, bool fourQuadrant = false)
        {
            MDDouble axisCurrent = drv.GetAxisPeakCurrent();
            return calcCurrentPoints(smObj, drv, umain, fourQuadrant, axisCurrent);
        }


        public static Tuple<Vector, Vector> drivePeakTorque(SynchronAcMotorModel mot, DriveModule drv, BoundaryCurves motorBound, bool fourQuadrant = false)
        {
            Tuple<Vector, Vector> outCurve = null;

            // Unlike the configured variants, the line is returned in its original point order.
            if (calcCurrentTorqueLine(mot.GetTorqueForceFromIq(drv.GetAxisPeakCurrent()).ValueInSI, motorBound, fourQuadrant, out outCurve))
            {
                return outCurve;
            }

            return null;
        }

        /// <summary>
        /// berechnet aus dem eingang-Drehmoment und der Motor-Grenzkurve die Kennlinie
        /// </summary>
        /// <param name="y"></param>
        /// <param name="motorBound"></param>
        /// <param name="fourQuadrant"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        public static bool calcCurrentTorqueLine(double y, BoundaryCurves motorBound, bool fourQuadrant, out Tuple<Vector, Vector> line)
        {
            // The horizontal test line runs from speed 0 to one unit past the largest speed of the
            // maximal curve. This makes sure it reaches the curve wherever the curve ends.
            Vector vx = new Vector(new double[] { 0, motorBound.MaximalCurve.Item1.Max() + 1 });
            // A constant torque line at the absolute torque, so negative input currents give the
            // same line as positive ones.
            Vector vy = new Vector(2, 0.0) + Math.Abs(y);
            Vector res = Vector.calcIntersection(vx, vy, motorBound.MaximalCurve.Item1, motorBound.MaximalCurve.Item2, 0, 0);
            // Ends the line where it meets the maximal curve. Without a crossing it ends at the
            // largest speed of that curve, and the method returns false.
            vx[1] = res != null ? res[0] : vx[1] - 1; // die Grenzkurve minimal nach innen 
            // With four quadrants the line is mirrored to the negative speed of the same
            // magnitude. Otherwise it starts at speed 0.
            vx[0] = fourQuadrant ? -vx[1] : 0;
            // Pushes the right end slightly outward to the smaller of its ceiling and 0.02 % more.
            // For 2500.3 the ceiling is 2501 and 2500.3 * 1.0002 is about 2500.8, so 2500.8 is
            // kept. For 2500.9 the ceiling 2501 is the smaller value and is used.
            vx[1] = Math.Ceiling(vx[1]) < vx[1] * 1.0002 ? Math.Ceiling(vx[1]) : vx[1] * 1.0002; // die Grenzkurve minimal nach aussen 
            // The same outward push for the left end. For a negative end such as -2500.3, the
            // ceiling -2500 is not smaller than -2500.8, so the end moves to -2500.8, away from
            // zero. With one quadrant the end stays 0.
            vx[0] = Math.Ceiling(vx[0]) < vx[0] * 1.0002 ? Math.Ceiling(vx[0]) : vx[0] * 1.0002; // die Grenzkurve minimal nach aussen 

            line = new Tuple<Vector, Vector>(vx, vy);

            return res != null; // Grenzkennlinie gefunden wenn res != null
        }

        /// <summary>
        /// ermittelt die Kennlinien Stützstellen bezogen auf den Strom 
        /// </summary>
        /// <param name="smObj"></param>
        /// <param name="drv"></param>
        /// <param name="umain"></param>
        /// <param name="fourQuadrant"></param>
        /// <param name="axIq"></param>
        /// <returns></returns>
        private static Tuple<Vector, Vector> calcCurrentPoints(SynchronAcMotorModel smObj, DriveModule drv, MDDouble umain, bool fourQuadrant, MDDouble axIq)
        {
            MDDouble axId = new MDDouble(0, new CurrentUnit());
            Vector speeds = new Vector(2, 0.0);
            Vector forces = new Vector(2, 0.0);

            double iq = axIq.ValueInSI;
            // Returns null when the axis current is above the motor peak current, so no point is
            // drawn for it.
            if (iq > smObj.PeakCurrent.ValueInSI)
            {
                return null;
            }

            // The y values hold the current itself, not a torque, so this curve is current over
            // speed.
            forces[0] = iq;
            forces[1] = iq;

            MDDouble speed = SychronMotorCalHelper.GetSpeedFromIqId(smObj, umain, axIq, axId);
            // When no speed is found the right end stays at speed 0.
            if (speed != null)
            {
                speeds[1] = speed.ValueInUnit;
            }

            // fourQuadrant
            if (fourQuadrant)
            {
                // With four quadrants the line starts at the mirrored negative speed. Otherwise it
                // starts at 0.
                speeds[0] = -speeds[1];
            }

            return new Tuple<Vector, Vector>(speeds, forces);
        }

        /// <summary>
        /// Verbindet zwei Kurven bis ein Schnittpunkt ist und bildet eine ganze Grenzkennlinien für die Berechnung einer Geschwindigkeits-Kraft-Kennlinie.
        /// In dem Fall wird das gemaxte Drehmoment bei Geschwindigkeit 0 in der Drehmoment-Geschwindigkeit-Kennlinie nicht in die
        /// Geschwindigkeits-Kraft-Kennlinie übernommen, da die gemaxte Kraft unbegrenzt ist, weil Geschwindigkeit 0 ist. 
        /// Deswegen die SafeStopp Kennlinie  wird von Drehmoment-Geschwindigkeit-Kennlinie übernommen.
        /// </summary>
        /// <param name="c1"></param>
        /// <param name="c2"></param>
        /// <returns></returns>
        public static Tuple<Vector, Vector> mergeCurvesOnCrossingPoints(Tuple<Vector, Vector> c1, Tuple<Vector, Vector> c2)
        {
            Tuple<Vector, Vector> outCurve = null;
            if ((c1 != null) && (c2 != null))
            {
                // finden den Schnittpunkt
                List<Tuple<int, int>> idxCrossings = getCrossingIndizes(ref c1, ref c2);
                if (idxCrossings == null || idxCrossings.Count == 0)
                {
                    //  finden der obere, die Drehmomentkennlinie kommt von unten 
                    if (c1.Item2[c1.Item2.Count() - 1] > c2.Item2[c2.Item2.Count() - 1])
                    {
                        outCurve = c2;
                    }
                }
                else
                {
                    // Adds the start (0,0) and both last indices around the crossings, so the
                    // pieces together cover each curve from its first point to its last.
                    idxCrossings.Insert(0, new Tuple<int, int>(0, 0));
                    idxCrossings.Add(new Tuple<int, int>(c1.Item1.Count() - 1, c2.Item1.Count() - 1));

                    Tuple<Vector, Vector> fullCurve = null;
                    for (int i = 0; i < idxCrossings.Count - 1; i++)
                    {
                        int stIdx = idxCrossings[i].Item1;
                        // The end is exclusive in getSubVector, so the +1 makes each piece include
                        // its closing crossing. Neighbouring pieces therefore share that crossing
                        // point twice in the joined curve.
                        int enIdx = idxCrossings[i + 1].Item1 + 1;

                        Tuple<Vector, Vector> subCurveC1 = getSubVector(c1, stIdx, enIdx);

                        int stIdx2 = idxCrossings[i].Item2;
                        int enIdx2 = idxCrossings[i + 1].Item2 + 1;

                        Tuple<Vector, Vector> subCurveC2 = getSubVector(c2, stIdx2, enIdx2);

                        // Das obere Stueck der Kennlinien wird uebernommen und bis zum letzen Schnittpunkt zusammengefuegt
                        //  finden der obere, die Drehmomentkennlinie kommt von unten 
                        // das ist ein wichtiger bug-fix der Diskontinuität im Schnittpunkt (also da wo der Schnittpunkt ist)
                        // deswegen wird der stIdx suche eine Wertrange auf drei plus bis zum Ende verlegt, schneidet sich beim ersten 
                        // Element der Drehmomentkennlinie der eigentliche Schnittpunkt, 
                        // sind die Geindigskeitswerte gleich Eins, wird fehlerhaft der Wert von Drehmoment verwendet
                        for (int j = 3; j >= 0; j--)
                        {
                            if (j < subCurveC1.Item1.Count())
                            {
                                // Midpoint speed of the chosen point and the piece's last point.
                                // For speeds 100 and 300 the curves are compared at 200.
                                double speedForEvaluate = (subCurveC1.Item1[j] + subCurveC1.Item1[subCurveC1.Item1.Count() - 1]) / 2;
                                double f2 = Double.NaN;
                                // Fallback value used when the lookup below throws. In that case
                                // f2 is NaN.
                                double f1 = (subCurveC1.Item2[j] + subCurveC1.Item2[subCurveC1.Item1.Count() - 1]) / 2;
                                try
                                {
                                    f1 = Vector.getValueFromStrictlyMonotonCurve(speedForEvaluate, subCurveC1.Item1, subCurveC1.Item2);
                                    f2 = Vector.getValueFromStrictlyMonotonCurve(speedForEvaluate, subCurveC2.Item1, subCurveC2.Item2);
                                }
                                catch (Exception e)
                                {
                                    f2 = double.NaN;
                                }

                                // When c1 is greater at the test speed, the c2 piece is taken,
                                // otherwise the c1 piece. Each section thus keeps the smaller of
                                // the two curves.
                                if ((f2 == double.NaN) || (f1 > f2))
                                {
                                    fullCurve = addVectorRange(fullCurve, subCurveC2);
                                }
                                else
                                {
                                    fullCurve = addVectorRange(fullCurve, subCurveC1);
                                }
                                break;
                            }
                        }
                    }

                    outCurve = fullCurve;
                }
            }

            // Also covers a null c2: then c1 is returned unchanged, which may itself be null.
            if (outCurve == null) // die default kurve ist die Drehmomentkennlinie
            {
                outCurve = c1;
            }

            return outCurve;
        }

        /// <summary>
        /// ermittelt Schnittpunktideces in den Kurven. Es wird ein neuer Szhnittpunkt gesucht bis keinem mehr.
        /// </summary>
        /// <param name="c1"></param>
        /// <param name="c2"></param>
        /// <returns></returns>
        private static List<Tuple<int, int>> getCrossingIndizes(ref Tuple<Vector, Vector> c1, ref Tuple<Vector, Vector> c2)
        {
            List<Tuple<int, int>> pts = new List<Tuple<int, int>>();
            // bestimmen die Crossing indizes, wenn c1 und c2 sich überkreuzen

            int searchIdx1 = 0;
            int searchIdx2 = 0;
            do
            {
                // Each search starts after the crossing found last. The inserted point then cannot
                // be found again, and the loop ends once no crossing is left.
                Vector coValue = Vector.calcIntersection(c1.Item1, c1.Item2, c2.Item1, c2.Item2, searchIdx1, searchIdx2);
                if (coValue == null)
                {
                    break;  // kein Schnittpunkt ist vorhanden
                }
                // bestimmen die indezes in der beide kurven
                int idx1 = Array.IndexOf(c1.Item1.ToArray(), coValue[0]);
                if (idx1 < 0)
                {
                    // Der Punkt auf der Kurve im Schnitpunkt ist nicht vorhanden,
                    // so wird in der Strecke der Punkt eingeschoben
                    for (int i = 0; i < (c1.Item1.Count() - 1); i++)
                    {
                        // Only segments whose speed falls from index i to i+1 are matched here. A
                        // crossing inside a rising segment leaves the index at -1 and ends the
                        // search.
                        if ((c1.Item1[i] > coValue[0]) &&
                            (c1.Item1[i + 1] < coValue[0])) // d.h. es ist der eigentliche Schnittpunkt der geraden Geschwindigkeit 0
                        {
                            idx1 = i;
                        }
                    }
                }

                int idx2 = Array.IndexOf(c2.Item1.ToArray(), coValue[0]);
                if (idx2 < 0)
                {
                    // Der Punkt auf der Kurve im Schnitpunkt ist nicht vorhanden,
                    // so wird in der Strecke der Punkt eingeschoben
                    for (int i = 0; i < (c2.Item1.Count() - 1); i++)
                    {
                        if ((c2.Item1[i] > coValue[0]) &&
                            (c2.Item1[i + 1] < coValue[0])) // d.h. es ist der eigentliche Schnittpunkt der geraden Geschwindigkeit 0
                        {
                            idx2 = i;
                        }
                    }
                }

                if ((idx1 > -1) && (idx2 > -1))
                {
                    // Both curves get the crossing point inserted, so each curve holds it at a
                    // known index. The returned curves are passed back by ref and replace the
                    // caller's curves.
                    c1 = insertPointToVector(c1, idx1, coValue);
                    c2 = insertPointToVector(c2, idx2, coValue);

                    // innsert point change the index in the Vector
                    idx1++;
                    idx2++;

                    pts.Add(new Tuple<int, int>(idx1, idx2));

                    // neue Suche nach dem nächsten Schnittpunkt sruart an dieser Stelle, nach der letzen gefundenen Schnittpunkt
                    searchIdx1 = idx1 + 1;
                    searchIdx2 = idx2 + 1;
                }
                else
                {
                    break;
                }
            } while (true);

            return pts;
        }

        private static Tuple<Vector, Vector> getSubVector(Tuple<Vector, Vector> c, int idxFrom, int idxTo)
        {
            // idxTo is exclusive. For idxFrom 2 and idxTo 5, points 2, 3 and 4 are copied.
            int len = idxTo - idxFrom;
            double[] intemp = new double[len];
            double[] foctemp = new double[len];

            Array.Copy(c.Item1.ToArray(), idxFrom, intemp, 0, len);
            Array.Copy(c.Item2.ToArray(), idxFrom, foctemp, 0, len);

            return new Tuple<Vector, Vector>(new Vector(intemp), new Vector(foctemp));
        }

        private static Tuple<Vector, Vector> addVectorRange(Tuple<Vector, Vector> c1, Tuple<Vector, Vector> c2)
        {
            Tuple<Vector, Vector> rtn = null;
            // A null first curve starts the chain, so the first piece is returned as it is,
            // without a copy.
            if (c1 == null)
            {
                rtn = c2;
            }
            else
            {
                int len1 = c1.Item1.Count();
                int len2 = c2.Item1.Count();

                double[] intemp = new double[len1 + len2];
                double[] foctemp = new double[len1 + len2];

                Array.Copy(c1.Item1.ToArray(), 0, intemp, 0, len1);
                Array.Copy(c1.Item2.ToArray(), 0, foctemp, 0, len1);

                Array.Copy(c2.Item1.ToArray(), 0, intemp, len1, len2);
                Array.Copy(c2.Item2.ToArray(), 0, foctemp, len1, len2);

                rtn = new Tuple<Vector, Vector>(new Vector(intemp), new Vector(foctemp));
            }

            return rtn;
        }

        /// <summary>
        /// fügt ein Punkt an den in idx angegebene Posiition ein
        /// </summary>
        /// <param name="source"></param>
        /// <param name="idx"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        private static Tuple<Vector, Vector> insertPointToVector(Tuple<Vector, Vector> source, int idx, Vector point)
        {
            double[] intemp = new double[source.Item1.Count() + 1];
            double[] foctemp = new double[source.Item1.Count() + 1];

            // Keeps points 0 to idx. The new point goes to idx + 1 and the rest shifts back by
            // one.
            Array.Copy(source.Item1.ToArray(), 0, intemp, 0, idx + 1);
            Array.Copy(source.Item2.ToArray(), 0, foctemp, 0, idx + 1);

            // The point vector holds speed in element 0 and torque in element 1.
            Array.Copy(point.ToArray(), 0, intemp, idx + 1, 1);
            Array.Copy(point.ToArray(), 1, foctemp, idx + 1, 1);

            Array.Copy(source.Item1.ToArray(), idx + 1, intemp, idx + 2, source.Item1.Count() - (idx + 1));
            Array.Copy(source.Item2.ToArray(), idx + 1, foctemp, idx + 2, source.Item1.Count() - (idx + 1));

            return new Tuple<Vector, Vector>(new Vector(intemp), new Vector(foctemp));
        }

        private static Tuple<Vector, Vector> reverseLine(bool fourQuadrant, Tuple<Vector, Vector> line)
        {
            Tuple<Vector, Vector> invline = null;

            // Reverses the point order of both vectors together. A null or empty line is returned
            // as given.
            if ((line != null) && (line.Item1.Count() > 0) && (line.Item2.Count() > 0))
            {
                invline = new Tuple<Vector, Vector>(new Vector(line.Item1.Reverse().ToArray()),
                                                          new Vector(line.Item2.Reverse().ToArray()));
            }

            if (invline == null)
            {
                invline = line;
            }
            return invline;
        }
    }
}
