using System.Collections.Generic;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Export
{
    /// <summary>
    /// Represents a continues part of a table in a DataBase 
    /// </summary>
    internal class DataBaseExportBlock
    {
        /// <summary>
        /// Gets or sets the values.
        /// </summary>
        internal List<object[]> Rows;
        /// <summary>
        /// Initializes a new instance of the <see cref="DataBaseExportBlock"/> class.
        /// </summary>
        public DataBaseExportBlock()
        {
            // A block begins empty; rows are appended in time order by AddRow.
            this.Rows = new List<object[]>();
        }

        /// <summary>
        /// Adds the row.
        /// </summary>
        /// <param name="Values">The values.</param>
        internal void AddRow(object[] Values)
        {
            // The array is stored by reference, so changing it after adding also changes the row.
            Rows.Add(Values);
        }
    }
}
