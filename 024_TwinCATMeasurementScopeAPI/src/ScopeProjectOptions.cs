/*
 * Presents record, common and marker-window options as flat properties for a property grid. It
 * keeps no state: each getter and setter forwards to ScopeUserSettings.Instance.ScopeProject or
 * MarkerControlStyle on every access. The constructor is internal, so instances can be created
 * only within this assembly. RecordTime is a long and Ringbuffer exposes the project's StopMode; a
 * property grid formats and parses them through the TypeConverter attributes, while the stored
 * values keep their own types.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.Scope.API
{
    using Converter;
    using TwinCAT.Scope2.Communications;

    public class ScopeProjectOptions
    {
        internal ScopeProjectOptions()
        { }

        [ResourceCategory("Record Mode"), ResourceDisplayName("ScopeProjectOptions.FileStore"), ResourceDescription("ScopeProjectOptions.FileStore")]
        [Browsable(true)]
        public bool UseFileStore
        {
            get { return ScopeUserSettings.Instance.ScopeProject.UseFileStore; }
            set { ScopeUserSettings.Instance.ScopeProject.UseFileStore = value; }
        }

        [ResourceCategory("Record Mode"), ResourceDisplayName("ScopeProjectOptions.RecordTime"), ResourceDescription("ScopeProjectOptions.RecordTime")]
        [TypeConverter(typeof(TimeSpanConverter2))]
        [Browsable(true), ReadOnly(false)]
        public long RecordTime
        {
            // The stored value is the raw long; TimeSpanConverter2 shapes only how a grid displays
            // and parses it.
            get { return ScopeUserSettings.Instance.ScopeProject.RecordTime; }
            set 
            {
                ScopeUserSettings.Instance.ScopeProject.RecordTime = value;
            }
        }

		/// <summary>
		/// Named Ringbuffer here but bound to ScopeProject.StopMode, so reads and writes change
		/// that setting.
		/// </summary>
		[TypeConverter(typeof(StopModeConverter))]
		[ResourceCategory("Record"), ResourceDisplayName("ScopeProjectOptions.Ringbuffer"), ResourceDescription("ScopeProjectOptions.Ringbuffer")]
		[Browsable(true), ReadOnly(false)]
		public StopMode Ringbuffer
		{
			get { return ScopeUserSettings.Instance.ScopeProject.StopMode; }
			set 
            { 
                ScopeUserSettings.Instance.ScopeProject.StopMode = value; 
            }
		}

        [ResourceCategory("Common"), ResourceDisplayName("ScopeProjectOptions.Comment"), ResourceDescription("ScopeProjectOptions.Comment")]
        [Browsable(true)]
        public string Comment
        {
            // The cast selects MeasurementMemberBase's Comment, so the base member is used even if
            // the project type declares its own member of that name.
            get { return ((MeasurementMemberBase)ScopeUserSettings.Instance.ScopeProject).Comment; }
            set 
            { 
                ((MeasurementMemberBase)ScopeUserSettings.Instance.ScopeProject).Comment = value; 
            }
        }

        [ResourceCategory("Marker Window"), ResourceDisplayName("ScopeProjectOptions.MarkerinRows"), ResourceDescription("ScopeProjectOptions.MarkerinRows")]
        [Browsable(true)]
        public bool MarkerInRows
        {
            // Forwards to MarkerControlStyle rather than ScopeProject, unlike the other properties
            // in this class.
            get { return ScopeUserSettings.Instance.MarkerControlStyle.MarkerInRows; }
            set { ScopeUserSettings.Instance.MarkerControlStyle.MarkerInRows = value; }
        }
    }
}
