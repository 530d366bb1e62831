using System.Xml.Linq;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// An SoE parameter of an old (DM1) axis configuration: the IDN (e.g. "S-0-0091"), an
    /// optional sub item and its value, kept as the text of the element it was read from.
    /// </summary>
    internal class SoEParameter
    {
        public string IDN { get; set; }

        public string SubItem { get; set; }

        public string DataFLOAT { get; set; }

        public string DataString { get; set; }

        public string DataUnit { get; set; }

        /// <summary>Reads the child elements of the same names; missing ones stay null.</summary>
        public void ReadXml(XElement soeEle)
        {
            IDN = soeEle.Element("IDN")?.Value;
            SubItem = soeEle.Element("SubItem")?.Value;
            DataFLOAT = soeEle.Element("DataFLOAT")?.Value;
            DataString = soeEle.Element("DataString")?.Value;
            DataUnit = soeEle.Element("DataUnit")?.Value;
        }
    }
}
