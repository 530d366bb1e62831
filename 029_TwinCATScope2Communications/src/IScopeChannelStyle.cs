/*
 * Declares the display settings of one scope channel: colours kept as int values, the look of
 * lines, marks, fills and caps, a Y offset, scale factor and bit mask with X counterparts, a time
 * shift, the series type, min/max display and the resulting units for both axes. Every member is a
 * read-write property, so the implementer holds all of this state.
 */
using TwinCAT.TargetBrowser.Utilities.Units;

namespace TwinCAT.Scope2.Communications
{
    public interface IScopeChannelStyle
	{
        int ColorValue { get; set; }
        bool SolidLine { get; set; }
        bool Marks { get; set; }
        float LineWidth { get; set; }
        bool Antialias { get; set; }
        double Offset { get; set; }
        ulong BitMask { get; set; }
        bool ShowCursorValue { get; set; }
        bool Visible { get; set; }
        int MarkColorValue { get; set; }
        int MarkSize { get; set; }
        double ScaleFactor { get; set; }
        long TimeShift { get; set; }
        string Comment { get; set; }
        bool AutoMarks { get; set; }
        double XOffset { get; set; }
        double XScaleFactor { get; set; }
        ulong XBitMask { get; set; }
        uint FillMode { get; set; }
        int FillColorValue { get; set; }
        bool EndCap { get; set; }
        bool StartCap { get; set; }
        double CapSize { get; set; }
        int CapColorValue { get; set; }
        /// <summary>
        /// SeriesType takes a SeriesTypes value, where Line to ExtendedLine are 0 to 4 and
        /// MarksOnly is 7.
        /// </summary>
        SeriesTypes SeriesType { get; set; }
        bool ShowMin { get; set; }
        bool ShowMax { get; set; }

        /// <summary>
        /// Both unit properties use UnitConfiguration from the target browser units namespace, not
        /// IUnit from this one.
        /// </summary>
        UnitConfiguration ResultingUnit { get; set; }
        UnitConfiguration XResultingUnit { get; set; }
    }
}
