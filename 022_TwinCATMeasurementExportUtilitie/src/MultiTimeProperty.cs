using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TwinCAT.Measurement.Export.Utilities
{
    /// <summary>
    /// A time given in two forms: as file time (100 ns ticks since 1601, UTC) and, where it is a
    /// date, as date and time (ISO 8601, UTC).
    /// </summary>
    public class MultiTimeProperty : IProperty
    {
        public MultiTimeProperty(string name, long fileTime)
        {
            Name = name;
            FileTime = fileTime;
        }

        public string Name { get; }
        public long FileTime { get; }

        /// <summary>Whether the file time is a date (0001-01-01 to 9999-12-31 UTC).</summary>
        private bool IsDate => FileTime >= 0 && FileTime <= DateTime.MaxValue.ToFileTimeUtc();

        public IEnumerable<object> GetObjectValues()
        {
            yield return FileTime;
            if (IsDate)
                yield return DateTime.FromFileTimeUtc(FileTime);
        }

        public IEnumerable<string> GetStringValues()
        {
            yield return FileTime.ToString(CultureInfo.InvariantCulture);
            if (IsDate)
                yield return DateTime.FromFileTimeUtc(FileTime).ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ", CultureInfo.InvariantCulture);
        }

        public string GetStringValue()
        {
            return GetStringValues().FirstOrDefault();
        }
    }
}
