namespace TwinCAT.Scope2.Charting.ChartingBase.Chart3D.Camera
{
    /// <summary>
    /// Speichert eine Kameraposition
    /// </summary>
    public class CameraPosition
    {
        public CameraPosition(DoubleVector3D CenterEyeVector, DoubleVector3D OriginCenterVector)
        {
            // The vectors are stored by reference, not copied; use Clone for an independent
            // position.
            this.CenterEyeVector = CenterEyeVector;
            this.OriginCenterVector = OriginCenterVector;
        }

        
        /// <summary>
        /// Vektor von Mittelpunkt zum Kameraauge
        /// </summary>
        public DoubleVector3D CenterEyeVector { get; set; }

        /// <summary>
        /// Vektor vom Ursprung zum Mittelpunkt
        /// </summary>
        public DoubleVector3D OriginCenterVector { get; set; }

        /// <summary>
        /// Erstelle ein Kopie der Kameraposition
        /// </summary>
        /// <returns>Eine Kopie dieser Kameraposition</returns>
        public CameraPosition Clone()
        {
            // A deep copy: both vectors are cloned, so changing the copy leaves this position
            // untouched.
            return new CameraPosition(this.CenterEyeVector.Clone(), this.OriginCenterVector.Clone());
        }
    }
}
