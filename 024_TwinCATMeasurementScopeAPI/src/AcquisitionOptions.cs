/*
 * Exposes the scope's acquisition settings as one flat set of properties for a property grid. Each
 * getter and setter reads or writes straight through to the ScopeUserSettings.Instance singleton,
 * so nothing is stored here and every AcquisitionOptions object sees and changes the same
 * settings. The properties are grouped by the settings object they forward to: general
 * acquisition, ADS, OPC, MQTT, IoT file and database, and the ResourceCategory attributes follow
 * those groups. The resource attributes supply keys for the localized description, category and
 * display name. TypeConverter attributes control how some of the values are shown and parsed.
 */
namespace TwinCAT.Measurement.Scope.API
{
    using TwinCAT.Scope2.Communications;
    using System.ComponentModel;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API.Converter;

    /// <summary>
    /// A change made through any setter takes effect on the shared settings at once; this class has
    /// no commit or undo step.
    /// </summary>
    public class AcquisitionOptions
    {
        [ResourceDescription("AcquisitionOptions.SymbolComment"),
        ResourceCategory("Acquisition"),
        ResourceDisplayName("AcquisitionOptions.SymbolComment")]
        public string Comment
        {
            // The cast makes the access bind to the Comment member as declared on
            // MeasurementMemberBase, rather than to any member of that name declared on the
            // acquisition settings type.
            get { return ((MeasurementMemberBase)ScopeUserSettings.Instance.Acquisition).Comment; }
            set { ((MeasurementMemberBase)ScopeUserSettings.Instance.Acquisition).Comment = value; }
        }

        [ResourceDescription("AcquisitionOptions.Enabled"),
        ResourceCategory("Acquisition"),
        ResourceDisplayName("AcquisitionOptions.Enabled")]
        public bool Enabled
        {
            get { return ScopeUserSettings.Instance.Acquisition.Enabled; }
            set { ScopeUserSettings.Instance.Acquisition.Enabled = value; }
        }

        [ResourceDescription("AcquisitionOptions.UseLocalServer"),
        ResourceCategory("Acquisition"),
        ResourceDisplayName("AcquisitionOptions.UseLocalServer")]
        public bool UseLocalServer
        {
            get { return ScopeUserSettings.Instance.Acquisition.UseLocalServer; }
            set { ScopeUserSettings.Instance.Acquisition.UseLocalServer = value; }
        }

        [ResourceDescription("AcquisitionOptions.Data-Type"),
        ResourceCategory("Acquisition"),
        ResourceDisplayName("AcquisitionOptions.Data-Type")]
        public Scope2DataType SymbolDataType
        {
            get { return ScopeUserSettings.Instance.Acquisition.DataType; }
            set { ScopeUserSettings.Instance.Acquisition.DataType = value; }
        }

        /// <summary>
        /// SampleStateConverter governs how this bool is shown and parsed in the grid, so the text
        /// a user sees is not necessarily True or False.
        /// </summary>
        [ResourceDescription("AcquisitionOptions.SampleState"),
        ResourceCategory("Acquisition"),
        ResourceDisplayName("AcquisitionOptions.SampleState"),
        TypeConverter(typeof(SampleStateConverter))]
        public bool UseTaskSampleTime
        {
            get { return ScopeUserSettings.Instance.Acquisition.UseTaskSampleTime; }
            set { ScopeUserSettings.Instance.Acquisition.UseTaskSampleTime = value; }
        }

        [ResourceDescription("AcquisitionOptions.Symbolbased"),
        ResourceCategory("AdsAcquisition"),
        ResourceDisplayName("AcquisitionOptions.Symbolbased")]
        public bool Symbolbased
        {
            get { return ScopeUserSettings.Instance.AdsAcquisition.SymbolBased; }
            set { ScopeUserSettings.Instance.AdsAcquisition.SymbolBased = value; }
        }

        /// <summary>
        /// TimeSpanConverter4 handles display and parsing of the raw uint, and the same converter
        /// is used for every per-protocol sample time in this class.
        /// </summary>
        [ResourceDescription("AcquisitionOptions.SampleTime[ms]"),
        ResourceCategory("AdsAcquisition"),
        ResourceDisplayName("AcquisitionOptions.SampleTime[ms]"),
        TypeConverter(typeof(TimeSpanConverter4))]
        public uint AdsSampleTime
        {

            get { return ScopeUserSettings.Instance.AdsAcquisition.BaseSampleTime; }
            set { ScopeUserSettings.Instance.AdsAcquisition.BaseSampleTime = value; }
        }

        [ResourceDescription("AcquisitionOptions.TargetPort"),
        ResourceCategory("AdsAcquisition"),
        ResourceDisplayName("AcquisitionOptions.TargetPort")]
        public int TargetPorts
        {
            get { return ScopeUserSettings.Instance.AdsAcquisition.TargetPort; }
            set { ScopeUserSettings.Instance.AdsAcquisition.TargetPort = value; }
        }

        [ResourceDescription("AcquisitionOptions.SampleTime[ms]"),
        ResourceCategory("OpcAcquisition"),
        ResourceDisplayName("AcquisitionOptions.SampleTime[ms]"),
        TypeConverter(typeof(TimeSpanConverter4))]
        public uint OpcSampleTime
        {

            get { return ScopeUserSettings.Instance.OpcAcquisition.BaseSampleTime; }
            set { ScopeUserSettings.Instance.OpcAcquisition.BaseSampleTime = value; }
        }


        /// <summary>
        /// Browsable(false) hides this sample time and the next two from a property grid, but code
        /// can still read and write them like the visible ones.
        /// </summary>
        [ResourceDescription("AcquisitionOptions.SampleTime[ms]"),
        ResourceCategory("MqttAcquisition"),
        ResourceDisplayName("AcquisitionOptions.SampleTime[ms]"),
        TypeConverter(typeof(TimeSpanConverter4)),
        Browsable(false)]
        public uint MqttSampleTime
        {

            get { return ScopeUserSettings.Instance.MqttAcquisition.BaseSampleTime; }
            set { ScopeUserSettings.Instance.MqttAcquisition.BaseSampleTime = value; }
        }

        [ResourceDescription("AcquisitionOptions.SampleTime[ms]"),
        ResourceCategory("IotFileAcquisition"),
        ResourceDisplayName("AcquisitionOptions.SampleTime[ms]"),
        TypeConverter(typeof(TimeSpanConverter4)),
        Browsable(false)]
        public uint IotFileSampleTime
        {

            get { return ScopeUserSettings.Instance.IotFileAcquisition.BaseSampleTime; }
            set { ScopeUserSettings.Instance.IotFileAcquisition.BaseSampleTime = value; }
        }

        [ResourceDescription("AcquisitionOptions.SampleTime[ms]"),
        ResourceCategory("DbAcquisition"),
        ResourceDisplayName("AcquisitionOptions.SampleTime[ms]"),
        TypeConverter(typeof(TimeSpanConverter4)),
        Browsable(false)]
        public uint DbSampleTime
        {

            get { return ScopeUserSettings.Instance.DbAcquisition.BaseSampleTime; }
            set { ScopeUserSettings.Instance.DbAcquisition.BaseSampleTime = value; }
        }

        /// <summary>
        /// Only code in this assembly can create instances, and since the class holds no state,
        /// every instance behaves the same.
        /// </summary>
        internal AcquisitionOptions()
        {
        }

    }


}
