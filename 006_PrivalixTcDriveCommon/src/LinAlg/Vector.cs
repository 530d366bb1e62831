using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Privalix.TcDriveCommon.Exceptions;

namespace Privalix.TcDriveCommon.LinAlg
{
  /// <summary>
  /// A column vector: a matrix with one column. Like the matrix, the instance methods change the
  /// vector itself and return it; the static methods and the operators work on copies.
  /// </summary>
  public class Vector : Matrix, IEnumerable<double>
  {
    /// <summary>Creates a vector of n zeros.</summary>
    public Vector(int n) : this(n, 0.0) { }

    /// <summary>Creates a vector of n elements set to a value.</summary>
    public Vector(int n, double value) : base((uint)Math.Max(n, 0), 1u, value) { }

    /// <summary>Creates a vector of n elements set to a value.</summary>
    public Vector(uint n, double value = 0) : base(n, 1u, value) { }

    /// <summary>Creates a vector with a copy of the values.</summary>
    public Vector(params double[] values) : base((uint)values.Length, 1u)
    {
      Array.Copy(values, matrix, values.Length);
    }

    /// <summary>Creates a vector with the values of a sequence.</summary>
    public Vector(IEnumerable<double> values) : this(values.ToArray()) { }

    /// <summary>Creates a copy of a vector.</summary>
    public Vector(Vector vec) : this(vec.matrix) { }

    /// <summary>Creates a vector of all elements of a matrix (column after column).</summary>
    public Vector(Matrix mat) : this(mat.Values) { }

    public static implicit operator Vector(double[] v) { return new Vector(v); }

    /// <summary>The number of elements.</summary>
    public int Size { get { return matrix.Length; } }

    /// <summary>The number of elements.</summary>
    public int Length { get { return matrix.Length; } }

    /// <summary>Gets or sets the i-th element (counting from zero).</summary>
    public new double this[int i]
    {
      get
      {
        if (i < 0 || i >= matrix.Length)
          throw new SizeException(string.Format("Cannot access the {0}-th element of a vector of size {1}.", i, matrix.Length), "TcDriveCommon");
        return matrix[i];
      }
      set
      {
        if (i < 0 || i >= matrix.Length)
          throw new SizeException(string.Format("Cannot access the {0}-th element of a vector of size {1}.", i, matrix.Length), "TcDriveCommon");
        matrix[i] = value;
      }
    }

    public IEnumerator<double> GetEnumerator() { return ((IEnumerable<double>)matrix).GetEnumerator(); }

    IEnumerator IEnumerable.GetEnumerator() { return matrix.GetEnumerator(); }

    #region Element functions
    /// <summary>The sum of all elements.</summary>
    public double sum()
    {
      double s = 0;
      foreach (var v in matrix)
        s += v;
      return s;
    }

    /// <summary>The index of the first largest element.</summary>
    public new int max() { return base.max().Item1; }

    public new Vector abs() { base.abs(); return this; }
    public new Vector neg() { base.neg(); return this; }
    public new Vector log() { base.log(); return this; }
    public new Vector add(double x) { base.add(x); return this; }
    public new Vector mult(double x) { base.mult(x); return this; }
    public static Vector neg(Vector x) { return new Vector(x).neg(); }

    /// <summary>Indices of the elements for which the condition holds, in ascending order.</summary>
    public Vector find(Func<double, bool> condition)
    {
      var res = new List<double>();
      for (int i = 0; i < matrix.Length; i++)
        if (condition(matrix[i]))
          res.Add(i);
      return new Vector(res.ToArray());
    }

    /// <summary>Indices of the first (forward) or last (backward) count elements for which the condition holds.</summary>
    public Vector find(Func<double, bool> condition, int count, SearchDirection direction)
    {
      var res = new List<double>();
      for (int k = 0; k < matrix.Length && res.Count < count; k++)
      {
        int i = direction == SearchDirection.FORWARD ? k : matrix.Length - 1 - k;
        if (condition(matrix[i]))
          res.Add(i);
      }
      return new Vector(res.ToArray());
    }
    #endregion

    #region Slices and order
    /// <summary>
    /// Returns a copy of the elements from index 'from' to index 'to', both included; a negative
    /// 'to' counts from the end, so -1 is the last element. A start behind the end gives an empty
    /// vector.
    /// </summary>
    public Vector slice(int from, int to = -1)
    {
      if (to < 0)
        to += Size;
      if (from < 0 || from > Size || to >= Size)
        throw new SizeException(string.Format("Cannot slice the elements {0} to {1} of a vector of size {2}.", from, to, Size), "TcDriveCommon");
      var res = new Vector(Math.Max(to - from + 1, 0));
      Array.Copy(matrix, from, res.matrix, 0, res.Size);
      return res;
    }

    /// <summary>Overwrites the elements from index 'start' with the values of 'slice'.</summary>
    public void setSlice(int start, Vector slice)
    {
      if (start < 0 || start + slice.Size > Size)
        throw new SizeException(string.Format("Cannot set {0} elements from index {1} of a vector of size {2}.", slice.Size, start, Size), "TcDriveCommon");
      Array.Copy(slice.matrix, 0, matrix, start, slice.Size);
    }

    /// <summary>Sorts the elements in ascending order.</summary>
    public Vector sort()
    {
      Array.Sort(matrix);
      return this;
    }

    /// <summary>Sorts the elements in ascending order; 'order' gets the old index of each sorted element.</summary>
    public Vector sort(out Vector order)
    {
      var idx = Enumerable.Range(0, Size).OrderBy(i => matrix[i]).ToArray();
      order = new Vector(idx.Select(i => (double)i).ToArray());
      return orderBy(order);
    }

    /// <summary>Reorders the elements: element i becomes the old element order[i].</summary>
    public Vector orderBy(Vector order)
    {
      if (order.Size != Size)
        throw new SizeException(string.Format("Cannot order a vector of size {0} by {1} indices.", Size, order.Size), "TcDriveCommon");
      var old = (double[])matrix.Clone();
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] = old[(int)order[i]];
      return this;
    }

    public static Vector orderBy(Vector x, Vector order) { return new Vector(x).orderBy(order); }

    /// <summary>n equally spaced values from a to b, both included.</summary>
    public static Vector linspace(double a, double b, uint n)
    {
      var res = new Vector(n);
      for (int i = 0; i < n; i++)
        res.matrix[i] = n == 1 ? b : a + (b - a) * i / (n - 1);
      return res;
    }

    /// <summary>Joins the vectors one after the other into one vector.</summary>
    public static Vector StackVectors(List<Vector> vecs)
    {
      return new Vector(vecs.SelectMany(v => v.matrix).ToArray());
    }
    #endregion

    #region Curves
    /// <summary>
    /// The first crossing of the polyline (x1, y1) with the polyline (x2, y2) as [x, y], or null.
    /// </summary>
    public static Vector calcIntersection(Vector x1, Vector y1, Vector x2, Vector y2)
    {
      return calcIntersection(x1, y1, x2, y2, out int i1, out int i2);
    }

    /// <summary>
    /// The first crossing as [x, y], searched from the segments start1 and start2 on; null if the
    /// polylines do not cross.
    /// </summary>
    public static Vector calcIntersection(Vector x1, Vector y1, Vector x2, Vector y2, int start1, int start2)
    {
      return calcIntersection(x1, y1, x2, y2, out int i1, out int i2, start1, start2);
    }

    /// <summary>
    /// The first crossing of the polyline (x1, y1) with the polyline (x2, y2) as [x, y], or null.
    /// The segments are searched in the order of the first polyline from segment start1 and of
    /// the second from segment start2; seg1 and seg2 get the indices of the crossing segments
    /// (segment k joins the points k and k + 1), or -1.
    /// </summary>
    public static Vector calcIntersection(Vector x1, Vector y1, Vector x2, Vector y2, out int seg1, out int seg2, int start1 = 0, int start2 = 0)
    {
      if (x1.Size != y1.Size || x2.Size != y2.Size)
        throw new SizeException("The x and y vectors of a curve must be of the same size.", "TcDriveCommon");
      for (int i = Math.Max(start1, 0); i < x1.Size - 1; i++)
      {
        for (int j = Math.Max(start2, 0); j < x2.Size - 1; j++)
        {
          // Solves p + t * r = q + u * s for the two segments.
          double rx = x1[i + 1] - x1[i], ry = y1[i + 1] - y1[i];
          double sx = x2[j + 1] - x2[j], sy = y2[j + 1] - y2[j];
          double den = rx * sy - ry * sx;
          if (den == 0)
            continue;
          double qx = x2[j] - x1[i], qy = y2[j] - y1[i];
          double t = (qx * sy - qy * sx) / den;
          double u = (qx * ry - qy * rx) / den;
          if (t >= 0 && t <= 1 && u >= 0 && u <= 1)
          {
            seg1 = i;
            seg2 = j;
            return new Vector(new[] { x1[i] + t * rx, y1[i] + t * ry });
          }
        }
      }
      seg1 = -1;
      seg2 = -1;
      return null;
    }

    /// <summary>
    /// The y value of a curve at x by linear interpolation; the x values must rise or fall
    /// strictly, and x must lie within them.
    /// </summary>
    public static double getValueFromStrictlyMonotonCurve(double x, Vector xs, Vector ys)
    {
      if (xs.Size != ys.Size || xs.Size < 2)
        throw new SizeException("A curve needs x and y vectors of the same size with at least two points.", "TcDriveCommon");
      double dir = Math.Sign(xs[xs.Size - 1] - xs[0]);
      for (int i = 0; i < xs.Size - 1; i++)
        if ((xs[i + 1] - xs[i]) * dir <= 0)
          throw new ArgumentException("The x values of the curve are not strictly monoton.");
      for (int i = 0; i < xs.Size - 1; i++)
        if ((x - xs[i]) * dir >= 0 && (xs[i + 1] - x) * dir >= 0)
          return ys[i] + (ys[i + 1] - ys[i]) * (x - xs[i]) / (xs[i + 1] - xs[i]);
      throw new ArgumentOutOfRangeException(nameof(x), x, "The value lies outside of the curve.");
    }
    #endregion

    #region Linear equations
    /// <summary>
    /// Solves A * x = b with the LU decomposition of A (see Matrix.luDecomposition: P * A = L * U,
    /// where P holds the row scaling and the row swaps); this vector is b and gets the solution.
    /// </summary>
    public Vector forwBackwInsertLUdec(Matrix LU, Matrix P)
    {
      int n = LU.NrRows;
      if (Size != n || P.NrRows != n)
        throw new SizeException(string.Format("Cannot solve a system of size {0} for a vector of size {1}.", n, Size), "TcDriveCommon");
      var y = new Vector((P * this).Values);
      for (int i = 0; i < n; i++)          // forward: L has a unit diagonal
        for (int j = 0; j < i; j++)
          y.matrix[i] -= LU[i, j] * y.matrix[j];
      for (int i = n - 1; i >= 0; i--)     // backward with U
      {
        for (int j = i + 1; j < n; j++)
          y.matrix[i] -= LU[i, j] * y.matrix[j];
        y.matrix[i] /= LU[i, i];
      }
      Array.Copy(y.matrix, matrix, n);
      return this;
    }

    public static Vector forwBackwInsertLUdec(Matrix LU, Matrix P, Vector b) { return new Vector(b).forwBackwInsertLUdec(LU, P); }

    /// <summary>
    /// Solves A * x = b with the Cholesky decomposition A = L * L' (lower triangle of L); this
    /// vector is b and gets the solution.
    /// </summary>
    public Vector forwBackwInsertCholesky(Matrix L)
    {
      int n = L.NrRows;
      if (Size != n)
        throw new SizeException(string.Format("Cannot solve a system of size {0} for a vector of size {1}.", n, Size), "TcDriveCommon");
      for (int i = 0; i < n; i++)          // forward with L
      {
        for (int j = 0; j < i; j++)
          matrix[i] -= L[i, j] * matrix[j];
        matrix[i] /= L[i, i];
      }
      for (int i = n - 1; i >= 0; i--)     // backward with L'
      {
        for (int j = i + 1; j < n; j++)
          matrix[i] -= L[j, i] * matrix[j];
        matrix[i] /= L[i, i];
      }
      return this;
    }

    public static Vector forwBackwInsertCholesky(Matrix L, Vector b) { return new Vector(b).forwBackwInsertCholesky(L); }

    /// <summary>The vector as a new row matrix (x' in x' * x); the vector stays a column.</summary>
    public new Matrix transpose() { return Matrix.transpose(this); }
    #endregion

    #region Operators
    public static Vector operator +(Vector x, Vector y) { return (Vector)new Vector(x).add(y); }
    public static Vector operator +(Vector x, double y) { return new Vector(x).add(y); }
    public static Vector operator -(Vector x, Vector y) { return (Vector)new Vector(x).sub(y); }
    public static Vector operator *(Vector x, double y) { return new Vector(x).mult(y); }
    public static Vector operator *(double x, Vector y) { return new Vector(y).mult(x); }
    public static Vector operator /(Vector x, double y) { return (Vector)new Vector(x).div(y); }

    /// <summary>The product of a matrix with a column vector.</summary>
    public static Vector operator *(Matrix x, Vector y) { return new Vector(x * (Matrix)y); }
    #endregion
  }
}
