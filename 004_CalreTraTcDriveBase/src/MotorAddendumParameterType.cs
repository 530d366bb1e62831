namespace CalreTra.TcDriveBase
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class MotorAddendumParameterType : ParameterBaseType
    {

        private MotorAddendumDataNameType nameField;
        private DataType dataField;
        private DataTableType[] dataTableField;

        public MotorAddendumDataNameType Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        public DataType Data
        {
            get
            {
                return this.dataField;
            }
            set
            {
                this.dataField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("DataTable")]
        public DataTableType[] DataTable
        {
            get
            {
                return this.dataTableField;
            }
            set
            {
                this.dataTableField = value;
            }
        }

        public static System.Collections.Generic.Dictionary<MotorAddendumDataNameType, DatasheetParameterDefinition> ParameterDefinition { get =>
             new System.Collections.Generic.Dictionary<MotorAddendumDataNameType, DatasheetParameterDefinition>
            {
                {
                    MotorAddendumDataNameType.MotorType,
                    new DatasheetParameterDefinition("MotorType", "Type of the motor",
@"cf. to MotorTypeDefinition for the value
0: PMSM rotary
1: PMSM rotary with drive directly
50: PMSM linear
100: stepper rotary
200: PMSM linear actuator
",
                        new DataType(DataTypeType.int16, false)
                    )
                },
{
                    MotorAddendumDataNameType.ElectricalMotorType,
                    new DatasheetParameterDefinition("ElectricalMotorType", "electrical type of the motor",
@"Electrial motor type of the motor for different configurations
first column is a bit collection cf. MotorAddDataConfigEnum
Bit 0: with or without encoder
Bit 1: with or without brake
Bit 2: with one or with two cable connections
second is the full order code of the motor. 
This needs only to be set if there is no standard data set available or a different motor type shall be used.
e.g. AM87xx motors have the same data than the AM80xx motors
",
                        new MultiDataTableType(new System.Collections.Generic.List<DataTableType>
                        {
                            new DataTableType(DataTypeType.int81, false),
                            new DataTableType(DataTypeType.visibleString1, false)
                        })
                    )
                },
                {
                    MotorAddendumDataNameType.Documentation,
                    new DatasheetParameterDefinition("Documentation", "Documentation hyperlink",
@"Link to the documentation
1st col: the lcid En-US = 1033, DE-DE = 1031, invariant = 127
2nd col: the url hyperlink of the documentation
3rd col: the id of the documentation
",
                        new MultiDataTableType(new System.Collections.Generic.List<DataTableType>
                        {
                            new DataTableType(DataTypeType.int321, false),
                            new DataTableType(DataTypeType.visibleString1, false),
                            new DataTableType(DataTypeType.visibleString1, false)
                        })
                    )
                },
                {
                    MotorAddendumDataNameType.ImageID,
                    new DatasheetParameterDefinition("ImageID", "id of the image",
@"image file id",
                        new DataType(DataTypeType.visibleString, false)
                    )
                },
                {
                    MotorAddendumDataNameType.Price,
                    new DatasheetParameterDefinition("Price", "Price",
@"",
                        new DataType(DataTypeType.real64, false)
                    )
                },
{
                    MotorAddendumDataNameType.MotorLength,
                    new DatasheetParameterDefinition("MotorLength", "length of the motor",
@"Length of the motor for different configurations first column is a bit collection cf. MotorAddDataConfigEnum
Bit 0: with or without encoder
Bit 1: with or without brake
Bit 2: with one or with two cable connections
second is the length of the motor with respect to the flange
",
                        new MultiDataTableType(new System.Collections.Generic.List<DataTableType>
                        {
                            new DataTableType(DataTypeType.int81, false),
                            new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre)
                        })
                    )
                },
{
                    MotorAddendumDataNameType.MotorMass,
                    new DatasheetParameterDefinition("MotorMass", "mass of the motor",
@"mass of the motor for different configurations first column is a bit collection cf. MotorAddDataConfigEnum
Bit 0: with or without encoder
Bit 1: with or without brake
Bit 2: with one or with two cable connections
second is the mass of the motor
",
                        new MultiDataTableType(new System.Collections.Generic.List<DataTableType>
                        {
                            new DataTableType(DataTypeType.int81, false),
                            new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.kilogram)
                        })
                    )
                },
{
                    MotorAddendumDataNameType.StepFile,
                    new DatasheetParameterDefinition("StepFile", "Step File of the motor",
@"Link to the step file first column is a bit collection cf. MotorAddDataConfigEnum
Bit 0: with or without encoder
Bit 1: with or without brake
Bit 2: with one or with two cable connections
(2) step file hyperlink (3) step file id
",
                        new MultiDataTableType(new System.Collections.Generic.List<DataTableType>
                        {
                            new DataTableType(DataTypeType.int81, false),
                            new DataTableType(DataTypeType.visibleString1, false),
                            new DataTableType(DataTypeType.visibleString1, false)
                        })
                    )
                },
                {
                    MotorAddendumDataNameType.MeasurementSheet,
                    new DatasheetParameterDefinition("MeasurementSheet", "measurement sheet",
@"index of the measurement sheet. The columns are 
(1) 0 -> two cable 1 -> one cable 
(2) file id of the measurement pic
",
                        new MultiDataTableType(new System.Collections.Generic.List<DataTableType>
                        {
                            new DataTableType(DataTypeType.int81, false),
                            new DataTableType(DataTypeType.visibleString1, false)
                        })
                    )
                },
                {
                    MotorAddendumDataNameType.FeatherKeyMeasurementSheet,
                    new DatasheetParameterDefinition("FeatherKeyMeasurementSheet", "Feather key measurement sheet",
@"file id of the feather key measurement sheet pic",
                        new DataType(DataTypeType.visibleString, false)
                    )
                },
                {
                    MotorAddendumDataNameType.BrakeOption,
                    new DatasheetParameterDefinition("BrakeOption", "Brake availability",
@"Bitfield. Is a brake possible with this motor 
Bit 0: if set option without brake available
Bit 1: if set option with holding brake available
",
                        new DataType(DataTypeType.int16, false)
                    )
                },
                {
                    MotorAddendumDataNameType.CoolingOption,
                    new DatasheetParameterDefinition("CoolingOption", "Cooling option",
@"cf. MotorAddCoolingDefinition for the possible values. Those are
0: convection
1: forced cooling
2: water cooling
",
                        new DataType(DataTypeType.int16, false)
                    )
                },
                {
                    MotorAddendumDataNameType.Shaftoption,
                    new DatasheetParameterDefinition("Shaftoption", "Possible shaft options",
@"Possible options on the shaft
Bit 1: feather key
Bit 2: shaft sealing ring
Bit 3: sealing air only if coded in the shaft option
The AM88xx has the sealing coded in the brake definition
",
                        new DataType(DataTypeType.int8, false)
                    )
                },
                {
                    MotorAddendumDataNameType.PossibleFeedbacks,
                    new DatasheetParameterDefinition("PossibleFeedbacks", "Possible Feedbacks",
@"Possible feedbacks for this motor size 
Bit 0: Resolver, 
Bit 1: OCT 18 Bit ST, 
Bit 2: OCT 18 Bit MT, 
Bit 4: Hiperface SKM, 
Bit 10: OCT 23 Bit ST, 
Bit 11: OCT 23 Bit MT,
Bit 16: OCT 24 Bit ST Safety,
Bit 17: OCT 24 Bit MT Safety
",
                        new DataType(DataTypeType.int32, false)
                    )
                },
                {
                    MotorAddendumDataNameType.HygienicDesign,
                    new DatasheetParameterDefinition("HygienicDesign", "Hygienic design",
@"Is the motor hygienic design cf. type HygienicDesignDefinition
0: No hygienic design
1: Hygienic design stainless steel
2: Hygienic design anodised aluminium
",
                        new DataType(DataTypeType.int8, false)
                    )
                },
{
                    MotorAddendumDataNameType.IPclass,
                    new DatasheetParameterDefinition("IPclass", "International protection class",
@"1st is a bit of with sealing ring or not, 
2nd is the IP class cf. IPClassEnumType.
the number is mainly used directly (IP65 -> 65) 
For special stuff like IP69K cf. the enum definition
",
                        new MultiDataTableType(new System.Collections.Generic.List<DataTableType>
                        {
                            new DataTableType(DataTypeType.int81, false),
                            new DataTableType(DataTypeType.int161, false)
                        })
                    )
                },
                {
                    MotorAddendumDataNameType.DynamicLoadRatingSpindle,
                    new DatasheetParameterDefinition("DynamicLoadRatingSpindle", "dynamic load rating",
@"dynamic load rating of the spindle",
                        new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.newton)
                    )
                },
                {
                    MotorAddendumDataNameType.LubricationStrokeSpindleBallScrewNut,
                    new DatasheetParameterDefinition("LubricationStrokeSpindleBallScrewNut", "lubrication stroke",
@"needed lubrication stroke for greasing the complete nut",
                        new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre)
                    )
                },
                {
                    MotorAddendumDataNameType.NominalPointsAtStandstillForce,
                    new DatasheetParameterDefinition("NominalPointsAtStandstillForce", "Nominal points at standstill force",
@"Spindles have a derating regarding the effective force acting on it.
Hence the nominal points at standstill force.
",
                        new MultiDataTableType(new System.Collections.Generic.List<DataTableType>
                        {
                            new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.volt),
                            new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.revolutionsminuterpm),
                            new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.newtonmetre)
                        })
                    )
                },
                {
                    MotorAddendumDataNameType.BearingDistanceAtoShaft,
                    new DatasheetParameterDefinition("BearingDistanceAtoShaft", "Distance Bearing A to shaft",
@"Distance between bearing at flange side A towards the shaft
Bit 0: with or without encoder
Bit 1: with or without brake
Bit 2: with one or with two cable connections
second is the distance
",
                        new MultiDataTableType(new System.Collections.Generic.List<DataTableType>
                        {
                            new DataTableType(DataTypeType.int81, false),
                            new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre)
                        })
                    )
                },
{
                    MotorAddendumDataNameType.BearingDistanceAtoB,
                    new DatasheetParameterDefinition("BearingDistanceAtoB", "Distance Bearing A to B",
@"Distance between bearing at flange side A and B
Bit 0: with or without encoder
Bit 1: with or without brake
Bit 2: with one or with two cable connections
second is the distance
",
                        new MultiDataTableType(new System.Collections.Generic.List<DataTableType>
                        {
                            new DataTableType(DataTypeType.int81, false),
                            new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre)
                        })
                    )
                },
                {
                    MotorAddendumDataNameType.FlangeConstructionType,
                    new DatasheetParameterDefinition("FlangeConstructionType", "Construction type of the motor flange",
@"Construction type of the flange
- quadratic
- cylindrical
",
                        new DataType(DataTypeType.visibleString, false)
                    )
                },
                {
                    MotorAddendumDataNameType.FlangeSideLength,
                    new DatasheetParameterDefinition("FlangeSideLength", "Flange side length a",
@"Side length of the flange",
                        new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre)
                        )
                },
                {
                    MotorAddendumDataNameType.FlangeDiameter,
                    new DatasheetParameterDefinition("FlangeDiameter", "Flange diameter d5",
@"Diameter of the flange",
                        new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre)
                        )
                },
                {
                    MotorAddendumDataNameType.ShaftDiameter,
                    new DatasheetParameterDefinition("ShaftDiameter", "Shaft diameter d1",
@"Shaft diameter",
                        new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre)
                        )
                },
                {
                    MotorAddendumDataNameType.ShaftLength,
                    new DatasheetParameterDefinition("ShaftLength", "Shaft length l1",
@"Length of the shaft",
                        new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre)
                        )
                },
                {
                    MotorAddendumDataNameType.ShaftShoulderDiameter,
                    new DatasheetParameterDefinition("ShaftShoulderDiameter", "Shaft Shoulder Diameter d2",
@"Diameter of the shaft shoulder",
                        new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre)
                        )
                },
                {
                    MotorAddendumDataNameType.SpigotRingDiameter,
                    new DatasheetParameterDefinition("SpigotRingDiameter", "Spigot ring diameter d3",
@"Diameter of the spigot ring",
                        new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre)
                        )
                },
                {
                    MotorAddendumDataNameType.SpigotRingDepth,
                    new DatasheetParameterDefinition("SpigotRingDepth", "Spigot ring depth l2",
@"Depth of the spigot ring",
                        new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre)
                        )
                },
                {
                    MotorAddendumDataNameType.PitchCircleDiameter,
                    new DatasheetParameterDefinition("PitchCircleDiameter", "pitch circle diameter d4",
@"Diameter of the pitch circle",
                        new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre)
                        )
                },
                {
                    MotorAddendumDataNameType.BoreDiameter,
                    new DatasheetParameterDefinition("BoreDiameter", "Bore diameter d6",
@"Diameter of the bore",
                        new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre)
                        )
                },
                {
                    MotorAddendumDataNameType.DistanceShaftFlange,
                    new DatasheetParameterDefinition("DistanceShaftFlange", "Distance from shaft to flange l3",
@"Distance of the flange to the end of the shaft",
                        new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre)
                        )
                },
                {
                    MotorAddendumDataNameType.FlangeThickness,
                    new DatasheetParameterDefinition("FlangeThickness", "Flange thickness l4",
@"Thickness of the flange",
                        new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre)
                        )
                },
                {
                    MotorAddendumDataNameType.BearingInnerDiameter,
                    new DatasheetParameterDefinition("BearingInnerDiameter", "Inner diameter of a bearing",
@"Inner diameter of a bearing d",
                        new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre)
                        )
                },
                {
                    MotorAddendumDataNameType.BearingOuterDiameter,
                    new DatasheetParameterDefinition("BearingOuterDiameter", "Outer diameter of a bearing",
@"Outer diameter of a bearing D",
                        new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre)
                        )
                },
                {
                    MotorAddendumDataNameType.BearingThickness,
                    new DatasheetParameterDefinition("BearingThickness", "bearing thickness b",
@"Bearing thickness b",
                        new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre)
                        )
                },
                {
                    MotorAddendumDataNameType.BearingDynamicLoadRating,
                    new DatasheetParameterDefinition("BearingDynamicLoadRating", "Dynamic load rating",
@"Dynamic load rating Cdyn",
                        new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.newton)
                        )
                },
                {
                    MotorAddendumDataNameType.BearingStaticLoadRating,
                    new DatasheetParameterDefinition("BearingStaticLoadRating", "static load rating",
@"Static load rating C0",
                        new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.newton)
                        )
                },
                {
                    MotorAddendumDataNameType.BearingFatigueLimitLoad,
                    new DatasheetParameterDefinition("BearingFatigueLimitLoad", "Fatigue limit load",
@"Fatigue limit load rating Cu",
                        new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.newton)
                        )
                },
                {
                    MotorAddendumDataNameType.BearingLubricationViscosity,
                    new DatasheetParameterDefinition("BearingLubricationViscosity", "Bearing Lubrication viscosity",
@"Viscosity of the bearing lubrication at 40°C",
                        new DataType(DataTypeType.real64, false, 0, true, DataSheetDataUnitType.second, true, DataSheetDataUnitType.squaremetre)
                        )
                },
                {
                    MotorAddendumDataNameType.BearingLubricationViscosityTempFactor,
                    new DatasheetParameterDefinition("BearingLubricationViscosityTempFactor", "Bearing lubrication viscosity temperature factor",
@"factor for adapting the lubrication viscosity due to temperature",
                        new DataType(DataTypeType.real64, false)
                        )
                },
                {
                    MotorAddendumDataNameType.BearingLubricationViscosityTempExponent,
                    new DatasheetParameterDefinition("BearingLubricationViscosityTempExponent", "Bearing lubrication viscosity temperature exponent",
@"exponent for adapting the lubrication viscosity due to temperature",
                        new DataType(DataTypeType.real64, false)
                        )
                },
                {
                    MotorAddendumDataNameType.ShaftCompressionTensionFatigueLimit,
                    new DatasheetParameterDefinition("ShaftCompressionTensionFatigueLimit", "Compression tension fatigue limit",
@"compression tension fatigue limit of the shaft (ger. Zugdruckbauteilfestigkeit)",
                        new DataType(DataTypeType.real64, false, 0, true, DataSheetDataUnitType.squaremetre, true, DataSheetDataUnitType.newton)
                        )
                },
                {
                    MotorAddendumDataNameType.ShaftBendingFatigueLimit,
                    new DatasheetParameterDefinition("ShaftBendingFatigueLimit", "Bending fatigue limit",
@"Bending fatigue limit of the shaft (ger. Biegebauteilfestigkeit)",
                        new DataType(DataTypeType.real64, false, 0, true, DataSheetDataUnitType.squaremetre, true, DataSheetDataUnitType.newton)
                        )
                },
                {
                    MotorAddendumDataNameType.ShaftTorsionFatigueLimit,
                    new DatasheetParameterDefinition("ShaftTorsionFatigueLimit", "Torsion fatigue limit",
@"Torsion fatigue limit of the shaft (ger. Torsionbauteilfestigkeit)",
                        new DataType(DataTypeType.real64, false, 0, true, DataSheetDataUnitType.squaremetre, true, DataSheetDataUnitType.newton)
                        )
                },
                {
                    MotorAddendumDataNameType.ShaftShearFatigueLimit,
                    new DatasheetParameterDefinition("ShaftShearFatigueLimit", "Shear fatigue limit",
@"Shear fatigue limit of the shaft (ger. Schubbauteilfestigkeit)",
                        new DataType(DataTypeType.real64, false, 0, true, DataSheetDataUnitType.squaremetre, true, DataSheetDataUnitType.newton)
                        )
                },
{
                    MotorAddendumDataNameType.FlangeScrewingNrScrews,
                    new DatasheetParameterDefinition("FlangeScrewingNrScrews", "number of the screws",
@"number of the screws in the flange",
                        new DataType(DataTypeType.int8, false)
                    )
                },
                {
                    MotorAddendumDataNameType.FlangeScrewingMetricThread,
                    new DatasheetParameterDefinition("FlangeScrewingMetricThread", "Metric thread",
@"Metric thread of the screws used for screwing the flange",
                        new DataType(DataTypeType.visibleString, false)
                    )
                },
                {
                    MotorAddendumDataNameType.FlangeScrewingScrewLength,
                    new DatasheetParameterDefinition("FlangeScrewingScrewLength", "Screw length",
@"Length of the screws used for screwing the flange",
                        new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre)
                        )
                },
                {
                    MotorAddendumDataNameType.FlangeScrewingScrewHeadDiameter,
                    new DatasheetParameterDefinition("FlangeScrewingScrewHeadDiameter", "Screw head diameter",
@"Diameter of the heads of the screws used for screwing the flange",
                        new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre)
                        )
                },
                {
                    MotorAddendumDataNameType.FlangeScrewingPitchDiameter,
                    new DatasheetParameterDefinition("FlangeScrewingPitchDiameter", "Pitch diameter of the screws",
@"Pitch diameter of the screws used for screwing the flange",
                        new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre)
                        )
                },
                {
                    MotorAddendumDataNameType.FlangeScrewingEmoduleScrew,
                    new DatasheetParameterDefinition("FlangeScrewingEmoduleScrew", "E module of the screws",
@"E module of the screws used for screwing the flange",
                        new DataType(DataTypeType.real64, false, 0, true, DataSheetDataUnitType.squaremetre, true, DataSheetDataUnitType.newton)
                        )
                },
                {
                    MotorAddendumDataNameType.FlangeScrewingEmoduleParts,
                    new DatasheetParameterDefinition("FlangeScrewingEmoduleParts", "E module of the parts",
@"E module of the parts that are screwed together at the flange",
                        new DataType(DataTypeType.real64, false, 0, true, DataSheetDataUnitType.squaremetre, true, DataSheetDataUnitType.newton)
                        )
                },
                {
                    MotorAddendumDataNameType.FlangeScrewingScrewStrength,
                    new DatasheetParameterDefinition("FlangeScrewingScrewStrength", "Strength of the screw",
@"Strength of the screw used for screwing the flange",
                        new DataType(DataTypeType.real64, false, 0, true, DataSheetDataUnitType.squaremetre, true, DataSheetDataUnitType.newton)
                        )
                },
                {
                    MotorAddendumDataNameType.FlangeScrewingClampingLength,
                    new DatasheetParameterDefinition("FlangeScrewingClampingLength", "Clamping length",
@"Clamping length of the parts used for screwing the flange",
                        new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre)
                        )
                }
            };
        }
    }
}
