/*
 * Exposes the general scope settings as a flat set of properties for an options editor. The
 * ResourceDisplayName, ResourceDescription and ResourceCategory attributes supply resource keys
 * that label each entry and group it under General, Behaviour, Tracing or Errorlist. The object
 * holds no values of its own: each getter and setter goes straight to
 * ScopeUserSettings.Instance.GeneralOptionsMember. As a result, every GeneralOptions instance
 * shares the same values, and a change made through one is seen at once by any other reader of
 * that settings object. TraceLog is the exception, since its value is built from the scope view
 * path on every read.
 */
using Logging;
using System.Diagnostics;
using TwinCAT.Scope2.Communications;


namespace TwinCAT.Measurement.Scope.API
{
    public class GeneralOptions
    {
        /// <summary>
        /// The setting is fetched from the shared singleton on every get and written to it on every
        /// set, so a value changed elsewhere appears on the next read without any refresh.
        /// </summary>
        [ResourceDisplayName("GeneralOptions.GraphicLibrary")]
        [ResourceDescription("GeneralOptions.GraphicLibrary")]
        [ResourceCategory("General")]
        public GraphicLibrary GraphicLibrary
        {
            get { return ScopeUserSettings.Instance.GeneralOptionsMember.GraphicLibraryUsage; }
            set { ScopeUserSettings.Instance.GeneralOptionsMember.GraphicLibraryUsage = value; }

        }

        [ResourceDisplayName("GeneralOptions.ChannelHighlighting")]
        [ResourceDescription("GeneralOptions.ChannelHighlighting")]
        [ResourceCategory("Behaviour")]
        public ChannelHighlightingMode ChannelHighlightingMode
        {
            get { return ScopeUserSettings.Instance.GeneralOptionsMember.HighlightingMode; }
            set { ScopeUserSettings.Instance.GeneralOptionsMember.HighlightingMode = value; }
        }


        /// <summary>
        /// The int is passed through unchanged. No bounds are applied in this class, so any valid
        /// range is up to the settings member and whatever reads it.
        /// </summary>
        [ResourceDisplayName("GeneralOptions.ChannelNameDetailLevel")]
        [ResourceDescription("GeneralOptions.ChannelNameDetailLevel")]
        [ResourceCategory("Behaviour")]
        public int ChannelNameDetailLevel
        {
            get { return ScopeUserSettings.Instance.GeneralOptionsMember.NameDetailLevel; }
            set { ScopeUserSettings.Instance.GeneralOptionsMember.NameDetailLevel = value; }
        }


        [ResourceDisplayName("GeneralOptions.OpenEditorOnlyOnDoubleClick")]
        [ResourceDescription("GeneralOptions.OpenEditorOnlyOnDoubleClick")]
        [ResourceCategory("Behaviour")]
        public bool OpenEditorOnlyOnDoubleClick
        {
            get { return ScopeUserSettings.Instance.GeneralOptionsMember.OpenEditorOnlyOnDoubleClick; }
            set { ScopeUserSettings.Instance.GeneralOptionsMember.OpenEditorOnlyOnDoubleClick = value; }
        }

        [ResourceDisplayName("GeneralOptions.ErrorListState")]
        [ResourceCategory("Behaviour")]
        public ShowErrorLog ErrorListState
        {
            get { return ScopeUserSettings.Instance.GeneralOptionsMember.ErrorListState; }
            set { ScopeUserSettings.Instance.GeneralOptionsMember.ErrorListState = value; }
        }

        /// <summary>
        /// The property name AddToScope, the backing member AddToScopeMode and the resource key
        /// AddToScopefromPLC all differ. Renaming one of them does not rename the others, so the
        /// attribute strings have to be kept in step with the resource keys by hand.
        /// </summary>
        [ResourceDisplayName("GeneralOptions.AddToScopefromPLC")]
        [ResourceDescription("GeneralOptions.AddToScopefromPLC")]
        [ResourceCategory("Behaviour")]
        public AddToScopeMode AddToScope
        {
            get { return ScopeUserSettings.Instance.GeneralOptionsMember.AddToScopeMode; }
            set { ScopeUserSettings.Instance.GeneralOptionsMember.AddToScopeMode = value; }
        }

        /// <summary>
        /// Like the other int settings, SpeedFactor is stored as given with no check for zero or
        /// negative values at this level.
        /// </summary>
        [ResourceDisplayName("GeneralOptions.SpeedFactor")]
        [ResourceDescription("GeneralOptions.SpeedFactor")]
        [ResourceCategory("Behaviour")]
        public int SpeedFactor
        {
            get { return ScopeUserSettings.Instance.GeneralOptionsMember.SpeedFactor; }
            set { ScopeUserSettings.Instance.GeneralOptionsMember.SpeedFactor = value; }
        }

        [ResourceDisplayName("GeneralOptions.ShowOutsideTimeMarker")]
        [ResourceDescription("GeneralOptions.ShowOutsideTimeMarker")]
        [ResourceCategory("Behaviour")]
        public bool ShowOutsideTimeMarker
        {
            get { return ScopeUserSettings.Instance.GeneralOptionsMember.ShowOutsideTimeMarker; }
            set { ScopeUserSettings.Instance.GeneralOptionsMember.ShowOutsideTimeMarker = value; }
        }


        /// <summary>
        /// SourceLevels is the System.Diagnostics flags enum, so a level such as Warning also lets
        /// Error and Critical through. The project, charting and measurement levels are stored
        /// separately and can differ from one another.
        /// </summary>
        [ResourceDisplayName("GeneralOptions.ScopeProjectLevel")]
        [ResourceDescription("GeneralOptions.ScopeProjectLevel")]
        [ResourceCategory("Tracing")]
        public SourceLevels ScopeProjectLevel
        {
            get { return ScopeUserSettings.Instance.GeneralOptionsMember.ScopeProjectLevel; }
            set { ScopeUserSettings.Instance.GeneralOptionsMember.ScopeProjectLevel = value; }
        }


        /// <summary>
        /// The backing member is named ChartingLevel rather than ScopeChartingLevel, so a search by
        /// property name will not find it in the settings class.
        /// </summary>
        [ResourceDisplayName("GeneralOptions.ScopeChartingLevel")]
        [ResourceDescription("GeneralOptions.ScopeChartingLevel")]
        [ResourceCategory("Tracing")]
        public SourceLevels ScopeChartingLevel
        {
            get { return ScopeUserSettings.Instance.GeneralOptionsMember.ChartingLevel; }
            set { ScopeUserSettings.Instance.GeneralOptionsMember.ChartingLevel = value; }
        }


        [ResourceDisplayName("GeneralOptions.MeasurementLevel")]
        [ResourceDescription("GeneralOptions.MeasurementLevel")]
        [ResourceCategory("Tracing")]
        public SourceLevels MeasurementLevel
        {
            get { return ScopeUserSettings.Instance.GeneralOptionsMember.MeasurementLevel; }
            set { ScopeUserSettings.Instance.GeneralOptionsMember.MeasurementLevel = value; }
        }


        [ResourceDisplayName("GeneralOptions.TraceLog")]
        [ResourceDescription("GeneralOptions.TraceLog")]
        [ResourceCategory("Tracing")]
        public string TraceLog
        {
            // The path is recombined on every read from GetTc3ScopeViewPath() and the fixed file
            // name, so it follows any change in that directory rather than a stored value.
            get
            {
                return System.IO.Path.Combine(TwinCAT.Scope2.Tools.SystemEnvironment.GetTc3ScopeViewPath(), "TcScopeView.log");
            }
            // The assigned value is discarded, so writing this property changes nothing and the
            // next read returns the computed path again.
            set 
            { }
        }

        [ResourceDisplayName("GeneralOptions.ClearonRecord")]
        [ResourceDescription("GeneralOptions.ClearonRecord")]
        [ResourceCategory("Errorlist")]
        public bool ClearOnRecordStart
        {
            get { return ScopeUserSettings.Instance.GeneralOptionsMember.ClearOnRecordStart; }
            set { ScopeUserSettings.Instance.GeneralOptionsMember.ClearOnRecordStart = value; }
        }

        /// <summary>
        /// Each log target (VS, file, event viewer) has its own on/off switch here and its own
        /// Severity threshold further down. Each switch and threshold is a separate setting, so
        /// enabling a target does not change its level.
        /// </summary>
        [ResourceDisplayName("GeneralOptions.LogToVS")]
        [ResourceDescription("GeneralOptions.LogToVS")]
        [ResourceCategory("Tracing")]
        public bool LogToVS
        {
            get { return ScopeUserSettings.Instance.GeneralOptionsMember.LogToVS; }
            set { ScopeUserSettings.Instance.GeneralOptionsMember.LogToVS = value; }
        }

        [ResourceDisplayName("GeneralOptions.LogToFile")]
        [ResourceDescription("GeneralOptions.LogToFile")]
        [ResourceCategory("Tracing")]
        public bool LogToFile
        {
            get { return ScopeUserSettings.Instance.GeneralOptionsMember.LogToFile; }
            set { ScopeUserSettings.Instance.GeneralOptionsMember.LogToFile = value; }
        }

        [ResourceDisplayName("GeneralOptions.LogToEventViewer")]
        [ResourceDescription("GeneralOptions.LogToEventViewer")]
        [ResourceCategory("Tracing")]
        public bool LogToEventViewer
        {
            get { return ScopeUserSettings.Instance.GeneralOptionsMember.LogToEventViewer; }
            set { ScopeUserSettings.Instance.GeneralOptionsMember.LogToEventViewer = value; }
        }

        /// <summary>
        /// The size is a plain int handed to the settings member unchanged. No unit conversion or
        /// limit is applied here.
        /// </summary>
        [ResourceDisplayName("GeneralOptions.LoggingLevel")]
        [ResourceDescription("GeneralOptions.LoggingLevel")]
        [ResourceCategory("Tracing")]
        public int LoggingFileSize
        {
            get { return ScopeUserSettings.Instance.GeneralOptionsMember.LoggingFileSize; }
            set { ScopeUserSettings.Instance.GeneralOptionsMember.LoggingFileSize = value; }
        }

        /// <summary>
        /// Each log target's Severity threshold is kept apart from the SourceLevels tracing filters
        /// above. Changing one kind of level does not affect the other.
        /// </summary>
        [ResourceDisplayName("GeneralOptions.LoggingLevel")]
        [ResourceDescription("GeneralOptions.LoggingLevel")]
        [ResourceCategory("Tracing")]
        public Severity LoggingLevelFile
        {
            get { return ScopeUserSettings.Instance.GeneralOptionsMember.LoggingLevelFile; }
            set { ScopeUserSettings.Instance.GeneralOptionsMember.LoggingLevelFile = value; }
        }

        [ResourceDisplayName("GeneralOptions.LoggingLevel")]
        [ResourceDescription("GeneralOptions.LoggingLevel")]
        [ResourceCategory("Tracing")]
        public Severity LoggingLevelVS
        {
            get { return ScopeUserSettings.Instance.GeneralOptionsMember.LoggingLevelVS; }
            set { ScopeUserSettings.Instance.GeneralOptionsMember.LoggingLevelVS = value; }
        }

        [ResourceDisplayName("GeneralOptions.LoggingLevel")]
        [ResourceDescription("GeneralOptions.LoggingLevel")]
        [ResourceCategory("Tracing")]
        public Severity LoggingLevelEventViewer
        {
            get { return ScopeUserSettings.Instance.GeneralOptionsMember.LoggingLevelEventViewer; }
            set { ScopeUserSettings.Instance.GeneralOptionsMember.LoggingLevelEventViewer = value; }
        }
    }
}
