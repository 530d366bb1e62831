/*
 * Turns filter roots into monic quadratics and multiplies sections into one polynomial.
 * RootsToPoly and GetQuadPoly pair roots and store each pair as a column of a 3-row array
 * (constant, linear, leading 1). GetBigPolynomial multiplies section columns through
 * MultiplyPolynomial. Low-pass and high-pass sections count as degree 2, other filter types as
 * degree 4.
 */
using System;
using System.Windows.Forms;
using System.Numerics;

namespace TwinCAT.Measurement.FilterDesigner
{
	/// <summary>
	/// Poly. Contains routines to convert polynomial roots to coeffecients.
	/// </summary>
	public class Poly
	{
		#region Static Methods

	/// <summary>
	/// Root i pairs with a later root j when i's imaginary part equals the magnitude of j's. This
	/// matches a conjugate pair with the nonnegative member first, and also matches two real roots.
	/// The pair fills column p with 1, -(r1 + r2) and r1·r2. Example: -1 + 2i with -1 - 2i gives 1,
	/// 2, 5.
	/// </summary>
	public static float[,] RootsToPoly(float[,] roots, int filterorder, int filtersections)
	{
		
	float[,] quadpoly = new float[3, filtersections];
	int[] vectornum = new int[filtersections];

	Complex firstpolefor, secondpolefor;

	int p = 0;

	for (int i = 0; i < filterorder; i++)
	{
		firstpolefor = new Complex(Convert.ToDouble(roots[i, 0]), Convert.ToDouble(roots[i, 1]));

		for (int j = i + 1; j < filterorder; j++)
		{

			for (int t = 0; t < System.Math.Max(1, filtersections / 2); t++)
			{
				if ((vectornum[t] == j | vectornum[t] == i) & i > 0)
				{
					break;
				}

				secondpolefor = new Complex(Convert.ToDouble(roots[j, 0]), Convert.ToDouble(roots[j, 1]));

				if (firstpolefor.Imaginary == System.Math.Abs(secondpolefor.Imaginary))
				{
					Complex a = Complex.Add(-firstpolefor, -secondpolefor);
					Complex b = Complex.Multiply(-firstpolefor, -secondpolefor);
					quadpoly[2, p] = 1;
					quadpoly[1, p] = (float)a.Real;
					quadpoly[0, p] = (float)b.Real;
					vectornum[p] = j;
					p++;

					break;
				}

			}
		}

	}
	return quadpoly;
}

    /// <summary>
    /// Convolves poly1 (indices 0 to polyorder) with poly2 (indices 0 to degree) into a new
    /// 80-entry array; [1,1,0] times [1,1,0] with polyorder 2 gives 1, 2, 1.
    /// </summary>
    public static double[] MultiplyPolynomial(double[] poly1, double[] poly2, int polyorder, FilterType filtertype)
		{
			double[] Polyvector = new double[80] ;			
			int degree;
            if (filtertype == FilterType.LowPass | filtertype == FilterType.HighPass)
            {
                degree = 2;
            }
            else
                degree = 4;

			for (int i = polyorder; i >= 0; i--)
			{
				for (int j = degree; j >= 0; j--)
				{
					Polyvector[i + j] += poly1[i] * poly2[j];
				}
			}
			return Polyvector;
		}


		public static void GetQuadPoly(double[,] roots, double[,] quadpoly, int filterorder, int filtersection)
		{
			int i, j, k;

			Complex[] normroots = new Complex[4];


			// A complex root 0 pairs with the first later root whose real part is within 1e-5 and
			// whose imaginary part, added to root 0's, is at most 1e-5. A real root 0 with a
			// complex root 1 pairs root 1 with root 2, or else with root 3. Two leading real roots
			// keep their order.
			if (roots[0, 1] != 0)
			{

				normroots[0] = new Complex(roots[0, 0], roots[0, 1]);

				for (i = 1; i <= 3; i++)
				{
					if ((System.Math.Abs(normroots[0].Real - roots[i, 0]) <= 0.00001) && (normroots[0].Imaginary + roots[i, 1] <= 0.00001))
					{
						normroots[1] = new Complex(roots[i, 0], roots[i, 1]);

						if (i == 1)
						{
							j = 2; k = 3;
						}
						else if (i == 2)
						{
							j = 1; k = 3;
						}
						else
						{
							j = 1; k = 2;
						}

						normroots[2] = new Complex(roots[j, 0], roots[j, 1]);
						normroots[3] = new Complex(roots[k, 0], roots[k, 1]);
						break;
					}

				}

			}
			//Indicates #1 root is real...
			else if (roots[1, 1] != 0)
			{

				normroots[0] = new Complex(roots[1, 0], roots[1, 1]);
				if (System.Math.Abs(normroots[0].Real - roots[2, 0]) <= 0.0000000001)
				{
					normroots[1] = new Complex(roots[2, 0], roots[2, 1]);
					normroots[2] = new Complex(roots[0, 0], roots[0, 1]);
					normroots[3] = new Complex(roots[3, 0], roots[3, 1]);
				}
				else
				{
					normroots[1] = new Complex(roots[3, 0], roots[3, 1]);
					normroots[2] = new Complex(roots[0, 0], roots[0, 1]);
					normroots[3] = new Complex(roots[2, 0], roots[2, 1]);
				}

			}
			else
			{
				normroots[0] = new Complex(roots[0, 0], roots[0, 1]);
				normroots[1] = new Complex(roots[1, 0], roots[1, 1]);
				normroots[2] = new Complex(roots[2, 0], roots[2, 1]);
				normroots[3] = new Complex(roots[3, 0], roots[3, 1]);

			}

			Complex normpoly = Complex.Add(-normroots[0], -normroots[1]);
			Complex normpoly1 = Complex.Multiply(-normroots[0], -normroots[1]);
			// Odd orders fill columns 2s - 1 and 2s for section s, even orders fill 2s and 2s + 1.
			if (filterorder % 2 != 0)
			{
				quadpoly[2, filtersection * 2 - 1] = 1;
				quadpoly[1, filtersection * 2 - 1] = (float)normpoly.Real;
				quadpoly[0, filtersection * 2 - 1] = (float)normpoly1.Real;

				normpoly = Complex.Add(-normroots[2], -normroots[3]);
				normpoly1 = Complex.Multiply(-normroots[2], -normroots[3]);
				quadpoly[2, filtersection * 2] = 1;
				quadpoly[1, filtersection * 2] = (float)normpoly.Real;
				quadpoly[0, filtersection * 2] = (float)normpoly1.Real;

			}
			else
			{

				quadpoly[2, filtersection * 2] = 1;
				quadpoly[1, filtersection * 2] = (float)normpoly.Real;
				quadpoly[0, filtersection * 2] = (float)normpoly1.Real;

				normpoly = Complex.Add(-normroots[2], -normroots[3]);
				normpoly1 = Complex.Multiply(-normroots[2], -normroots[3]);
				quadpoly[2, filtersection * 2 + 1] = 1;
				quadpoly[1, filtersection * 2 + 1] = (float)normpoly.Real;
				quadpoly[0, filtersection * 2 + 1] = (float)normpoly1.Real;

			}
		}

		/// <summary>
		/// Each step multiplies the running product by column i + 1, passing degree·(i + 1) as its
		/// order, so two degree-2 sections give order 4. One section copies column 0, and zero
		/// sections return zeros.
		/// </summary>
		public static double[] GetBigPolynomial( double[,] polyin, FilterType filtertype, int maxsections)
		{
			double[] Aarray = new double[20];
			double[] Barray = new double[20];
			int degree;
			if (filtertype == FilterType.LowPass | filtertype == FilterType.HighPass)
				degree = 2;
			else
				degree = 4;

			double[] sumpoly = new double[20];
			if (maxsections == 1)
			{
				for (int j = degree; j >= 0; j--)
					sumpoly[j] = polyin[j, 0];
			}

			for (int i = 0; i < maxsections-1; i++)
			{
				for (int j = degree; j >= 0; j--)
				{
					if(i==0)
						Aarray[j] = polyin[j,i];
					Barray[j] = polyin[j,i+1];
				}
				sumpoly = MultiplyPolynomial(Aarray, Barray,degree+i*degree, filtertype);
				Aarray = sumpoly;
			}
			return sumpoly;
		}

		#endregion
	}
}
