using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;

using TwinCAT.Ads;
using TwinCAT.IoT;
using TwinCAT.TypeSystem;
using TwinCAT.Ads.TypeSystem;

namespace TwinCAT.Scope2.Communications
{	
    /// <summary>
    /// Information about length of triggered time period (TriggerActionTime)
    /// </summary>
    public class TriggerActionTime
	{
        /// <summary>TriggerActionTime class buffer size</summary>
        public static int BufferSize = 8 + 4;
       
        /// <summary>
		/// TriggerActionTime constructor for actionTime and Action
		/// </summary>
		/// <param name="actionTime"></param>
		/// <param name="action"></param>
		public TriggerActionTime(long actionTime, TriggerEventAction action)
		{
			this.actionTime = actionTime;
			this.action	= action;
		}

        /// <summary>
		/// TriggerActionTime constructor for AdsStream
		/// </summary>
		/// <param name="stream"></param>
		public TriggerActionTime(AdsStream stream)
		{
			AdsBinaryReader	binReader = new AdsBinaryReader(stream);

			// The wire layout is an int64 time followed by an int32 action, 12 bytes, which
			// matches BufferSize.
			actionTime = binReader.ReadInt64();
			action	   = (TriggerEventAction)binReader.ReadInt32();
		}

        /// <summary>
		/// TriggerActionTime constructor for buffer
		/// </summary>
		/// <param name="buffer"></param>
        public TriggerActionTime(byte[] buffer) : this( new AdsStream(buffer) ) {}

		/// <summary>
		/// ToAdsBuffers
		/// </summary>
		/// <returns></returns>
		public byte[] ToAdsBuffer()
		{
			AdsStream			stream = ToAdsStream();
			try
			{
				// GetBuffer returns the underlying array, so its length is the capacity given at
				// construction, BufferSize. That is fine here because the writes fill it exactly.
				return stream.GetBuffer();
			}
			finally
			{
				stream.Close();
			}
		}
		/// <summary>
		/// toAdsStream
		/// </summary>
		/// <returns></returns>
		public AdsStream ToAdsStream()
		{
			AdsStream			stream    = new AdsStream(BufferSize);
			BinaryWriter		binWriter = new AdsBinaryWriter(stream);

			binWriter.Write(actionTime);
			binWriter.Write((Int32)action);
			return stream;
		}

		public long actionTime;

		public TriggerEventAction action;
	}

    /// <summary>
    /// TriggerEventAction converter providing friendly names
    /// </summary>
    public class TriggerEventActionConverter : EnumConverter
    {
        /// <summary>
        /// Default constructor
        /// </summary>
		public TriggerEventActionConverter() : base(typeof(TriggerEventAction))
        {
			// This list orders STOP_DISPLAY and RESTART_DISPLAY after the subsave values. The name
			// lookups below follow Enum.GetValues order instead.
			svc = new StandardValuesCollection
				(new TriggerEventAction[] 
				{
					TriggerEventAction.NONE,
					TriggerEventAction.START_RECORD,
					TriggerEventAction.STOP_RECORD,
					TriggerEventAction.START_SUBSAVE,
                    TriggerEventAction.STOP_SUBSAVE,
					TriggerEventAction.STOP_DISPLAY,
					TriggerEventAction.RESTART_DISPLAY
				});
        }

        /// <summary>
        /// GetStandardValuesSupported
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// GetStandardValuesExclusive
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// GetStandardValues
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return svc;
        }

        /// <summary>
        /// Converts EventAction to user type
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
		override public object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
        {
            if (value is TriggerEventAction)
            {
                int index = 0;
                // The friendly name is chosen by the value's position in Enum.GetValues, which is
                // sorted by underlying value. FriendlyNames must stay in that same order and
                // length. Unknown values and non-enum input fall back to the first name.
                foreach (TriggerEventAction dp in Enum.GetValues(typeof(TriggerEventAction)))
                {
                    if ((TriggerEventAction)value == dp)
                    {
                        return FriendlyNames[index];
                    }
                    index++;
                }
            }

            return FriendlyNames[0];
        }

        /// <summary>
        /// Converts EventAction from user type 
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        override public object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                if (!string.IsNullOrEmpty((string)value))
                {
                    string dp = (string)value;

                    int index = 0;
                    // A string that matches no friendly name, or an empty string, gives NONE.
                    foreach (TriggerEventAction val in Enum.GetValues(typeof(TriggerEventAction)))
                    {
                        if (dp == FriendlyNames[index])
                        {
                            return val;
                        }
                        index++;
                    }
                }
            }
            return TriggerEventAction.NONE;
        }

        /// <summary>
        /// Check type conversion
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sourceType"></param>
        /// <returns></returns>
        override public bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
        {
            return sourceType == typeof(string);
        }

        /// <summary>
        /// Check type conversion
        /// </summary>
        /// <param name="context"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        override public bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType)
        {
            // string is the only type this converter accepts from, but it also reports converting
            // to the enum itself, which ConvertTo answers with a name string.
            return destinationType == typeof(TriggerEventAction) || destinationType == typeof(string);
        }

        private StandardValuesCollection svc;

		string[] FriendlyNames = {
			"Set Mark",
			"Start Record",
			"Stop Record",
			"Stop Display",
			"Restart Display",
			"Start Subsave",
			"Stop Subsave"
		};
    }

 	/// <summary>
 	/// Contains ScopeStop AutoSave settings
 	/// </summary>  
 	public class ScopeStopAutoSave
 	{
 		private bool useAutoSave;
 		private string autoSavePath;
 		private bool unsavedChanges;
 		private string fileNameMask = "{SCOPE}_AutoSave_{HH_mm_ss}";
		private AutoDelete	autoDelete = new AutoDelete();

 
 		/// <summary>
 		/// UseAutoSave
 		/// </summary>
 		public bool UseAutoSave
 		{
 			get
 			{ 
 				return useAutoSave;
 			}
 			set
 			{
 				if (useAutoSave != value)
 				{
 					useAutoSave = value;
 					OnUseAutoSaveChanged();
 				}
 			}
 		}
  
 		/// <summary>
 		/// Event indicating a change has occured
 		/// </summary>
		[Description("Occurs if use auto save property changed"), Category("Action")]
 		public event EventHandler UseAutoSaveChanged;
 
 		/// <summary>
 		/// Protected method that fires the UseAutoSaveChanged event
 		/// </summary>
 		protected internal virtual void OnUseAutoSaveChanged()
 		{
 			// Every property change marks the settings as unsaved before the listeners are
 			// notified, so handlers already see the flag set.
 			UnsavedChanges = true;

			// The delegate is copied first, so a handler that unsubscribes at the same moment
			// cannot cause a null call.
			EventHandler dlg = UseAutoSaveChanged;
			if (dlg != null) dlg(this, new EventArgs());
 		}
 
 		/// <summary>
 		/// AutoSavePath
 		/// </summary>
 		public string AutoSavePath
 		{
 			get
 			{ 
 				return autoSavePath;
 			}
 			set
 			{
 				if (autoSavePath != value)
 				{
 					autoSavePath = value;
 					OnAutoSavePathChanged();
 				}
 			}
 		}
  
 		/// <summary>
 		/// Event indicating a change has occured
 		/// </summary>
		[Description("Occurs if auto save path property changed"), Category("Action")]
 		public event EventHandler AutoSavePathChanged;
 
 		/// <summary>
 		/// Protected method that fires the AutoSavePathChanged event
 		/// </summary>
 		protected internal virtual void OnAutoSavePathChanged()
 		{
 			UnsavedChanges = true;

			EventHandler dlg = AutoSavePathChanged;
			if (dlg != null) dlg(this, new EventArgs());
 		}
 
		/// <summary>
		/// FileNameMask
		/// </summary>
        public string FileNameMask
 		{
 			get
 			{ 
 				return fileNameMask;
 			}
 			set
 			{
 				if (fileNameMask != value)
 				{
 					fileNameMask = value;
					OnFileNameMaskChanged();
 				}
 			}
 		}
  
 		/// <summary>
		/// Event indicating a change has occurred
 		/// </summary>
		[Description("Occurs if file name mask property changed"), Category("Action")]
        public event EventHandler FileNameMaskChanged;

 		/// <summary>
		/// Protected method that fires the FileNameMaskChanged event
 		/// </summary>
        protected internal virtual void OnFileNameMaskChanged()
 		{
 			UnsavedChanges = true;

			EventHandler dlg = FileNameMaskChanged;
			if (dlg != null) dlg(this, new EventArgs());
 		}

		/// <summary>
		/// AutoDelete settings
		/// </summary>
		public AutoDelete AutoDelete
		{
			get
			{ 
				return autoDelete;
			}
			set
			{
				// Replacing AutoDelete neither marks the settings unsaved nor raises
				// AutoDeleteChanged. Callers have to call OnAutoDeleteChanged themselves.
				if (autoDelete != value)
				{
					autoDelete = value;
				}
			}
		}
  
		/// <summary>
		/// Event indicating a change has occurred
		/// </summary>
		[Description("Occurs if auto delete property changed"), Category("Action")]
 		public event EventHandler AutoDeleteChanged;
 
		/// <summary>
		/// Method for event AutoDeleteChanged
		/// </summary>
		public void OnAutoDeleteChanged()
		{
			UnsavedChanges = true;
			EventHandler dlg = AutoDeleteChanged;
			if (dlg != null) dlg(this, new EventArgs());
		}

		/// <summary>
		/// Indicates if any changes were applied
		/// </summary>
 		public bool UnsavedChanges
 		{
 			get	{ return unsavedChanges; }
			set 
			{
				// The event fires only on a real change, so setting true again while it is already
				// set stays silent.
				if (unsavedChanges != value)
				{
					unsavedChanges = value;
					OnUnsavedChangesChanged();
				}
			}
 		}
  
 		/// <summary>
		/// Event indicating state has been changed
 		/// </summary>
		[Description("Occurs if unsaved changes property changed"), Category("Action")]
 		public event EventHandler UnsavedChangesChanged;
 
 		/// <summary>
 		/// Protected method that fires the UnsavedChangesChanged event
 		/// </summary>
 		protected internal virtual void OnUnsavedChangesChanged()
 		{
			EventHandler dlg = UnsavedChangesChanged;
			if (dlg != null) dlg(this, new EventArgs());
		}
 	}

	/// <summary>
	/// Position event arguments (old position, new position)
	/// </summary>
	public class PositionEventArgs : EventArgs
	{
		private long oldPosition;
		private long newPosition;

		/// <summary>
		/// PositionEventArgs constructor
		/// </summary>
		/// <param name="oldPosition"></param>
		/// <param name="newPosition"></param>
		public PositionEventArgs(long oldPosition, long newPosition)
		{
			OldPosition = oldPosition;
			NewPosition = newPosition;
		}

		/// <summary>
		/// Old position
		/// </summary>
		public long OldPosition
		{
			get
			{
				return oldPosition;
			}
			set
			{
				oldPosition = value;
			}
		}

		/// <summary>
		/// New position
		/// </summary>
		public long NewPosition
		{
			get
			{
				return newPosition;
			}
			set
			{
				newPosition = value;
			}
		}
	}

	/// <summary>
	/// Message event arguments (information text, info type)
	/// </summary>
	public class MessageEventArgs : EventArgs
	{
		private string _infoText;
		private MessageType _infoType;

		/// <summary>
		/// MessageEventArgs constructor
		/// </summary>
		/// <param name="infoText"></param>
		/// <param name="type"></param>
		public MessageEventArgs(string infoText,
			MessageType type)
		{
			_infoText = infoText;
			_infoType = type;
		}

		/// <summary>
		/// Info text
		/// </summary>
		public string InfoText
		{
			get
			{
				return _infoText;
			}
			internal set
			{
				_infoText = value;
			}
		}
		/// <summary>
		/// Info type 
		/// </summary>
		public MessageType InfoType
		{
			get
			{
				return _infoType;
			}
			set
			{
				_infoType = value;
			}
		}
				
		///<summary>
		/// Defines the set of message types.
		///</summary>
		public enum MessageType
		{
			/// <summary>No warning or error</summary>
			None,
			/// <summary>Information text</summary>
			Message,
			/// <summary>Warning</summary>
			Warning,
			/// <summary>Error</summary>
			Error,
		}
	}

	/// <summary>
	/// Tx/Rx protocol settings
	/// </summary>
	public class DataAccessMode : System.Xml.Serialization.IXmlSerializable, ICloneable
	{
		/// <summary>
		/// Different source types
		/// </summary>
		public enum SourceType : ushort
		{
			TwinCAT = 0x0000,
			DataBaseServer = 0x1000,
			File = 0x2000,
			Stream = 0x3000,
			OpcUaServer = 0x4000,
			Analytics = 0x8000
		};
		/// <summary>
		/// Different transmission protocol types
		/// </summary>
		public enum ProtocollType : ushort
		{
			ADS				= 0x0000,
			ADS_Push		= 0x0001,
			MQTT			= 0x0020,
			OPCUA			= 0x0040,
			DB				= 0x1000,
			[Obsolete]
			MSSQL			= 0x1010,
			[Obsolete]
			MYSQL			= 0x1020,
			[Obsolete]
			MSCOMPACT		= 0x1030,
			[Obsolete]
			ODBC			= 0x1040,
			[Obsolete]
			ASCII			= 0x1050,
			[Obsolete]
			EXCEL			= 0x1060,
			[Obsolete]
			MSACCESS		= 0x1070,
			[Obsolete]
			ORACLE			= 0x1080,
			[Obsolete]
			SQLITE			= 0x1090,
			[Obsolete]
			XMLDB			= 0x1100,
			[Obsolete]
			INFLUXDB		= 0x1200,
            NONE            = 0xFFFF,
			SVDX = 0x2000,
			IoT_File = 0x2010,
		};
		/// <summary>
		/// Different data format types
		/// </summary>
		public enum FormatType : ushort
		{
			TcBinary        = 0x0000,
			DBServerBinary  = 0x0010,
			OpcUa           = 0x0020,
			Svd				= 0x0030
		};
		/// <summary>
		/// Different data context types
		/// </summary>
		public enum TimeContextType : ushort
		{
			Present				= 0x0000,
			Historical			= 0x1000,
			Simulation			= 0x2000
		};

		/// <summary>
		/// DataAccessMode() constructor
		/// </summary>
		public DataAccessMode()
		{
			TimeRange = new TimeRangeInfo();
		}

		/// <summary>
		/// DataAccessMode(System.IO.BinaryReader reader) constructor
		/// </summary>
		/// <param name="reader"></param>
		public DataAccessMode(System.IO.BinaryReader reader)
			: this()
		{
			Read(reader);
		}

		/// <summary>
		/// Source
		/// </summary>
		public SourceType	Source		{ get; set; }
		/// <summary>
		/// Protocoll
		/// </summary>
		public ProtocollType Protocoll	{ get; set; }
		/// <summary>
		/// Format
		/// </summary>
		public FormatType	Format		{ get; set; }
		/// <summary>
		/// TimeContext
		/// </summary>
		public TimeContextType TimeContext		{ get; set; }
		/// <summary>
		/// TimeRange
		/// </summary>
		public TimeRangeInfo TimeRange	{ get; set; }

        /// <summary>
        /// ToString()
        /// </summary>
        /// <returns></returns>
		public override string ToString()
		{
			string text = String.Format("DataAccessMode from {0} as {1} using {2} in {3} access",
				Source, Protocoll, Format, TimeContext);
			// Only historical access shows the range, formatted in the current culture.
			if (TimeContext == TimeContextType.Historical)
			{
				text += String.Format(" from '{0} {1}' to '{2} {3}'.",
					TimeRange.StartTime.ToShortDateString(), TimeRange.StartTime.ToLongTimeString(),
					TimeRange.EndTime.ToShortDateString(), TimeRange.EndTime.ToLongTimeString());
			}
			return text;
		}

        /// <summary>
        /// DataAccessMode comparison
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
		{
			// If parameter is null return false:
			if ( obj == null || GetType() != obj.GetType() )
				return false;
			DataAccessMode p = obj as DataAccessMode;
			// TimeRange is dereferenced here without a null check. GetHashCode and WriteXml, by
			// contrast, allow a null TimeRange.
			if (!(Source == p.Source
				&& Protocoll == p.Protocoll
				&& Format == p.Format
				&& TimeContext == p.TimeContext
				&& TimeRange.Equals(p.TimeRange)))
				return false;

			// Return true if the fields match
			return true;
		}

        /// <summary>
        /// Hash code matching Equals
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
		{
			// Source and Format go in the high 16 bits, while Protocoll and TimeContext go in the
			// low 16 bits. Example: Source File 0x2000 with Protocoll ADS 0 gives 0x20000000.
			int hash = (((int)Source << 16) | (int)Protocoll) ^ (((int)Format << 16) | (int)TimeContext);
			if (TimeRange != null)
				hash ^= TimeRange.GetHashCode();
			return hash;
		}

        /// <summary>
        /// DataAccessMode structure size
        /// </summary>
        public static int Size { get => 2 + 2 + 2 + 2 + TimeRangeInfo.Size; }

        /// <summary>
        /// Reads DataAccessMode from binreader
        /// </summary>
        /// <param name="reader"></param>
		public void Read( System.IO.BinaryReader reader )
		{
			Source			= ( SourceType)reader.ReadUInt16();
			Protocoll		= ( ProtocollType)reader.ReadUInt16();
			Format			= ( FormatType)reader.ReadUInt16();
			TimeContext		= ( TimeContextType)reader.ReadUInt16();
			TimeRange		= new TimeRangeInfo( reader );
		}

        /// <summary>
        /// Writes DataAccessMode with binwriter
        /// </summary>
        /// <param name="writer"></param>
		public void Write( System.IO.BinaryWriter writer )
		{
			writer.Write( (UInt16)Source);
			writer.Write( (UInt16)Protocoll );
			writer.Write( (UInt16)Format );
			writer.Write( (UInt16)TimeContext );
			TimeRange.Write( writer );
		}

		/// <summary>
		/// Parse protocol type from string
		/// </summary>
		/// <param name="protocoll"></param>
		/// <returns></returns>
		public static ProtocollType ParseProtocollType(string protocoll)
		{
			ProtocollType result;
			// If the name is not a ProtocollType member, ParseDBProtocollType always returns DB
			// here, so the result falls back to ADS.
			if (!Enum.TryParse<ProtocollType>(protocoll, out result))
			{
				result = ParseDBProtocollType(protocoll);
				if (result == ProtocollType.DB)
					return ProtocollType.ADS;
			}
			return result;
		}

        /// <summary>
        /// Parse DB protocol type from string
        /// </summary>
        /// <param name="protocoll"></param>
        /// <returns></returns>
		public static ProtocollType ParseDBProtocollType(string protocoll)
		{
			// This ignores its input and always returns DB.
			return ProtocollType.DB;
		}


        // XML

        internal const string XML_ROOT = "DataAccessMode";
        private const string XML_SOURCE = "Source";
        private const string XML_PROTOCOLL = "Protocoll";
        private const string XML_FORMAT = "Format";
        private const string XML_TIMECONTEXT = "TimeContext";
        private const string XML_TIMERANGE = "TimeRange";

        /// <summary>
        /// Read XML information
        /// </summary>
        /// <param name="reader"></param>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            // Both "DataAccessMode" and "DataAccess" are accepted as the outer element name.
            if (reader.NodeType != System.Xml.XmlNodeType.Element || (reader.Name != DataAccessMode.XML_ROOT && reader.Name != "DataAccess"))
                throw new System.Xml.XmlException();

            reader.ReadStartElement();
            reader.MoveToContent();
            while (true)
            {
                if (reader.EOF)
                    throw new System.Xml.XmlException();

                if( reader.NodeType == System.Xml.XmlNodeType.EndElement
                    && ( reader.Name == DataAccessMode.XML_ROOT 
                        || reader.Name == "DataAccess" ) )
                {
                    // A closing "DataAccess" ends the parse. A closing "DataAccessMode" is treated
                    // as the end of a nested root, and reading goes on until "DataAccess" closes.
                    // So input that was written with only the DataAccessMode root never reaches a
                    // break and ends in an XmlException at EOF.
                    string endElem = reader.Name;
                    reader.ReadEndElement();
                    if (endElem == "DataAccess")
                    {
                        break;
                    }
                    else
                    {
                        reader.MoveToContent();
                        continue;
                    }
                }

                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        // DataAccessMode Source
                        case XML_SOURCE:
                            // Enum.Parse throws on a name it does not know. A bad value aborts the
                            // whole read.
                            Source = (SourceType)Enum.Parse(typeof(SourceType), reader.ReadElementString());
                            reader.MoveToContent();
                            break;
                        // DataAccessMode Protocoll
                        case XML_PROTOCOLL:
                            Protocoll = (ProtocollType)Enum.Parse(typeof(ProtocollType), reader.ReadElementString());
                            reader.MoveToContent();
                            break;
                        // DataAccessMode Format
                        case XML_FORMAT:
                            Format = (FormatType)Enum.Parse(typeof(FormatType), reader.ReadElementString());
                            reader.MoveToContent();
                            break;
                        // DataAccessMode TimeContext
                        case XML_TIMECONTEXT:
                            TimeContext = (TimeContextType)Enum.Parse(typeof(TimeContextType), reader.ReadElementString());
                            reader.MoveToContent();
                            break;
                        // Database time range info
                        case XML_TIMERANGE:
                        // "TimeTangeInfo" is the element name TimeRangeInfo.WriteXml emits, so it
                        // is matched here as it stands.
                        case "TimeTangeInfo":
                            TimeRange = new TimeRangeInfo();
                            TimeRange.ReadXml(reader);
                            reader.MoveToContent();
                            break;
                        // nested root element
                        case XML_ROOT:
                            reader.ReadStartElement();
                            reader.MoveToContent();
                            break;
                        // skip
                        default:
                            // Unknown elements are skipped whole, so extra content does not stop
                            // the parse.
                            reader.Skip();
                            reader.MoveToContent();
                            break;
                    }
                    continue;
                }

                reader.Read();
                reader.MoveToContent();
            }
        }

        /// <summary>
        /// Write XML
        /// </summary>
        /// <param name="writer"></param>
		public void WriteXml( System.Xml.XmlWriter writer )
		{
            writer.WriteStartElement(XML_ROOT);
            writer.WriteElementString(XML_SOURCE, Source.ToString());
            writer.WriteElementString(XML_PROTOCOLL, Protocoll.ToString());
            writer.WriteElementString(XML_FORMAT, Format.ToString());
            writer.WriteElementString(XML_TIMECONTEXT, TimeContext.ToString());
            if (TimeRange != null)
                TimeRange.WriteXml(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Get XSD scema
        /// </summary>
        /// <returns></returns>
		public System.Xml.Schema.XmlSchema GetSchema()
		{
			return null;
		}

        /// <summary>
        /// Clonate DataAccessMode
        /// </summary>
        /// <returns></returns>
		public object Clone()
		{
			// The time range gets its own new instance, so changing the clone does not change this
			// object's range.
			return new DataAccessMode
			{
				Source = this.Source,
				Protocoll = this.Protocoll,
				Format = this.Format,
				TimeContext = this.TimeContext,
				TimeRange = (this.TimeRange != null) ? new TimeRangeInfo(this.TimeRange.StartTimeStamp, this.TimeRange.EndTimeStamp) : null
			};
		}
	}

    /// <summary>
    /// Contains Information for a captured time range
    /// </summary>
    public class TimeRangeInfo:
		System.Xml.Serialization.IXmlSerializable
	{
		// private data
		private long _startTimeStamp = 0;
		private long _endTimeStamp = 0;

        internal const string XML_ROOT = "TimeTangeInfo";
        private const string XML_STARTTIMESTAMP = "StartTimeStamp";
        private const string XML_ENDTIMESTAMP = "EndTimeStamp";
        
        /// <summary>
        /// TimeRangInfo() constructor
        /// </summary>
        public TimeRangeInfo( )
		{
		}

        /// <summary>
        /// TimeRangInfo(System.IO.BinaryReader reader) constructor
        /// </summary>
        /// <param name="reader"></param>
		public TimeRangeInfo( System.IO.BinaryReader reader )
		{
			Read( reader );
		}

        /// <summary>
        /// TimeRangeInfo size
        /// </summary>
        public static int Size { get => 8 + 8; }

        /// <summary>
        /// Read with binReader
        /// </summary>
        /// <param name="reader"></param>
		public void Read( System.IO.BinaryReader reader )
		{
			_startTimeStamp	= reader.ReadInt64();
			_endTimeStamp	= reader.ReadInt64();
		}
        /// <summary>
        /// Write with binWriter
        /// </summary>
        /// <param name="writer"></param>
		public void Write( System.IO.BinaryWriter writer )
		{
			writer.Write( _startTimeStamp );
			writer.Write( _endTimeStamp );
		}

        /// <summary>
        /// TimeRangInfo constructor
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
		public TimeRangeInfo( long startTime, long endTime )
		{
			_startTimeStamp	= startTime;
			_endTimeStamp	= endTime;
		}

        /// <summary>
        /// Start time stamp
        /// </summary>
        public long StartTimeStamp
		{
			get { return _startTimeStamp; }
			private set { _startTimeStamp = value; }
		}

        /// <summary>
        /// End time stamp
        /// </summary>
		public long EndTimeStamp
		{
			get { return _endTimeStamp; }
			private set { _endTimeStamp = value; }
		}
        /// <summary>
        /// Duration in ticks
        /// </summary>
		[System.Xml.Serialization.XmlIgnore]
        public long DurationTicks { get { return _endTimeStamp - _startTimeStamp; } }

        /// <summary>
        /// DurationTicks is end minus start. It is negative when the range is reversed.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public TimeSpan Duration { get { return new TimeSpan(DurationTicks);} }

        /// <summary>
        /// Start time in DateTime
        /// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public DateTime StartTime
		{
			// The timestamps are Windows file times, meaning 100 ns ticks since 1601 UTC, shown as
			// local time. FromFileTime throws on negative values, so a default zero range shows
			// the year 1601.
			get { return DateTime.FromFileTime( _startTimeStamp ); }
			private set { _startTimeStamp = value.ToFileTime(); }
		}
        /// <summary>
        /// End time in DateTime
        /// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public DateTime EndTime
		{
			get { return DateTime.FromFileTime( _endTimeStamp ); }
			private set { _endTimeStamp = value.ToFileTime(); }
		}

        public void ReadXml(System.Xml.XmlReader reader)
        {
            // Both "TimeTangeInfo" and "TimeRange" are accepted as the element name.
            if (reader.NodeType != System.Xml.XmlNodeType.Element || (reader.Name != TimeRangeInfo.XML_ROOT && reader.Name != "TimeRange"))
                throw new System.Xml.XmlException();

            reader.ReadStartElement();
            reader.MoveToContent();
            while (true)
            {
                if (reader.EOF)
                    throw new System.Xml.XmlException();

                if (reader.NodeType == System.Xml.XmlNodeType.EndElement
                    && (reader.Name == TimeRangeInfo.XML_ROOT || reader.Name == "TimeRange"))
                {
                    reader.ReadEndElement();
                    break;
                }

                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case XML_STARTTIMESTAMP:
                            // XmlConvert parses culture-independently and throws on non-integer
                            // text.
                            _startTimeStamp = System.Xml.XmlConvert.ToInt64(reader.ReadElementString());
                            reader.MoveToContent();
                            break;
                        case XML_ENDTIMESTAMP:
                            _endTimeStamp = System.Xml.XmlConvert.ToInt64(reader.ReadElementString());
                            reader.MoveToContent();
                            break;
                        default:
                            reader.Skip();
                            reader.MoveToContent();
                            break;
                    }

                    continue;
                }

                reader.Read();
                reader.MoveToContent();
            }
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement(XML_ROOT);
            writer.WriteElementString(XML_STARTTIMESTAMP, System.Xml.XmlConvert.ToString(_startTimeStamp));
            writer.WriteElementString(XML_ENDTIMESTAMP, System.Xml.XmlConvert.ToString(_endTimeStamp));
            writer.WriteEndElement();
        }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public override bool Equals( Object obj )
		{
			// If parameter is null return false:
			if ( obj == null || GetType() != obj.GetType() )
				return false;
			TimeRangeInfo p = (TimeRangeInfo) obj;
			// Return true if the fields match
			if( StartTimeStamp == p.StartTimeStamp
				&& EndTimeStamp == p.EndTimeStamp )
				return true;
			else
				return false;
		}

        public override int GetHashCode()
		{
			// XOR makes swapped start and end values hash the same. That is allowed, because
			// Equals still tells them apart.
			return _startTimeStamp.GetHashCode() ^ _endTimeStamp.GetHashCode();
		}
	}

    public class TargetConnectionId
    {
        private AmsNetId target = AmsNetId.Empty;
        [System.Xml.Serialization.XmlIgnore]
        public AmsNetId Target
        {
            get { return target; }
            set { target = value; }
        }

        public string TargetNetId
        { 
            get { return target.ToString(); }
            // The AmsNetId constructor parses the text. Invalid text throws, and the previous
            // target stays in place.
            set { target = new AmsNetId(value);  }
        }
        /// <summary>
        /// -1 marks that no connection is assigned.
        /// </summary>
        int connectionId = -1;
        public int ConnectionId
        {
            get { return connectionId; }
            set { connectionId = value; }
        }

        public TargetConnectionId Clone()
        {
            // The clone copies through the text form of the net id, so it parses a fresh AmsNetId.
            return new TargetConnectionId { ConnectionId = this.ConnectionId, TargetNetId = this.TargetNetId };
        }
    }

	/// <summary>
	/// attachClient write data
	/// </summary>
	public class AttachClientWriteData
	{
		/// <summary>
		/// Indication for server to create client for current client (true) or connected client (false)
		/// </summary>
		public bool IsShaddow = false;
		/// <summary>
		/// Client that should be attached (or 0, should be unused)
		/// </summary>
		public int ConnectionId = -1;

		/// <summary>
		/// AttachClientWriteData constructor
		/// </summary>
		/// <param name="connectionId"></param>
		/// <param name="isShaddow"></param>
		public AttachClientWriteData(int connectionId, bool isShaddow)
		{
			ConnectionId = connectionId;
			IsShaddow = isShaddow;
		}

		/// <summary>
		/// AttachClientWriteData constructor using buffer
		/// </summary>
		/// <param name="buffer"></param>
		public AttachClientWriteData(byte[] buffer)
		{
			AdsBinaryReader binReader = new AdsBinaryReader(new AdsStream(buffer));
			ConnectionId = binReader.ReadInt32();
			IsShaddow = binReader.ReadBoolean();
			binReader.Close();
		}

		/// <summary>
		/// convert to ADS-buffer
		/// </summary>
		/// <returns></returns>
		public byte[] ToAdsBuffer()
		{
			AdsStream stream = ToAdsStream();
			try
			{
				return stream.GetBuffer();
			}
			finally
			{
				stream.Close();
			}
		}

		/// <summary>
		/// convert to ADS-stream
		/// </summary>
		/// <returns></returns>
		public AdsStream ToAdsStream()
		{
			AdsStream stream = new AdsStream(GetBufferSize());
			BinaryWriter binWriter = new AdsBinaryWriter(stream);
			binWriter.Write(ConnectionId);
			binWriter.Write(IsShaddow);

			return stream;
		}

		/// <summary>
		/// buffer size
		/// </summary>
		/// <returns></returns>
		public int GetBufferSize()
		{
			// The layout is a 4-byte int32 connection id followed by a 1-byte bool, 5 bytes in
			// total.
			int lenSymbolName = 4;

			return lenSymbolName + 1;
		}
	}
    public class AnalyticsParameterValue
    {
        public string SymbolName = "unknown";
        public string ValueString = "empty";
        public AnalyticsParameterValue(string symbolname, string value)
        {
            SymbolName = symbolname;
            ValueString = value;
        }
        public AnalyticsParameterValue(byte[] buffer)
        {
            // ReadString expects each string to begin with a 7-bit encoded length prefix, and the
            // UTF8 encoding set here is used to decode it.
            System.IO.BinaryReader reader = new System.IO.BinaryReader(new AdsStream(buffer), System.Text.Encoding.UTF8);
            SymbolName = reader.ReadString();
            ValueString = reader.ReadString();
            reader.Close();
        }

        public byte[] ToAdsBuffer()
        {
            AdsStream stream = ToAdsStream();
            try
            {
                return stream.GetBuffer();
            }
            finally
            {
                stream.Close();
            }
        }
        public AdsStream ToAdsStream()
        {
            AdsStream stream = new AdsStream(GetBufferSize());
            BinaryWriter binWriter = new AdsBinaryWriter(stream);
            // ToByteArray writes the 7-bit length prefix that the buffer constructor's ReadString
            // reads, and the buffer size below counts it.
            binWriter.Write(SymbolName.ToByteArray(System.Text.Encoding.UTF8));
            binWriter.Write(ValueString.ToByteArray(System.Text.Encoding.UTF8));
            return stream;
        }

        public int GetBufferSize()
        {
            return SymbolName.ToByteArray(System.Text.Encoding.UTF8).Length + ValueString.ToByteArray(System.Text.Encoding.UTF8).Length;
        }
    }
	/// <summary>
	/// PickChannelValues request
	/// </summary>
	public class PickChannelValuesRequest
	{
		/// <summary>
		/// Time stamp
		/// </summary>
		public long TimeStamp;
		/// <summary>
		/// Channel handles
		/// </summary>
		public int[] ChannelHandles;
		/// <summary>
		/// Reference channel handles
		/// </summary>
		public int[] ChannelDataHandles;
		/// <summary>
		/// Channel time shifts
		/// </summary>
		public long[] TimeShifts;
		/// <summary>
		/// Value position shifts
		/// </summary>
		public long ValuePositionShift = 0;

		/// <summary>
		/// PickChannelValuesRequest constructor
		/// </summary>
		/// <param name="timeStamp"></param> 
		/// <param name="channelHandles"></param> 
		/// <param name="channelDataHandles"></param>
		/// <param name="timeShifts"></param> 
		/// <param name="valuePositionShift"></param> 
		public PickChannelValuesRequest(long timeStamp, int[] channelHandles, int[] channelDataHandles, long[] timeShifts, long valuePositionShift = 0)
		{
			TimeStamp = timeStamp;
			ChannelHandles = channelHandles;
			ChannelDataHandles = channelDataHandles;
			TimeShifts = timeShifts;
			ValuePositionShift = valuePositionShift;
		}

		/// <summary>
		/// PickChannelValuesRequest constructor (using buffer)
		/// </summary>
		/// <param name="buffer"></param>
		public PickChannelValuesRequest(byte[] buffer)
		{
			AdsBinaryReader binReader = new AdsBinaryReader(new AdsStream(buffer));
			TimeStamp = binReader.ReadInt64();
			int elemSize = binReader.ReadInt32();
			// The count is checked against the bytes left before any array is allocated, so a
			// negative or oversized count cannot force a huge allocation. Each channel needs at
			// least 4 bytes for its handle. Example: with 12 bytes left, a count of 3 passes and a
			// count of 4 is rejected.
			long remaining = binReader.BaseStream.Length - binReader.BaseStream.Position;
			if (elemSize < 0 || (long)elemSize * 4 > remaining)
			{
				binReader.Close();
				throw new InvalidDataException("Channel count exceeds request buffer size.");
			}
			ChannelHandles = new int[elemSize];
			ChannelDataHandles = new int[elemSize];
			TimeShifts = new long[elemSize];

			for (int i = 0; i < ChannelHandles.Length; ++i)
			{
				ChannelHandles[i] = binReader.ReadInt32();
			}
			// The reference handles are read only if more than one full block of elemSize int32
			// values follows the channel handles. Otherwise each channel is its own data handle.
			// The comparison is strict, so a buffer that ends exactly after this block is treated
			// as having no reference handles.
			if (binReader.BaseStream.Position + elemSize*4 < binReader.BaseStream.Length)
			{
				for (int i = 0; i < ChannelDataHandles.Length; ++i)
					ChannelDataHandles[i] = binReader.ReadInt32();
			}
			else
			{
				for (int i = 0; i < ChannelDataHandles.Length; ++i)
					ChannelDataHandles[i] = ChannelHandles[i];
			}
			// The time shifts are optional. When they are absent, every shift keeps its default of
			// zero.
			if (binReader.BaseStream.Position + elemSize * 8 <= binReader.BaseStream.Length)
			{
				for (int i = 0; i < TimeShifts.Length; ++i)
					TimeShifts[i] = binReader.ReadInt64();
			}
			// The trailing value position shift is optional too. When it is missing it keeps its
			// field default of zero.
			if (binReader.BaseStream.Position + 8 <= binReader.BaseStream.Length)
			{
				ValuePositionShift = binReader.ReadInt64();
			}
			binReader.Close();
		}
		/// <summary>
		/// convert to ADS buffer
		/// </summary>
		/// <returns></returns>
		public byte[] ToAdsBuffer()
		{
			AdsStream stream = ToAdsStream();
			try
			{
				return stream.GetBuffer();
			}
			finally
			{
				stream.Close();
			}
		}
		/// <summary>
		/// convert to ADS stream
		/// </summary>
		/// <returns></returns>
		public AdsStream ToAdsStream()
		{
			// The layout is: timestamp 8, count 4, then the handles, reference handles and time
			// shifts, then the position shift 8. The count written is ChannelHandles.Length only,
			// so all three arrays must have that same length, or the reader will split the data
			// wrongly.
			AdsStream stream = new AdsStream(GetBufferSize());
			AdsBinaryWriter binWriter = new AdsBinaryWriter(stream);
			binWriter.Write(TimeStamp);
			binWriter.Write(ChannelHandles.Length);
			for (int i = 0; i < ChannelHandles.Length; ++i)
				binWriter.Write(ChannelHandles[i]);
			for (int i = 0; i < ChannelDataHandles.Length; ++i)
				binWriter.Write(ChannelDataHandles[i]);
			for (int i = 0; i < TimeShifts.Length; ++i)
				binWriter.Write(TimeShifts[i]);
			binWriter.Write(ValuePositionShift);
			return stream;
		}

		/// <summary>
		/// buffer size
		/// </summary>
		/// <returns></returns>
		public int GetBufferSize()
		{
			// The name timeShiftLen actually holds the reference-handle bytes and refLen holds the
			// time-shift bytes. Example: 2 channels give 8+4+8+8+16+8 = 52 bytes.
			int handleLen = 4 * (ChannelHandles != null ? ChannelHandles.Length : 0);
			int timeShiftLen = 4 * (ChannelDataHandles != null ? ChannelDataHandles.Length : 0);
			int refLen = 8 * (TimeShifts != null ? TimeShifts.Length : 0);
			return 8 + 4 + handleLen + timeShiftLen + refLen + 8;
		}
	}

	/// <summary>
	/// GetImage request
	/// </summary>
	public class GetImageRequest
	{
		/// <summary>
		/// File path to open or '$$nextFile$$' for next file or '$$previousFile$$' for previous file
		/// </summary>
		public string FilePath;
		/// <summary>
		/// Indicates if only file information is returned or image data should be returnd too
		/// </summary>
		public bool GetFileInfoOnly;

		/// <summary>
		/// GetImageRequest constructor
		/// </summary>
		/// <param name="filePath"></param> 
		/// <param name="getFileInfoOnly"></param>
		public GetImageRequest(string filePath, bool getFileInfoOnly)
		{
			FilePath = filePath;
			GetFileInfoOnly = getFileInfoOnly;
		}

		/// <summary>
		/// GetImageRequest constructor (using buffer)
		/// </summary>
		/// <param name="buffer"></param>
		public GetImageRequest(byte[] buffer)
		{
			BinaryReader binReader = new BinaryReader(new AdsStream(buffer), System.Text.Encoding.UTF8);
			FilePath = (string)binReader.ReadString();
			GetFileInfoOnly = binReader.ReadBoolean();
			binReader.Close();
		}
		/// <summary>
		/// convert to ADS buffer
		/// </summary>
		/// <returns></returns>
		public byte[] ToAdsBuffer()
		{
			AdsStream stream = ToAdsStream();
			try
			{
				return stream.GetBuffer();
			}
			finally
			{
				stream.Close();
			}
		}
		/// <summary>
		/// convert to ADS stream
		/// </summary>
		/// <returns></returns>
		public AdsStream ToAdsStream()
		{
			AdsStream stream = new AdsStream(GetBufferSize());
			BinaryWriter binWriter = new AdsBinaryWriter(stream);
			// The path goes out as UTF-8 bytes after the 7-bit length prefix of ToByteArray, which
			// the buffer constructor reads back with ReadString.
			binWriter.Write(FilePath.ToByteArray(System.Text.Encoding.UTF8));
			binWriter.Write(GetFileInfoOnly);
			return stream;
		}

		/// <summary>
		/// buffer size
		/// </summary>
		/// <returns></returns>
		public int GetBufferSize()
		{
			// The size counts the path bytes plus one byte for the boolean flag. FilePath must not
			// be null here.
			return 1 + FilePath.ToByteArray(System.Text.Encoding.UTF8).Length;
		}
	}

	/// <summary>
	/// ADS-Index group and offset
	/// </summary>
    public class IndexGroupOffset
    {
        /// <summary>
        /// ADS-Index group
        /// </summary>
        private uint indexGroup;
        /// <summary>
        /// ADS-Index offset
        /// </summary>
        private uint indexOffset;

        /// <summary>
        /// IndexGroup
        /// </summary>
        public uint IndexGroup
        {
            get { return indexGroup; }
            set { indexGroup = value; }
        }

        /// <summary>
        /// IndexOffset
        /// </summary>
        public uint IndexOffset
        {
            get { return indexOffset; }
            set { indexOffset = value; }
        }

        /// <summary>
        /// IndexGroupOffset constructor
        /// </summary>
        public IndexGroupOffset()
        { }

        /// <summary>
        /// IndexGroupOffset constructor
        /// </summary>
        public IndexGroupOffset(uint grp, uint off)
        {
            indexGroup = grp;
            indexOffset = off;
        }

		/// <summary>
		/// IndexGroupOffset constructor
		/// </summary>
		public IndexGroupOffset(long grp, long off) : this((uint)grp, (uint)off) { }
    }
}
