/*
 * Summarizes the timing of a project's enabled acquisitions as display strings and counts, all
 * computed once in the constructor. GetUnit formats the sample-time bounds. RecordTimeToString
 * formats the record time, which only a ScopeProject provides, as days, hours, minutes and
 * seconds.
 */
using System;
using System.Linq;
using TwinCAT.Scope2.Communications.ScopeStatistics;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.API.Statistics
{
    class TimesModel : IScopeStatisticsTimes
    {
        #region  Constructors (1) 

        public TimesModel(ScopeProjectBase Project)
        {
            if (Project.GetEnabledAcquisitions().Any())
            {
                MaxSampleTime = GetUnit(Project.GetEnabledAcquisitions().Select(x => x.SampleTime).Max());
                MinSampleTime = GetUnit(Project.GetEnabledAcquisitions().Select(x => x.SampleTime).Min());
            }
            else
            {
                // With no enabled acquisitions, both bounds fall back to "1ms".
                MaxSampleTime = "1ms";
                MinSampleTime = "1ms";
            }
            var scopeProject = Project as ScopeProject;
            if(scopeProject != null)
            {
                RecordTime = RecordTimeToString(scopeProject.UseRecordTime);
            }
            else
            {
                // Other project kinds have no record time and show "-".
                RecordTime = "-";
            }

            // Counts acquisitions that set their own sample time instead of using the task's.
            FreeSampleTimes = Project.GetEnabledAcquisitions().Where(x => !x.UseTaskSampleTime).Count();
            // Only forced oversampling with a factor above 1 counts; a factor of 1 does not.
            Oversamples = Project.GetEnabledAcquisitions().Where(x => x.ForceOversampling == true && x.Oversample > 1).Count();
        }

        #endregion  Constructors 

        #region  Properties (5) 

        public string MaxSampleTime { get; private set; }

        public string MinSampleTime { get; private set; }

        public int FreeSampleTimes { get; private set; }

        public int Oversamples { get; private set; }

        public string RecordTime { get; private set; }


        #endregion  Properties 

        #region Methods (2) 

        /// <summary>
        /// Divides by 10000 to express the value in milliseconds, so 25000 becomes "2.5ms".
        /// </summary>
        private string GetUnit(uint sampleTime)
        {
            string unit = "ms";
            double value = sampleTime / 10000.0;
            return value.ToString() + unit;
        }

        /// <summary>
        /// Takes ticks at 10,000,000 per second, drops the sign and any fraction of a second, and
        /// returns dd:hh:mm:ss. For example, 3725 seconds gives seconds 5, minutes (3720/60)%60 =
        /// 2, hours (3718/3600)%24 = 1 and days 0, so the result is "00:01:02:05".
        /// </summary>
        private string RecordTimeToString(long rTime)
        {
            string time = "";
            Int64[] unit = new Int64[4];
            // Windows stores ticks 
            if (rTime < 0)
                rTime *= -1;

            rTime /= 10000000;
            unit[3] = rTime % 60;
            unit[2] = ((rTime - unit[3]) / 60) % 60;
            unit[1] = ((rTime - unit[2] - unit[3]) / 3600) % 24;
            unit[0] = ((rTime - unit[1] - unit[2] - unit[3]) / 86400);

            // Pads each group below 10 with a leading zero and puts a colon between groups, but
            // not after the last one.
            for (int i = 0; i < 4; i++)
            {
                if (unit[i] < 10) time += "0";
                time += unit[i].ToString();
                if (i == 3) break;
                time += ":";
            }
            return time;
        }

        #endregion Methods
    }
}
