/*
 * Reads startup list entries from XML elements. The base class picks an entry's data text from the
 * first data child it finds among several element names. Two derived classes add addressing
 * fields: SoE entries take IDN and SubItem, and CoE entries take Index and SubIndex. Each field
 * copies the child element's text as a string and stays null when that child is absent.
 */
using System.Xml.Linq;

namespace CalreTra.TcDriveManagerLib
{
    internal class DMStartupListItem
    {
        /// <summary>
        /// Checks the candidate child names in a fixed order and returns the text of the first one
        /// present, so an element with both Data and DataINT yields the Data text; the value is
        /// never converted according to its type name.
        /// </summary>
        protected string GetData(XElement soeEle)
        {
            if (soeEle.Element("Data") != null)     // String data.
            {
                return soeEle.Element("Data")!.Value;
            }
            else if (soeEle.Element("DataString") != null)
            {
                return soeEle.Element("DataString")!.Value;
            }
            else if (soeEle.Element("DataINT") != null)
            {
                return soeEle.Element("DataINT")!.Value;
            }
            else if (soeEle.Element("DataDINT") != null)
            {
                return soeEle.Element("DataDINT")!.Value;
            }
            else if (soeEle.Element("DataUINT") != null)
            {
                return soeEle.Element("DataUINT")!.Value;
            }
            else if (soeEle.Element("DataUDINT") != null)
            {
                return soeEle.Element("DataUDINT")!.Value;
            }
            else if (soeEle.Element("DataFLOAT") != null)
            {
                return soeEle.Element("DataFLOAT")!.Value;
            }
            else
            {
                // When none of the known data children exist it returns empty rather than null, so
                // Data in the derived classes is never null after construction.
                return string.Empty;
            }
        }
    }

    internal class SoEDMStartupListItem : DMStartupListItem
    {
        public string? IDN = null;
        public string? SubItem = null;
        public string? Data = null;

        internal SoEDMStartupListItem(XElement soeEle)
        {
            XElement? idnEle = soeEle.Element("IDN");
            XElement? subItemEle = soeEle.Element("SubItem");
            // A missing IDN or SubItem child leaves the matching field null, while Data is still
            // filled from GetData.
            if (idnEle != null)
            {
                this.IDN = idnEle.Value;
            }
            if (subItemEle != null)
            {
                this.SubItem = subItemEle.Value;
            }

            this.Data = GetData(soeEle);
        }
    }

    internal class CoEDMStartupListItem : DMStartupListItem
    {
        public string? Index = null;
        public string? SubIndex = null;
        public string? Data = null;

        internal CoEDMStartupListItem(XElement coeEle)
        {
            XElement? indexEle = coeEle.Element("Index");
            XElement? subIndexEle = coeEle.Element("SubIndex");
            if (indexEle != null)
            {
                this.Index = indexEle.Value;
            }
            if (subIndexEle != null)
            {
                this.SubIndex = subIndexEle.Value;
            }

            this.Data = GetData(coeEle);
        }
    }
}
