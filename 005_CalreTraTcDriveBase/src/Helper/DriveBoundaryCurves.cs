namespace CalreTra.TcDriveBase.Helper
{
    using System;
    using System.Collections.Generic;
    using Privalix.TcDriveCommon.LinAlg;

    /// <summary>
    /// Boundary curves representation of drive
    /// </summary>
    public class DriveBoundaryCurves : BoundaryCurves
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DriveBoundaryCurves"/> class.
        /// </summary>
        /// <param name="nom">Nominal torque and speed.</param>
        /// <param name="max">Maximal torque and speed.</param>
        /// <param name="nomCurr">Nominal current.</param>
        /// <param name="maxCurr">Maximal current.</param>
        /// <param name="extendTo4quadrant">If set to true extend the boundary curves horizontally by mirroring in the third and fourth quadrant.</param>       
        /// <param name="extendCounterClockwise">If set to true on extending to fourth quadrant the mirroring is counter clockwise.</param>
        public DriveBoundaryCurves(
            Tuple<Vector, Vector> nom,
            Tuple<Vector, Vector> max,
            double nomCurr,
            double maxCurr,
            bool extendTo4quadrant = false,
            bool extendCounterClockwise = true)
            : base(nom, max, extendTo4quadrant, extendCounterClockwise, true)
        {
            // Each current line is horizontal at its current value. It runs from speed 0 to the
            // speed where it meets the maximal curve.
            double x = RestrictHorizontalLineByCurve(nomCurr, max);
            double y = RestrictHorizontalLineByCurve(maxCurr, max);
           
            this.NominalCurrent = new List<Tuple<Vector, Vector>>();
            // The first entry is the speed pair and the second is the constant level, matching how
            // the Tuple<Vector, Vector> curves pair x and y.
            this.NominalCurrent.Add(new Tuple<Vector, Vector>((Vector)new double[] { 0, x }, (Vector)new double[] { nomCurr, nomCurr }));
          
            this.MaximalCurrent = new List<Tuple<Vector, Vector>>();
            this.MaximalCurrent.Add(new Tuple<Vector, Vector>((Vector)new double[] { 0, y }, (Vector)new double[] { maxCurr, maxCurr }));

            #region extend into 4th quadrant.
            // The positive line is widened to start at the negated end speed. A second line is
            // then added with the same speeds and negated levels, for the negative-torque side.
            if (extendTo4quadrant)
            {
                // This overwrites the start speed of 0 with the mirrored end speed, so the first
                // line spans -x..x.
                NominalCurrent[0].Item1[0] = -NominalCurrent[0].Item1[1];
                NominalCurrent.Add(new Tuple<Vector, Vector>(
                new Vector(NominalCurrent[0].Item1), Vector.neg(NominalCurrent[0].Item2)));
                MaximalCurrent[0].Item1[0] = -MaximalCurrent[0].Item1[1];
                MaximalCurrent.Add(new Tuple<Vector, Vector>(
                new Vector(MaximalCurrent[0].Item1), Vector.neg(MaximalCurrent[0].Item2)));
            }

            #endregion // extend into 4th quadrant.
         }

        /// <summary>
        /// Initializes a new instance of the <see cref="DriveBoundaryCurves" /> class.
        /// </summary>
        /// <param name="nomMot">Nominal torque and speed.</param>
        /// <param name="nomGen">Nominal speed and torque values in the 3rd quadrant of a motor curve.</param>
        /// <param name="maxMot">Maximal torque and speed.</param>
        /// <param name="maxGen">Maximum Speed and torque values in the 3rd quadrant of a motor curve.</param>
        /// <param name="nomCurr">Nominal current.</param>
        /// <param name="maxCurr">Maximal current.</param>
        /// <param name="extendTo4quadrant">If set to true extend the boundary curves horizontally by mirroring in the third and fourth quadrant.</param>
        /// <param name="extendCounterClockwise">If set to true on extending to fourth quadrant the mirroring is counter clockwise.</param>
        public DriveBoundaryCurves(
            Tuple<Vector, Vector> nomMot,
            Tuple<Vector, Vector> nomGen,
            Tuple<Vector, Vector> maxMot,
            Tuple<Vector, Vector> maxGen,
            double nomCurr,
            double maxCurr,
            bool extendTo4quadrant = false,
            bool extendCounterClockwise = true)
        : base(nomMot, nomGen, maxMot, maxGen, extendTo4quadrant, extendCounterClockwise, true)
        {
            double xMot = RestrictHorizontalLineByCurve(nomCurr, maxMot);
            double yMot = RestrictHorizontalLineByCurve(maxCurr, maxMot);

            this.NominalCurrent = new List<Tuple<Vector, Vector>>();
            this.NominalCurrent.Add(new Tuple<Vector, Vector>((Vector)new double[] { 0, xMot }, (Vector)new double[] { nomCurr, nomCurr }));

            this.MaximalCurrent = new List<Tuple<Vector, Vector>>();
            this.MaximalCurrent.Add(new Tuple<Vector, Vector>((Vector)new double[] { 0, yMot }, (Vector)new double[] { maxCurr, maxCurr }));

               // With separate generator curves, the negative-speed extent comes from the maxGen
               // intersection, so the mirrored halves can differ in length.
               if (extendTo4quadrant)
                {
                    double xGen = RestrictHorizontalLineByCurve(nomCurr, maxGen);
                    double yGen = RestrictHorizontalLineByCurve(maxCurr, maxGen);
                    // The positive-current line now spans from -xGen to xMot.
                    NominalCurrent[0].Item1[0] = -xGen;
                    NominalCurrent.Add(new Tuple<Vector, Vector>(
                    (Vector)new double[]{-xMot, xGen}, (Vector)new double[]{-nomCurr, -nomCurr}));
                    MaximalCurrent[0].Item1[0] = -yGen;
                    MaximalCurrent.Add(new Tuple<Vector, Vector>(
                    (Vector)new double[]{-yMot, yGen}, (Vector)new double[]{-maxCurr, -maxCurr}));
                }   
       }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the nominal current.
        /// </summary>
        /// <value>
        /// The nominal current.
        /// </value>
        public List<Tuple<Vector, Vector>> NominalCurrent { get; set; }

        /// <summary>
        /// Gets or sets the maximal current.
        /// </summary>
        /// <value>
        /// The maximal current.
        /// </value>
        public List<Tuple<Vector, Vector>> MaximalCurrent { get; set; }
        #endregion Properties
    }
}
