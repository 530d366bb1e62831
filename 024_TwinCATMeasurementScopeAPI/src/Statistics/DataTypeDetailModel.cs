/*
 * Breaks the project's enabled acquisitions down by sample time, with one DetailInfo per distinct
 * sample time in ascending order. Each DetailInfo takes the shared type list from
 * DataTypeModel.GetDataTypes and counts how many acquisitions with its sample time fall under each
 * type. It also states how many were counted out of all entries at that sample time. Arrays
 * without forced oversampling are grouped as "ARRAY", matching DataTypeModel.
 */
namespace TwinCAT.Measurement.Scope.API.Statistics
{
    using System.Collections.Generic;
    using System.Linq;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Scope2.Communications.ScopeStatistics;

    internal class DataTypeDetailModel : IScopeStatisticsDetails
    {
        private List<IDetailedInfos> _DataTypeInfos;

        public DataTypeDetailModel(ScopeProjectBase Project)
        {
            _DataTypeInfos = new List<IDetailedInfos>();
            // A SortedSet both removes duplicate sample times and orders them, so the DetailInfo
            // entries run from the smallest sample time to the largest.
            SortedSet<uint> SampleTimes = new SortedSet<uint>();

            List<string> DataTypes = DataTypeModel.GetDataTypes(Project);

            foreach (Acquisition a in Project.GetEnabledAcquisitions())
            {
                if (!SampleTimes.Contains(a.SampleTime))
                {
                    SampleTimes.Add(a.SampleTime);
                }
            }

            foreach (uint Value in SampleTimes)
            {
                // Every DetailInfo receives the full project type list, so a type with no
                // acquisitions at this sample time still appears with a count of 0.
                _DataTypeInfos.Add(new DetailInfo(Project, Value, DataTypes));
            }
        }

        public List<IDetailedInfos> DataTypeInfos
        {
            get { return _DataTypeInfos; }
        }

        /// <summary>
        /// Instance of Information about each subsection
        /// </summary>
        private class DetailInfo : IDetailedInfos
        {
            public DetailInfo(ScopeProjectBase project, uint SampleTime, List<string> DataTypes)
            {
                this.SampleTime = GetUnit(SampleTime);
                this.DataTypes = new object[DataTypes.Count, 2];
                // vars is shared across all types in this DetailInfo, so each acquisition is
                // counted once for the whole sample time even if it is enumerated again.
                List<Acquisition> vars = new List<Acquisition>();

                for (int i = 0; i < DataTypes.Count; i++)
                {
                    string DataType = DataTypes[i];
                    int complete_count = 0;
                    int single_count = 0;

                    foreach (Acquisition a in project.GetEnabledAcquisitions().Where(x => x.SampleTime == SampleTime))
                    {
                        if (a.IsArray && !a.ForceOversampling)
                        {
                            if (DataType == "ARRAY")
                            {
                                complete_count += 1;
                                if (!vars.Contains(a))
                                {
                                    single_count += 1;
                                    vars.Add(a);
                                }
                            }
                        }
                        else
                        {
                            if (a.DataType.ToString() == DataType)
                            {
                                complete_count += 1;
                                if (!vars.Contains(a))
                                {
                                    single_count += 1;
                                    vars.Add(a);
                                }
                            }
                        }                        
                    }

                    this.DataTypes[i, 0] = DataType;
                    // Unlike DataTypeModel.DataTypes, this array has only two columns: the type
                    // name and the distinct count.
                    this.DataTypes[i, 1] = single_count;
                }

                // Example: three entries at this sample time, one acquisition appearing twice
                // among them, give "2/3".
                this.Total = string.Format("{0}/{1}", vars.Count, project.GetEnabledAcquisitions().Where(x => x.SampleTime == SampleTime).Count());
            }

            public object[,] DataTypes { get; set; }

            public string SampleTime { get; set; }

            public string Total { get; set; }

            private string GetUnit(uint sampleTime)
            {
                string Unit = "ms";
                // Sample times are divided by 10000 to get milliseconds, so 10000 gives "1ms" and
                // 5000 gives "0.5ms". ToString uses the current culture's decimal separator.
                return ((double)sampleTime / 10000).ToString() + Unit;
            }
        }
    }
}
