using System;
using System.Windows.Forms;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Asked of GetAdditionalInformation handlers for the tooltip of the sample PosIdx: a header,
    /// how the x and y rows are written, and a text appended below them.
    /// </summary>
    public class GetAdditionalInformationArgs : EventArgs
    {
        public GetAdditionalInformationArgs(int posIdx)
        {
            PosIdx = posIdx;
            XInfo = new AdditionalDimensionInfo();
            YInfo = new AdditionalDimensionInfo();
        }

        public int PosIdx { get; private set; }
        public string Header { get; set; }
        public AdditionalDimensionInfo XInfo { get; private set; }
        public AdditionalDimensionInfo YInfo { get; private set; }
        public string AdditionalInfoString { get; set; }
    }

    /// <summary>
    /// How one row (x or y) of a tooltip is written: shown or not, a text that replaces the value,
    /// rounding, and a text such as a unit appended to it.
    /// </summary>
    public class AdditionalDimensionInfo
    {
        public bool Allow { get; set; } = true;
        public string Value { get; set; }
        public bool Round { get; set; }
        public int RoundDigits { get; set; }
        public string AdditionalInfo { get; set; }
    }

    /// <summary>
    /// Lines of information about one point of a 3D graph.
    /// </summary>
    public class AdditionalInformation
    {
        public AdditionalInformation(string[] lines)
        {
            Lines = lines ?? new string[0];
        }

        public string[] Lines { get; private set; }

        public override string ToString()
        {
            return string.Join(Environment.NewLine, Lines);
        }
    }

    /// <summary>
    /// Asks the handlers of CollectAdditionalInformation for the information of the point Index.
    /// </summary>
    public class AdditionalInformationEventArgs : EventArgs
    {
        public AdditionalInformationEventArgs(int index)
        {
            Index = index;
        }

        public int Index { get; private set; }
        public AdditionalInformation AdditionalInformation { get; set; }
    }
}
