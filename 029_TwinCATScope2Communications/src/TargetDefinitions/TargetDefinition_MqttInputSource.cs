/*
 * Describes an MQTT data source: it reads broker connection settings, topic, cycle time and
 * identifiers from an MQTTAddress XML element, writes the same shape back, and turns the values
 * into an MqttTarget. Two XML shapes exist: a plain one keyed by SystemID, and a historical one
 * with Layout, StreamTopic, StreamAlias and StreamSystemID that fills FurtherMqttHistSettings.
 * Assigning ConnectionSettings starts a background DNS lookup of the broker, and Compare later
 * waits on these lookups to decide whether two differently written hosts reach the same machine.
 * Clone relies on Init reading back exactly what WriteMainContent writes.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Linq;

using TwinCAT.IoT.MQTT;

namespace TwinCAT.Scope2.Communications.TargetDefinitions
{
    public class TargetDefinition_MqttInputSource : TargetDefinition_InputSourceHistorical
    {
        /// <summary>
        /// Pending DNS lookup for the current broker, started by OnConnectionSettingsChanged and
        /// waited on only in CheckIpHostRelation.
        /// </summary>
        private Task<IPHostEntry> _targetEntry;
        private ConnectionSettings _connectionSettings;

        public TargetDefinition_MqttInputSource(XElement xTargetInfo)
            : base(xTargetInfo)
        {
        }

        public TargetDefinition_MqttInputSource(string mqttInputSource)
            : base(mqttInputSource)
        {
        }

        public TargetDefinition_MqttInputSource()
        {
        }

        protected override void Init(XElement xTargetInfo)
        {
            // Base fields are read first; any exception below, such as a missing element read
            // through .Value or a malformed GUID or number, is replaced by one FormatException.
            base.Init(xTargetInfo);

            try
            {
                var xMQTTAddress = xTargetInfo.Element(XName.Get("MQTTAddress"));
                var xConnSettings = xMQTTAddress.Element(XName.Get("ConnectionSettings"));
                // The whole ConnectionSettings element, tags included, is passed on as a string;
                // the setter then starts the broker DNS lookup.
                ConnectionSettings = ConnectionSettings.FromString(xConnSettings.ToString());

                Topic = xMQTTAddress.Element(XName.Get("Topic")).Value;

                var xCycleTime = xMQTTAddress.Element(XName.Get("CycleTime"));
                // An absent CycleTime falls back to 100000; a present value must parse as an
                // unsigned 64-bit integer.
                if (xCycleTime == null)
                {
                    CycleTime = 100000;
                }
                else
                {
                    CycleTime = ulong.Parse(xCycleTime.Value);
                }

                var xHistorical = xMQTTAddress.Element(XName.Get("SystemID"));
                // No SystemID means the historical form: the GUID comes from StreamSystemID, and
                // Layout, StreamTopic and StreamAlias are all required or parsing fails.
                if (xHistorical == null)
                {
                    xHistorical = xMQTTAddress.Element(XName.Get("StreamSystemID"));

                    FurtherMqttHistSettings = new FurtherMqttHistSettings();

                    var layout = new Guid(xMQTTAddress.Element(XName.Get("Layout")).Value);

                    var streamTopic = FurtherMqttHistSettings.StreamTopic = xMQTTAddress.Element(XName.Get("StreamTopic")).Value;

                    var streamAlias = FurtherMqttHistSettings.StreamAlias = xMQTTAddress.Element(XName.Get("StreamAlias")).Value;

                    FurtherMqttHistSettings = new FurtherMqttHistSettings(layout, streamTopic, streamAlias);
                }
                SystemId = new Guid(xHistorical.Value);
            }
            catch
            {
                throw new FormatException("The MQTT input source is in a wrong format.");
            }
        }

        /// <summary>
        /// Builds a new MqttTarget on each read; without historical settings it passes an empty
        /// layout, no records and "unknown" for stream topic and alias, with them it also passes
        /// the base Records.
        /// </summary>
        internal MqttTarget MqttTarget
        {
            get
            {
                MqttTarget mqttTarget;

                if (FurtherMqttHistSettings != null)
                {
                    mqttTarget = new MqttTarget(ConnectionSettings.Broker,
                                        Topic,
                                        FurtherMqttHistSettings.Layout,
                                        Records,
                                        ConnectionSettings,
                                        FurtherMqttHistSettings.StreamTopic,
                                        FurtherMqttHistSettings.StreamAlias,
                                        CycleTime);
                }
                else
                {
                    mqttTarget = new MqttTarget(ConnectionSettings.Broker,
                                        Topic,
                                        Guid.Empty,
                                        null,
                                        ConnectionSettings,
                                        "unknown",
                                        "unknown",
                                        CycleTime);
                }

                return mqttTarget;
            }
        }

        public ConnectionSettings ConnectionSettings
        {
            get
            {
                return _connectionSettings;
            }
            set
            {
                // Only a different instance counts as a change, so editing the current settings in
                // place starts no new lookup; the value must be non-null because Broker is read
                // straight away.
                if (!ReferenceEquals(_connectionSettings, value))
                {
                    _connectionSettings = value;
                    OnConnectionSettingsChanged();
                }
            }
        }

        private void OnConnectionSettingsChanged()
        {
            // An empty broker starts no lookup and leaves any earlier task in _targetEntry.
            if (!string.IsNullOrEmpty(ConnectionSettings.Broker))
            {
                _targetEntry = Dns.GetHostEntryAsync(ConnectionSettings.Broker);
            }
        }

        public string Topic { get; set; }

        public Guid SystemId { get; set; }

        public FurtherMqttHistSettings FurtherMqttHistSettings { get; set; }

        public ulong CycleTime { get; set; }

        public string Host { get { return ConnectionSettings.Broker; } }

        /// <summary>
        /// Layout falls back to SystemId, StreamTopic to Topic and StreamAlias to StreamTopic, so
        /// in the plain form all three come from SystemId and Topic.
        /// </summary>
        public Guid Layout
        {
            get
            {
                if (FurtherMqttHistSettings != null)
                {
                    return FurtherMqttHistSettings.Layout;
                }
                else
                {
                    return SystemId;
                }
            }
        }

        public string StreamTopic
        {
            get
            {
                if (FurtherMqttHistSettings != null)
                {
                    return FurtherMqttHistSettings.StreamTopic;
                }
                else
                {
                    return Topic;
                }
            }
        }

        public string StreamAlias
        {
            get
            {
                if (FurtherMqttHistSettings != null)
                {
                    return FurtherMqttHistSettings.StreamAlias;
                }
                else
                {
                    return StreamTopic;
                }
            }
        }

        public override SymbolInfo CreateSymbolInfo(XElement symbolElement)
        {
            return new MqttSymbolInfo(symbolElement, this);
        }

        /// <summary>
        /// The port must match first; identical host strings (case-sensitive) are accepted without
        /// DNS, and only differing strings, such as a name versus an IP address, go on to the
        /// lookup comparison.
        /// </summary>
        private bool SameTarget(TargetDefinition_MqttInputSource compare)
        {
            if (ConnectionSettings.BrokerPort != compare.ConnectionSettings.BrokerPort) return false;
            if (Host == compare.Host) return true;
            return CheckIpHostRelation(compare);
        }

        private bool CheckIpHostRelation(TargetDefinition_MqttInputSource compare)
        {
            try
            {
                if (!ValidTargetEntry() || !compare.ValidTargetEntry())
                {
                    return false;
                }

                // Waits at most 5000 ms in total for both lookups; a timeout yields false, and a
                // lookup that faults during the wait throws, which the catch also turns into
                // false.
                if (!Task.WaitAll(new[] { _targetEntry , compare._targetEntry}, 5000))
                {
                    return false;
                }

                return EqualAddress(_targetEntry.Result, compare._targetEntry.Result);

            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool ValidTargetEntry()
        {
            return _targetEntry != null && !_targetEntry.IsFaulted && !_targetEntry.IsCanceled;
        }

        private static bool EqualAddress(IPHostEntry entry, IPHostEntry target)
        {
            if (entry == null || target == null)
                return false;

            if (entry.HostName != target.HostName)
                return false;

            return entry.AddressList.Intersect(target.AddressList).Any();
        }

        public override object Clone()
        {
            // Copies by writing everything to XML and parsing it back through Init, which also
            // starts a fresh DNS lookup for the copy.
            return new TargetDefinition_MqttInputSource(WriteXElement(TargetDefinitionContentSettings.All));
        }

        public override XElement WriteMainContent()
        {
            XElement xMQTTAddress = new XElement("MQTTAddress");

            ConnectionSettings.Write(out string toWrite);
            XElement xConnSettings = XElement.Parse(toWrite);
            xMQTTAddress.Add(xConnSettings);

            XElement xTopic = new XElement("Topic", Topic);
            xMQTTAddress.Add(xTopic);

            XElement xCycleTime = new XElement("CycleTime", CycleTime.ToString());
            xMQTTAddress.Add(xCycleTime);

            // Without records the plain form with SystemID is written, otherwise the historical
            // form; Init picks its branch by which of the two ID elements is present. GUIDs are
            // written upper-case.
            if (Records == null || Records.Count == 0)
            {
                XElement xSystemId = new XElement("SystemID", SystemId.ToString().ToUpper());
                xMQTTAddress.Add(xSystemId);
            }
            else
            {
                // Missing historical settings are written as an empty layout GUID and empty stream
                // strings, which Init reads back as settings holding exactly those values.
                if (FurtherMqttHistSettings == null)
                {
                    xMQTTAddress.Add(new XElement("Layout", Guid.Empty.ToString().ToUpper()));
                    xMQTTAddress.Add(new XElement("StreamTopic", ""));
                    xMQTTAddress.Add(new XElement("StreamAlias", ""));
                }
                else
                {
                    XElement xLayout = new XElement("Layout", FurtherMqttHistSettings.Layout.ToString().ToUpper());
                    xMQTTAddress.Add(xLayout);

                    XElement xStreamTopic = new XElement("StreamTopic", FurtherMqttHistSettings.StreamTopic);
                    xMQTTAddress.Add(xStreamTopic);

                    XElement xStreamAlias = new XElement("StreamAlias", FurtherMqttHistSettings.StreamAlias);
                    xMQTTAddress.Add(xStreamAlias);
                }

                XElement xStreamSystemId = new XElement("StreamSystemID", SystemId.ToString().ToUpper());
                xMQTTAddress.Add(xStreamSystemId);
            }

            return xMQTTAddress;
        }

        public override bool Compare(TargetDefinition_InputSource compSource, TargetDefinitionContentSettings settings = TargetDefinitionContentSettings.Default)
        {
            TargetDefinition_MqttInputSource compMqttSource = compSource as TargetDefinition_MqttInputSource;
            if (compMqttSource == null) return false;

            if (!base.Compare(compSource, settings)) return false;

            if (CycleTime != compMqttSource.CycleTime) return false;

            if (!SystemId.Equals(compMqttSource.SystemId)) return false;

            if (string.Compare(Topic, compMqttSource.Topic, true) != 0) return false;

            // May block for up to 5 seconds on DNS when the host strings differ.
            if (!SameTarget(compMqttSource)) return false;

            // Historical settings are checked only when this instance has them and the ignore flag
            // is not set; if only the other side has them, this check is skipped.
            if (settings.HasFlag(TargetDefinitionContentSettings.IgnoreFurtherMqqtHistoricals) == false &&
                FurtherMqttHistSettings != null &&
                FurtherMqttHistSettings.Compare(compMqttSource.FurtherMqttHistSettings) == false) return false;

            return true;
        }
    }
}
