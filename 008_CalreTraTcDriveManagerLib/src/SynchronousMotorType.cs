#pragma warning disable 1591
using System;
using System.Xml.Serialization;
using System.ComponentModel;


namespace CalreTra.TcDriveManagerLib
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SynchronousMotorType
    {
        private SynchronousMotorTypeBase baseField;

        private SynchronousMotorTypeBrake brakeField;

        private SynchronousMotorTypeAssembly assemblyField;

        public SynchronousMotorTypeBase Base
        {
            get
            {
                return this.baseField;
            }
            set
            {
                this.baseField = value;
            }
        }

        public SynchronousMotorTypeBrake Brake
        {
            get
            {
                return this.brakeField;
            }
            set
            {
                this.brakeField = value;
            }
        }

        public SynchronousMotorTypeAssembly Assembly
        {
            get
            {
                return this.assemblyField;
            }
            set
            {
                this.assemblyField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SynchronousMotorTypeAssembly
    {
        private string endbell_a_Field;

        private string endbell_b_Field;

        private string bearing_a_Field;

        private string bearing_b_Field;

        private string housing_Field;

        public string Endbell_a
        {
            get
            {
                return this.endbell_a_Field;
            }
            set
            {
                this.endbell_a_Field = value;
            }
        }

        public string Endbell_b
        {
            get
            {
                return this.endbell_b_Field;
            }
            set
            {
                this.endbell_b_Field = value;
            }
        }

        public string Bearing_a
        {
            get
            {
                return this.bearing_a_Field;
            }
            set
            {
                this.bearing_a_Field = value;
            }
        }

        public string Bearing_b
        {
            get
            {
                return this.bearing_b_Field;
            }
            set
            {
                this.bearing_b_Field = value;
            }
        }

        public string Housing
        {
            get
            {
                return this.housing_Field;
            }
            set
            {
                this.housing_Field = value;
            }
        }
    }
}
