/*
 * Numbers the scope server's results as uint: NoError is 0, and the failures form one gapless run
 * from 161 to 230, so a new code appended at the end takes 231.
 */
namespace TwinCAT.Scope2.Communications
{
    public enum ScopeServerErrorCode : uint
    {
        NoError = 0,
        /// <summary>
        /// MinValue, 160, sits one below the first named failure, UnknownError at 161.
        /// </summary>
        MinValue = 160,
        UnknownError = 161,
        ClientNotFound = 162,
        UnknownIndication = 163,
        RequestTimeout = 164,
        SymbolversionChanged = 165,
        /// <summary>
        /// 166 to 171 cover ADS responses and 174 to 179 ADS confirmations, one each for read,
        /// write, read-write, add and delete device notification, and read state.
        /// </summary>
        ReadResponseError = 166,
        WriteResponseError = 167,
        AddDevNotificationResponseError = 168,
        DelDevNotificationResponseError = 169,
        ReadStateResponseError = 170,
        ReadWriteResponseError = 171,
        ServerInqueueOverflow = 172,
        SVDFileException = 173,
        ReadConfirmationError = 174,
        WriteConfirmationError = 175,
        ReadWriteConfirmationError = 176,
        AddDeviceNotificationConfirmationError = 177,
        DelDeviceNotificationConfirmationError = 178,
        ReadStateConfirmationError = 179,
        StatusNotificationFailed = 180,
        TimeoutOnStartRun = 181,
        InvalidStopTime = 182,
        InvalidDataFile = 183,
        FileNotFound = 184,
        InvalidConfigFile = 185,
        NetIdNotLocal = 186,
        SymbolNameNotFound = 187,
        InvalidDataTypeId = 188,
        InvalidConnectionParameter = 189,
        InvalidSampleTime = 190,
        InvalidIndexGroup = 191,
        InvalidIndexOffset = 192,
        TargetPortNotFound = 193,
        ServerOutOffMemory = 194,
        WorkfolderNotFound = 195,
        TimeoutOnConnectVariable = 196,
        /// <summary>
        /// 197 to 212 cover arrays, file access, trigger links, additional records, licence and
        /// program level, input types, targets, the recorder and export.
        /// </summary>
        ArrayTypeIsNotSupported = 197,
        FileAccessError = 198,
        TriggerGroupStillConnected = 199,
        TargetChannelNotFoundInTriggerGroup = 200,
        SingleTriggerStillConnected = 201,
        AdditionalRecordNotFound = 202,
        AdditionalRecordStillExists = 203,
        InvalidLicence = 204,
        InvalidProgramLevel = 205,
        ReceiveDeviceNotificationError = 206,
        InputTypeNotSupported = 207,
        TargetNotConnected = 208 ,
        RecorderIsEmpty = 209,
        RecorderError = 210,
        ExportAllreadyStarted = 211,
        ExportStoreNotReady = 212,
        /// <summary>
        /// 213 to 216 are OPC trust, connect, credential and sample time errors; 227 adds a bad
        /// channel.
        /// </summary>
        OpcServerNotTrusted = 213,
        OpcErrorOnConnect = 214,
        OpcWrongCredentials = 215,
        OpcWrongRevisedSampleTime = 216,
        ClientStillConnected = 217,
        ChannelTimeDivergence = 218,
        /// <summary>
        /// 219 to 226 cover MQTT topics, records, streams, host, password, authorisation,
        /// connection and symbols.
        /// </summary>
        MqttTopicNotFound = 219,
        MqttRecordNotFound = 220,
        MqttStreamNotFound = 221,
        MqttHostNotFound = 222,
        MqttInvaldiPass = 223,
        MqttNotAuthorized = 224,
        MqttNotConnected = 225,
        MqttSymbolNotFound = 226,
        OpcBadChannel = 227,
        /// <summary>
        /// 228 to 230 report failed analytics parameter writes, module resets and recordings.
        /// </summary>
        AnalyticsWriteParameterFailed = 228,
        AnalyticsResetModulesFailed = 229,
        AnalyticsRecordFailed = 230,
    }
}
