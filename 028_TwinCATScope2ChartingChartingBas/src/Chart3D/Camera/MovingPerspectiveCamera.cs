/*
 * Turns mouse, wheel and key input into movement of a wrapped perspective camera. The camera is
 * described by two vectors: one from the origin to the view center, and one from that center to
 * the eye. Orbiting rotates the center-to-eye vector, and the wheel changes its length. Pen moves
 * shift the view center instead, along axes taken from the current viewing direction. MouseDown
 * must precede MouseMove, because each move is measured from the last recorded pointer position.
 * IsResetPosition reports whether the view still matches the default vectors, and an event is
 * raised when it changes.
 */
using System;
using System.Windows.Forms;

namespace TwinCAT.Scope2.Charting.ChartingBase.Chart3D.Camera
{
    public class MovingPerspectiveCamera : IDisposable
    {
        private IPerspectiveCamera BaseCamera;
        private double XStartPos;
        private double YStartPos;

        private double RadianPerKlick
        {
            // Ten pixels' worth per key press: 5 degrees, about 0.0873 rad.
            get { return RadianPerPixel * 10; }
        }

        private double RadianPerPixel
        {
            // π/180 converts degrees to radians, so 0.5° per pixel is about 0.00873 rad.
            get { return 0.017453292519943295 * DegreePerPixel; }
        }

        private double DegreePerPixel
        {
            get { return 0.5; }
        }

        private double MinCenterEyeDistance
        {
            get { return 3; }
        }

        /// <summary>
        /// Upper bound on the origin-to-center length plus the center-to-eye length, used when
        /// zooming and panning backwards.
        /// </summary>
        private double MaxViewLength
        {
            get { return 85; }
        }

        public DoubleVector3D DefaultCenterEyeVector { get; set; }

        public DoubleVector3D DefaultOriginCenterVector { get; set; }

        public DoubleVector3D DefaultUpVector { get; set; }

        public MovingPerspectiveCamera(IPerspectiveCamera BaseCamera)
        {
            this.BaseCamera = BaseCamera;
            IsResetPosition = true;
        }

        public double AspectRatio
        {
            get { return BaseCamera.AspectRatio; }
            set { BaseCamera.AspectRatio = value; }
        }

        public double Far
        {
            get { return BaseCamera.Far; }
            set { BaseCamera.Far = value; }
        }

        public double Near
        {
            get { return BaseCamera.Near; }
            set { BaseCamera.Near = value; }
        }

        public DoubleVector3D CurrentCenterEyeVector
        {
            get { return BaseCamera.CenterEyeVector; }
            private set
            {
                // The assignment is made only when the value differs.
                if (value != BaseCamera.CenterEyeVector)
                {
                    BaseCamera.CenterEyeVector = value;
                }
            }
        }

        public DoubleVector3D CurrentOriginCenterVector
        {
            get { return BaseCamera.OriginCenterVector; }
            private set { BaseCamera.OriginCenterVector = value; }
        }

        private bool _IsResetPosition;
        /// <summary>
        /// Starts true and is set true again by ResetVectors; every pan, orbit or zoom sets it
        /// false, and the event fires only on a real change.
        /// </summary>
        public bool IsResetPosition
        {
            get { return _IsResetPosition; }
            set
            {
                if (_IsResetPosition != value)
                {
                    _IsResetPosition = value;
                    OnIsResetPositionChanged();
                }
            }
        }

        public event EventHandler IsResetPositionChanged;
        private void OnIsResetPositionChanged()
        {
            IsResetPositionChanged?.Invoke(this, EventArgs.Empty);
        }

        private DoubleVector3D CalcPenVector(double XShift, double YShift, double ZShift)
        {
            return CalcXPenVector(XShift) + CalcYPenVector(YShift) + CalcZPenVector(ZShift);
        }

        /// <summary>
        /// Returns a horizontal vector of length XShift perpendicular to the XY projection of the
        /// center-to-eye vector (X,Y), equal to (XShift·Y/r, −XShift·X/r, 0) with r = √(X²+Y²). For
        /// (3,4) and XShift 1 it gives (0.8, −0.6, 0). The X==0 and Y==0 branches give the same
        /// result while avoiding division by zero.
        /// </summary>
        private DoubleVector3D CalcXPenVector(double XShift)
        {
            if (XShift == 0) return default(DoubleVector3D);

            // Flipping the sign for negative X lets the square-root formula below produce the
            // signed component XShift·X/r.
            if (CurrentCenterEyeVector.X < 0)
            {
                XShift *= -1;
            }
            else if (CurrentCenterEyeVector.X == 0)
            {
                if (CurrentCenterEyeVector.Y > 0)
                {
                    return new DoubleVector3D(XShift, 0, 0);
                }
                else
                {
                    return new DoubleVector3D(-XShift, 0, 0);
                }

            }
            else if (CurrentCenterEyeVector.Y == 0)
            {
                if (CurrentCenterEyeVector.X > 0)
                {
                    return new DoubleVector3D(0, -XShift, 0);
                }
                else
                {
                    return new DoubleVector3D(0, XShift, 0);
                }
            }

            double cx = XShift / Math.Sqrt(1 + CurrentCenterEyeVector.Y * CurrentCenterEyeVector.Y / (CurrentCenterEyeVector.X * CurrentCenterEyeVector.X));
            double cy = -CurrentCenterEyeVector.Y * cx / CurrentCenterEyeVector.X;

            return new DoubleVector3D(cy, cx, 0) * -1;
        }

        /// <summary>
        /// Moves along the XY projection of the viewing direction by YShift, using that
        /// projection's polar angles.
        /// </summary>
        private DoubleVector3D CalcYPenVector(double YShift)
        {
            DoubleVector3D xyOnly = new DoubleVector3D(CurrentCenterEyeVector.X, CurrentCenterEyeVector.Y, 0);
            DoubleVector3D result = DoubleVector3D.CreateVectorFromPolarKoordinates(YShift, xyOnly.Theta, xyOnly.Phi);

            if (YShift < 0)
            {
                result *= -1;

                // A negative step is replaced by a zero-radius vector when the eye distance, the
                // origin distance and the step length together exceed MaxViewLength.
                if (CurrentCenterEyeVector.Length + CurrentOriginCenterVector.Length + result.Length > MaxViewLength)
                {
                    result = DoubleVector3D.CreateVectorFromPolarKoordinates(0, xyOnly.Theta, xyOnly.Phi);
                }
            }

            return result;
        }

        private DoubleVector3D CalcZPenVector(double ZShift)
        {
            return new DoubleVector3D(0, 0, -ZShift);
        }

        /// <summary>
        /// The pen vector is subtracted from the origin-to-center vector. For example, S gives Z =
        /// 1, and the center's z rises by 1; zero-length results leave the camera untouched.
        /// </summary>
        private void PenXYZ(double XShift, double YShift, double ZShift)
        {
            DoubleVector3D vector = CalcPenVector(XShift, YShift, ZShift);
            if (vector.Length != 0)
                CurrentOriginCenterVector -= vector;
        }

        private void OrbitXY(double XAngle, double YAngle)
        {
            // The current vector is passed with the vertical angle before the horizontal one.
            CurrentCenterEyeVector = DoubleVector3D.CreateVectorFromPolarKoordinates(CurrentCenterEyeVector, YAngle, XAngle, 0.9);
        }

        /// <summary>
        /// A pans the center by one unit sideways, or orbits 5° horizontally; D, W and S below
        /// mirror it with the opposite or vertical direction.
        /// </summary>
        private void OnADown(bool UsePen)
        {
            if (UsePen)
            {
                PenXYZ(1, 0, 0);
            }
            else
            {
                OrbitXY(RadianPerKlick, 0);
            }
            IsResetPosition = false;
        }

        private void OnSDown(bool UsePen)
        {
            if (UsePen)
            {
                PenXYZ(0, 0, 1);
            }
            else
            {
                OrbitXY(0, -RadianPerKlick);
            }
            IsResetPosition = false;
        }

        private void OnDDown(bool UsePen)
        {
            if (UsePen)
            {
                PenXYZ(-1, 0, 0);
            }
            else
            {
                OrbitXY(-RadianPerKlick, 0);
            }
            IsResetPosition = false;
        }

        private void OnWDown(bool UsePen)
        {
            if (UsePen)
            {
                PenXYZ(0, 0, -1);
            }
            else
            {
                OrbitXY(0, RadianPerKlick);
            }
            IsResetPosition = false;
        }

        public void ResetVectors()
        {
            // Restores all three default vectors, including the up vector, which no other method
            // here changes.
            BaseCamera.CenterEyeVector = DefaultCenterEyeVector;
            BaseCamera.OriginCenterVector = DefaultOriginCenterVector;
            BaseCamera.UpVector = DefaultUpVector;
            IsResetPosition = true;
        }

        /// <summary>
        /// Pan moves 0.02 units per pixel. Orbit turns by the pixel delta times RadianPerPixel, so
        /// dragging 10 px to the right gives a horizontal angle of about −0.0873 rad.
        /// </summary>
        public void MouseMove(double X, double Y, bool UsePen)
        {
            if (UsePen)
            {
                PenXYZ((X - XStartPos) * -0.02, 0, (Y - YStartPos) * 0.02);
            }
            else
            {
                OrbitXY((X - XStartPos) * -RadianPerPixel, (YStartPos - Y) * -RadianPerPixel);
            }

            // Saving the new position makes the next call apply only the further movement.
            XStartPos = X;
            YStartPos = Y;

            IsResetPosition = false;
        }

        public void MouseDown(double X, double Y)
        {
            XStartPos = X;
            YStartPos = Y;
        }

        public void MouseUp()
        {
            // After this, a move without a new MouseDown is measured from (0,0).
            XStartPos = 0;
            YStartPos = 0;
        }

        /// <summary>
        /// With pen, a positive Delta moves the center backwards by 0.02·Delta. Without pen, Delta
        /// 120 shortens the eye distance by 1.2 and keeps its direction.
        /// </summary>
        public void MouseWheel(double Delta, bool UsePen)
        {
            if (UsePen)
            {
                PenXYZ(0, -0.02 * Delta, 0);
            }
            else
            {
                double radius = CurrentCenterEyeVector.Length - 0.01 * Delta;

                // The minimum of 3 is checked first. Otherwise the radius is capped so that the
                // radius plus the origin distance stays at 85.
                if (radius < MinCenterEyeDistance)
                {
                    radius = MinCenterEyeDistance;
                }
                else if (radius + CurrentOriginCenterVector.Length > MaxViewLength)
                {
                    radius = MaxViewLength - CurrentOriginCenterVector.Length;
                }

                CurrentCenterEyeVector = DoubleVector3D.CreateVectorFromPolarKoordinates(radius,
                    CurrentCenterEyeVector.Theta, CurrentCenterEyeVector.Phi);
            }

            IsResetPosition = false;
        }

        /// <summary>
        /// Escape restores the defaults; A, S, D and W step the camera; any other key is ignored.
        /// </summary>
        public void KeyDown(Keys KeyCode, bool UsePen)
        {
            switch (KeyCode)
            {
                case Keys.Escape:
                    ResetVectors();
                    break;
                case Keys.A:
                    OnADown(UsePen);
                    break;
                case Keys.S:
                    OnSDown(UsePen);
                    break;
                case Keys.D:
                    OnDDown(UsePen);
                    break;
                case Keys.W:
                    OnWDown(UsePen);
                    break;
            }
        }

        /// <summary>
        /// Moves the view center onto the point and caps the eye distance at 10, keeping the
        /// direction. IsResetPosition is left as it is.
        /// </summary>
        public void HighlightPoint(double x, double y, double z)
        {
            CurrentOriginCenterVector = new DoubleVector3D(x, y, z);

            double radius = CurrentCenterEyeVector.Length > 10 ? 10 : CurrentCenterEyeVector.Length;

            CurrentCenterEyeVector = DoubleVector3D.CreateVectorFromPolarKoordinates(radius, CurrentCenterEyeVector.Theta, CurrentCenterEyeVector.Phi);
        }

        public CameraPosition GetPosition()
        {
            // Returns clones of both vectors, while SetPosition assigns the given vectors
            // directly.
            return new CameraPosition(CurrentCenterEyeVector.Clone(), CurrentOriginCenterVector.Clone());
        }

        public void SetPosition(CameraPosition Position)
        {
            CurrentCenterEyeVector = Position.CenterEyeVector;
            CurrentOriginCenterVector = Position.OriginCenterVector;
        }

        #region IDisposable Members

        protected bool disposed = false;

        /// <summary>
        /// Drops the camera reference, so later calls on this instance would hit a null reference.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    BaseCamera = null;
                }
            }
            this.disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~MovingPerspectiveCamera()
        {
            Dispose(false);
        }

        #endregion
    }
}
