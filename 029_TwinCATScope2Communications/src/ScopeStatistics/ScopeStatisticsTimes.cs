/*
 * Summarizes the timing settings of a serialized scope view: the configured record time, how many
 * enabled channels use their own sample time or forced oversampling, and the smallest and largest
 * enabled sample times. The constructor computes each value once from the chart tree and stores it
 * as a formatted string or a count, which the read-only properties return. Sample times count 100
 * ns units and are shown in milliseconds; the record time is shown as days, hours, minutes and
 * seconds.
 */
using System;


namespace TwinCAT.Scope2.Communications.ScopeStatistics
{
    public class ScopeStatisticsTimes : IScopeStatisticsTimes
    {
        /// <summary>
        /// Starting value of the minimum search, so any real sample time is lower.
        /// </summary>
        public const UInt32 UINT_MAX = 4294967295;
        private string recordTime;
        private int freeSampleTimes;
        private int oversamples;
        private string minSampleTime;
        private string maxSampleTime;

        public ScopeStatisticsTimes(ScopeViewSerializable scope)
        {
            recordTime = rTimeToString(GetRecordTime(scope));
            freeSampleTimes = CountFreeSampleTimes(scope);
            oversamples = CountOversamples(scope);
            minSampleTime = GetUnit(GetMinSampleTime(scope));
            maxSampleTime = GetUnit(GetMaxSampleTime(scope));
        }

        public string RecordTime { get { return recordTime; } }
        public int FreeSampleTimes { get { return freeSampleTimes; } }
        public int Oversamples { get { return oversamples; } }
        public string MinSampleTime { get { return minSampleTime; } }
        public string MaxSampleTime { get { return maxSampleTime; } }

        private Int64 GetRecordTime(ScopeViewSerializable scope)
        {
            return scope.Operating.RecordTime;
        }

        /// <summary>
        /// Formats a tick count as "DD:HH:MM:SS". The sign is dropped, dividing by 10,000,000 gives
        /// whole seconds, and each part below 10 gets a leading zero. Example: 937,840,000,000
        /// gives 93,784 s, which is 1 day, 2 h, 3 min and 4 s, so the result is "01:02:03:04". Days
        /// are not capped, so 100 days or more print three or more digits.
        /// </summary>
        private string rTimeToString(Int64 rTime)
        {
            string values, helper, separator;
            values = "";
            Int64[] values_ = new Int64[4];
            separator = ":";
            if (rTime < 0)
            {
                rTime = rTime * (-1);
            }
            rTime = rTime / 10000000;
            values_[3] = rTime % 60;
            values_[2] = (rTime / 60) % 60;
            values_[1] = (rTime / 3600) % 24;
            values_[0] = rTime / (24 * 3600);
            for (int i = 0; i < 4; i++)
            {
                if (values_[i] < 10)
                {
                    helper = "0";
                    values += helper;
                }

                values = values + values_[i].ToString();
                // Returning after the seconds part keeps a separator from being added at the end.
                if (i == 3)
                {
                    return values;
                }
                values = values + separator;
            }
            return values;
        }

        /// <summary>
        /// Counts enabled Y-axis channels and XY channel Y acquisitions that do not use the task
        /// sample time; the X acquisitions of XY channels are not checked.
        /// </summary>
        private int CountFreeSampleTimes(ScopeViewSerializable scope)
        {
            int counterCh = 0;
            int counterChXY = 0;
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                foreach (ScopeYAxisSerializable yAxis in chart.YAxes)
                {
                    foreach (ScopeChannelSerializable ch_ in yAxis.Channels)
                    {
                        if (ch_.Acquisition.Disabled == false && ch_.Acquisition.UseTaskSampletime == false)
                        {
                            counterCh++;
                        }
                    }
                }
                foreach (ScopeXYAxisSerializable xyAxis in chart.XYAxes)
                {
                    foreach (ScopeXYChannelSerializable ch_xy in xyAxis.XYChannels)
                    {
                        if (ch_xy.Acquisition.Disabled == false && ch_xy.Acquisition.UseTaskSampletime == false)
                        {
                            counterChXY++;
                        }
                    }
                }
            }
            return counterCh + counterChXY;
        }

        /// <summary>
        /// Counts enabled acquisitions with forced oversampling and Oversample above 1. An XY
        /// channel counts once if either its Y or its X acquisition qualifies, so one with both
        /// oversampled still adds only 1.
        /// </summary>
        private int CountOversamples(ScopeViewSerializable scope)
        {
            int counterCh = 0;
            int counterChXY = 0;
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                foreach (ScopeYAxisSerializable yAxis in chart.YAxes)
                {
                    foreach (ScopeChannelSerializable ch_ in yAxis.Channels)
                    {
                        if (ch_.Acquisition.Disabled == false && ch_.Acquisition.ForceOversampling && ch_.Acquisition.Oversample > 1)
                        {
                            counterCh++;
                        }
                    }
                }
                foreach (ScopeXYAxisSerializable xyAxis in chart.XYAxes)
                {
                    foreach (ScopeXYChannelSerializable ch_xy in xyAxis.XYChannels)
                    {
                        if ((ch_xy.Acquisition.Disabled == false && ch_xy.Acquisition.ForceOversampling && ch_xy.Acquisition.Oversample > 1) ||
                            (ch_xy.XAcquisition.Disabled == false && ch_xy.XAcquisition.ForceOversampling && ch_xy.XAcquisition.Oversample > 1))
                        {
                            counterChXY++;
                        }
                    }
                }
            }
            return counterCh + counterChXY;
        }

        /// <summary>
        /// Returns the smallest sample time among enabled Y-axis channels and XY channel Y
        /// acquisitions. The counters named counterNotDisabled... are increased for disabled
        /// channels. When they equal the channel counts, meaning every channel is disabled or there
        /// are none, the result is 0 rather than UINT_MAX, and GetUnit shows it as "0ms".
        /// </summary>
        private UInt32 GetMinSampleTime(ScopeViewSerializable scope)
        {
            UInt32 minSamplTimeCh = UINT_MAX;
            UInt32 minSamplTimeChXY = UINT_MAX;
            int counterChannel = 0;
            int counterChannelXY = 0;
            int counterNotDisabledChannel = 0;
            int counterNotDisabledChannelXY = 0;
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                foreach (ScopeYAxisSerializable yAxis in chart.YAxes)
                {
                    foreach (ScopeChannelSerializable ch_ in yAxis.Channels)
                    {
                        counterChannel++;
                        if (ch_.Acquisition.Disabled == false)
                        {
                            if (ch_.Acquisition.SampleTime < minSamplTimeCh)
                            {
                                minSamplTimeCh = ch_.Acquisition.SampleTime;
                            }
                        }
                        else
                        {
                            counterNotDisabledChannel++;
                        }
                    }
                }
                foreach (ScopeXYAxisSerializable xyAxis in chart.XYAxes)
                {
                    foreach (ScopeXYChannelSerializable ch_xy in xyAxis.XYChannels)
                    {
                        counterChannelXY++;
                        if (ch_xy.Acquisition.Disabled == false)
                        {
                            if (ch_xy.Acquisition.SampleTime < minSamplTimeChXY)
                            {
                                minSamplTimeChXY = ch_xy.Acquisition.SampleTime;
                            }
                        }
                        else
                        {
                            counterNotDisabledChannelXY++;
                        }
                    }
                }

            }
            if (counterNotDisabledChannel == counterChannel && counterNotDisabledChannelXY == counterChannelXY)
            {
                return 0;
            }
            else
            {
                // A group with no enabled channel keeps UINT_MAX, so the other group's minimum
                // wins. On a tie the XY value is returned, which is the same number.
                if (minSamplTimeCh < minSamplTimeChXY)
                {
                    return minSamplTimeCh;
                }
                else
                {
                    return minSamplTimeChXY;
                }
            }

        }

        /// <summary>
        /// Returns the largest sample time among the same enabled acquisitions. It starts at 0, so
        /// a view with no enabled channels gives 0.
        /// </summary>
        private UInt32 GetMaxSampleTime(ScopeViewSerializable scope)
        {
            UInt32 maxSamplTimeCh = 0;
            UInt32 maxSamplTimeChXY = 0;
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                foreach (ScopeYAxisSerializable yAxis in chart.YAxes)
                {
                    foreach (ScopeChannelSerializable ch_ in yAxis.Channels)
                    {
                        if (ch_.Acquisition.Disabled == false && ch_.Acquisition.SampleTime > maxSamplTimeCh)
                        {
                            maxSamplTimeCh = ch_.Acquisition.SampleTime;
                        }
                    }
                }
                foreach (ScopeXYAxisSerializable xyAxis in chart.XYAxes)
                {
                    foreach (ScopeXYChannelSerializable ch_xy in xyAxis.XYChannels)
                    {
                        if (ch_xy.Acquisition.Disabled == false && ch_xy.Acquisition.SampleTime > maxSamplTimeChXY)
                        {
                            maxSamplTimeChXY = ch_xy.Acquisition.SampleTime;
                        }
                    }
                }
            }
            if (maxSamplTimeCh > maxSamplTimeChXY)
            {
                return maxSamplTimeCh;
            }
            else
            {
                return maxSamplTimeChXY;
            }
        }

        /// <summary>
        /// Same conversion as in the target statistics, 10000 units per millisecond: 2500 gives
        /// "0.25ms", formatted with the current culture.
        /// </summary>
        private string GetUnit(UInt32 sampleTime)
        {
            String sampletime_;
            String units = "ms";
            sampletime_ = (sampleTime / (double)10000) + units;
            return sampletime_;
        }
    }

}
