namespace CalreTra.TcDriveBase
{
  using System.Xml.Serialization;

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [System.SerializableAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  public partial class DriveType : ElementBaseType
  {

      private string groupTypeField;
      
      private NameType[] nameField;

      private string infeedModuleField;

      private string axisModuleField;

      private string capacitanceModuleField;

      private string chopperModuleField;

      private string regeneratorModuleField;

      private string couplingModuleField;

      private DriveParameterType[] parameterField;

      /// <remarks/>
      public string GroupType {
          get {
              return this.groupTypeField;
          }
          set {
              this.groupTypeField = value;
          }
      }

      /// <remarks/>
      [System.Xml.Serialization.XmlElementAttribute("Name")]
      public NameType[] Name {
          get {
              return this.nameField;
          }
          set {
              this.nameField = value;
          }
      }

      /// <remarks/>
      public string InfeedModule
      {
          get
          {
              return this.infeedModuleField;
          }
          set
          {
              this.infeedModuleField = value;
          }
      }

        /// <remarks/>
        public string AxisModule
        {
            get
            {
                return this.axisModuleField;
            }
            set
            {
                this.axisModuleField = value;
            }
        }

        /// <remarks/>
        public string CapacitanceModule
        {
            get
            {
                return this.capacitanceModuleField;
            }
            set
            {
                this.capacitanceModuleField = value;
            }
        }

        /// <remarks/>
        public string ChopperModule
        {
            get
            {
                return this.chopperModuleField;
            }
            set
            {
                this.chopperModuleField = value;
            }
        }

        /// <remarks/>
        public string RegeneratorModule
        {
            get
            {
                return this.regeneratorModuleField;
            }
            set
            {
                this.regeneratorModuleField = value;
            }
        }

        /// <remarks/>
        public string CouplingModule
        {
            get
            {
                return this.couplingModuleField;
            }
            set
            {
                this.couplingModuleField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
      public DriveParameterType[] Parameter {
          get {
              return this.parameterField;
          }
          set {
              this.parameterField = value;
          }
      }
    }
}
