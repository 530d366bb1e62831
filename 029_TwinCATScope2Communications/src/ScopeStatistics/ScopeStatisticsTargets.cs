/*
 * Builds one summary entry for each distinct AMS Net ID found among the enabled acquisitions of a
 * serialized scope view. The constructor runs the whole analysis once. GetTargetSystems and
 * GetXAcquisition flatten the chart tree into acquisition lists, and the counting helpers filter
 * those lists or rescan the charts by Net ID. For each new target it also opens an ADS connection
 * and reads an XML target description, from which version and OS image details are parsed. Results
 * are exposed read-only through TargetInformation, in the order the targets are first met.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using TwinCAT.Ads;

namespace TwinCAT.Scope2.Communications.ScopeStatistics
{
    public class ScopeStatisticsTargets : IScopeStatisticsTargets
    {
        /// <summary>
        /// Upper bound of UInt32, used as the starting value of the minimum sample time search so
        /// that any real sample time replaces it.
        /// </summary>
        public const UInt32 UINT_MAX = 4294967295;
        /// <summary>
        /// Assigned only in the constructor, so later changes to the scope view are not reflected
        /// here.
        /// </summary>
        private List<ITargetInfos> targetInformation;
        public ScopeStatisticsTargets(ScopeViewSerializable scope)
        {
            targetInformation = GetTargetInformation(scope);
        }

        public List<ITargetInfos> TargetInformation { get { return targetInformation; } }

        /// <summary>
        /// Walks the enabled acquisitions in chart order and creates an entry only the first time a
        /// Net ID appears. Later acquisitions of the same target are skipped here, but the helpers
        /// still count them because each helper rescans the full lists for that Net ID.
        /// </summary>
        private List<ITargetInfos> GetTargetInformation(ScopeViewSerializable scope)
        {
            List<string> uniqueTargets = new List<string>();
            List<ITargetInfos> list = new List<ITargetInfos>();
            List<string> targetKeys = new List<string>();
            // Y-side acquisitions (Y-axis channels and the Y part of XY channels) and the X
            // acquisitions of XY channels are gathered separately, because only the total includes
            // the X side.
            List<ScopeChannelAcquisitionSerializable> targetAcquisitions = GetTargetSystems(scope);
            List<ScopeChannelAcquisitionSerializable> targetXAcquisitions = GetXAcquisition(scope);
            foreach (ScopeChannelAcquisitionSerializable acq in targetAcquisitions)
            {
                // uniqueTargets is appended on every pass, repeats included, so Contains alone
                // does the deduplication. The comparison is exact string equality, so differently
                // formatted texts for one ID count as separate targets.
                if (!uniqueTargets.Contains(acq.AmsNetIdString))
                {
                    targetKeys.Add(acq.AmsNetIdString);

                    // TargetInfos is a struct, so every property must be set before list.Add boxes
                    // a copy into the ITargetInfos list. Assignments made after Add would not
                    // reach the stored entry.
                    TargetInfos targetInfo = new TargetInfos();
                    targetInfo.AMSNetId = acq.AmsNetIdString;
                    targetInfo.TargetPort = acq.TargetPort;
                    targetInfo.ContextMask = acq.ContextMask;
                    // The target is labeled Local when its Net ID text matches the string form of
                    // AmsNetId.Local or AmsNetId.LocalHost; any other ID is Remote.
                    if (acq.AmsNetIdString.Equals(AmsNetId.Local.ToString()) || acq.AmsNetIdString.Equals(AmsNetId.LocalHost.ToString()))
                    {
                        targetInfo.Device = "Local";
                    }
                    else
                    {
                        targetInfo.Device = "Remote";
                    }

                    // Example: two enabled Y-axis channels plus one XY channel with both
                    // acquisitions enabled on this target give Total 4 (three Y-side plus one
                    // X-side) and Records 3.
                    targetInfo.Total = CountTotalVariables(targetAcquisitions, targetXAcquisitions, acq.AmsNetIdString);
                    targetInfo.Records = CountRecords(targetAcquisitions, acq.AmsNetIdString);
                    targetInfo.RecordsOnLocalServer = CountRecordsOnLocalServer(targetAcquisitions, acq.AmsNetIdString);
                    // The smallest effective sample time among this target's acquisitions is
                    // formatted as milliseconds.
                    targetInfo.TaskSampleTime = GetUnit(GetTaskSampleTime(targetAcquisitions, acq.AmsNetIdString));
                    targetInfo.DataTypes = GetAndCountDataTypes(scope, targetAcquisitions, targetXAcquisitions, acq.AmsNetIdString);
                    // Any failure while connecting, reading or parsing is swallowed. TcVersion and
                    // OSInformation then keep their default null, and the entry is still added
                    // below.
                    try
                    {
                        if (targetInfo.AMSNetId != null)
                        {
                            // Client and stream are disposed at the end of the block whether or
                            // not reading succeeds; the reply goes into a stream of 2048 bytes.
                            using (TcAdsClient tcc = new TcAdsClient())
                            using (AdsStream dataStream = new AdsStream(2048))
                            {
                            // Connects to port 10000 on the target and reads index group 700,
                            // offset 1. The bytes are decoded as text and parsed as XML, so a
                            // reply that is not well-formed XML throws into the empty catch.
                            tcc.Connect(targetInfo.AMSNetId, 10000);
                            tcc.Read(700, 1, dataStream);
                            using (var readStream = new StreamReader(dataStream))
                            {
                                XmlDocument doc = new XmlDocument();
                                doc.LoadXml(readStream.ReadToEnd());
                                XmlNode target_node = doc.SelectSingleNode("TcTargetDesc/TargetVersion");
                                if (target_node != null)
                                {
                                    // Splitting the inner XML on angle brackets puts element texts
                                    // at fixed positions. For "<A>x</A><B>y</B><C>z</C>" the
                                    // pieces are "", A, x, /A, "", B, y, /B, "", C, z, /C, "", so
                                    // indexes 2, 6 and 10 give "x.y.z". Fewer than three child
                                    // elements throws an index error, which the catch absorbs.
                                    string[] levels = target_node.InnerXml.Split(new char[] { '<', '>' });
                                    targetInfo.TcVersion = levels[2] + "." + levels[6] + "." + levels[10];
                                }
                                target_node = doc.SelectSingleNode("TcTargetDesc/OsImage");
                                if (target_node != null)
                                {
                                    // OsImage reads its values from fixed child positions of this
                                    // node.
                                    targetInfo.OSInformation = new TargetInfos.OsImage(target_node);
                                }
                            }
                            }
                        }
                    }
                    catch (Exception) { }
                    list.Add(targetInfo);
                }
                uniqueTargets.Add(acq.AmsNetIdString);
            }
            return list;
        }

        /// <summary>
        /// Counts acquisitions with this Net ID in both the Y-side and X-side lists. When called
        /// from GetTargetInformation the result is at least 1, because the Net ID was taken from
        /// the Y-side list.
        /// </summary>
        private int CountTotalVariables(List<ScopeChannelAcquisitionSerializable> targetAcquisitions, List<ScopeChannelAcquisitionSerializable> targetXAcquisitions, string targetNetId)
        {
            List<ScopeChannelAcquisitionSerializable> ch_acq = new List<ScopeChannelAcquisitionSerializable>();
            List<ScopeChannelAcquisitionSerializable> chxy_acq = new List<ScopeChannelAcquisitionSerializable>();
            ch_acq = targetAcquisitions;
            chxy_acq = targetXAcquisitions;
            string target_net_id = targetNetId;
            int counter = 0;
            foreach (ScopeChannelAcquisitionSerializable ch in ch_acq)
            {
                if (target_net_id.Equals(ch.AmsNetIdString))
                {
                    counter++;
                }

            }
            foreach (ScopeChannelAcquisitionSerializable chxy in chxy_acq)
            {
                if (target_net_id.Equals(chxy.AmsNetIdString))
                {
                    counter++;
                }

            }
            return counter;
        }

        /// <summary>
        /// Counts only Y-side acquisitions for the target, so Records falls short of Total by the
        /// number of enabled X acquisitions on that target.
        /// </summary>
        private int CountRecords(List<ScopeChannelAcquisitionSerializable> targetAcquisitions, string targetNetId)
        {
            List<ScopeChannelAcquisitionSerializable> ch_acq = new List<ScopeChannelAcquisitionSerializable>();
            ch_acq = targetAcquisitions;
            string target_net_id = targetNetId;
            int counter = 0;
            foreach (ScopeChannelAcquisitionSerializable ch in ch_acq)
            {
                if (target_net_id.Equals(ch.AmsNetIdString))
                {
                    counter++;
                }
            }
            return counter;
        }


        /// <summary>
        /// Applies the same filter as CountRecords and also requires UseLocalServer, so the result
        /// is never greater than Records.
        /// </summary>
        private int CountRecordsOnLocalServer(List<ScopeChannelAcquisitionSerializable> targetAcquisitions, string targetNetId)
        {
            List<ScopeChannelAcquisitionSerializable> ch_acq = new List<ScopeChannelAcquisitionSerializable>();
            ch_acq = targetAcquisitions;
            string target_net_id = targetNetId;
            int counter = 0;
            foreach (ScopeChannelAcquisitionSerializable ch in ch_acq)
            {
                if (target_net_id.Equals(ch.AmsNetIdString) && ch.UseLocalServer == true)
                {
                    counter++;
                }
            }
            return counter;
        }

        /// <summary>
        /// Returns the smallest effective sample time for the target. A channel with
        /// ForceOversampling set and Oversample above 1 contributes SampleTime times Oversample;
        /// any other channel contributes SampleTime. Example: a forced channel at 10000 with
        /// Oversample 4 (40000) and a plain channel at 5000 give 5000. UINT_MAX would only come
        /// back if nothing matched, which the caller rules out.
        /// </summary>
        private UInt32 GetTaskSampleTime(List<ScopeChannelAcquisitionSerializable> targetAcquisitions, string targetNetId)
        {
            List<ScopeChannelAcquisitionSerializable> ch_acq = new List<ScopeChannelAcquisitionSerializable>();
            ch_acq = targetAcquisitions;
            string target_net_id = targetNetId;
            UInt32 taskSampleTime = UINT_MAX;
            foreach (ScopeChannelAcquisitionSerializable ch in ch_acq)
            {
                if (target_net_id.Equals(ch.AmsNetIdString))
                {
                    if (ch.ForceOversampling == true && ch.Oversample > 1)
                    {
                        if ((ch.SampleTime * ch.Oversample) < taskSampleTime)
                        {
                            taskSampleTime = ch.SampleTime * ch.Oversample;
                        }
                    }
                    else if (ch.SampleTime < taskSampleTime)
                    {
                        taskSampleTime = ch.SampleTime;
                    }
                }
            }
            return taskSampleTime;
        }

        /// <summary>
        /// Divides by 10000 to express the value in milliseconds, so one unit is 100 ns: 10000
        /// gives "1ms" and 5000 gives "0.5ms". The double is formatted with the current culture, so
        /// the decimal separator may be a comma.
        /// </summary>
        private string GetUnit(UInt32 sampleTime)
        {
            String sampletime_;
            String units = "ms";
            sampletime_ = (sampleTime / (double)10000) + units;
            return sampletime_;
        }


        /// <summary>
        /// Builds a table with two columns and one row per distinct data type name of the target:
        /// column 0 holds the name and column 1 how many enabled acquisitions have it. GetDataTypes
        /// is called again for each cell and rescans the whole chart tree each time, returning the
        /// same order, so row indexes stay consistent. A target with no types gives a 0×2 array.
        /// </summary>
        private object[,] GetAndCountDataTypes(ScopeViewSerializable scope, List<ScopeChannelAcquisitionSerializable> targetAcquisitions, List<ScopeChannelAcquisitionSerializable> targetXAcquisitions, string targetNetId)
        {
            List<ScopeChannelAcquisitionSerializable> ch_acq = new List<ScopeChannelAcquisitionSerializable>();
            List<ScopeChannelAcquisitionSerializable> chxy_acq = new List<ScopeChannelAcquisitionSerializable>();
            string target_net_id = targetNetId;
            int retrieve_data_type_count = GetDataTypes(target_net_id, scope).Count;

            object[,] d_types = new object[retrieve_data_type_count, 2];
            for (int i = 0; i < retrieve_data_type_count; i++)
            {
                d_types[i, 0] = GetDataTypes(target_net_id, scope)[i];
                d_types[i, 1] = CountDataTypes(target_net_id, scope, GetDataTypes(target_net_id, scope)[i]);
            }
            return d_types;
        }

        /// <summary>
        /// Collects the distinct data type names of the target's enabled acquisitions in first-seen
        /// order. It walks Y-axis channels first, then the plain channels of XY axes, then the X
        /// and Y acquisitions of XY channels.
        /// </summary>
        private List<string> GetDataTypes(string targetNetId, ScopeViewSerializable scope)
        {
            List<string> dtypes;
            dtypes = new List<string>();
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                foreach (ScopeYAxisSerializable yAxis in chart.YAxes)
                {
                    foreach (ScopeChannelSerializable ch_ in yAxis.Channels)
                    {
                        // Taken together, the three alternatives admit every channel except an
                        // array acquisition on an array axis. Such channels are reported below
                        // under the single name "ARRAY" instead of their own data type.
                        if (((ch_.Acquisition.IsArray == false && yAxis is ScopeArrayAxisSerializable) ||
                            ((ch_.Acquisition.IsArray == true && !(yAxis is ScopeArrayAxisSerializable)) ||
                            ((ch_.Acquisition.IsArray == false && !(yAxis is ScopeArrayAxisSerializable))))))
                        {
                            if (!ch_.Acquisition.Disabled && ch_.Acquisition.AmsNetIdString.Equals(targetNetId))
                            {
                                if (!dtypes.Contains(ch_.Acquisition.DataType.ToString()))
                                {
                                    dtypes.Add(ch_.Acquisition.DataType.ToString());
                                }
                            }
                        }
                    }
                    // "ARRAY" is added at most once across the whole scope, at the position where
                    // the first enabled array channel on an array axis is found.
                    if (yAxis is ScopeArrayAxisSerializable)
                    {
                        foreach (ScopeChannelSerializable ch_ in yAxis.Channels)
                        {
                            if (ch_.Acquisition.IsArray == true && !ch_.Acquisition.Disabled && !dtypes.Contains("ARRAY") && ch_.Acquisition.AmsNetIdString.Equals(targetNetId))
                            {
                                dtypes.Add("ARRAY");
                            }
                        }
                    }
                }
                // XY axes have no array special case: plain channels and both acquisitions of XY
                // channels are listed by their data type.
                foreach (ScopeXYAxisSerializable xyAxis in chart.XYAxes)
                {
                    foreach (ScopeChannelSerializable ch_ in xyAxis.Channels)
                    {
                        if (!ch_.Acquisition.Disabled && ch_.Acquisition.AmsNetIdString.Equals(targetNetId))
                        {
                            if (!dtypes.Contains(ch_.Acquisition.DataType.ToString()))
                            {
                                dtypes.Add(ch_.Acquisition.DataType.ToString());
                            }
                        }
                    }
                    foreach (ScopeXYChannelSerializable ch_xy in xyAxis.XYChannels)
                    {
                        if (!ch_xy.XAcquisition.Disabled && ch_xy.XAcquisition.AmsNetIdString.Equals(targetNetId))
                        {
                            if (!dtypes.Contains(ch_xy.XAcquisition.DataType.ToString()))
                            {
                                dtypes.Add(ch_xy.XAcquisition.DataType.ToString());
                            }
                        }
                        if (!ch_xy.Acquisition.Disabled && ch_xy.Acquisition.AmsNetIdString.Equals(targetNetId))
                        {
                            if (!dtypes.Contains(ch_xy.Acquisition.DataType.ToString()))
                            {
                                dtypes.Add(ch_xy.Acquisition.DataType.ToString());
                            }
                        }
                    }
                }
            }
            return dtypes;
        }

        /// <summary>
        /// Counts occurrences of one data type name for the target with the same filters as
        /// GetDataTypes, so every name that method returns gets a count of at least 1. Counts are
        /// not deduplicated: an XY channel whose X and Y acquisitions share the type adds 2.
        /// </summary>
        private int CountDataTypes(string targetNetId, ScopeViewSerializable scope, string dataType)
        {
            int counter = 0;
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                foreach (ScopeYAxisSerializable yAxis in chart.YAxes)
                {
                    foreach (ScopeChannelSerializable ch_ in yAxis.Channels)
                    {
                        if (((ch_.Acquisition.IsArray == false && yAxis is ScopeArrayAxisSerializable) ||
                            ((ch_.Acquisition.IsArray == true && !(yAxis is ScopeArrayAxisSerializable)) ||
                            ((ch_.Acquisition.IsArray == false && !(yAxis is ScopeArrayAxisSerializable))))))
                        {
                            if (!ch_.Acquisition.Disabled && ch_.Acquisition.AmsNetIdString.Equals(targetNetId))
                            {
                                if (ch_.Acquisition.DataType.ToString().Equals(dataType))
                                {
                                    counter++;
                                }
                            }
                        }
                    }
                    // Array channels on array axes count only toward the name "ARRAY", matching
                    // how GetDataTypes lists them.
                    if (dataType.Equals("ARRAY"))
                    {
                        if (yAxis is ScopeArrayAxisSerializable)
                        {
                            foreach (ScopeChannelSerializable ch_ in yAxis.Channels)
                            {
                                if (!ch_.Acquisition.Disabled && ch_.Acquisition.IsArray == true && ch_.Acquisition.AmsNetIdString.Equals(targetNetId))
                                {
                                    counter++;
                                }
                            }
                        }
                    }
                }
                foreach (ScopeXYAxisSerializable xyAxis in chart.XYAxes)
                {
                    foreach (ScopeChannelSerializable ch_ in xyAxis.Channels)
                    {
                        if (!ch_.Acquisition.Disabled && ch_.Acquisition.AmsNetIdString.Equals(targetNetId))
                        {
                            if (ch_.Acquisition.DataType.ToString().Equals(dataType))
                            {
                                counter++;
                            }
                        }
                    }
                    foreach (ScopeXYChannelSerializable ch_xy in xyAxis.XYChannels)
                    {
                        if (!ch_xy.XAcquisition.Disabled && ch_xy.XAcquisition.AmsNetIdString.Equals(targetNetId))
                        {
                            if (ch_xy.XAcquisition.DataType.ToString().Equals(dataType))
                            {
                                counter++;
                            }
                        }
                        if (!ch_xy.Acquisition.Disabled && ch_xy.Acquisition.AmsNetIdString.Equals(targetNetId))
                        {
                            if (ch_xy.Acquisition.DataType.ToString().Equals(dataType))
                            {
                                counter++;
                            }
                        }
                    }
                }
            }
            return counter;
        }

        /// <summary>
        /// Flattens the enabled Y-side acquisitions: every Y-axis channel plus the Y acquisition of
        /// each XY channel. Plain channels on XY axes are not included here, although the data type
        /// helpers do look at them.
        /// </summary>
        private List<ScopeChannelAcquisitionSerializable> GetTargetSystems(ScopeViewSerializable scope)
        {
            List<ScopeChannelAcquisitionSerializable> targets = new List<ScopeChannelAcquisitionSerializable>();
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                foreach (ScopeYAxisSerializable yAxis in chart.YAxes)
                {
                    foreach (ScopeChannelSerializable ch_ in yAxis.Channels)
                    {
                        if (ch_.Acquisition.Disabled == false)
                        {
                            targets.Add(ch_.Acquisition);
                        }
                    }
                }
                foreach (ScopeXYAxisSerializable xyAxis in chart.XYAxes)
                {
                    foreach (ScopeXYChannelSerializable ch_xy in xyAxis.XYChannels)
                    {
                        if (ch_xy.Acquisition.Disabled == false)
                        {
                            targets.Add(ch_xy.Acquisition);
                        }
                    }
                }

            }
            return targets;
        }

        /// <summary>
        /// Flattens the enabled X acquisitions of XY channels, which feed into the variable total.
        /// </summary>
        private List<ScopeChannelAcquisitionSerializable> GetXAcquisition(ScopeViewSerializable scope)
        {
            List<ScopeChannelAcquisitionSerializable> xAcq = new List<ScopeChannelAcquisitionSerializable>();
            foreach (ScopeChartSerializable chart in scope.Charts)
            {
                foreach (ScopeXYAxisSerializable xyAxis in chart.XYAxes)
                {
                    foreach (ScopeXYChannelSerializable ch_xy in xyAxis.XYChannels)
                    {
                        if (ch_xy.XAcquisition.Disabled == false)
                        {
                            xAcq.Add(ch_xy.XAcquisition);
                        }
                    }
                }
            }
            return xAcq;
        }

        /// <summary>
        /// Value type that holds one target's summary. As a struct it is copied on assignment and
        /// when stored as ITargetInfos, so it must be completely filled before it is added to a
        /// list.
        /// </summary>
        public struct TargetInfos : ITargetInfos
        {
            private int total;
            private string amsNetId;
            private int targetPort;
            private int contextMask;
            private string device;
            private int records;
            private int recordsOnLocalServer;
            private string taskSampleTime;
            private object[,] dataTypes;
            private string _tcVersion;
            private IOsImage _OS;

            public int Total
            {
                get
                {
                    return total;
                }
                set
                {
                    total = value;
                }
            }
            public string AMSNetId
            {
                get
                {
                    return amsNetId;
                }
                set
                {
                    amsNetId = value;
                }
            }
            public int TargetPort
            {
                get
                {
                    return targetPort;
                }
                set
                {
                    targetPort = value;
                }
            }
            public int ContextMask
            {
                get
                {
                    return contextMask;
                }
                set
                {
                    contextMask = value;
                }
            }
            public string Device
            {
                get
                {
                    return device;
                }
                set
                {
                    device = value;
                }
            }
            public int Records
            {
                get
                {
                    return records;
                }
                set
                {
                    records = value;
                }
            }
            public int RecordsOnLocalServer
            {
                get
                {
                    return recordsOnLocalServer;
                }
                set
                {
                    recordsOnLocalServer = value;
                }
            }
            public string TaskSampleTime
            {
                get
                {
                    return taskSampleTime;
                }
                set
                {
                    taskSampleTime = value;
                }
            }
            public object[,] DataTypes
            {
                get
                {
                    return dataTypes;
                }
                set
                {
                    dataTypes = value;
                }
            }
            public string TcVersion
            {
                get
                {
                    return _tcVersion;
                }
                set
                {
                    if (_tcVersion != value)
                    {
                        _tcVersion = value;
                    }
                }
            }
            public IOsImage OSInformation
            {
                get
                {
                    return _OS;
                }
                set
                {
                    if (_OS != value)
                    {
                        _OS = value;
                    }
                }
            }

            /// <summary>
            /// Identifies a target as "&lt;Net ID&gt;: &lt;port&gt;"; a default instance with no
            /// Net ID yields an empty string.
            /// </summary>
            public string Key
            {
                get
                {
                    if (AMSNetId != null)
                    {
                        return string.Format("{0}: {1}", AMSNetId, TargetPort);
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
            }


            /// <summary>
            /// OS details of the target image; the setters are internal, so code outside the
            /// assembly can only read them.
            /// </summary>
            public class OsImage : IOsImage
            {
                public string ImageDevice { get; internal set; }
                public string OsName { get; internal set; }
                public string OsVersion { get; internal set; }

                public OsImage(string iD, string oN, string oV)
                {
                    ImageDevice = iD;
                    OsName = oN;
                    OsVersion = oV;
                }
                /// <summary>
                /// Takes the child nodes at positions 0, 3 and 4 by position rather than by name,
                /// so their order in the XML decides the values, and a node with fewer than five
                /// children throws. A null node gives empty strings.
                /// </summary>
                public OsImage(XmlNode tTypeNode)
                {
                    if (tTypeNode != null)
                    {
                        ImageDevice = tTypeNode.ChildNodes[0].InnerText;
                        OsName = tTypeNode.ChildNodes[3].InnerText;
                        OsVersion = tTypeNode.ChildNodes[4].InnerText;
                    }
                    else
                    {
                        ImageDevice = string.Empty;
                        OsName = string.Empty;
                        OsVersion = string.Empty;
                    }
                }

            }
        }
    }
}
