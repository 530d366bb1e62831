/*
 * Builds per-target statistics for a scope project, where each TargetInfo gathers the acquisitions
 * that share one data source and summarizes them. CreateInstance picks the ADS or OPC subclass.
 * The base constructor stores the first acquisition and, when a net id is present, queries the
 * target over ADS for its version and OS image. Further acquisitions join through Add. Init must
 * run after the last Add, because it takes a snapshot of the counts, a data-type table and the
 * shortest sample time from the collected list. Subclasses supply the device label, port, context
 * mask and grouping key.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TwinCAT.Ads;
using TwinCAT.Scope2.Communications.ScopeStatistics;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.API.Statistics
{
    abstract class TargetInfo : ITargetInfos
    {
        #region Fields (2) 

        /// <summary>
        /// Acquisitions grouped under this target. The constructor seeds it, so it is never empty,
        /// and it grows only through Add, which skips duplicates.
        /// </summary>
        protected List<Acquisition> CountedAcquisition;
        private AmsNetId _AMSNetId;

        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// The catch below swallows any exception while connecting, reading or parsing, so
        /// TcVersion and OSInformation simply stay null. An acquisition without a net id skips the
        /// query entirely.
        /// </summary>
        public TargetInfo(Acquisition Acquisition)
        {
            _AMSNetId = Acquisition.AmsNetId;
            CountedAcquisition = new List<Acquisition>();
            CountedAcquisition.Add(Acquisition);
            try
            {
                if (_AMSNetId != null)
                {
                    using (TcAdsClient client = new TcAdsClient())
                    {
                        client.Connect(_AMSNetId, 10000);
                        using (AdsStream adsStream = new AdsStream(2048))
                        {
                            // Reads into a 2048-byte stream whose text is then parsed as the
                            // target description XML.
                            client.Read(0x2BCu, 1u, adsStream);
                            using (StreamReader reader = new StreamReader(adsStream))
                            {
                                XmlDocument xmlDoc = new XmlDocument();
                                xmlDoc.LoadXml(reader.ReadToEnd());
                                XmlNode node = xmlDoc.SelectSingleNode("TcTargetDesc/TargetVersion");
                                if (node != null)
                                {
                                    // Splitting the inner XML on angle brackets puts each child's
                                    // text at every fourth slot. For <a>3</a><b>1</b><c>4024</c>
                                    // the parts are "", a, 3, /a, "", b, 1, /b, "", c, 4024, /c,
                                    // "", so indexes 2, 6 and 10 give "3.1.4024". With fewer than
                                    // three children the indexing throws and the catch absorbs it.
                                    string[] parts = node.InnerXml.Split(new[] { '<', '>' });
                                    TcVersion = parts[2] + "." + parts[6] + "." + parts[10];
                                }
                                node = xmlDoc.SelectSingleNode("TcTargetDesc/OsImage");
                                if (node != null)
                                {
                                    OSInformation = new ScopeStatisticsTargets.TargetInfos.OsImage(node);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns the subclass that matches the acquisition's runtime type, or null for any other
        /// acquisition kind.
        /// </summary>
        public static TargetInfo CreateInstance(Acquisition acq)
        {
            if (acq is AdsAcquisition)
                return new AdsTargetInfo(acq as AdsAcquisition);
            else if (acq is OpcAcquisition)
                return new OPCTargetInfo(acq as OpcAcquisition);

            return null;
        }

        #endregion Constructors 

        #region Properties (12) 


        /// <summary>
        /// String form of the net id. Init and TargetsModel compare targets by this text, not by
        /// the AmsNetId object.
        /// </summary>
        public string AMSNetId
        {
            get { return _AMSNetId.ToString(); }
        }

        /// <summary>
        /// One row per data-type group: column 0 holds the type name or "ARRAY", and column 1 holds
        /// how many acquisitions fall in that group. Only Init fills it.
        /// </summary>
        public Object[,] DataTypes { get; private set; }

        public abstract string Device { get; }

        public IOsImage OSInformation { get; private set; }

        public int Records { get; private set; }

        public int RecordsOnLocalServer { get; private set; }

        public string TaskSampleTime { get; private set; }

        public abstract int TargetPort { get; }

        public string TcVersion { get; private set; }

        public int Total { get; private set; }

        public abstract int ContextMask { get; }

        public abstract string Key { get; }



        #endregion Properties 

        #region Methods (6) 


        // Public Methods (2) 

        public virtual void Add(Acquisition Acq)
        {
            // Uses the acquisition's equality, so adding the same one twice leaves the counts
            // unchanged. Init must run again before new entries show up in the statistics.
            if (!CountedAcquisition.Contains(Acq))
                CountedAcquisition.Add(Acq);
        }

        public virtual void Init()
        {
            Total = CountedAcquisition.Count;
            Records = CountedAcquisition.Count;
            // Counts acquisitions flagged UseLocalServer. When this target's own net id is the
            // local or loopback id, the condition holds for every acquisition, so the count equals
            // Total.
            RecordsOnLocalServer = CountedAcquisition.Where(x => x.UseLocalServer == true ||
                this.AMSNetId == AmsNetId.Local.ToString() ||
                this.AMSNetId == AmsNetId.LocalHost.ToString()).Count();

            // Rows follow the order in which each type first appears in the acquisition list.
            var dataTypes = GetDataTypes();
            DataTypes = new Object[dataTypes.Count, 2];
            for (int i = 0; i < dataTypes.Count; i++)
            {
                DataTypes[i, 0] = dataTypes[i];
                DataTypes[i, 1] = GetCount(dataTypes[i]);
            }
            TaskSampleTime = GetTaskSampleTime();
        }

        // Protected Methods (2) 

        protected List<string> GetDataTypes()
        {
            List<string> list = new List<string>();
            foreach (var item in CountedAcquisition)
            {
                // Arrays are grouped under "ARRAY" unless forced oversampling is on, in which case
                // they count under their element data type. GetCount applies the same split, so
                // the counts in DataTypes add up to Total.
                string type = (!item.IsArray || item.ForceOversampling) ? item.DataType.ToString() : "ARRAY";
                if (!list.Contains(type))
                    list.Add(type);
            }
            return list;
        }

        protected int GetCount(string DataType)
        {
            if (DataType == "ARRAY")
                return CountedAcquisition.Where(x => x.IsArray == true && x.ForceOversampling == false).Count();
            else
                return CountedAcquisition.Where(x => (!x.IsArray || x.ForceOversampling) && x.DataType.ToString() == DataType).Count();

        }

        /// <summary>
        /// Divides by 10000 to express the value in milliseconds: 10000 gives "1ms" and 5000 gives
        /// "0.5ms". The number is formatted with the current culture.
        /// </summary>
        private string GetUnit(uint sampleTime)
        {
            string unit = "ms";
            double value = sampleTime / 10000.0;
            return value.ToString() + unit;
        }

        private string GetTaskSampleTime()
        {
            // Starts at the largest uint so that the first acquisition always lowers it. The list
            // always holds at least the constructor's acquisition.
            uint minSampleTime = UInt32.MaxValue;
            foreach (var item in CountedAcquisition)
            {
                // Oversampled arrays contribute SampleTime multiplied by Oversample, for example
                // 10000 × 4 = 40000, instead of the bare SampleTime.
                if (item.IsArray && item.ForceOversampling)
                    minSampleTime = item.SampleTime * item.Oversample < minSampleTime ? item.SampleTime * item.Oversample : minSampleTime;
                else
                    minSampleTime = item.SampleTime < minSampleTime ? item.SampleTime : minSampleTime;

                // The first acquisition that uses the task sample time is still included, then
                // ends the scan, so acquisitions after it are never considered.
                if (item.UseTaskSampleTime)
                {
                    break;
                }
            }

            return GetUnit(minSampleTime);
        }

        #endregion Methods 
    }

    class AdsTargetInfo : TargetInfo
    {
        #region Constructors (1) 
        string _Device;
        int _TargetPort;
        int _ContextMask;
        string _Key;

        /// <summary>
        /// Device is "Local" only when the net id equals the local or loopback id; any other id,
        /// including a null one, gives "Remote".
        /// </summary>
        public AdsTargetInfo(AdsAcquisition Acquisition) : base(Acquisition)
        {
            if (Acquisition.AmsNetId == AmsNetId.Local || Acquisition.AmsNetId == AmsNetId.LocalHost)
                _Device = "Local";
            else
                _Device = "Remote";

            _TargetPort = Acquisition.TargetPort;
            _ContextMask = Acquisition.ContextMask;
            // Builds "<net id>: <port>" from the base net id text and the TargetPort property, so
            // _TargetPort must be assigned before this line.
            _Key = string.Format("{0}: {1}", AMSNetId, TargetPort);
        }

        #endregion Constructors 

        #region Properties (4) 

        public override string Device
        {
            get { return _Device; }
        }

        public override int TargetPort
        {
            get { return _TargetPort; }
        }
        public override int ContextMask
        {
            get { return _ContextMask; }
        }

        public override string Key
        {
            get { return _Key; }
        }

        #endregion Properties 


    }

    class OPCTargetInfo : TargetInfo
    {
        #region Constructors (1) 

        public OPCTargetInfo(OpcAcquisition Acquisition):base(Acquisition)
            
        {
            // A missing server URL becomes an empty string, and that string is also this target's
            // Key.
            ServerUrl = Acquisition.ServerURL ?? string.Empty;
        }

        #endregion Constructors 

        #region Properties (4) 

        public override string Device
        {
            get { return "OPC"; }
        }

        public string ServerUrl { get; private set; }

        /// <summary>
        /// OPC targets have no ADS port or context mask, so both report 0.
        /// </summary>
        public override int TargetPort
        {
            get { return 0; }
        }
        public override int ContextMask
        {
            get { return 0; }
        }

        #endregion Properties

        public override string Key
        {
            get { return ServerUrl; }
        }
    }
}
