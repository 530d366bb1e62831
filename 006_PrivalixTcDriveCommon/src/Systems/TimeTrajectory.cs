using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon.Exceptions;

namespace Privalix.TcDriveCommon.Systems
{
    /// <summary>
    /// Class handling time vector trajectories
    /// </summary>
    public class TimeTrajectory
    {
        #region properties
        Vector time;
        /// <summary>
        /// Time vector
        /// </summary>
        public Vector Time
        {
            get { return time; }
            set { time = value; }
        }

        Matrix data;
        /// <summary>
        /// Row-vectors of desired data over time
        /// </summary>
        public Matrix Data { get { return data; } }
        #endregion

        #region public methods
        /// <summary>
        /// Reads a <see cref="TimeTrajectory"/> from a csv file
        /// </summary>
        /// <param name="filename">
        /// Name of csv file to be read
        /// </param>
        /// <param name="cultureInfo">
        /// <see cref="NumberFormatInfo"/> from which string formats of numbers in the file are interpreted
        /// (e.g. "." or "," as decimal point, or scientific notation symbol)
        /// </param>
        /// <param name="seperator">
        /// Value seperator,
        /// defaults to ','
        /// </param>
        /// <returns>
        /// TimeTrajectory object from the csv
        /// </returns>
        public static TimeTrajectory ReadCsv(String filename, CultureInfo cultureInfo = null, char seperator = ',')
        {
            Matrix data = null;
            try
            {
                 // Only a wrong separator and a size mismatch are wrapped with the file name;
                 // other exceptions from the reader pass through unchanged.
                 data = Matrix.ReadCSVFile(filename, cultureInfo, seperator);
            }
            catch (WrongSeperatorException e)
            {
                throw new FileNotReadableException("Not readable file", e) { File = filename };
            }
            catch (SizeException e)
            {
                throw new FileNotReadableException("Not readable file", e) { File = filename };
            }

            // A null matrix from the reader yields a null trajectory and not an exception.
            if (data is null)
                return null;

            // The first column is the time and each further column becomes one row of Data; a file
            // with columns t, a, b gives a 2 by n data matrix.
            TimeTrajectory result = new TimeTrajectory
            {
                // extract time column
                time = data.col(0),
                // extract data columns and transpose
                data = data.colSlice(1, data.NrCols - 1).transpose()
            };

            return result;
        }
        #endregion

        #region static methods / operators
        /// <summary>
        /// Stacks trajectories into a single big trajectory
        /// </summary>
        /// <param name="trajectories">
        /// List of trajectories to be stacked on top of each other in time
        /// </param>
        /// <returns>
        /// <see cref="TimeTrajectory"/> object containing all stacked trajectories.
        /// null if the trajectories differ in the number of data rows
        /// </returns>
        public static TimeTrajectory stackTrajectories(List<TimeTrajectory> trajectories)
        {
            int queueLength = 0;
            // The first trajectory defines the number of data rows; an empty list makes First
            // throw.
            int queueDim = trajectories.First<TimeTrajectory>().Data.NrRows;
            foreach (TimeTrajectory tj in trajectories)
            {
                queueLength += tj.Time.Length;
                if (queueDim != tj.Data.NrRows)
                    return null;
            }

            // The result length is the sum of all lengths; trajectories of 10 and 5 samples give
            // 15.
            TimeTrajectory result = new TimeTrajectory(queueLength, queueDim);

            int ctr = 0;
            foreach (TimeTrajectory tj in trajectories)
            {
                // Each trajectory is placed right after the previous one, and the time values are
                // copied unchanged, so they are not shifted to follow on from each other.
                result.time.setSlice(ctr, tj.Time);
                result.Data.setSlice(0, ctr, tj.Data);
                ctr += tj.Time.Length;
            }

            return result;
        }
        #endregion

        /// <summary>
        /// store <see cref="TimeTrajectory"/> object to csv
        /// </summary>
        /// <param name="filename">
        /// Desired filename
        /// </param>
        /// <param name="cultureInfo">
        /// <see cref="NumberFormatInfo"/> which defines string formats of numbers in the file 
        /// (e.g. "." or "," as decimal point, or scientific notation symbol)
        /// </param>
        /// <param name="seperator">
        /// Value seperator,
        /// defaults to ','
        /// </param>
        public void StoreToCSV(String filename, CultureInfo cultureInfo = null, char seperator = ',')
        {
            // The file layout mirrors ReadCsv: time in column 0, then one column per data row, so
            // a stored file reads back to the same layout.
            Matrix data = new Matrix(time.Size, 1 + this.data.NrRows);

            Matrix dataTrans = Matrix.transpose(this.data);
            data.setCol(0, time);
            for (int in_col = 0; in_col < dataTrans.NrCols; in_col++)
            {
                data.setCol(in_col + 1, dataTrans.col(in_col));
            }
            data.WriteCSVFile(filename, cultureInfo, seperator);
        }

        #region constructors
        /// <summary>
        /// Default Constructor
        /// </summary>
        public TimeTrajectory()
        {
        }

        /// <summary>
        /// Constructor with predefined sizes
        /// </summary>
        /// <param name="nrElements">Number of elements in the time trajectory</param>
        /// <param name="nrData"> Number of data vectors to store</param>
        public TimeTrajectory(int nrElements, int nrData)
        {
            time = new Vector(nrElements, 0);
            // Data rows are signals and columns are time samples, matching the transposed layout
            // ReadCsv produces.
            data = new Matrix(nrData, nrElements, 0);
        }
        #endregion
    }

}
