using System;
using System.Collections.Generic;

namespace TwinCAT.Scope2.Charting.ChartingBase.Chart3D.Camera
{
    internal static class AnimationHelper
    {
        // Beim radialen Animation: ca. 150 Punkte pro halbe Drehung (PI rad)
        public static uint PartsPerPI
        {
            get
            {
                // Radial step density: a sweep of PI radians yields about 150 steps, so a 0.5 PI
                // turn gives ceil(0.5 * 150) = 75 steps.
                return 150;
            }
        }

        // Beim LinearAnimation: ca. 3 Punkte pro Längeneinheit
        public static uint PartsPerDigit
        {
            get
            {
                // Linear step density: a path of length 4 yields ceil(4 * 3) = 12 steps.
                return 3;
            }
        }


        #region Public

        // Ermittel einen sanften Übergang von einer Kameraposition zu einer anderen.
        // Die Bewegungen werden mit einner Gerade zurückgelegt
        public static IEnumerable<CameraPosition> CalcLinearAnimation(CameraPosition StartPosition, CameraPosition EndPosition, uint PartitionCount)
        {
            // Zero requests an automatic count; the larger of the two vectors' counts is used so
            // that neither moves in coarser steps than its own density allows.
            if (PartitionCount == 0)
            {
                // Den größeren von den kleinsten Partitionen verwenden.
                uint CenterEyePartitionCount = AnimationHelper.CalculateLinearPartitionCount(StartPosition.CenterEyeVector, EndPosition.CenterEyeVector);
                uint OriginCenterPartitionCount = AnimationHelper.CalculateLinearPartitionCount(StartPosition.OriginCenterVector, EndPosition.OriginCenterVector);
                PartitionCount = (CenterEyePartitionCount > OriginCenterPartitionCount) ? CenterEyePartitionCount : OriginCenterPartitionCount;
            }

            // Both sequences are built with the same PartitionCount, so they pair up one to one in
            // CalcAnimation.
            return CalcAnimation(
                AnimationHelper.CalcLinearVectorAnimation(StartPosition.CenterEyeVector, EndPosition.CenterEyeVector, PartitionCount),
                AnimationHelper.CalcLinearVectorAnimation(StartPosition.OriginCenterVector, EndPosition.OriginCenterVector, PartitionCount));
        }

        // Ermittel einen sanften Übergang von einer Kameraposition zu einer anderen.
        // Die Bewegungen werden kreisförmig oder auf einer Kugeloberfläche zurückgelegt
        public static IEnumerable<CameraPosition> CalcRadialAnimation(CameraPosition StartPosition, CameraPosition EndPosition, uint PartitionCount)
        {
            // Zero requests an automatic count, taking the larger of the two radial counts.
            if (PartitionCount == 0)
            {
                // Den größeren von den kleinsten Partitionen verwenden.
                uint CenterEyePartitionCount = AnimationHelper.CalculateRadialPartitionCount(StartPosition.CenterEyeVector, EndPosition.CenterEyeVector);
                uint OriginCenterPartitionCount = AnimationHelper.CalculateRadialPartitionCount(StartPosition.OriginCenterVector, EndPosition.OriginCenterVector);
                PartitionCount = (CenterEyePartitionCount > OriginCenterPartitionCount) ? CenterEyePartitionCount : OriginCenterPartitionCount;
            }

            return CalcAnimation(
                AnimationHelper.CalcRadialVectorAnimation(StartPosition.CenterEyeVector, EndPosition.CenterEyeVector, PartitionCount),
                AnimationHelper.CalcRadialVectorAnimation(StartPosition.OriginCenterVector, EndPosition.OriginCenterVector, PartitionCount));
        }

        // Ermittel einen sanften Übergang von einer Kameraposition zu einer anderen.
        // Die Bewegung des CenterEye-Vektors wird kreisförmig oder auf einer Kugelfläche zurückgelegt, die Bewegung des OriginCenter-Vektors dagegen geradlinig.
        public static IEnumerable<CameraPosition> CalcRealisticAnimation(CameraPosition StartPosition, CameraPosition EndPosition, uint PartitionCount)
        {
            // The count for the orbit of CenterEye is radial and the count for the shift of
            // OriginCenter is linear; the larger of the two wins.
            if (PartitionCount == 0)
            {
                // Den größeren von den kleinsten Partitionen verwenden.
                uint RadialCenterEyePartitionCount = AnimationHelper.CalculateRadialPartitionCount(StartPosition.CenterEyeVector, EndPosition.CenterEyeVector);
                uint LinearOriginCenterPartitionCount = AnimationHelper.CalculateLinearPartitionCount(StartPosition.OriginCenterVector, EndPosition.OriginCenterVector);
                PartitionCount = (RadialCenterEyePartitionCount > LinearOriginCenterPartitionCount) ? RadialCenterEyePartitionCount : LinearOriginCenterPartitionCount;
            }

            return CalcAnimation(
                AnimationHelper.CalcRadialVectorAnimation(StartPosition.CenterEyeVector, EndPosition.CenterEyeVector, PartitionCount),
                AnimationHelper.CalcLinearVectorAnimation(StartPosition.OriginCenterVector, EndPosition.OriginCenterVector, PartitionCount));
        }

        // Ermittel mit dem linearen Algorithmus die Anzahl derzu berechnenden
        // Zwishenschritte
        public static uint CalculateLinearPartitionCount(DoubleVector3D StartVector, DoubleVector3D EndVector)
        {
            // Länge des Vektors * PartsPerDigit
            return (uint)Math.Ceiling((StartVector - EndVector).Length * AnimationHelper.PartsPerDigit);
        }

        // Ermittel mit dem radialen Algorithmus die Anzahl derzu berechnenden
        // Zwishenschritte
        public static uint CalculateRadialPartitionCount(DoubleVector3D StartVector, DoubleVector3D EndVector)
        {
            double phidif = StartVector.Phi - EndVector.Phi;
            double thetadif = StartVector.Theta - EndVector.Theta;
            // The angle distance combines the Phi and Theta differences, e.g. phidif 0.3 and
            // thetadif 0.4 give 0.5 rad, and 0.5 * 150 / PI gives ceil(23.87) = 24. The Phi
            // difference here is not wrapped, unlike in CalcRadialVectorAnimation.
            uint angularPart = (uint)Math.Ceiling(Math.Sqrt(phidif * phidif + thetadif * thetadif) * AnimationHelper.PartsPerPI / Math.PI);
            uint lengthPart = (uint)Math.Ceiling(Math.Abs(StartVector.Length - EndVector.Length) * AnimationHelper.PartsPerDigit);

            // The larger of the angle count and the length count is taken, so a pure zoom with
            // equal angles still produces steps.
            return (angularPart > lengthPart) ? angularPart : lengthPart;
        }
        #endregion

        #region private
        // Mische zwei animationen
        private static IEnumerable<CameraPosition> CalcAnimation(IEnumerable<DoubleVector3D> CenterEyeVectors, IEnumerable<DoubleVector3D> OriginCenterVectors)
        {
            IEnumerator<DoubleVector3D> centereyeenumerator = CenterEyeVectors.GetEnumerator();
            IEnumerator<DoubleVector3D> origincenterenumerator = OriginCenterVectors.GetEnumerator();

            // Iteration stops as soon as either sequence runs out, so the result is as long as the
            // shorter input.
            while (centereyeenumerator.MoveNext() && origincenterenumerator.MoveNext())
                yield return new CameraPosition(centereyeenumerator.Current, origincenterenumerator.Current);
        }

        // Berechne den Weg von einem Punkt zu einem anderen in PartitionCount Zwischenschritten
        private static IEnumerable<DoubleVector3D> CalcLinearVectorAnimation(DoubleVector3D StartVector, DoubleVector3D EndVector, uint PartitionCount)
        {
            // With equal endpoints, PartitionCount copies are still returned so that this sequence
            // keeps pace with the other one in CalcAnimation.
            if (StartVector == EndVector)
            {
                for (uint i = 0; i < PartitionCount; i++)
                    yield return StartVector.Clone();
                yield break;
            }

            // The start point is always the first element; the loop below adds PartitionCount - 1
            // more, so the end point itself is never returned.
            yield return StartVector.Clone();

            double xdif = EndVector.X - StartVector.X;
            double ydif = EndVector.Y - StartVector.Y;
            double zdif = EndVector.Z - StartVector.Z;

            // Dividing by zero gives infinite or NaN steps, but with a count of 0 the loop below
            // never runs, so only the start is returned.
            xdif /= PartitionCount;
            ydif /= PartitionCount;
            zdif /= PartitionCount;

            // Example: start (0,0,0), end (3,0,0) and count 3 give (0,0,0), (1,0,0) and (2,0,0).
            for (uint i = 1; i < PartitionCount; i++)
                yield return new DoubleVector3D(
                    StartVector.X + xdif * i,
                    StartVector.Y + ydif * i,
                    StartVector.Z + zdif * i);
        }

        // Berechne, entlang einer kreisförmigen Bahn oder einer Kugeloberfläche,
        // den Weg von einem Punkt zu einem anderen in PartitionCount Zwischenschritten.
        private static IEnumerable<DoubleVector3D> CalcRadialVectorAnimation(DoubleVector3D StartVector, DoubleVector3D EndVector, uint PartitionCount)
        {
            // Same rule as the linear path: equal endpoints still yield PartitionCount copies so
            // both sequences stay aligned.
            if (StartVector == EndVector)
            {
                for (uint i = 0; i < PartitionCount; i++)
                    yield return StartVector.Clone();
                yield break;
            }

            yield return StartVector.Clone();

            double ldif = EndVector.Length - StartVector.Length;
            double tdif = EndVector.Theta - StartVector.Theta;
            double pdif = EndVector.Phi - StartVector.Phi;

            // Phi is wrapped into [-PI, PI] so the camera turns the short way round, e.g. a
            // difference of 1.8 PI becomes -0.2 PI.
            if (pdif > Math.PI)
                pdif -= Math.PI * 2;
            else if (pdif < -Math.PI)
                pdif += Math.PI * 2;


            // Length, Theta and Phi are each interpolated on their own, so the path lies on a
            // sphere only when the lengths are equal.
            ldif /= PartitionCount;
            tdif /= PartitionCount;
            pdif /= PartitionCount;

            for (uint i = 1; i < PartitionCount; i++)
                yield return DoubleVector3D.CreateVectorFromPolarKoordinates(
                    StartVector.Length + ldif * i,
                    StartVector.Theta + tdif * i,
                    StartVector.Phi + pdif * i);
        }
        #endregion
    }
}
