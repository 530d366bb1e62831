using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;
using TwinCAT.Ads;
using TwinCAT.TypeSystem;
using System;
using TwinCAT.TargetBrowser.Utilities.Units;
using TwinCAT.IoT.MQTT;
using TwinCAT.Scope2.Communications.TargetDefinitions;
using TwinCAT.TargetBrowser.Utilities;
using TwinCAT.TargetBrowser.Definition;
using System.Linq;

namespace TwinCAT.Scope2.Communications
{
	/// <summary>
	/// Represents an ADS symbol acquisition configuration that can be serialized.
	/// </summary>
	[Serializable()]
	public class ScopeChannelAcquisitionSerializable 
		: ScopeSerializableBase, IScopeChannelAcquisition
	{
		#region [Attributes]

		private Scope2DataType scope2DataType;
		private uint indexGroup;
		private uint indexOffset;
		private Unit unit;
		private int targetPort;
		private uint variableSize;
		private string symbolName;
		private string symbolComment;
		private bool isSymbolBased;
		private int fileHandle;
		private bool useLocalServer;
		private string amsNetIdString;
		private uint sampleTime;
		private bool disabled;
		private uint oversample;
		private bool useTaskSampletime;
		private bool forceOversampling;
		private bool isArray;
		private int arrayLength;
		private int contextMask;
		private long timeOffset;
		private DataAccessMode dataAccess;
		private string dbSelect;
		private string dbColumn;
		private string dbTimeCol;
		private uint dbId;
		private string dbTable;
		private List<RecordTimeRange> dbRecords;
		private string iotFilePath;
		private ulong iotFileTimeRangeId;
		private List<RecordTimeRange> iotFileRecords;
		private string iotFileSymbolName;
		private uint iotFileValueByteOffset;
		private string mqttHost;
		private Guid mqttLayout;
		private string mqttTopic;
		private ulong mqttTimeRangeId;
		private List<RecordTimeRange> mqttRecords;
		private ConnectionSettings mqttConnectionSettings;
		private string mqttSymbolName;
		private uint mqttValueByteOffset;
		private string mqttCmdTopic;
		private bool isHistorical;
		private OpcUaAddress opcUaAdr;
		private OpcSymbol opcuaSymbol;

		#endregion [Attributes]

		#region [ctor]

		/// <summary>
		/// Default constructor.
		/// </summary>
		public ScopeChannelAcquisitionSerializable()
		{
			// The default target is the local router. Constructors that take a netId overwrite it.
			amsNetIdString = AmsNetId.Local.ToString();
			scope2DataType=Scope2DataType.INT16;
			disabled=false;
			fileHandle=0;
			indexGroup=0;
			indexOffset=0;
			isSymbolBased=true;
			// This default sample time is kept for ADS channels. The IoT, OPC UA and database
			// constructors replace it with their cycletime.
			sampleTime=10000;
			symbolComment="";
			symbolName="";
			targetPort=851;
			useLocalServer=true;
			variableSize=0;
			
			oversample=0;
			useTaskSampletime=true;
			forceOversampling=false;

			isArray=false;
			arrayLength=0;
			// A value of -1 sets all bits, so every context is selected by default.
			contextMask = -1;

			timeOffset = 0;
			dataAccess = new DataAccessMode();

			// The "unknown" strings and the MaxValue offsets and ids are the defaults for a
			// channel that does not use that source. They are replaced only by the matching
			// constructor.
			iotFilePath = "unknown";
			iotFileTimeRangeId = ulong.MaxValue;
			iotFileSymbolName = "unknown";
			iotFileValueByteOffset = uint.MaxValue;
			iotFileRecords = new List<RecordTimeRange>();


			mqttHost = "unknown";
			mqttLayout = Guid.Empty;
			mqttTopic = "unknown";
			mqttTimeRangeId = ulong.MaxValue;
			mqttRecords = new List<RecordTimeRange>();
			mqttConnectionSettings = new ConnectionSettings();
			mqttSymbolName = "unknown";
			mqttValueByteOffset = uint.MaxValue;
			mqttCmdTopic = "unknown";
			// db
			dbSelect = "unknown";
			dbColumn = "unknown";
			dbId = 0;
			dbTable = "unknown";
			dbTimeCol = "unknown";
			dbRecords = new List<RecordTimeRange>();

			isHistorical = false;

			opcUaAdr = new OpcUaAddress();
			opcuaSymbol = new OpcSymbol();
		}

		/// <summary>
		/// Creates a new instance of ScopeChannelAcquisitionSerializable from an IScopeChannelAcquisition interface.
		/// </summary>
		/// <param name="iaci"></param>
		public ScopeChannelAcquisitionSerializable(IScopeChannelAcquisition iaci)
			:this()
		{
			this.AmsNetIdString = iaci.AmsNetIdString;
			this.DataType = iaci.DataType;
			this.FileHandle = iaci.FileHandle;
			this.IndexGroup = iaci.IndexGroup;
			this.IndexOffset = iaci.IndexOffset;
			this.IsSymbolBased = iaci.IsSymbolBased;
			this.SampleTime = iaci.SampleTime;
			this.SymbolComment = iaci.SymbolComment;
			this.SymbolName = iaci.SymbolName;
			this.TargetPort = iaci.TargetPort;
			this.UseLocalServer = iaci.UseLocalServer;
			this.VariableSize = iaci.VariableSize;
			
			this.Disabled = iaci.Disabled;
			this.Oversample = iaci.Oversample;
			// The backing fields are set directly here. This matches the properties, which have no
			// extra logic.
			this.useTaskSampletime = iaci.UseTaskSampletime;
			this.forceOversampling = iaci.ForceOversampling;

			this.isArray = iaci.IsArray;
			this.arrayLength = iaci.ArrayLength;
			this.contextMask = iaci.ContextMask;
			this.timeOffset = iaci.TimeOffset;
			this.dataAccess = iaci.DataAccess;
			this.dbSelect = iaci.DbSelect;
			this.dbColumn = iaci.DbColumn;
			this.dbId = iaci.DbId;
			this.dbTable = iaci.DbTable;
			this.dbTimeCol = iaci.DbTimeCol;
			// The record lists and the settings objects are assigned by reference, so both
			// instances share the same lists.
			this.dbRecords = iaci.DbRecords;


			this.IotFilePath = iaci.IotFilePath;
			this.IotFileTimeRangeId = iaci.IotFileTimeRangeId;
			this.IotFileRecords = iaci.IotFileRecords;
			this.IotFileSymbolName = iaci.IotFileSymbolName;
			this.IotFileValueByteOffset = iaci.IotFileValueByteOffset;

			this.MqttHost = iaci.MqttHost;
			this.MqttLayout = iaci.MqttLayout;
			this.MqttTopic = iaci.MqttTopic;
			this.MqttTimeRangeId = iaci.MqttTimeRangeId;
			this.MqttRecords = iaci.MqttRecords;
			this.MqttConnectionSettings = iaci.MqttConnectionSettings;
			this.MqttSymbolName = iaci.MqttSymbolName;
			this.MqttValueByteOffset = iaci.MqttValueByteOffset;
			this.MqttCmdTopic = iaci.MqttCmdTopic;

			this.IsHistorical = iaci.IsHistorical;

			this.opcUaAdr = iaci.OpcUaAddress;
			this.opcuaSymbol = iaci.OpcUaSymbol;
		}


		/// <summary>
		/// Creates a new instance of ScopeChannelAcquisitionSerializable with a given symbol.
		/// </summary>
		/// <param name="netId"></param>
		/// <param name="targetPort"></param>
		/// <param name="symbol"></param>
		/// <param name="useLocalServer"></param>
		/// <param name="symbolBased"></param>
		/// <param name="sampleTime"></param>
		/// <param name="useTaskSampletime"></param>
		/// <param name="timeOffset"></param>
		public ScopeChannelAcquisitionSerializable(string netId, 
												   int targetPort, 
												   SymbolAcquisitionInfo symbol, 
												   bool useLocalServer, 
												   bool symbolBased, 
												   uint sampleTime, 
												   bool useTaskSampletime, 
												   long timeOffset = 0)
			:this()
		{
			this.AmsNetIdString = netId;
			this.DataType = symbol.Scope2Datatype;
			this.FileHandle = 0;
			this.IndexGroup = (uint)symbol.IndexGroup;
			this.IndexOffset = (uint)symbol.IndexOffset;
			this.IsSymbolBased = symbolBased;
			this.SampleTime = sampleTime;
			this.SymbolComment = symbol.Comment;
			this.SymbolName = symbol.Name;
			this.TargetPort = targetPort;
			this.UseLocalServer = useLocalServer;
			this.VariableSize = (uint)symbol.Size;
			this.Disabled = false;
			this.Unit = new Unit(eUnitBase.UnitOfOne, eUnitPrefix.none, 1, 0);

			// The check reads the field that was set from symbol.Name just above, so SymbolName
			// has to be assigned before this test.
			if (symbolName!= null && symbolName.Contains("[T"))
			{
				// Takes the text between the first "[T" and the next "]" and parses it as the
				// oversampling factor. For a name like "MAIN.x[T4]" this gives 4. A name that has
				// "[T" but no number there makes uint.Parse throw.
				var exfix = symbol.Name.Split(new [] { "[T" }, StringSplitOptions.None)[1];
				exfix = exfix.Split(']')[0];
				this.Oversample =  uint.Parse(exfix);
				this.UseTaskSampletime = true;
				// Each oversampled value covers one part of the task cycle. For example, a
				// sampleTime of 10000 with Oversample 4 stores 2500.
				this.SampleTime = sampleTime / Oversample;
				this.isSymbolBased = true;
			}
			else
			{
				this.Oversample = 0;
				this.useTaskSampletime = useTaskSampletime;
			}
			this.forceOversampling = false;


			this.isArray = symbol.IsArray;
			this.arrayLength = symbol.ArrayLength;
			this.contextMask = symbol.ContextMask;

			this.timeOffset = timeOffset;
		}

		/// <summary>
		/// Creates a new instance of ScopeChannelAcquisitionSerializable for IoT data access.
		/// </summary>
		/// <param name="netId"></param>
		/// <param name="host"></param>
		/// <param name="topic"></param>
		/// <param name="layout"></param>
		/// <param name="symbolName"></param>
		/// <param name="type"></param>
		/// <param name="byteOff"></param>
		/// <param name="cycletime"></param>
		/// <param name="connectionSettings"></param>
		/// <param name="records"></param>
		public ScopeChannelAcquisitionSerializable(string netId,
													string host,
													string topic,
													Guid layout,
													string symbolName,
													Scope2DataType type,
													uint byteOff,
													uint cycletime,
													ConnectionSettings connectionSettings = null,
													List<RecordTimeRange> records = null)
			:this()
		{
			this.dataAccess.Protocoll = DataAccessMode.ProtocollType.MQTT;
			this.dataAccess.Format = DataAccessMode.FormatType.TcBinary;
			this.dataAccess.Source = DataAccessMode.SourceType.Stream;
			
			AmsNetIdString = netId;
			MqttHost = host;
			this.mqttTopic = topic;
			this.mqttLayout = layout;
			this.mqttSymbolName = symbolName;
			this.mqttValueByteOffset = byteOff;
			// A time range id of 0 replaces the ulong.MaxValue default for MQTT channels.
			this.mqttTimeRangeId = 0;
			this.mqttRecords = records;
			this.mqttConnectionSettings = connectionSettings;
			if (records != null)
			{
				this.IsHistorical = true;
				this.dataAccess.TimeContext = DataAccessMode.TimeContextType.Historical;
				if (records.Count > 0 && records[0].Selections.Count > 0)
				{
					// A time range is set only when the first record has at least one selection.
					// It is taken from that first selection alone, as file times. Any other
					// records or selections do not change it.
					this.dataAccess.TimeRange = new TimeRangeInfo(records[0].Selections[0].StartTime.ToFileTime(), records[0].Selections[0].EndTime.ToFileTime());
				}
			}
			else
			{
				dataAccess.TimeContext = DataAccessMode.TimeContextType.Present;
			}

			// This repeats the IsHistorical assignment made above for non-null records, so it has
			// no further effect.
			if (records != null)
			{
				IsHistorical = true;
			}
			DataType = type;
			// This sets the field directly, so the SampleTime setter is bypassed.
			sampleTime = cycletime;
		}

		public ScopeChannelAcquisitionSerializable(string netId,
											string host,
											string topic,
											Guid layout,
											string symbolName,
											Scope2DataType type,
											uint byteOff,
											uint cycletime,
											string cmdTopic,
											List<RecordTimeRange> records,
											ConnectionSettings connectionSettings)
			:this(netId, host, topic, layout, symbolName, type, byteOff, cycletime, connectionSettings, records)
		{
			// A null records list is accepted here, as in the base constructor it chains to.
			if (records != null && records.Count > 0)
			{
				this.dataAccess.TimeContext = DataAccessMode.TimeContextType.Historical;
				if (records[0].Selections.Count > 0)
				{
					this.dataAccess.TimeRange = new TimeRangeInfo(records[0].Selections[0].StartTime.ToFileTime(), records[0].Selections[0].EndTime.ToFileTime());
				}
			}
			// The chained constructor already set these fields. Only MqttCmdTopic is new here.
			this.mqttRecords = records;
			this.mqttCmdTopic = cmdTopic;
			this.mqttConnectionSettings = connectionSettings;
		}

		/// <summary>
		/// Creates a new instance of ScopeChannelAcquisitionSerializable for IoT data in file access.
		/// </summary>
		/// <param name="netId"></param>
		/// <param name="filePath"></param>
		/// <param name="symbolName"></param>
		/// <param name="type"></param>
		/// <param name="byteOff"></param>
		/// <param name="cycletime"></param>
		/// <param name="records"></param>
		public ScopeChannelAcquisitionSerializable(	string netId,
													string filePath,
													string symbolName,
													Scope2DataType type,
													uint byteOff,
													uint cycletime,
													List<RecordTimeRange> records)
			:this()
		{
			this.dataAccess.Protocoll = DataAccessMode.ProtocollType.MQTT;
			this.dataAccess.Format = DataAccessMode.FormatType.TcBinary;
			this.dataAccess.Source = DataAccessMode.SourceType.File;
			// An empty, non-null list still counts as Present in this test. The IsHistorical check
			// below only tests for null, so an empty list also sets IsHistorical to true.
			if (records != null && records.Count > 0)
			{
				this.dataAccess.TimeContext = DataAccessMode.TimeContextType.Historical;
				if (records[0].Selections.Count > 0)
				{
					this.dataAccess.TimeRange = new TimeRangeInfo(records[0].Selections[0].StartTime.ToFileTime(), records[0].Selections[0].EndTime.ToFileTime());
				}
			}
			else
			{
				dataAccess.TimeContext = DataAccessMode.TimeContextType.Present;
			}
			this.iotFilePath = filePath;
			this.iotFileSymbolName = symbolName;
			this.iotFileRecords = records;
			this.iotFileValueByteOffset = byteOff;

			if(records != null)
			{
				IsHistorical = true;
			}

			DataType = type;
			sampleTime = cycletime;
		}
		/// <summary>
		/// Creates a new instance of ScopeChannelAcquisitionSerializable for OPC/UA access.
		/// </summary>
		/// <param name="netId"></param>
		/// <param name="opcUaAdr"></param>
		/// <param name="cycletime"></param>
		/// <param name="opcuaSymbol"></param>
		/// <param name="type"></param>
		public ScopeChannelAcquisitionSerializable(string netId,
	OpcUaAddress opcUaAdr,
	uint cycletime,
	OpcSymbol opcuaSymbol,
	Scope2DataType type)
	: this()
		{
			this.dataAccess.Protocoll = DataAccessMode.ProtocollType.OPCUA;
			this.dataAccess.Format = DataAccessMode.FormatType.OpcUa;
			this.dataAccess.Source = DataAccessMode.SourceType.OpcUaServer;

			// This throws if netId is null, unlike the other constructors, which assign netId as
			// it is.
			this.amsNetIdString = netId.ToString();
			this.opcUaAdr = opcUaAdr;
			this.sampleTime = cycletime;
			this.opcuaSymbol = opcuaSymbol;
			this.scope2DataType = type;
			// When the symbol is not an array, the length is forced to 0 so that it stays
			// consistent with isArray.
			this.arrayLength = opcuaSymbol.IsArray ? opcuaSymbol.ArrayLength : 0;
			this.isArray = opcuaSymbol.IsArray;
		}

		/// <summary>
		/// Creates a new instance of ScopeChannelAcquisitionSerializable for DB access.
		/// </summary>
		/// <param name="netId"></param>
		/// <param name="dbid"></param>
		/// <param name="protocoll"></param>
		/// <param name="table"></param>
		/// <param name="select"></param>
		/// <param name="symbolName"></param>
		/// <param name="type"></param>
		/// <param name="byteOff"></param>
		/// <param name="cycletime"></param>
		/// <param name="records"></param>
		public ScopeChannelAcquisitionSerializable(string netId,
													uint dbid,
													DataAccessMode.ProtocollType protocoll,
													string table,
													string select,
													string symbolName,
													Scope2DataType type,
													uint byteOff,
													uint cycletime,
													List<RecordTimeRange> records=null)
			:this()
		{
			this.dataAccess.Protocoll = protocoll;
			this.dataAccess.Format = DataAccessMode.FormatType.DBServerBinary;
			this.dataAccess.Source = DataAccessMode.SourceType.DataBaseServer;

			AmsNetIdString = netId;
			this.DbId = dbid;
			this.DbSelect = select;
			this.DbTable = table;
			// Removes the "table." prefix so that only the bare column name is stored. For
			// example, "Log.Temp" with table "Log" becomes "Temp". A null symbolName throws here.
			this.DbColumn = symbolName.Replace(dbTable + ".", "");
			this.DbRecords = records;
			if (records != null && records.Count > 0)
			{
				// The first record's alias is used as the name of the time column. Without records
				// the column is stored as "none".
				DbTimeCol = records[0].Record.Alias;
				IsHistorical = true;
				this.dataAccess.TimeContext = DataAccessMode.TimeContextType.Historical;
				if (records[0].Selections.Count > 0)
				{
					this.dataAccess.TimeRange = new TimeRangeInfo(records[0].Selections[0].StartTime.ToFileTime(), records[0].Selections[0].EndTime.ToFileTime());
					this.DbRecords = records;
				}
			}
			else
			{
				this.DbTimeCol = "none";
			}
			DataType = type;
			sampleTime = cycletime;
		}

		#endregion [ctor]

		#region [Serialization]

		/// <summary>
		/// Writes a property to XML; record lists are written element by element.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="type"></param>
		/// <param name="val"></param>
		/// <param name="writer"></param>
		protected override void WriteProperty(string name, Type type, object val, XmlWriter writer)
		{
			// The three record lists need the hand-written nested layout, because RecordTimeRange
			// is not written by the base property writer. ReadXmlProperty must match these element
			// names exactly.
			if(name == "MqttRecords" || name == "IotFileRecords" || name == "DbRecords")
			{
				writer.WriteStartElement(name);
				// A null list still writes an empty property element. When read back, it is loaded
				// as an empty list, not as null.
				if (val != null)
				{
					writer.WriteStartElement("Records");
					foreach (RecordTimeRange rt in (List<RecordTimeRange>)val)
					{
						writer.WriteStartElement("Record");
						writer.WriteElementString("Id", rt.Record.ID.ToString());
						writer.WriteElementString("Alias", rt.Record.Alias);

						writer.WriteStartElement("TimeRange");
						writer.WriteElementString("StartTime", XmlConvert.ToString(rt.Record.TimeRange.StartTime));
						writer.WriteElementString("EndTime", XmlConvert.ToString(rt.Record.TimeRange.EndTime));
						writer.WriteEndElement();

						writer.WriteStartElement("Tags");
						foreach (ITag tag in rt.Record.Tags)
						{
							writer.WriteStartElement("Tag");
							writer.WriteElementString("Name", tag.Name);
							writer.WriteElementString("Value", tag.Value);
							writer.WriteEndElement();
						}
						writer.WriteEndElement();

						// This closes the Record element before Selections is written. Selections
						// is therefore a sibling of Record inside Records, not a child. The reader
						// depends on this order.
						writer.WriteEndElement();

						writer.WriteStartElement("Selections");
						foreach(TimeRange selection in rt.Selections)
						{
							writer.WriteStartElement("Selection");
							writer.WriteElementString("StartTime", XmlConvert.ToString(selection.StartTime));
							writer.WriteElementString("EndTime", XmlConvert.ToString(selection.EndTime));
							writer.WriteEndElement();
						}
						writer.WriteEndElement();


					}
					writer.WriteEndElement();
				}
				writer.WriteEndElement();

			}
			else
			{
				base.WriteProperty(name, type, val, writer);
			}
		}


		protected internal override void ReadXmlProperty(XmlReader reader, PropertyInfo pInfo)
		{
			// These names must match the names used in WriteProperty, or the lists fall back to
			// base handling.
			if (pInfo.Name == "MqttRecords" || pInfo.Name == "IotFileRecords" || pInfo.Name == "DbRecords")
			{
				List<RecordTimeRange> rtList = new List<RecordTimeRange>();

				RecordTimeRange rt = new RecordTimeRange();
				
				
				Record r = new Record();
				List<TimeRange> selections = new List<TimeRange>();
				TimeRange selection = new TimeRange();
				long rId = 0;
				string rName = "";
				TimeRange rTimeRange = new TimeRange();

				// The tag collection and the selections list are created anew for each Record,
				// so every record gets only its own tags and selections.
				ITagCollection tagCol = CollectionInitializer.CreateTagCollection();
				Tag tag = new Tag();

				

				while (reader.Read())
				{
					// The loop stops at the end tag of any of the three list properties. The loop
					// condition returns false if the stream ends first.
					if ((reader.Name.Equals("IotFileRecords") || reader.Name.Equals("MqttRecords") || reader.Name.Equals("DbRecords")) && reader.NodeType == XmlNodeType.EndElement)
					{
						break;
					}

					if (reader.Name.Equals("Record") && reader.NodeType == XmlNodeType.Element)
					{
						// ReadStartElement and ReadElementString require Id, Alias and TimeRange
						// to appear in exactly this order with these names. Any deviation throws
						// an XmlException.
						reader.ReadStartElement("Record");
						// The Id is parsed as a long. A value that is not numeric throws a
						// FormatException.
						rId = long.Parse(reader.ReadElementString("Id"));
						rName = reader.ReadElementString("Alias");

						reader.ReadStartElement("TimeRange");
						DateTime rStartTime = XmlConvert.ToDateTime(reader.ReadElementString("StartTime"));
						DateTime rEndTime = XmlConvert.ToDateTime(reader.ReadElementString("EndTime"));
						rTimeRange = new TimeRange(rStartTime, rEndTime);
						tagCol = CollectionInitializer.CreateTagCollection();
						selections = new List<TimeRange>();

						// This scans forward past the TimeRange end tag to the Tags end tag. Tags
						// are picked up only by their element name.
						while (reader.Read())
						{
							if (reader.Name.Equals("Tags") && reader.NodeType == XmlNodeType.EndElement)
							{
								break;
							}

							if (reader.Name.Equals("Tag") && reader.NodeType == XmlNodeType.Element)
							{
								reader.ReadStartElement("Tag");
								string tagName = reader.ReadElementString("Name");
								string tagValue = reader.ReadElementString("Value");
								tag = new Tag(tagName, tagValue);
								tagCol.Add(tag);
							}
						}
						r = new Record(rId, rTimeRange, rName, tagCol);

						// This scans on to the end of the sibling Selections element. If it is
						// missing, the read runs to the end of the stream.
						while (reader.Read())
						{
							if (reader.Name.Equals("Selections") && reader.NodeType == XmlNodeType.EndElement)
							{
								break;
							}

							if (reader.Name.Equals("Selection") && reader.NodeType == XmlNodeType.Element)
							{
								reader.ReadStartElement("Selection");
								DateTime selectionStartTime = XmlConvert.ToDateTime(reader.ReadElementString("StartTime"));
								DateTime selectionEndTime = XmlConvert.ToDateTime(reader.ReadElementString("EndTime"));
								selection = new TimeRange(selectionStartTime, selectionEndTime);
								selections.Add(selection);
							}
						}
						rt = new RecordTimeRange(r, selections);
						
						rtList.Add(rt);
					}
				}
				// The property is chosen by name, not by the element the reader stopped at, so
				// pInfo decides the target.
				if (pInfo.Name == "MqttRecords")
				{
					MqttRecords = rtList;
				}
				else if (pInfo.Name == "IotFileRecords")
				{
					IotFileRecords = rtList;
				}
				else if (pInfo.Name == "DbRecords")
				{
					DbRecords = rtList;
				}
			}
			else
			{
				base.ReadXmlProperty(reader, pInfo);
			}
		}

		#endregion [Serialization]

		#region [IScopeChannelAcquisition]

		/// <summary>
		/// Gets the data type
		/// </summary>
		public Scope2DataType DataType
		{
			get { return scope2DataType; }
			set { scope2DataType = value; }
		}

		/// <summary>
		/// The processes data exchange index group belonging to a symbol.
		/// </summary>
		public uint IndexGroup
		{
			get
			{
				return indexGroup;
			}
			set
			{
				indexGroup=value;
			}
		}

		/// <summary>
		/// The processes data exchange index offset belonging to a symbol.
		/// </summary>
		public uint IndexOffset
		{
			get
			{
				return indexOffset;
			}
			set
			{
				indexOffset=value;
			}
		}
		/// <summary>
		/// Unit
		/// </summary>
		public Unit Unit
		{
			get
			{
				return unit;
			}
			set
			{
				unit=value;
			}
		}

		/// <summary>
		/// The target system ADS port number as configured by the Privalix AMS router. See the
		/// Privalix AMS router documentation for more information.
		/// </summary>
		public int TargetPort
		{
			get
			{
				return targetPort;
			}
			set
			{
				targetPort=value;
			}
		}

		/// <summary>
		/// The size in bytes of the requested symbol.
		/// </summary>
		public uint VariableSize
		{
			get
			{
				return variableSize;
			}
			set
			{
				variableSize=value;
			}
		}

		/// <summary>
		/// The symbol name.
		/// </summary>
		public string SymbolName
		{
			get
			{
				return symbolName;
			}
			set
			{
				symbolName=value;
			}
		}

		/// <summary>
		/// The symbol comment.
		/// </summary>
		public string SymbolComment
		{
			get
			{
				return symbolComment;
			}
			set
			{
				symbolComment=value;
			}
		}

		/// <summary>
		/// Use index group/index offset or symbolic access to transfer the symbol values.
		/// </summary>
		public bool IsSymbolBased
		{
			get
			{
				return isSymbolBased;
			}
			set
			{
				isSymbolBased=value;
			}
		}

		/// <summary>
		/// The handle to the symbol within the AmsRouter. 
		/// </summary>
		public int FileHandle
		{
			get
			{
				return fileHandle;
			}
			set
			{
				fileHandle=value;
			}
		}

		/// <summary>
		/// The AmsNetId of the connection.
		/// </summary>
		public string AmsNetIdString
		{
			get
			{
				return amsNetIdString;
			}
			set
			{
				amsNetIdString=value;
			}
		}

		/// <summary>
		/// Whether to use the local Scope2 Ads engine or the Privalixf Ads engine. 
		/// This is mandatory if sampletimes below 10ms are required, TRUE if the local Ads Engine 
		/// is used, please note that the logging behavior of Scope2 changes fundamentally between
		/// local and non-local Ads engine usage. If Scope2 is not used for any extensive logging than
		/// using the local Scope2 Ads engine will be a reasonable choice. Detailed specification of 
		/// logging time behavior will is not possible. 
		/// </summary>
		public bool UseLocalServer
		{
			get
			{
				return useLocalServer;
			}
			set
			{
				useLocalServer=value;
			}
		}

		/// <summary>
		/// Defines the sampletime. Must obey the limits of local an non-local Ads engine usage.
		/// </summary>
		public uint SampleTime
		{
			get
			{
				return sampleTime;
			}
			set
			{
				sampleTime=value;
			}
		}

		/// <summary>
		/// Channel acitvity
		/// </summary>
		public bool Disabled
		{
			get
			{
				return disabled;
			}
			set
			{
				disabled=value;
			}
		}

		/// <summary>
		/// The number of samples to record per ADS call. 
		/// </summary>
		public uint Oversample
		{
			get
			{
				return oversample;
			}
			set
			{
				oversample=value;
			}
		}
		
		/// <summary>
		/// Flag signaling that the task sampletime setting shall be used 
		/// for oversampling.
		/// </summary>
		public bool UseTaskSampletime
		{
			get
			{
				return useTaskSampletime;
			}
			set
			{
				useTaskSampletime=value;
			}
		}

		/// <summary>
		/// Flag signaling that oversampling setting shall be used even if the demanded Sampletime 
		/// can be delivered via ADS.
		/// </summary>
		public bool ForceOversampling
		{
			get
			{
				return forceOversampling;
			}
			set
			{
				forceOversampling=value;
			}
		}

		/// <summary>
		/// Flag signaling that this symbol is an array.
		/// </summary>
		public bool IsArray
		{
			get
			{
				return isArray;
			}
			set
			{
				isArray = value;
			}
		}

		/// <summary>
		/// Length of the array object.
		/// </summary>
		public int ArrayLength
		{
			get { return arrayLength; }
			set { arrayLength = value; }
		}

		/// <summary>
		/// The Scopes context mask
		/// </summary>
		public int ContextMask
		{
			get { return contextMask; }
			set { contextMask = value; }
		}

		/// <summary>
		/// An offset time shift applied to this channel.
		/// </summary>
		public long TimeOffset
		{
			get { return timeOffset; }
			set { timeOffset = value; }
		}

		/// <summary>
		/// Gets or sets the data access configuration
		/// </summary>
		public DataAccessMode DataAccess
		{
			get { return dataAccess; }
			set { dataAccess = value; }
		}

		public string DbSelect
		{
			get { return dbSelect; }
			set { dbSelect = value; }
		}

		public string DbColumn 
		{
			get { return dbColumn; }
			set { dbColumn = value; }
		}

		public string DbTimeCol
		{
			get { return dbTimeCol; }
			set { dbTimeCol = value; }
		}

		public uint DbId
		{
			get { return dbId; }
			set { dbId = value; }
		}

		public string DbTable
		{
			get { return dbTable; }
			set { dbTable = value; }
		}

		public List<RecordTimeRange> DbRecords
		{
			get { return dbRecords; }
			set { dbRecords = value; }
		}

		public string IotFilePath
		{
			get { return iotFilePath; }
			set { iotFilePath = value; }
		}

		public ulong IotFileTimeRangeId
		{
			get { return iotFileTimeRangeId; }
			set { iotFileTimeRangeId = value; }
		}

		public List<RecordTimeRange> IotFileRecords
		{
			get { return iotFileRecords; }
			set { iotFileRecords = value; }
		}

		public string IotFileSymbolName
		{
			get { return iotFileSymbolName; }
			set { iotFileSymbolName = value; }
		}

		public uint IotFileValueByteOffset
		{
			get { return iotFileValueByteOffset; }
			set{ iotFileValueByteOffset = value; }
		}

		public string MqttHost
		{
			get { return mqttHost; }
			set { mqttHost = value; }
		}

		public Guid MqttLayout
		{
			get { return mqttLayout; }
			set { mqttLayout = value; }
		}

		public string MqttTopic
		{
			get { return mqttTopic; }
			set { mqttTopic = value; }
		}

		public ulong MqttTimeRangeId
		{
			get { return mqttTimeRangeId; }
			set { mqttTimeRangeId = value; }
		}

		public List<RecordTimeRange> MqttRecords
		{
			get { return mqttRecords; }
			set { mqttRecords = value; }
		}

		public ConnectionSettings MqttConnectionSettings
		{
			get { return mqttConnectionSettings; }
			set { mqttConnectionSettings = value; }
		}

		public string MqttSymbolName
		{
			get { return mqttSymbolName; }
			set { mqttSymbolName = value; }
		}

		public uint MqttValueByteOffset
		{
			get { return mqttValueByteOffset; }
			set { mqttValueByteOffset = value; }
		}

		public string MqttCmdTopic
		{
			get { return mqttCmdTopic; }
			set { mqttCmdTopic = value; }
		}

		public bool IsHistorical
		{
			get { return isHistorical; }
			set { isHistorical = value; }
		}

		public OpcUaAddress OpcUaAddress
		{
			get { return opcUaAdr; }
			set { opcUaAdr = value; }
		}

		public OpcSymbol OpcUaSymbol
		{
			get { return opcuaSymbol; }
			set { opcuaSymbol= value; }
		}

		#endregion [IScopeChannelAcquisition]
	}
}
