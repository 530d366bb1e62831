/*
 * Wraps a list of data tables as a single IDataType. Per-table values, units and unit flags are
 * joined into combined forms, and a combined value is split back across the tables. The list
 * passed in is stored as is, so the caller's later changes show through; DeepClone gives an
 * independent copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CalreTra.TcDriveBase
{
    public class MultiDataTableType : IDataType
    {
        private IList<DataTableType> data;

        public MultiDataTableType(IList<DataTableType> dat)
        {
            data = dat;
        }

        public IList<DataTableType> DataTables { get {return data;} }

        /// <summary>
        /// For tables with values "1" and "2" this gives "[1 | 2]", and no tables give "[]"; the
        /// trailing separator is removed by shortening the builder by its three characters.
        /// </summary>
        public string Value
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("[");
                foreach (DataTableType dat in data)
                {
                    sb.Append(dat.Value).Append(" | ");
                }
                if (data.Count > 0)
                {
                    sb.Length -= 3;
                }
                sb.Append("]");
                return sb.ToString();                
            }
            // Text up to and including the first "[" is dropped; if there is none, the whole
            // string is used. The rest is split on '|' and the pieces go to the tables in order
            // without trimming, so "[1 | 2]" sends "1 " and " 2]". Extra pieces are ignored, and
            // missing ones leave the remaining tables unchanged.
            set
            {
                int ix = value.IndexOf("[") + 1;
                string[] items = (value.Substring(ix)).Split(new char[] { '|' });
                ix = 0;
                foreach (string s in items)
                {
                    if (ix >= data.Count)
                    {
                        break;
                    }
                    data[ix].Value = s;
                    ix++;
                }                
            }
        }

        /// <summary>
        /// True when no table has items, and also when there are no tables.
        /// </summary>
        public bool HasNoData
        {
            get
            {
                bool hasData = false;
                foreach (DataTableType dat in DataTables)
                {
                    hasData |= dat.item.Length > 0;
                }
                return !hasData;
            }
        }

        public List<DataSheetDataUnitType> UnitSiDenominator 
        {
            get
            {
                List<DataSheetDataUnitType> retVal = new List<DataSheetDataUnitType>();

                foreach (DataTableType dtt in DataTables)
                {
                    retVal.Add(dtt.unitSiDenominator);
                }

                return retVal;
            }
        }

        /// <summary>
        /// An out-of-range index gives none; otherwise the first unit of that table is returned.
        /// </summary>
        public DataSheetDataUnitType GetUnitSiDenominator(int idx)
        {
            if (idx < 0 || idx >= DataTables.Count)
            {
                return DataSheetDataUnitType.none;
            }
            else
            {
                return DataTables[idx].GetUnitSiDenominator(0);
            }
        }

        /// <summary>
        /// An out-of-range index gives false instead of throwing.
        /// </summary>
        public bool IsUnitSiDenominatorSpecified(int idx)
        {
            if (idx < 0 || idx >= DataTables.Count)
            {
                return false;
            }
            else
            {
                return DataTables[idx].unitSiDenominatorSpecified;
            }
        }

        public List<DataSheetDataUnitType> UnitSiNumerator
        {
            get
            {
                List<DataSheetDataUnitType> retVal = new List<DataSheetDataUnitType>();

                foreach (DataTableType dtt in DataTables)
                {
                    retVal.Add(dtt.unitSiNumerator);
                }

                return retVal;
            }
        }

        public DataSheetDataUnitType GetUnitSiNumerator(int idx)
        {
            if (idx < 0 || idx >= DataTables.Count)
            {
                return DataSheetDataUnitType.none;
            }
            else
            {
                return DataTables[idx].GetUnitSiNumerator(0);
            }
        }

        public bool IsUnitSiNumeratorSpecified(int idx)
        {
            if (idx < 0 || idx >= DataTables.Count)
            {
                return false;
            }
            else
            {
                return DataTables[idx].unitSiNumeratorSpecified;
            }
        }

        /// <summary>
        /// Each table is deep-cloned into a new list, so the clone shares no tables with this
        /// object.
        /// </summary>
        public IDataType DeepClone()
        {
            List<DataTableType> cloneData = new List<DataTableType>();

            foreach (DataTableType dt in data)
            {
                cloneData.Add((DataTableType)dt.DeepClone());
            }

            MultiDataTableType cloneMdt = new MultiDataTableType(cloneData);

            return cloneMdt;
        }

        /// <summary>
        /// Same join pattern as Value, but with parentheses and " , ": two tables give "(u1 , u2)".
        /// </summary>
        public string GetUnitString()
        {
            StringBuilder retVal = new StringBuilder();
            retVal.Append("(");
            foreach (DataTableType dat in this.data)
            {
                retVal.Append(dat.GetUnitString()).Append(" , ");
            }
            if (data.Count > 0)
            {
                retVal.Length -= 3;
            }
            retVal.Append(")");
            return retVal.ToString();
        }
    }
}
