/*
 * Converts target-browser XML exports into acquisitions and converts one acquisition back into
 * such an export. Each Create factory builds one acquisition kind for one input-source kind. Every
 * factory first calls SetAcquisitionProperties, which sets the unit, area, style text,
 * oversampling, size and data type, and then reads the elements specific to that source.
 * CreateStruct walks struct members recursively and hands each leaf to the factory that matches
 * the target, while SetProperties repeats the shared step on an existing instance. Export goes the
 * other way: FromScopeDataType names the type and XmlFromAcquisitions writes one data type and one
 * symbol, adding a connection block for MQTT acquisitions.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.IO;
using TwinCAT;
using TwinCAT.Ads;
using TwinCAT.TargetBrowser.Utilities;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml.Linq;
using TwinCAT.Scope2.Communications.TargetDefinitions;
using System.Reflection;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Tools;
using TwinCAT.Measurement.ProjectBase.QuestionManager;
using TwinCAT.Measurement.Scope.API.Properties;
using static TwinCAT.Scope2.Communications.Scope2DataType;
using static TwinCAT.Measurement.ProjectBase.QuestionManager.StandardAnswer;

namespace TwinCAT.Measurement.Scope.API.Model
{
    public partial class Acquisition
    {
        #region Import From XML
        /// <summary>
        /// Builds an ADS acquisition from one exported element. symbolAddition is appended to the
        /// exported name, so struct members get names such as "MAIN.st" + ".a". Only elements named
        /// "Symbol" get the symbol-based flag, context mask, name, index group and offset, and the
        /// image sample-time settings; any other element keeps just the target address and the
        /// shared properties.
        /// </summary>
        private static AdsAcquisition CreateAdsAcquisition(XElement symbol, TargetDefinition_AdsInputSource address, TypeInfo dataType, string symbolAddition = "")
        {
            //Create the acquisition
            AdsAcquisition acq = new AdsAcquisition();

            // Net id and port come from the target definition, not from the symbol, so every
            // symbol of one target shares them.
            acq.AmsNetId = address.AmsAddress.NetId;
            acq.TargetPort = address.AmsAddress.Port;

            // Must run before the image checks below, because this is where DataType gets set.
            SetAcquisitionProperties(symbol, acq, dataType);

            // Records whether the XML gave an explicit SymbolBased value. Only when it did not is
            // the flag derived from the name and index values at the end of this block.
            bool symbolBased = false;
            if (symbol.Name == "Symbol")
            {
                var properties = symbol.Element("Properties");
                if (null != properties)
                {
                    foreach (var prop in properties.Elements("Property"))
                    {
                        var propName = prop.Element("Name");
                        // The property name is matched case-insensitively. An empty value or a
                        // value that is not "true"/"false" leaves SymbolBased untouched and does
                        // not count as given, so the fallback below still applies.
                        if (propName != null && propName.Value.ToLower().Equals("symbolbased"))
                        {
                            string val = prop.Element("Value")?.Value;
                            Boolean boolVal;
                            if (!string.IsNullOrEmpty(val) && bool.TryParse(val, out boolVal))
                            {
                                acq.SymbolBased = boolVal;
                                symbolBased = true;
                            }
                        }
                    }
                }
                var contextMask = symbol.Element("ContextMask");
                if (contextMask != null)
                {
                    int cm;
                    // Text that does not parse leaves cm at 0, so a malformed mask becomes 0
                    // instead of throwing.
                    int.TryParse(contextMask.Value, out cm);
                    acq.ContextMask = cm;
                }

                var symbolName = symbol.Element("Name");
                if (symbolName != null)
                {
                    // The exported name plus the struct suffix, for example "MAIN.st" + ".b.c" for
                    // a nested member.
                    acq.SymbolName = symbolName.Value + symbolAddition;
                }

                var indexOffset = symbol.Element("IndexOffset");
                if (indexOffset != null)
                {
                    uint ios;
                    // Unparsable text yields 0, which the fallback below counts as a missing index
                    // value.
                    uint.TryParse(indexOffset.Value, out ios);
                    acq.IndexOffset = ios;
                }

                var indexGroup = symbol.Element("IndexGroup");
                if (indexGroup != null)
                {
                    uint igs;
                    // Same rule as for IndexOffset: a malformed or empty value becomes 0.
                    uint.TryParse(indexGroup.Value, out igs);
                    acq.IndexGroup = igs;
                }

                // Image channels are sampled on their own period instead of the task cycle.
                // DataType is already set at this point, so the check sees the final type.
                acq.UseTaskSampleTime = !DataTypeConverter.IsImage(acq.DataType);
                if (DataTypeConverter.IsImage(acq.DataType))
                {
                    // Sample times are counted in 100 ns units, as the seconds conversion in
                    // _Check shows, so 10000000 is one second. The value is also a multiple of
                    // 1000, which OnBaseSampleTimeValidating requires for image types.
                    acq.BaseSampleTime = 10000000; // 1fps
                    // ExcludeData is accepted here only because DataType is already an image type.
                    // For any other type OnSaveOptionValidating rejects it.
                    acq.SaveOption = SaveOption.ExcludeData;
                }

                // Fallback when no valid SymbolBased property was given. The index check runs
                // second and therefore wins: a symbol with an empty name and IndexGroup 0 ends up
                // symbol based. A named symbol with both index values non-zero keeps its default.
                if (!symbolBased)
                {
                    if (string.IsNullOrEmpty(acq.SymbolName))
                    {
                        acq.SymbolBased = false;
                    }

                    if (acq.IndexGroup == 0 || acq.IndexOffset == 0)
                    {
                        acq.SymbolBased = true;
                    }
                }
            }
            return acq;
        }

        /// <summary>
        /// Builds an OPC UA acquisition. The node name, class, id, namespace and array shape come
        /// from the symbol element; the server and security settings come from the target's OPC UA
        /// address. Missing elements leave the defaults, numbers that fail to parse become 0 and
        /// booleans that fail to parse become false.
        /// </summary>
        private static OpcAcquisition CreateOpcAcquisition(XElement symbol, TargetDefinition_OpcInputSource address, TypeInfo dataType, string symbolAddition = "")
        {
            //Create the acquisition
            OpcAcquisition acq = new OpcAcquisition();

            SetAcquisitionProperties(symbol, acq, dataType);

            var fullName = symbol.Element("Name");
            if (fullName != null)
            {
                // Path and name both receive the exported name plus the struct suffix, so a member
                // ".a" of "Obj.Data" gets "Obj.Data.a" in both.
                acq.SymbolPath = fullName.Value + symbolAddition;
                acq.SymbolName = fullName.Value + symbolAddition;
            }
            var nodeClass = symbol.Element("NodeClass");
            if (nodeClass != null)
            {
                acq.NodeClass = nodeClass.Value;
            }
            var nodeId = symbol.Element("NodeId");
            if (nodeId != null)
            {
                acq.NodeID = nodeId.Value;
            }
            var opcNamespace = symbol.Element("NamespaceName");
            if (opcNamespace != null)
            {
                acq.OPCNamespaceName = opcNamespace.Value;
            }
            var isMatrix = symbol.Element("IsMatrix");
            if (isMatrix != null)
            {
                Boolean boolVal;
                Boolean.TryParse(isMatrix.Value, out boolVal);
                acq.IsMatrix = boolVal;
            }
            var dims = symbol.Element("Dimensions");
            if (dims != null)
            {
                int val;
                int.TryParse(dims.Value, out val);
                acq.Dimensions = val;
            }
            var arrayLength = symbol.Element("ArrayLength");
            if (arrayLength != null)
            {
                int val;
                int.TryParse(arrayLength.Value, out val);
                // Setting ArrayLength here replaces the value the shared step took from the data
                // type. A length above 1 also makes OnArrayLengthChanged reset Oversample and
                // recompute VariableSize.
                acq.ArrayLength = val;
            }
            // Server and security values are copied from the target definition, so all symbols of
            // one OPC UA target connect the same way.
            acq.ServerURL = address.TargetInfo.OpcUaAddress.ServerUrl;
            //Set security attributes
            acq.SecurityPolicyUri = address.TargetInfo.OpcUaAddress.SecurityPolicyUri;
            acq.UserName = address.TargetInfo.OpcUaAddress.UserName;
            acq.IdentityType = address.TargetInfo.OpcUaAddress.IdentityType;
            acq.EndPointName = address.TargetInfo.OpcUaAddress.EndpointName;

            return acq;
        }

        /// <summary>
        /// Shared first step of every factory. It reads the Unit, Area, TcScope, OverSampling and
        /// TcEncoding properties and the comment, then sets VariableSize, DataType and ArrayLength
        /// from dataType. Every assignment goes through the undo-tracked property setters, so each
        /// change handler runs as soon as its value is set.
        /// </summary>
        private static void SetAcquisitionProperties(XElement symbol, Acquisition acq, TypeInfo dataType)
        {
            var properties = symbol.Element("Properties");
            if (null != properties)
            {
                IEnumerable<XElement> names = properties.Elements("Property").Elements("Name");
                // Any property whose name contains "unit", in any case, triggers a parse of the
                // whole Properties element. A unit carried by dataType replaces the result further
                // down.
                if (names?.Where(x => x.Value.ToLower().Contains("Unit".ToLower())).Count() > 0)
                {
                    acq.RawUnit = TypeInfo.ParseUnit(properties);
                }

                foreach (var prop in properties.Elements("Property"))
                {
                    var nameProp = prop.Element("Name");
                    if (nameProp != null
                        && nameProp.Value.Equals("Area"))
                    {
                        var valueProp = prop.Element("Value");
                        if (valueProp == null)
                        {
                            continue;
                        }

                        // Matching is case-sensitive and unknown values are ignored, so Area keeps
                        // its default None.
                        switch (valueProp.Value)
                        {
                            case "None":
                                acq.Area = SymbolArea.None;
                                break;
                            case "Retain":
                                acq.Area = SymbolArea.Retain;
                                break;
                            case "Local":
                                acq.Area = SymbolArea.Local;
                                break;
                            case "Input":
                                acq.Area = SymbolArea.Input;
                                break;
                            case "Memory":
                                acq.Area = SymbolArea.Memory;
                                break;
                            case "Output":
                                acq.Area = SymbolArea.Output;
                                break;
                        }
                    }
                    else if (nameProp != null
                        && nameProp.Value.ToLower().Equals("tcscope"))
                    {
                        var scopeInfo = prop.Element("Value");
                        if (scopeInfo != null)
                        {
                            // Assigning the style text immediately parses it and writes the
                            // name:value pairs into properties. AcquisitionsFromXml parses it once
                            // more at the end, so these values win over anything assigned later.
                            acq.ChannelStyleInformation = scopeInfo.Value;
                        }
                    }
                    else if (dataType.ArrayLength <= 0 &&
                       nameProp != null
                        && nameProp.Value.Equals("OverSampling"))
                    {

                        // Ignore Oversampling if the symbol presents an array
                        // because the encoding of some array attributes may be incorrect. 
                        // For Example: The encoding of the node OverSampling depends on 
                        // the boolean IgnoreTraceArrayOverSampling.

                        var oversampleProp = prop.Element("Value");
                        uint val;
                        if (oversampleProp != null &&
                            uint.TryParse(oversampleProp.Value, out val) &&
                            val != 0)
                        {
                            // ForceOversampling is set before Oversample, and both are set before
                            // ArrayLength is assigned at the end of this method. The branch only
                            // runs for non-array types. A value of 0 or text that fails to parse
                            // leaves oversampling off.
                            acq.ForceOversampling = true;
                            acq.Oversample = val;
                        }
                    }
                    else if (nameProp != null
                        && nameProp.Value.ToLower().Equals("tcencoding"))
                    {
                        // Only the exact, case-sensitive value "UTF-8" turns the flag on. Any
                        // other value, or a missing Value element, sets it to false.
                        acq.UTF8Encoding = "UTF-8".Equals(prop.Element("Value")?.Value);
                    }
                }
            }

            var comment = symbol.Element("Comment");
            if (comment != null)
            {
                acq.Comment = comment.Value;
            }

            if (dataType.UnitConfiguration != null)
            {
                // A unit carried by the data type overrides the unit parsed from the symbol's
                // properties.
                acq.RawUnit = dataType.UnitConfiguration;
            }

            // Bits are rounded up to whole bytes: BitSize 16 gives 2, BitSize 12 gives 12 / 8 + 1
            // = 2, and BitSize 1 gives 0 + 1 = 1.
            if (dataType.BitSize % 8 == 0)
            {
                acq.VariableSize = dataType.BitSize / 8;
            }
            else
            {
                acq.VariableSize = dataType.BitSize / 8 + 1;
            }

            // Order matters. VariableSize was set first, and the DataType change handler then
            // recomputes it through GetByteSize. GetByteSize keeps the stored size only for VOID
            // and image types, so only those keep the bit-size value from above.
            acq.DataType = dataType.ScopeType;

            // Images keep their ArrayLength untouched, so the array handler, which resets
            // Oversample and recomputes the size, does not run for them.
            if (!DataTypeConverter.IsImage(acq.DataType))
            {
                acq.ArrayLength = dataType.ArrayLength;
            }
        }

        /// <summary>
        /// Builds a database acquisition. The protocol, server, table, select statement and cycle
        /// time come from the target, and the target's record list decides whether the acquisition
        /// is historical.
        /// </summary>
        private static DbAcquisition CreateDbAcquisition(XElement symbol, TargetDefinition_DbInputSource address, TypeInfo dataType, string symbolAddition = "")
        {
            //Create the acquisition
            DbAcquisition acq = new DbAcquisition();
            // The protocol is parsed from the target's type text before the shared properties are
            // applied.
            acq.DataAccess.Protocoll = DataAccessMode.ParseDBProtocollType(address.Type);
            SetAcquisitionProperties(symbol, acq, dataType);

            acq.ID = address.Id;
            acq.ServerId = address.ServerNetId;
            acq.Table = address.Table;
            acq.Select = address.Select;
            // The cycle time is cast to uint. A zero value is rejected by
            // OnBaseSampleTimeValidating, which leaves BaseSampleTime unchanged.
            acq.BaseSampleTime = (uint)address.CycleTime;

            // Each database acquisition stores its own clone of the target's record container,
            // whereas the MQTT factory assigns the target's container itself.
            acq.Records = (RecordsContainer)address.Records.Clone();
            acq.IsHistorical = false;
            acq.DataAccess.TimeContext = DataAccessMode.TimeContextType.Present;

            // Any record makes the acquisition historical. The time range comes from the first
            // selection of the first record, converted to Windows file times (100 ns ticks since
            // 1601 UTC); First() throws if that record has no selections.
            if (acq.Records != null && acq.Records.Count() > 0)
            {
                acq.IsHistorical = true;
                acq.DataAccess.TimeContext = DataAccessMode.TimeContextType.Present;
                var range = acq.Records.First().Selections.First();
                acq.DataAccess.TimeRange = new TimeRangeInfo(range.StartTime.ToFileTime(), range.EndTime.ToFileTime());
            }
            if (symbol.Name == "Symbol")
            {
                var symbolName = symbol.Element("Name");
                if (symbolName != null)
                {
                    acq.Name = symbolName.Value;
                }
            }
            // The column is the symbol name with every "Table." occurrence removed, plus the
            // struct suffix: Table "T1" and Name "T1.Speed" give "Speed". If the element is not a
            // Symbol, Name keeps the default the constructor gave it.
            acq.Column = acq.Name.Replace(acq.Table + ".", "") + symbolAddition;
            return acq;
        }

        /// <summary>
        /// Builds an acquisition that reads values out of an IoT data file. It is always
        /// historical. The value's position is the symbol's BitOffset in whole bytes plus Offs,
        /// which CreateStruct supplies for struct members.
        /// </summary>
        private static IotFileAcquisition CreateIotFileAcquisition(XElement symbol, TargetDefinition_IotFileInputSource address, TypeInfo dataType, string symbolAddition = "", uint Offs = 0)
        {
            //Create the acquisition
            IotFileAcquisition acq = new IotFileAcquisition();

            SetAcquisitionProperties(symbol, acq, dataType);

            acq.Records = (RecordsContainer)address.Records.Clone();
            acq.IsHistorical = true;
            acq.DataAccess.TimeContext = DataAccessMode.TimeContextType.Present;

            var symbolName = symbol.Element("Name");
            if (symbolName != null)
            {
                acq.SymbolName = symbolName.Value + symbolAddition;
            }
            var bitOffset = symbol.Element("BitOffset");
            if (bitOffset != null)
            {
                uint val;
                uint.TryParse(bitOffset.Value, out val);
                // Bits are truncated to bytes before the struct offset is added: BitOffset 35 with
                // Offs 8 gives 35 / 8 + 8 = 12. Text that fails to parse counts as 0 and gives
                // just Offs; a missing element leaves the offset at its default.
                acq.ValueByteOffset = (val / 8) + Offs;
            }

            acq.Path = address.FilePath;

            acq.BaseSampleTime = (uint)address.CycleTime;

            // The target must provide a record container, since Count is read directly. When it
            // holds records, the time range comes from the first selection of the first record.
            if (acq.Records.Count > 0)
            {
                var timeRange = acq.Records.First().Selections.First();
                acq.DataAccess.TimeRange = new TimeRangeInfo(timeRange.StartTime.ToFileTime(), timeRange.EndTime.ToFileTime());
            }

            // For image types the width and height come from the data type's Width and Height
            // property entries. A missing entry, or one that fails to parse, leaves the current
            // size unchanged.
            if (DataTypeConverter.IsImage(acq.DataType))
            {
                // Determine image size
                ImageSize imgSize = acq.SubMember.OfType<ImageSize>().FirstOrDefault();
                // Setting an image DataType normally adds an ImageSize child already in
                // OnDataTypeChanged. This fallback creates one when none exists, and _AddMember
                // keeps at most one per acquisition.
                if (imgSize == null)
                {
                    imgSize = new ImageSize();
                    acq.AddMember(imgSize);
                }

                var w = dataType.PropertyInformation.FirstOrDefault(x => x.Name.Equals("Width"));
                if (w != null)
                {
                    uint width;
                    if (uint.TryParse(w.Value, out width))
                    {
                        imgSize.ImageWidth = width;
                    }
                }

                var h = dataType.PropertyInformation.FirstOrDefault(x => x.Name.Equals("Height"));
                if (h != null)
                {
                    uint height;
                    if (uint.TryParse(h.Value, out height))
                    {
                        imgSize.ImageHeight = height;
                    }
                }
            }

            return acq;
        }

        /// <summary>
        /// Builds an MQTT acquisition. Host, layout, connection settings and topics come from the
        /// target; the byte offset is BitOffset plus Offs, as in the IoT-file factory; and records
        /// make the acquisition historical.
        /// </summary>
        private static MqttAcquisition CreateMqttAcquisition(XElement symbol, TargetDefinition_MqttInputSource address, TypeInfo dataType, string symbolAddition = "", uint Offs = 0)
        {
            //Create the acquisition
            MqttAcquisition acq = new MqttAcquisition();

            SetAcquisitionProperties(symbol, acq, dataType);
            // The target's record container itself is assigned here, not a clone.
            acq.Records = address.Records;
            if (acq.Records != null && acq.Records.Count() > 0)
            {
                acq.IsHistorical = true;
                acq.DataAccess.TimeContext = DataAccessMode.TimeContextType.Present;
            }
            else
            {
                acq.IsHistorical = false;
                acq.DataAccess.TimeContext = DataAccessMode.TimeContextType.Present;
            }

            var symbolName = symbol.Element("Name");
            if (symbolName != null)
            {
                acq.SymbolName = symbolName.Value + symbolAddition;
            }
            var bitOffset = symbol.Element("BitOffset");
            if (bitOffset != null)
            {
                uint val;
                uint.TryParse(bitOffset.Value, out val);
                // The offset is in bytes: BitOffset 64 with Offs 4 gives 64 / 8 + 4 = 12.
                acq.ValueByteOffset = (val / 8) + Offs;
            }

            // The inherited base sample time and the MQTT cycle time both take the target's cycle
            // time. A zero cycle time is refused by the base sample-time validation.
            acq.BaseSampleTime = (uint)address.CycleTime;

            acq.CycleTime = (uint)address.CycleTime;
            acq.Host = address.Host;
            acq.Layout = address.Layout;
            acq.ConnectionSettings = address.ConnectionSettings;
            acq.Topic = address.Topic;
            acq.StreamTopic = address.StreamTopic;
            acq.StreamAlias = address.StreamAlias;
            // A non-empty stream topic also becomes the command topic; otherwise CmdTopic keeps
            // its default.
            if (!string.IsNullOrEmpty(address.StreamTopic))
            {
                acq.CmdTopic = address.StreamTopic;
            }
            acq.Records = address.Records;
            // Unlike the earlier check, this one reads Count without a null test, so the target
            // must provide a record container.
            if (acq.Records.Count > 0)
            {
                acq.DataAccess.TimeContext = DataAccessMode.TimeContextType.Present;
                var timeRange = acq.Records.First().Selections.First();
                acq.DataAccess.TimeRange = new TimeRangeInfo(timeRange.StartTime.ToFileTime(), timeRange.EndTime.ToFileTime());
            }

            return acq;
        }

        /// <summary>
        /// Builds an acquisition that reads one channel from an SVDX file. Unlike the other
        /// factories it uses int.Parse and bool.Parse, so malformed context, FileHandle,
        /// ArrayLength, ArrayIndex or DataIncluded text throws FormatException out of
        /// AcquisitionsFromXml.
        /// </summary>
        private static SvdxAcquisition CreateSvdxAcquisition(XElement symbol, TargetDefinition_SVDFileInputSource targetDefinition, TypeInfo dataType)
        {
            //Create the acquisition
            SvdxAcquisition acq = new SvdxAcquisition();
            // SuppressRefreshSymbol stays true while the fields are filled and is cleared just
            // before the acquisition is returned.
            acq.SuppressRefreshSymbol = true;

            //Set standard values
            SetAcquisitionProperties(symbol, acq, dataType);

            //set the path to use
            acq.Path = targetDefinition.FilePath;

            //Set this here already, to use it later, if no context mask value is given.
            //It must be ensured, that these definitions are given in the target-/sourveroffile
            XElement cm = symbol.Element("ContextMask");
            // ContextMask is preferred and Context is the fallback. Context 0 is used when neither
            // element exists.
            if (cm == null)
            {
                cm = symbol.Element("Context");
            }
            int context = 0;
            if (cm != null)
            {
                context = int.Parse(cm.Value);
            }

            // The cycle time of the matching context is used. With no match the first entry is
            // taken, and an empty ContextCycleTimes list makes First() throw
            // InvalidOperationException.
            var cct = targetDefinition.ContextCycleTimes.FirstOrDefault(cct2 => cct2.Context == context);
            if (null == cct)
            {
                cct = targetDefinition.ContextCycleTimes.First();
            }
            // Set the cycle time of the symbol
            acq.BaseSampleTime = (uint)cct.CycleTime;

            XElement se;

            //Read the properties given in the xml file
            se = symbol.Element("Name");
            if (se != null)
            {
                acq.SymbolName = se.Value;
            }

            se = symbol.Element("FileHandle");
            if (se != null)
            {
                acq.SvdxFileHandle = int.Parse(se.Value);
            }

            se = symbol.Element("ArrayLength");
            if (se != null)
            {
                acq.OriginalArrayLength = int.Parse(se.Value);
            }

            se = symbol.Element("ArrayIndex");
            if (se != null)
            {
                acq.ArrayIndex = int.Parse(se.Value);
            }

            se = symbol.Element("AdditionalDataFolder");
            if (se != null)
            {
                acq.AdditionalDataFolder = se.Value;
            }

            se = symbol.Element("DataIncluded");
            if (se != null)
            {
                acq.DataIncluded = bool.Parse(se.Value);
            }

            // Each SVDX acquisition stores its own clone of the target's record container.
            acq.Records = (RecordsContainer)targetDefinition.Records.Clone();

            acq.SuppressRefreshSymbol = false;

            return acq;
        }

        /// <summary>
        /// Builds an acquisition fed by an ADS push source. The source id and cycle time come from
        /// the target; the name and the image settings come from a Symbol element.
        /// </summary>
        private static AdsPushAcquisition CreateAdsPushAcquisition(XElement symbol, TargetDefinition_AdsPushInputSource address, TypeInfo dataType, string symbolAddition = "")
        {
            //Create the acquisition
            AdsPushAcquisition acq = new AdsPushAcquisition();

            acq.SourceId = address.SourceId;
            // SampleTime is set before the shared step reads the OverSampling property. If that
            // property later turns on forced oversampling, SampleTime reads as the cycle time
            // divided by Oversample.
            acq.SampleTime = (uint)address.CycleTime;
            SetAcquisitionProperties(symbol, acq, dataType);

            if (symbol.Name == "Symbol")
            {
                var symbolName = symbol.Element("Name");
                if (symbolName != null)
                {
                    acq.SymbolName = symbolName.Value + symbolAddition;
                }

                // Same image handling as the ADS factory: image types get their own sample period
                // and their data is excluded from the saved file.
                acq.UseTaskSampleTime = !DataTypeConverter.IsImage(acq.DataType);
                if (DataTypeConverter.IsImage(acq.DataType))
                {
                    acq.BaseSampleTime = 10000000; // 1fps
                    acq.SaveOption = SaveOption.ExcludeData;
                }

                // Arrays get the target's cycle time as their base sample time, whatever
                // SampleTime was set to before.
                if(acq.ArrayLength > 0)
                {
                    acq.BaseSampleTime = (uint)address.CycleTime;
                }
            }
            return acq;
        }

        /// <summary>
        /// Expands structure members recursively into leaf acquisitions named symbol + ".a.b" and
        /// adds up member offsets. Member types missing from the collection are skipped. Only MQTT
        /// and IoT-file sources take the offset, and they receive the accumulated value.
        /// </summary>
        private static List<Acquisition> CreateStruct(XElement symbol, TypeInfo dataStruct, TargetDefinition_InputSource target, TypeInfoCollection dataTypes, string symbolAddition = "", uint Offs = 0)
        {
            // Example: symbol "MAIN.st" of type S { a at offset 0; b of type T at offset 8 } with
            // T { c at offset 4 } gives leaves ".a" and ".b.c" with offsets 0 and 8 + 4 = 12. The
            // factories append these suffixes to "MAIN.st".
            List<Acquisition> acquisitions = new List<Acquisition>();
            foreach (var subType in dataStruct.SubTypes)
            {
                if (!dataTypes.ContainsKey(subType.Type))
                {
                    continue;
                }
                // d is the member's own type info, so each leaf acquisition gets the member's size
                // and data type, not the struct's.
                var d = dataTypes[subType.Type];

                string name = symbolAddition + "." + subType.Name;
                // A member type that has sub types of its own is expanded again, passing on the
                // dotted name built so far and the summed offset.
                if (d.SubTypes.Count > 0)
                {
                    acquisitions.AddRange(CreateStruct(symbol, d, target, dataTypes, name, Offs + subType.Offs));
                }
                else
                {
                    // The target's runtime type selects the factory. SVDX file targets have no
                    // branch here, so their struct members produce no acquisitions.
                    var targetADS = target as TargetDefinition_AdsInputSource;
                    if (targetADS != null)
                    {
                        acquisitions.Add(CreateAdsAcquisition(symbol, targetADS, d, name));
                    }
                    else
                    {
                        var targetOPC = target as TargetDefinition_OpcInputSource;
                        if (targetOPC != null)
                        {
                            acquisitions.Add(CreateOpcAcquisition(symbol, targetOPC, d, name));
                        }
                        else
                        {
                            var targetMQTT = target as TargetDefinition_MqttInputSource;
                            if (targetMQTT != null)
                            {
                                acquisitions.Add(CreateMqttAcquisition(symbol, targetMQTT, d, name, Offs + subType.Offs));
                            }
                            else
                            {
                                var targetFILE = target as TargetDefinition_IotFileInputSource;
                                if (targetFILE != null)
                                {
                                    acquisitions.Add(CreateIotFileAcquisition(symbol, targetFILE, d, name, Offs + subType.Offs));
                                }
                                else
                                {
                                    var targetDB = target as TargetDefinition_DbInputSource;
                                    if (targetDB != null)
                                    {
                                        acquisitions.Add(CreateDbAcquisition(symbol, targetDB, d, name));
                                    }
                                    else
                                    {
                                        var targetADSPush = target as TargetDefinition_AdsPushInputSource;
                                        if (targetADSPush != null)
                                        {
                                            acquisitions.Add(CreateAdsPushAcquisition(symbol, targetADSPush, d, name));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return acquisitions;
        }

        /// <summary>
        /// All parsing of the DataTypes element happens in the TypeInfoCollection constructor.
        /// </summary>
        internal static TypeInfoCollection ParseDataTypes(XElement types)
        {
            return new TypeInfoCollection(types);
        }

        /// <summary>
        /// Instance counterpart of SetAcquisitionProperties for an existing acquisition. It reads
        /// the Unit, Area, TcScope and OverSampling properties but neither TcEncoding nor Comment.
        /// Unlike the static version it sets ArrayLength before DataType, images included, so the
        /// DataType handler computes the byte size with the array length already in place.
        /// </summary>
        protected virtual void SetProperties(XElement symbol, TypeInfo dataType)
        {
            var properties = symbol.Element("Properties");
            if (null != properties)
            {
                if (properties.Elements("Property").Elements("Name")?.Where(x => x.Value.ToLower().Contains("Unit".ToLower())).Count() > 0)
                {
                    RawUnit = TypeInfo.ParseUnit(properties);
                }

                foreach (XElement prop in properties.Elements("Property"))
                {
                    var nameProp = prop.Element("Name");

                    if (nameProp != null &&
                        nameProp.Value.Equals("Area"))
                    {
                        var valueProp = prop.Element("Value");
                        if (valueProp == null)
                        {
                            continue;
                        }

                        // As in the static version, matching is case-sensitive and unknown area
                        // names leave Area unchanged.
                        switch (valueProp.Value)
                        {
                            case "None":
                                Area = SymbolArea.None;
                                break;
                            case "Retain":
                                Area = SymbolArea.Retain;
                                break;
                            case "Local":
                                Area = SymbolArea.Local;
                                break;
                            case "Input":
                                Area = SymbolArea.Input;
                                break;
                            case "Memory":
                                Area = SymbolArea.Memory;
                                break;
                            case "Output":
                                Area = SymbolArea.Output;
                                break;
                            default:
                                break;
                        }
                    }
                    else if (nameProp != null &&
                        nameProp.Value.ToLower().Equals("tcscope"))
                    {
                        var scopeInfo = prop.Element("Value");
                        if (scopeInfo != null)
                        {
                            this.ChannelStyleInformation = scopeInfo.Value;
                        }
                    }
                    else if (dataType.ArrayLength <= 0 &&
                       nameProp != null
                        && nameProp.Value.Equals("OverSampling"))
                    {

                        // Ignore Oversampling if the symbol presents an array
                        // because the encoding of some array attributes may be incorrect. 
                        // For Example: The encoding of the node OverSampling depends on 
                        // the boolean IgnoreTraceArrayOverSampling.

                        var oversampleProp = prop.Element("Value");
                        uint val;
                        if (oversampleProp != null &&
                            uint.TryParse(oversampleProp.Value, out val) &&
                            val != 0)
                        {
                            // A non-zero value turns forced oversampling on with that ratio; 0 or
                            // unparsable text leaves both settings unchanged.
                            this.ForceOversampling = true;
                            this.Oversample = val;
                        }
                    }
                }
            }

            if (dataType.UnitConfiguration != null)
            {
                RawUnit = dataType.UnitConfiguration;
            }

            // Same rounding as in SetAcquisitionProperties: 12 bits give 2 bytes and 8 bits give
            // 1.
            if (dataType.BitSize % 8 == 0)
            {
                VariableSize = dataType.BitSize / 8;
            }
            else
            {
                VariableSize = dataType.BitSize / 8 + 1;
            }
            // A length above 1 makes OnArrayLengthChanged set Oversample to that length and
            // recompute VariableSize.
            this.ArrayLength = dataType.ArrayLength;
            // For types other than VOID and images, the DataType handler replaces the rounded
            // VariableSize with GetByteSize.
            DataType = dataType.ScopeType;
        }
        #endregion Import From XML

        #region Export To XML
        /// <summary>
        /// Maps scope data types to IEC 61131-3 type names, for example INT16 to "INT" and REAL64
        /// to "LREAL". String types not listed explicitly get "STRING(n)" with n from
        /// DataTypeConverter.StringLength, and every other type falls back to "VOID".
        /// </summary>
        public static string FromScopeDataType(Scope2DataType type)
        {
            switch (type)
            {
                case VOID:
                    return "VOID";
                case INT8:
                    return "SINT";
                case UINT8:
                    return "USINT";
                case INT16:
                    return "INT";
                case UINT16:
                    return "UINT";
                case INT32:
                    return "DINT";
                case UINT32:
                    return "UDINT";
                case INT64:
                    return "LINT";
                case UINT64:
                    return "ULINT";
                case REAL32:
                    return "REAL";
                case REAL64:
                    return "LREAL";
                case BIT:
                    return "BOOL";
                case STRING_255:
                    return "STRING(255)";
                default:
                    if (DataTypeConverter.IsString(type))
                    {
                        return String.Format("STRING({0})", DataTypeConverter.StringLength(type));
                    }
                    return "VOID";
            }
        }

        /// <summary>
        /// Writes one acquisition as a target-browser export document with a TargetInfo, one
        /// DataType and one Symbol, all tied to target id 0. Any exception while building the
        /// document yields an empty string instead of propagating.
        /// </summary>
        public static string XmlFromAcquisitions(Acquisition acqs)
        {
            try
            {
                XDocument xmlDefinition = new XDocument();
                xmlDefinition.Declaration = new XDeclaration("1.0", "utf-16", "yes");
                XElement root = xmlDefinition.Root;

                //root element
                XElement hostElement = new XElement("TargetBrowserExportInfo");
                xmlDefinition.Add(hostElement);
                XElement tss = new XElement("TargetInfo");
                tss.Add(new XAttribute("TargetId", 0));
                hostElement.Add(tss);

                // Only MQTT acquisitions get an address block. Broker and certificate values come
                // from ConnectionSettings, and topic, cycle time and stream system id come from
                // the channel description. Password fields are written in the stored, already
                // crypted form.
                if (acqs is MqttAcquisition)
                {
                    MqttAcquisition mqx = acqs as MqttAcquisition;
                    //mqtt address
                    XElement mqtad = new XElement("MQTTAddress");
                    tss.Add(mqtad);
                    //connection settings
                    XElement conset = new XElement("ConnectionSettings");
                    mqtad.Add(conset);
                    //broker
                    XElement br = new XElement("Broker"); conset.Add(br);
                    br.SetValue(mqx.ConnectionSettings.Broker);
                    XElement brpor = new XElement("BrokerPort"); conset.Add(brpor);
                    brpor.SetValue(mqx.ConnectionSettings.BrokerPort);
                    XElement ud = new XElement("UserID"); conset.Add(ud);
                    ud.SetValue(mqx.ConnectionSettings.UserID);
                    XElement pyp = new XElement("PasswordCrypted"); conset.Add(pyp);
                    pyp.SetValue(mqx.ConnectionSettings.PasswordCrypted);
                    XElement wc = new XElement("WithCertificates"); conset.Add(wc);
                    wc.SetValue(mqx.ConnectionSettings.WithCertificates);
                    XElement cac = new XElement("CA_Certificate"); conset.Add(cac);
                    cac.SetValue(mqx.ConnectionSettings.CA_Certificate);
                    XElement csc = new XElement("Cert_Certificate"); conset.Add(csc);
                    csc.SetValue(mqx.ConnectionSettings.Cert_Certificate);
                    XElement kmc = new XElement("Key_Certificate"); conset.Add(kmc);
                    kmc.SetValue(mqx.ConnectionSettings.Key_Certificate);
                    XElement kps = new XElement("Key_PwdCrypted"); conset.Add(kps);
                    kps.SetValue(mqx.ConnectionSettings.Key_PwdCrypted);
                    //topic, cycle time and system id
                    XElement tpc = new XElement("Topic"); mqtad.Add(tpc);
                    tpc.SetValue(mqx.Description.MqttTarget.Topic);
                    XElement ytt = new XElement("CycleTime"); mqtad.Add(ytt);
                    ytt.SetValue(mqx.Description.MqttTarget.CycleTime);
                    XElement ssy = new XElement("SystemID"); mqtad.Add(ssy);
                    ssy.SetValue(mqx.Description.MqttTarget.StreamSystemID);
                }

                //datatypes

                XElement dtts = new XElement("DataTypes");
                hostElement.Add(dtts);
                XElement dt = new XElement("DataType"); dtts.Add(dt);
                {
                    XElement dtptn = new XElement("Name"); dt.Add(dtptn);
                    dtptn.SetValue(FromScopeDataType(acqs.DataType));
                    XElement dtbty = new XElement("BitSize"); dt.Add(dtbty);
                    // The bit size is the byte size times 8, so a 2-byte value exports 16 bits.
                    // For non-oversampled arrays VariableSize already covers all elements.
                    dtbty.SetValue((acqs.VariableSize) * 8);
                    XElement dtbts = new XElement("BaseType"); dt.Add(dtbts);
                    dtbts.Add(new XAttribute("GUID", "FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF"));
                }
                //symbols
                XElement syms = new XElement("Symbols");
                hostElement.Add(syms);
                XElement sym = new XElement("Symbol"); syms.Add(sym);
                {
                    sym.Add(new XAttribute("TargetId", "0"));
                    XElement symnam = new XElement("Name"); sym.Add(symnam);
                    // Only MQTT and ADS acquisitions provide SymbolName here. For any other kind
                    // the expression is null, XElement.SetValue throws ArgumentNullException, and
                    // the catch below returns an empty string.
                    symnam.SetValue((acqs as MqttAcquisition)?.SymbolName ?? (acqs as AdsAcquisition)?.SymbolName);
                    XElement symbty = new XElement("BaseType"); sym.Add(symbty);
                    symbty.SetValue(FromScopeDataType(acqs.DataType));
                    XElement symbis = new XElement("BitSize"); sym.Add(symbis);
                    symbis.SetValue((acqs.VariableSize) * 8);
                    XElement symco = new XElement("Comment"); sym.Add(symco);
                    symco.SetValue(acqs.Comment);
                    XElement sprps = new XElement("Properties"); sym.Add(sprps);
                    XElement symbo = new XElement("BitOffset"); sym.Add(symbo);

                    if (acqs is MqttAcquisition)
                    {
                        MqttAcquisition mqx = acqs as MqttAcquisition;
                        // The export stores a bit offset, so the description's byte offset is
                        // multiplied by 8; 3 bytes become 24. Other kinds leave BitOffset empty.
                        symbo.SetValue((mqx.Description.MqttValueByteOffset) * 8);
                    }
                }

                return xmlDefinition.ToString();
            }
            catch
            {
                return @"";
            }
        }
        #endregion Export To XML
    }
}
