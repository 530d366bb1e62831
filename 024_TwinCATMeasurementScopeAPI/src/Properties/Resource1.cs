/*
 * Exposes localized strings, bitmaps and icons as static read-only properties of the partial
 * Resource class, so callers read typed members instead of passing raw key strings around. Every
 * getter forwards one literal key and the resourceCulture member to ResourceManager on each read.
 * String members call GetString; image members call GetObject and cast the result to Bitmap or
 * Icon. Because the getters are static, ResourceManager and resourceCulture must be static members
 * of Resource as well, so one culture setting governs every property here at once. Nothing is
 * cached: each read is a fresh lookup.
 */
namespace TwinCAT.Measurement.Scope.API.Properties
{
    public partial class Resource {
        
        /// <summary>
        /// Dotted keys map to property names by turning every dot into an underscore, so
        /// "Category.Marks" becomes Category_Marks. The name is only a label; the literal string is
        /// what is looked up. Renaming the property leaves the lookup unchanged, and changing the
        /// literal without a matching resource entry breaks the lookup while the code still
        /// compiles.
        /// </summary>
        public static string Category_Marks {
            get {
                return ResourceManager.GetString("Category.Marks", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key "Category.Min/Max" contains a slash, which cannot appear in a C# identifier, so
        /// the slash becomes an underscore too. Dot and slash both end up as "_", so the name
        /// Category_Min_Max cannot be turned back into its key mechanically. A maintainer searching
        /// the resource table must use the literal here, not the property name.
        /// </summary>
        public static string Category_Min_Max {
            get {
                return ResourceManager.GetString("Category.Min/Max", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is looked up with exactly the casing written in the literal, "Category.MISC".
        /// The property name copies that casing rather than normalising it, which sets it apart
        /// from its mixed-case neighbours.
        /// </summary>
        public static string Category_MISC {
            get {
                return ResourceManager.GetString("Category.MISC", resourceCulture);
            }
        }
        
        public static string Category_Modify {
            get {
                return ResourceManager.GetString("Category.Modify", resourceCulture);
            }
        }
        
        /// <summary>
        /// Category.MqttAcquisition here and Category.MQTTSymbol below are two independent keys
        /// with different casing and wording. Editing the text behind one has no effect on the
        /// other.
        /// </summary>
        public static string Category_MqttAcquisition {
            get {
                return ResourceManager.GetString("Category.MqttAcquisition", resourceCulture);
            }
        }
        
        public static string Category_MQTTSymbol {
            get {
                return ResourceManager.GetString("Category.MQTTSymbol", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Opc-related category keys (OpcAcquisition here, SymbolOpc and TargetOpc further
        /// down) are separate entries. Each property reads only its own key, so the labels can be
        /// translated independently.
        /// </summary>
        public static string Category_OpcAcquisition {
            get {
                return ResourceManager.GetString("Category.OpcAcquisition", resourceCulture);
            }
        }
        
        public static string Category_Operating {
            get {
                return ResourceManager.GetString("Category.Operating", resourceCulture);
            }
        }
        
        public static string Category_Overview {
            get {
                return ResourceManager.GetString("Category.Overview", resourceCulture);
            }
        }
        
        public static string Category_Picture {
            get {
                return ResourceManager.GetString("Category.Picture", resourceCulture);
            }
        }
        
        public static string Category_Position {
            get {
                return ResourceManager.GetString("Category.Position", resourceCulture);
            }
        }
        
        /// <summary>
        /// Every category getter has the same shape: one GetString call with a fixed key and the
        /// shared culture. A new category label needs a matching resource entry and a property that
        /// follows the dot-to-underscore naming rule. Skipping the entry leaves the property
        /// compiling but without stored text.
        /// </summary>
        public static string Category_PropertyUpdater {
            get {
                return ResourceManager.GetString("Category.PropertyUpdater", resourceCulture);
            }
        }
        
        public static string Category_Record {
            get {
                return ResourceManager.GetString("Category.Record", resourceCulture);
            }
        }
        
        public static string Category_RecordMode {
            get {
                return ResourceManager.GetString("Category.RecordMode", resourceCulture);
            }
        }
        
        public static string Category_Reference {
            get {
                return ResourceManager.GetString("Category.Reference", resourceCulture);
            }
        }
        
        public static string Category_Reporting {
            get {
                return ResourceManager.GetString("Category.Reporting", resourceCulture);
            }
        }
        
        /// <summary>
        /// The getter adds no fallback text of its own. Whatever GetString yields for
        /// "Category.Scaling" under the current resourceCulture is returned to the caller
        /// unchanged.
        /// </summary>
        public static string Category_Scaling {
            get {
                return ResourceManager.GetString("Category.Scaling", resourceCulture);
            }
        }
        
        public static string Category_Settings {
            get {
                return ResourceManager.GetString("Category.Settings", resourceCulture);
            }
        }
        
        public static string Category_ShapeDefinition {
            get {
                return ResourceManager.GetString("Category.ShapeDefinition", resourceCulture);
            }
        }
        
        public static string Category_ShapeDefinitionDynamic {
            get {
                return ResourceManager.GetString("Category.ShapeDefinitionDynamic", resourceCulture);
            }
        }
        
        public static string Category_Style {
            get {
                return ResourceManager.GetString("Category.Style", resourceCulture);
            }
        }
        
        public static string Category_Symbol {
            get {
                return ResourceManager.GetString("Category.Symbol", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Category.Symbol* keys (SymbolADS, SymbolDataBaseServer, SymbolIotFile, SymbolMQTT,
        /// SymbolOpc, SymbolSVD) differ only in their suffix. Each resolves to its own entry; none
        /// is derived from the plain Category.Symbol key above.
        /// </summary>
        public static string Category_SymbolADS {
            get {
                return ResourceManager.GetString("Category.SymbolADS", resourceCulture);
            }
        }
        
        public static string Category_SymbolDataBaseServer {
            get {
                return ResourceManager.GetString("Category.SymbolDataBaseServer", resourceCulture);
            }
        }
        
        public static string Category_SymbolIotFile {
            get {
                return ResourceManager.GetString("Category.SymbolIotFile", resourceCulture);
            }
        }
        
        public static string Category_SymbolMQTT {
            get {
                return ResourceManager.GetString("Category.SymbolMQTT", resourceCulture);
            }
        }
        
        public static string Category_SymbolOpc {
            get {
                return ResourceManager.GetString("Category.SymbolOpc", resourceCulture);
            }
        }
        
        public static string Category_SymbolSVD {
            get {
                return ResourceManager.GetString("Category.SymbolSVD", resourceCulture);
            }
        }
        
        public static string Category_Target {
            get {
                return ResourceManager.GetString("Category.Target", resourceCulture);
            }
        }
        
        public static string Category_TargetOpc {
            get {
                return ResourceManager.GetString("Category.TargetOpc", resourceCulture);
            }
        }
        
        /// <summary>
        /// Hyphens are also replaced by underscores in the property name. Worked through:
        /// "Category.Time-Axis" becomes Category_Time_Axis, and "Category.Time-Axis-Shared" below
        /// becomes Category_Time_Axis_Shared. Both the dot and the two hyphens turn into
        /// underscores.
        /// </summary>
        public static string Category_Time_Axis {
            get {
                return ResourceManager.GetString("Category.Time-Axis", resourceCulture);
            }
        }
        
        public static string Category_Time_Axis_Shared {
            get {
                return ResourceManager.GetString("Category.Time-Axis-Shared", resourceCulture);
            }
        }
        
        public static string Category_TimeBar {
            get {
                return ResourceManager.GetString("Category.TimeBar", resourceCulture);
            }
        }
        
        public static string Category_Times {
            get {
                return ResourceManager.GetString("Category.Times", resourceCulture);
            }
        }
        
        public static string Category_ToolBar {
            get {
                return ResourceManager.GetString("Category.ToolBar", resourceCulture);
            }
        }
        
        public static string Category_Tracing {
            get {
                return ResourceManager.GetString("Category.Tracing", resourceCulture);
            }
        }
        
        public static string Category_TriggerAction {
            get {
                return ResourceManager.GetString("Category.TriggerAction", resourceCulture);
            }
        }
        
        public static string Category_TriggerGroup {
            get {
                return ResourceManager.GetString("Category.TriggerGroup", resourceCulture);
            }
        }
        
        public static string Category_Unit {
            get {
                return ResourceManager.GetString("Category.Unit", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same mapping as the time-axis keys: "Category.Value-Axis" gives Category_Value_Axis. The
        /// XY-Axis and Y-Settings keys that follow give Category_XY_Axis and Category_Y_Settings.
        /// </summary>
        public static string Category_Value_Axis {
            get {
                return ResourceManager.GetString("Category.Value-Axis", resourceCulture);
            }
        }
        
        public static string Category_XY_Axis {
            get {
                return ResourceManager.GetString("Category.XY-Axis", resourceCulture);
            }
        }
        
        public static string Category_Y_Settings {
            get {
                return ResourceManager.GetString("Category.Y-Settings", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last of the "Category." keys. The getters after this one use three-part dotted keys or
        /// underscore-only keys instead.
        /// </summary>
        public static string Category_Zoom {
            get {
                return ResourceManager.GetString("Category.Zoom", resourceCulture);
            }
        }
        
        /// <summary>
        /// Three-part keys such as "Channel.ForegroundColor.Description" lose both dots, giving
        /// Channel_ForegroundColor_Description. These keys come in Description and DisplayName
        /// pairs that share the middle segment. Each half is looked up on its own, so one can exist
        /// without the other.
        /// </summary>
        public static string Channel_ForegroundColor_Description {
            get {
                return ResourceManager.GetString("Channel.ForegroundColor.Description", resourceCulture);
            }
        }
        
        public static string Channel_ForegroundColor_DisplayName {
            get {
                return ResourceManager.GetString("Channel.ForegroundColor.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Channel.LineColor here and ChannelOptions.LineColor further down are distinct keys
        /// despite the shared suffix. The two properties can return different texts, and changing
        /// one does not change the other.
        /// </summary>
        public static string Channel_LineColor_Description {
            get {
                return ResourceManager.GetString("Channel.LineColor.Description", resourceCulture);
            }
        }
        
        public static string Channel_LineColor_DisplayName {
            get {
                return ResourceManager.GetString("Channel.LineColor.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like every string getter here, this one returns the value as stored. Any number or
        /// formatting inside the text is up to the resource entry, not this code.
        /// </summary>
        public static string Channel_MaxInterpreterCount_Description {
            get {
                return ResourceManager.GetString("Channel.MaxInterpreterCount.Description", resourceCulture);
            }
        }
        
        public static string Channel_MaxInterpreterCount_DisplayName {
            get {
                return ResourceManager.GetString("Channel.MaxInterpreterCount.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key is written with underscores in the resource table itself. The property name is
        /// therefore identical to the key, character for character, including the trailing
        /// underscore.
        /// </summary>
        public static string Channel_OnEnabledValidating_Enabling_Channel_not_possible_ {
            get {
                return ResourceManager.GetString("Channel_OnEnabledValidating_Enabling_Channel_not_possible_", resourceCulture);
            }
        }
        
        /// <summary>
        /// Name and key are again the same literal text, including the doubled underscores around
        /// the 0 segment. A rename must be made in both places or the lookup no longer finds its
        /// entry.
        /// </summary>
        public static string Channel_Validate_The_acquisitions_in_channel__0__are_not_from_the_same_target_ {
            get {
                return ResourceManager.GetString("Channel_Validate_The_acquisitions_in_channel__0__are_not_from_the_same_target_", resourceCulture);
            }
        }
        
        /// <summary>
        /// Companion to the previous entry with the same underscore-only key style. It reads a
        /// separate resource entry and shares nothing with it at run time.
        /// </summary>
        public static string Channel_Validate_The_acquisitions_in_channel__0__have_not_the_same_sampletime_ {
            get {
                return ResourceManager.GetString("Channel_Validate_The_acquisitions_in_channel__0__have_not_the_same_sampletime_", resourceCulture);
            }
        }
        
        /// <summary>
        /// The ChannelOptions.* group starts here. All of its getters read three-part dotted keys
        /// in Description/DisplayName pairs, named by the same dot-to-underscore rule as the
        /// Channel.* group.
        /// </summary>
        public static string ChannelOptions_Antialias_Description {
            get {
                return ResourceManager.GetString("ChannelOptions.Antialias.Description", resourceCulture);
            }
        }
        
        public static string ChannelOptions_Antialias_DisplayName {
            get {
                return ResourceManager.GetString("ChannelOptions.Antialias.DisplayName", resourceCulture);
            }
        }
        
        public static string ChannelOptions_Comment_Description {
            get {
                return ResourceManager.GetString("ChannelOptions.Comment.Description", resourceCulture);
            }
        }
        
        public static string ChannelOptions_Comment_DisplayName {
            get {
                return ResourceManager.GetString("ChannelOptions.Comment.DisplayName", resourceCulture);
            }
        }
        
        public static string ChannelOptions_FillColor_Description {
            get {
                return ResourceManager.GetString("ChannelOptions.FillColor.Description", resourceCulture);
            }
        }
        
        public static string ChannelOptions_FillColor_DisplayName {
            get {
                return ResourceManager.GetString("ChannelOptions.FillColor.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        /// FillMode and FillModeBool are separate key pairs: "ChannelOptions.FillMode.*" and
        /// "ChannelOptions.FillModeBool.*". The longer name is not built from the shorter one, so
        /// each pair needs its own resource entries.
        /// </summary>
        public static string ChannelOptions_FillMode_Description {
            get {
                return ResourceManager.GetString("ChannelOptions.FillMode.Description", resourceCulture);
            }
        }
        
        public static string ChannelOptions_FillMode_DisplayName {
            get {
                return ResourceManager.GetString("ChannelOptions.FillMode.DisplayName", resourceCulture);
            }
        }
        
        public static string ChannelOptions_FillModeBool_Description {
            get {
                return ResourceManager.GetString("ChannelOptions.FillModeBool.Description", resourceCulture);
            }
        }
        
        public static string ChannelOptions_FillModeBool_DisplayName {
            get {
                return ResourceManager.GetString("ChannelOptions.FillModeBool.DisplayName", resourceCulture);
            }
        }
        
        public static string ChannelOptions_GraphType_Description {
            get {
                return ResourceManager.GetString("ChannelOptions.GraphType.Description", resourceCulture);
            }
        }
        
        public static string ChannelOptions_GraphType_DisplayName {
            get {
                return ResourceManager.GetString("ChannelOptions.GraphType.DisplayName", resourceCulture);
            }
        }
        
        public static string ChannelOptions_LineColor_Description {
            get {
                return ResourceManager.GetString("ChannelOptions.LineColor.Description", resourceCulture);
            }
        }
        
        public static string ChannelOptions_LineColor_DisplayName {
            get {
                return ResourceManager.GetString("ChannelOptions.LineColor.DisplayName", resourceCulture);
            }
        }
        
        public static string ChannelOptions_LineWidth_Description {
            get {
                return ResourceManager.GetString("ChannelOptions.LineWidth.Description", resourceCulture);
            }
        }
        
        public static string ChannelOptions_LineWidth_DisplayName {
            get {
                return ResourceManager.GetString("ChannelOptions.LineWidth.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        /// The MarkColor, MarkSize and MarkState pairs follow one pattern, each resolving only its
        /// own key under the shared culture.
        /// </summary>
        public static string ChannelOptions_MarkColor_Description {
            get {
                return ResourceManager.GetString("ChannelOptions.MarkColor.Description", resourceCulture);
            }
        }
        
        public static string ChannelOptions_MarkColor_DisplayName {
            get {
                return ResourceManager.GetString("ChannelOptions.MarkColor.DisplayName", resourceCulture);
            }
        }
        
        public static string ChannelOptions_MarkSize_Description {
            get {
                return ResourceManager.GetString("ChannelOptions.MarkSize.Description", resourceCulture);
            }
        }
        
        public static string ChannelOptions_MarkSize_DisplayName {
            get {
                return ResourceManager.GetString("ChannelOptions.MarkSize.DisplayName", resourceCulture);
            }
        }
        
        public static string ChannelOptions_MarkState_Description {
            get {
                return ResourceManager.GetString("ChannelOptions.MarkState.Description", resourceCulture);
            }
        }
        
        public static string ChannelOptions_MarkState_DisplayName {
            get {
                return ResourceManager.GetString("ChannelOptions.MarkState.DisplayName", resourceCulture);
            }
        }
        
        public static string ChannelOptions_Visibility_Description {
            get {
                return ResourceManager.GetString("ChannelOptions.Visibility.Description", resourceCulture);
            }
        }
        
        public static string ChannelOptions_Visibility_DisplayName {
            get {
                return ResourceManager.GetString("ChannelOptions.Visibility.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Underscore-only key again: the property name "ChannelStyle_ChannelStyle_Channel_Style"
        /// is the key verbatim. It is unrelated to the dotted "ChannelStyle.Visible.*" keys that
        /// follow.
        /// </summary>
        public static string ChannelStyle_ChannelStyle_Channel_Style {
            get {
                return ResourceManager.GetString("ChannelStyle_ChannelStyle_Channel_Style", resourceCulture);
            }
        }
        
        public static string ChannelStyle_Visible_Description {
            get {
                return ResourceManager.GetString("ChannelStyle.Visible.Description", resourceCulture);
            }
        }
        
        public static string ChannelStyle_Visible_DisplayName {
            get {
                return ResourceManager.GetString("ChannelStyle.Visible.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        /// First of the image resources. GetObject returns an untyped object, which the getter
        /// casts to Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ChannelTile {
            get {
                // The culture is passed here too, so a culture-specific image is picked up the
                // same way a localized string is.
                object obj = ResourceManager.GetObject("ChannelTile", resourceCulture);
                // A direct cast, not "as": a null result passes through as null, while an entry
                // stored under "ChannelTile" as some other type makes this read throw
                // InvalidCastException. That failure appears only at run time, when the property
                // is first read.
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// Same GetObject-then-cast pattern as ChannelTile, with its own key. The image stored
        /// under "ChannelTileDisabled" must also be a Bitmap, or reading this property throws.
        /// </summary>
        public static System.Drawing.Bitmap ChannelTileDisabled {
            get {
                object obj = ResourceManager.GetObject("ChannelTileDisabled", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// Third bitmap. Like the other two it does a fresh lookup and cast on every read; this
        /// getter keeps no reference to an earlier result.
        /// </summary>
        public static System.Drawing.Bitmap ChannelTileInvisible {
            get {
                object obj = ResourceManager.GetObject("ChannelTileInvisible", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// ChannelTriggerSet.* keys follow the three-part Description/DisplayName scheme, e.g.
        /// "ChannelTriggerSet.AcquisitionGuid.DisplayName" gives
        /// ChannelTriggerSet_AcquisitionGuid_DisplayName.
        /// </summary>
        public static string ChannelTriggerSet_AcquisitionGuid_Description {
            get {
                return ResourceManager.GetString("ChannelTriggerSet.AcquisitionGuid.Description", resourceCulture);
            }
        }
        
        public static string ChannelTriggerSet_AcquisitionGuid_DisplayName {
            get {
                return ResourceManager.GetString("ChannelTriggerSet.AcquisitionGuid.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Underscore-only key within the ChannelTriggerSet family: the property name equals the
        /// key. It is not one of the dotted Description/DisplayName pairs around it.
        /// </summary>
        public static string ChannelTriggerSet_ChannelTriggerSet_Channel_Triggerset {
            get {
                return ResourceManager.GetString("ChannelTriggerSet_ChannelTriggerSet_Channel_Triggerset", resourceCulture);
            }
        }
        
        public static string ChannelTriggerSet_Combine_Description {
            get {
                return ResourceManager.GetString("ChannelTriggerSet.Combine.Description", resourceCulture);
            }
        }
        
        public static string ChannelTriggerSet_Combine_DisplayName {
            get {
                return ResourceManager.GetString("ChannelTriggerSet.Combine.DisplayName", resourceCulture);
            }
        }
        
        public static string ChannelTriggerSet_GroupHandle_Description {
            get {
                return ResourceManager.GetString("ChannelTriggerSet.GroupHandle.Description", resourceCulture);
            }
        }
        
        public static string ChannelTriggerSet_GroupHandle_DisplayName {
            get {
                return ResourceManager.GetString("ChannelTriggerSet.GroupHandle.DisplayName", resourceCulture);
            }
        }
        
        public static string ChannelTriggerSet_Release_Description {
            get {
                return ResourceManager.GetString("ChannelTriggerSet.Release.Description", resourceCulture);
            }
        }
        
        public static string ChannelTriggerSet_Release_DisplayName {
            get {
                return ResourceManager.GetString("ChannelTriggerSet.Release.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        /// The middle segment "ReusedAcquisitionOrInterpreter" is kept whole in both the key and
        /// the property name. Only the two dots become underscores.
        /// </summary>
        public static string ChannelTriggerSet_ReusedAcquisitionOrInterpreter_Description {
            get {
                return ResourceManager.GetString("ChannelTriggerSet.ReusedAcquisitionOrInterpreter.Description", resourceCulture);
            }
        }
        
        public static string ChannelTriggerSet_ReusedAcquisitionOrInterpreter_DisplayName {
            get {
                return ResourceManager.GetString("ChannelTriggerSet.ReusedAcquisitionOrInterpreter.DisplayName", resourceCulture);
            }
        }
        
        public static string ChannelTriggerSet_Threshold_Description {
            get {
                return ResourceManager.GetString("ChannelTriggerSet.Threshold.Description", resourceCulture);
            }
        }
        
        public static string ChannelTriggerSet_Threshold_DisplayName {
            get {
                return ResourceManager.GetString("ChannelTriggerSet.Threshold.DisplayName", resourceCulture);
            }
        }
        
        public static string ChannelTriggerSet_UsedAcquisitionInterpreter_Description {
            get {
                return ResourceManager.GetString("ChannelTriggerSet.UsedAcquisitionInterpreter.Description", resourceCulture);
            }
        }
        
        public static string ChannelTriggerSet_UsedAcquisitionInterpreter_DisplayName {
            get {
                return ResourceManager.GetString("ChannelTriggerSet.UsedAcquisitionInterpreter.DisplayName", resourceCulture);
            }
        }
        
        public static string ChannelTriggerSet_UsedData_Description {
            get {
                return ResourceManager.GetString("ChannelTriggerSet.UsedData.Description", resourceCulture);
            }
        }
        
        public static string ChannelTriggerSet_UsedData_DisplayName {
            get {
                return ResourceManager.GetString("ChannelTriggerSet.UsedData.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        /// The ChannelTriggerSet_Validate_* keys use the underscore form, so each property name is
        /// also its key. The three validation texts are independent entries.
        /// </summary>
        public static string ChannelTriggerSet_Validate_Missing_Acquisition_in__0__ {
            get {
                return ResourceManager.GetString("ChannelTriggerSet_Validate_Missing_Acquisition_in__0__", resourceCulture);
            }
        }
        
        public static string ChannelTriggerSet_Validate_Missing_Acquisition_Interpreter_in__0__ {
            get {
                return ResourceManager.GetString("ChannelTriggerSet_Validate_Missing_Acquisition_Interpreter_in__0__", resourceCulture);
            }
        }
        
        /// <summary>
        /// Name and key are identical. Changing either side alone leaves this getter pointing at a
        /// key with no entry.
        /// </summary>
        public static string ChannelTriggerSet_Validate_Wrong_Acquisition_Settings_for_a_Trigger__0__ {
            get {
                return ResourceManager.GetString("ChannelTriggerSet_Validate_Wrong_Acquisition_Settings_for_a_Trigger__0__", resourceCulture);
            }
        }
        
        /// <summary>
        /// Icon resource: GetObject's result is cast to Icon instead of Bitmap, so the entry stored
        /// under "Chart" must be an Icon for this read to succeed. The Chart property and the
        /// Chart_* string properties share a prefix but not a key.
        /// </summary>
        public static System.Drawing.Icon Chart {
            get {
                object obj = ResourceManager.GetObject("Chart", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        /// Chart.AutoStart here and ChartOptions.AutoStart further down are different keys. Each
        /// getter returns its own text, even though the middle segment is the same.
        /// </summary>
        public static string Chart_AutoStart_Description {
            get {
                return ResourceManager.GetString("Chart.AutoStart.Description", resourceCulture);
            }
        }
        
        public static string Chart_AutoStart_DisplayName {
            get {
                return ResourceManager.GetString("Chart.AutoStart.DisplayName", resourceCulture);
            }
        }
        
        public static string Chart_BorderColor_Description {
            get {
                return ResourceManager.GetString("Chart.BorderColor.Description", resourceCulture);
            }
        }
        
        public static string Chart_BorderColor_DisplayName {
            get {
                return ResourceManager.GetString("Chart.BorderColor.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Underscore-only key "Chart_Chart_Chart", looked up exactly as written. It has no
        /// connection to the Chart icon above.
        /// </summary>
        public static string Chart_Chart_Chart {
            get {
                return ResourceManager.GetString("Chart_Chart_Chart", resourceCulture);
            }
        }
        
        /// <summary>
        /// Message-style keys such as this one are stored with underscores, so the property name
        /// doubles as the key and is case-exact.
        /// </summary>
        public static string Chart_Connect_DisplayGroup_already_initialized_ {
            get {
                return ResourceManager.GetString("Chart_Connect_DisplayGroup_already_initialized_", resourceCulture);
            }
        }
        
        public static string Chart_CPUCore_Description {
            get {
                return ResourceManager.GetString("Chart.CPUCore.Description", resourceCulture);
            }
        }
        
        public static string Chart_CPUCore_DisplayName {
            get {
                return ResourceManager.GetString("Chart.CPUCore.DisplayName", resourceCulture);
            }
        }
        
        public static string Chart_CreateChart_Invalild_ChartType___0_ {
            get {
                return ResourceManager.GetString("Chart_CreateChart_Invalild_ChartType___0_", resourceCulture);
            }
        }
        
        public static string Chart_DefaultDisplayWidth_Description {
            get {
                return ResourceManager.GetString("Chart.DefaultDisplayWidth.Description", resourceCulture);
            }
        }
        
        public static string Chart_DefaultDisplayWidth_DisplayName {
            get {
                return ResourceManager.GetString("Chart.DefaultDisplayWidth.DisplayName", resourceCulture);
            }
        }
        
        public static string Chart_DisplayGroup_DisplayEvent_Error_in_ScopeViewControlChart_NewDisplayFrame {
            get {
                return ResourceManager.GetString("Chart_DisplayGroup_DisplayEvent_Error_in_ScopeViewControlChart_NewDisplayFrame", resourceCulture);
            }
        }
        
        /// <summary>
        /// Very long underscore-only key: the property name must match it character for character,
        /// because the literal inside the getter is what is actually looked up.
        /// </summary>
        public static string Chart_DisplayGroupChart_UnexpectedStopEvent_Chart__0__was_stopped__The_server_was_not_able_to_send_the_displayframes_fast_enough_ {
            get {
                return ResourceManager.GetString("Chart_DisplayGroupChart_UnexpectedStopEvent_Chart__0__was_stopped__The_server_was_not_able_to_send_the_displayframes_fast_enough_", resourceCulture);
            }
        }
        
        public static string Chart_DisplayGroupChart_UnexpectedStopEvent_Error_in_ScopeViewControlChart_UnexpectedStopEvent___ {
            get {
                return ResourceManager.GetString("Chart_DisplayGroupChart_UnexpectedStopEvent_Error_in_ScopeViewControlChart_UnexpectedStopEvent___", resourceCulture);
            }
        }
        
        /// <summary>
        /// Two near-identical keys, Colored here and Dashed below, differing in one word. Each is a
        /// separate resource entry and must be kept present on its own.
        /// </summary>
        public static string Chart_DynamicStyle_LinestateChanged_Colored_Linestate_is_ignored_if_GDI__Library_is_selected_ {
            get {
                return ResourceManager.GetString("Chart_DynamicStyle_LinestateChanged_Colored_Linestate_is_ignored_if_GDI__Library_is_selected_", resourceCulture);
            }
        }
        
        public static string Chart_DynamicStyle_LinestateChanged_Dashed_Linestate_is_ignored_if_GDI__Library_is_selected_ {
            get {
                return ResourceManager.GetString("Chart_DynamicStyle_LinestateChanged_Dashed_Linestate_is_ignored_if_GDI__Library_is_selected_", resourceCulture);
            }
        }
        
        public static string Chart_Forecolor_Description {
            get {
                return ResourceManager.GetString("Chart.Forecolor.Description", resourceCulture);
            }
        }
        
        public static string Chart_Forecolor_DisplayName {
            get {
                return ResourceManager.GetString("Chart.Forecolor.DisplayName", resourceCulture);
            }
        }
        
        public static string Chart_MasterChart_Description {
            get {
                return ResourceManager.GetString("Chart.MasterChart.Description", resourceCulture);
            }
        }
        
        public static string Chart_MasterChart_DisplayName {
            get {
                return ResourceManager.GetString("Chart.MasterChart.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Another underscore-only key. It is independent of the two DynamicStyle keys above, even
        /// though their wording overlaps.
        /// </summary>
        public static string Chart_OnGraphicLibraryChanged_Colored_and_Dashed_Linestates_are_ignored_if_GDI__Library_is_selected_ {
            get {
                return ResourceManager.GetString("Chart_OnGraphicLibraryChanged_Colored_and_Dashed_Linestates_are_ignored_if_GDI__Library_is_selected_", resourceCulture);
            }
        }
        
        public static string Chart_OnProjectStateChanged_Error_on_Changing_ProjectState {
            get {
                return ResourceManager.GetString("Chart_OnProjectStateChanged_Error_on_Changing_ProjectState", resourceCulture);
            }
        }
        
        public static string Chart_ShowImageChart_Description {
            get {
                return ResourceManager.GetString("Chart.ShowImageChart.Description", resourceCulture);
            }
        }
        
        public static string Chart_ShowImageChart_DisplayName {
            get {
                return ResourceManager.GetString("Chart.ShowImageChart.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        /// The "100ms" inside the key is part of its name and is matched only as literal text. The
        /// getter returns whatever text is stored under the key and does no formatting or unit
        /// handling.
        /// </summary>
        public static string Chart_StartDisplay_Display_width_to_small_to_Start_the_Display__DisplayWidth_set_to_100ms_ {
            get {
                return ResourceManager.GetString("Chart_StartDisplay_Display_width_to_small_to_Start_the_Display__DisplayWidth_set_to_100ms_", resourceCulture);
            }
        }
        
        public static string Chart_StartPositionMultiCommand____Set_Display_Position {
            get {
                return ResourceManager.GetString("Chart_StartPositionMultiCommand____Set_Display_Position", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same Icon cast as the Chart property, with its own key, so the "ChartArray" entry must
        /// hold an Icon.
        /// </summary>
        public static System.Drawing.Icon ChartArray {
            get {
                object obj = ResourceManager.GetObject("ChartArray", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        /// The "ChartBar" entry is cast to Icon on every read; any other stored type throws at that
        /// point.
        /// </summary>
        public static System.Drawing.Icon ChartBar {
            get {
                object obj = ResourceManager.GetObject("ChartBar", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        /// The "ChartConverter_AllCharts" key uses an uppercase C in Converter, while the next key,
        /// "Chartconverter_NoCharts", uses a lowercase c. Each property name copies its own key's
        /// casing, so the two names do not share one prefix spelling.
        /// </summary>
        public static string ChartConverter_AllCharts {
            get {
                return ResourceManager.GetString("ChartConverter_AllCharts", resourceCulture);
            }
        }
        
        public static string Chartconverter_NoCharts {
            get {
                return ResourceManager.GetString("Chartconverter_NoCharts", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last icon getter, following the same GetObject-and-cast pattern with the key
        /// "ChartDigital".
        /// </summary>
        public static System.Drawing.Icon ChartDigital {
            get {
                object obj = ResourceManager.GetObject("ChartDigital", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        /// ChartMenuStyle.* keys map to ChartMenuStyle_* names by the dot-to-underscore rule and
        /// come in Description/DisplayName pairs.
        /// </summary>
        public static string ChartMenuStyle_ButtonSize_Description {
            get {
                return ResourceManager.GetString("ChartMenuStyle.ButtonSize.Description", resourceCulture);
            }
        }
        
        public static string ChartMenuStyle_ButtonSize_DisplayName {
            get {
                return ResourceManager.GetString("ChartMenuStyle.ButtonSize.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Underscore-only key within the ChartMenuStyle family; the property name is the key. It
        /// is unrelated to the dotted ChartMenuStyle pairs around it.
        /// </summary>
        public static string ChartMenuStyle_ChartMenuStyle_Chartmenu_Style {
            get {
                return ResourceManager.GetString("ChartMenuStyle_ChartMenuStyle_Chartmenu_Style", resourceCulture);
            }
        }
        
        public static string ChartMenuStyle_EnabledButtons_Description {
            get {
                return ResourceManager.GetString("ChartMenuStyle.EnabledButtons.Description", resourceCulture);
            }
        }
        
        public static string ChartMenuStyle_EnabledButtons_DisplayName {
            get {
                return ResourceManager.GetString("ChartMenuStyle.EnabledButtons.DisplayName", resourceCulture);
            }
        }
        
        public static string ChartMenuStyle_EnabledTimeLabels_Description {
            get {
                return ResourceManager.GetString("ChartMenuStyle.EnabledTimeLabels.Description", resourceCulture);
            }
        }
        
        public static string ChartMenuStyle_EnabledTimeLabels_DisplayName {
            get {
                return ResourceManager.GetString("ChartMenuStyle.EnabledTimeLabels.DisplayName", resourceCulture);
            }
        }
        
        public static string ChartMenuStyle_TimeBar_Description {
            get {
                return ResourceManager.GetString("ChartMenuStyle.TimeBar.Description", resourceCulture);
            }
        }
        
        public static string ChartMenuStyle_TimeBar_DisplayName {
            get {
                return ResourceManager.GetString("ChartMenuStyle.TimeBar.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        /// TimeStripFontSize here and ToolStripFontSize below differ only in their middle segment.
        /// Each pair resolves its own entries.
        /// </summary>
        public static string ChartMenuStyle_TimeStripFontSize_Description {
            get {
                return ResourceManager.GetString("ChartMenuStyle.TimeStripFontSize.Description", resourceCulture);
            }
        }
        
        public static string ChartMenuStyle_TimeStripFontSize_DisplayName {
            get {
                return ResourceManager.GetString("ChartMenuStyle.TimeStripFontSize.DisplayName", resourceCulture);
            }
        }
        
        public static string ChartMenuStyle_ToolBar_Description {
            get {
                return ResourceManager.GetString("ChartMenuStyle.ToolBar.Description", resourceCulture);
            }
        }
        
        public static string ChartMenuStyle_ToolBar_DisplayName {
            get {
                return ResourceManager.GetString("ChartMenuStyle.ToolBar.DisplayName", resourceCulture);
            }
        }
        
        public static string ChartMenuStyle_ToolStripFontSize_Description {
            get {
                return ResourceManager.GetString("ChartMenuStyle.ToolStripFontSize.Description", resourceCulture);
            }
        }
        
        public static string ChartMenuStyle_ToolStripFontSize_DisplayName {
            get {
                return ResourceManager.GetString("ChartMenuStyle.ToolStripFontSize.DisplayName", resourceCulture);
            }
        }
        
        public static string ChartMenuStyle_UseLongTimeFormat_Description {
            get {
                return ResourceManager.GetString("ChartMenuStyle.UseLongTimeFormat.Description", resourceCulture);
            }
        }
        
        public static string ChartMenuStyle_UseLongTimeFormat_DisplayName {
            get {
                return ResourceManager.GetString("ChartMenuStyle.UseLongTimeFormat.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        /// ChartMenuXYZStyle is a separate key family from ChartMenuStyle. Its ShowPanningMode pair
        /// shares no entries with the ChartMenuStyle keys.
        /// </summary>
        public static string ChartMenuXYZStyle_ShowPanningMode_Description {
            get {
                return ResourceManager.GetString("ChartMenuXYZStyle.ShowPanningMode.Description", resourceCulture);
            }
        }
        
        public static string ChartMenuXYZStyle_ShowPanningMode_DisplayName {
            get {
                return ResourceManager.GetString("ChartMenuXYZStyle.ShowPanningMode.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        /// The ChartOptions.* group mirrors several Chart.* and ChartMenuStyle.* setting names,
        /// such as AutoStart, BorderColor, TimeBar and ToolBar. Every key here still carries the
        /// "ChartOptions." prefix, so these are distinct entries.
        /// </summary>
        public static string ChartOptions_AutoStart_Description {
            get {
                return ResourceManager.GetString("ChartOptions.AutoStart.Description", resourceCulture);
            }
        }
        
        public static string ChartOptions_AutoStart_DisplayName {
            get {
                return ResourceManager.GetString("ChartOptions.AutoStart.DisplayName", resourceCulture);
            }
        }
        
        public static string ChartOptions_BorderColor_Description {
            get {
                return ResourceManager.GetString("ChartOptions.BorderColor.Description", resourceCulture);
            }
        }
        
        public static string ChartOptions_BorderColor_DisplayName {
            get {
                return ResourceManager.GetString("ChartOptions.BorderColor.DisplayName", resourceCulture);
            }
        }
        
        public static string ChartOptions_Comment_Description {
            get {
                return ResourceManager.GetString("ChartOptions.Comment.Description", resourceCulture);
            }
        }
        
        public static string ChartOptions_Comment_DisplayName {
            get {
                return ResourceManager.GetString("ChartOptions.Comment.DisplayName", resourceCulture);
            }
        }
        
        public static string ChartOptions_DataToolTip_Description {
            get {
                return ResourceManager.GetString("ChartOptions.DataToolTip.Description", resourceCulture);
            }
        }
        
        public static string ChartOptions_DataToolTip_DisplayName {
            get {
                return ResourceManager.GetString("ChartOptions.DataToolTip.DisplayName", resourceCulture);
            }
        }
        
        public static string ChartOptions_DefaultDisplayWidth_Description {
            get {
                return ResourceManager.GetString("ChartOptions.DefaultDisplayWidth.Description", resourceCulture);
            }
        }
        
        public static string ChartOptions_DefaultDisplayWidth_DisplayName {
            get {
                return ResourceManager.GetString("ChartOptions.DefaultDisplayWidth.DisplayName", resourceCulture);
            }
        }
        
        public static string ChartOptions_MinChartSize_Description {
            get {
                return ResourceManager.GetString("ChartOptions.MinChartSize.Description", resourceCulture);
            }
        }
        
        public static string ChartOptions_MinChartSize_DisplayName {
            get {
                return ResourceManager.GetString("ChartOptions.MinChartSize.DisplayName", resourceCulture);
            }
        }
        
        public static string ChartOptions_ScaleonZoom_Description {
            get {
                return ResourceManager.GetString("ChartOptions.ScaleonZoom.Description", resourceCulture);
            }
        }
        
        public static string ChartOptions_ScaleonZoom_DisplayName {
            get {
                return ResourceManager.GetString("ChartOptions.ScaleonZoom.DisplayName", resourceCulture);
            }
        }
        
        public static string ChartOptions_ShowName_Description {
            get {
                return ResourceManager.GetString("ChartOptions.ShowName.Description", resourceCulture);
            }
        }
        
        public static string ChartOptions_ShowName_DisplayName {
            get {
                return ResourceManager.GetString("ChartOptions.ShowName.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        /// The hyphen in "ChartOptions.StackedY-Axes.Description" also becomes an underscore,
        /// giving ChartOptions_StackedY_Axes_Description.
        /// </summary>
        public static string ChartOptions_StackedY_Axes_Description {
            get {
                return ResourceManager.GetString("ChartOptions.StackedY-Axes.Description", resourceCulture);
            }
        }
        
        public static string ChartOptions_StackedY_Axes_DisplayName {
            get {
                return ResourceManager.GetString("ChartOptions.StackedY-Axes.DisplayName", resourceCulture);
            }
        }
        
        public static string ChartOptions_TimeBar_Description {
            get {
                return ResourceManager.GetString("ChartOptions.TimeBar.Description", resourceCulture);
            }
        }
        
        public static string ChartOptions_TimeBar_DisplayName {
            get {
                return ResourceManager.GetString("ChartOptions.TimeBar.DisplayName", resourceCulture);
            }
        }
        
        public static string ChartOptions_ToolBar_Description {
            get {
                return ResourceManager.GetString("ChartOptions.ToolBar.Description", resourceCulture);
            }
        }
        
        public static string ChartOptions_ToolBar_DisplayName {
            get {
                return ResourceManager.GetString("ChartOptions.ToolBar.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        /// "ChartOptions.Y-Zoom.Description" maps to ChartOptions_Y_Zoom_Description: both dots and
        /// the hyphen are replaced.
        /// </summary>
        public static string ChartOptions_Y_Zoom_Description {
            get {
                return ResourceManager.GetString("ChartOptions.Y-Zoom.Description", resourceCulture);
            }
        }
        
        /// <summary>
        /// Final DisplayName of the Y-Zoom pair. Like every getter here, it returns the lookup
        /// result under the current shared resourceCulture, with no caching.
        /// </summary>
        public static string ChartOptions_Y_Zoom_DisplayName {
            get {
                return ResourceManager.GetString("ChartOptions.Y-Zoom.DisplayName", resourceCulture);
            }
        }
    }
}
