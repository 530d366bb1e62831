using System;
using System.Globalization;
using Privalix.TcDriveCommon.LinAlg;

namespace Examples.DriveManager
{
    /// <summary>
    /// Solves the linear system of a CSV (columns A | b), fits a parabola to the first curve of a
    /// curve CSV (x; y1; y2), interpolates both curves at x and intersects them.
    /// </summary>
    public class MathsVerb : IVerb
    {
        public string Name => "maths";
        public string Usage => "<system.csv> <curves.csv> <x>  (system: A | b; curves: x;y1;y2)";

        public int Run(string[] args)
        {
            Matrix ab = Matrix.ReadCSVFileWithBestGuess(args[0]);
            Vector x = Matrix.solveLinearEquation(ab.colSlice(0, ab.NrCols - 2), ab.col(ab.NrCols - 1));
            Console.WriteLine("solution: " + x.ToString(CultureInfo.InvariantCulture));

            Matrix curves = Matrix.ReadCSVFileWithBestGuess(args[1]);
            double at = double.Parse(args[2], CultureInfo.InvariantCulture);
            Polynome fit = Polynome.approximate(curves.col(0), curves.col(1), 2);
            Console.WriteLine("parabola: " + fit.Coefficients.ToString(CultureInfo.InvariantCulture) + ", at x: " + UnitsVerb.Fmt(fit.eval(at)));
            var c1 = new CharacteristicCurve(curves.col(0), curves.col(1));
            var c2 = new CharacteristicCurve(curves.col(0), curves.col(2));
            Console.WriteLine("interpolated at x: " + UnitsVerb.Fmt(c1.Evaluate(at)) + " " + UnitsVerb.Fmt(c2.Evaluate(at)));
            Vector cross = Vector.calcIntersection(curves.col(0), curves.col(1), curves.col(0), curves.col(2));
            Console.WriteLine("intersection: " + (cross == null ? "none" : cross.ToString(CultureInfo.InvariantCulture)));
            return 0;
        }
    }
}
