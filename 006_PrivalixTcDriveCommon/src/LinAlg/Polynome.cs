/*
 * Represents a polynomial by its coefficient vector in ascending powers, so index 0 is the
 * constant term. Evaluation sums each coefficient times a running power of t. Roots are found in
 * closed form up to degree two. approximate builds an instance from sample points by solving a
 * Vandermonde system: exactly when the point count is one more than the order, and by least
 * squares otherwise.
 */
namespace Privalix.TcDriveCommon.LinAlg
{
    using Privalix.TcDriveCommon.Exceptions;
    using System;

    public class Polynome
    {
        /// <summary>
        /// Entry i multiplies t to the power i.
        /// </summary>
        private Vector coeff;

        public Polynome(Vector coefficients)
        {
            this.coeff = new Vector(coefficients);
        }

        /// <summary>
        /// Keeps a running power of t next to the sum, so for coefficients [1, 2, 3] at t = 2 the
        /// result is 1 + 2·2 + 3·4 = 17.
        /// </summary>
        public double eval(double t)
        {
            double sum = 0.0;
            double power = 1.0;
            foreach (double coefficient in this.coeff)
            {
                sum += power * coefficient;
                power *= t;
            }
            return sum;
        }

        public Vector eval(Vector t)
        {
            Vector vector = new Vector(t);
            double power = 1.0;
            for (int i = 0; i < vector.NrRows; i++)
            {
                // The power restarts at 1 for each entry, so one entry's powers never carry into
                // the next.
                power = 1.0;
                vector[i] = 0.0;
                foreach (double coefficient in this.coeff)
                {
                    vector[i] += power * coefficient;
                    power *= t[i];
                }
            }
            return vector;
        }

        /// <summary>
        /// Returns null when there is no root to report: a constant, a NaN quotient, or a negative
        /// discriminant.
        /// </summary>
        public Vector calcRoots()
        {
            int length = this.coeff.Length;
            if (length <= 1)
            {
                return null;
            }
            if (length == 2)
            {
                double root = -this.coeff[0] / this.coeff[1];
                if (double.IsNaN(root))
                {
                    return null;
                }
                return new Vector(1, root);
            }
            if (length == 3)
            {
                // coeff[2] is the leading term here; for [-1, 0, 1] the discriminant is 4, its
                // root is 2, and the roots come out as -1 and 1.
                double discriminant = (this.coeff[1] * this.coeff[1]) - ((4.0 * this.coeff[0]) * this.coeff[2]);
                if (discriminant < 0.0)
                {
                    return null;
                }
                if (discriminant == 0.0)
                {
                    double root = -this.coeff[1] / (2.0 * this.coeff[2]);
                    if (double.IsNaN(root))
                    {
                        return null;
                    }
                    return new Vector(1, root);
                }
                discriminant = Math.Sqrt(discriminant);
                return (Vector) new double[] { (-this.coeff[1] - discriminant) / (2.0 * this.coeff[2]), (-this.coeff[1] + discriminant) / (2.0 * this.coeff[2]) };
            }
            throw new Privalix.TcDriveCommon.Exceptions.NotImplementedException("This is not implemented yet", "FemoLinAlg", "C:\\agent\\_work\\1\\s\\TcDriveCommon\\TcDriveCommon\\LinAlg\\Polynome\\Polynome.cs", "calcRoots", 0x83);
        }

        public static Polynome approximate(Vector x, Vector y, int order = -1)
        {
            if (x.NrRows != y.NrRows)
            {
                throw new SizeException("Cannot create polynom from two vector of different sizes", "TcDriveCommon", "C:\\agent\\_work\\1\\s\\TcDriveCommon\\TcDriveCommon\\LinAlg\\Polynome\\Polynome.cs", "approximate", 0x95);
            }
            if (order < 0)
            {
                order = x.NrRows - 1;
            }
            // Row i holds 1, x[i], x[i]^2 and so on up to x[i]^order, so this matrix times the
            // coefficients gives the fitted values at each x.
            Matrix a = new Matrix(x.NrRows, order + 1, 0.0);
            double power = 1.0;
            for (int i = 0; i < a.NrRows; i++)
            {
                power = 1.0;
                for (int j = 0; j < a.NrCols; j++)
                {
                    a[i, j] = power;
                    power *= x[i];
                }
            }
            Vector b = null;
            // With a square system the polynomial passes through every point; otherwise the
            // pseudo-inverse gives a least-squares fit, so three points with order 1 yield a line.
            if (order + 1 == x.NrRows)
            {
                b = Matrix.solveLinearEquation(a, y, LinearEquationSolver.LU_DECOMPOSITION);
            }
            else
            {
                b = Matrix.pseudoInverse(a) * y;
            }
            // Steps back past trailing coefficients that are exactly zero, so the degree is not
            // overstated; the scan stops at index 0.
            int index = b.Size - 1;
            while (index > 0 && b[index] == 0.0)
            {
                index--;
            }
            b = b.slice(0, index);
            return new Polynome(b);
        }

        public Vector Coefficients
        {
            get
            {
                return this.coeff;
            }
        }
    }
}
