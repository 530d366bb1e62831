namespace TwinCAT.Measurement.Scope.API.Properties {
    using System;
    
    
    public partial class Resource {

        /// <summary>
        ///   Sucht eine lokalisierte Ressource des Typs System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ArrPrimitiveInput {
            get {
                object obj = ResourceManager.GetObject("ArrPrimitiveInput", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource des Typs System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ArrPrimitiveMerker {
            get {
                object obj = ResourceManager.GetObject("ArrPrimitiveMerker", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource des Typs System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ArrPrimitiveOutput {
            get {
                object obj = ResourceManager.GetObject("ArrPrimitiveOutput", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Keep aspect ratio and display extend as {5b73b0da-2932-4a58-8642-94a843e8e0f3} ähnelt.
        /// </summary>
        public static string AspectRatioScalingStyle_Aspectratioscaling_Description {
            get {
                return ResourceManager.GetString("AspectRatioScalingStyle.Aspectratioscaling.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Aspectratioscaling ähnelt.
        /// </summary>
        public static string AspectRatioScalingStyle_Aspectratioscaling_DisplayName {
            get {
                return ResourceManager.GetString("AspectRatioScalingStyle.Aspectratioscaling.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Keep aspect ratio when automatic scaling occours ähnelt.
        /// </summary>
        public static string AspectRatioScalingStyle_Keepaspectratio_Description {
            get {
                return ResourceManager.GetString("AspectRatioScalingStyle.Keepaspectratio.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Maintain aspect ratio ähnelt.
        /// </summary>
        public static string AspectRatioScalingStyle_Keepaspectratio_DisplayName {
            get {
                return ResourceManager.GetString("AspectRatioScalingStyle.Keepaspectratio.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Reference axis {e053221d-d7d1-487d-8ebb-231002398bd9} ähnelt.
        /// </summary>
        public static string AspectRatioScalingStyle_ReferenceAxis_Description {
            get {
                return ResourceManager.GetString("AspectRatioScalingStyle.ReferenceAxis.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Reference axis ähnelt.
        /// </summary>
        public static string AspectRatioScalingStyle_ReferenceAxis_DisplayName {
            get {
                return ResourceManager.GetString("AspectRatioScalingStyle.ReferenceAxis.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die True to keep previous exports, false to overwrite preiovus Export ähnelt.
        /// </summary>
        public static string AutoSaveMember_KeepPeviousExports_Description {
            get {
                return ResourceManager.GetString("AutoSaveMember.KeepPeviousExports.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die KeepPreviousExports ähnelt.
        /// </summary>
        public static string AutoSaveMember_KeepPeviousExports_DisplayName {
            get {
                return ResourceManager.GetString("AutoSaveMember.KeepPeviousExports.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Is the axis inverted? {e831cf6b-a602-4336-b661-dc6ac2e164ff} ähnelt.
        /// </summary>
        public static string Axis_Inverted_Description {
            get {
                return ResourceManager.GetString("Axis.Inverted.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Mirror axis ähnelt.
        /// </summary>
        public static string Axis_Inverted_DisplayName {
            get {
                return ResourceManager.GetString("Axis.Inverted.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Use logarithmic scale for axis? {16760f23-af9d-4e4c-8b58-efa78a59197f} ähnelt.
        /// </summary>
        public static string Axis_Logarithmic_Description {
            get {
                return ResourceManager.GetString("Axis.Logarithmic.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Logarithmic scale ähnelt.
        /// </summary>
        public static string Axis_Logarithmic_DisplayName {
            get {
                return ResourceManager.GetString("Axis.Logarithmic.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines the higher manual limit {6e361284-38f5-4cba-93ac-b5125a03326c} ähnelt.
        /// </summary>
        public static string Axis_ManualMax_Description {
            get {
                return ResourceManager.GetString("Axis.ManualMax.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Higher manual limit ähnelt.
        /// </summary>
        public static string Axis_ManualMax_DisplayName {
            get {
                return ResourceManager.GetString("Axis.ManualMax.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines the lower manual limit {baf2769d-6080-4ece-83de-beeacf3c372f} ähnelt.
        /// </summary>
        public static string Axis_ManualMin_Description {
            get {
                return ResourceManager.GetString("Axis.ManualMin.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Lower manual limit ähnelt.
        /// </summary>
        public static string Axis_ManualMin_DisplayName {
            get {
                return ResourceManager.GetString("Axis.ManualMin.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Invalid Scaling Mode {0} ähnelt.
        ///{0}=Value.
        /// </summary>
        public static string Axis_OnScalingModeValidating_Invalid_Scaling_Mode__0_ {
            get {
                return ResourceManager.GetString("Axis_OnScalingModeValidating_Invalid_Scaling_Mode__0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Selects the static scaling mode applied to the axis ähnelt.
        /// </summary>
        public static string Axis_ScaleMode_Description {
            get {
                return ResourceManager.GetString("Axis.ScaleMode.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Static scaling mode ähnelt.
        /// </summary>
        public static string Axis_ScaleMode_DisplayName {
            get {
                return ResourceManager.GetString("Axis.ScaleMode.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The title of the axis {a03fec63-34e7-4204-8883-293f2f185f21} ähnelt.
        /// </summary>
        public static string Axis_Title_Description {
            get {
                return ResourceManager.GetString("Axis.Title.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Title ähnelt.
        /// </summary>
        public static string Axis_Title_DisplayName {
            get {
                return ResourceManager.GetString("Axis.Title.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Axis group {f2b03d4e-0add-495f-987f-6fd9b4204da9} ähnelt.
        /// </summary>
        public static string AxisGroup_AxisGroup_Axis_Group {
            get {
                return ResourceManager.GetString("AxisGroup_AxisGroup_Axis_Group", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Color of the axes canvas {021ee8a5-4717-4afc-95ae-4a2b8e24e741} ähnelt.
        /// </summary>
        public static string AxisGroup_CanvasColor_Description {
            get {
                return ResourceManager.GetString("AxisGroup.CanvasColor.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Canvas color ähnelt.
        /// </summary>
        public static string AxisGroup_CanvasColor_DisplayName {
            get {
                return ResourceManager.GetString("AxisGroup.CanvasColor.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Is the axis group enabled? {2e5e171b-b3d1-4f28-b42f-de4cdeb519c4} ähnelt.
        /// </summary>
        public static string AxisGroup_Enabled_Description {
            get {
                return ResourceManager.GetString("AxisGroup.Enabled.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Enable axis group ähnelt.
        /// </summary>
        public static string AxisGroup_Enabled_DisplayName {
            get {
                return ResourceManager.GetString("AxisGroup.Enabled.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Could not find {0} ähnelt.
        ///{0}=Shape file Path.
        /// </summary>
        public static string AxisGroup_LoadShapeFromFile_Could_not_find__0_ {
            get {
                return ResourceManager.GetString("AxisGroup_LoadShapeFromFile_Could_not_find__0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Could not load Shape from FilePath - {0} ähnelt.
        ///{0}=Error Message.
        /// </summary>
        public static string AxisGroup_LoadShapeFromFile_Could_not_load_Shape_from_FilePath___0_ {
            get {
                return ResourceManager.GetString("AxisGroup_LoadShapeFromFile_Could_not_load_Shape_from_FilePath___0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Invalid Argument(FilePath) on loading Scope Shape ähnelt.
        /// </summary>
        public static string AxisGroup_LoadShapeFromFile_Invalid_Argument__FilePath__on_loading_Scope_Shape {
            get {
                return ResourceManager.GetString("AxisGroup_LoadShapeFromFile_Invalid_Argument__FilePath__on_loading_Scope_Shape", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines if the title of the axes should be drawn {4ceb825b-ed0d-4500-a479-d9484a5191e9} ähnelt.
        /// </summary>
        public static string AxisGroup_ShowTitle_Description {
            get {
                return ResourceManager.GetString("AxisGroup.ShowTitle.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Show title ähnelt.
        /// </summary>
        public static string AxisGroup_ShowTitle_DisplayName {
            get {
                return ResourceManager.GetString("AxisGroup.ShowTitle.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die {0} , Orientation not valid for Axis underneath Chart with Displaymode {1} ähnelt.
        ///{0}=Axis name,
        ///{1}=Chart-Displaymode.
        /// </summary>
        public static string AxisGroup_Validate__0__Orientation_not_valid_for_Axis_underneath_Chart_with_Displaymode__1_ {
            get {
                return ResourceManager.GetString("AxisGroup_Validate__0__Orientation_not_valid_for_Axis_underneath_Chart_with_Displaymode__1" +
                        "_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Axisgroup must containe exactly 1 axis underneath a bar chart ähnelt.
        /// </summary>
        public static string AxisGroup_Validate_Axisgroup_underneath_Bar_Chart_needs_exactly_1_Axes {
            get {
                return ResourceManager.GetString("AxisGroup_Validate_Axisgroup_underneath_Bar_Chart_needs_exactly_1_Axes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Axisgroup must containe exactly 1 axis of type IndexAxis underneath a bar chart ähnelt.
        /// </summary>
        public static string AxisGroup_Validate_Axisgroup_underneath_Bar_Chart_needs_exactly_1_IndexAxis_ {
            get {
                return ResourceManager.GetString("AxisGroup_Validate_Axisgroup_underneath_Bar_Chart_needs_exactly_1_IndexAxis_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Axisgroup must containe exactly 1 axis of type ValueAxis underneath a bar chart ähnelt.
        /// </summary>
        public static string AxisGroup_Validate_Axisgroup_underneath_Bar_Chart_needs_exactly_1_ValueAxis_ {
            get {
                return ResourceManager.GetString("AxisGroup_Validate_Axisgroup_underneath_Bar_Chart_needs_exactly_1_ValueAxis_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Axisgroup must containe exactly 2 axes underneath a bar chart ähnelt.
        /// </summary>
        public static string AxisGroup_Validate_Axisgroup_underneath_Bar_Chart_needs_exactly_2_Axes {
            get {
                return ResourceManager.GetString("AxisGroup_Validate_Axisgroup_underneath_Bar_Chart_needs_exactly_2_Axes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Axis group must not contain any axes underneath a digital chart ähnelt.
        /// </summary>
        public static string AxisGroup_Validate_Axisgroup_underneath_DigitalChart_must_not_contain_any_Axes_ {
            get {
                return ResourceManager.GetString("AxisGroup_Validate_Axisgroup_underneath_DigitalChart_must_not_contain_any_Axes_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Axisgroup must containe exactly 2 axes underneath a XY chart ähnelt.
        /// </summary>
        public static string AxisGroup_Validate_Axisgroup_underneath_XY_Chart_needs_exactly_2_Axes {
            get {
                return ResourceManager.GetString("AxisGroup_Validate_Axisgroup_underneath_XY_Chart_needs_exactly_2_Axes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Axisgroup must containe exactly 2 axes of type ValueAxis underneath a XY chart ähnelt.
        /// </summary>
        public static string AxisGroup_Validate_Axisgroup_underneath_XY_Chart_needs_exactly_2_ValueAxes_ {
            get {
                return ResourceManager.GetString("AxisGroup_Validate_Axisgroup_underneath_XY_Chart_needs_exactly_2_ValueAxes_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Axisgroup must containe exactly 2 axes underneath a XYZ chart ähnelt.
        /// </summary>
        public static string AxisGroup_Validate_Axisgroup_underneath_XYZ_Chart_needs_exactly_2_Axes {
            get {
                return ResourceManager.GetString("AxisGroup_Validate_Axisgroup_underneath_XYZ_Chart_needs_exactly_2_Axes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Axisgroup must containe exactly 2 axes of type ValueAxis underneath a XYZ chart ähnelt.
        /// </summary>
        public static string AxisGroup_Validate_Axisgroup_underneath_XYZ_Chart_needs_exactly_2_ValueAxes_ {
            get {
                return ResourceManager.GetString("AxisGroup_Validate_Axisgroup_underneath_XYZ_Chart_needs_exactly_2_ValueAxes_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Axisgroup must containe at least 1 axis of type TimeAxix underneath a YTChart ähnelt.
        /// </summary>
        public static string AxisGroup_Validate_Axisgroup_underneath_YT_Chart_needs_exactly_1_TimeAxis_ {
            get {
                return ResourceManager.GetString("AxisGroup_Validate_Axisgroup_underneath_YT_Chart_needs_exactly_1_TimeAxis_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Axisgroup must containe at least 1 axis of type ValueAxis underneath a YTChart ähnelt.
        /// </summary>
        public static string AxisGroup_Validate_Axisgroup_underneath_YT_Chart_needs_exactly_1_ValueAxis_ {
            get {
                return ResourceManager.GetString("AxisGroup_Validate_Axisgroup_underneath_YT_Chart_needs_exactly_1_ValueAxis_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Axisgroup must containe exactly 2 axes underneath a YTchart ähnelt.
        /// </summary>
        public static string AxisGroup_Validate_Axisgroup_underneath_YT_Chart_needs_exactly_2_Axes {
            get {
                return ResourceManager.GetString("AxisGroup_Validate_Axisgroup_underneath_YT_Chart_needs_exactly_2_Axes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Two axis with {0} orientation are not valid ähnelt.
        ///{0}=axis name.
        /// </summary>
        public static string AxisGroup_Validate_Two_Axis_with__0__Orientation_are_not_valid_ {
            get {
                return ResourceManager.GetString("AxisGroup_Validate_Two_Axis_with__0__Orientation_are_not_valid_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Color of the axes canvas {021ee8a5-4717-4afc-95ae-4a2b8e24e741} ähnelt.
        /// </summary>
        public static string AxisOptions_CanvasColor_Description {
            get {
                return ResourceManager.GetString("AxisOptions.CanvasColor.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Canvas color ähnelt.
        /// </summary>
        public static string AxisOptions_CanvasColor_DisplayName {
            get {
                return ResourceManager.GetString("AxisOptions.CanvasColor.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines the color of the axis {aeae9e29-70a8-4f24-8bbe-a041e5a0f66c} ähnelt.
        /// </summary>
        public static string AxisOptions_Color_Description {
            get {
                return ResourceManager.GetString("AxisOptions.Color.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Axis color ähnelt.
        /// </summary>
        public static string AxisOptions_Color_DisplayName {
            get {
                return ResourceManager.GetString("AxisOptions.Color.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Comment of the axis {052a322e-c2a0-4f0d-9bd9-344180ab3d72} ähnelt.
        /// </summary>
        public static string AxisOptions_Comment_Description {
            get {
                return ResourceManager.GetString("AxisOptions.Comment.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Comment ähnelt.
        /// </summary>
        public static string AxisOptions_Comment_DisplayName {
            get {
                return ResourceManager.GetString("AxisOptions.Comment.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines the number of divisions of the axis grid {5ff0293e-1357-4ff1-a221-c6b499b977b1} ähnelt.
        /// </summary>
        public static string AxisOptions_Grid_Divisions_Description {
            get {
                return ResourceManager.GetString("AxisOptions.Grid-Divisions.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Grid divisions ähnelt.
        /// </summary>
        public static string AxisOptions_Grid_Divisions_DisplayName {
            get {
                return ResourceManager.GetString("AxisOptions.Grid-Divisions.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines the color of the grid in the canvas {90d43304-47fb-495f-a712-d09dce44de80} ähnelt.
        /// </summary>
        public static string AxisOptions_GridColor_Description {
            get {
                return ResourceManager.GetString("AxisOptions.GridColor.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Grid color ähnelt.
        /// </summary>
        public static string AxisOptions_GridColor_DisplayName {
            get {
                return ResourceManager.GetString("AxisOptions.GridColor.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines the line width the grid of the axis {3aa2c976-8c14-4ed2-a0f3-7f614184367b} ähnelt.
        /// </summary>
        public static string AxisOptions_GridLineWidth_Description {
            get {
                return ResourceManager.GetString("AxisOptions.GridLineWidth.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Grid line width ähnelt.
        /// </summary>
        public static string AxisOptions_GridLineWidth_DisplayName {
            get {
                return ResourceManager.GetString("AxisOptions.GridLineWidth.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Is the axis inverted? {e831cf6b-a602-4336-b661-dc6ac2e164ff} ähnelt.
        /// </summary>
        public static string AxisOptions_Inverted_Description {
            get {
                return ResourceManager.GetString("AxisOptions.Inverted.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Mirror axis ähnelt.
        /// </summary>
        public static string AxisOptions_Inverted_DisplayName {
            get {
                return ResourceManager.GetString("AxisOptions.Inverted.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Maintain aspect ratio when automatic scaling occours ähnelt.
        /// </summary>
        public static string AxisOptions_Keepaspectratio_Description {
            get {
                return ResourceManager.GetString("AxisOptions.Keepaspectratio.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Maintain aspect ratio ähnelt.
        /// </summary>
        public static string AxisOptions_Keepaspectratio_DisplayName {
            get {
                return ResourceManager.GetString("AxisOptions.Keepaspectratio.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines the line width of the axis {5c944c0f-f496-43bf-8fcc-e155333b9075} ähnelt.
        /// </summary>
        public static string AxisOptions_LineWidth_Description {
            get {
                return ResourceManager.GetString("AxisOptions.LineWidth.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Line width ähnelt.
        /// </summary>
        public static string AxisOptions_LineWidth_DisplayName {
            get {
                return ResourceManager.GetString("AxisOptions.LineWidth.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Use logarithmic scale for axis? {16760f23-af9d-4e4c-8b58-efa78a59197f} ähnelt.
        /// </summary>
        public static string AxisOptions_Logarithmic_Description {
            get {
                return ResourceManager.GetString("AxisOptions.Logarithmic.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Logarithmic scale ähnelt.
        /// </summary>
        public static string AxisOptions_Logarithmic_DisplayName {
            get {
                return ResourceManager.GetString("AxisOptions.Logarithmic.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines the higher manual limit {6e361284-38f5-4cba-93ac-b5125a03326c} ähnelt.
        /// </summary>
        public static string AxisOptions_ManualMax_Description {
            get {
                return ResourceManager.GetString("AxisOptions.ManualMax.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Higher manual limit ähnelt.
        /// </summary>
        public static string AxisOptions_ManualMax_DisplayName {
            get {
                return ResourceManager.GetString("AxisOptions.ManualMax.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines the lower manual limit {baf2769d-6080-4ece-83de-beeacf3c372f} ähnelt.
        /// </summary>
        public static string AxisOptions_ManualMin_Description {
            get {
                return ResourceManager.GetString("AxisOptions.ManualMin.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Lower manual limit ähnelt.
        /// </summary>
        public static string AxisOptions_ManualMin_DisplayName {
            get {
                return ResourceManager.GetString("AxisOptions.ManualMin.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines the precision of the axis labels {6eab8448-0259-4d6a-bf45-ff0fae106b9a} ähnelt.
        /// </summary>
        public static string AxisOptions_Precision_Description {
            get {
                return ResourceManager.GetString("AxisOptions.Precision.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Precision of axis labels ähnelt.
        /// </summary>
        public static string AxisOptions_Precision_DisplayName {
            get {
                return ResourceManager.GetString("AxisOptions.Precision.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Reference axis {e053221d-d7d1-487d-8ebb-231002398bd9} ähnelt.
        /// </summary>
        public static string AxisOptions_ReferenceAxis_Description {
            get {
                return ResourceManager.GetString("AxisOptions.ReferenceAxis.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Reference axis ähnelt.
        /// </summary>
        public static string AxisOptions_ReferenceAxis_DisplayName {
            get {
                return ResourceManager.GetString("AxisOptions.ReferenceAxis.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Selects the static scaling mode applied to the axis ähnelt.
        /// </summary>
        public static string AxisOptions_ScaleMode_Description {
            get {
                return ResourceManager.GetString("AxisOptions.ScaleMode.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Static scaling mode ähnelt.
        /// </summary>
        public static string AxisOptions_ScaleMode_DisplayName {
            get {
                return ResourceManager.GetString("AxisOptions.ScaleMode.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines if the title of the axis should be drawn {c4d43037-2dc1-4392-8b8a-8f8cb6db7365} ähnelt.
        /// </summary>
        public static string AxisOptions_ShowName_Description {
            get {
                return ResourceManager.GetString("AxisOptions.ShowName.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Show title ähnelt.
        /// </summary>
        public static string AxisOptions_ShowName_DisplayName {
            get {
                return ResourceManager.GetString("AxisOptions.ShowName.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines the number of divisions of the axis grid {5ff0293e-1357-4ff1-a221-c6b499b977b1} ähnelt.
        /// </summary>
        public static string AxisOptions_SubGrid_Divisions_Description {
            get {
                return ResourceManager.GetString("AxisOptions.SubGrid-Divisions.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Grid divisions ähnelt.
        /// </summary>
        public static string AxisOptions_SubGrid_Divisions_DisplayName {
            get {
                return ResourceManager.GetString("AxisOptions.SubGrid-Divisions.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines if the grid of the axis should be drawn {8a987aae-d7c3-46b8-bf1a-dfa148c2c30d} ähnelt.
        /// </summary>
        public static string AxisOptions_UseGrid_Description {
            get {
                return ResourceManager.GetString("AxisOptions.UseGrid.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Use grid ähnelt.
        /// </summary>
        public static string AxisOptions_UseGrid_DisplayName {
            get {
                return ResourceManager.GetString("AxisOptions.UseGrid.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines if the grid of the axis should be drawn {8a987aae-d7c3-46b8-bf1a-dfa148c2c30d} ähnelt.
        /// </summary>
        public static string AxisOptions_UseSubGrid_Description {
            get {
                return ResourceManager.GetString("AxisOptions.UseSubGrid.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Use grid ähnelt.
        /// </summary>
        public static string AxisOptions_UseSubGrid_DisplayName {
            get {
                return ResourceManager.GetString("AxisOptions.UseSubGrid.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Is the axis visible? {be96f18b-29f4-4f32-b91c-cb2f08e657d9} ähnelt.
        /// </summary>
        public static string AxisOptions_Visibility_Description {
            get {
                return ResourceManager.GetString("AxisOptions.Visibility.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Visibility ähnelt.
        /// </summary>
        public static string AxisOptions_Visibility_DisplayName {
            get {
                return ResourceManager.GetString("AxisOptions.Visibility.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Axis style ähnelt.
        /// </summary>
        public static string AxisStyle_AxisStyle_Axis_Style {
            get {
                return ResourceManager.GetString("AxisStyle_AxisStyle_Axis_Style", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines the color of the axis {aeae9e29-70a8-4f24-8bbe-a041e5a0f66c} ähnelt.
        /// </summary>
        public static string AxisStyle_Color_Description {
            get {
                return ResourceManager.GetString("AxisStyle.Color.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Axis color ähnelt.
        /// </summary>
        public static string AxisStyle_Color_DisplayName {
            get {
                return ResourceManager.GetString("AxisStyle.Color.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines if the axis should be multi-colored {874634e4-e4e4-43ce-8a7c-a09e04da2f8e} ähnelt.
        /// </summary>
        public static string AxisStyle_ColorMode_Description {
            get {
                return ResourceManager.GetString("AxisStyle.ColorMode.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Colormode ähnelt.
        /// </summary>
        public static string AxisStyle_ColorMode_DisplayName {
            get {
                return ResourceManager.GetString("AxisStyle.ColorMode.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Define whether to draw a grid ähnelt.
        /// </summary>
        public static string AxisStyle_Grid_Description {
            get {
                return ResourceManager.GetString("AxisStyle.Grid.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Draw grid ähnelt.
        /// </summary>
        public static string AxisStyle_Grid_DisplayName {
            get {
                return ResourceManager.GetString("AxisStyle.Grid.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines the color for grid lines {c232b3bd-a0a9-474f-a7b7-03cc418d08bc} ähnelt.
        /// </summary>
        public static string AxisStyle_GridColor_Description {
            get {
                return ResourceManager.GetString("AxisStyle.GridColor.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Grid color ähnelt.
        /// </summary>
        public static string AxisStyle_GridColor_DisplayName {
            get {
                return ResourceManager.GetString("AxisStyle.GridColor.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines the number of divisions of the axis grid {5ff0293e-1357-4ff1-a221-c6b499b977b1} ähnelt.
        /// </summary>
        public static string AxisStyle_GridDivisions_Description {
            get {
                return ResourceManager.GetString("AxisStyle.GridDivisions.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Grid divisions ähnelt.
        /// </summary>
        public static string AxisStyle_GridDivisions_DisplayName {
            get {
                return ResourceManager.GetString("AxisStyle.GridDivisions.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines the line width for grid lines {515559ba-dba4-40c0-86f2-9202d27fd81c} ähnelt.
        /// </summary>
        public static string AxisStyle_GridLineWidth_Description {
            get {
                return ResourceManager.GetString("AxisStyle.GridLineWidth.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Grid line width ähnelt.
        /// </summary>
        public static string AxisStyle_GridLineWidth_DisplayName {
            get {
                return ResourceManager.GetString("AxisStyle.GridLineWidth.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines the line width of the axis {5c944c0f-f496-43bf-8fcc-e155333b9075} ähnelt.
        /// </summary>
        public static string AxisStyle_Linewidth_Description {
            get {
                return ResourceManager.GetString("AxisStyle.Linewidth.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Line width ähnelt.
        /// </summary>
        public static string AxisStyle_Linewidth_DisplayName {
            get {
                return ResourceManager.GetString("AxisStyle.Linewidth.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Value too small. Grid Divions set to {1} ähnelt.
        ///{0}=Value,
        ///{1}=LastValue.
        /// </summary>
        public static string AxisStyle_OnGridDivisionsValidating_Value____0____to_small__Grid_Divions_set_to__1_ {
            get {
                return ResourceManager.GetString("AxisStyle_OnGridDivisionsValidating_Value____0____to_small__Grid_Divions_set_to__1_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Value too small. Linewidth set to {1} ähnelt.
        ///{0}=Value,
        ///{1}=LastValue.
        /// </summary>
        public static string AxisStyle_OnLineWidthValidating_Value____0____to_small__Linewidth_set_to__1_ {
            get {
                return ResourceManager.GetString("AxisStyle_OnLineWidthValidating_Value____0____to_small__Linewidth_set_to__1_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Value too small. Sub-Grid Divisions set to {1} ähnelt.
        ///{0}=Value,
        ///{1}=LastValue.
        /// </summary>
        public static string AxisStyle_OnSubGridDivisionsValidating_Value____0____to_small__Sub_Grid_Divisions_set_to__1_ {
            get {
                return ResourceManager.GetString("AxisStyle_OnSubGridDivisionsValidating_Value____0____to_small__Sub_Grid_Divisions_set_to__" +
                        "1_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines the precision of the axis labels {6eab8448-0259-4d6a-bf45-ff0fae106b9a} ähnelt.
        /// </summary>
        public static string AxisStyle_Precision_Description {
            get {
                return ResourceManager.GetString("AxisStyle.Precision.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Precision of axis labels ähnelt.
        /// </summary>
        public static string AxisStyle_Precision_DisplayName {
            get {
                return ResourceManager.GetString("AxisStyle.Precision.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines if the title of the axis should be drawn {028e9eb2-aa1d-4806-aa8e-257824675a30} ähnelt.
        /// </summary>
        public static string AxisStyle_ShowTitle_Description {
            get {
                return ResourceManager.GetString("AxisStyle.ShowTitle.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Show title ähnelt.
        /// </summary>
        public static string AxisStyle_ShowTitle_DisplayName {
            get {
                return ResourceManager.GetString("AxisStyle.ShowTitle.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines whether to show the unit {ebef1b48-040f-45b1-88fe-09564cc7e419} ähnelt.
        /// </summary>
        public static string AxisStyle_ShowUnit_Description {
            get {
                return ResourceManager.GetString("AxisStyle.ShowUnit.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Show unit ähnelt.
        /// </summary>
        public static string AxisStyle_ShowUnit_DisplayName {
            get {
                return ResourceManager.GetString("AxisStyle.ShowUnit.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Define whether to draw a sub-grid {c88c03b0-faab-4304-9a2a-2ca2030d485e} ähnelt.
        /// </summary>
        public static string AxisStyle_SubGrid_Description {
            get {
                return ResourceManager.GetString("AxisStyle.SubGrid.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Draw sub-grid ähnelt.
        /// </summary>
        public static string AxisStyle_SubGrid_DisplayName {
            get {
                return ResourceManager.GetString("AxisStyle.SubGrid.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines the number of divisions of the axis sub grid {ce7cabbf-810b-46a3-ade6-eb96e8e2eb82} ähnelt.
        /// </summary>
        public static string AxisStyle_SubGridDivisions_Description {
            get {
                return ResourceManager.GetString("AxisStyle.SubGridDivisions.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sub-grid divisions ähnelt.
        /// </summary>
        public static string AxisStyle_SubGridDivisions_DisplayName {
            get {
                return ResourceManager.GetString("AxisStyle.SubGridDivisions.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines if the grid of the axis should be drawn {8a987aae-d7c3-46b8-bf1a-dfa148c2c30d} ähnelt.
        /// </summary>
        public static string AxisStyle_UseGrid_Description {
            get {
                return ResourceManager.GetString("AxisStyle.UseGrid.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Use grid ähnelt.
        /// </summary>
        public static string AxisStyle_UseGrid_DisplayName {
            get {
                return ResourceManager.GetString("AxisStyle.UseGrid.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines if the axis labels should be drawn in scientific notation {0b386eac-042c-42f1-9af0-58f91a5c921b} ähnelt.
        /// </summary>
        public static string AxisStyle_UseScientificNotation_Description {
            get {
                return ResourceManager.GetString("AxisStyle.UseScientificNotation.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Use scientific notation ähnelt.
        /// </summary>
        public static string AxisStyle_UseScientificNotation_DisplayName {
            get {
                return ResourceManager.GetString("AxisStyle.UseScientificNotation.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Defines whether to draw the sub-grid {c8ea56ca-2b36-46b0-a6d3-47e938226afd} ähnelt.
        /// </summary>
        public static string AxisStyle_UseSubgrid_Description {
            get {
                return ResourceManager.GetString("AxisStyle.UseSubgrid.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Draw sub-grid ähnelt.
        /// </summary>
        public static string AxisStyle_UseSubgrid_DisplayName {
            get {
                return ResourceManager.GetString("AxisStyle.UseSubgrid.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Is the axis visible? {be96f18b-29f4-4f32-b91c-cb2f08e657d9} ähnelt.
        /// </summary>
        public static string AxisStyle_Visible_Description {
            get {
                return ResourceManager.GetString("AxisStyle.Visible.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Visibility ähnelt.
        /// </summary>
        public static string AxisStyle_Visible_DisplayName {
            get {
                return ResourceManager.GetString("AxisStyle.Visible.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Single Bar Chart ähnelt.
        /// </summary>
        public static string BarChart_BarChart_Single_Bar_Chart {
            get {
                return ResourceManager.GetString("BarChart_BarChart_Single_Bar_Chart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Invalid Export Konfiguration ähnelt.
        /// </summary>
        public static string BINExporter_BINExporter_Invalid_ExportKonfiguration {
            get {
                return ResourceManager.GetString("BINExporter_BINExporter_Invalid_ExportKonfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Writing data to binary file failed ähnelt.
        /// </summary>
        public static string BINExporter_DisplayEvent_Writing_data_to_binary_file_failed_ {
            get {
                return ResourceManager.GetString("BINExporter_DisplayEvent_Writing_data_to_binary_file_failed_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Binary Export to &apos;{0}&apos; failed. Enable tracing for more informations ähnelt.
        ///{0}=Export Path.
        /// </summary>
        public static string BINExporter_Export_Binary_Export_to___0___failed__Enable_tracing_for_more_informations_ {
            get {
                return ResourceManager.GetString("BINExporter_Export_Binary_Export_to___0___failed__Enable_tracing_for_more_informations_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Binary Export to &apos;{0}&apos; succeeded ähnelt.
        ///{0}=ExportPath.
        /// </summary>
        public static string BINExporter_Export_Binary_Export_to___0___succeeded_ {
            get {
                return ResourceManager.GetString("BINExporter_Export_Binary_Export_to___0___succeeded_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Error on exporting data to &apos;{0}&apos; ähnelt.
        ///{0}=Export Path.
        /// </summary>
        public static string BINExporter_ExportInternal_Error_on_exporting_data_to___0__ {
            get {
                return ResourceManager.GetString("BINExporter_ExportInternal_Error_on_exporting_data_to___0__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Binary data file &apos;{0}&apos;.&quot;\n\n&quot;&apos;{1}&apos; ähnelt.
        ///{0}=File Path,
        ///{1}=Chart Reference..
        /// </summary>
        public static string BINFinishVM_BINFinishVM_Binary_data_file____0______0_ {
            get {
                return ResourceManager.GetString("BINFinishVM_BINFinishVM_Binary_data_file____0______0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die BIN Properties ähnelt.
        /// </summary>
        public static string BINPropertySelectorVM_BINPropertySelectorVM_BIN_Properties {
            get {
                return ResourceManager.GetString("BINPropertySelectorVM_BINPropertySelectorVM_BIN_Properties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource des Typs System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Bool {
            get {
                object obj = ResourceManager.GetObject("Bool", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Color of the line end caps {64e4697a-df7e-4892-bb29-03b2f094dfc2} ähnelt.
        /// </summary>
        public static string CapStyle_CapColor_Description {
            get {
                return ResourceManager.GetString("CapStyle.CapColor.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cap Color ähnelt.
        /// </summary>
        public static string CapStyle_CapColor_DisplayName {
            get {
                return ResourceManager.GetString("CapStyle.CapColor.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Size of the line end caps {1b1d883f-b4b8-4d12-90c8-042b286f1ead} ähnelt.
        /// </summary>
        public static string CapStyle_CapSize_Description {
            get {
                return ResourceManager.GetString("CapStyle.CapSize.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cap Size ähnelt.
        /// </summary>
        public static string CapStyle_CapSize_DisplayName {
            get {
                return ResourceManager.GetString("CapStyle.CapSize.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Draw endcaps {8e24f8a2-00e4-4e64-adae-fa91d92d6337} ähnelt.
        /// </summary>
        public static string CapStyle_ShowEndcap_Description {
            get {
                return ResourceManager.GetString("CapStyle.ShowEndcap.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Draw end cap ähnelt.
        /// </summary>
        public static string CapStyle_ShowEndcap_DisplayName {
            get {
                return ResourceManager.GetString("CapStyle.ShowEndcap.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Draw startcaps {2f45ec57-1b94-4b13-8b0a-8057ef6ffd26} ähnelt.
        /// </summary>
        public static string CapStyle_ShowStartcap_Description {
            get {
                return ResourceManager.GetString("CapStyle.ShowStartcap.Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Draw start cap ähnelt.
        /// </summary>
        public static string CapStyle_ShowStartcap_DisplayName {
            get {
                return ResourceManager.GetString("CapStyle.ShowStartcap.DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Acquisition ähnelt.
        /// </summary>
        public static string Category_Acquisition {
            get {
                return ResourceManager.GetString("Category.Acquisition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die AdsAcquisition ähnelt.
        /// </summary>
        public static string Category_AdsAcquisition {
            get {
                return ResourceManager.GetString("Category.AdsAcquisition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die AnalyticsSymbol ähnelt.
        /// </summary>
        public static string Category_AnalyticsSymbol {
            get {
                return ResourceManager.GetString("Category.AnalyticsSymbol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Aspect ratio ähnelt.
        /// </summary>
        public static string Category_AspectRatio {
            get {
                return ResourceManager.GetString("Category.AspectRatio", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Autodelete ähnelt.
        /// </summary>
        public static string Category_Autodelete {
            get {
                return ResourceManager.GetString("Category.Autodelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Auto Save ähnelt.
        /// </summary>
        public static string Category_AutoSave {
            get {
                return ResourceManager.GetString("Category.AutoSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Axis ähnelt.
        /// </summary>
        public static string Category_Axis {
            get {
                return ResourceManager.GetString("Category.Axis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Axis Group ähnelt.
        /// </summary>
        public static string Category_AxisGroup {
            get {
                return ResourceManager.GetString("Category.AxisGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Axis Shared ähnelt.
        /// </summary>
        public static string Category_AxisShared {
            get {
                return ResourceManager.GetString("Category.AxisShared", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Behaviour ähnelt.
        /// </summary>
        public static string Category_Behaviour {
            get {
                return ResourceManager.GetString("Category.Behaviour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cap ähnelt.
        /// </summary>
        public static string Category_Cap {
            get {
                return ResourceManager.GetString("Category.Cap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Color ähnelt.
        /// </summary>
        public static string Category_Color {
            get {
                return ResourceManager.GetString("Category.Color", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Common ähnelt.
        /// </summary>
        public static string Category_Common {
            get {
                return ResourceManager.GetString("Category.Common", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Data ähnelt.
        /// </summary>
        public static string Category_Data {
            get {
                return ResourceManager.GetString("Category.Data", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die DbAcquisition ähnelt.
        /// </summary>
        public static string Category_DbAcquisition {
            get {
                return ResourceManager.GetString("Category.DbAcquisition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Directory ähnelt.
        /// </summary>
        public static string Category_Directory {
            get {
                return ResourceManager.GetString("Category.Directory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dynamic Style ähnelt.
        /// </summary>
        public static string Category_DynamicStyle {
            get {
                return ResourceManager.GetString("Category.DynamicStyle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Errorlist ähnelt.
        /// </summary>
        public static string Category_Errorlist {
            get {
                return ResourceManager.GetString("Category.Errorlist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Export ähnelt.
        /// </summary>
        public static string Category_Export {
            get {
                return ResourceManager.GetString("Category.Export", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die General ähnelt.
        /// </summary>
        public static string Category_General {
            get {
                return ResourceManager.GetString("Category.General", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Grid ähnelt.
        /// </summary>
        public static string Category_Grid {
            get {
                return ResourceManager.GetString("Category.Grid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Grid Shared ähnelt.
        /// </summary>
        public static string Category_GridShared {
            get {
                return ResourceManager.GetString("Category.GridShared", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Headless mode ähnelt.
        /// </summary>
        public static string Category_HeadlessMode {
            get {
                return ResourceManager.GetString("Category.HeadlessMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die I-Data ähnelt.
        /// </summary>
        public static string Category_I_Data {
            get {
                return ResourceManager.GetString("Category.I-Data", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Image ähnelt.
        /// </summary>
        public static string Category_Image {
            get {
                return ResourceManager.GetString("Category.Image", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Index-Axis ähnelt.
        /// </summary>
        public static string Category_Index_Axis {
            get {
                return ResourceManager.GetString("Category.Index-Axis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Index-Scaling ähnelt.
        /// </summary>
        public static string Category_Index_Scaling {
            get {
                return ResourceManager.GetString("Category.Index-Scaling", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die IotFileAcquisition ähnelt.
        /// </summary>
        public static string Category_IotFileAcquisition {
            get {
                return ResourceManager.GetString("Category.IotFileAcquisition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Line ähnelt.
        /// </summary>
        public static string Category_Line {
            get {
                return ResourceManager.GetString("Category.Line", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Marker ähnelt.
        /// </summary>
        public static string Category_Marker {
            get {
                return ResourceManager.GetString("Category.Marker", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Marker Window ähnelt.
        /// </summary>
        public static string Category_MarkerWindow {
            get {
                return ResourceManager.GetString("Category.MarkerWindow", resourceCulture);
            }
        }
    }
}
