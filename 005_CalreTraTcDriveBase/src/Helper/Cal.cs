namespace CalreTra.TcDriveBase.Helper
{
    using System;

    /// <summary>
    /// This class contains many basic mathematical calculations.
    /// </summary>
    public class Cal
    {
        #region Fields

        /// <summary>
        /// The gravity g.
        /// </summary>
        public static double Gravity = 9.8;

        #endregion

        #region Methods

        /// <summary>
        /// Calculates the root of the quadratic equation.
        /// </summary>
        /// <param name="a">
        /// Coefficient before unknown squared.
        /// </param>
        /// <param name="b">
        /// Coefficient before unknown.
        /// </param>
        /// <param name="c">
        /// Constant.
        /// </param>
        /// <param name="r">
        /// The calculated root of the equation.
        /// </param>
        /// <param name="bPlus">
        /// if set to <c>true</c> root + is calculated; root - is calculated otherwise.
        /// </param>
        /// <returns>
        /// <c>true</c> if the root is calculated successfully; <c>false</c> otherwise.
        /// </returns>
        public static bool GetQuadraticEquationRoot(double a, double b, double c, ref double r, bool bPlus)
        {
            bool bRet = false;
            // Discriminant b^2 - 4ac. Example: a=1, b=-3, c=2 gives 9 - 8 = 1, so the roots are 2
            // (bPlus) and 1.
            double tmp = (b * b) - (4.0 * a * c);

            // Only a strictly positive discriminant counts as success. A double root (tmp == 0) or
            // complex roots return false and leave r unchanged.
            if (tmp > 0.0)
            {
                if (bPlus)
                {
                    // There is no guard for a == 0, so a linear equation divides by zero here and
                    // yields an infinite or NaN root.
                    r = (-b + Math.Sqrt(tmp)) / (2.0 * a);
                }
                else
                {
                    r = (-b - Math.Sqrt(tmp)) / (2.0 * a);
                }

                bRet = true;
            }

            return bRet;
        }
        /// <summary>
        /// Calculates the interpolated f for a given x (y="f", x="x")
        /// </summary>
        /// <param name="x">
        /// X - argument for which function should be evaluated.
        /// </param>
        /// <param name="xsArr">
        /// Arguments. X-Array - might be also descending.
        /// </param>
        /// <param name="fsArr">
        /// Function values. Y-Array - might be also descending.
        /// </param>
        /// <param name="nLen">
        /// Length of the x-array.
        /// </param>
        /// <returns>
        /// Calculated interpolated y - value for the given x value
        /// </returns>
        public static double LinearInterpolation(double x, ref double[] xsArr, ref double[] fsArr, int nLen)
        {
            double f = 0.0;

            // With exactly two points the single segment is used for both interpolation and
            // extrapolation. With nLen below 2 the result stays 0.0.
            if (nLen == 2)
            {
                f = (((fsArr[1] - fsArr[0]) / (xsArr[1] - xsArr[0])) * (x - xsArr[0])) + fsArr[0];
            }
            else if (nLen > 2)
            {
                // Exact hits on either end return the table value directly, so no division by a
                // segment width is needed.
                if (x == xsArr[0])
                {
                    return fsArr[0];
                }
                else if (x == xsArr[nLen - 1])
                {
                    return fsArr[nLen - 1];
                }

                double x1 = 0;
                double x2 = 0;
                double f1 = 0;
                double f2 = 0;

                // Equal first and last x means the direction cannot be told, so the first value is
                // returned as a constant.
                if (xsArr[0] == xsArr[nLen - 1])
                {
                    return fsArr[0];
                }

                bool bOuterBounds = false;
                // Direction is taken from the end points only, so the table is assumed to be
                // monotonic throughout.
                bool bAscending = xsArr[0] < xsArr[nLen - 1];

                // Outside the table range, the nearest end segment is extended linearly. Example:
                // xs {0,1,2}, fs {0,10,20}, x=3 uses segment 1..2 and gives 30.
                if (bAscending)
                {
                    if (x < xsArr[0])
                    {
                        // x is not within x-array bounds.
                        // create scope for extrapolation first element
                        bOuterBounds = true;
                        x1 = xsArr[0];
                        f1 = fsArr[0];
                        x2 = xsArr[1];
                        f2 = fsArr[1];
                    }
                    else if (x > xsArr[nLen - 1])
                    {
                        // x is not within x-array bounds.
                        // create scope for extrapolation last element.
                        bOuterBounds = true;
                        x1 = xsArr[nLen - 2];
                        f1 = fsArr[nLen - 2];
                        x2 = xsArr[nLen - 1];
                        f2 = fsArr[nLen - 1];
                    }
                }
                else
                {
                    if (x > xsArr[0])
                    {
                        // x is not within x-array bounds.
                        // create scope for extrapolation first element
                        bOuterBounds = true;
                        x1 = xsArr[0];
                        f1 = fsArr[0];
                        x2 = xsArr[1];
                        f2 = fsArr[1];
                    }
                    else if (x < xsArr[nLen - 1])
                    {
                        // x is not within x-array bounds.
                        // create scope for extrapolation last element.
                        bOuterBounds = true;
                        x1 = xsArr[nLen - 2];
                        f1 = fsArr[nLen - 2];
                        x2 = xsArr[nLen - 1];
                        f2 = fsArr[nLen - 1];
                    }
                }

                if (!bOuterBounds)
                {
                    // get bounds within arrays to proper interpolation
                    int startIndex = 0;
                    int endIndex = nLen - 1;

                    int middle = (startIndex + endIndex) / 2;

                    // Bisection keeps middle-1 and middle+1 inside the array, so the neighbour
                    // checks below never index out of range.
                    while (startIndex <= endIndex && middle + 1 <= nLen - 1 && middle - 1 >= 0)
                    {
                        middle = (startIndex + endIndex) / 2;

                        // Each step either returns an exact table value, brackets x between middle
                        // and one neighbour, or narrows the search half.
                        if (x == xsArr[middle])
                        {
                            return fsArr[middle];
                        }

                        if (bAscending)
                        {
                            if (xsArr[middle] < x)
                            {
                                // check next element
                                if (xsArr[middle + 1] == x)
                                {
                                    return fsArr[middle + 1];
                                }
                                else if (xsArr[middle + 1] > x)
                                {
                                    // middle and middle+1 is bound
                                    x1 = xsArr[middle];
                                    f1 = fsArr[middle];
                                    x2 = xsArr[middle + 1];
                                    f2 = fsArr[middle + 1];
                                    break;
                                }
                                else
                                {
                                    startIndex = middle + 1;
                                }
                            }
                            else
                            {
                                // check prior element
                                if (xsArr[middle - 1] == x)
                                {
                                    return fsArr[middle - 1];
                                }
                                else if (xsArr[middle - 1] < x)
                                {
                                    // middle-1 and middle is bound
                                    x1 = xsArr[middle - 1];
                                    f1 = fsArr[middle - 1];
                                    x2 = xsArr[middle];
                                    f2 = fsArr[middle];
                                    break;
                                }
                                else
                                {
                                    endIndex = middle - 1;
                                }
                            }
                        }
                        else
                        {
                            if (xsArr[middle] < x)
                            {
                                // check prior element
                                if (xsArr[middle - 1] == x)
                                {
                                    return fsArr[middle - 1];
                                }
                                else if (xsArr[middle - 1] > x)
                                {
                                    // middle-1 and middle is bound
                                    x1 = xsArr[middle - 1];
                                    f1 = fsArr[middle - 1];
                                    x2 = xsArr[middle];
                                    f2 = fsArr[middle];
                                    break;
                                }
                                else
                                {
                                    endIndex = middle - 1;
                                }
                            }
                            else
                            {
                                // check next element
                                if (xsArr[middle + 1] == x)
                                {
                                    return fsArr[middle + 1];
                                }
                                else if (xsArr[middle + 1] < x)
                                {
                                    // middle and middle+1 is bound
                                    x1 = xsArr[middle];
                                    f1 = fsArr[middle];
                                    x2 = xsArr[middle + 1];
                                    f2 = fsArr[middle + 1];
                                    break;
                                }
                                else
                                {
                                    startIndex = middle + 1;
                                }
                            }
                        }
                    }
                }

                // Equal neighbouring x values would divide by zero in the formula below, so they
                // are rejected instead.
                if (x2 == x1)
                {
                    throw new InvalidOperationException("The neigbouring members in array should not be the same.");
                }

                // Straight-line formula through (x1,f1) and (x2,f2). Example: x1=1, f1=10, x2=2,
                // f2=20, x=1.5 gives 15.
                f = (((f2 - f1) / (x2 - x1)) * (x - x1)) + f1;
            }

            return f;
        }

        /// <summary>
        /// Approximation of a function by a polynomial with the method of least mean square.
        /// </summary>
        /// <param name="degree">The highest exponent to which the variable of the approximation polynomial is increased.</param>
        /// <param name="sampleSize">The number of given function oberstvalues that should be approximated.</param>
        /// <param name="bSetNullIntersection">Should approximation be buildt with constant term = 0?</param>
        /// <param name="xsArr"> X - values of already given function. Each x-value must have a proper f-value.</param>
        /// <param name="fsArr">Y - values of already given function. Each f-value must have a proper x-value.</param>
        /// <param name="coeffArr">Coefficients of the approximation polynom.</param>
        public static void PolynomialLeastMeanSqureApproximation(
            int degree,
            int sampleSize,
            bool bSetNullIntersection,
            ref double[] xsArr,
            ref double[] fsArr,
            ref double[]coeffArr)
        {
            // The number of unknowns is degree + 1. When the constant term is forced to zero, the
            // x^0 unknown is dropped, leaving degree unknowns.
            int approximationsPointNumber = degree + 1;            
            
            if (bSetNullIntersection)
            {
                approximationsPointNumber = degree;
            }
           
            // The extra last column holds the right-hand side, making this an augmented matrix for
            // the normal equations.
            int matrixCol = approximationsPointNumber + 1;
            double[,] matrix = new double[approximationsPointNumber, matrixCol];
            
            for (int i = 0; i < approximationsPointNumber; i++)
            {
                for (int j = i; j < approximationsPointNumber; j++)
                {
                    matrix[i, j] = 0.0;
                    for (int k = 0; k < sampleSize; k++)
                    {
                       // Entry (i,j) is the sum of x^(2*degree-i-j). Row and column 0 therefore
                       // belong to the highest power, so coefficients come out highest power
                       // first.
                       matrix[i, j] += Math.Pow(xsArr[k], 2 * degree - i - j);
                    }
                }
            }
            
            
            // The normal-equation matrix is symmetric, so only the upper triangle was summed and
            // it is mirrored here.
            for (int i = 1; i < approximationsPointNumber; i++)
            {
                for (int j = 0; j <= i - 1; j++)
                {
                    matrix[i, j] = matrix[j, i];
                }
            }
            
            
            for (int i = 0; i < approximationsPointNumber; i++)
            {
                matrix[i, matrixCol - 1] = 0.0;
                for (int j = 0; j < sampleSize; j++)
                {
                    // The right-hand side is the sum of f*x^(degree-i), matching the power
                    // ordering of the rows.
                    matrix[i, matrixCol - 1] += fsArr[j] * Math.Pow(xsArr[j], degree - i);
                }
            }
            
            int n = approximationsPointNumber;
            // Gaussian elimination without pivoting. A zero pivot, such as all x equal or fewer
            // samples than unknowns, produces infinities or NaN.
            for (int j = 0; j < n - 1; j++)
            {
                for (int i = j + 1; i < n; i++)
                {
                    double d = (matrix[i, j] / matrix[j, j]);
                    for (int k = j + 1; k <= n; k++)
                    {
                        matrix[i, k] = matrix[i, k] - d * matrix[j, k];
                    }
                }
            }
            
            // Back substitution leaves the solution in the last column, from the lowest row
            // upwards.
            matrix[n - 1, n] = matrix[n - 1, n] / matrix[n - 1, n - 1];
            for (int j = n - 2; j >= 0; j--)
            {
                for (int k = j + 1; k < n; k++)
                {
                    matrix[j, n] = matrix[j, n] - matrix[j, k] * matrix[k, n];
                }
                matrix[j, n] = matrix[j, n] / matrix[j, j];
            }

            // coeffArr must hold at least n entries. coeffArr[0] is the x^degree coefficient. With
            // bSetNullIntersection the constant term is absent and coeffArr[degree] is not
            // written.
            for (int i = 0; i < n; i++)
            {
                coeffArr[i] = matrix[i, n];
            }
        }
        #endregion
    }
}
