namespace CalreTra.TcDriveBase
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DriveParameterType : ParameterBaseType
    {
        private DriveDataNameType nameField;
        
        /// <remarks/>
        public DriveDataNameType Name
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
        
        private DataType dataField;
        
        /// <remarks/>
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
        
        private DataTableType[] dataTableField;
        
        /// <remarks/>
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

        public static Dictionary<DriveDataNameType, DatasheetParameterDefinition> ParameterDefinition
        {
            get
            {
                return new Dictionary<DriveDataNameType, DatasheetParameterDefinition>()
                    {
                        {
                            DriveDataNameType.AdditionalDriveGroups,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.AdditionalDriveGroups),
                                "Additional drive groups",
                                "drive groups in which the articles may be additionally used",
                                new DataTableType(DataTypeType.visibleString1, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none))
                        },
                        {
                            DriveDataNameType.Documentation,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.Documentation),
                                "Documentation hyperlink",
                                "Link to the documentation\n1st col: the lcid En-US = 1033, DE-DE = 1031, invariant = 127\n2nd col: the url hyperlink of the documentation\n3rd col: the id of the documentation\n",
                                new MultiDataTableType(new List<DataTableType>()
                                    {
                                        new DataTableType(DataTypeType.int321, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none),
                                        new DataTableType(DataTypeType.visibleString1, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none),
                                        new DataTableType(DataTypeType.visibleString1, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                                    }
                                )
                            )
                        },
                        {
                            DriveDataNameType.MeasurementSheet,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.MeasurementSheet),
                                "measurement sheet",
                                "index of the measurement sheet",
                                new DataType(DataTypeType.visibleString, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                            )
                        },
                        {
                            DriveDataNameType.ImageID,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.ImageID),
                                "id of the image",
                                "image file id\n1st col: is Iso or Front for isometric and front picture\n2nd col: picture index\n",
                                new MultiDataTableType(new List<DataTableType>()
                                    {
                                        new DataTableType(DataTypeType.visibleString1, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none),
                                        new DataTableType(DataTypeType.visibleString1, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                                    }
                                )
                            )
                        },
                        {
                            DriveDataNameType.ModuleTypes,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.ModuleTypes),
                                "Index defining the type of the module",
                                "bitfield \n2#0 = 1: Infeed,\n2#1 = 2: Capacitance,\n2#2 = 4: Axis,\n2#3 = 8: Chopper,\n2#4 = 16: BrakeResistance,\n2#5 = 32: Regenerative Feedback,\n2#6 = 64: Coupling module,\n2#7 = 128: Integrated Axis\n",
                                new DataType(DataTypeType.int16, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                            )
                        },
                        {
                            DriveDataNameType.Usage,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.Usage),
                                "Usage",
                                "usage if internally or externally used braking resistance. cf. ArticleUsageEnum \n0: External (0)\n1: Internal (1)\n",
                                new DataType(DataTypeType.int8, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                            )
                        },
                        {
                            DriveDataNameType.Dimensions,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.Dimensions),
                                "Dimension Drawing (Hyperlink)",
                                "Hyperlink for a general dimension drawing",
                                new DataType(DataTypeType.visibleString, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                            )
                        },
                        {
                            DriveDataNameType.CADdrawing,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.CADdrawing),
                                "Step File (Hyperlink)",
                                "Hyperlink for a CAD step file",
                                new DataType(DataTypeType.visibleString, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                            )
                        },
                        {
                            DriveDataNameType.StepFileId,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.StepFileId),
                                "id of the step file",
                                "id of the step file",
                                new DataType(DataTypeType.visibleString, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                            )
                        },
                        {
                            DriveDataNameType.EPLANmacro,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.EPLANmacro),
                                "E PLAN Macro (Hyperlink)",
                                "Hyperlink for an e plan macrro",
                                new DataType(DataTypeType.visibleString, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                            )
                        },
                        {
                            DriveDataNameType.MinimalNominalDCLinkVoltage,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.MinimalNominalDCLinkVoltage),
                                "Minimal nominal DC link voltage",
                                "Minimal allowed nominal dc link voltage",
                                new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.volt)
                            )
                        },
                        {
                            DriveDataNameType.MaximalNominalDCLinkVoltage,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.MaximalNominalDCLinkVoltage),
                                "Maximal nominal DC link voltage",
                                "Maximal allowed nominal dc link voltage",
                                new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.volt)
                            )
                        },
                        {
                            DriveDataNameType.PowerLossConstant,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.PowerLossConstant),
                                "constant power loss part",
                                "Constant power part of the power loss",
                                new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.watt)
                            )
                        },
                        {
                            DriveDataNameType.InfeedMainsSupply,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.InfeedMainsSupply),
                                "Index defining the type of allowed infeed voltage type",
                                "bitfield \n2#0=1: 1 phase DC, \n2#1=2: 1 phase AC,\n2#2=4: 3 phases AC\n",
                                new DataType(DataTypeType.int16, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                            )
                        },
                        {
                            DriveDataNameType.InfeedAllowedMinimalMainsSupplyVoltage,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.InfeedAllowedMinimalMainsSupplyVoltage),
                                "Allowed minimal supply voltages",
                                "given for 1 phase DC, 1 phase AC and 3 phase AC",
                                new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.volt)
                            )
                        },
                        {
                            DriveDataNameType.InfeedAllowedMaximalMainsSupplyVoltage,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.InfeedAllowedMaximalMainsSupplyVoltage),
                                "Allowed maximal supply voltages",
                                "given for 1 phase DC, 1 phase AC and 3 phase AC",
                                new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.volt)
                            )
                        },
                        {
                            DriveDataNameType.InfeedEfficiency,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.InfeedEfficiency),
                                "Efficiency of the infeed module",
                                "Efficiency of the infeed module",
                                new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                            )
                        },
                        {
                            DriveDataNameType.InfeedMaxDcLinkVoltage,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.InfeedMaxDcLinkVoltage),
                                "Maximal DC link voltage of the infeed module",
                                "Maximal allowed dc link voltage of the infeed module",
                                new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.volt)
                            )
                        },
                        {
                            DriveDataNameType.InfeedContCurrent,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.InfeedContCurrent),
                                "Allowed nominal infeed current",
                                "given for 1 phase DC, 1 phase AC and 3 phase AC",
                                new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.ampere)
                            )
                        },
                        {
                            DriveDataNameType.InfeedPeakCurrent,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.InfeedPeakCurrent),
                                "Allowed maximal infeed current",
                                "given for 1 phase DC, 1 phase AC and 3 phase AC",
                                new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.ampere)
                            )
                        },
                        {
                            DriveDataNameType.InfeedPowerLoss,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.InfeedPowerLoss),
                                "power loss infeed part",
                                "Infeed part of the power loss\nthe value is the multiplier of the nominal infeed power\nThe unit in the datasheets is W/kW, \nHence, we have no unit and please note that the Datahseet values\nneed to be divided by 1000\n",
                                new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                            )
                        },
                        {
                            DriveDataNameType.InfeedMaxLoadableCapacitance,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.InfeedMaxLoadableCapacitance),
                                "maximal loadable capacitance",
                                "Multiarray table for the maximal loadable capacitance\nAn empty col means that this element has no impact\n1st col is the nominal dc link voltage\n2nd col is the value (maximal loadable capacitance)\n",
                                new MultiDataTableType(new List<DataTableType>()
                                    {
                                        new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.volt),
                                        new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.farad)
                                    }
                                )
                            )
                        },
                        {
                            DriveDataNameType.Capacitance,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.Capacitance),
                                "Capacitance",
                                "capacitance",
                                new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.farad)
                            )
                        },
                        {
                            DriveDataNameType.AxisEfficiency,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.AxisEfficiency),
                                "Efficiency of the axis module",
                                "Efficiency of the axis module",
                                new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                            )
                        },
                        {
                            DriveDataNameType.AxisContinuousCurrent,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.AxisContinuousCurrent),
                                "Allowed nominal channel current",
                                "Multiarray table for the drive current. \nAn empty col means that this element does not have an impact\n1st col is the nominal supply voltage\n2nd col is the supply type [1: DC / 2: 1p AC / 4: 3p AC]\n3rd col is the cooling type [1: convection 2: forced cooling 4: watercooling]\n4th col is the channel number\n5th col is the PWM frequency\n6th col is the value\n",
                                new MultiDataTableType(new List<DataTableType>()
                                    {
                                        new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.volt),
                                        new DataTableType(DataTypeType.int81, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none),
                                        new DataTableType(DataTypeType.int81, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none),
                                        new DataTableType(DataTypeType.int81, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none),
                                        new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.hertz),
                                        new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.ampere)
                                    }
                                )
                            )
                        },
                        {
                            DriveDataNameType.AxisMaxConfigContinuousCurrent,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.AxisMaxConfigContinuousCurrent),
                                "Maximal configurable nominal channel current",
                                "Multiarray table for the drive current. \nAn empty col means that this element does not have an impact\nMay be omitted in a one channel device or if there is no config possibility \n(The channel current is taken) \n1st col is the nominal supply voltage\n2nd col is the supply type [1: DC / 2: 1p AC / 4: 3p AC]\n3rd col is the cooling type [1: convection 2: forced cooling 4: watercooling]\n4th col is the channel number\n5th col is the PWM frequency\n6th col is the value\n",
                                new MultiDataTableType(new List<DataTableType>()
                                    {
                                        new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.volt),
                                        new DataTableType(DataTypeType.int81, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none),
                                        new DataTableType(DataTypeType.int81, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none),
                                        new DataTableType(DataTypeType.int81, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none),
                                        new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.hertz),
                                        new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.ampere)
                                    }
                                )
                            )
                        },
                        {
                            DriveDataNameType.AxisPeakCurrent,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.AxisPeakCurrent),
                                "Allowed maximal channel current",
                                "Multiarray table for the drive current. \nAn empty col means that this element does not have an impact\n1st col is the nominal supply voltage\n2nd col is the supply type [1: DC / 2: 1p AC / 4: 3p AC]\n3rd col is the cooling type [1: convection 2: forced cooling 4: watercooling]\n4th col is the channel number\n5th col is the PWM frequency\n6th col is the value\n",
                                new MultiDataTableType(new List<DataTableType>()
                                    {
                                        new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.volt),
                                        new DataTableType(DataTypeType.int81, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none),
                                        new DataTableType(DataTypeType.int81, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none),
                                        new DataTableType(DataTypeType.int81, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none),
                                        new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.hertz),
                                        new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.ampere)
                                    }
                                )
                            )
                        },
                        {
                            DriveDataNameType.AxisOverallContinuousCurrent,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.AxisOverallContinuousCurrent),
                                "Allowed nominal overall current",
                                "Multiarray table for the drive current. \nAn empty col means that this element does not have an impact\nMay be omitted in a one channel device (The channel current is taken) \n1st col is the nominal supply voltage\n2nd col is the supply type [1: DC / 2: 1p AC / 4: 3p AC]\n3rd col is the cooling type [1: convection 2: forced cooling 4: watercooling]\n4th col is the PWM frequency\n5th col is the value\n",
                                new MultiDataTableType(new List<DataTableType>()
                                    {
                                        new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.volt),
                                        new DataTableType(DataTypeType.int81, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none),
                                        new DataTableType(DataTypeType.int81, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none),
                                        new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.hertz),
                                        new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.ampere)
                                    }
                                )
                            )
                        },
                        {
                            DriveDataNameType.AxisOverallPeakCurrent,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.AxisOverallPeakCurrent),
                                "Allowed maximal overall current",
                                "Multiarray table for the drive current. \nAn empty col means that this element does not have an impact\nMay be omitted in a one channel device (The channel current is taken) \n1st col is the nominal supply voltage\n2nd col is the supply type [1: DC / 2: 1p AC / 4: 3p AC]\n3rd col is the cooling type [1: convection 2: forced cooling 4: watercooling]\n4th col is the PWM frequency\n5th col is the value\n",
                                new MultiDataTableType(new List<DataTableType>()
                                    {
                                        new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.volt),
                                        new DataTableType(DataTypeType.int81, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none),
                                        new DataTableType(DataTypeType.int81, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none),
                                        new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.hertz),
                                        new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.ampere)
                                    }
                                )
                            )
                        },
                        {
                            DriveDataNameType.AxisSmallestCurrentAtHighestResolution,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.AxisSmallestCurrentAtHighestResolution),
                                "Smallest current at highest resolution",
                                "valid for all different supplies",
                                new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.ampere)
                            )
                        },
                        {
                            DriveDataNameType.AxisNrOfChannels,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.AxisNrOfChannels),
                                "Number of axis channels",
                                "Number of axis channels",
                                new DataType(DataTypeType.int16, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                            )
                        },
                        {
                            DriveDataNameType.AxisMotorChokeCableLength,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.AxisMotorChokeCableLength),
                                "Cable length at which a motor choke gets mandatory",
                                "If it is negative or not set a motor choke will never be mandatory",
                                new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre)
                            )
                        },
                        {
                            DriveDataNameType.AxisMotorMaxCableLength,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.AxisMotorMaxCableLength),
                                "maximal cable length for one motor drive connection",
                                "If it is negative or not set there is no maximal cable length",
                                new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.metre)
                            )
                        },
                        {
                            DriveDataNameType.AxisAllowedFeedbacks,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.AxisAllowedFeedbacks),
                                "Allowed Feedbacks",
                                "Allowed feedbacks for this motor size\n2#0=1: Resolver, \n2#1=2: OCT 18 Bit ST, \n2#2=4: OCT 18 Bit MT, \n2#4=16: Hiperface SKM, \n2#10=1024: OCT 23 Bit ST, \n2#11=2048: OCT 23 Bit MT,\n2#16=65536: OCT 24 Bit ST Safety,\n2#17=131072: OCT 24 Bit MT Safety\n",
                                new DataType(DataTypeType.uint32, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                            )
                        },
                        {
                            DriveDataNameType.AxisFeedbackAnalogFrequencyLimit,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.AxisFeedbackAnalogFrequencyLimit),
                                "DriveAxis feedback analog channel frequency limit",
                                "Multiarray table for the frequency limit for feedbacks analog channel\nAn empty col means that this element does not have an impact\n1st col is the type of the feedback (16bit) for the  analog channel:\n  the highbyte being the 'AbsolutePositionInterfaceType'(0xff means all possible), \n  the lowbyte being the 'RelativePositionInterfaceType'(0x00 means no interface) defined in schema FeedbacksDataSheet which is\n    0xff01 (65281): Sine cosine 1Vpp\n    0xff02 (65282): Incremental TTL 5V\n    0xff06 (65286): Incremental HTL\n    0x0800 (2048): Resolver\n    0x0900 (2304): MES\n2nd col is the frequency limit in hertz\n",
                                new MultiDataTableType(new List<DataTableType>()
                                    {
                                        new DataTableType(DataTypeType.int321, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none),
                                        new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.hertz)
                                    }
                                )
                            )
                        },
                        {
                            DriveDataNameType.AxisModuleOptions,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.AxisModuleOptions),
                                "Additional options for the axis module",
                                "Additional options for the axis module. Bitfield\n2#0 = 1: Needs parameterized dc link voltage information\n",
                                new DataType(DataTypeType.uint32, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                            )
                        },
                        {
                            DriveDataNameType.AxisPowerLoss,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.AxisPowerLoss),
                                "power loss axis part",
                                "Multiarray table for the axis current dependent power loss\nAn empty col means that this element does not have an impact\n1st col is the nominal supply voltage\n2nd col is the supply type [1: DC / 2: 1p AC / 4: 3p AC]\n3rd col is the PWM frequency\n4th col is the value its unit is V = W/A\n",
                                new MultiDataTableType(new List<DataTableType>()
                                    {
                                        new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.volt),
                                        new DataTableType(DataTypeType.int81, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none),
                                        new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.hertz),
                                        new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.volt)
                                    }
                                )
                            )
                        },
                        {
                            DriveDataNameType.ChopperEfficiency,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.ChopperEfficiency),
                                "Efficiency of the chopper module",
                                "Efficiency of the chopper module",
                                new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                            )
                        },
                        {
                            DriveDataNameType.ChopperContPower,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.ChopperContPower),
                                "nominal power of the chopper module",
                                "nominal power of the chopper module",
                                new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.watt)
                            )
                        },
                        {
                            DriveDataNameType.ChopperPeakPower,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.ChopperPeakPower),
                                "maximal power of the chopper module",
                                "maximal power of the chopper module",
                                new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.watt)
                            )
                        },
                        {
                            DriveDataNameType.ChopperMinimalResistance,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.ChopperMinimalResistance),
                                "Minimal allowed braking resistance",
                                "Minimal allowed braking resistance to be connected",
                                new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.ohm)
                            )
                        },
                        {
                            DriveDataNameType.ChopperMinimalThresholdVoltage,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.ChopperMinimalThresholdVoltage),
                                "Minimal allowed chopper threshold",
                                "Minimal allowed chopper threshold",
                                new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.volt)
                            )
                        },
                        {
                            DriveDataNameType.ChopperMaximalThresholdVoltage,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.ChopperMaximalThresholdVoltage),
                                "Maximal allowed chopper threshold",
                                "Maximal allowed chopper threshold",
                                new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.volt)
                            )
                        },
                        {
                            DriveDataNameType.ChopperThresholdVoltage,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.ChopperThresholdVoltage),
                                "Standard chopper threshold",
                                "chopper threshold that is set as standard",
                                new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.volt)
                            )
                        },
                        {
                            DriveDataNameType.ChopperPossibleResistanceOption,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.ChopperPossibleResistanceOption),
                                "Index defining the possible options for connecting braking resistances",
                                "bitfield \n2#0=1: Internal, \n2#1=2: External,\n2#2=4: Internal + External\n",
                                new DataType(DataTypeType.int16, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                            )
                        },
                        {
                            DriveDataNameType.InternalBrakingResistance,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.InternalBrakingResistance),
                                "internal braking resistance",
                                "Order code of the internal braking resistance",
                                new DataType(DataTypeType.visibleString, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                            )
                        },
                        {
                            DriveDataNameType.RegeneratorMainsSupply,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.RegeneratorMainsSupply),
                                "Index defining the type of allowed regenerator voltage type",
                                "bitfield \n2#0=1: 1 phase DC, \n2#1=2: 1 phase AC,\n2#2=4: 3 phases AC\n",
                                new DataType(DataTypeType.int16, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                            )
                        },
                        {
                            DriveDataNameType.RegeneratorAllowedMinimalMainsSupplyVoltage,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.RegeneratorAllowedMinimalMainsSupplyVoltage),
                                "Allowed minimal supply voltages for regenerator",
                                "given for 1 phase DC, 1 phase AC and 3 phase AC",
                                new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.volt)
                            )
                        },
                        {
                            DriveDataNameType.RegeneratorAllowedMaximalMainsSupplyVoltage,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.RegeneratorAllowedMaximalMainsSupplyVoltage),
                                "Allowed maximal supply voltages for regenerator",
                                "given for 1 phase DC, 1 phase AC and 3 phase AC",
                                new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.volt)
                            )
                        },
                        {
                            DriveDataNameType.RegeneratorMinimalDCVoltage,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.RegeneratorMinimalDCVoltage),
                                "minimal allowed dc link voltage for regenerator",
                                "minimal voltage allowed",
                                new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.volt)
                            )
                        },
                        {
                            DriveDataNameType.RegeneratorMaximalDCVoltage,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.RegeneratorMaximalDCVoltage),
                                "maximal allowed dc link voltage for regenerator",
                                "maximal voltage allowed",
                                new DataType(DataTypeType.real64, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.volt)
                            )
                        },
                        {
                            DriveDataNameType.RegeneratorNominalPower,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.RegeneratorNominalPower),
                                "Allowed nominal power for regenerator",
                                "Multiarray table for the nominal power. \nAn empty col means that this element does not have an impact\n1st col is the nominal supply voltage\n2nd col is the supply type [1: DC / 2: 1p AC / 4: 3p AC]\n3rd col is the cooling type [1: convection 2: forced cooling 4: watercooling]\n4th col is the value\n",
                                new MultiDataTableType(new List<DataTableType>()
                                    {
                                        new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.volt),
                                        new DataTableType(DataTypeType.int81, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none),
                                        new DataTableType(DataTypeType.int81, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none),
                                        new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.watt),
                                    }
                                )
                            )
                        },
                        {
                            DriveDataNameType.CouplingNrChannels,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.CouplingNrChannels),
                                "number of coupling channels",
                                "Number of chnanels in a coupling module",
                                new DataType(DataTypeType.int16, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                            )
                        },
                        {
                            DriveDataNameType.CouplingChannelMaxCurrent,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.CouplingChannelMaxCurrent),
                                "max current of coupling channels",
                                "Maximal current of the coupling channels as array for each channel one value",
                                new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.ampere)
                            )
                        },
                        {
                            DriveDataNameType.GroupAllowedSupply,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.GroupAllowedSupply),
                                "Index defining the type of allowed infeed voltage type over all modules",
                                "bitfield \n2#0=1: 1 phase DC, \n2#1=2: 1 phase AC,\n2#2=4: 3 phases AC\n",
                                new DataType(DataTypeType.int16, false, 0, false, DataSheetDataUnitType.none, false, DataSheetDataUnitType.none)
                            )
                        },
                        {
                            DriveDataNameType.GroupAllowedMinimalSupplyVoltage,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.GroupAllowedMinimalSupplyVoltage),
                                "Allowed minimal supply voltages over all modules",
                                "given for 1 phase DC, 1 phase AC and 3 phase AC",
                                new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.volt)
                            )
                        },
                        {
                            DriveDataNameType.GroupAllowedMaximalSupplyVoltage,
                            new DatasheetParameterDefinition(
                                nameof(DriveDataNameType.GroupAllowedMaximalSupplyVoltage),
                                "Allowed maximal supply voltages over all modules",
                                "given for 1 phase DC, 1 phase AC and 3 phase AC",
                                new DataTableType(DataTypeType.real641, false, 0, false, DataSheetDataUnitType.none, true, DataSheetDataUnitType.volt)
                            )
                        }
                    };
            }
        }
    }
}
