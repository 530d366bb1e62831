using System.Collections.Generic;
using System;

namespace CalreTra.TcDriveManagerLib
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class DriveManagerPrj
    {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DriveRef")]
        public List<DriveRefType> DriveRefs
        {
            get
            {
                return this.driveRefField;
            }
            set
            {
                this.driveRefField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public List<IDriveRefTypeContainer> DCLinks
        {
            get
            {
                return this.dclinks;
            }
        }

        public static string GetDCLinkConnectedRegenPath(IDriveRefTypeContainer dclink)
        {
            DriveRefType __dclink = DMUtil.GetDriveRef(dclink);
            if (__dclink?.Data != null)
            {
                if (__dclink.Data.IsPowerSupply)
                {
                    return __dclink.Data.Infeed?.ConnectedRegen?.ConnectedPath;
                }
                else if (__dclink.Data.IsRegenerator)
                {
                    return __dclink.Data.Regenerator?.ConnectedRegen?.ConnectedPath;
                }
            }
            return null;
        }
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
            }
        }

        private List<DriveRefType> driveRefField = new List<DriveRefType>();
        private string versionField;
        private List<IDriveRefTypeContainer> dclinks = new List<IDriveRefTypeContainer>();
    }
}
