using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Exceptions;

namespace Privalix.TcDriveCommon.LinAlg
{
  /// <summary>
  /// A general class for matrices.
  /// </summary>
  public class Matrix : IEquatable<Matrix>
  {
    /// <summary>The data of the matrix stores column first.</summary>
    protected double[] matrix;
    /// <summary>The number of rows of the matrix.</summary>
    protected int rows;
    /// <summary>The number of columns of the matrix.</summary>
    protected int cols;


    /// <summary>
    /// Creates a new matrix and initializes the elements (if wanted) with a value.
    /// </summary>
    /// <param name="nrRows">The number of rows of the new matrix.</param>
    /// <param name="nrCols">The number of columns of the new matrix.</param>
    /// <param name="value">The initializing value.</param>
    public Matrix(uint nrRows, uint nrCols, double value = 0)
    {
      // Zero sizes are not rejected here, unlike in the int overload.
      matrix = new double[nrRows * nrCols];
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] = value;
      rows = (int)nrRows;
      cols = (int)nrCols;
    }

    /// <summary>
    /// Creates a new matrix and initializes the elements (if wanted) with a value.
    /// </summary>
    /// <param name="nrRows">The number of rows of the new matrix.</param>
    /// <param name="nrCols">The number of columns of the new matrix.</param>
    /// <param name="value">The initializing value.</param>
    public Matrix(int nrRows, int nrCols, double value = 0)
    {
      if (nrRows <= 0)
        throw new SizeException(string.Format("Cannot initialize a matrix with row size {0}.", nrRows));
      if (nrCols <= 0)
        throw new SizeException(string.Format("Cannot initialize a matrix with column size {0}.", nrCols));
      matrix = new double[nrRows * nrCols];
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] = value;
      rows = nrRows;
      cols = nrCols;
    }

    /// <summary>
    /// Creates a new matrix and initializes it with the values from an array.
    /// </summary>
    /// <param name="nrRows">The number of rows to which the array will mapped.</param>
    /// <param name="nrCols">The number of columns to which the array will be mapped.</param>
    /// <param name="value">The array of values which will set the matrix.</param>
    public Matrix(int nrRows, int nrCols, double[] value)
    {
      // The array is read in column-major order. For example, with 2 rows, {1, 2, 3, 4} gives [1
      // 3; 2 4].
      if (nrRows * nrCols != value.Length)
        throw new SizeException(string.Format("Cannot initialize a matrix of size [{0},{1}] which has {2} values with an array of {3} values.", 
                                              nrRows, nrCols, nrRows * nrCols, value.Length));
      matrix = new double[value.Length];
      Array.Copy(value, matrix, value.Length);
      cols = nrCols;
      rows = nrRows;
    }

    /// <summary>
    /// Creates a copy of existing matrix.
    /// </summary>
    /// <param name="mat">The matrix to copy from.</param>
    public Matrix(Matrix mat)
    {
      matrix = new double[mat.matrix.Length];
      Array.Copy(mat.matrix, matrix, mat.matrix.Length);
      cols = mat.cols;
      rows = mat.rows;
    }

    /// <summary>
    /// Creates a new matrix and initializes it with the values from an array.
    /// </summary>
    /// <param name="v">The array of values which will set the matrix.</param>
    public Matrix(double[][] v)
    {
      // The first inner array sets the column count, and every other row must have the same
      // length.
      matrix = new double[v.Length * v[0].Length];
      cols = v[0].Length;
      rows = v.Length;
      for (int i = 0; i < rows; i++)
      {
        if (v[i].Length != cols)
          throw new SizeException("The array to which the matrix will be set does not have always the same row length");
        for (int j = 0; j < cols; j++)
          this[i, j] = v[i][j];
      }
    }

    /// <summary>
    /// This converts a double array of double arrays implicitly to a matrix. 
    /// It is required for the creation of default matrix variables in the EmbeddedObject 
    /// language they will be instantiated from double[][] arrays.
    /// </summary>
    /// <param name="v">The array of values which will set the matrix.</param>
    /// <returns>The matrix.</returns>
    public static implicit operator Matrix(double[][] v) { return new Matrix(v); }

    /// <summary>
    /// Compares two matrices, if they are identical.
    /// </summary>
    /// <param name="obj">The matrix to compare.</param>
    /// <returns>True if both matrices are identical, false if not.</returns>
    public override bool Equals(object obj) { return Equals(obj as Matrix); }

    /// <summary>
    /// Compares two matrices, if they are identical.
    /// </summary>
    /// <param name="other">The matrix to compare.</param>
    /// <returns>True if both matrices are identical, false if not.</returns>
    public bool Equals(Matrix other)
    {
      // double.Equals treats NaN as equal to NaN, so matrices that contain NaN in the same places
      // compare equal.
      if (other == null)
        return false;
      if (NrRows != other.NrRows || NrCols != other.NrCols)
        return false;
      bool isEqual = true;
      for (int i = 0; i < matrix.Length; i++)
        isEqual = isEqual && matrix[i].Equals(other.matrix[i]);
      return isEqual;
    }

    /// <summary>Returns a simple hashcode produced from the number of rows and columns of the matrix.</summary>
    /// <returns>A simple hashcode.</returns>
    public override int GetHashCode()
    {
      // Only the shape is hashed, so equal matrices always share a hash. The hash changes when
      // transpose or mult changes the shape.
      return 7919 * NrCols + 6143 * NrRows;
    }

    /// <summary>Returns the string representation of the matrix which correspond to the values in the given format.</summary>
    /// <returns>Returns a string representing the matrix in the given format.</returns>
    public override string ToString()
    {
      return ToString(CultureInfo.CurrentCulture);
    }

    /// <summary>Returns the string representation of the matrix which correspond to the values in the given format.</summary>
    /// <param name="format">The format which is asked.</param>
    /// <returns>Returns a string representation of the matrix in the given format.</returns>
    public string ToString(IFormatProvider format)
    {
      // The format is "[1 2|3 4]": elements are separated by spaces and rows by '|'.
      var retstr = "[";
      for (int i = 0; i < NrRows; i++)
      {
        retstr += this[i, 0].ToString(format);
        for (int j = 1; j < NrCols; j++)
          retstr += " " + this[i, j].ToString(format);
        if (i < NrRows - 1)
          retstr += "|";
      }
      retstr += "]";
      return retstr;
    }

		/// <summary>Returns the matrix in which every element is 1.</summary>
    /// <param name="nrRows">The number of rows.</param>
    /// <param name="nrCols">The number of columns.</param>
    /// <returns>A matrix with one at every element and represented by the informations.</returns>
    public static Matrix Ones(int nrRows, int nrCols) { return new Matrix(nrRows, nrCols, 1); }

		/// <summary>Returns the zero matrix.</summary>
    /// <param name="nrRows">The number of rows.</param>
    /// <param name="nrCols">The number of columns.</param>
    /// <returns>A matrix with zero at every element and represented by the informations.</returns>
    public static Matrix Zeros(int nrRows, int nrCols) { return new Matrix(nrRows, nrCols, 0); }

		/// <summary>
    /// Returns the identity matrix.
    /// </summary>
    /// <param name="nrRows">The number of rows.</param>
    /// <param name="nrCols">The number of columns.</param>
    /// <returns>A matrix with the values represented in the informations and which is eye.</returns>
    public static Matrix Eye(int nrRows, int nrCols)
    {
      Matrix mat = new Matrix(nrRows, nrCols, 0);
      // A non-square identity has ones only on the leading min(rows, cols) diagonal.
      int min = Math.Min(nrRows, nrCols);
      for (int i = 0; i < min; i++)
        mat[i, i] = 1;
      return mat;
    }

    /// <summary>
    /// Creates a matrix with a given diagonal.
    /// </summary>
    /// <param name="diag">The diagonal elements as array.</param>
    /// <returns>A quadratic matrix with the diagonal 'diag' and every other element is zero.</returns>
    public static Matrix Diag(double[] diag)
    {
      Matrix mat = new Matrix(diag.Length, diag.Length, 0);
      for (int r = 0; r < mat.rows; r++)
        mat[r, r] = diag[r];
      return mat;
    }

    #region ConstructorHelpFun
    /// <summary>
    /// Creates a new matrix by stacking a list of vectors.
    /// </summary>
    /// <param name="vecs">The list of vectors which should be stacked together.</param>
    /// <param name="dir">The direction in which the vectors will be interpreted.</param>
    /// <returns>A new matrix created from the list in which the vector will be interpretd in the
    /// matrixdirection 'dir'.</returns>
    public static Matrix StackVectors(List<Vector> vecs, MatrixDirection dir = MatrixDirection.Horizontal)
    {
      Matrix ret = null;
      // With Horizontal the vectors become columns, and with Vertical they become rows. Any other
      // direction returns null, and an empty list throws at vecs[0].
      if (dir == MatrixDirection.Horizontal)
      {
        ret = new Matrix(vecs[0].Size, vecs.Count);
        for (int i = 0; i < vecs.Count; i++)
        {
          if (vecs[i].Size != vecs[0].Size)
            throw new SizeException(string.Format("Cannot stack together a vector of length {0} with a vector of length" +
              "{1}.", vecs[i].Size, vecs[0].Size));
          ret.setCol(i, vecs[i]);
        }
      }
      else if (dir == MatrixDirection.Vertical)
      {
        ret = new Matrix(vecs.Count, vecs[0].Size);
        for (int i = 0; i < vecs.Count; i++)
        {
          if (vecs[i].Size != vecs[0].Size)
            throw new SizeException(string.Format("Cannot stack together a vector of length {0} with a vector of length" +
              "{1}.", vecs[i].Size, vecs[0].Size));
          ret.setRow(i, vecs[i]);
        }
      }
      return ret;
    }
    #endregion

    #region Properties
    /// <summary>Returns the number of rows of the matrix.</summary>
    /// <returns>The number of rows of the matrix</returns>
    public int NrRows
    {
      get { return rows; }
    }

    /// <summary>Returns the number of columns of the matrix.</summary>
    /// <returns>The number of columns of the matrix.</returns>
    public int NrCols
    {
      get { return cols; }
    }

    /// <summary>Gets the matrix values (only for compatibility with Vector-class).</summary>
    public double[] Values { get { return matrix; } }

    /// <summary>
    /// Tests if the matrix is a scalar representation.
    /// </summary>
    /// <returns>True if the matrix is a scalar.</returns>
    public bool isScalar() { return ((NrRows == 1) && (NrCols == 1)); }

    #endregion
    #region Indexer

    /// <summary>Gets or sets the values of the x-th row (counting from zero) of the matrix as a vector.</summary>
    /// <param name="x">The row index.</param>
    /// <returns>A vector of the x-th row.</returns>
    public Vector this[int x]
    {
      get
      {
        // Row elements lie rows apart in storage, at x + rows * i.
        if (x >= rows)
          throw new SizeException(string.Format("Cannot access the {0}-th row of a matrix of size [{1},{2}].", x, rows, cols));
        Vector v = new Vector(cols, 0);
        for (int i = 0; i < cols; i++)
          v[i] = matrix[x + rows * i];
        return v;
      }
      set
      {
        if (x >= rows)
          throw new SizeException(string.Format("Cannot access the {0}-th row of a matrix of size [{1},{2}].", x, rows, cols));
        // The vector must hold at least cols values. Its size is not compared with cols.
        for (int i = 0; i < cols; i++)
          matrix[x + rows * i] = value[i];
      }
    }

    /// <summary>Gets or sets a matrix element.</summary>
    /// <param name="x">The row index of the matrix (counting from zero).</param>
    /// <param name="y">The column index of the matrix (counting from zero).</param>
    /// <returns>The value of the matrix.</returns>
    public double this[int x, int y]
    {
      get
      {
        // Only the upper bounds are checked here.
        if (x >= rows || y >= cols)
          throw new SizeException(string.Format("Cannot access the [{0},{1}] element of a matrix of size [{2},{3}].", x, y, rows, cols));
        return matrix[x + y * rows];
      }
      set
      {
        if (x >= rows || y >= cols)
          throw new SizeException(string.Format("Cannot access the [{0},{1}] element of a matrix of size [{2},{3}].", x, y, rows, cols));
        matrix[x + y * rows] = value;
      }
    }

    /// <summary>Easier access for entries with tuple</summary>
    public double this[Tuple<int, int> x]
    {
      get { return this[x.Item1, x.Item2]; }
      set { this[x.Item1, x.Item2] = value; }
    }

    /// <summary>Returns the values of the row x (counting from zero) of the matrix as a vector.</summary>
    /// <param name="x">The row index.</param>
    /// <returns>A vector of the x-th row.</returns>
    public Vector row(int x) { return this[x]; }

    /// <summary>Sets the values of the row x (counting from zero) of the matrix via a vector.</summary>
    /// <param name="x">The row index of the matrix (counting from zero).</param>
    public void setRow(int x, Vector y) { this[x] = y; }

    /// <summary>Returns the values of the x-th column (counting from zero) of the matrix as a vector.</summary>
    /// <param name="x">The column index.</param>
    /// <returns>A vector of the x-th column.</returns>
    public Vector col(int x)
    {
      if (x >= cols)
        throw new SizeException(string.Format("Cannot access the {0}-th column of a matrix of size [{1},{2}].", x, rows, cols));
      double[] vec = new double[rows];
      Array.Copy(matrix, x * rows, vec, 0, rows);
      return new Vector(vec);
    }

    /// <summary>Sets a column of the matrix to given vector values.</summary>
    /// <param name="x">The column which should be set to the vector values.</param>
    /// <param name="vec">The new column values as vector.</param>
    public void setCol(int x, Vector vec)
    {
      // Each column is contiguous, so the vector is copied in as one block starting at x * rows.
      if (rows != vec.Size)
        throw new SizeException(string.Format("Cannot set the {0}-th column of a matrix of size [{1},{2}] to a vector of" +
          " size {3}.", x, rows, cols, vec.Size));
      Array.Copy(vec.matrix, 0, matrix, x * rows, rows);
    }

    /// <summary>Sets the matrix elements to the same value as the matrix which gets as parameter.</summary>
    /// <param name="x">The matrix which values are also matrix values.</param>
    public void set(Matrix x)
    {
      // The shapes must match. The data is copied, so the source matrix stays independent.
      if (rows != x.rows || cols != x.cols)
        throw new SizeException(string.Format("Cannot set a matrix of size [{0} {1}] to a matrix of size [{2} {3}] use "
              + "the assignement operator.", x.NrRows, x.NrCols, NrRows, NrCols));
      Array.Copy(x.matrix, matrix, matrix.Length);
    }

    /// <summary>Sets all values of the matrix to zero.</summary>
    public void SetZero()
    {
      for (int i = 0; i < Values.Length; i++)
        Values[i] = 0;
    }

    /// <summary>
    /// Returns the slice of the matrix beginning with rows x and column y.
    /// </summary>
    /// <param name="x">The start row position.</param>
    /// <param name="y">The start column position.</param>
    /// <param name="len_x">The number of rows.</param>
    /// <param name="len_y">The number of columns.</param>
    /// <returns>A new matrix with number of rows (from x to x + len_x - 1) and columns (from y to y + len_y - 1). 
    /// If len_x or len_y are both negative, they will count backwards.</returns>
    public Matrix slice(int x, int y, int len_x, int len_y)
    {
      if (len_x == 0)
        throw new SizeException("Cannot create matrix slice with 0 rows");
      if (len_y == 0)
        throw new SizeException("Cannot create matrix slice with 0 columns");

      // x + len_x - 1 is the last row that is read when the length is positive.
      if ((x + len_x - 1) >= rows || x >= rows)
        throw new SizeException(string.Format("Cannot access the {0}. row of a Matrix with {1} rows.", 
                                              Math.Max(x + len_x, x), rows));
      // x + len_x + 1 is the lowest row that is read when the length is negative. For example, x =
      // 3 and len_x = -2 give row 2.
      if ((x + len_x + 1) < 0 || x < 0)
        throw new SizeException(string.Format("Cannot access the {0}. row of a Matrix with {1} rows.", 
                                              Math.Min(x + len_x + 1, x), rows));
      if ((y + len_y - 1) >= cols || y >= cols)
        throw new SizeException(string.Format("Cannot access the {0}. column of a Matrix with {1} columns.", 
                                              Math.Max(y + len_y, y), cols));
      if ((y + len_y + 1) < 0 || y < 0)
        throw new SizeException(string.Format("Cannot access the {0}. column of a Matrix with {1} columns.", 
                                              Math.Min(y + len_y + 1, y), cols));

      // For a negative length, the slice runs backward from the start index. For example, x = 3
      // and len_x = -2 take rows 3 and then 2.
      Matrix slice = new Matrix(Math.Abs(len_x), Math.Abs(len_y));

      // Columns are contiguous, so each one is copied as one block from index x + (y + c) * rows
      // to index c * len_x.
      if (len_x > 0 && len_y > 0)
        for (int c = 0; c < len_y; c++)
          Array.Copy(matrix, x + (y + c) * rows, slice.matrix, c * len_x, len_x);
      else if (len_x < 0 && len_y > 0)
      {
        len_x = -len_x;
        for (int c = 0; c < len_x; c++)
          for (int r = 0; r < len_y; r++)
            slice[c, r] = this[x - c, y + r];
      }
      else if (len_x > 0 && len_y < 0)
      {
        len_y = -len_y;
        for (int c = 0; c < len_x; c++)
          for (int r = 0; r < len_y; r++)
            slice[c, r] = this[x + c, y - r];
      }
      else
      {
        len_x = -len_x;
        len_y = -len_y;
        for (int c = 0; c < len_x; c++)
          for (int r = 0; r < len_y; r++)
            slice[c, r] = this[x - c, y - r];
      }
      return slice;
    }

    /// <summary>Gets a copy of a range of columns (starting from 0) from a matrix. 
    /// The column range goes from i1 to i2 (with respect to direction and increments)</summary>
    /// <param name="i1">Start column of the slice.</param>
    /// <param name="i2">End column of the slice.</param>
    /// <returns>A matrix with the same number of rows of the original matrix but with the number of columns 
    /// i2 - i1 + 1.</returns>
    public Matrix colSlice(int i1, int i2)
    {
      // Reversed bounds give a backward slice. For example, i1 = 4 and i2 = 2 give sgn = -1 and a
      // length of -3, which selects columns 4, 3 and 2. Equal bounds give a single column.
      int sgn = i2 - i1;
      sgn = sgn != 0 ? Math.Sign(sgn) : 1;
      return slice(0, i1, rows, (Math.Abs(i2 - i1) + 1) * sgn);
    }

    /// <summary>Gets a copy of a range of columns (starting from 0) from a matrix. 
    /// The column range goes from i1 to i2 (with respect to direction and increments)</summary>
    /// <param name="i1">Start column of the slice.</param>
    /// <param name="i2">End column of the slice.</param>
    /// <returns>A matrix with the same number of columns of the original matrix but with the number of rows 
    /// i2 - i1 + 1.</returns>
    public Matrix rowSlice(int i1, int i2)
    {
      int sgn = i2 - i1;
      sgn = sgn != 0 ? Math.Sign(sgn) : 1;
      return slice(i1, 0, (Math.Abs(i2 - i1) + 1) * sgn, cols);
    }

    /// <summary>Sets a slice of the matrix starting from x and y position. The slice is a matrix which gets added 
    /// starting from the x and y position of the original matrix.</summary>
    /// <param name="x">The starting row.</param>
    /// <param name="y">The starting column.</param>
    /// <param name="slice">The slice to replace the old values.</param>
    public void setSlice(int x, int y, Matrix slice)
    {
      // Only the far edges are checked against the size of this matrix.
      if (x + slice.NrRows > this.NrRows)
        throw new SizeException(string.Format("Cannot set slice of Matrix of size [{0},{1}] starting at row index {2} to a matrix of size [{3},{4}]", NrRows, NrCols, x, slice.NrRows, slice.NrCols));
      if (y + slice.NrCols > this.NrCols)
        throw new SizeException(string.Format("Cannot set slice of Matrix of size [{0},{1}] starting at column index {2} to a matrix of size [{3},{4}]", NrRows, NrCols, y, slice.NrRows, slice.NrCols));
      for (int c = 0; c < slice.NrCols; c++)
        Array.Copy(slice.matrix, c * slice.NrRows, matrix, x + (c + y) * NrRows, slice.NrRows);
    }
    #endregion

    #region File operations
    /// <summary>
    /// Reads a ',' or ';' or '\t' or ' ' seperated matrix from a CSV-file.
    /// </summary>
    /// <param name="filename">The path to the csv file.</param>
    /// <returns>The read matrix.</returns>
    public static Matrix ReadCSVFileWithBestGuess(string filename)
    {
      Matrix mat = null;
      using (StreamReader reader = new StreamReader(filename))
        mat = ReadCSVFileWithBestGuess(reader);
      return mat;
    }

    /// <summary>
    /// Reads a ',' or ';' or '\t' or ' ' seperated matrix from a CSV-file with the streamreader.
    /// </summary>
    /// <param name="reader">The streamreader of the csv file.</param>
    /// <returns>The read matrix.</returns>
    public static Matrix ReadCSVFileWithBestGuess(StreamReader reader)
    {
      // The guess reads ahead in the stream. The position is rewound to the start and the reader's
      // buffer is discarded, because otherwise the reader would continue from data it had already
      // buffered. This needs a seekable stream.
      var sep = GuessCSVSeperators(reader);
      reader.BaseStream.Position = 0;
      reader.DiscardBufferedData();
      // A comma decimal separator selects the German culture. Any other guess passes null, which
      // ReadCSVFile turns into the invariant culture.
      return ReadCSVFile(reader, sep.Item1 == ',' ? new CultureInfo("de") : null, sep.Item2);
    }

    /// <summary>
    /// Reads a double matrix from a character seperated csv file.
    /// </summary>
    /// <param name="filename">The path to the csv file.</param>
    /// <param name="cultureInfo">The culture info to which culture the file belongs to. Normally it can be guessed, 
    /// althought we recommend to give the culture info.</param>
    /// <param name="seperator">The character which seperates columns.</param>
    /// <returns>The read matrix.</returns>
    public static Matrix ReadCSVFile(string filename, CultureInfo cultureInfo = null, char seperator = ',')
    {
      Matrix mat = null;
      using (StreamReader reader = new StreamReader(filename))
        mat = ReadCSVFile(reader, cultureInfo, seperator);
      return mat;
    }

    /// <summary>
    /// These characters can occur inside a number (digits, exponent marker and signs) or end a
    /// line, so a column separator must not be one of them.
    /// </summary>
    private static readonly string notAllowedSeperators = "1234567890Ee+-\n";

    /// <summary>
    /// Reads a double matrix from a character seperated csv file.
    /// </summary>
    /// <param name="reader">The streamreader of the csv-file.</param>
    /// <param name="cultureInfo">The culture info to which culture the file belongs to. Normally it can be guessed, 
    /// althought we recommend to give the culture info.</param>
    /// <param name="seperator">The character which seperates columns.</param>
    /// <returns>The read matrix.</returns>
    public static Matrix ReadCSVFile(StreamReader reader, CultureInfo cultureInfo = null, char seperator = ',')
    {
      // The separator must not be the decimal separator of the culture that is used. Without a
      // culture, the invariant culture applies.
      if (notAllowedSeperators.Contains(seperator))
        throw new WrongSeperatorException("Seperator '" + seperator + "' is not allowed as seperator");
      if (cultureInfo == null)
        cultureInfo = CultureInfo.InvariantCulture;
      if (seperator == cultureInfo.NumberFormat.NumberDecimalSeparator[0])
        throw new WrongSeperatorException("Seperator '" + seperator + "' is already used in number format");
      
      List<List<double>> doubles = new List<List<double>>();
      int rowCnt = 0;
      string line;
      while ((line = reader.ReadLine()) != null)
      {
        line = line.TrimStart();
        // After leading whitespace is removed, a line is skipped if it is empty or starts with
        // '#', '$' or '%'.
        if (line.Length == 0 || line[0] == '#' || line[0] == '$' || line[0] == '%')
          continue;

        doubles.Add(new List<double>());
        var row = line.Split(seperator);
        foreach (var ele in row)
        {
          // Empty fields are skipped rather than read as values. Repeated separators, such as
          // several spaces, therefore act as one.
          if (ele.Length > 0)
          {
            try
            {
              // The first parse only turns a FormatException into a WrongSeperatorException. The
              // value itself is added by the second parse.
              System.Convert.ToDouble(ele, cultureInfo);
            }
            catch (FormatException e)
            {
              throw new WrongSeperatorException("Seperator '" + cultureInfo.NumberFormat.NumberDecimalSeparator 
                + "' seems to be a wrong decimal seperator.", e);
            }
            doubles[rowCnt].Add(System.Convert.ToDouble(ele, cultureInfo));
          }
        }
        rowCnt++;
      }
      // The first data row sets the column count, and every later row must match it. A file with
      // no data rows fails here, because doubles is empty.
      int cols = doubles[0].Count;
      Matrix mat = new Matrix(rowCnt, cols);
      rowCnt = 0;
      int colCnt = 0;
      foreach (var ro in doubles)
      {
        colCnt = 0;
        if (ro.Count != cols)
          throw new SizeException("The length of each row in the stream '" + reader + "' is not always the same");
        foreach (var ele in ro)
        {
          mat[rowCnt, colCnt] = ele;
          colCnt++;
        }
        rowCnt++;
      }
      return mat;
    }

    /// <summary>
    /// Writes a double matrix as a character seperated csv-file to the hard disc.
    /// </summary>
    /// <param name="filename">The path to the csv-file.</param>
    /// <param name="cultureInfo">The culture info to which culture the file belongs to. Normally it can be guessed, 
    /// althought we recommend to give the culture info.</param>
    /// <param name="seperator">The character which seperates columns.</param>
    public void WriteCSVFile(string filename, CultureInfo cultureInfo = null, char seperator = ',')
    {
      if (notAllowedSeperators.Contains(seperator))
        throw new WrongSeperatorException("Seperator '" + seperator + "' is not allowed as seperator");
      if (cultureInfo == null)
        cultureInfo = CultureInfo.InvariantCulture;
      if (seperator == cultureInfo.NumberFormat.NumberDecimalSeparator[0])
        throw new WrongSeperatorException("Seperator '" + seperator + "' is already used in number format");

      using (StreamWriter writer = new StreamWriter(filename))
      {
        for (int i = 0; i < rows; i++)
        {
          for (int j = 0; j < cols - 1; j++)
            writer.Write(this[i, j].ToString("R", cultureInfo) + seperator);
          writer.WriteLine(this[i, cols - 1].ToString(cultureInfo));
        }
      }
    }

    /// <summary>
    /// Exports a CSV-File of this matrix.
    /// </summary>
    /// <param name="settings">The settings to export the matrix.</param>
    /// <returns>A csvfile which represents the matrix.</returns>
    public IO.CsvFile ExportCsvFile(IO.CsvFileSettings settings = null)
    {
      if (settings == null)
        settings = new IO.CsvFileSettings();
      // Each cell is formatted with the culture from the settings. Null settings fall back to a
      // new default instance.
      var cFile = new IO.CsvFile(settings);
      for (int i = 0; i < NrRows; i++)
      {
        var csvLine = new IO.CsvLine();
        for (int j = 0; j < NrCols; j++)
          csvLine.Add((this[i, j].ToString(settings.CultInfo)));
        cFile.Add(csvLine);
      }
      return cFile;
    }

    /// <summary>
    /// Tries to guess the column and decimal seperator of a csv-file.
    /// </summary>
    /// <param name="filename">The path to the csv-file.</param>
    /// <returns>A tuple in which the decimal seperator is the first and the column seperator the second 
    /// element.</returns>
    public static Tuple<char, char> GuessCSVSeperators(string filename)
    {
      Tuple<char, char> ret = null;
      using (StreamReader reader = new StreamReader(filename))
        ret = GuessCSVSeperators(reader);
      return ret;
    }

    /// <summary>
    /// Tries to guess the column and decimal seperator of a csv-file.
    /// </summary>
    /// <param name="reader">The streamreader to the csv-file.</param>
    /// <returns>A tuple in which the decimal seperator is the first and the column seperator the second 
    /// element.</returns>
    public static Tuple<char, char> GuessCSVSeperators(StreamReader reader)
    {
      string numbers = "1234567890eE+-";
      char? decSep = null, colSep = null;
      int oneLengthCnt = 0;     // counter for columns with only one value
      var notNumberChars = new List<char>();
      string line;
      int oneLengthChars = 0;
      // notNumberChars is never cleared, so it collects the non-numeric characters of every line
      // read so far. The loop stops as soon as both separators are known.
      while ((line = reader.ReadLine()) != null && (!decSep.HasValue || !colSep.HasValue))
      {
        line = line.Trim();
        if (line.Length == 0 || line[0] == '#' || line[0] == '$' || line[0] == '%')
          continue;

        foreach (var c in line)
          if (!numbers.Contains(c))
            notNumberChars.Add(c);

        // The later tests override the earlier ones, so ';' wins over tab, and tab wins over
        // space.
        if (!colSep.HasValue)
        {
          if (notNumberChars.Contains(' '))
            colSep = ' ';
          if (notNumberChars.Contains('\t'))
            colSep = '\t';
          if (notNumberChars.Contains(';'))
            colSep = ';';
        }
        if (colSep.HasValue)
        {
          // Once a column separator is known, '.' is preferred over ',' as the decimal separator.
          if (notNumberChars.Contains(CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator[0]))
            decSep = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator[0];
          else if (notNumberChars.Contains(CultureInfo.GetCultureInfo("de-DE").NumberFormat.NumberDecimalSeparator[0]))
            decSep = CultureInfo.GetCultureInfo("de-DE").NumberFormat.NumberDecimalSeparator[0];
        }
        else
        {
          // Without a whitespace or ';' column separator, seeing both '.' and ',' means that '.'
          // is the decimal separator and ',' separates the columns.
          if (notNumberChars.Contains(CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator[0]) &&
              notNumberChars.Contains(CultureInfo.GetCultureInfo("de-DE").NumberFormat.NumberDecimalSeparator[0]))
          {
            decSep = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator[0];
            colSep = CultureInfo.GetCultureInfo("de-DE").NumberFormat.NumberDecimalSeparator[0];
          }
          else if (notNumberChars.Contains(CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator[0]))
          {
            // If this line added exactly one non-number character, it is taken as a single value
            // with a decimal point (for example "1.5"), and the decision is put off. A line such
            // as "1.5.2" adds two characters, so '.' is taken as the column separator instead.
            if (notNumberChars.Count - oneLengthChars == 1)
            {
              oneLengthChars = notNumberChars.Count;
              oneLengthCnt++;
            }
            else
            {
              colSep = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator[0];
              decSep = CultureInfo.GetCultureInfo("de-DE").NumberFormat.NumberDecimalSeparator[0];
            }
          }
          else if (notNumberChars.Contains(CultureInfo.GetCultureInfo("de-DE").NumberFormat.NumberDecimalSeparator[0]))
          {
            if (notNumberChars.Count - oneLengthChars == 1)
            {
              oneLengthChars = notNumberChars.Count;
              oneLengthCnt++;
            }
            else
            {
              colSep = CultureInfo.GetCultureInfo("de-DE").NumberFormat.NumberDecimalSeparator[0];
              decSep = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator[0];
            }
          }
        }
      }
      // If nothing was decided and every collected character is the same '.' or ',', the file is
      // read as comma-separated with a decimal point.
      if (!decSep.HasValue && !colSep.HasValue && notNumberChars.Count > 0 && 
          !notNumberChars.Any(d => d != notNumberChars[0]))
      {
        if (notNumberChars[0] == CultureInfo.GetCultureInfo("de-DE").NumberFormat.NumberDecimalSeparator[0] ||
            notNumberChars[0] == CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator[0])
        {
          colSep = CultureInfo.GetCultureInfo("de-DE").NumberFormat.NumberDecimalSeparator[0];
          decSep = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator[0];
        }
      }
      // The defaults are a decimal point and a tab as the column separator.
      if (!decSep.HasValue)
        decSep = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator[0];
      if (!colSep.HasValue)
        colSep = '\t';
      return new Tuple<char, char>(decSep.Value, colSep.Value);
    }

    /// <summary>
    /// Checks each element of a csv-file if it contains no wrong decimal seperator and that only double values can 
    /// be feeded into. It also checks the format log if the column length does not change. It returns a list 
    /// with the found errors.
    /// </summary>
    /// <param name="filename">The path to the csv-file.</param>
    /// <param name="decSep">The decimal seperator.</param>
    /// <param name="seperator">The seperator between columns.</param>
    /// <param name="cult">The culture to which the csv-file belongs to.</param>
    /// <returns>A list of found errors in the file.</returns>
    public static IList<string> CheckCsvFile(string filename, char decSep, char seperator, CultureInfo cult)
    {
      // In case of different decimal point a convert culture info has to be given.
      CultureInfo convertCult = null;
      // Only ',' selects the German culture. Any other decimal separator falls back to the
      // invariant culture.
      if (decSep == ',')
        convertCult = new CultureInfo("de");
      return CheckCsvFile(filename, convertCult, seperator, cult);
    }

    /// <summary>
    /// Checks each element of a csv-file if it contains no wrong decimal seperator and that only double values can 
    /// be feeded into. It also checks the format log if the column length does not change. It returns a list 
    /// with the found errors.
    /// </summary>
    /// <param name="filename">The path to the csv-file.</param>
    /// <param name="convertCult">The culture to which the doubles belong to.</param>
    /// <param name="seperator">The seperator between columns.</param>
    /// <param name="cult">The culture to which the csv-file belongs to.</param>
    /// <returns>A list of found errors in the file.</returns>
    public static IList<string> CheckCsvFile(string filename, CultureInfo convertCult, char seperator, CultureInfo cult)
    {
      List<string> errors = new List<string>();
      if (notAllowedSeperators.Contains(seperator))
        errors.Add(string.Format(CultureHelperBasic.Inst.GetTranslation("ErrorCsvNotAllowedSeperator", null), seperator));
      if (convertCult == null)
        convertCult = CultureInfo.InvariantCulture;
      if (seperator == convertCult.NumberFormat.NumberDecimalSeparator[0])
        errors.Add(string.Format(CultureHelperBasic.Inst.GetTranslation("ErrorCsvSameSeperator", null), seperator));

      // The "wrong" separator is the other one of '.' and ','. Fields that contain it are reported
      // and are not parsed.
      char wrongDecSep = convertCult.NumberFormat.NumberDecimalSeparator == "."
        ? CultureInfo.GetCultureInfo("de-DE").NumberFormat.NumberDecimalSeparator[0]
        : CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator[0] ;

      using (StreamReader reader = new StreamReader(filename))
      {
        int lineCnt = 1, elementCnt = 1, colCount = -1;
        string line;
        while ((line = reader.ReadLine()) != null)
        {
          line = line.TrimStart();
          if (line.Length == 0 || line[0] == '#' || line[0] == '$' || line[0] == '%')
            continue;
          // Unlike ReadCSVFile, this check reports empty fields as errors. Repeated separators are
          // therefore flagged here, although ReadCSVFile would accept them.
          var columns = line.Split(seperator);
          if (colCount < 0)
            colCount = columns.Length;
          if (colCount != columns.Length)
            errors.Add(string.Format(
              CultureHelperBasic.Inst.GetTranslation("ErrorCsvLineCnt", cult), lineCnt, colCount, columns.Length));
          elementCnt = 1;
          foreach (var ele in columns)
          {
            // if the element contains decimal seperator
            if (ele.Length > 0 && ele.Contains(wrongDecSep))
              errors.Add(string.Format(
                CultureHelperBasic.Inst.GetTranslation("ErrorCsvWrongDecimalSeperator", cult), lineCnt, elementCnt, ele));
            else if (ele.Length > 0)            // parse element to correct double
            {
              try
              {
                System.Convert.ToDouble(ele, convertCult);
              }
              catch (FormatException)
              {
                errors.Add(string.Format(
                  CultureHelperBasic.Inst.GetTranslation("ErrorCsvElementParse", cult), lineCnt, elementCnt, ele));
              }
            }
            else              // empty element (e.g. ';;')
              errors.Add(string.Format(
                CultureHelperBasic.Inst.GetTranslation("ErrorCsvEmptyElement", cult), lineCnt, elementCnt));
            elementCnt++;
          }
          // lineCnt counts only data lines. Blank and comment lines are not counted, so the
          // reported line numbers can be lower than the line numbers in the file.
          lineCnt++;
        }
      }
      return errors;
    }
    #endregion

    #region MathFun
    /// <summary>
    /// Solves a given linear equation of the form A*x = b.
    /// </summary>
    /// <param name="A">The matrix A of the equation which has to be inverted.</param>
    /// <param name="b">The vector b which will be inverted.</param>
    /// <param name="solver">The linear equation solver, the standard solver is the LU decomposition an inversion.</param>
    /// <returns>The solution x or null (if no solution is possible).</returns>
    public static Vector solveLinearEquation(Matrix A, Vector b, 
      LinearEquationSolver solver = LinearEquationSolver.LU_DECOMPOSITION)
    {
      // A 2x2 system always takes the closed-form path, whatever solver was asked for. That path
      // returns null when the determinant is near zero.
      if (A.NrCols == 2 && A.NrRows ==2 && b.NrRows == 2)
        return solveLinearEquation2x2(A, b);
      Vector ret;
      Matrix P;
      switch (solver)
      {
        case LinearEquationSolver.LU_DECOMPOSITION:
          ret = Vector.forwBackwInsertLUdec(luDecomposition(A, out P), P, b);   // Gauss elimination
          break;
        case LinearEquationSolver.CHOLESKY_DECOMPOSITION:
          ret = Vector.forwBackwInsertCholesky(choleskyDecomposition(A), b);
          break;
        // Any other solver value returns an unchanged copy of b and does not solve anything.
        default:
          ret = new Vector(b);
          break;
      }
      return ret;
    }

    /// <summary>
    /// Solves a given linear equation of the form A*x = b using a classical solver for 2x2 matrices.
    /// </summary>
    /// <param name="A">The matrix A of the equation which has to be inverted.</param>
    /// <param name="b">The vector b which will be inverted.</param>
    /// <returns>The solution x or null (if no solution is possible).</returns>
    public static Vector solveLinearEquation2x2(Matrix A, Vector b)
    {
      // A = [a, b, c, d], x = [e, f], => A*x = [a*e + b*f; c*e + d*f]
      // A^-1 = 1/(ad - bc) * [d, -b, -c, a]
      // A^-1 * A = 1/(ad-bc) * [(ad -bc), 0, 0, (ad-bc)]
      double idet = A[0, 0] * A[1, 1] - A[1, 0] * A[0, 1];      // determinant of A
      // The threshold is an absolute value of 1e-5 and is not scaled by the size of A. For
      // example, A = [2 1; 1 3] and b = [3, 5] give a determinant of 5 and x = [(9 - 5)/5, (10 -
      // 3)/5] = [0.8, 1.4].
      if (Math.Abs(idet) > 1e-5)
        return new Vector(new double[] { (b[0] * A[1, 1] - b[1] * A[0, 1]) / idet, 
                                         (A[0, 0] * b[1] - A[1, 0] * b[0]) / idet });
      return null;
    }

    #region LUdecomposition
    /// <summary>
    /// Computes the LU-decomposition with partial pivoting of matrix C and replaces the lower, upper triangular matrix 
    /// with itself. The permutation matrix P is given back as out parameter. It is admitted that P*C = L*U, with 
    /// L the updated matrix, U the initial matrix scaled per row and P the permutation matrix.
    /// </summary>
    /// <param name="P">The permutation matrix [n x n].</param>
    /// <returns>The LU decomposition instead of C and P.</returns>
    public Matrix luDecomposition(out Matrix P)
    {
      // Works in place on this matrix: afterwards the strictly lower part holds the multipliers of
      // L (its unit diagonal is not stored), and the diagonal and upper part hold U. Only square
      // matrices are accepted. The static overload decomposes a copy instead.
      if (rows != cols)
        throw new SizeException("The LU decomposition can only be computed on square matrices.");
      // Each row is first divided by the sum of its absolute values, so that the pivot choice
      // compares rows of equal weight. For example, the row [2, -2] has a sum of 4, gets the
      // factor 0.25 and becomes [0.5, -0.5]. A row of zeros gives an infinite factor.
      double[] scaling = new double[rows];      // for scaling of pivoting element
      for (int i = 0; i < rows; i++)
      {
        scaling[i] = 1.0 / this.row(i).abs().sum();
        for (int j = 0; j < rows; j++)
          this[i, j] *= scaling[i];
      }
      // P does not start as the identity. It starts as the diagonal of the row factors, and it
      // then receives exactly the same row swaps as this matrix, in the same order.
      P = Diag(scaling);
      int maxPos;         // store position of maximum pivot element
      for (int k = 0; k < rows; k++)
      {
        // find pivot
        maxPos = k;
        double max = Math.Abs(this[k,k]);
        for (int j = k; j < rows; j++)
        {
          if (Math.Abs(this[j,k]) > max)
          {
            max = Math.Abs(this[j,k]);
            maxPos = j;
          }
        }
        // pivotising
        P.swapRow(k, maxPos);
        this.swapRow(k, maxPos);
        // compute U and L
        for (int j = k + 1; j < rows; j++)
        {
          this[j,k] = this[j,k] / this[k,k];
          for (int i = k + 1; i < rows; i++)
            this[j,i] = this[j,i] - this[j,k] * this[k,i];
        }
      }
      return this;
    }

    /// <summary>
    /// Computes the LU-decomposition with partial pivoting of matrix C and gives back 
    /// the lower, upper triangular matrix. The permutation matrix P is given back as out parameter.
    /// It is admitted that P*C = L*U, with L the resulting matrix, U the initial matrix scaled per row and P 
    /// the permutation matrix.
    /// </summary>
    /// <param name="x">Some quadratic matrix [n x n].</param>
    /// <param name="P">The permutation matrix [n x n].</param>
    /// <returns>The LU decomposition of C.</returns>
    public static Matrix luDecomposition(Matrix x, out Matrix P) { return new Matrix(x).luDecomposition(out P); }
    #endregion (LUdecomposition)

    #region CholeskyDecomposition
    /// <summary>
    /// Computes the Cholesky-decomposition of matrix A and replaces the the matrix, which has to be positive definite, 
    /// with itself. The returned matrix is A = L*L' which must exist and the returned matrix is lower left traingular. 
    /// L' is simply the transposed matrix, where only the elements on the diagonal and the lower left triangular part 
    /// will be computed.
    /// </summary>
    /// <returns>The Cholesky decomposition.</returns>
    public Matrix choleskyDecomposition()
    {
      // Works in place and reads only the diagonal and the lower triangle of the input. Entries
      // above the diagonal keep their old values and are not zeroed. A non-positive value under
      // the square root gives NaN rather than an exception. For example, [4 2; 2 3] gives L00 = 2,
      // L10 = 1 and L11 = sqrt(3 - 1*1) = sqrt(2).
      if (rows != cols)
        throw new SizeException("The Cholesky Decomposition can only be computed on square matrices");
      int n = rows;
      for (int k = 0; k < n; k++)
      {
        for (int j = 0; j < k; j++)
          this[k,k] -= this[k,j] * this[k,j];
        this[k,k] = Math.Sqrt(this[k,k]);
        for (int i = k + 1; i < n; i++)
        {
          for (int j = 0; j < k; j++)
            this[i,k] -= this[i,j] * this[k,j];
          this[i,k] /= this[k,k];
        }
      }
      return this;
    }

    /// <summary>
    /// Computes the Cholesky-decomposition of matrix A and gives back the matrix. 
    /// The returned matrix is A = L*L' which must exist and the returned matrix is lower left traingular. 
    /// L' is simply the transposed matrix, where only the elements on the diagonal and the lower left triangular part 
    /// will be computed.
    /// </summary>
    /// <param name="A">A quadratic matrix [n x n].</param>
    /// <returns>The Cholesky decomposition.</returns>
    public static Matrix choleskyDecomposition(Matrix A)
    {
      return new Matrix(A).choleskyDecomposition();
    }
    #endregion (CholeskyDecomposition)

    /// <summary>Negates the matrix (replaces the old values with the negative ones).</summary>
    /// <returns>A matrix and each element negated.</returns>
    public Matrix neg()
    {
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] = -matrix[i];
      return this;
    }

    /// <summary>
    /// Creates a new negative matrix from a given matrix.
    /// </summary>
    /// <param name="x">The matrix to negate.</param>
    /// <returns>A new matrix of the argument with negated elements.</returns>
    public static Matrix neg(Matrix x)
    {
      return new Matrix(x).neg();
    }

    /// <summary>Calculates the sqrt of each matrix element.</summary>
    public Matrix sqrt()
    {
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] = Math.Sqrt(matrix[i]);
      return this;
    }

    /// <summary>
    /// Calculates the sqrt of each matrix element and returns the matrix with the calculated values.
    /// </summary>
    /// <param name="x">The matrix to take the sqrt.</param>
    /// <returns>A new matrix with the square roots of the argument matrix elements.</returns>
    public static Matrix sqrt(Matrix x)
    {
      return new Matrix(x).sqrt();
    }

    /// <summary>Calculates the square of each matrix element.</summary>
    public Matrix square()
    {
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] = matrix[i] * matrix[i];
      return this;
    }

    /// <summary>
    /// Calculates the square of each matrix element and returns the matrix with the calculated values.
    /// </summary>
    /// <param name="x">The matrix to take the square.</param>
    /// <returns>A new matrix which is squared of the argument matrix.</returns>
    public static Matrix square(Matrix x)
    {
      return new Matrix(x).square();
    }

    /// <summary>Calculates the absolute value of each matrix element.</summary>
    public Matrix abs()
    {
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] = Math.Abs(matrix[i]);
      return this;
    }

    /// <summary>
    /// Calculates the absolute value of each matrix element and returns the matrix with the calculated values.
    /// </summary>
    /// <param name="x">The matrix to take the absolute values.</param>
    /// <returns>A new matrix with the absolute values of the argument matrix elements.</returns>
    public static Matrix abs(Matrix x)
    {
      return new Matrix(x).abs();
    }

    /// <summary>Calculates the inverse of a matrix.</summary>
    /// <returns>The inverse of the matrix.</returns>
    public Matrix inverse()
    {
      // The decomposition is taken from a copy. Writing the solved columns into this matrix
      // therefore cannot disturb the factors that are still needed for the later columns.
      // luDecomposition rejects a non-square matrix, so this does as well.
      Matrix P;
      Matrix luDec = new Matrix(this).luDecomposition(out P);
      Matrix ret = Matrix.Eye(rows, cols);
      for (int i = 0; i < cols; i++)
      {
        // Solves A * x = e_i for the i-th unit column. The solution becomes column i of the
        // inverse.
        Vector lft = ret.col(i).forwBackwInsertLUdec(luDec, P);
        setCol(i, lft);
      }
      return this;
    }

    /// <summary>
    /// Inverts a given matrix with LU-decomposition and forward and backwardinsertion.
    /// </summary>
    /// <param name="A">The quadratic matrix to invert.</param>
    /// <returns>The inverse matrix.</returns>
    public static Matrix inverse(Matrix A)
    {
      return new Matrix(A).inverse();
    }
		#region additionalFunctions
		/// <summary>
		/// Calculates the pseudoinverse for the given matrix, such that \f$x\cdot pinv(x) = I\f$ 
		/// (where \f$x\f$ and \f$I\f$  have not the same dimension).
		/// </summary>
		/// <param name="x">The matrix for which the pseudoinverse should be calculated.</param>
		/// <returns>The pseudoinverse matrix of matrix x.</returns>
		public static Matrix pseudoInverse(Matrix x)
		{
			Matrix I;
			// Tall matrices use (x' * x)^-1 * x', wide matrices use x' * (x * x')^-1, and square
			// matrices use the plain inverse. The result has the transposed shape of x.
			if (x.rows > x.cols)
			{
				Matrix xt = transpose(x);      // x'
        // mult works in place and changes the shape. The copy keeps xt intact so that it can be
        // used as the right factor.
        I = new Matrix(xt).mult(x).inverse().mult(xt);      // (x' * x)\x' * ...
			}
			else if(x.cols > x.rows)
			{
				I = transpose(x);        // x'
        Matrix xInv = new Matrix(x).mult(I).inverse();
        I.mult(xInv);       // x' * (x * x')\...
			}
			else
				I = new Matrix(x).inverse();     // x^-1

			return I;
		}
		#endregion (additionalFunctions)

    /// <summary>Calculates the exponential of the matrix elements.</summary>
    public Matrix exp()
    {
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] = Math.Exp(matrix[i]);
      return this;
    }

    /// <summary>
    /// Returns a matrix with the elements of the matrix as exponent of their given bases.
    /// </summary>
    /// <param name="x">The matrix which values are the exponents of their bases.</param>
    /// <returns>The matrix with the exponentials of then powers.</returns>
    public static Matrix exp(Matrix x)
    {
      return new Matrix(x).exp();
    }

    /// <summary>Calculates for each matrix element the natural logarithm.</summary>
    public Matrix log()
    {
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] = Math.Log(matrix[i]);
      return this;
    }

    /// <summary>
    /// Computes the matrix of the natural logarithms of each matrix element.
    /// </summary>
    /// <param name="x">The matrix to log.</param>
    /// <returns>The matrix x with logarithmed elements.</returns>
    public static Matrix log(Matrix x)
    {
      return new Matrix(x).log();
    }

    /// <summary>Calculates for each matrix element the smallest integer greater or equal to each element 
    /// (ceil - function).</summary>
    public Matrix ceil()
    {
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] = Math.Ceiling(matrix[i]);
      return this;
    }

		/// <summary>
		/// Computes the ceil function for each matrix element.
		/// </summary>
		/// <param name="x">The matrix to use the ceil function for its elements.</param>
		/// <returns>A matrix with the ceiled values.</returns>
		public static Matrix ceil(Matrix x)
		{
			return new Matrix(x).ceil();
		}

    /// <summary>Calculates for each matrix element the largest integer less than or equal to each element 
    /// (floor - function).</summary>
    public Matrix floor()
    {
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] = Math.Floor(matrix[i]);
      return this;
    }

		/// <summary>
		/// Computes the floor function for each matrix element.
		/// </summary>
		/// <param name="x">The matrix to use the floor function for its elements.</param>
		/// <returns>A matrix with the floored values.</returns>
		public static Matrix floor(Matrix x)
		{
			return new Matrix(x).floor();
		}

		/// <summary>Calculates for each matrix element the sign (+1, -1, 0) returned per element 
		/// (sign - function).</summary>
		public Matrix sign()
    {
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] = Math.Sign(matrix[i]);
      return this;
    }

		/// <summary>
		/// Computes the sign of the matrix elements.
		/// </summary>
		/// <param name="x">The matrix of which the sign is asked.</param>
		/// <returns>A matrix with -1, 0 and 1 instead of the initial matrix.</returns>
		public static Matrix sign(Matrix x)
		{
			return new Matrix(x).sign();
		}

    #region SinCos
    /// <summary>Calculates for each matrix element the given angle sine.</summary>
    public Matrix sin()
    {
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] = Math.Sin(matrix[i]);
      return this;
    }

    /// <summary>
    /// Calculates for each matrix element the given angle sine.
    /// </summary>
    /// <param name="x">The matrix of the angles.</param>
    /// <returns>A matrix with the sinus of the angles with respect to the element position.</returns>
    public static Matrix sin(Matrix x)
    {
      return new Matrix(x).sin();
    }

    /// <summary>Calculates fro each matrix element the given angle cosinus.</summary>
    public Matrix cos()
    {
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] = Math.Cos(matrix[i]);
      return this;
    }

    /// <summary>
    /// Calculates for each matrix element the given angle cosinus.
    /// </summary>
    /// <param name="x">The matrix of the angles.</param>
    /// <returns>A matrix with the cosinus of the angles with respect to the element position.</returns>
    public static Matrix cos(Matrix x)
    {
      return new Matrix(x).cos();
    }

    /// <summary>Calculates fro each matrix element the given angle tangent.</summary>
    public Matrix tan()
    {
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] = Math.Tan(matrix[i]);
      return this;
    }

    /// <summary>
    /// Calculates for each matrix element the given angle tangent.
    /// </summary>
    /// <param name="x">The matrix of the angles.</param>
    /// <returns>A matrix with the tangent of the angles with respect to the element position.</returns>
    public static Matrix tan(Matrix x)
    {
      return new Matrix(x).tan();
    }

    /// <summary>Calculates for each matrix element the given angle arcsine.</summary>
    public Matrix asin()
    {
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] = Math.Asin(matrix[i]);
      return this;
    }

    /// <summary>
    /// Calculates for each matrix element the given angle arcsine.
    /// </summary>
    /// <param name="x">The matrix of the angles.</param>
    /// <returns>A matrix with the arcsine of the angles with respect to the element position.</returns>
    public static Matrix asin(Matrix x)
    {
      return new Matrix(x).asin();
    }

    /// <summary>Calculates for each matrix element the given angle arccosinus.</summary>
    public Matrix acos()
    {
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] = Math.Acos(matrix[i]);
      return this;
    }

    /// <summary>
    /// Calculates for each matrix element the given angle arccosinus.
    /// </summary>
    /// <param name="x">The matrix of the angles.</param>
    /// <returns>A matrix with the arccosinus of the angles with respect to the element position.</returns>
    public static Matrix acos(Matrix x)
    {
      return new Matrix(x).acos();
    }

    /// <summary>Calculates for each matrix element the given angle arctangent.</summary>
    public Matrix atan()
    {
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] = Math.Atan(matrix[i]);
      return this;
    }

    /// <summary>
    /// Calculates for each matrix element the given angle arctangent.
    /// </summary>
    /// <param name="x">The matrix of the angles.</param>
    /// <returns>A matrix with the arctangent of the angles with respect to the element position.</returns>
    public static Matrix atan(Matrix x)
    {
      return new Matrix(x).atan();
    }

    /// <summary>Calculates for each matrix element the argument hyperbolic sinum.</summary>
    public Matrix sinh()
    {
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] = Math.Sinh(matrix[i]);
      return this;
    }

    /// <summary>
    /// Calculates for each matrix element the argument hyperbolic sinum.
    /// </summary>
    /// <param name="x">The matrix of the arguments.</param>
    /// <returns>A matrix with the hyperbolic sinus of the arguments with respect to the element position.</returns>
    public static Matrix sinh(Matrix x)
    {
      return new Matrix(x).sinh();
    }

    /// <summary>Calculates for each matrix element the argument hyperbolic cosinus.</summary>
    public Matrix cosh()
    {
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] = Math.Cosh(matrix[i]);
      return this;
    }

    /// <summary>
    /// Calculates for each matrix element the argument hyperbolic cosinus.
    /// </summary>
    /// <param name="x">The matrix of the arguments.</param>
    /// <returns>A matrix with the hyperbolic cosinus of the arguments with respect to the element position.</returns>
    public static Matrix cosh(Matrix x)
    {
      return new Matrix(x).cosh();
    }
    /// <summary>Calculates for each matrix element the argument hyperbolic tangent.</summary>
    public Matrix tanh()
    {
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] = Math.Tanh(matrix[i]);
      return this;
    }

    /// <summary>
    /// Calculates for each matrix element the argument hyperbolic tangent.
    /// </summary>
    /// <param name="x">The matrix of the arguments.</param>
    /// <returns>A matrix with the hyperbolic tangent of the arguments with respect to the element position.</returns>
    public static Matrix tanh(Matrix x)
    {
      return new Matrix(x).tanh();
    }
    /// <summary>Calculates for each matrix element the argument hyperbolic arcsinus.</summary>
    public Matrix asinh()
    {
      // The formula is ln(x + sqrt(x^2 + 1)).
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] = Math.Log(matrix[i] + Math.Sqrt(matrix[i] * matrix[i] + 1));
      return this;
    }

    /// <summary>
    /// Calculates for each matrix element the argument hyperbolic arcsinus.
    /// </summary>
    /// <param name="x">The matrix of the arguments.</param>
    /// <returns>A matrix with the hyperbolic arcsinus of the arguments with respect to the element position.</returns>
    public static Matrix asinh(Matrix x)
    {
      return new Matrix(x).asinh();
    }

    /// <summary>Calculates for each matrix element the argument hyperbolic arccosinus.</summary>
    public Matrix acosh()
    {
      // The formula is ln(x + sqrt(x^2 - 1)). It is real only for x >= 1, and NaN otherwise.
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] = Math.Log(matrix[i] + Math.Sqrt(matrix[i] * matrix[i] - 1));
      return this;
    }

    /// <summary>
    /// Calculates for each matrix element the argument hyperbolic arccosinus.
    /// </summary>
    /// <param name="x">The matrix of the arguments.</param>
    /// <returns>A matrix with the hyperbolic arccosinus of the arguments with respect to the element position.</returns>
    public static Matrix acosh(Matrix x)
    {
      return new Matrix(x).acosh();
    }

    /// <summary>Calculates for each matrix element the argument hyperbolic arctangent.</summary>
    public Matrix atanh()
    {
      // The formula is 0.5 * ln((1 + x) / (1 - x)). It is finite only for |x| < 1, and x = 1 gives
      // infinity.
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] = .5 * Math.Log((1 + matrix[i]) / (1 - matrix[i]));
      return this;
    }

    /// <summary>
    /// Calculates for each matrix element the argument hyperbolic arctangent.
    /// </summary>
    /// <param name="x">The matrix of the arguments.</param>
    /// <returns>A matrix with the hyperbolic arctangent of the arguments with respect to the element position.</returns>
    public static Matrix atanh(Matrix x)
    {
      return new Matrix(x).atanh();
    }
    #endregion (SinCos)

    /// <summary>Swaps two rows of the matrix.</summary>
    /// <param name="i">The row position which should be swapped.</param>
    /// <param name="j">The row position which is the target for the swapping.</param>
    /// <returns>The matrix with interchanged row at the matrix itself.</returns>
    public Matrix swapRow(int i, int j)
    {
      if (i >= rows)
        throw new SizeException(string.Format("Cannot swap the {0}-th row of a [{1} {2}] matrix.", i, rows, cols));
      if (j >= rows)
        throw new SizeException(string.Format("Cannot swap the {0}-th row of a [{1} {2}] matrix.", j, rows, cols));
      double tmp;
      int ipos = i, jpos = j;
      // The elements of one row lie rows apart in the column-major array, so both positions
      // advance by rows.
      for (int z = 0; z < cols; z++)
      {
        tmp = matrix[ipos];
        matrix[ipos] = matrix[jpos];
        matrix[jpos] = tmp;
        ipos += rows;
        jpos += rows;
      }
      return this;
    }

    /// <summary>
    /// Swaps the rows i and j of matrix x and returns the matrix with the swapped rows without changing x.
    /// </summary>
    /// <param name="x">The matrix where the rows should be swapped.</param>
    /// <param name="i">The first row position which should be swapped.</param>
    /// <param name="j">The second row position which will be the target for the first row.</param>
    /// <returns>A new matrix with interchanged rows.</returns>
    public static Matrix swapRow(Matrix x, int i, int j)
    {
      return new Matrix(x).swapRow(i, j);
    }

    /// <summary>Swaps two columns of the matrix.</summary>
    /// <param name="i">The position of the column to interchange.</param>
    /// <param name="j">The target position for the column.</param>
    /// <returns>A matrix with two interchanged columns.</returns>
    public Matrix swapCol(int i, int j)
    {
      if (i >= cols)
        throw new SizeException(string.Format("Cannot swap the {0}-th col of a [{1},{2}] matrix.", i, rows, cols));
      if (j >= cols)
        throw new SizeException(string.Format("Cannot swap the {0}-th column of a [{1},{2}] matrix.", j, rows, cols));
      double tmp;
      // The elements of one column are contiguous, so both positions start at the top of their
      // column and step by one.
      int ipos = rows * i, jpos = rows * j;
      for (int z = 0; z < rows; z++)
      {
        tmp = matrix[ipos];
        matrix[ipos] = matrix[jpos];
        matrix[jpos] = tmp;
        ipos++;
        jpos++;
      }
      return this;
    }

    /// <summary>
    /// Swaps the columns i and j of matrix x and returns the matrix with the swapped columns without changing x.
    /// </summary>
    /// <param name="x">The matrix where the columns should be swapped.</param>
    /// <param name="i">The position of the column which should be swapped.</param>
    /// <param name="j">The target position for the interchanged column.</param>
    /// <returns>A new matrix with interchanged columns.</returns>
    public static Matrix swapCol(Matrix x, int i, int j)
    {
      return new Matrix(x).swapCol(i, j);
    }

    /// <summary>Transposes the matrix.</summary>
    /// <returns>The transposed matrix.</returns>
    public Matrix transpose()
    {
      // A square matrix is transposed in place. Starting each inner loop at the diagonal swaps
      // every pair exactly once.
      if (cols == rows)
      {
        for (int column = 0; column < cols; column++)
        {
          for (int row = column; row < rows; row++)
          {
            int pos1 = column * rows + row;
            int pos2 = row * rows + column;
            double tmp = matrix[pos2];
            matrix[pos2] = matrix[pos1];
            matrix[pos1] = tmp;
          }
        }
        return this;
      }
      else
      {
        // For a non-square matrix the shape is exchanged first. New element [row, column] then
        // reads old index row * cols + column, where cols is already the new column count. For
        // example, a 2x3 matrix becomes a 3x2 matrix.
        double[] tmp = new double[matrix.Length]; ;
        matrix.CopyTo(tmp, 0);
        int bu = cols;
        cols = rows;
        rows = bu;
        for (int column = 0; column < cols; column++)
        {
          for (int row = 0; row < rows; row++)
          {
            matrix[column * rows + row] = tmp[row * cols + column];
          }
        }
        return this;
      }
    }

    /// <summary>
    /// Transposes a given matrix.
    /// </summary>
    /// <returns>The matrix x in transposed form.</returns>
    public static Matrix transpose(Matrix x)
    {
      return new Matrix(x).transpose();
    }

    /// <summary>
    /// Returns a tuple of integers which show the position of the minimum in the matrix. 
    /// First is the row- and second the column index.
    /// </summary>
    /// <returns>A tuple of integers of row and column index pointing to the minimum element of the matrix.</returns>
    public Tuple<int, int> min()
    {
      int ret = 0;
      double retMin = matrix[0];
      for (int i = 1; i < matrix.Length; i++)
      {
        // The comparison is strict, so the first of several equal minima is reported.
        if (retMin > matrix[i])
        {
          ret = i;
          retMin = matrix[i];
        }
      }
      // The flat index is turned into (row, column) as (index % rows, index / rows). For example,
      // with 3 rows, index 7 gives (1, 2).
      return new Tuple<int, int>(ret % rows, ret / rows);
    }

    /// <summary>
    /// Returns a tuple of integers which show the position of the maximum in the matrix. 
    /// First is the row- and second the column index.
    /// </summary>
    /// <returns>A tuple of integers of row and column index pointing to the maximum element of the matrix.</returns>
    public Tuple<int, int> max()
    {
      int ret = 0;
      double retMax = matrix[0];
      for (int i = 1; i < matrix.Length; i++)
      {
        // The comparison is strict, so the first of several equal maxima is reported.
        if (retMax < matrix[i])
        {
          ret = i;
          retMax = matrix[i];
        }
      }
      return new Tuple<int, int>(ret % rows, ret / rows);
    }

    /// <summary>
    /// Returns the normInf of the given matrix.
    /// </summary>
    /// <returns>The normInf of the matrix.</returns>
    public double normInf()
    {
      // This is the largest sum of absolute values over the rows. For example, [1 -2; 3 4] gives
      // max(3, 7) = 7.
      double max = 0;
      double tmp = 0;
      int pos = 0;
      for (int i = 0; i < rows; i++)
      {
        pos = i;
        tmp = 0;
        for (int j = 0; j < cols; j++)
        {
          tmp += Math.Abs(matrix[pos]);
          pos += rows;
        }
        max = Math.Max(tmp, max);
      }
      return max;
    }

    /// <summary>Computes the the norm1 of a matrix.</summary>
    /// <returns>The maximum sum over each column.</returns>
    public double norm1()
    {
      // This is the largest sum of absolute values over the columns. For example, [1 -2; 3 4]
      // gives max(4, 6) = 6.
      double max = 0;
      double tmp = 0;
      int k = 0;
      for (int j = 0; j < cols; j++)
      {
        k = j * rows;
        tmp = 0;
        for (int i = 0; i < rows; i++)
        {
          tmp += Math.Abs(matrix[k]);
          k++;
        }
        max = Math.Max(tmp, max);
      }
      return max;
    }

    /// <summary>Add given matrix to this one.</summary>
    /// <param name="x">The matrix which will be added.</param>
    /// <returns>A matrix the sum of both (same dimensions).</returns>
    public Matrix add(Matrix x)
    {
      // A 1x1 argument is broadcast as a scalar to every element.
      if (x.NrCols == 1 && x.NrRows == 1)
        return add(x.matrix[0]);
      if (rows != x.rows || cols != x.cols)
        throw new SizeException(string.Format("Cannot add a matrix of size [{0},{1}] with a matrix of size [{2},{3}]", 
                                rows, cols, x.rows, x.cols));
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] += x.matrix[i];
      return this;
    }

    /// <summary>Add given matrix scaled by some value to this one. 
    /// Equivalent to the operation y = y + a * x (mathematical notation, same for matrices).</summary>
    /// <param name="k">The scalar value for the scaling.</param>
    /// <param name="x">The matrix which will be added.</param>
    /// <returns>A matrix the sum of both (same dimensions).</returns>
    public Matrix AddScaled(double k, Matrix x)
    {
      // A 1x1 argument adds k times its single value to every element.
      if (x.NrCols == 1 && x.NrRows == 1)
        return add(k * x.matrix[0]);
      if (rows != x.rows || cols != x.cols)
        throw new SizeException(string.Format("Cannot add a matrix of size [{0},{1}] with a matrix of size [{2},{3}]", 
                                              rows, cols, x.rows, x.cols));
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] += k * x.matrix[i];
      return this;
    }

		/// <summary>
		/// Adds a scalar to the matrix.
		/// </summary>
		/// <param name="x">The scalar to add to the matrix.</param>
		/// <returns>A matrix which was added a scalar on the returned matrix.</returns>
		public Matrix add(double x)
    {
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] += x;
      return this;
    }

    /// <summary>
    /// Adds a matrix to a matrix.
    /// </summary>
    /// <param name="x">The added matrix.</param>
    /// <param name="y">The matrix to get the added matrix.</param>
    /// <returns>A matrix with the adding.</returns>
    public static Matrix operator +(Matrix x, Matrix y)
    {
      // A 1x1 left operand is added to y as a scalar, so the result has the shape of y.
      if (x.NrRows == 1 && x.NrCols == 1)
        return new Matrix(y).add(x);
      return new Matrix(x).add(y);
    }

    /// <summary>
    /// Adds a scalar to a matrix.
    /// </summary>
    /// <param name="x">The scalar to add.</param>
    /// <param name="y">The matrix to get the scalar.</param>
    /// <returns>A matrix with the adding.</returns>
    public static Matrix operator +(double x, Matrix y)
    {
      return new Matrix(y).add(x);
    }

    /// <summary>
    /// Adds a matrix to a scalar.
    /// </summary>
    /// <param name="x">The matrix to add.</param>
    /// <param name="y">The scalar to get the added matrix.</param>
    /// <returns>A matrix with the adding.</returns>
    public static Matrix operator +(Matrix x, double y)
    {
      return new Matrix(x).add(y);
    }

    /// <summary>
    /// Subtracts a matrix from a matrix.
    /// </summary>
    /// <param name="x">The matrix to subtract.</param>
    /// <returns>A matrix with subtracting.</returns>
    public Matrix sub(Matrix x)
    {
      if (x.NrCols == 1 && x.NrRows == 1)
        return sub(x.matrix[0]);
      if (rows != x.rows || cols != x.cols)
        throw new SizeException(string.Format("Cannot subtract a matrix of size [{0},{1}] with a matrix of size [{2},{3}]", 
                                rows, cols, x.rows, x.cols));
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] -= x.matrix[i];
      return this;
    }

		/// <summary>
		/// Subtracts a scalar from a matrix.
		/// </summary>
		/// <param name="x">The scalar to subtract.</param>
		/// <returns>A matrix with subtracting.</returns>
		public Matrix sub(double x)
    {
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] -= x;
      return this;
    }

    /// <summary>
    /// Computes the subtraction of a matrix with another.
    /// </summary>
    /// <param name="x">The matrix to subtract.</param>
    /// <param name="y">The matrix to be subtracted.</param>
    /// <returns>A new matrix which in the difference entries.</returns>
    public static Matrix operator -(Matrix x, Matrix y)
    {
      // A 1x1 left operand gives scalar - y, computed as -y + scalar.
      if (x.NrRows == 1 && x.NrCols == 1)
        return new Matrix(y).neg().add(x);
      return new Matrix(x).sub(y);
    }

    /// <summary>
    /// Computes the subtraction of this matrix from a scalar.
    /// </summary>
    /// <param name="x">The scalar.</param>
    /// <param name="y">The matrix to be subtracted.</param>
    /// <returns>A new matrix which in the difference entries.</returns>
    public static Matrix operator -(double x, Matrix y)
    {
      return new Matrix(y).neg().add(x);
    }

    /// <summary>
    /// Computes the subtraction of a scalar from a matrix.
    /// </summary>
    /// <param name="x">The matrix from which the scalar should be subtracted.</param>
    /// <param name="y">The scalar.</param>
    /// <returns>A new matrix with subtracting elements.</returns>
    public static Matrix operator -(Matrix x, double y)
    {
      return new Matrix(x).sub(y);
    }

    /// <summary>
    /// Multiply each element.
    /// </summary>
    /// <param name="x">The matrix which gets multiplied element wise.</param>
    /// <returns>A new matrix in which every element is multiplied with the element in x.</returns>
    public Matrix multEach(Matrix x)
    {
      if (cols != x.cols || rows != x.rows)
        throw new SizeException(string.Format("Cannot multiply a matrix of size [{0},{1}] with a matrix of size [{2},{3}]", 
                                rows, cols, x.rows, x.cols));
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] *= x.matrix[i];
      return this;
    }

    /// <summary>
    /// Computes the product of two matrices element wise.
    /// </summary>
    /// <param name="x">The first matrix to multiply element wise.</param>
    /// <param name="y">The second matrix to multiply element wise.</param>
    /// <returns>A new matrix with each element the product of x and y component wise.</returns>
    public static Matrix multEach(Matrix x, Matrix y)
    {
      return new Matrix(x).multEach(y);
    }

    /// <summary>
    /// Computes the matrix product of this matrix with another one.
    /// </summary>
    /// <param name="x">The second matrix to multiply.</param>
    /// <returns>The product of this with x.</returns>
    public Matrix mult(Matrix x)
    {
      if (x.NrCols == 1 && x.NrRows == 1)
        return mult(x.matrix[0]);
      // The product is built in a new array, and this matrix then takes over that array and its
      // shape. A 1x1 argument is treated as a scalar.
      Matrix prod = this * x;
      rows = prod.rows;
      cols = prod.cols;
      matrix = prod.matrix;
      return this;
    }

    /// <summary>
    /// Multiplies the matrix with a scalar.
    /// </summary>
    /// <param name="x">The scalar to multiply.</param>
    /// <returns>The scalar multiplied matrix.</returns>
    public Matrix mult(double x)
    {
      for (int i = 0; i < matrix.Length; i++)
        matrix[i] *= x;
      return this;
    }

    /// <summary>
    /// Computes the matrix multiplication of two matrices.
    /// </summary>
    /// <param name="x">The first matrix.</param>
    /// <param name="y">The second matrix.</param>
    /// <returns>The matrix product of x and y.</returns>
    public static Matrix operator *(Matrix x, Matrix y)
    {
      // A 1x1 operand on either side is treated as a scalar. No dimension check is made against
      // the other operand in that case.
      if (x.cols == 1 && x.rows == 1)
        return new Matrix(y).mult(x);
      if (y.cols == 1 && y.rows == 1)
        return new Matrix(x).mult(y);
      if (x.cols != y.rows)
        throw new SizeException(string.Format("Cannot multiply a matrix of size [{0},{1}] with a matrix of size [{2},{3}]",
                                x.rows, x.cols, y.rows, y.cols));
      Matrix Res = new Matrix(x.rows, y.cols);
      for (int i = 0; i < Res.matrix.Length; i++)
      {
        // Result index i is row i % Res.rows and column i / Res.rows. The loop walks along a row
        // of x in steps of x.rows, and down the contiguous column of y. For example, a 2x3 matrix
        // times a 3x2 matrix at i = 3 starts at posX = 1 and posY = 3.
        int posX = i % Res.rows;        // The position of the first element in the first matrix to multiply
        int posY = (i / Res.rows) * y.rows;     // The position of the first element in the second matrix to multiply
        for (int j = 0; j < y.rows; j++)
        {
          Res.matrix[i] += x.matrix[posX] * y.matrix[posY];
          posX += x.rows;       // next column in the first matrix
          posY++;               // next row in the second matrix
        }
      }
      return Res;
    }

    /// <summary>
    /// Multiplies a scalar with a matrix.
    /// </summary>
    /// <param name="x">The scalar to multiply.</param>
    /// <param name="y">The matrix to multiply.</param>
    /// <returns>The matrix product of a scalar and a matrix.</returns>
    public static Matrix operator *(double x, Matrix y)
    {
      return new Matrix(y).mult(x);
    }

    /// <summary>
    /// Multiplies a matrix with a scalar.
    /// </summary>
    /// <param name="x">The matrix to multiply.</param>
    /// <param name="y">The scalar to multiply.</param>
    /// <returns>The matrix product with a scalar.</returns>
    public static Matrix operator *(Matrix x, double y)
    {
      return new Matrix(x).mult(y);
    }

    /// <summary>
    /// Divides each matrix entry with a scalar.
    /// </summary>
    /// <param name="x">The scalar argument.</param>
    /// <returns>A matrix with all elements divided by the specified scalar.</returns>
    public Matrix div(double x)
    {
      // Dividing by zero follows IEEE rules and gives infinity or NaN instead of an exception.
      for (int i = 0; i < matrix.Length; ++i)
        matrix[i] /= x;
      return this;
    }

		/// <summary>
		/// Divides each matrix entry of the matrix by a scalar.
		/// </summary>
		/// <param name="x">The matrix which each entry should be divided by a scalar.</param>
		/// <param name="y">The scalar divider.</param>
		/// <returns>A matrix with all elements divided by the specified scalar.</returns>
		public static Matrix operator /(Matrix x, double y)
    {
      return new Matrix(x).div(y);
    }
    #endregion
  }
}
