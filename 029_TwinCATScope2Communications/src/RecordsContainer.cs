using System.Collections.Generic;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Wraps a list of record ranges; GetRecords returns the same list instance, not a copy.
    /// </summary>
    public class RecordsContainer
    {
        public RecordsContainer(List<RecordTimeRange> records)
        {
            Records = records;
        }

        List<RecordTimeRange> Records { get; }

        public List<RecordTimeRange> GetRecords()
            => Records;

        public override string ToString()
        {
            string retValue = string.Empty;
            foreach (var item in Records)
            {
                // Items are joined with ", "; an empty list yields an empty string.
                if (string.IsNullOrEmpty(retValue))
                {
                    retValue += item.ToString();
                }
                else
                {
                    retValue += string.Format(", {0}", item);
                }
            }
            return retValue;
        }
    }
}
