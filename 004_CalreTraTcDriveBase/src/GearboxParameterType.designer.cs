namespace CalreTra.TcDriveBase {
    using System;
    using System.Xml.Serialization;
    using System.Collections.Generic;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GearboxParameterType : ParameterBaseType {

        private GearboxDataNameType nameField;

        private DataType dataField;

        private DataTableType[] dataTableField;

        /// <remarks/>
        public GearboxDataNameType Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }

        /// <remarks/>
        public DataType Data {
            get {
                return this.dataField;
            }
            set {
                this.dataField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DataTable")]
        public DataTableType[] DataTable {
            get {
                return this.dataTableField;
            }
            set {
                this.dataTableField = value;
            }
        }

        /// <summary>
        /// definitions of the gearbox parameters
        /// </summary>
        public static Dictionary<GearboxDataNameType,DatasheetParameterDefinition> ParameterDefinition
        {
            get
            {
return new Dictionary<GearboxDataNameType,DatasheetParameterDefinition>(){
{GearboxDataNameType.AdditonalDescriptionNote,new DatasheetParameterDefinition("AdditonalDescriptionNote", "Additional description", "Additional description first column is the lcid En-US = 1033, DE-DE = 1031, invariant = 127 second column is the id of the documentation",new MultiDataTableType(new List<DataTableType>(){new DataTableType(DataTypeType.int321,false,0,false,DataSheetDataUnitType.none,false,DataSheetDataUnitType.none), new DataTableType(DataTypeType.visibleString1,false,0,false,DataSheetDataUnitType.none,false,DataSheetDataUnitType.none)}))},
{GearboxDataNameType.GearboxConstructionType,new DatasheetParameterDefinition("GearboxConstructionType", "Gearbox construction type", "type of the gearbox construction 0 planetary shaft gearbox 1 planetary flange gearbox 2 angular shaft planetary gearbox 3 angular flange planetary gearbox",new DataType(DataTypeType.visibleString,false,0,false,DataSheetDataUnitType.none,false,DataSheetDataUnitType.none))},
{GearboxDataNameType.Documentation,new DatasheetParameterDefinition("Documentation", "Documentation hyperlink", "Link to the documentation\n1st col: the lcid En-US = 1033, DE-DE = 1031, invariant = 127\n2nd col: the url hyperlink of the documentation\n3rd col: the id of the documentation\n",new MultiDataTableType(new List<DataTableType>(){new DataTableType(DataTypeType.int321,false,0,false,DataSheetDataUnitType.none,false,DataSheetDataUnitType.none), new DataTableType(DataTypeType.visibleString1,false,0,false,DataSheetDataUnitType.none,false,DataSheetDataUnitType.none), new DataTableType(DataTypeType.visibleString1,false,0,false,DataSheetDataUnitType.none,false,DataSheetDataUnitType.none)}))},
{GearboxDataNameType.ImageID,new DatasheetParameterDefinition("ImageID", "id of the image", "image file id",new DataType(DataTypeType.visibleString,false,0,false,DataSheetDataUnitType.none,false,DataSheetDataUnitType.none))},
{GearboxDataNameType.MeasurementSheet,new DatasheetParameterDefinition("MeasurementSheet", "measurement sheet", "index of the measurement sheet",new DataType(DataTypeType.visibleString,false,0,false,DataSheetDataUnitType.none,false,DataSheetDataUnitType.none))},
{GearboxDataNameType.FeatherKeyMeasurementSheet,new DatasheetParameterDefinition("FeatherKeyMeasurementSheet", "Feather key measurement sheet", "file id of the feather key measurement sheet pic",new DataType(DataTypeType.visibleString,false,0,false,DataSheetDataUnitType.none,false,DataSheetDataUnitType.none))},
{GearboxDataNameType.DrawingHyperlink,new DatasheetParameterDefinition("DrawingHyperlink", "Drawing of the gearbox", "Hyperlink for the drawing",new DataType(DataTypeType.visibleString,false,0,false,DataSheetDataUnitType.none,false,DataSheetDataUnitType.none))},
{GearboxDataNameType.CADHyperlink,new DatasheetParameterDefinition("CADHyperlink", "Step model", "Hyperlink for the step model",new DataType(DataTypeType.visibleString,false,0,false,DataSheetDataUnitType.none,false,DataSheetDataUnitType.none))},
{GearboxDataNameType.CADFileID,new DatasheetParameterDefinition("CADFileID", "Step model id", "ID of the step file",new DataType(DataTypeType.visibleString,false,0,false,DataSheetDataUnitType.none,false,DataSheetDataUnitType.none))},
{GearboxDataNameType.HygienicDesign,new DatasheetParameterDefinition("HygienicDesign", "Hygienic design", "Is the gear box hygienic design",new DataType(DataTypeType.boolean,false,0,false,DataSheetDataUnitType.none,false,DataSheetDataUnitType.none))},
{GearboxDataNameType.IPclass,new DatasheetParameterDefinition("IPclass", "International protection class", "International protection class of the gearbox cf. IPClassEnumType. the number is mainly used directly (IP65 -> 65) For special stuff like IP69K cf. the enum definition",new DataType(DataTypeType.int16,false,0,false,DataSheetDataUnitType.none,false,DataSheetDataUnitType.none))},
{GearboxDataNameType.Efficiency,new DatasheetParameterDefinition("Efficiency", "Efficiency at full load", "Efficiency at full load",new DataType(DataTypeType.real64,false,0,false,DataSheetDataUnitType.none,false,DataSheetDataUnitType.none))},
{GearboxDataNameType.NoLoadRunningTorque,new DatasheetParameterDefinition("NoLoadRunningTorque", "Mean no load running torque torque at the input side", "Mean no load running torque torque at the input side",new DataType(DataTypeType.real64,false,0,false,DataSheetDataUnitType.none,true,DataSheetDataUnitType.newtonmetre))},
{GearboxDataNameType.NomOutTorque,new DatasheetParameterDefinition("NomOutTorque", "Nominal torque at the output", "Nominal torque at the output",new DataType(DataTypeType.real64,false,0,false,DataSheetDataUnitType.none,true,DataSheetDataUnitType.newtonmetre))},
{GearboxDataNameType.MaxOutTorque,new DatasheetParameterDefinition("MaxOutTorque", "Maximal torque at the output", "Maximal torque at the output",new DataType(DataTypeType.real64,false,0,false,DataSheetDataUnitType.none,true,DataSheetDataUnitType.newtonmetre))},
{GearboxDataNameType.NrOfGearStages,new DatasheetParameterDefinition("NrOfGearStages", "Number of gear stages", "Number of gear stages",new DataType(DataTypeType.int32,false,0,false,DataSheetDataUnitType.none,false,DataSheetDataUnitType.none))},
{GearboxDataNameType.GearRatioNumerator,new DatasheetParameterDefinition("GearRatioNumerator", "Gear ratio from input to output numerator", "Gear ratio from input to output numerator",new DataType(DataTypeType.int32,false,0,false,DataSheetDataUnitType.none,false,DataSheetDataUnitType.none))},
{GearboxDataNameType.GearRatioDenominator,new DatasheetParameterDefinition("GearRatioDenominator", "Gear ratio from input to output denominator", "Gear ratio from input to output denominator",new DataType(DataTypeType.int32,false,0,false,DataSheetDataUnitType.none,false,DataSheetDataUnitType.none))},
{GearboxDataNameType.MaxInputSpeed,new DatasheetParameterDefinition("MaxInputSpeed", "Maximal speed at the motor side", "Maximal input speed",new DataType(DataTypeType.real64,false,0,false,DataSheetDataUnitType.none,true,DataSheetDataUnitType.revolutionsminuterpm))},
{GearboxDataNameType.EmergencyStopTorque,new DatasheetParameterDefinition("EmergencyStopTorque", "Maximal emergency torque", "Maximal torque in the emergency stop case at the output",new DataType(DataTypeType.real64,false,0,false,DataSheetDataUnitType.none,true,DataSheetDataUnitType.newtonmetre))},
{GearboxDataNameType.InertiaDriveSide,new DatasheetParameterDefinition("InertiaDriveSide", "Inertia motor side", "Inertia of the gearbox with respect to the motor side",new DataType(DataTypeType.real64,false,0,false,DataSheetDataUnitType.none,true,DataSheetDataUnitType.momentofinertia))},
{GearboxDataNameType.NomInputSpeed,new DatasheetParameterDefinition("NomInputSpeed", "Nominal speed at the motor side", "Allowed nominal speed at the motor side",new DataType(DataTypeType.real64,false,0,false,DataSheetDataUnitType.none,true,DataSheetDataUnitType.revolutionsminuterpm))},
{GearboxDataNameType.Lifetime,new DatasheetParameterDefinition("Lifetime", "Lifetime", "Nominal lifetime of the gearbox",new DataType(DataTypeType.real64,false,0,false,DataSheetDataUnitType.none,true,DataSheetDataUnitType.hour))},
{GearboxDataNameType.MinTemp,new DatasheetParameterDefinition("MinTemp", "Min Temperature", "Minimal operational temperature",new DataType(DataTypeType.real64,false,0,false,DataSheetDataUnitType.none,true,DataSheetDataUnitType.degreeCelsius))},
{GearboxDataNameType.MaxTemp,new DatasheetParameterDefinition("MaxTemp", "Max Temperature", "Maximal operational temperature",new DataType(DataTypeType.real64,false,0,false,DataSheetDataUnitType.none,true,DataSheetDataUnitType.degreeCelsius))},
{GearboxDataNameType.Backlash,new DatasheetParameterDefinition("Backlash", "Backlash", "Backlash between motor and load side",new DataType(DataTypeType.real64,false,0,false,DataSheetDataUnitType.none,true,DataSheetDataUnitType.minuteangle))},
{GearboxDataNameType.TorsionalRigidity,new DatasheetParameterDefinition("TorsionalRigidity", "Torsional Rigidity", "Torsional Rigidity between motor and load side",new DataType(DataTypeType.real64,false,0,true,DataSheetDataUnitType.minuteangle,true,DataSheetDataUnitType.newtonmetre))},
{GearboxDataNameType.Mass,new DatasheetParameterDefinition("Mass", "mass of the gearbox", "complete mass of the gearbox",new DataType(DataTypeType.real64,false,0,false,DataSheetDataUnitType.none,true,DataSheetDataUnitType.kilogram))},
{GearboxDataNameType.OverallLength,new DatasheetParameterDefinition("OverallLength", "Overall length of the gearbox", "from flangeadapter to end of shaft",new DataType(DataTypeType.real64,false,0,false,DataSheetDataUnitType.none,true,DataSheetDataUnitType.metre))},
{GearboxDataNameType.MainBodyLength,new DatasheetParameterDefinition("MainBodyLength", "main body length of the gearbox", "from flangeadapter to flange",new DataType(DataTypeType.real64,false,0,false,DataSheetDataUnitType.none,true,DataSheetDataUnitType.metre))},
{GearboxDataNameType.HousingDiameter,new DatasheetParameterDefinition("HousingDiameter", "diameter of the housing", "diameter of the housing",new DataType(DataTypeType.real64,false,0,false,DataSheetDataUnitType.none,true,DataSheetDataUnitType.metre))},
{GearboxDataNameType.FlangeConstructionType,new DatasheetParameterDefinition("FlangeConstructionType", "Construction type of the motor side flange", "Construction type of the flange 0 Quadratic 1 Cylindrical",new DataType(DataTypeType.visibleString,false,0,false,DataSheetDataUnitType.none,false,DataSheetDataUnitType.none))},
{GearboxDataNameType.FlangeSideLengthDriveSide,new DatasheetParameterDefinition("FlangeSideLengthDriveSide", "Flange side length motor side a", "Side length of the flange if it is quadratic",new DataType(DataTypeType.real64,false,0,false,DataSheetDataUnitType.none,true,DataSheetDataUnitType.metre))},
{GearboxDataNameType.FlangeDiameterDriveSide,new DatasheetParameterDefinition("FlangeDiameterDriveSide", "Flange diameter motor side a", "Flange diameter at the motor side if flange is cylindric",new DataType(DataTypeType.real64,false,0,false,DataSheetDataUnitType.none,true,DataSheetDataUnitType.metre))},
{GearboxDataNameType.ShaftDiameterDriveSide,new DatasheetParameterDefinition("ShaftDiameterDriveSide", "Shaft diameter motor side d1", "Possible shaft diameter of the motor coupled to the gearbox",new DataType(DataTypeType.real64,false,0,false,DataSheetDataUnitType.none,true,DataSheetDataUnitType.metre))},
{GearboxDataNameType.ShaftLengthDriveSide,new DatasheetParameterDefinition("ShaftLengthDriveSide", "Shaft length motor side l3", "maximal possible length of the shaft of the motor coupled to the gearbox",new DataType(DataTypeType.real64,false,0,false,DataSheetDataUnitType.none,true,DataSheetDataUnitType.metre))},
{GearboxDataNameType.CenterHoleDiameterDriveSide,new DatasheetParameterDefinition("CenterHoleDiameterDriveSide", "Diameter of the center hole motor side d3", "Possible center hole diameter of the motor coupled to the gearbox",new DataType(DataTypeType.real64,false,0,false,DataSheetDataUnitType.none,true,DataSheetDataUnitType.metre))},
{GearboxDataNameType.CenterHoleDepthDriveSide,new DatasheetParameterDefinition("CenterHoleDepthDriveSide", "Center hole depth motor side l1", "Possible center hole depth of the motor coupled to the gearbox",new DataType(DataTypeType.real64,false,0,false,DataSheetDataUnitType.none,true,DataSheetDataUnitType.metre))},
{GearboxDataNameType.PitchCircleDiameterDriveSide,new DatasheetParameterDefinition("PitchCircleDiameterDriveSide", "Pitch circle diameter motor side d4", "Pitch circle diameter of the motor side flange of the gearbox",new DataType(DataTypeType.real64,false,0,false,DataSheetDataUnitType.none,true,DataSheetDataUnitType.metre))},
{GearboxDataNameType.ThreadSizeDriveSide,new DatasheetParameterDefinition("ThreadSizeDriveSide", "Thread size motor size Mw", "Thread size of the drive side flange of the gearbox e.g. M8",new DataType(DataTypeType.visibleString,false,0,false,DataSheetDataUnitType.none,false,DataSheetDataUnitType.none))},
{GearboxDataNameType.ThreadDepthDriveSide,new DatasheetParameterDefinition("ThreadDepthDriveSide", "Thread depth motor side d", "Thread depth of the drive side flange of the gearbox",new DataType(DataTypeType.real64,false,0,false,DataSheetDataUnitType.none,true,DataSheetDataUnitType.metre))},
{GearboxDataNameType.ShaftShoulderDiameterDriveSide,new DatasheetParameterDefinition("ShaftShoulderDiameterDriveSide", "Shaft shoulder diameter motor side d2", "Maximal Possible shaft shoulder diameter of the motor coupled to the gearbox",new DataType(DataTypeType.real64,false,0,false,DataSheetDataUnitType.none,true,DataSheetDataUnitType.metre))},
{GearboxDataNameType.ShaftShoulderLengthDriveSide,new DatasheetParameterDefinition("ShaftShoulderLengthDriveSide", "Shaft shoulder depth motor side l2", "Maximal possible length of the shaft shoulder of the motor coupled to the gearbox",new DataType(DataTypeType.real64,false,0,false,DataSheetDataUnitType.none,true,DataSheetDataUnitType.metre))}};
            }
        }

    }
}
