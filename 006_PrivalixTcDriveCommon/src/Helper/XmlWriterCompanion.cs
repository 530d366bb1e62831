using System;

namespace Privalix.TcDriveCommon.Helper
{
    /// <summary>
    /// Goes along with the writing of an XML file and tells the writers for which file version
    /// they write; the companion created last is the one in use.
    /// </summary>
    public class XmlWriterCompanion
    {
        public XmlWriterCompanion(Version compatibleVersion)
        {
            CompatibleVersion = compatibleVersion;
            LastCreatedCompanion = this;
        }

        public static XmlWriterCompanion LastCreatedCompanion { get; private set; }

        /// <summary>The oldest program version that must be able to read the file.</summary>
        public Version CompatibleVersion { get; }
    }
}
