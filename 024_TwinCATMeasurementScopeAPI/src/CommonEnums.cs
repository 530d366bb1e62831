using System;
using System.ComponentModel;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Mode to add a channel to scope.
    /// </summary>
    [Serializable]
    public enum AddToScopeMode
    {
        /// <summary>
        /// add on bottom
        /// </summary>
        Append = 0,
        /// <summary>
        /// insert from top
        /// </summary>
        Insert = 1,
    };

    /// <summary>
    /// Scope type of charts.
    /// </summary>
    [Serializable]
    public enum ChartType
    {
        /// <summary>
        /// Values from Digital on are single bits, while YT to ArrayBar are plain ordinals. Treat
        /// the values as stored identifiers and do not renumber them.
        /// </summary>
        None = 0,
        YT = 1,
        XY = 2,
        XYZ = 3,
        ArrayBar = 4,
        Digital = 8,
        SingleBar = 16,
        YIFusion = 32,
    }

    /// <summary>
    /// use color from.
    /// </summary>
    [Serializable]
    public enum UseColorFrom
    {
        /// <summary>
        /// Use custom color.
        /// </summary>
        CustomColor = 0,
        /// <summary>
        /// Use color of channel.
        /// </summary>
        Channel = 1,
    };

    /// <summary>
    /// use title from.
    /// </summary>
    [Serializable]
    public enum UseTitleFrom
    {
        /// <summary>
        /// no title will be exported
        /// </summary>
        False = 0,
        /// <summary>
        /// Title will be exported (from title or name of element).
        /// </summary>
        True = 1,
        /// <summary>
        /// Always name of element.
        /// </summary>
        Name = 2,
        /// <summary>
        /// Title of X Axis.
        /// </summary>
        XAxisTitle = 3,
        /// <summary>
        /// Title of Y axis.
        /// </summary>
        YAxisTitle = 4,
        /// <summary>
        /// Title of Z axis.
        /// </summary>
        ZAxisTitle = 5,
        /// <summary>
        /// (Titel of) channel 
        /// </summary>
        Channel = 6,
    };

    /// <summary>
    /// Use unit from.
    /// </summary>
    [Serializable]
    public enum UseUnitFrom
    {
        /// <summary>
        /// no unit will be exported.
        /// </summary>
        None = 0,
        /// <summary>
        /// Unit of channel will be exported (if available).
        /// </summary>
        AllChannels = 1,
    };

    /// <summary>
    /// Bit set of chart style properties shown in the GUI. Default (15) is
    /// MissingGradiantBackGround (14) plus GradiantBackGround (1).
    /// </summary>
    [Serializable]
    [Flags]
    internal enum VisibleChartStyleProperties
    {
        /// <summary>
        /// None.
        /// </summary>
        None = 0,
        /// <summary>
        /// Changing to 'true' makes gradiant background visible (and editable) in GUI.
        /// </summary>
        GradiantBackGround = 1,
        /// <summary>
        /// Current workaround for setting all elements to true.
        /// </summary>
        Default = 15,
        /// <summary>
        /// not implement feature to toggle the gradiant color
        /// </summary>
        MissingGradiantBackGround = 14,
    }

    /// <summary>
    /// Time synchronisation mode.
    /// </summary>
    [Serializable]
    public enum TimeSynchronisationModes
    {
        /// <summary>
        /// Default (-1) means no explicit choice. The existing comment marks Medium as the
        /// effective default.
        /// </summary>
        Default = -1,
        Hard = 1,
        Medium = 2, // = default
        Soft = 3,
    }

    /// <summary>
    /// Time refresh mode.
    /// </summary>
    [Serializable]
    public enum TimeRefreshMode
    {
        /// <summary>
        /// Explicit uses the assigned times directly. The other modes derive start or end time as
        /// noted beside each value.
        /// </summary>
        Explicit = 0,
        RelatedMember = 1,  // Time determined by time refresh (modifier) for start or end time is assigned.
        ParentTimeOffset = 2, // same as RelatedMember but sets start or endtime relative to assigned relative time of parent (offset).
        Duration = 3, // time and duration  (start or end time is determined by time refresh (modifier)).
        NoTime = 4, // Time not assigned at all, (computed by sim. sequence).
    }
    
    /// <summary>
    /// Constants used by the scope.
    /// Current values: should not be changed at all "on the fly".
    /// </summary>
    [Serializable]
    public static class Constants
    {
        /// <summary>
        /// Tag name used to look up the record file path.
        /// </summary>
        public const string SVDXRecordPathTag = "FilePath";
        /// <summary>
        /// Upper limit for the record sample time in nanoseconds. It must stay below int.MaxValue
        /// (2147483647).
        /// </summary>
        public const uint MaxRecordSampleTime = 2000000000; // 2000000000ns = 2000ms = 2s = CycleTime of 1 sample. Less then max value of int (uint.MaxValue = 4.294.967.295)
    }

    /// <summary>
    /// Bit flags, so ClientStart and TrigerStart can be combined. Bit 0x1 is not used.
    /// </summary>
    [Serializable]
    [Flags]
    public enum RunMode : uint
    {
        None = 0x0000,
        ClientStart = 0x0002,
        TrigerStart = 0x0004,
    }

    /// <summary>
    /// Bit set of time labels shown in the time bar.
    /// </summary>
    [Serializable]
    [Flags]
    public enum TimesEnabled
    {
        None = 0,
        /// <summary>
        /// All is the OR of the nine single bits below, 0x1FF = 511. A new label must be added to
        /// it explicitly.
        /// </summary>
        All = StartTimeLabel | Splitter1 | EndTimeLabel | Splitter2 | PositionLabel | Splitter3 | AbsTimeLabel | Splitter4 | DateLabel, // = 511
        StartTimeLabel = 0x00000001,
        Splitter1 = 0x00000002,
        EndTimeLabel = 0x00000004,
        Splitter2 = 0x00000008,
        PositionLabel = 0x00000010,
        Splitter3 = 0x00000020,
        AbsTimeLabel = 0x00000040,
        Splitter4 = 0x00000080,
        DateLabel = 0x00000100,
    }

    [Serializable]
    public enum EventExportMode
    {
        /// <summary>
        /// Layout of event export, with channels as rows or as columns.
        /// </summary>
        Channels_in_Rows = 0,
        Channels_in_Columns = 1,
    }

    [Serializable]
    public enum DataUsage
    {
        /// <summary>
        /// Roles a channel can take in a chart. The values match AxisOrientation for X through
        /// Radial.
        /// </summary>
        X = 1,
        Y = 2,
        Z = 3,
        Ring = 4,
        Radial = 5,
        Style = 10,
        Trigger = 11,
        NONE = 0,
    }

    [Serializable]
    public enum Features
    {
        /// <summary>
        /// Feature identifiers. Keep the numbers stable because they may be stored or checked
        /// against licenses.
        /// </summary>
        StartRecord = 1,
        ControlIntegration = 2,
        LongTermRecord = 3,
        AutoSave = 4,
        AutoRestartRecord = 5,
        SubSave = 6,
        DataBaseRecord = 7,
        OPCUARecord = 8,
        MQTTRecord = 9,
        IotFileRecord = 10,
        ChangeADSSymbol = 11,
        ChangeStopMode = 12,
        ExportDiadem = 13,
        ExportADS = 14,
        Reporting = 15,
        UnitByTerminalValue = 16,
        NewChannel = 17,
        Detach = 18,
        ReportingControlTool = 19,
        ExportScope = 20,
        ExportNonADSUpTo3Channels = 21,
        ExportNonADSMoreThen3Channels = 22,
        ExportOnAutoSave = 23,
        ImageRecord = 24,
        ExportImages = 25,
        Transform = 26,
        DataTrackEditor = 27,
        BasicLayer = 28,
        FullLayer = 29,
        CommentTemplates = 30,
        CommentByTrigger = 31,
    }

    [Serializable]
    public enum LayerLicenseState
    {
        /// <summary>
        /// Unknown (0) is separate from None (1), so an unchecked state is not mistaken for no
        /// license.
        /// </summary>
        Unknown = 0,
        None = 1,
        Basic = 2,
        Full = 3,
    }

    [Serializable]
    public enum ScopeLicense
    {
        None = 0,
        Base = 1,
        ProfessionalTrial = 2,
        Professional = 3,
    }

    [Serializable]
    public enum ShowErrorLog
    {
        ShowAll = 0,
        ShowNoMessage = 1,
        ShowOnlyError = 2,
    }

    /// <summary>
    /// Mode of the auto save.
    /// </summary>
    public enum AutoSaveModes
    {
        None = 0,
        SVDX = 1,
        Export = 2,
    }

    /// <summary>
    /// Orientation of an axis.
    /// </summary>
    public enum AxisOrientation
    {
        X = 1,
        Y = 2,
        Z = 3,
        Ring = 4,
        Radial = 5,
        Undefined = 0,
    }

    public enum ChannelHighlightingMode
    {
        Disabled = 0,
        Enabled = 1,
        DoubleClick = 2,
    }

    public enum CompareOperators
    {
        /// <summary>
        /// Values are ordered from Smaller to Bigger, so comparisons between operators follow that
        /// order.
        /// </summary>
        Smaller = -2,
        SmallerOrEqual = -1,
        Equal = 0,
        Different = 1,
        BiggerOrEqual = 2,
        Bigger = 3,
    }

    public enum ConditionLinkOptions
    {
        AND = 0,
        OR = 1,
        XOR = 2,
        /// <summary>
        /// Custom is 4, not 3, leaving room after XOR.
        /// </summary>
        Custom = 4,
    }

    public enum DataBaseType
    {
        UNKOWN = 0,
        SQL = 1,
        CSV = 2,
    }

    public enum DataModifyOptions
    {
        Init = 0,
        Insert = 1,
        Trim = 2,
        Replace = 3,
        Clear = 4,
        Move = 5,
        Indices = 6,
    }

    internal delegate Model.Acquisition DelAcquistionByGuid(Guid guid);

    internal delegate bool DelIsAllowedAcquistion(Guid guid);

    /// <summary>
    /// Flags, so Delete | Unlink (3) is a valid combination.
    /// </summary>
    [Flags]
    public enum DeleteOrUnlink
    {
        Unknown = 0,
        Delete = 1,
        Unlink = 2,
    }

    public enum Direction
    {
        Forward = 0,
        Reverse = 1,
    }

    public enum GraphFillMode
    {
        None = 0,
        /// <summary>
        /// Values are multiples of 32, so the fill mode sits above the low five bits.
        /// </summary>
        FromVerticalZero = 32,
        FromHorizontalZero = 64,
        FromCenter = 96,
        FromLeft = 128,
        FromRight = 256,
        FromTop = 288,
        FromBottom = 320,
        FromSource = 352,
    }

    public enum ImagesAutoDeleteMode
    {
        Disabled = 0,
        Capacity = 1,
        OlderThan = 2,
        CapacityOrOlderThan = 3,
        SameSettingLikeData = 4,
    }

    /// <summary>
    /// Key and mouse states as bits. The combined values are ORs of the single keys, for example
    /// CtrlNAltButton = 8 | 32 = 40.
    /// </summary>
    internal enum KeyStates
    {
        None = 0,
        LeftMouseButton = 1,
        RightMouseButton = 2,
        ShiftButton = 4,
        CtrlButton = 8,
        MiddleMouseButton = 16,
        AltButton = 32,
        CtrlNAltButton = CtrlButton | AltButton,
        CtrlNAltNShiftButton = CtrlButton | AltButton | ShiftButton,
        CtrlNShiftButton = CtrlButton | ShiftButton,
        AltNShiftButton = AltButton | ShiftButton,
    }

    /// <summary>
    /// Line style bits. The low bits give the style, 0x1000 to 0x4000 choose the target (line, fill
    /// area or marker), and the high bytes hold color and transparency masks.
    /// </summary>
    [Flags]
    public enum Linestate : ulong
    {
        None = 0x0,
        Normal = 0x1,
        Bold = 0x2,
        MediumBold = 0x4,
        Invisible = 0x8,
        Up = 0x10,
        Down = 0x20,
        Dashed = 0x100,
        /// <summary>
        /// Combined value: ApplyToLine | Dashed = 0x1000 | 0x100 = 0x1100.
        /// </summary>
        DashedLine = ApplyToLine | Dashed,
        /// <summary>
        /// Marker arrows include the ApplyToMark bit: 0x4000 | 0x400 = 0x4400.
        /// </summary>
        MarkerArrowRight = ApplyToMark | 0x400,
        MarkerArrowLeft = ApplyToMark | 0x800,
        ApplyToLine = 0x1000,
        ApplyToFillArea = 0x2000,
        ApplyToMark = 0x4000,
        ApplyToLineNMarkNFill = ApplyToLine | ApplyToFillArea | ApplyToMark,
        InvisibleLine = ApplyToLine | Invisible,
        InvisibleMark = ApplyToMark | Invisible,
        InvisibleLineNMark = ApplyToLine | ApplyToMark | Invisible,
        LineUp = ApplyToLine | Up,
        LineDown = ApplyToLine | Down,
        MarkUp = ApplyToMark | Up,
        MarkDown = ApplyToMark | Down,
        LineNMarkUp = ApplyToLine | ApplyToMark | Up,
        LineNMarkDown = ApplyToLine | ApplyToMark | Down,
        NormalLine = ApplyToLine | Normal,
        NormalLineUp = ApplyToLine | Normal | Up,
        NormalLineDown = ApplyToLine | Normal | Down,
        NormalFill = ApplyToFillArea | Normal,
        NormalMark = ApplyToMark | Normal,
        NormalMarkUp = ApplyToMark | Normal | Up,
        NormalMarkDown = ApplyToMark | Normal | Down,
        NormalLineNMark = ApplyToLine | ApplyToMark | Normal,
        NormalLineNMarkUp = ApplyToLine | ApplyToMark | Normal | Up,
        NormalLineNMarkDown = ApplyToLine | ApplyToMark | Normal | Down,
        BoldLine = ApplyToLine | Bold,
        BoldLineUp = ApplyToLine | Bold | Up,
        BoldLineDown = ApplyToLine | Bold | Down,
        BoldMark = ApplyToMark | Bold,
        BoldMarkUp = ApplyToMark | Bold | Up,
        BoldMarkDown = ApplyToMark | Bold | Down,
        BoldLineNMark = ApplyToLine | ApplyToMark | Bold,
        BoldLineNMarkUp = ApplyToLine | ApplyToMark | Bold | Up,
        BoldLineNMarkDown = ApplyToLine | ApplyToMark | Bold | Down,
        MediumBoldLine = ApplyToLine | MediumBold,
        MediumBoldLineUp = ApplyToLine | MediumBold | Up,
        MediumBoldLineDown = ApplyToLine | MediumBold | Down,
        MediumBoldMark = ApplyToMark | MediumBold,
        MediumBoldMarkUp = ApplyToMark | MediumBold | Up,
        MediumBoldMarkDown = ApplyToMark | MediumBold | Down,
        MediumBoldLineNMark = ApplyToLine | ApplyToMark | MediumBold,
        MediumBoldLineNMarkUp = ApplyToLine | ApplyToMark | MediumBold | Up,
        MediumBoldLineNMarkDown = ApplyToLine | ApplyToMark | MediumBold | Down,
        /// <summary>
        /// Colored covers all three color masks: 0xFF00000000 | 0xFF000000 | 0xFF0000 =
        /// 0xFFFFFF0000.
        /// </summary>
        Colored = ColoredRed | ColoredGreen | ColoredBlue,
        ColoredRed = 0xFF00000000,
        ColoredGreen = 0xFF000000,
        ColoredBlue = 0xFF0000,
        Transparent = 0xFF0000000000,
    }

    public enum MarkConfiguration
    {
        Off = 0,
        On = 1,
        Auto = 2,
    }

    /// <summary>
    /// Marker parts as bits, so one marker can combine a circle, a fill and a cross.
    /// </summary>
    [Flags]
    public enum MarkerType : uint
    {
        None = 0,
        Circle = 1,
        Marker = 2,
        Fill = 4,
        Cross = 8,
    }

    public enum MouseModes
    {
        NONE = 0,
        CURSOR = 1,
        ZOOM_X = 2,
        ZOOM_Y = 3,
        ZOOM_XY = 4,
        PANNING_X = 5,
        PANNING_XY = 6,
        PANNING_Y = 7,
        MODIFY = 8,
        SELECT = 9,
        TRANSFORM = 10,
    }

    public enum NameType
    {
        Custom = 0,
        Acquisition = 1,
        DetailLevel = 2,
    }

    public enum ReportChartBackground
    {
        Light = 0,
        Transparent = 1,
        Dark = 2,
        AsDesigned = 3,
    }

    public enum ScopeViewDetailLevel
    {
        Default = 0,
        ExtendedXYOnly = 2,
        /// <summary>
        /// Extended (0xFFFF) and FullAly (0xFFFFF) are broad bit masks, where FullAly adds four
        /// bits over Extended.
        /// </summary>
        Extended = 0xFFFF,
        FullAly = 0xFFFFF,
    }

    [Flags]
    public enum SequenceExportLocations
    {
        /// <summary>
        /// The Description text is the label shown for each location.
        /// </summary>
        [Description("Project folder")]
        ProjectPath = 1,
        [Description("Choose path...")]
        CustomPath = 2,
    }

    [Flags]
    public enum SequenceExportOptions
    {
        /// <summary>
        /// Flags, so Compressed | HeadTimeStamp (3) is valid.
        /// </summary>
        None = 0,
        Compressed = 1,
        HeadTimeStamp = 2,
    }

    public enum ShapeFillMode
    {
        None = 0,
        FromFirst = 1,
    }

    public enum StyleType
    {
        Opacity = 0,
        Color = 1,
        Dynamic = 2,
    }

    public enum SymbolArea
    {
        None = 0,
        Retain = 1,
        Local = 2,
        Input = 3,
        Memory = 4,
        Output = 5,
    }

    public enum TimesAbsoluteTypes
    {
        None = 0,
        Default = 1,
        Custom = 2,
    }

    public enum TriggerCombineOptions
    {
        AND = 0,
        OR = 1,
    }

    public enum TriggerExportTimeModes
    {
        LastData = 0,
        SinceLastTrigger = 1,
        TimeRange = 2,
    }
}
