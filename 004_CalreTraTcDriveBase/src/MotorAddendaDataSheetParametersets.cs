namespace CalreTra.TcDriveBase
{

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class MotorAddendaDataSheetParametersets
    {

        private FlangeParametersetType[] flangeParametersetField;

        private BearingParametersetType[] bearingParametersetField;

        private ShaftMaterialParametersetType[] shaftMaterialParametersetField;

        private FlangeScrewingParametersetType[] flangeScrewingParametersetField;

        [System.Xml.Serialization.XmlElementAttribute("FlangeParameterset")]
        public FlangeParametersetType[] FlangeParameterset
        {
            get
            {
                return this.flangeParametersetField;
            }
            set
            {
                this.flangeParametersetField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("BearingParameterset")]
        public BearingParametersetType[] BearingParameterset
        {
            get
            {
                return this.bearingParametersetField;
            }
            set
            {
                this.bearingParametersetField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("ShaftMaterialParameterset")]
        public ShaftMaterialParametersetType[] ShaftMaterialParameterset
        {
            get
            {
                return this.shaftMaterialParametersetField;
            }
            set
            {
                this.shaftMaterialParametersetField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("FlangeScrewingParameterset")]
        public FlangeScrewingParametersetType[] FlangeScrewingParameterset
        {
            get
            {
                return this.flangeScrewingParametersetField;
            }
            set
            {
                this.flangeScrewingParametersetField = value;
            }
        }
    }
}
