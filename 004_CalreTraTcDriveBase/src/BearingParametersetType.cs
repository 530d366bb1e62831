namespace CalreTra.TcDriveBase
{

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class BearingParametersetType : ParametersetBaseType
    {
        private string bearingTypeField;

        private MotorAddendumParameterType[] parameterField;

        public string BearingType
        {
            get
            {
                return this.bearingTypeField;
            }
            set
            {
                this.bearingTypeField = value;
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
