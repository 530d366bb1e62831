/*
 * Formats array CSV output like its base class, but every value and every empty field ends with a
 * separator, which leaves a trailing separator.
 */
using System.Linq;

namespace TwinCAT.Measurement.Scope.API.Export
{
    /// <summary>
    /// Klasse für ein temporäres Exportfile für ein Array im CSV Format
    /// </summary>
    internal class CSVArrayAddSepTempFile : CSVArrayTempFile
    {
        #region CTor

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="ArraySeperator">ArraySeperator</param>
        public CSVArrayAddSepTempFile(char ArraySeperator) :
            base(ArraySeperator)
        {
        }

        #endregion CTor

        #region Methods

        /// <inheritdoc />
        protected override string _EmptyString(int length)
        {
            // Unlike the base Join, each field carries its own separator: with ';' and length 2
            // this yields " ; ;".
            return string.Join("", System.Linq.Enumerable.Repeat($" {Seperator}", length));
        }

        /// <inheritdoc />
        protected override void WriteValue(object value)
        {
            base.WriteValue(value);

            // The base writes separators only between elements; this adds one after the last
            // element.
            Write(ArraySeperator);
        }

        /// <inheritdoc />
        protected override void WriteValue(object value, double sf, double off, ulong bm)
        {
            base.WriteValue(value, sf, off, bm);

            // Same trailing separator for the scaled overload.
            Write(ArraySeperator);
        }

        #endregion Methods
    }
}
