namespace CalreTra.TcDriveBase
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FlangeParametersetType : ParametersetBaseType
    {
        private string flangeTypeField;

        private MotorAddendumParameterType[] parameterField;

        public string FlangeType
        {
            get
            {
                return this.flangeTypeField;
            }
            set
            {
                this.flangeTypeField = value;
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
