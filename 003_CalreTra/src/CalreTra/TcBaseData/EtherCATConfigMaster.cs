namespace CalreTra.TcBaseData
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class EtherCATConfigMaster
    {

        private EtherCATConfigMasterInfo infoField;

        private EtherCATConfigMasterMailboxStates mailboxStatesField;

        private EtherCATConfigMasterEoE eoEField;

        private ECatCmdType[] initCmdsField;

        public EtherCATConfigMasterInfo Info
        {
            get
            {
                return this.infoField;
            }
            set
            {
                this.infoField = value;
            }
        }

        public EtherCATConfigMasterMailboxStates MailboxStates
        {
            get
            {
                return this.mailboxStatesField;
            }
            set
            {
                this.mailboxStatesField = value;
            }
        }

        public EtherCATConfigMasterEoE EoE
        {
            get
            {
                return this.eoEField;
            }
            set
            {
                this.eoEField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("InitCmd", IsNullable=false)]
        public ECatCmdType[] InitCmds {
            get {
                return this.initCmdsField;
            }
            set {
                this.initCmdsField = value;
            }
        }
    }
}
