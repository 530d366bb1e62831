/*
 * Summarizes the project's enabled acquisitions by data type for the statistics view. The
 * constructor fills three read-only figures: the total of enabled acquisitions, the project's
 * distinct count, and a table with one row per type. Each row holds the type name, the count of
 * distinct acquisitions and the count of every enumerated entry. Arrays are grouped under "ARRAY"
 * unless forced oversampling is set; in that case they count under their own DataType, like
 * scalars. GetDataTypes is shared with DataTypeDetailModel, so both use the same rows.
 */
namespace TwinCAT.Measurement.Scope.API.Statistics
{
    using System.Collections.Generic;
    using System.Linq;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Scope2.Communications.ScopeStatistics;

    internal class DataTypeModel : IScopeStatisticsDataTypes
    {
        public DataTypeModel(ScopeProjectBase project)
        {
            // Count() counts each entry returned, including any repeated acquisition.
            TotalVariables = project.GetEnabledAcquisitions().Count();
            TotalCollectedVariables = project.GetDifferentAcquisitionCount();
            DataTypes = GetList(project);
        }

        /// <summary>
        /// 2dim types collection (DataTypes[i, 0] = Type, DataTypes[i, 1] = single count, DataTypes[i, 2] = complete count)
        /// </summary>
        public object[,] DataTypes
        {
            get;
            private set;
        }

        /// <summary>
        /// all project variables
        /// </summary>
        public int TotalVariables
        {
            get;
            private set;
        }

        /// <summary>
        /// all collected variables, (arrays are as one)
        /// </summary>
        public int TotalCollectedVariables
        {
            get;
            private set;
        }

        private object[,] GetList(ScopeProjectBase project)
        {
            List<string> types = GetDataTypes(project);
            // Rows follow GetDataTypes order, and the columns are name, distinct count and
            // complete count.
            object[,] ret = new object[types.Count, 3];

            for (int i = 0; i < types.Count; i++)
            {
                ret[i, 0] = types[i];
                ret[i, 1] = GetSingleValues(project, types[i]);
                // Each row rescans all enabled acquisitions twice, so the work grows with the
                // number of types times the number of acquisitions.
                ret[i, 2] = GetCompleteCount(project, types[i]);
            }

            return ret;
        }

        /// <summary>
        /// Types are listed in the order they are first met, and List.Contains keeps each name
        /// once. Example: entries of type X, an array, type Y, and type X again give [X, "ARRAY",
        /// Y].
        /// </summary>
        internal static List<string> GetDataTypes(ScopeProjectBase project)
        {
            List<string> DataTypes = new List<string>();

            foreach (Acquisition a in project.GetEnabledAcquisitions())
            {
                // statistics ignore forced oversamplings
                if (a.IsArray && !a.ForceOversampling)
                {
                    // This literal must match the ones in GetSingleValues, GetCompleteCount and
                    // DataTypeDetailModel. A DataType whose ToString gives "ARRAY" would be merged
                    // with the arrays.
                    string Type = "ARRAY";
                    if (!DataTypes.Contains(Type))
                    {
                        DataTypes.Add(Type);
                    }
                }
                else
                {
                    if (!DataTypes.Contains(a.DataType.ToString()))
                    {
                        DataTypes.Add(a.DataType.ToString());
                    }
                }
            }

            return DataTypes;
        }

        /// <summary>
        /// shows how many variables in the project have this dataType signal (for arrays only one item is counted)
        /// </summary>
        /// <param name="DataType"></param>
        /// <returns></returns>
        private int GetSingleValues(ScopeProjectBase project, string DataType)
        {
            int count = 0;
            // Distinctness is decided by List.Contains, so an acquisition returned twice counts
            // once here.
            List<Acquisition> vars = new List<Acquisition>();

            foreach (Acquisition a in project.GetEnabledAcquisitions())
            {
                // statistics ignore forced oversamplings
                if (a.IsArray && !a.ForceOversampling)
                {
                    if (DataType == "ARRAY")
                    {
                        if (!vars.Contains(a))
                        {
                            vars.Add(a);
                            count += 1;
                        }
                    }
                }
                else
                {
                    if (a.DataType.ToString() == DataType)
                    {
                        if (!vars.Contains(a))
                        {
                            vars.Add(a);
                            count += 1;
                        }
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// shows how many variables (sepearated by their element nr.) the data type completes
        /// </summary>
        /// <param name="DataType"></param>
        /// <returns></returns>
        private int GetCompleteCount(ScopeProjectBase project, string DataType)
        {
            int count = 0;

            foreach (Acquisition a in project.GetEnabledAcquisitions())
            {
                // statistics ignore forced oversamplings
                if (a.IsArray && !a.ForceOversampling)
                {
                    if (DataType == "ARRAY")
                    {
                        // No deduplication is done here: every entry counts, so this figure is
                        // never below the single count for the same type.
                        count += 1;
                    }
                }
                else
                {
                    if (a.DataType.ToString() == DataType)
                    {
                        count += 1;
                    }
                }
            }

            return count;
        }
    }
}
