namespace CalreTra.TcDriveManagerLib {
    public class CouplingType : IDriveTree {
        public CouplingType(IDriveTree parent)
        {
            this.Parent = parent;
        }
        public int NrOfChannels { get; set; }
        public IDriveTree Parent { get; set; }
        /// <summary>
        /// Copies the data of this CouplingType instance to the supplied target CouplingType instance
        /// </summary>
        internal void CopyTo(CouplingType coupler) {
            // A null target is ignored silently; callers create the target coupler first when it
            // is missing.
            if(!(coupler == null)) {
                coupler.NrOfChannels = this.NrOfChannels;
            }
        }

        /// <summary>
        /// Loads the data of the supplied Xml Linq instance into the current CouplingType instance.
        /// </summary>
        /// <param name="xeleThis">This parameter specifies the Xml Linq element to be read</param>
        internal void ReadXml(System.Xml.Linq.XElement xeleThis) {
            if(!(xeleThis == null)) {
                System.Xml.Linq.XElement xeleNrOfChannels = xeleThis.Element("NrOfChannels");
                // A missing NrOfChannels element leaves the current value unchanged.
                if(!(xeleNrOfChannels == null)) {
                    // XmlConvert.ToInt32 parses invariant XML format and throws FormatException or
                    // OverflowException on a non-numeric or out-of-range value, so a bad
                    // NrOfChannels aborts the whole drive read.
                    this.NrOfChannels = System.Xml.XmlConvert.ToInt32(xeleNrOfChannels.Value);
                }
            }
        }
         
        /// <summary>
        /// Writes the data of the current CouplingType instance to an configuration xml file.
        /// </summary>
        /// <param name="writer">The XmlWriter of the file to be written to</param>
        internal void WriteXml(System.Xml.XmlWriter writer) {
            if(!(writer == null)) {
                writer.WriteStartElement("Coupler");
                // ToString uses the current culture, while ReadXml parses with XmlConvert, so
                // reading it back depends on an invariant-style integer format.
                writer.WriteElementString("NrOfChannels",this.NrOfChannels.ToString());
                writer.WriteEndElement();
            }
        }
    }
}
