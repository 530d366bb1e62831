namespace CalreTra.TcDriveBase
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FlangeScrewingParametersetType : ParametersetBaseType
    {

        private string screwingField;

        private MotorAddendumParameterType[] parameterField;

        public string Screwing
        {
            get
            {
                return this.screwingField;
            }
            set
            {
                this.screwingField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public MotorAddendumParameterType[] Parameter
        {
            get
            {
                return this.parameterField;
            }
            set
            {
                this.parameterField = value;
            }
        }
    }
}
