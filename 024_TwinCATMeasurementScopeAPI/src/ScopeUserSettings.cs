using System;
using System.Collections.Generic;
using System.IO;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Measurement.ProjectBase;
using TriggerGroup = TwinCAT.Measurement.Scope.API.Model.TriggerGroup;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Process-wide holder of the user's default members. Each member is built on first access from
    /// a file in ScopeProjectBase.ScopeUserSettingsFolder, and Save writes back only those marked
    /// as changed.
    /// </summary>
    public class ScopeUserSettings
    {
		/// <summary>
		/// While true, every lazy getter returns its current field without building anything. Save
		/// therefore sees only members that were already loaded, and reading a property during Save
		/// never creates or loads one.
		/// </summary>
		private bool IsSaving;

		/// <summary>
		/// One lock is shared by all member getters. The combined Chart and Acquisition getters
		/// call other getters while holding it, which works because a Monitor lock can be
		/// re-entered by the same thread.
		/// </summary>
		object MemberSyncRoot = new object();

        private ScopeProject? _ScopeProject;
        private YTChart? _YTChart;
        private XYChart? _XYChart;
        private ArrayBarChart? _ArrayBarChart;
        private BarChart? _BarChart;
        private DigitalChart? _DigitalChart;
        private Chart? _Chart;
        private ChartStyle? _ChartStyle;
        private ChartMenuStyle? _ChartMenuStyle;
        private ChartZoomStyle? _ChartZoomStyle;
        private AxisGroup? _AxisGroup;
        private MarkerControlStyle? _MarkerControlStyle;
        private AspectRatioScalingStyle? _AspectRatioScalingStyle;
        private ValueAxis? _ValueAxis;
        private TimeAxis? _TimeAxis;
        private IndexAxis? _IndexAxis;
        private AxisStyle? _AxisStyle;
        private Channel? _Channel;
        private ChannelStyle? _ChannelStyle;
        private SeriesStyle? _SeriesStyle;
        private AcquisitionInterpreter? _AcquisitionInterpreter;
        private DbAcquisition? _DbAcquisition;
        private MqttAcquisition? _MqttAcquisition;
        private IotFileAcquisition? _IotFileAcquisition;
        private OpcAcquisition? _OpcAcquisition;
        private AdsPushAcquisition? _AdsPushAcquisition;
        private AdsAcquisition? _AdsAcquisition;
        private Acquisition? _Acquisition;

        private ScopeUserSettings()
        {
        }

        /// <summary>
        /// Drops every cached member so the next access reloads it from its file. Unsaved edits are
        /// lost unless SaveBefore is true, so Save has to run before the fields are nulled.
        /// </summary>
        public void Invalidate(bool SaveBefore = false)
        {
            if (SaveBefore)
            {
                Save();
            }
            // The project is disposed, not just dropped, because it is the only member here
            // released that way.
            _ScopeProject?.Dispose();
            _ScopeProject = null;

            _YTChart = null;
            _XYChart = null;
            _ArrayBarChart = null;
            _DigitalChart = null;
            _BarChart = null;
            _Chart = null;
            _AxisGroup = null;
            _ValueAxis = null;
            _IndexAxis = null;
            _TimeAxis = null;
            _AxisStyle = null;
            _Channel = null;
            _ChannelStyle = null;
            _SeriesStyle = null;

            _AcquisitionInterpreter = null;
            _AdsAcquisition = null;
            _DbAcquisition = null;
            _OpcAcquisition = null;
            _MqttAcquisition = null;
            _IotFileAcquisition = null;
            _AdsPushAcquisition = null;
            _Acquisition = null;

            _GeneralOptionsMember = null;
            _ReportOptionMember = null;
        }

        /// <summary>
        /// Writes each loaded member that has UnsavedChanges to "&lt;folder&gt;\&lt;property
        /// name&gt;&lt;Suffix&gt;". For example, a changed YTChart goes to "YTChart" plus the
        /// YTChart Suffix, which is the same name its getter reads from.
        /// </summary>
        public void Save()
        {
            try
            {
                // The folder may be missing on first use or after a failed reset, and the files
                // below are created inside it.
                if (!Directory.Exists(ScopeProjectBase.ScopeUserSettingsFolder))
                {
                    Directory.CreateDirectory(ScopeProjectBase.ScopeUserSettingsFolder);
                }
                // Set before the reflection loop, so that p.GetValue below reads existing fields
                // instead of starting lazy loads. It is cleared in finally so the getters work
                // again even if a write throws.
                IsSaving = true;
                // NonPublic is needed because most member properties are internal. The property
                // name doubles as the file name, so renaming a property orphans its saved file.
                foreach (var p in this.GetType().GetProperties(System.Reflection.BindingFlags.Public |
                                       System.Reflection.BindingFlags.NonPublic |
                                       System.Reflection.BindingFlags.Instance))
                {
                    // Chart and Acquisition are combined views that pass their values on to the
                    // individual kinds. Those kinds are saved under their own names, and the
                    // combined ones must never get a file.
                    if (p.Name == nameof(Chart))
                        continue;
                    if (p.Name == nameof(Acquisition))
                        continue;
                    // Any property whose name starts with an underscore is skipped and never
                    // saved.
                    if (p.Name.StartsWith("_"))
                        continue;
                    // Only members derived from MeasurementMemberBase can be written. The option
                    // helper properties of other types fall through here.
                    if (p.PropertyType.IsSubclassOf(typeof(MeasurementMemberBase)))
                    {
                        MeasurementMemberBase? mm = p.GetValue(this) as MeasurementMemberBase;
                        // A null value means the member was never loaded in this session, so there
                        // is nothing to write.
                        if (mm != null)
                        {
                            if (mm.UnsavedChanges)
                            {
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, p.Name) + mm.Suffix;
                                // The file is created empty first and its handle released at once,
                                // so SaveToFile always has an existing file to write to.
                                if (!File.Exists(filename))
                                {
                                    File.Create(filename).Dispose();
                                }
                                mm.SaveToFile(filename);
                            }
                        }
                    }
                }
            }
            finally
            {
                IsSaving = false;
            }
        }

        /// <summary>
        /// Discards all in-memory members without saving them, then replaces the settings folder
        /// with an empty one. Every member then comes back with built-in defaults on its next
        /// access.
        /// </summary>
        public void ResetToDefault()
        {
            // Invalidate runs first so no cached member can write old values back into the folder
            // after it is cleared.
            this.Invalidate(false);

            var di = new DirectoryInfo(ScopeProjectBase.ScopeUserSettingsFolder);
            if(di.Exists)
            {
                // Recursive, because the folder holds one file per saved member and possibly other
                // content. A file still open elsewhere makes this throw.
                di.Delete(recursive: true);                
            }
            // The folder is recreated so that later Save and File.Exists calls find a valid
            // directory.
            di.Create();
        }

        /// <summary>
        /// Lazily built project defaults, using the same pattern as every file-backed getter below.
        /// It checks outside the lock, then again inside it, so only one thread builds the member.
        /// </summary>
        internal ScopeProject? ScopeProject
        {
            get
            {
                if (_ScopeProject is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_ScopeProject is null)
                        {
                            // UseUserSettings and InitUserSettings are static and shared by the
                            // whole process. They are switched only for the construction and file
                            // load, and restored in finally so a failing SetFromFile cannot leave
                            // them changed.
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _ScopeProject = new();
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(ScopeProject)) + this._ScopeProject.Suffix;
                                // A missing file is normal; the member then keeps its constructor
                                // defaults.
                                if (File.Exists(filename))
                                {
                                    _ScopeProject.SetFromFile(filename);
                                }
                                // Values loaded from the file, or left as defaults, are not
                                // changes. Without this reset, the next Save would rewrite every
                                // member that was merely read.
                                _ScopeProject.UnsavedChanges = false;
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _ScopeProject;
            }
        }

        internal YTChart? YTChart
        {
            get
            {
                if (_YTChart is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_YTChart is null)
                        {
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _YTChart = new();
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(YTChart)) + this._YTChart.Suffix;
                                if (File.Exists(filename))
                                {
                                    _YTChart.SetFromFile(filename);
                                }
                                _YTChart.UnsavedChanges = false;
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _YTChart;
            }
        }

        internal XYChart? XYChart
        {
            get
            {
                if (_XYChart is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_XYChart is null)
                        {
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _XYChart = new();
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(XYChart)) + this._XYChart.Suffix;
                                if (File.Exists(filename))
                                {
                                    _XYChart.SetFromFile(filename);
                                }
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _XYChart;
            }
        }

        internal ArrayBarChart? ArrayBarChart
        {
            get
            {
                if (_ArrayBarChart is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_ArrayBarChart is null)
                        {
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _ArrayBarChart = new();
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(ArrayBarChart)) + this._ArrayBarChart.Suffix;
                                if (File.Exists(filename))
                                {
                                    _ArrayBarChart.SetFromFile(filename);
                                }
                                _ArrayBarChart.UnsavedChanges = false;
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _ArrayBarChart;
            }
        }

        internal BarChart? BarChart
        {
            get
            {
                if (_BarChart is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_BarChart is null)
                        {
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _BarChart = new();
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(BarChart)) + this._BarChart.Suffix;
                                if (File.Exists(filename))
                                {
                                    _BarChart.SetFromFile(filename);
                                }
                                _BarChart.UnsavedChanges = false;
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _BarChart;
            }
        }

        internal DigitalChart? DigitalChart
        {
            get
            {
                if (_DigitalChart is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_DigitalChart is null)
                        {
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _DigitalChart = new();
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(DigitalChart)) + this._DigitalChart.Suffix;
                                if (File.Exists(filename))
                                {
                                    _DigitalChart.SetFromFile(filename);
                                }
                                _DigitalChart.UnsavedChanges = false;
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _DigitalChart;
            }
        }

        /// <summary>
        /// Combined chart defaults. Setting Comment, DefaultDisplayWidth or AutoStart here passes
        /// the value on to the YT, XY, array-bar and bar chart defaults. Any other property changes
        /// only this object, which Save never writes.
        /// </summary>
        internal Chart? Chart
        {
			get
			{
				if (_Chart is null && !this.IsSaving)
				{
					lock (MemberSyncRoot)
					{
                        // The four chart getters are called inside this lock, so each one loads
                        // its own file before the combined view copies the first one's values.
                        if (_Chart is null)
						{
							// skip save to file
							_Chart = new SettingsChart(new List<Chart>() { this.YTChart, this.XYChart, this.ArrayBarChart, this.BarChart });
						}
					}
				}
				return _Chart;
            }
        }


        internal ChartStyle? ChartStyle
        {
            get
            {
                if (_ChartStyle is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_ChartStyle is null)
                        {
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _ChartStyle = new();
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(ChartStyle)) + this._ChartStyle.Suffix;
                                if (File.Exists(filename))
                                {
                                    _ChartStyle.SetFromFile(filename);
                                }
                                _ChartStyle.UnsavedChanges = false;
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _ChartStyle;
            }
        }

        internal ChartMenuStyle? ChartMenuStyle
        {
            get
            {
                if (_ChartMenuStyle is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_ChartMenuStyle is null)
                        {
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _ChartMenuStyle = new();
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(ChartMenuStyle)) + this._ChartMenuStyle.Suffix;
                                if (File.Exists(filename))
                                {
                                    _ChartMenuStyle.SetFromFile(filename);
                                }
                                _ChartMenuStyle.UnsavedChanges = false;
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _ChartMenuStyle;
            }
        }

        internal ChartZoomStyle? ChartZoomStyle
        {
            get
            {
                if (_ChartZoomStyle is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_ChartZoomStyle is null)
                        {
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _ChartZoomStyle = new();
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(ChartZoomStyle)) + this._ChartZoomStyle.Suffix;
                                if (File.Exists(filename))
                                {
                                    _ChartZoomStyle.SetFromFile(filename);
                                }
                                _ChartZoomStyle.UnsavedChanges = false;
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _ChartZoomStyle;
            }
        }

        internal AxisGroup? AxisGroup
        {
            get
            {
                if (_AxisGroup is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_AxisGroup is null)
                        {
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _AxisGroup = new();
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(AxisGroup)) + this._AxisGroup.Suffix;
                                if (File.Exists(filename))
                                {
                                    _AxisGroup.SetFromFile(filename);
                                }
                                _AxisGroup.UnsavedChanges = false;
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _AxisGroup;
            }
        }

        internal MarkerControlStyle? MarkerControlStyle
        {
            get
            {
                if (_MarkerControlStyle is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_MarkerControlStyle is null)
                        {
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _MarkerControlStyle = new();
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(MarkerControlStyle)) + this._MarkerControlStyle.Suffix;
                                if (File.Exists(filename))
                                {
                                    _MarkerControlStyle.SetFromFile(filename);
                                }
                                _MarkerControlStyle.UnsavedChanges = false;
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _MarkerControlStyle;
            }
        }

        internal AspectRatioScalingStyle? AspectRatioScalingStyle
        {
            get
            {
                if (_AspectRatioScalingStyle is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_AspectRatioScalingStyle is null)
                        {
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _AspectRatioScalingStyle = new();
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(AspectRatioScalingStyle)) + this._AspectRatioScalingStyle.Suffix;
                                if (File.Exists(filename))
                                {
                                    _AspectRatioScalingStyle.SetFromFile(filename);
                                }
                                _AspectRatioScalingStyle.UnsavedChanges = false;
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _AspectRatioScalingStyle;
            }
        }

        internal ValueAxis? ValueAxis
        {
            get
            {
                if (_ValueAxis is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_ValueAxis is null)
                        {
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _ValueAxis = new();
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(ValueAxis)) + this._ValueAxis.Suffix;
                                if (File.Exists(filename))
                                {
                                    _ValueAxis.SetFromFile(filename);
                                }
                                // An axis loaded from an older or empty file may have no Style.
                                // One is added so callers can rely on Style being set, and this
                                // happens before the UnsavedChanges reset so the addition itself
                                // is not counted as a change.
                                if (_ValueAxis.Style is null)
                                {
                                    _ValueAxis.AddMember(new AxisStyle());
                                }
                                _ValueAxis.UnsavedChanges = false;
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _ValueAxis;
            }
        }

        internal TimeAxis? TimeAxis
        {
            get
            {
                if (_TimeAxis is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_TimeAxis is null)
                        {
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _TimeAxis = new();
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(TimeAxis)) + this._TimeAxis.Suffix;
                                if (File.Exists(filename))
                                {
                                    _TimeAxis.SetFromFile(filename);
                                }
                                if (_TimeAxis.Style is null)
                                {
                                    _TimeAxis.AddMember(new AxisStyle());
                                }
                                _TimeAxis.UnsavedChanges = false;
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _TimeAxis;
            }
        }

        internal IndexAxis? IndexAxis
        {
            get
            {
                if (_IndexAxis is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_IndexAxis is null)
                        {
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _IndexAxis = new();
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(IndexAxis)) + this._IndexAxis.Suffix;
                                if (File.Exists(filename))
                                {
                                    _IndexAxis.SetFromFile(filename);
                                }
                                if (_IndexAxis.Style is null)
                                {
                                    _IndexAxis.AddMember(new AxisStyle());
                                }
                                _IndexAxis.UnsavedChanges = false;
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _IndexAxis;
            }
        }

        internal AxisStyle? AxisStyle
        {
            get
            {
                if (_AxisStyle is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_AxisStyle is null)
                        {
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _AxisStyle = new();
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(AxisStyle)) + this._AxisStyle.Suffix;
                                if (File.Exists(filename))
                                {
                                    _AxisStyle.SetFromFile(filename);
                                }
                                _AxisStyle.UnsavedChanges = false;
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _AxisStyle;
            }
        }

        internal Channel? Channel
        {
            get
            {
                if (_Channel is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_Channel is null)
                        {
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _Channel = new();
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(Channel)) + this._Channel.Suffix;
                                if (File.Exists(filename))
                                {
                                    _Channel.SetFromFile(filename);
                                }
                                _Channel.UnsavedChanges = false;
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _Channel;
            }
        }

        internal ChannelStyle? ChannelStyle
        {
            get
            {
                if (_ChannelStyle is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_ChannelStyle is null)
                        {
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _ChannelStyle = new();
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(ChannelStyle)) + this._ChannelStyle.Suffix;
                                if (File.Exists(filename))
                                {
                                    _ChannelStyle.SetFromFile(filename);
                                }
                                _ChannelStyle.UnsavedChanges = false;
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _ChannelStyle;
            }
        }

        internal SeriesStyle? SeriesStyle
        {
            get
            {
                if (_SeriesStyle is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_SeriesStyle is null)
                        {
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _SeriesStyle = new();
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(SeriesStyle)) + this._SeriesStyle.Suffix;
                                if (File.Exists(filename))
                                {
                                    _SeriesStyle.SetFromFile(filename);
                                }
                                _SeriesStyle.UnsavedChanges = false;
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _SeriesStyle;
            }
        }

        internal AcquisitionInterpreter? AcquisitionInterpreter
        {
            get
            {
                if (_AcquisitionInterpreter is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_AcquisitionInterpreter is null)
                        {
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _AcquisitionInterpreter = new();
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(AcquisitionInterpreter)) + this._AcquisitionInterpreter.Suffix;
                                if (File.Exists(filename))
                                {
                                    _AcquisitionInterpreter.SetFromFile(filename);
                                }
                                _AcquisitionInterpreter.UnsavedChanges = false;
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _AcquisitionInterpreter;
            }
        }

        internal DbAcquisition? DbAcquisition
        {
            get
            {
                if (_DbAcquisition is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_DbAcquisition is null)
                        {
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _DbAcquisition = new();
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(DbAcquisition)) + this._DbAcquisition.Suffix;
                                if (File.Exists(filename))
                                {
                                    _DbAcquisition.SetFromFile(filename);
                                }
                                _DbAcquisition.UnsavedChanges = false;
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _DbAcquisition;
            }
        }

        internal MqttAcquisition? MqttAcquisition
        {
            get
            {
                if (_MqttAcquisition is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_MqttAcquisition is null)
                        {
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _MqttAcquisition = new();
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(MqttAcquisition)) + this._MqttAcquisition.Suffix;
                                if (File.Exists(filename))
                                {
                                    _MqttAcquisition.SetFromFile(filename);
                                }
                                _MqttAcquisition.UnsavedChanges = false;
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _MqttAcquisition;
            }
        }

        internal IotFileAcquisition? IotFileAcquisition
        {
            get
            {
                if (_IotFileAcquisition is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_IotFileAcquisition is null)
                        {
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _IotFileAcquisition = new();
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(IotFileAcquisition)) + this._IotFileAcquisition.Suffix;
                                if (File.Exists(filename))
                                {
                                    _IotFileAcquisition.SetFromFile(filename);
                                }
                                _IotFileAcquisition.UnsavedChanges = false;
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _IotFileAcquisition;
            }
        }

        internal OpcAcquisition? OpcAcquisition
        {
            get
            {
                if (_OpcAcquisition is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_OpcAcquisition is null)
                        {
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _OpcAcquisition = new();
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(OpcAcquisition)) + this._OpcAcquisition.Suffix;
                                if (File.Exists(filename))
                                {
                                    _OpcAcquisition.SetFromFile(filename);
                                }
                                _OpcAcquisition.UnsavedChanges = false;
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _OpcAcquisition;
            }
        }

        internal AdsPushAcquisition? AdsPushAcquisition
        {
            get
            {
                if (_AdsPushAcquisition is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_AdsPushAcquisition is null)
                        {
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _AdsPushAcquisition = new();
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(AdsPushAcquisition)) + this._AdsPushAcquisition.Suffix;
                                if (File.Exists(filename))
                                {
                                    _AdsPushAcquisition.SetFromFile(filename);
                                }
                                _AdsPushAcquisition.UnsavedChanges = false;
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _AdsPushAcquisition;
            }
        }

        internal AdsAcquisition? AdsAcquisition
        {
            get
            {
                if (_AdsAcquisition is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_AdsAcquisition is null)
                        {
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _AdsAcquisition = new();
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(AdsAcquisition)) + this._AdsAcquisition.Suffix;
                                if (File.Exists(filename))
                                {
                                    _AdsAcquisition.SetFromFile(filename);
                                }
                                _AdsAcquisition.UnsavedChanges = false;
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _AdsAcquisition;
            }
        }

        /// <summary>
        /// Combined acquisition defaults. Comment, Enabled, UseLocalServer, DataType,
        /// UseTaskSampleTime and BaseSampleTime are passed on to the ADS, OPC and database
        /// acquisition defaults, which are the only ones saved.
        /// </summary>
        internal Acquisition? Acquisition
        {
			get
			{
				if (_Acquisition is null && !this.IsSaving)
				{
					lock (MemberSyncRoot)
					{
						if (_Acquisition is null)
						{
							// skip save to file
							_Acquisition = new SettingsAcquisition(new List<Acquisition>() { this.AdsAcquisition, this.OpcAcquisition, this.DbAcquisition, });
						}
					}
				}
				return _Acquisition;
            }
        }
 
 
        private GeneralOptionsMember? _GeneralOptionsMember;
        public GeneralOptionsMember? GeneralOptionsMember
        {
            get
            {
                if (_GeneralOptionsMember is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_GeneralOptionsMember is null)
                        {
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _GeneralOptionsMember = new();
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(GeneralOptionsMember)) + this._GeneralOptionsMember.Suffix;
                                if (File.Exists(filename))
                                {
                                    _GeneralOptionsMember.SetFromFile(filename);
                                }
                                _GeneralOptionsMember.UnsavedChanges = false;
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _GeneralOptionsMember;
            }
        }

        private ReportOptionMember? _ReportOptionMember;
        public ReportOptionMember? ReportOptionMember
        {
            get
            {
                if (_ReportOptionMember is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_ReportOptionMember is null)
                        {
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _ReportOptionMember = new();
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(ReportOptionMember)) + this._ReportOptionMember.Suffix;
                                if (File.Exists(filename))
                                {
                                    _ReportOptionMember.SetFromFile(filename);
                                }
                                _ReportOptionMember.UnsavedChanges = false;
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _ReportOptionMember;
            }
        }


        /// <summary>
        /// Single shared settings object, created on first access with double-checked locking. The
        /// constructor is private, so this is the only way to get one.
        /// </summary>
        public static ScopeUserSettings Instance
        {
            get
            {
                if (_Instance == null)
                {
                    lock (InstanceSyncRoot)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new ScopeUserSettings();
                        }
                    }
                }
                return _Instance;
            }
        }
        private static object InstanceSyncRoot = new object();
        private static ScopeUserSettings? _Instance;


        /// <summary>
        /// Option helpers are created on first use without locking or file access. Save skips them
        /// unless their type derives from MeasurementMemberBase.
        /// </summary>
        public ScopeProjectOptions ScopeOptions
        {
            get
            {
                if (_ScopeOptions is null)
                {
                    _ScopeOptions = new ScopeProjectOptions();
                }
                return _ScopeOptions;
            }
        }
        private ScopeProjectOptions? _ScopeOptions;


        public ChartOptions ChartOptions
        {
            get
            {
                if (_ChartOptions is null)
                {
                    _ChartOptions = new ChartOptions();
                }
                return _ChartOptions;
            }
        }
        private ChartOptions? _ChartOptions;

        public AxisOptions AxisOptions
        {
            get
            {
                if (_AxisOptions is null)
                {
                    _AxisOptions = new AxisOptions();
                }
                return _AxisOptions;
            }
        }
        private AxisOptions? _AxisOptions;

        public ChannelOptions ChannelOptions
        {
            get
            {
                if (_ChannelOptions is null)
                {
                    _ChannelOptions = new ChannelOptions();
                }
                return _ChannelOptions;
            }
        }
        private ChannelOptions? _ChannelOptions;

        public AcquisitionOptions AcquisitionOptions
        {
            get
            {
                if (_AcquisitionOptions is null)
                {
                    _AcquisitionOptions = new AcquisitionOptions();
                }
                return _AcquisitionOptions;
            }
        }
        private AcquisitionOptions? _AcquisitionOptions;

        public GeneralOptions GeneralOptions
        {
            get
            {
                if (_GeneralOptions is null)
                {
                    _GeneralOptions = new GeneralOptions();
                }
                return _GeneralOptions;
            }
        }
        private GeneralOptions? _GeneralOptions;

        public TimeMarker? Marker
        {
            get
            {
                if (_Marker is null && !this.IsSaving)
                {
                    lock (MemberSyncRoot)
                    {
                        if (_Marker is null)
                        {
                            var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                            var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                            ScopeProjectBase.UseUserSettings = false;
                            ScopeProjectBase.InitUserSettings = true;
                            try
                            {
                                _Marker = new();
                                // The file name comes from the property name "Marker", not from
                                // the type name TimeMarker.
                                string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(Marker)) + this._Marker.Suffix;
                                if (File.Exists(filename))
                                {
                                    _Marker.SetFromFile(filename);
                                }
                                _Marker.UnsavedChanges = false;
                            }
                            finally
                            {
                                ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                                ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                            }
                        }
                    }
                }
                return _Marker;
            }
        }
        private TimeMarker? _Marker;

        public ImageStreamStyle? ImageStreamStyle
        {
            get
            {
                if (_ImageStreamStyle is null && !this.IsSaving)
                {
                    var orgUseUserSettings = ScopeProjectBase.UseUserSettings;
                    var orgInitUserSettings = ScopeProjectBase.InitUserSettings;
                    ScopeProjectBase.UseUserSettings = false;
                    ScopeProjectBase.InitUserSettings = true;
                    try
                    {
                        _ImageStreamStyle = new();
                        string filename = System.IO.Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, nameof(ImageStreamStyle)) + this._ImageStreamStyle.Suffix;
                        if (File.Exists(filename))
                        {
                            _ImageStreamStyle.SetFromFile(filename);
                        }
                        _ImageStreamStyle.UnsavedChanges = false;
                    }
                    finally
                    {
                        ScopeProjectBase.UseUserSettings = orgUseUserSettings;
                        ScopeProjectBase.InitUserSettings = orgInitUserSettings;
                    }
                }
                return _ImageStreamStyle;
            }
        }
        private ImageStreamStyle? _ImageStreamStyle;

        public ImageStreamStyleOptions ImageStreamStyleOptions
        {
            get
            {
                if (_ImageStreamStyleOptions is null)
                {
                    _ImageStreamStyleOptions = new ImageStreamStyleOptions();
                }
                return _ImageStreamStyleOptions;
            }
        }
        private ImageStreamStyleOptions? _ImageStreamStyleOptions;

        /// <summary>
        /// Chart used only as an editor for shared defaults. It copies the first chart's values and
        /// passes the three shared properties on to every chart in the list. Display operations
        /// throw NotSupportedException because it is never shown.
        /// </summary>
        private class SettingsChart : Chart
        {
            private readonly List<Chart> _Charts;
            /// <summary>
            /// The list must hold at least one element, since index 0 supplies the starting values.
            /// </summary>
            public SettingsChart(List<Chart> Charts)
            {
                // These assignments run while _Charts is still null, so the change handlers below
                // skip passing values on. The null checks are what keep this from throwing.
                this.Comment = Charts[0].Comment;
                this.DefaultDisplayWidth = Charts[0].DefaultDisplayWidth;
                this.AutoStart = Charts[0].AutoStart;
                // The list is kept as given, so charts added to it later also receive changes.
                this._Charts = Charts;
            }

            /// <summary>
            /// Each chart's own setter marks that chart as changed, so the next Save writes it to
            /// its own file.
            /// </summary>
            protected override void OnCommentChanged() 
            {
                if(this._Charts is not null)
                {
                    foreach (Chart c in this._Charts)
                    {
                        c.Comment = this.Comment;
                    }
                }
                base.OnCommentChanged();
			}
            protected internal override void OnDefaultDisplayWidthChanged() 
            {
                if (this._Charts is not null)
                {
                    foreach (Chart c in this._Charts)
                    {
                        c.DefaultDisplayWidth = this.DefaultDisplayWidth;
                    }
                }
                base.OnDefaultDisplayWidthChanged(); 
            }
            protected internal override void OnAutoStartChanged()
            {
                if (this._Charts is not null)
                {
                    foreach (Chart c in this._Charts)
                    {
                        c.AutoStart = this.AutoStart;
                    }
                }
                base.OnAutoStartChanged();
            }

            protected override ButtonsEnabled MasterButtons { get => throw new NotSupportedException(); }
            protected override ButtonsEnabled Buttons { get => throw new NotSupportedException(); }
            /// <summary>
            /// Reported as never connected, so nothing treats this object as a live chart.
            /// </summary>
            public override Boolean Connected { get => false; }
            public override ChartType ChartType { get => throw new NotSupportedException(); }
            protected override void AddDataToChannel(DisplayFrameEventArgs.ChannelFrame frame, Direction direction, Boolean clearDisplay, Int64 displayStartTime, Int64 displayEndTime, Channel channel)
            {
                throw new NotSupportedException();
            }
            protected override void AddDataToChannelLayer(DisplayFrameEventArgs.ChannelFrame frame, Direction direction, Boolean clearDisplay, Int64 displayStartTime, Int64 displayEndTime, ChannelLayer channelLayer)
            {
                throw new NotSupportedException();
            }
            protected override Int64 SetDisplayWidth(DisplayGroup displayGroup)
            {
                throw new NotSupportedException();
            }
            /// <summary>
            /// Always succeeds, so any channel can be attached to the combined defaults without
            /// chart-type checks.
            /// </summary>
            protected internal override Boolean TryValidate(Channel ch)
            {
                return true;
            }
            public override void Scroll(Direction direction, Int64 shifttime)
            {
                throw new NotSupportedException();
            }
            public override void RenewDisplay()
            {
                throw new NotSupportedException();
            }
            /// <summary>
            /// Left empty instead of throwing, so callers that refresh every chart do not fail on
            /// this one.
            /// </summary>
            public override void GetDisplay()
            {
            }
            public override System.Tuple<Int64, Object> GetAcquisitionData(Int64 timestamp, Acquisition acquisition)
            {
                throw new NotSupportedException();
            }
            public override void HighlightTriggerGroup(TriggerGroup triggerGroup)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Acquisition used only as an editor for shared defaults. It copies six values from the
        /// first acquisition and passes each later change on to all of them. Description and _Check
        /// throw because it never acquires data.
        /// </summary>
        private class SettingsAcquisition : Acquisition 
        {
            private readonly List<Acquisition> _Acquisitions;
            /// <summary>
            /// The list must be non-empty. During the assignments below _Acquisitions is still
            /// null, so the handlers do not pass the initial values back to the acquisitions they
            /// came from.
            /// </summary>
            public SettingsAcquisition(List<Acquisition> Acquisitions)
            {
                this.Comment = Acquisitions[0].Comment;
                this.Enabled = Acquisitions[0].Enabled;
                this.UseLocalServer = Acquisitions[0].UseLocalServer;
                this.DataType = Acquisitions[0].DataType;
                this.UseTaskSampleTime = Acquisitions[0].UseTaskSampleTime;
                // _Acquisitions is assigned last on purpose; assigning it earlier would let the
                // copying itself mark every acquisition as changed.
                this.BaseSampleTime = Acquisitions[0].BaseSampleTime;
                this._Acquisitions = Acquisitions;
            }

            protected override void OnCommentChanged()
            {
                if (this._Acquisitions is not null)
                {
                    foreach (Acquisition c in this._Acquisitions)
                    {
                        c.Comment = this.Comment;
                    }
                }
                base.OnCommentChanged();
            }
            protected internal override void OnEnabledChanged()
            {
                if (this._Acquisitions is not null)
                {
                    foreach (Acquisition c in this._Acquisitions)
                    {
                        c.Enabled = this.Enabled;
                    }
                }
                base.OnEnabledChanged();
            }
            protected internal override void OnUseLocalServerChanged()
            {
                if (this._Acquisitions is not null)
                {
                    foreach (Acquisition c in this._Acquisitions)
                    {
                        c.UseLocalServer = this.UseLocalServer;
                    }
                }
                base.OnUseLocalServerChanged();
            }
            protected internal override void OnDataTypeChanged()
            {
                if (this._Acquisitions is not null)
                {
                    foreach (Acquisition c in this._Acquisitions)
                    {
                        c.DataType = this.DataType;
                    }
                }
                base.OnDataTypeChanged();
            }
            protected internal override void OnUseTaskSampleTimeChanged()
            {
                if (this._Acquisitions is not null)
                {
                    foreach (Acquisition c in this._Acquisitions)
                    {
                        c.UseTaskSampleTime = this.UseTaskSampleTime;
                    }
                }
                base.OnUseTaskSampleTimeChanged();
            }
            protected internal override void OnBaseSampleTimeChanged()
            {
                if (this._Acquisitions is not null)
                {
                    foreach (Acquisition c in this._Acquisitions)
                    {
                        c.BaseSampleTime = this.BaseSampleTime;
                    }
                }
                base.OnBaseSampleTimeChanged();
            }

            public override ChannelDescription Description { get => throw new NotSupportedException(); }
            protected override void _Check()
            {
                throw new NotSupportedException();
            }
        }
    }
}
