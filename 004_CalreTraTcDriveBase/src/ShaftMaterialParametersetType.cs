namespace CalreTra.TcDriveBase
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ShaftMaterialParametersetType : ParametersetBaseType
    {
        private string shaftMaterialField;

        private MotorAddendumParameterType[] parameterField;

        public string ShaftMaterial
        {
            get
            {
                return this.shaftMaterialField;
            }
            set
            {
                this.shaftMaterialField = value;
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
