using System;
using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;
using TwinCAT.Scope2.Charting.ChartingBase.Chart3D.Camera;

namespace TwinCAT.Measurement.Charting.Open_GL
{
    /// <summary>
    /// The perspective camera of a 3D chart: it looks from the origin-center vector plus the
    /// center-eye vector at the center, with z up. The moving and animating cameras of the
    /// charting base set its vectors.
    /// </summary>
    internal class ChartCamera : IAnimatingCamera
    {
        private bool isAnimating;

        public DoubleVector3D CenterEyeVector { get; set; }
        public DoubleVector3D OriginCenterVector { get; set; }
        public DoubleVector3D UpVector { get; set; }
        public double FieldOfView { get; set; } = 45;
        public double AspectRatio { get; set; } = 1;
        public double Near { get; set; } = 0.5;
        public double Far { get; set; } = 300;

        public bool IsAnimating
        {
            get { return isAnimating; }
            set
            {
                if (isAnimating != value)
                {
                    isAnimating = value;
                    IsAnimatingChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler IsAnimatingChanged;

        public DoubleVector3D Eye
        {
            get { return OriginCenterVector + CenterEyeVector; }
        }
    }
}
