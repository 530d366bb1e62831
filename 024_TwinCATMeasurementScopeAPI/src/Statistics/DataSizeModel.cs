/*
 * Computes three size figures for a scope project and passes them to StatisticsDataSizeModel: the
 * memory all enabled acquisitions need, the byte size of the project file on disk, and a data rate
 * derived from the memory size. Memory size and data rate are non-zero only for a ScopeProject,
 * since the record time comes from that type.
 */
namespace TwinCAT.Measurement.Scope.API.Statistics
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Scope2.Communications.ScopeStatistics;

    internal class DataSizeModel : StatisticsDataSizeModel
    {
        /// <summary>
        /// Block size passed to every Acquisition.GetDataSize call.
        /// </summary>
        const uint defaultBlockSize = 16;

        public DataSizeModel(ScopeProjectBase Project) : base(GetMemorySize(Project), GetConfigDataSize(Project), GetDataStream(Project))
        {
        }

        private static ulong GetMemorySize(ScopeProjectBase project)
        {
            ulong Size = 0;
            List<Acquisition> Vars = new List<Acquisition>();

            foreach (Acquisition a in project.GetEnabledAcquisitions())
            {
                // An acquisition enumerated more than once is counted only once, with equality
                // judged by List.Contains.
                if (!Vars.Contains(a))
                {
                    Vars.Add(a);
                    ScopeProject Project = project as ScopeProject;

                    if (Project != null)
                    {
                        Size += a.GetDataSize(Project.UseRecordTime, defaultBlockSize);
                    }
                }
            }

            return Size;
        }

        private static ulong GetDataStream(ScopeProjectBase project)
        {
            ScopeProject Project = project as ScopeProject;

            if (Project != null)
            {
                // The memory size is scaled by 1E7 divided by the record time. For example, 2000
                // bytes with a record time of 20000000 give 2000 × 0.5 = 1000.
                return (ulong)(GetMemorySize(project) * (1E7 / Project.UseRecordTime));
            }

            return 0;
        }

        /// <summary>
        /// gets this project File Size in bytes
        /// </summary>
        /// <returns></returns>
        private static ulong GetConfigDataSize(ScopeProjectBase project)
        {
            try
            {
                if (string.IsNullOrEmpty(project.FilePath))
                {
                    return 0;
                }

                FileInfo fi = new FileInfo(project.FilePath);
                // A missing file gives 0. An invalid path raises ArgumentException, which is
                // caught below; other exceptions propagate.
                return (ulong)(fi.Exists ? fi.Length : 0);
            }
            catch (ArgumentException)
            {
                return 0;
            }
        }
    }
}
