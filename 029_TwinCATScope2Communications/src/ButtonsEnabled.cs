using System;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Toolbar button bit set stored as long. All sets every bit except the sign bit, so any
    /// combination of the single-button flags below is contained in it.
    /// </summary>
    [Serializable]
    [Flags] // Mode should be a Flag at least for "ALL" !
    public enum ButtonsEnabled : long
    {
        None = 0,
        All = long.MaxValue, // 0x7FFFFFFFFFFFFFFF,
        AllYTMaster = 4398457520127,
        AllYT = 4398580236288,
        AllXYMaster = 410681343,
        AllXY = 433717248,
        AllXYZMaster = 2020638719,
        AllXYZ = 2043674624,
        AllArrayMaster = 406814719,
        AllArray = 429522944,
        AllDigitalMaster = 410025983,
        AllDigital = 432013312,
        AllSingleBarMaster = 519077887,
        AllSingleBar = 533725184,
        AllFusionYIMaster = 65968692756472,
        AllFusionYI = 1070596096,
        /// <summary>
        /// Helper.
        /// </summary>
        IsMaster = 270893055,
        /// <summary>
        /// Helper.
        /// </summary>
        HasMaster = 394264576,
        /// <summary>
        /// Each single flag from here on is one bit, in toolbar order. Bit 0x8000 is the cursor
        /// button, which none of the sets above holds; new buttons must use unused bits.
        /// </summary>
        RunButton = 0x0000000000000001,
        PauseButton = 0x0000000000000002,
        Splitter1 = 0x0000000000000004,
        DisplaywidthTextBox = 0x0000000000000008,
        Splitter2 = 0x0000000000000010,
        ScrollBackBig = 0x0000000000000020,
        ScrollBackSmall = 0x0000000000000040,
        ScrollForwardSmall = 0x0000000000000080,
        ScrollForwardBig = 0x0000000000000100,
        Splitter3 = 0x0000000000000200,
        PositionTextBox = 0x0000000000000400,
        Splitter4 = 0x0000000000000800,
        UndoButton = 0x0000000000001000,
        RedoButton = 0x0000000000002000,
        Splitter5 = 0x0000000000004000,
        CursorButton = 0x0000000000008000,
        PanXButton = 0x0000000000010000,
        PanXYButton = 0x0000000000020000,
        ZoomXButton = 0x0000000000040000,
        ZoomXYButton = 0x0000000000080000,
        UnzoomButton = 0x0000000000100000,
        ZoomOutMaxButton = 0x0000000000200000,
        OverviewButton = 0x0000000000400000,
        Splitter6 = 0x0000000000800000,
        MasterLabel = 0x0000000001000000,
        PanYButton = 0x0000000002000000,
        ZoomYButton = 0x0000000004000000,
        CopyToClipboard = 0x0000000008000000,
        TimelineButton = 0x0000000010000000,
        ZoomXYZPoint = 0x0000000020000000,
        PanningXYZChart = 0x0000000040000000,
        Splitter7 = 0x0000000080000000,
        SetStartButton = 0x0000000100000000, // YT Zeitfilter
        SetEndButton = 0x0000000200000000,
        SpacingButton = 0x0000000400000000,
        OffsetButton = 0x0000000800000000,
        Splitter8 = 0x0000001000000000,
        SelectModeButton = 0x0000002000000000,
        CurveTransformButton = 0x0000004000000000,
        Splitter9 = 0x0000008000000000,
        UndoDataButton = 0x0000010000000000,
        RedoDataButton = 0x0000020000000000,
        OpenCurveCreatorButton = 0x0000040000000000,
        AcceptTransformButton = 0x0000080000000000,
        DiscardTransformButton = 0x0000100000000000,
        OffsetTransformButton = 0x0000200000000000,
    }
}
