namespace TwinCAT.Scope2.View.ScopeViewControlLib.Properties
{
    using System.Drawing;
    using System.IO;

    /// <summary>
    /// The texts and images of the scope view control (Resources.resx); the images are kept as
    /// the bytes of their files.
    /// </summary>
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new System.Resources.ResourceManager("TwinCAT.Scope2.View.ScopeViewControlLib.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static System.Globalization.CultureInfo Culture { get; set; }

        private static string Text(string name)
        {
            return ResourceManager.GetString(name, Culture);
        }

        private static Bitmap Image(string name)
        {
            return new Bitmap(new MemoryStream((byte[])ResourceManager.GetObject(name, Culture)));
        }

        private static Icon IconOf(string name)
        {
            return new Icon(new MemoryStream((byte[])ResourceManager.GetObject(name, Culture)));
        }

        internal static string Exception_Message_DataTypeInvalid => Text("Exception_Message_DataTypeInvalid");
        internal static string Exception_Message_DisplayOverload => Text("Exception_Message_DisplayOverload");
        internal static string Exception_Message_InvalidPrePostTrigger => Text("Exception_Message_InvalidPrePostTrigger");
        internal static string Exception_Message_InvalidSampletime_Overrange => Text("Exception_Message_InvalidSampletime_Overrange");
        internal static string Exception_Message_InvalidSampletime_Underrange => Text("Exception_Message_InvalidSampletime_Underrange");
        internal static string Exception_Message_LoadDataFile_FileTypeInvalid => Text("Exception_Message_LoadDataFile_FileTypeInvalid");
        internal static string Exception_Message_LoadFromSerialized_FileNotFound => Text("Exception_Message_LoadFromSerialized_FileNotFound");
        internal static string Exception_Message_LocalServerNotFound => Text("Exception_Message_LocalServerNotFound");
        internal static string Exception_Message_OversamplingLengthInvalid => Text("Exception_Message_OversamplingLengthInvalid");
        internal static string Exception_Message_PropertyValueOutOfRange => Text("Exception_Message_PropertyValueOutOfRange");
        internal static string Exception_Message_ScopeNotEmpty => Text("Exception_Message_ScopeNotEmpty");
        internal static string Export_Wizard_FormatSelector_Info => Text("Export_Wizard_FormatSelector_Info");
        internal static string Message_Caption_LocalScopeServerNotFound => Text("Message_Caption_LocalScopeServerNotFound");
        internal static string Message_Caption_ProgressDataSave => Text("Message_Caption_ProgressDataSave");
        internal static string Message_Caption_RemoteScopeServerNotFound => Text("Message_Caption_RemoteScopeServerNotFound");
        internal static string Message_Caption_RemoteServerStartError => Text("Message_Caption_RemoteServerStartError");
        internal static string Message_Caption_ServerPathNotFound => Text("Message_Caption_ServerPathNotFound");
        internal static string Message_Caption_StartRemoteServer => Text("Message_Caption_StartRemoteServer");
        internal static string Message_Caption_TriggerGroupError => Text("Message_Caption_TriggerGroupError");
        internal static string Message_Caption_TriggerNeedRingbuffer => Text("Message_Caption_TriggerNeedRingbuffer");
        internal static string Message_Text_LocalScopeServerNotFound => Text("Message_Text_LocalScopeServerNotFound");
        internal static string Message_Text_OversamplingRateToSmall => Text("Message_Text_OversamplingRateToSmall");
        internal static string Message_Text_RemoteScopeServerNotFound => Text("Message_Text_RemoteScopeServerNotFound");
        internal static string Message_Text_RemoteServerStartError => Text("Message_Text_RemoteServerStartError");
        internal static string Message_Text_SaveDataFailed => Text("Message_Text_SaveDataFailed");
        internal static string Message_Text_ServerPathNotFound => Text("Message_Text_ServerPathNotFound");
        internal static string Message_Text_StartRemoteServer => Text("Message_Text_StartRemoteServer");
        internal static string Message_Text_ToSmallGDICanvas => Text("Message_Text_ToSmallGDICanvas");
        internal static string Message_Text_TriggerNeedRingbuffer => Text("Message_Text_TriggerNeedRingbuffer");

        internal static Bitmap AddXCursor => Image("AddXCursor");
        internal static Bitmap AddYCursor => Image("AddYCursor");
        internal static Bitmap ChannelTile => Image("ChannelTile");
        internal static Bitmap Copy => Image("Copy");
        internal static Bitmap CursorDeltaValues => Image("CursorDeltaValues");
        internal static Bitmap DelXCursor => Image("DelXCursor");
        internal static Bitmap DelYCursor => Image("DelYCursor");
        internal static Bitmap Hex => Image("Hex");
        internal static Bitmap HideCursorStyle => Image("HideCursorStyle");
        internal static Bitmap HideCursorTimes => Image("HideCursorTimes");
        internal static Bitmap HideCursorXValues => Image("HideCursorXValues");
        internal static Bitmap HideCursorYValues => Image("HideCursorYValues");
        internal static Bitmap HideSelectionCursor => Image("HideSelectionCursor");

        internal static Icon Array_Axis => IconOf("Array_Axis");
        internal static Icon Chart => IconOf("Chart");
        internal static Icon ChartArray => IconOf("ChartArray");
        internal static Icon ChartXY => IconOf("ChartXY");
        internal static Icon XY_Axis => IconOf("XY_Axis");
        internal static Icon Y_Axis => IconOf("Y_Axis");
    }
}
