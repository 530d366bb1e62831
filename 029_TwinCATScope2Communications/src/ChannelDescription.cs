using System;
using System.IO;
using TwinCAT.Ads;
using TwinCAT.IoT.MQTT;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Every channel carries the fields of all source kinds; only those matching DataAccess are
    /// meaningful, the rest keep their placeholder defaults so serialization always writes the full
    /// record.
    /// </summary>
    public class ChannelDescription
    {
        //************************************
        //  Data
        //************************************

        /// <summary>
        /// Describes the target network port
        /// </summary>
        public int TargetPort;

        /// <summary>
        /// Datatype of the variable
        /// </summary>
        public Scope2DataType DataType;

        /// <summary>
        /// AddSymbol only: Ads index group of variable
        /// </summary>
        public uint IndexGroup;

        /// <summary>
        /// AddSymbpol Only: Ads index offset of variable
        /// </summary>
        public uint IndexOffset;

        /// <summary>
        /// AddSymbol only: size of the variable in bytes
        /// </summary>
        public uint VariableSize;

        /// <summary>
        /// AddSymbol Only: filehandle to malloced data section
        /// </summary>
        public int FileHandle;

        /// <summary>
        /// AddSymbol Only: flag indicates a symbol is used instead IG/IO/VarSize
        /// </summary>
        public bool SymbolBased;

        /// <summary>
        /// AddSymbol Only: flag indicates that oversampling should be performed
        /// </summary>
        public bool UseOversampling;

        /// <summary>
        /// AddSymbol Only: rate of oversampling (= recordtime/cycletime)
        /// </summary>
        public uint OversamplingRate;

        /// <summary>
        /// AddSymbol Only: describes that a PLC symbol is used for the oversampling 
        /// </summary>
        public bool UseOversamplingSymbol;

        /// <summary>
        /// AddSymbol Only: describes that array type oversampling should be performed
        /// </summary>
        public bool UseOversamplingArray;

        /// <summary>
        /// AddSymbol Only: the name of the ads symbol to be added
        /// </summary>
        public string AdsSymbolName;

        /// <summary>
        /// AddSymbol Only: flag Indicates whether PLC taskcycle time is used for oversampling or not 
        /// </summary>
        public bool UseTaskSampleTime;

        /// <summary>
        /// AddSymbol Only: flag indicates that type is a array (length > 1)
        /// </summary>
        public bool IsArrayType;

        /// <summary>
        /// AddSymbol only: flag indicates wether bits of source context need to be masked
        /// </summary>
        public bool UseTaskContext;

        /// <summary>
        /// SourceContext mask as 4 bytes
        /// </summary>
        public int ContextMask;

        /// <summary>
        /// AddSymbol only: Offset to buttom of oversampling data
        /// </summary>
        public long TimeOffset;

        /// <summary>
        /// AddSymbol Only: indicates the arrau length if IsArrayType is true
        /// </summary>
        public int ArrayLength;

        /// <summary>
        /// AddSymbol only: the current access mode
        /// </summary>
        public DataAccessMode DataAccess = new DataAccessMode();

        /// <summary>
        /// AddSymbol only: the netid of the database server
        /// </summary>
        public string DataBaseServerNetId = "none";

        /// <summary>
        /// AddSymbol Only: Unique database the variable should be loaded from 
        /// </summary>
        public uint DataBaseId;

        /// <summary>
        /// AddSymbol only: name of the datebase table
        /// </summary>
        public string DataBaseTable = "none";

        /// <summary>
        /// AddSymbol only: select string for database query
        /// </summary>
        public string DataBaseSelect = "none";

        /// <summary>
        /// AddSymbol only: column the data should be read from
        /// </summary>
        public string DataBaseColumn = "none";

        /// <summary>
        /// Private member for DataBaseTimestampColumn
        /// </summary>
        private string _dataBaseTimestampColumn = "none";

        /// <summary>
        /// Property Wrapper class for DatabaseTimestampColumn member to handle null string
        /// </summary>
        public string DataBaseTimestampColumn
        {
            get { return _dataBaseTimestampColumn; }

            set
            {
                // Null and unchanged values are ignored, so the property never holds null and
                // ToAdsStream can call ToByteArray on it.
                if ((null != value) && (value != _dataBaseTimestampColumn))

                {
                    _dataBaseTimestampColumn = value;
                }
            }
        }

        /// <summary>
        /// Adssymbol only: the sample time or oversampling rate of the database
        /// </summary>
        public uint DataBaseSampleTime = 100000;

        /// <summary>
        /// AddSymbol Only: indicates which records should be loaded
        /// </summary>
        public TargetDefinitions.RecordsContainer DataBaseRecords = new TargetDefinitions.RecordsContainer();

        /// <summary>
        /// AddSymbol only: File Target specific Details
        /// </summary>
        public IotFileTarget IotFileTarget = new IotFileTarget();

        /// <summary>
        /// AddSymbol Only: Symbolname in IotFile targeted
        /// </summary>
        public string IotFileSymbolName = "unknown";

        /// <summary>
        /// AddSymbol Only: Datastream offset to get value of interest from
        /// </summary>
        public uint IotFileValueByteOffset = uint.MaxValue; //invalid 


        // File Target ======================= END

        /// <summary>
        /// AddSymbol only: MQTT Target specific Details
        /// </summary>
        public MqttTarget MqttTarget = new MqttTarget();

        /// <summary>
        /// AddSymbol Only: Symbolname in MQTT targeted
        /// </summary>
        public string MqttSymbolName = "unknown";

        /// <summary>
        /// AddSymbol Only: Payload offset to get value of interest from
        /// </summary>
        public uint MqttValueByteOffset = uint.MaxValue; //invalid 

        public string MqttCmdTopic = "unknown";

        // OPC UA Target ======================= BEGIN



        /// <summary>
        /// AddSymbol only: OPC UA Data Target specific Details
        /// </summary>
        public OpcUaAddress OpcUaAddress = new OpcUaAddress();

        /// <summary>
        /// AddSymbol Only: Symboldata for OPC UA data targeted
        /// </summary>
        public OpcSymbol OpcUaSymbol = new OpcSymbol();


        // OPC UA Target ======================= END

        //************************  ALY1.x Channel data => SVD Target
        /// <summary>
        /// AddSymbol only: File path to source file from Simulationfile
        /// </summary>
        public string SVDPath { get; } = "unknown";

        /// <summary>
        /// AddSymbol only: File filehandle to source file from Simulationfile
        /// </summary>
        public int SVDFileHandle { get; } = -1;

        /// <summary>
        /// AddSymbol Only: Symbolname SVD-Var
        /// </summary>
        public string SVDSymbolName { get; } = "unknown";

        /// <summary>
        /// AddSymbol only: Simulation source records
        /// </summary>
        public TargetDefinitions.RecordsContainer SVDRecords { get; } = new TargetDefinitions.RecordsContainer();


        /// <summary>
        /// Additional root path to use all simulationfile contents known
        /// </summary>
        public string SVDXAdditionalPath { get; } = "";


        // SVD file Target ======================= END

        // Analytics ======================= BEGIN

        /// <summary>
        /// AddSymbol Only: Ouput position on plot
        /// </summary>
        public string AnalyticsOutSymbolName = "unknown";

        // Analytics ======================= END

        /// <summary>
        /// AddSymbol Only: Analytics target id
        /// </summary>
        public uint SourceAdi;

        /// <summary>
        /// AddSymbol Only: Analytics target channel id
        /// </summary>
        public uint SourcePid;

        /// <summary>
        /// No valid data is written when set true
        /// </summary>
        public bool TriggerOnly;

        public bool UTF8Encoding;


        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="org">THe description to copy</param>
        public ChannelDescription(ChannelDescription org)
        {
            //ALY ...
            TargetPort = org.TargetPort;
            DataType = org.DataType;
            IndexGroup = org.IndexGroup;
            IndexOffset = org.IndexOffset;
            VariableSize = org.VariableSize;
            FileHandle = org.FileHandle;
            SymbolBased = org.SymbolBased;
            UseOversampling = org.UseOversampling;
            OversamplingRate = org.OversamplingRate;
            UseOversamplingArray = org.UseOversamplingArray;
            UseOversamplingSymbol = org.UseOversamplingSymbol;
            AdsSymbolName = org.AdsSymbolName;
            UseTaskSampleTime = org.UseTaskSampleTime;
            IsArrayType = org.IsArrayType;
            ContextMask = org.ContextMask;
            UseTaskContext = org.UseTaskContext;
            TimeOffset = org.TimeOffset;
            ArrayLength = org.ArrayLength;

            //DB ....
            DataAccess = org.DataAccess;
            DataBaseId = org.DataBaseId;
            DataBaseServerNetId = org.DataBaseServerNetId;
            DataBaseSelect = org.DataBaseSelect;
            DataBaseColumn = org.DataBaseColumn;
            DataBaseTable = org.DataBaseTable;
            DataBaseSampleTime = org.DataBaseSampleTime;
            DataBaseTimestampColumn = org.DataBaseTimestampColumn;
            DataBaseRecords = org.DataBaseRecords;

            // File Target === BEGIN
            IotFileTarget = org.IotFileTarget;
            IotFileSymbolName = org.IotFileSymbolName;
            IotFileValueByteOffset = org.IotFileValueByteOffset;

            // MQTT Target === BEGIN
            MqttTarget = org.MqttTarget;
            MqttSymbolName = org.MqttSymbolName;
            MqttValueByteOffset = org.MqttValueByteOffset;
            MqttCmdTopic = org.MqttCmdTopic;

            // OPCUA
            OpcUaAddress = org.OpcUaAddress;
            OpcUaSymbol = org.OpcUaSymbol;

            // Analytics === BEGIN
            AnalyticsOutSymbolName = org.AnalyticsOutSymbolName;

            //ALY2
            SourceAdi = org.SourceAdi;
            SourcePid = org.SourcePid;
            TriggerOnly = org.TriggerOnly;

            SVDFileHandle = org.SVDFileHandle;
            SVDSymbolName = org.SVDSymbolName;
            SVDPath = org.SVDPath;
            SVDRecords = org.SVDRecords;

            SVDArrayIndex = org.SVDArrayIndex;
            SVDOrignalArrayLength = org.SVDOrignalArrayLength;
            SVDSampleTime = org.SVDSampleTime;

            SVDXAdditionalPath = org.SVDXAdditionalPath;

            UTF8Encoding = org.UTF8Encoding;

            SaveOption = org.SaveOption;
            ExternalFilePath = org.ExternalFilePath;
            CompressionMode = org.CompressionMode;

            AdsPushSourceId = org.AdsPushSourceId;
        }

        /// <summary>
        /// Default Constructor
        /// </summary>
        ChannelDescription()
        {
            AdsSymbolName = "none";
        }

        /// <summary>
        /// Constructor for AddSymbol
        /// </summary>
        /// <param name="tarPort">Describes the target network port</param>
        /// <param name="type">Datatype of the variable</param>
        /// <param name="indexGroup">AddSymbol only: Ads index group of variable</param>
        /// <param name="indexOffset">AddSymbpol Only: Ads index offset of variable</param>
        /// <param name="varSize">AddSymbol only: size of the variable in bytes</param>
        /// <param name="dataFileHandle">AddSymbol Only: filehandle to malloced data section</param>
        /// <param name="useTaskSampletime">AddSymbol Only: Indicates whether PLC taskcycle time is used for oversampling or not </param>
        /// <param name="isArrayType">AddSymbol Only: indicates that type is a array (length > 1)</param>
        /// <param name="timeOffset">AddSymbol only: Offset to buttom of oversampling data</param>
        /// <param name="arrayLength">AddSymbol Only: indicates the arrau length if IsArrayType is true</param>
        public ChannelDescription(int tarPort, Scope2DataType type, uint indexGroup, uint indexOffset, uint varSize, int dataFileHandle, bool useTaskSampletime, bool isArrayType, long timeOffset = 0, int arrayLength = 0)
        {
            TargetPort = tarPort;
            DataType = type;
            IndexGroup = indexGroup;
            IndexOffset = indexOffset;
            VariableSize = varSize;
            FileHandle = dataFileHandle;
            SymbolBased = false;
            UseOversampling = false;
            OversamplingRate = 0;
            UseOversamplingArray = false;
            UseOversamplingSymbol = false;
            AdsSymbolName = string.Empty;
            UseTaskSampleTime = useTaskSampletime;
            IsArrayType = isArrayType;
            ContextMask = 0;
            UseTaskContext = false;
            TimeOffset = timeOffset;
            ArrayLength = arrayLength;
        }

        /// <summary>
        /// Constructor for AddSymbol
        /// </summary>
        /// <param name="tarPort">Describes the target network port</param>
        /// <param name="type">Datatype of the variable</param>
        /// <param name="indexGroup">AddSymbol only: Ads index group of variable</param>
        /// <param name="indexOffset">AddSymbpol Only: Ads index offset of variable</param>
        /// <param name="varSize">AddSymbol only: size of the variable in bytes</param>
        /// <param name="dataFileHandle">AddSymbol Only: filehandle to malloced data section</param>
        /// <param name="useTaskSampletime">AddSymbol Only: Indicates whether PLC taskcycle time is used for oversampling or not </param>
        /// <param name="useOversampling">AddSymbol Only: flag indicates that oversampling should be performed</param>
        /// <param name="oversampleRate">AddSymbol Only: rate of oversampling (= recordtime/cycletime)</param>
        /// <param name="useArray">AddSymbol Only: flag indicates that array type oversampling should be performed</param>
        /// <param name="useSymbol">AddSymbol Only: describes that a PLC symbol is used for the oversampling </param>
        /// <param name="isArrayType">AddSymbol Only: indicates whether type is a array (length > 1)</param>
        /// <param name="timeOffset">AddSymbol only: Offset to buttom of oversampling data</param>
        /// <param name="arrayLength">AddSymbol Only: indicates the arrau length if IsArrayType is true</param>

        public ChannelDescription(int tarPort, Scope2DataType type, uint indexGroup, uint indexOffset, uint varSize, int dataFileHandle, bool useTaskSampletime, bool useOversampling, uint oversampleRate, bool useArray, bool useSymbol, bool isArrayType, DataAccessMode dataAccess, long timeOffset = 0, int arrayLength = 0, bool utf8Encoding = false)
        {
            TargetPort = tarPort;
            DataType = type;
            IndexGroup = indexGroup;
            IndexOffset = indexOffset;
            VariableSize = varSize;
            FileHandle = dataFileHandle;
            SymbolBased = false;
            UseOversampling = useOversampling;
            OversamplingRate = oversampleRate;
            UseOversamplingSymbol = useSymbol;
            UseOversamplingArray = useArray;
            AdsSymbolName = string.Empty;
            UseTaskSampleTime = useTaskSampletime;
            IsArrayType = isArrayType;
            ContextMask = 0;
            UseTaskContext = false;
            TimeOffset = timeOffset;
            ArrayLength = arrayLength;
            UTF8Encoding = utf8Encoding;
            DataAccess = dataAccess;
        }

        /// <summary>
        /// Constructor for AddSymbol
        /// </summary>
        /// <param name="tarPort">Describes the target network port</param>
        /// <param name="type">Datatype of the variable</param>
        /// <param name="varSize">AddSymbol only: size of the variable in bytes</param>
        /// <param name="dataFileHandle">AddSymbol Only: filehandle to malloced data section</param>
        /// <param name="useTaskSampletime">AddSymbol Only: flag Indicates whether PLC taskcycle time is used for oversampling</param>
        /// <param name="AdsSymbolName">AddSymbol Only: the name of the ads symbol to be added</param>
        /// <param name="isArrayType">AddSymbol Only: indicates whether type is a array (length > 1)</param>
        /// <param name="timeOffset">AddSymbol only: Offset to buttom of oversampling data</param>
        /// <param name="arrayLength">AddSymbol Only: indicates the arrau length if IsArrayType is true</param>
        public ChannelDescription(int tarPort, Scope2DataType type, uint varSize, int dataFileHandle, bool useTaskSampletime, string AdsSymbolName, bool isArrayType, DataAccessMode dataAccess, long timeOffset = 0, int arrayLength = 0, bool utf8Encoding = false)
        {
            TargetPort = tarPort;
            DataType = type;
            VariableSize = varSize;
            FileHandle = dataFileHandle;
            SymbolBased = true;
            UseOversampling = false;
            OversamplingRate = 0;
            UseOversamplingSymbol = false;
            UseOversamplingArray = false;
            this.AdsSymbolName = AdsSymbolName;
            UseTaskSampleTime = useTaskSampletime;
            IsArrayType = isArrayType;
            ContextMask = 0;
            UseTaskContext = false;
            TimeOffset = timeOffset;
            ArrayLength = arrayLength;
            UTF8Encoding = utf8Encoding;
            DataAccess = dataAccess;
        }


        /// <summary>
        /// Constructor for AddSymbol
        /// </summary>
        /// <param name="tarPort">Describes the target network port</param>
        /// <param name="type">Datatype of the variable</param>
        /// <param name="varSize">AddSymbol only: size of the variable in bytes</param>
        /// <param name="dataFileHandle">AddSymbol Only: filehandle to malloced data section</param>
        /// <param name="useTaskSampletime">AddSymbol Only: flag Indicates whether PLC taskcycle time is used for oversampling</param>
        /// <param name="AdsSymbolName">AddSymbol Only: the name of the ads symbol to be added</param>
        /// <param name="useOversampling">AddSymbol Only: flag indicates that oversampling should be performed</param>
        /// <param name="oversampleRate">AddSymbol Only: rate of oversampling (= recordtime/cycletime)</param>
        /// <param name="useArray">AddSymbol Only: flag indicates that array type oversampling should be performed</param>
        /// <param name="useSymbol">AddSymbol Only: describes that a PLC symbol is used for the oversampling </param>
        /// <param name="isArrayType">AddSymbol Only: indicates whether type is a array (length > 1)</param>
        /// <param name="timeOffset">AddSymbol only: Offset to buttom of oversampling data</param>
        /// <param name="arrayLength">AddSymbol Only: indicates the arrau length if IsArrayType is true</param>
        public ChannelDescription(int tarPort, Scope2DataType type, uint varSize, int dataFileHandle, bool useTaskSampletime, string AdsSymbolName, bool useOversampling, uint oversampleRate, bool useArray, bool useSymbol, bool isArrayType, DataAccessMode dataAccess, long timeOffset = 0, int arrayLength = 0, bool utf8Encoding = false)
        {
            TargetPort = tarPort;
            DataType = type;
            VariableSize = varSize;
            FileHandle = dataFileHandle;
            SymbolBased = true;
            UseOversampling = useOversampling;
            OversamplingRate = oversampleRate;
            UseOversamplingSymbol = useSymbol;
            UseOversamplingArray = useArray;
            this.AdsSymbolName = AdsSymbolName;
            UseTaskSampleTime = useTaskSampletime;
            IsArrayType = isArrayType;
            ContextMask = 0;
            UseTaskContext = false;
            ArrayLength = arrayLength;
            TimeOffset = timeOffset;
            UTF8Encoding = utf8Encoding;
            DataAccess = dataAccess;
        }

        /// <summary>
        /// Constructor for AddSymbol
        /// </summary>
        /// <param name="tarPort">Describes the target network port</param>
        /// <param name="type">Datatype of the variable</param>
        /// <param name="varSize">AddSymbol only: size of the variable in bytes</param>
        /// <param name="dataFileHandle">AddSymbol Only: filehandle to malloced data section</param>
        /// <param name="useTaskSampletime">AddSymbol Only: flag Indicates whether PLC taskcycle time is used for oversampling</param>
        /// <param name="AdsSymbolName">AddSymbol Only: the name of the ads symbol to be added</param>
        /// <param name="useOversampling">AddSymbol Only: flag indicates that oversampling should be performed</param>
        /// <param name="oversampleRate">AddSymbol Only: rate of oversampling (= recordtime/cycletime)</param>
        /// <param name="useArray">AddSymbol Only: flag indicates that array type oversampling should be performed</param>
        /// <param name="useSymbol">AddSymbol Only: describes that a PLC symbol is used for the oversampling </param>
        /// <param name="isArrayType">AddSymbol Only: indicates whether type is a array (length > 1)</param>
        /// <param name="useTaskContext">AddSymbol only: flag indicates wether bits of source context need to be masked</param>
        /// <param name="contextMask">AddSymbol only: SourceContext mask as 4 bytes</param>
        /// <param name="timeOffset">AddSymbol only: Offset to buttom of oversampling data</param>
        /// <param name="arrayLength">AddSymbol Only: indicates the arrau length if IsArrayType is true</param>
        public ChannelDescription(int tarPort, Scope2DataType type, uint varSize, int dataFileHandle, bool useTaskSampletime, string AdsSymbolName, bool useOversampling, uint oversampleRate, bool useArray, bool useSymbol, bool isArrayType, bool useTaskContext, int contextMask, long timeOffset = 0, int arrayLength = 0)
        {
            TargetPort = tarPort;
            DataType = type;
            VariableSize = varSize;
            FileHandle = dataFileHandle;
            SymbolBased = true;
            UseOversampling = useOversampling;
            OversamplingRate = oversampleRate;
            UseOversamplingSymbol = useSymbol;
            UseOversamplingArray = useArray;
            this.AdsSymbolName = AdsSymbolName;
            UseTaskSampleTime = useTaskSampletime;
            IsArrayType = isArrayType;
            ContextMask = contextMask;
            UseTaskContext = useTaskContext;
            TimeOffset = timeOffset;
            ArrayLength = arrayLength;
        }

        /// <summary>
        /// Constructor for DataBaseServer Data Source
        /// </summary>
        /// <param name="type">Datatype of the variable</param>
        /// <param name="varSize">size of the variable in bytes</param>
        /// <param name="dataFileHandle">filehandle to malloced data section</param>
        /// <param name="mode">Accessmode source and protocol used</param>
        /// <param name="dbId">Unique database the variable should be loaded from</param>
        /// <param name="dbSelect">the selection of values to load from db</param>
        /// <param name="dbColumn">name of column to laod from</param>
        /// <param name="dbTable">name of the database table</param>
        /// <param name="dbRecords">indicates which records should be loaded</param>
        /// <param name="dbSampleTime">the sample time or oversampling rate of the database</param>
        /// <param name="useOversampling">the flag indicating the use of oversampling</param>
        /// <param name="oversampleRate">rate of oversampling (= recordtime/cycletime)</param>
        /// <param name="timeOffset">Offset to offset of oversampling data</param>
        /// <param name="arrayLength">indicates the arrau length if IsArrayType is true</param>
        public ChannelDescription(Scope2DataType type, uint varSize, int dataFileHandle,
            DataAccessMode mode, uint dbId, string serverNetId, string dbSelect, string dbColumn, string dbTable, string dbTimeCol, 
            TargetDefinitions.RecordsContainer dbRecords, uint dbSampleTime,
            bool useOversampling, uint oversampleRate,
            long timeOffset = 0, int arrayLength = 0, int contextmask=0)
        {
            TargetPort = -1;
            DataType = type;
            VariableSize = varSize;
            FileHandle = dataFileHandle;
            SymbolBased = false;
            UseOversampling = useOversampling;
            OversamplingRate = oversampleRate;
            UseOversamplingSymbol = false;
            // For database sources the array-oversampling flag follows useOversampling directly,
            // regardless of arrayLength.
            UseOversamplingArray = useOversampling;
            AdsSymbolName = "none";
            UseTaskSampleTime = false;
            // Unlike the file, MQTT and OPC UA constructors, the database constructors treat any
            // positive arrayLength as an array type.
            IsArrayType = arrayLength > 0;
            ContextMask = contextmask;
            UseTaskContext = false;
            TimeOffset = timeOffset;
            ArrayLength = arrayLength;
            DataAccess = mode;

            DataBaseId = dbId;
            DataBaseServerNetId= serverNetId;
            DataBaseSelect = dbSelect;
            DataBaseColumn = dbColumn;
            DataBaseTable = dbTable;
            DataBaseSampleTime = dbSampleTime;
            DataBaseTimestampColumn = dbTimeCol;
            DataBaseRecords = dbRecords;
        }

        /// <summary>
        /// Constructor for DataBaseServer Data Source
        /// </summary>
        /// <param name="type">Datatype of the variable</param>
        /// <param name="varSize">size of the variable in bytes</param>
        /// <param name="dataFileHandle">filehandle to malloced data section</param>
        /// <param name="mode">Accessmode source and protocol used</param>
        /// <param name="dbId">Unique database the variable should be loaded from</param>
        /// <param name="dbSelect">the selection of values to load from db</param>
        /// <param name="dbColumn">name of column to laod from</param>
        /// <param name="dbTable">name of the database table</param>
        /// <param name="dbRecords">indicates which records should be loaded</param>
        /// <param name="dbSampleTime">the sample time or oversampling rate of the database</param>
        /// <param name="useOversampling">the flag indicating the use of oversampling</param>
        /// <param name="oversampleRate">rate of oversampling (= recordtime/cycletime)</param>
        /// <param name="timeOffset">Offset to offset of oversampling data</param>
        /// <param name="arrayLength">indicates the arrau length if IsArrayType is true</param>
        public ChannelDescription(Scope2DataType type, uint varSize, int dataFileHandle,
            DataAccessMode mode, uint dbId, string dbSelect, string dbColumn, string dbTable, string dbTimeCol,
            TargetDefinitions.RecordsContainer dbRecords, uint dbSampleTime,
            bool useOversampling, uint oversampleRate,
            long timeOffset = 0, int arrayLength = 0)
        {
            TargetPort = -1;
            DataType = type;
            VariableSize = varSize;
            FileHandle = dataFileHandle;
            SymbolBased = false;
            UseOversampling = useOversampling;
            OversamplingRate = oversampleRate;
            UseOversamplingSymbol = false;
            UseOversamplingArray = useOversampling;
            AdsSymbolName = "none";
            UseTaskSampleTime = false;
            IsArrayType = arrayLength > 0;
            ContextMask = 0;
            UseTaskContext = false;
            TimeOffset = timeOffset;
            ArrayLength = arrayLength;
            DataAccess = mode;

            DataBaseId = dbId;
            DataBaseSelect = dbSelect;
            DataBaseColumn = dbColumn;
            DataBaseTable = dbTable;
            DataBaseSampleTime = dbSampleTime;
            DataBaseTimestampColumn = dbTimeCol;
            DataBaseRecords = dbRecords;
        }


        /// <summary>
        /// Constructor for File Source - Data
        /// </summary>
        /// <param name="type">Datatype of the variable</param>
        /// <param name="varSize">AddSymbol only: size of the variable in bytes</param>
        /// <param name="dataFileHandle">AddSymbol Only: filehandle to malloced data section</param>
        /// <param name="mode">Accessmode source and protocol used</param>
        /// <param name="filePath">The file to load from</param>
        /// <param name="cycletime">The cycle time the file was recored with</param>
        /// <param name="records">indicates which records should be loaded</param>
        /// <param name="symbolName">the iot file symbol to load values from</param>
        /// <param name="valByteOff">The offset to the value in the stream</param>
        /// <param name="useOversampling">the flag indicating the use of oversampling</param>
        /// <param name="oversampleRate">rate of oversampling (= recordtime/cycletime)</param>
        /// <param name="timeOffset">offset to offset of oversampling data</param>
        /// <param name="arrayLength">indicates the arrau length if IsArrayType is true</param>
        /// 
        public ChannelDescription(Scope2DataType type, uint varSize, int dataFileHandle,
            DataAccessMode mode, string filePath, uint cycletime, TargetDefinitions.RecordsContainer records, string symbolName, uint valByteOff,
            bool useOversampling, uint oversampleRate,
            long timeOffset = 0, int arrayLength = 0, int contextMask=0)
        {
            TargetPort = -1;
            DataType = type;
            VariableSize = varSize;
            FileHandle = dataFileHandle;
            SymbolBased = false;
            UseOversampling = useOversampling;
            OversamplingRate = oversampleRate;
            UseOversamplingSymbol = false;
            // Array oversampling here needs only arrayLength >= 1, while IsArrayType needs more
            // than one element; a single-element channel can be oversampled without counting as an
            // array.
            UseOversamplingArray = (useOversampling && (arrayLength >= 1));
            AdsSymbolName = "none";
            UseTaskSampleTime = false;
            IsArrayType = arrayLength > 1;
            ContextMask = contextMask;
            UseTaskContext = false;
            TimeOffset = timeOffset;
            ArrayLength = arrayLength;
            DataAccess = mode;

            //----------------
            IotFileTarget = new IotFileTarget(filePath, records, cycletime);
            IotFileSymbolName = symbolName;
            IotFileValueByteOffset = valByteOff;
        }


        /// <summary>
        /// Constructor for MQTT Source
        /// </summary>
        public ChannelDescription(Scope2DataType type, uint varSize, int dataFileHandle, DataAccessMode mode, 
             string host, string topic, Guid layout, TargetDefinitions.RecordsContainer records, TwinCAT.IoT.MQTT.ConnectionSettings connectionString, string cmdTopic, string streamTopic, string streamAlias, ulong cycletime, string symbolName, uint valByteOff,
            bool useOversampling, uint oversampleRate, long timeOffset = 0, int arrayLength = 0, bool utf8Encoding=false, int contextMask = 0)
        {
            TargetPort = -1;
            DataType = type;
            VariableSize = varSize;
            FileHandle = dataFileHandle;
            SymbolBased = false;
            UseOversampling = useOversampling;
            OversamplingRate = oversampleRate;
            UseOversamplingSymbol = false;
            UseOversamplingArray = useOversampling && (arrayLength >= 1);
            AdsSymbolName = "none";
            UseTaskSampleTime = false;
            IsArrayType = arrayLength > 1;
            ContextMask = contextMask;
            UseTaskContext = false;
            TimeOffset = timeOffset;
            ArrayLength = arrayLength;
            DataAccess = mode;
            ContextMask = contextMask;

            //----------------
            MqttTarget = new MqttTarget(host, topic, layout, records, connectionString, streamTopic, streamAlias, cycletime);
            MqttSymbolName = symbolName;
            MqttValueByteOffset = valByteOff;
            MqttCmdTopic = cmdTopic;
            UTF8Encoding = utf8Encoding;
        }


        /// <summary>
        /// Constructor for OPC UA Source
        /// </summary>
        public ChannelDescription(Scope2DataType type, uint varSize, int dataFileHandle,
           DataAccessMode mode, OpcUaAddress adr, OpcSymbol opcSymbol,
           bool useOversampling, uint oversampleRate, long timeOffset = 0, int arrayLength = 0)
        {
            TargetPort = -1;
            DataType = type;
            VariableSize = varSize;
            FileHandle = dataFileHandle;
            SymbolBased = false;
            UseOversampling = useOversampling;
            OversamplingRate = oversampleRate;
            UseOversamplingSymbol = false;
            UseOversamplingArray = useOversampling;
            AdsSymbolName = "none";
            UseTaskSampleTime = false;
            IsArrayType = arrayLength > 1;
            ContextMask = 0;
            UseTaskContext = false;
            TimeOffset = timeOffset;
            ArrayLength = arrayLength;
            DataAccess = mode;

            //----------------
            OpcUaAddress = adr;
            OpcUaSymbol = opcSymbol;

        }


        /// <summary>
        /// Constructore for Analytics
        /// </summary>
        /// <param name="type">Datatype of the variable</param>
        /// <param name="varSize">AddSymbol only: size of the variable in bytes</param>
        /// <param name="dataFileHandle">AddSymbol Only: filehandle to malloced data section</param>
        /// <param name="mode">Accessmode source and protocol used</param>
        /// <param name="sourceAdi">AddSymbol Only: AnalyticsId</param>
        /// <param name="sourcePid">AddSymbol Only: AnalyticsChannelId</param>
        /// <param name="alyOutName">Ouput position on plot</param>
        /// <param name="useOversampling">the flag indicating the use of oversampling</param>
        /// <param name="oversampleRate">rate of oversampling (= recordtime/cycletime)</param>
        /// <param name="taskCycleTime">Opt Target Task Cycle Time</param>
        /// <param name="timeOffset">offset to offset of oversampling data</param>
        /// <param name="arrayLength">indicates the array length if IsArrayType is true</param>
        /// 
        public ChannelDescription(Scope2DataType type, uint varSize, int dataFileHandle,
        DataAccessMode mode, uint sourceAdi, uint sourcePid, string alyOutName,
        bool useOversampling, uint oversampleRate, long taskCycleTime, long timeOffset = 0, int arrayLength = 0, bool triggerOnly = false, bool utf8Encoding=false)
        {
            TargetPort = -1;
            DataType = type;
            VariableSize = varSize;
            FileHandle = dataFileHandle;
            SymbolBased = false;
            UseOversampling = useOversampling;
            OversamplingRate = oversampleRate;
            UseOversamplingSymbol = false;
            UseOversamplingArray = useOversampling;
            AdsSymbolName = "none";
            UseTaskSampleTime = false;
            IsArrayType = arrayLength > 1;
            ContextMask = 0;
            UseTaskContext = false;
            TimeOffset = timeOffset;
            ArrayLength = arrayLength;
            DataAccess = mode;
            TriggerOnly = triggerOnly;

            //----------------
            SourceAdi = sourceAdi;
            SourcePid = sourcePid;
            AnalyticsOutSymbolName = alyOutName;
            UTF8Encoding = utf8Encoding;
            // The task cycle time is carried in IndexGroup and truncated to 32 bits.
            IndexGroup = (uint)taskCycleTime;
        }


        public ChannelDescription(IScopeChannelAcquisition acquisition)
        {
            if (acquisition.DataType == Scope2DataType.BIT_ARRAY_8)
            {
                //use sampleframe size instead variablesize
                acquisition.VariableSize = acquisition.Oversample / 8;
                if (acquisition.Oversample % 8 > 0)
                {
                    acquisition.VariableSize++;
                }
            }

            DataType = acquisition.DataType;
            VariableSize = acquisition.VariableSize;
            ContextMask = 0;
            UseTaskContext = false;
            FileHandle = acquisition.FileHandle;
            TimeOffset = acquisition.TimeOffset;
            ArrayLength = acquisition.ArrayLength;

            // Only PLC over ADS uses port, index group/offset or symbol addressing; every other
            // source gets TargetPort -1 and is identified by the fields of its own branch.
            if ((acquisition.DataAccess.Source == DataAccessMode.SourceType.TwinCAT) && (acquisition.DataAccess.Protocoll == DataAccessMode.ProtocollType.ADS))
            {
                TargetPort = acquisition.TargetPort;
                SymbolBased = acquisition.IsSymbolBased;
                OversamplingRate = acquisition.Oversample;

                if (acquisition.IsSymbolBased==false)
                {
                    IndexGroup = acquisition.IndexGroup;
                    IndexOffset = acquisition.IndexOffset;
                    //special case use oversampling but no symbol is configured
                    UseOversampling = acquisition.ForceOversampling;
                    UseOversamplingSymbol = false;
                    // Array oversampling needs both the forced flag and an array type; a bitwise
                    // AND on two bools gives the same result as && here but evaluates both sides.
                    UseOversamplingArray = acquisition.ForceOversampling & acquisition.IsArray;
                    AdsSymbolName = string.Empty;
                    UseTaskSampleTime = acquisition.UseTaskSampletime;
                    IsArrayType = acquisition.IsArray;
                }
                else
                {
                    // For symbol-based access an Oversample of 0 means plain sampling; any other
                    // value turns on symbol-driven oversampling.
                    if (acquisition.Oversample==0)
                    {
                        UseOversampling = false;
                        UseOversamplingSymbol = false;
                        UseOversamplingArray = false;
                        AdsSymbolName = acquisition.SymbolName;
                        UseTaskSampleTime = acquisition.UseTaskSampletime;
                        IsArrayType = acquisition.IsArray;
                    }
                    else
                    {
                        UseOversampling = true;
                        UseOversamplingSymbol = true;
                        UseOversamplingArray = acquisition.ForceOversampling & acquisition.IsArray;
                        AdsSymbolName = acquisition.SymbolName;
                        UseTaskSampleTime = acquisition.UseTaskSampletime;
                        IsArrayType = acquisition.IsArray;
                    }
                }

                // Only a positive mask enables context masking; zero or negative values leave
                // UseTaskContext false and ContextMask 0.
                if (acquisition.ContextMask>0)
                {
                    UseTaskContext=true;
                    ContextMask=acquisition.ContextMask;
                }



            }
            else //!!! source  PLC & protocol ADS
            {
                TargetPort = -1;
                SymbolBased = false;
                // Outside PLC/ADS, oversampling is inferred: it is on only for arrays with more
                // than one sample per frame, e.g. Oversample 1 keeps it off.
                UseOversampling = acquisition.IsArray && acquisition.Oversample > 1;
                OversamplingRate = acquisition.Oversample;
                UseOversamplingSymbol = false;
                UseOversamplingArray = acquisition.IsArray && acquisition.Oversample > 1;
                AdsSymbolName = "none";
                UseTaskSampleTime = false;
                IsArrayType = acquisition.ArrayLength > 0;
                DataAccess = acquisition.DataAccess;

                if (acquisition.DataAccess.Source == DataAccessMode.SourceType.DataBaseServer) //DataBaseServer
                {
                    DataBaseId = acquisition.DbId;
                    DataBaseSelect = acquisition.DbSelect;
                    DataBaseColumn = acquisition.DbColumn;
                    DataBaseSampleTime = acquisition.SampleTime;
                    DataBaseTimestampColumn = acquisition.DbTimeCol;

                    DataBaseRecords = new TargetDefinitions.RecordsContainer(acquisition.DbRecords);
                }
                else if ((acquisition.DataAccess.Source == DataAccessMode.SourceType.File) && (acquisition.DataAccess.Format == DataAccessMode.FormatType.TcBinary))
                {
                    //IotFile
                    IotFileTarget = new IotFileTarget(
                        acquisition.IotFilePath,
                        new TargetDefinitions.RecordsContainer(acquisition.IotFileRecords),
                        acquisition.SampleTime);

                    IotFileSymbolName = acquisition.IotFileSymbolName;
                    IotFileValueByteOffset = acquisition.IotFileValueByteOffset;

                }
                else if ((acquisition.DataAccess.Source == DataAccessMode.SourceType.Stream) && (DataAccess.Protocoll == DataAccessMode.ProtocollType.MQTT))
                {
                    //Mqtt
                    MqttTarget = new MqttTarget(
                        acquisition.MqttHost,
                        acquisition.MqttTopic,
                        acquisition.MqttLayout,
                        new TargetDefinitions.RecordsContainer(acquisition.MqttRecords),
                        acquisition.MqttConnectionSettings,
                        "unknown",
                        "unknown",
                        acquisition.SampleTime);

                    MqttSymbolName = acquisition.MqttSymbolName;
                    MqttValueByteOffset = acquisition.MqttValueByteOffset;
                    MqttCmdTopic = acquisition.MqttCmdTopic;

                }
                else if ((acquisition.DataAccess.Source == DataAccessMode.SourceType.OpcUaServer) && (acquisition.DataAccess.Protocoll == DataAccessMode.ProtocollType.OPCUA))
                {
                    //Opc UA
                    OpcUaAddress = acquisition.OpcUaAddress;
                    OpcUaSymbol = acquisition.OpcUaSymbol;
                }
                else if (acquisition.DataAccess.Protocoll == DataAccessMode.ProtocollType.ADS_Push)
                {
                    //Ads Push
                    AdsSymbolName = acquisition.SymbolName;
                    // For ADS push the source id travels in the acquisition's IndexGroup.
                    AdsPushSourceId = acquisition.IndexGroup;
                }
                else
                {
                    // Any other source/protocol combination is rejected, so a new source type
                    // needs its own branch here.
                    throw new Exception(String.Format("DataAccessmode '{0}' not supported!", acquisition.DataAccess));
                }
            }

            


        }

        /// <summary>
        /// Constructor for Data
        /// </summary>
        public ChannelDescription(byte[] data)
        {
            // The description is read with UTF-8 as the reader's string encoding; strings are
            // expected as length-prefixed, as BinaryReader.ReadString reads them.
            var reader = new BinaryReader(
                            new AdsStream(data),
                            System.Text.Encoding.UTF8);

            TargetPort = reader.ReadInt32();
            DataType = (Scope2DataType)reader.ReadUInt32();
            VariableSize = reader.ReadUInt32();

            FileHandle = reader.ReadInt32();
            SymbolBased = reader.ReadBoolean();
            IndexGroup = reader.ReadUInt32();
            IndexOffset = reader.ReadUInt32();
            UseOversampling = reader.ReadBoolean();
            OversamplingRate = reader.ReadUInt32();
            UseOversamplingSymbol = reader.ReadBoolean();
            UseOversamplingArray = reader.ReadBoolean();
            AdsSymbolName = reader.ReadString();

            UseTaskSampleTime = reader.ReadBoolean();
            IsArrayType = reader.ReadBoolean();

            ContextMask = reader.ReadInt32();
            UseTaskContext = reader.ReadBoolean();

            // Fields up to UseTaskContext are always present; everything after this point is read
            // only if enough bytes remain, so shorter buffers from older writers still load and
            // the skipped fields keep their initializer values ("none", "unknown", uint.MaxValue).
            if (reader.BaseStream.Length >= (reader.BaseStream.Position + sizeof(long) + sizeof(int)))
            {
                TimeOffset = reader.ReadInt64();
                ArrayLength = reader.ReadInt32();

                // 28 bytes is the minimum that must remain before DataAccessMode is read; with
                // fewer, DataAccess stays the default-constructed instance.
                if (reader.BaseStream.Length >= (reader.BaseStream.Position + 28))
                {
                    DataAccess = new DataAccessMode(reader);

                    // The whole block from DataBaseId through TriggerOnly is read unconditionally
                    // once 40 bytes remain, so this threshold only gates entry, not each field
                    // read inside it.
                    if (reader.BaseStream.Length >= (reader.BaseStream.Position + 40))
                    {
                        DataBaseId = reader.ReadUInt32();
                        DataBaseServerNetId = reader.ReadString();
                        DataBaseTable = reader.ReadString();
                        DataBaseSelect = reader.ReadString();
                        DataBaseColumn = reader.ReadString();
                        // The stream position is saved so the timestamp-column string can be
                        // rolled back when an older buffer has no such field and the bytes belong
                        // to DataBaseSampleTime instead.
                        long patch = reader.BaseStream.Position;
                        try
                        {
                            DataBaseTimestampColumn = reader.ReadString();
                            // An empty or null result is treated like a missing field: the
                            // exception jumps to the catch, which resets the position and keeps
                            // "none".
                            if (string.IsNullOrEmpty(DataBaseTimestampColumn))
                            {
                                throw new System.IO.EndOfStreamException("No valid string read => ld client version!");
                            }
                        }
                        catch (System.IO.EndOfStreamException)
                        {
                            // After the rewind the next read is DataBaseSampleTime, which is what
                            // an older buffer holds at this position.
                            DataBaseTimestampColumn="none";
                            reader.BaseStream.Position = patch;
                        }
                        DataBaseSampleTime = reader.ReadUInt32();
                        DataBaseRecords.Read(reader);

                        // Iot file
                        IotFileTarget = new IotFileTarget(reader);
                        IotFileSymbolName = reader.ReadString();
                        IotFileValueByteOffset = reader.ReadUInt32();

                        // MQTT
                        MqttTarget = new MqttTarget(reader, (DataAccess.Source == DataAccessMode.SourceType.Stream) && (DataAccess.Protocoll == DataAccessMode.ProtocollType.MQTT));

                        MqttSymbolName = reader.ReadString();
                        MqttValueByteOffset = reader.ReadUInt32();
                        MqttCmdTopic = reader.ReadString();

                        //=> OPUCA Info
                        OpcUaAddress = new OpcUaAddress(reader);
                        OpcUaSymbol = new OpcSymbol(reader);

                        //hmi image
                        reader.ReadBoolean();

                        //Analytics Source
                        SourceAdi = reader.ReadUInt32();
                        SourcePid = reader.ReadUInt32();
                        AnalyticsOutSymbolName = reader.ReadString();
                        TriggerOnly = reader.ReadBoolean();

                        // The SVD block is read only if more than 20 bytes remain (2+2 for two
                        // length-prefixed strings plus 4+4+4+4); the records container size is not
                        // included in this estimate.
                        if ( reader.BaseStream.Length > (reader.BaseStream.Position + 2 + 2 + 4 + 4 + 4 + 4 /*(c# string word = 2)*/))
                        {
                            SVDPath = reader.ReadString();
                            SVDFileHandle = reader.ReadInt32();
                            SVDSymbolName = reader.ReadString();
                            SVDRecords.Read(reader);
                            SVDArrayIndex = reader.ReadInt32();
                            SVDOrignalArrayLength = reader.ReadInt32();
                        }


                        // Each trailing field group below is optional and read only while bytes
                        // remain, in exactly the order ToAdsStream writes them; reordering either
                        // side shifts every later field.
                        if (reader.BaseStream.Length > reader.BaseStream.Position)
                        {
                            // MQTT only
                            MqttTarget.StreamTopic = reader.ReadString();
                            MqttTarget.StreamAlias = reader.ReadString();
                        }

                        if (reader.BaseStream.Length > reader.BaseStream.Position)
                        {
                            // MQTT only
                            MqttTarget.CycleTime = reader.ReadUInt64();
                        }

                        // The strict ">" means SVDSampleTime is read only when more than 4 bytes
                        // remain, so a buffer ending exactly after it leaves SVDSampleTime at 0.
                        if (reader.BaseStream.Length > reader.BaseStream.Position + 4)
                        {
                            SVDSampleTime = reader.ReadUInt32();
                        }

                        if (reader.BaseStream.Length >= (reader.BaseStream.Position + 1))
                        {
                            UTF8Encoding = reader.ReadBoolean();
                        }

                        if (reader.BaseStream.Length > reader.BaseStream.Position)
                        {
                            // SaveOption, ExternalFilePath and CompressionMode are read as one
                            // group once any byte remains; a buffer holding only part of this
                            // group would throw at end of stream.
                            SaveOption = (SaveOption)reader.ReadByte();
                            ExternalFilePath = reader.ReadString();
                            CompressionMode = (CompressionMode)reader.ReadByte();
                        }

                        if (reader.BaseStream.Length > reader.BaseStream.Position)
                        {
                            SVDXAdditionalPath = reader.ReadString();
                        }

                        if (reader.BaseStream.Length > reader.BaseStream.Position)
                        {
                            AdsPushSourceId = reader.ReadUInt32();
                        }




                    }
                }
            }

            // Closing the reader also closes the AdsStream wrapping the caller's array.
            reader.Close();

        }



        /********** ALY 1.x support *******/

        /// <summary>
        /// SVD File Target => ctor Data / Source / SVD
        /// </summary>
        public ChannelDescription(DataAccessMode DataAccess, string SymbolName, Scope2DataType DataType, uint VariableSize,
            TargetDefinitions.RecordsContainer Records,
            int SVDFileHandle, string SVDPath,
            int FileHandle, bool UseOversampling, uint OversamplingRate,
            uint sampleTime,string additionalPath,
            int ArrayIndex = 0, int OriginalArrayLength = 0,
            long TimeOffset = 0, int ArrayLength = 0, int contextMask=0) : this()
        {
            this.SVDSymbolName = SymbolName;
            this.DataType = DataType;
            this.SVDRecords = Records;
            this.SVDFileHandle = SVDFileHandle;
            this.SVDPath = SVDPath;
            this.TimeOffset = TimeOffset;
            this.ArrayLength = ArrayLength;
            this.DataAccess = DataAccess;
            this.VariableSize = VariableSize;
            this.FileHandle = FileHandle;
            this.IsArrayType = ArrayLength > 1;
            this.UseOversampling = UseOversampling;
            this.OversamplingRate = OversamplingRate;
            this.UseOversamplingArray = UseOversampling && this.IsArrayType;
            this.SVDOrignalArrayLength = OriginalArrayLength;
            this.SVDArrayIndex = ArrayIndex;
            this.SVDSampleTime = sampleTime;
            this.ContextMask = contextMask;

            this.SVDXAdditionalPath = additionalPath;
        }

        /// <summary>
        /// ADS push source
        /// </summary>
        public ChannelDescription(DataAccessMode DataAccess, uint PushSourceId, Scope2DataType DataType, uint VariableSize,
            int FileHandle, bool useTaskSampleTime, string SymbolName,
            bool UseOversampling, uint OversamplingRate,
            uint sampleTime, 
            long TimeOffset = 0, int ArrayLength = 0,
            bool UTF8Encoding = true) : this()
        {
            this.AdsSymbolName = SymbolName;
            this.AdsPushSourceId = PushSourceId;
            this.DataType = DataType;
            this.TimeOffset = TimeOffset;
            this.ArrayLength = ArrayLength;
            this.DataAccess = DataAccess;
            this.VariableSize = VariableSize;
            this.FileHandle = FileHandle;
            this.IsArrayType = ArrayLength > 1;
            this.UseOversampling = UseOversampling;
            this.OversamplingRate = OversamplingRate;
            this.UseOversamplingArray = UseOversampling && this.IsArrayType;
            this.UTF8Encoding = UTF8Encoding;
        }

        /// <summary>
        /// Returns the channel description as byte array
        /// </summary>
        public byte[] ToAdsBuffer()
        {
            using (AdsStream stream = this.ToAdsStream())
            {
                // GetBuffer returns the backing array of the size computed by GetBufferSize, not
                // trimmed to the bytes actually written.
                return stream.GetBuffer();
            }
        }

        /// <summary>
        /// Creates stream containing description
        /// </summary>
        public AdsStream ToAdsStream()
        {
            // The stream has a fixed capacity from GetBufferSize; any field written below that
            // GetBufferSize does not account for must fit within that estimate or the write fails
            // at the end of the stream.
            AdsStream data = new AdsStream(new byte[this.GetBufferSize()]);
            var writer = new BinaryWriter(data);

            // Write order is the wire format and must match the reading constructor field by
            // field, including the optional tail sections in the same order.
            writer.Write(TargetPort);
            writer.Write((uint)DataType);
            writer.Write(VariableSize);
            writer.Write(FileHandle);
            writer.Write(SymbolBased);
            writer.Write(IndexGroup);
            writer.Write(IndexOffset);
            writer.Write(UseOversampling);
            writer.Write(OversamplingRate);
            writer.Write(UseOversamplingSymbol);
            writer.Write(UseOversamplingArray);
            // Strings are written through ToByteArray, so their on-wire form must stay compatible
            // with BinaryReader.ReadString on the reading side.
            writer.Write(AdsSymbolName.ToByteArray());
            writer.Write(UseTaskSampleTime);
            writer.Write(IsArrayType);
            writer.Write(ContextMask);
            writer.Write(UseTaskContext);
            writer.Write(TimeOffset);
            writer.Write(ArrayLength);

            // data access mode
            DataAccess.Write(writer);
            // Database source
            writer.Write(DataBaseId);
            // DataBaseServerNetId is written here and read back here, but GetBufferSize does not
            // add its length, so a long value relies on slack elsewhere in the size estimate.
            writer.Write(DataBaseServerNetId.ToByteArray());
            writer.Write(DataBaseTable.ToByteArray());
            writer.Write(DataBaseSelect.ToByteArray());
            writer.Write(DataBaseColumn.ToByteArray());
            writer.Write(DataBaseTimestampColumn.ToByteArray());
            writer.Write(DataBaseSampleTime);
            DataBaseRecords.Write(writer);

            // Iot file source
            IotFileTarget.Write(writer);
            writer.Write(IotFileSymbolName.ToByteArray());
            writer.Write(IotFileValueByteOffset);

            // IOT Stream (Mqtt)
            MqttTarget.Write(writer);
            writer.Write(MqttSymbolName.ToByteArray());
            writer.Write(MqttValueByteOffset);
            writer.Write(MqttCmdTopic.ToByteArray());

            // OPC UA source
            OpcUaAddress.Write(writer);
            OpcUaSymbol.Write(writer);

            //hmi image
            writer.Write(DataType == Scope2DataType.IMAGE);

            // Analytics Source
            writer.Write(SourceAdi);
            writer.Write(SourcePid);
            writer.Write(AnalyticsOutSymbolName.ToByteArray());
            writer.Write(TriggerOnly);

            // SVD ======= >> File Source
            writer.Write(SVDPath.ToByteArray());
            writer.Write(SVDFileHandle);
            writer.Write(SVDSymbolName.ToByteArray());
            SVDRecords.Write(writer);
            writer.Write(SVDArrayIndex);
            writer.Write(SVDOrignalArrayLength);
            //  MQTT Topics

            writer.Write(MqttTarget.StreamTopic.ToByteArray());
            writer.Write(MqttTarget.StreamAlias.ToByteArray());
            writer.Write(MqttTarget.CycleTime);

            writer.Write(SVDSampleTime);

            writer.Write(UTF8Encoding);

            writer.Write((byte)SaveOption);
            writer.Write(ExternalFilePath.ToByteArray());
            writer.Write((byte)CompressionMode);

            writer.Write(SVDXAdditionalPath.ToByteArray());

            writer.Write(AdsPushSourceId);

            return data;
        }

        /// <summary>
        /// Calculates the bytesize of the ads stream
        /// </summary>
        public int GetBufferSize()
        {
            // Strings are sized at two bytes per ToByteArray byte, and the 13 bools are counted at
            // four bytes each, so the result is an upper estimate rather than an exact length;
            // ToAdsBuffer returns the whole array including any unused trailing zeros.
            return 2 * SVDPath.ToByteArray().Length + sizeof(int)
                + 2 * SVDSymbolName.ToByteArray().Length + sizeof(int)
                + 4 + 4  // int, int
                + 4      // uint
                + ((4 * 13) //bool x 13
                + 2 * (AdsSymbolName.ToByteArray().Length //Ads
                + DataBaseSelect.ToByteArray().Length // data base
                + DataBaseColumn.ToByteArray().Length
                + IotFileSymbolName.ToByteArray().Length // iot file
                + MqttSymbolName.ToByteArray().Length // mqtt
                + MqttCmdTopic.ToByteArray().Length
                + AnalyticsOutSymbolName.ToByteArray().Length) // analytics
                + sizeof(long) + sizeof(long))
                + DataAccessMode.Size
                + IotFileTarget.GetBufferSize()
                + MqttTarget.GetBufferSize()
                + OpcUaAddress.GetBufferSize()
                + OpcUaSymbol.GetBufferSize()
                + DataBaseRecords.GetBufferSize()
                + SVDRecords.GetBufferSize()
                + (sizeof(byte) + ExternalFilePath.ToByteArray().Length + sizeof(byte))
                + SVDXAdditionalPath.ToByteArray().Length
                + 4;
        }

        public int SVDArrayIndex { get; }

        public int SVDOrignalArrayLength { get; }

        public uint SVDSampleTime { get; }

        /// <summary>
        /// Save Option
        /// </summary>
        public SaveOption SaveOption;

        /// <summary>
        /// External save file
        /// </summary>
        public string ExternalFilePath;

        /// <summary>
        /// External save compression mode
        /// </summary>
        public CompressionMode CompressionMode;

        /// <summary>
        /// ADSPush source id we are listening to
        /// </summary>
        public uint AdsPushSourceId { get; }
    }
}
